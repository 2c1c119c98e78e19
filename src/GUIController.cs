using System;
using Purchases;
using UnityEngine;

/// <summary>
/// The game's screens: which panel shows, the resume countdown, the free-box and mail buttons, the offer banner
/// and the high score label. Raises OnLoadScreenDisappeared once, on the first frame loading is complete.
/// </summary>
public class GUIController : MonoBehaviour
{
	public enum Panel { None, Ini, Pause, SaveMe, Reward, News, RateMe, Consumibles, Premium }

	public static GUIController instance;
	public static GUIController Instance { get { return instance; } }

	public event Action OnLoadScreenDisappeared = delegate { };

	public Panel panel = Panel.Ini;
	/// <summary>Time at which the resume countdown ends.</summary>
	public float resumeEnd;
	public bool freeBoxButton;
	public bool mailButton = true;
	public Pack bannerPack;
	public int highScoreLabel;
	private bool loadScreenShown = true;

	void Awake() {
		instance = this;
	}

	void Start() {
		SetHighScore(GameData.LoadHighScore());
		FreeBox();
		ShowBanner();
	}

	void Update() {
		if (loadScreenShown && PatternSystem.instance.GetLoadingComplete()) {
			loadScreenShown = false;
			OnLoadScreenDisappeared();
		}
	}

	public bool IsPanelIni() { return panel == Panel.Ini; }
	public bool IsPanelPause() { return panel == Panel.Pause; }
	public bool IsPanelSaveMe() { return panel == Panel.SaveMe; }
	public bool IsPanelReward() { return panel == Panel.Reward; }
	public bool IsPanelNews() { return panel == Panel.News; }
	public bool IsPanelRateMe() { return panel == Panel.RateMe; }
	public bool IsPanelConsumibles() { return panel == Panel.Consumibles; }
	public bool PlayerIsOnPremiunScreen() { return panel == Panel.Premium; }

	public bool IsResuming() {
		return Time.time < resumeEnd;
	}

	public void FreeBox() {
		freeBoxButton = ShopCharacter.Instance.IsFreeBoxAvailable();
	}

	/// <summary>Shows the offer of the first one-time pack not bought yet, or none.</summary>
	public void ShowBanner() {
		bannerPack = PurchasesManager.Instance.GetOfferPack();
	}

	public void SetHighScore(int score) {
		highScoreLabel = score;
	}

	public void DisableMailBtt() {
		mailButton = false;
	}

	public void EnableMailBtt() {
		mailButton = true;
	}
}
