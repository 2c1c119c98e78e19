/*
 * Describes what the store sells and applies its grants to GameData. PurchasesManager is a lazily
 * created singleton holding the catalog arrays; an entry's position in Vehicles or Characters is
 * the car or skin index used by GameData and by a Pack's lists. Packs add currency and set unlock
 * flags when bought, set only the flags when restored, and clear the flags on refund.
 */
using System;
using AlleTro;

namespace Purchases
{
	public enum CurrencyType { Coins, Bucks, RealMoney }

	public class VehicleData
	{
		public string ProductId;
		public string AchievementId;
		public CurrencyType Currency;
		/// <summary>
		/// Array.IndexOf finds this object by reference in the singleton's array; one not in it
		/// gets -1 and reads key "UnlockCar-1", which defaults to locked.
		/// </summary>
		public bool IsUnlocked { get { return GameData.LoadUnlockCar(Array.IndexOf(PurchasesManager.Instance.Vehicles, this)); } }
	}

	public class CharacterData
	{
		public string ProductId;
		public string AchievementId;
		public CurrencyType Currency;
		public bool IsUnlocked { get { return GameData.LoadUnlockSkin(Array.IndexOf(PurchasesManager.Instance.Characters, this)); } }
	}

	/// <summary>
	/// A store pack: coins, bucks, vehicles and characters. A one-time pack has a GameDataId, marked once it is bought.
	/// Its vehicles and characters are marked unlocked by a box, so the refund check of their own products leaves them.
	/// </summary>
	public class Pack
	{
		public string Id;
		public bool IsConsumable;
		public string GameDataId;
		public int Coins;
		public int Bucks;
		public int[] Vehicles = new int[0];
		public int[] Characters = new int[0];

		/// <summary>
		/// Currency is added by reading and rewriting the saved totals, then the restore unlocks
		/// are set; save true also flushes PlayerPrefs.
		/// </summary>
		public void OnPackBought(bool save) {
			GameData.SaveCoins(GameData.LoadCoins() + Coins);
			GameData.SaveBucks(GameData.LoadBucks() + Bucks);
			OnPackRestored();
			if (save) {
				GameData.SaveToDisk();
			}
		}

		/// <summary>
		/// A restore adds no coins or bucks, so restoring a pack again grants no extra currency.
		/// </summary>
		public void OnPackRestored() {
			SetUnlocked(true);
		}

		public void OnRefund() {
			SetUnlocked(false);
		}

		/// <summary>
		/// Each listed vehicle or character gets its unlock key and its box key set alike, e.g.
		/// refunding the Cars pack clears UnlockCar1, UnlockCarBox1, UnlockCar2 and UnlockCarBox2;
		/// consumable packs have no GameDataId, so no pack flag is written.
		/// </summary>
		private void SetUnlocked(bool unlocked) {
			foreach (int i in Vehicles) {
				GameData.SaveUnlockCar(i, unlocked);
				GameData.SaveUnlockCarBox(i, unlocked);
			}
			foreach (int i in Characters) {
				GameData.SaveUnlockSkin(i, unlocked);
				GameData.SaveUnlockSkinBox(i, unlocked);
			}
			if (!String.IsNullOrEmpty(GameDataId)) {
				GameData.SavePackUnlocked(GameDataId, unlocked);
			}
		}
	}

	/// <summary>
	/// The store's catalog, as set in the inspector, and the unlocks and refunds of what it sells.
	/// </summary>
	public class PurchasesManager
	{
		private static PurchasesManager instance;
		public static PurchasesManager Instance { get { return instance ?? (instance = new PurchasesManager()); } }

		public VehicleData[] Vehicles = {
			new VehicleData { Currency = CurrencyType.Coins },
			new VehicleData { Currency = CurrencyType.Coins, AchievementId = "achievement_vehicle_02" },
			new VehicleData { Currency = CurrencyType.RealMoney, ProductId = "com.ws.train.driver.simulator.vehicle03" }
		};

		public CharacterData[] Characters = {
			new CharacterData { Currency = CurrencyType.Coins },
			new CharacterData { Currency = CurrencyType.Coins, AchievementId = "achievement_character_02" },
			new CharacterData { Currency = CurrencyType.RealMoney, ProductId = "com.ws.train.driver.simulator.character03" }
		};

