using System;
using AlleTro;
using UnityEngine;

/// <summary>
/// The shop: coins, the selected car and skin, the free boxes and the save-me bought with bucks.
/// A free box comes every few hours, at most a few until the reset time, 24 hours after the first box of the period.
/// </summary>
public class ShopCharacter : MonoBehaviour
{
	public static ShopCharacter instance;
	public static ShopCharacter Instance { get { return instance; } }

	/// <summary>A purchase is in progress, and the time the last one ended.</summary>
	public bool buying;
	public float buyingEnd;

	public int freeCoins = 100;
	public int freeBoxCoins = 250;
	public int saveMePrice = 5;
	public int maxFreeBoxes = 3;
	public int hoursBetweenFreeBoxes = 4;

	void Awake() {
		instance = this;
	}

	public void AddCoins(int amount, string source) {
		GameData.SaveCoins(GameData.LoadCoins() + amount);
		Bridge.logEventGoogleAnalytics("Coins", "Add", source, amount);
	}

	public void SelectCar(int i) {
		GameData.SaveSelectedCar(i);
	}

	public void SelectSkin(int i) {
		GameData.SaveSelectedSkin(i);
	}

	public bool IsFreeBoxAvailable() {
		return !MaxFreeBoxes() && DateTime.UtcNow >= GetNextFreeBoxTime();
	}

	public DateTime GetNextFreeBoxTime() {
		return GameData.LoadNextFreeBoxTime();
	}

	public DateTime GetNextFreeBoxResetTime() {
		return GameData.LoadFreeBoxResetTime();
	}

	/// <summary>All the free boxes of the period are used.</summary>
	public bool MaxFreeBoxes() {
		return DateTime.UtcNow < GetNextFreeBoxResetTime() && GameData.LoadFreeBoxes() >= maxFreeBoxes;
	}

	public void UseFreeBox() {
		DateTime now = DateTime.UtcNow;
		if (now >= GetNextFreeBoxResetTime()) {
			GameData.SaveFreeBoxes(0);
			GameData.SaveFreeBoxResetTime(now.AddHours(24));
		}
		GameData.SaveFreeBoxes(GameData.LoadFreeBoxes() + 1);
		GameData.SaveNextFreeBoxTime(now.AddHours(hoursBetweenFreeBoxes));
		AddCoins(freeBoxCoins, "FreeBox");
	}

	/// <summary>Spends the save-me price in bucks and revives the player; without the bucks nothing happens.</summary>
	void DoSaveMe() {
		if (GameData.LoadBucks() >= saveMePrice) {
			GameData.SaveBucks(GameData.LoadBucks() - saveMePrice);
			GUICallbacks.instance.OnGPSaveMeVideoComplete();
		}
	}
}