		/// <summary>
		/// Order matters to GetOfferPack: consumables are skipped, so StarterOffer is offered
		/// first, then SkinsOffer once it is marked. "Starter" and "StarterOffer" are separate
		/// flags.
		/// </summary>
		public Pack[] Packs = {
			new Pack { Id = AppEventHandler.PackIniId, IsConsumable = true, Coins = 5000, Bucks = 10 },
			new Pack { Id = AppEventHandler.PackStarterId, GameDataId = "StarterOffer", Coins = 10000, Bucks = 20, Vehicles = new[] { 1 } },
			new Pack { Id = AppEventHandler.PackSkinsId, GameDataId = "SkinsOffer", Characters = new[] { 1, 2 } },
			new Pack { Id = AppEventHandler.PackCarsId, GameDataId = "CarsOffer", Vehicles = new[] { 1, 2 } },
			new Pack { Id = AppEventHandler.PackStarterShopId, GameDataId = "Starter", Coins = 10000, Bucks = 20, Characters = new[] { 1 } },
			new Pack { Id = AppEventHandler.PackBoostId, IsConsumable = true, Coins = 5000, Bucks = 10 },
			new Pack { Id = AppEventHandler.PackShopSkinsId, GameDataId = "Skins", Characters = new[] { 1, 2 } },
			new Pack { Id = AppEventHandler.PackShopCarsId, GameDataId = "Cars", Vehicles = new[] { 1, 2 } }
		};

		public Pack[] CoinPacks = {
			new Pack { Id = "com.ws.train.driver.simulator.coins01", IsConsumable = true, Coins = 10000 },
			new Pack { Id = "com.ws.train.driver.simulator.coins02", IsConsumable = true, Coins = 50000 }
		};

		public Pack[] BuckPacks = {
			new Pack { Id = "com.ws.train.driver.simulator.bucks01", IsConsumable = true, Bucks = 20 },
			new Pack { Id = "com.ws.train.driver.simulator.bucks02", IsConsumable = true, Bucks = 100 }
		};

		/// <summary>The first one-time pack not bought yet, offered to the player; null when all are.</summary>
		public Pack GetOfferPack() {
			return Array.Find(Packs, p => !String.IsNullOrEmpty(p.GameDataId) && !GameData.IsPackUnlocked(p.GameDataId));
		}

		/// <summary>
		/// The flag is saved before Vehicles[i] is read, so an index outside the array still writes
		/// its key before throwing.
		/// </summary>
		public void UnlockVehicle(int i, bool bought, bool unlockAchievement) {
			GameData.SaveUnlockCar(i, true);
			OnUnlocked(Vehicles[i].ProductId, Vehicles[i].AchievementId, bought, unlockAchievement);
		}

		public void UnlockCharacter(int i, bool bought, bool unlockAchievement) {
			GameData.SaveUnlockSkin(i, true);
			OnUnlocked(Characters[i].ProductId, Characters[i].AchievementId, bought, unlockAchievement);
		}

		private void OnUnlocked(string productId, string achievementId, bool bought, bool unlockAchievement) {
			if (bought) {
				Bridge.logEventGoogleAnalytics("Purchases", "Bought", productId, null);
			}
			// In this catalog only entry 1 of each array has an achievement id.
			if (unlockAchievement && !String.IsNullOrEmpty(achievementId)) {
				Bridge.UnlockAchievement(achievementId);
			}
		}

		/// <summary>
		/// These clear only the UnlockCar or UnlockSkin key; a box key set by a pack stays.
		/// </summary>
		public void RefundVehicle(int i) { GameData.SaveUnlockCar(i, false); }
		public void RefundCharacter(int i) { GameData.SaveUnlockSkin(i, false); }
		public void BuyCoinsx2() { GameData.SaveCoinsx2(true); }
		public void RefundCoinsx2() { GameData.SaveCoinsx2(false); }
		public void BuyNoAds() { GameData.SaveNoAds(true); }
		public void RefundNoAds() { GameData.SaveNoAds(false); }

		/// <summary>
		/// Gives -1 when nothing matches; a null id matches the first entry without a ProductId,
		/// index 0.
		/// </summary>
		public int GetVehicleIndex(string productId) { return Array.FindIndex(Vehicles, v => v.ProductId == productId); }
		public int GetCharacterIndex(string productId) { return Array.FindIndex(Characters, c => c.ProductId == productId); }
	}
}
