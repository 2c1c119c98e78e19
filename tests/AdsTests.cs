/*
 * Checks the game's advertising through the Game helper. Each case restarts the player with
 * Game.Start, then plays 0.1 s frames with Game.Play, sends application messages or feeds ad
 * events and listener callbacks by hand. It then asserts on how often a line was written to the
 * console, which Game.Count counts over everything logged since the start, and on saved data and
 * UI state.
 */
using AlleTro;
using UnityEngine;
using Xunit;

public class AdsTests
{
	/// <summary>
	/// Counted as text in the log, so every interstitial shown on the main menu adds one.
	/// </summary>
	private const string MenuInterstitial = "AdMob: interstitial shown main-menu";

	private static Camera CarouselCamera() {
		// Transform.Find walks the path by child names and gives null when a part is missing, so a
		// missing view fails here with a NullReferenceException.
		return Object.FindObjectOfType<CarouselPromotionsViewController>().transform.Find("UI Root/CarouselView").GetComponent<Camera>();
	}

	[Fact]
	public void FocusRegainedWithAnAdReadyShowsThePromotion() {
		// Game.Start plays one 0.1 s frame. The first focus message arrives at 4.1 s and yields no
		// interstitial by 6.1 s. The second yields exactly one within the next 11 frames and logs
		// the became-active analytics event once.
		Game.Start(() => Game.Played(true));
		Game.Play(4f);
		PlayerLoop.Send("OnApplicationFocus", true);
		Game.Play(2f);
		Assert.Equal(0, Game.Count(MenuInterstitial));
		PlayerLoop.Send("OnApplicationFocus", true);
		Game.Play(1.1f);
		Assert.Equal(1, Game.Count(MenuInterstitial));
		Assert.Equal(1, Game.Count("Analytics: Ads/Show Static/application-did-become-active"));
	}

	[Fact]
	public void MainMenuShowsAnInterstitialEveryTimeBetweenAdsButNotWithNoAds() {
		Game.Start(() => Game.Played(true));
		// With 10 s between ads, 21 s (210 frames) give two menu interstitials. While the News
		// panel is open, a further 11 s add none.
		AppEventHandler.Instance.TimeBetweenAds = 10f;
		Game.Play(21f);
		Assert.Equal(2, Game.Count(MenuInterstitial));
		GUIController.instance.panel = GUIController.Panel.News;
		Game.Play(11f);
		Assert.Equal(2, Game.Count(MenuInterstitial));

		// Game.Start reloads the static fields of MainScene's assembly and clears PlayerPrefs, so
		// this second run starts without the first run's state.
		Game.Start(() => {
			Game.Played(true);
			Bridge.Purchased.Add(AppEventHandler.NoAdsId);
		});
		AppEventHandler.Instance.TimeBetweenAds = 10f;
		Game.Play(11f);
		Assert.Equal(0, Game.Count(MenuInterstitial));
	}

	[Fact]
	public void AdMobRewardGivesAFreeBoxAndAFailedBannerShowsHeyzap() {
		Game.Start(() => Game.Played(true));
		Game.Play(2.2f);
		// The queued ad states are asserted only after one more frame has been played.
		AdMobAd.Instance.rewarded.Events.Enqueue(AdMobManager.AdMobState.REWARDED);
		AdMobAd.Instance.banner.Events.Enqueue(AdMobManager.AdMobState.FAILED);
		Game.Play(0.1f);
		Assert.Equal(1, GameData.LoadFreeBoxes());
		Assert.Equal(1, Game.Count("Heyzap: banner shown"));
	}

	[Fact]
	public void PremiumAdShowsOnceTheMenuIsReadyAndSignsInWhenClosed() {
		Game.Start(() => {
			Game.Played(true);
			GameData.SavePlayerConnectionAttemps(2);
		});
		// No premium ad by 2.1 s after start, one by 2.3 s, together with one banner.
		Game.Play(2f);
		Assert.Equal(0, Game.Count("AdMob: premium ad shown"));
		Game.Play(0.2f);
		Assert.Equal(1, Game.Count("AdMob: premium ad shown"));
		Assert.Equal(1, Game.Count("AdMob: banner shown"));
		Assert.False(AudioListener.pause);
		Assert.Equal(2, Game.Count("Game Center: player signed in"));
	}

	[Fact]
	public void PremiumAdFailedShowsThePromotion() {
		Game.Start(() => {
			Game.Played(true);
			// Set in setup, before MainScene.Load, so the premium ad request fails from the start;
			// the fallback interstitial comes between 7.1 s and 7.4 s.
			AdMobAds.NoFill = true;
		});
		Game.Play(7f);
		Assert.Equal(0, Game.Count("AdMob: premium ad shown"));
		Assert.Equal(0, Game.Count(MenuInterstitial));
		Game.Play(0.3f);
		Assert.Equal(1, Game.Count(MenuInterstitial));
	}

	[Fact]
	public void HeyzapListenersPauseSoundsAndGiveRewardsByPanel() {
		Game.Start();
		// The listener delegates are called directly. Sound pauses at once on "show", but the mail
		// button comes back only after a frame that follows "hide".
		Bridge.InterstitialAdDisplayListenerDelegate("show", "main-menu");
		Assert.True(AudioListener.pause);
		Assert.False(GUIController.instance.mailButton);
		Bridge.InterstitialAdDisplayListenerDelegate("hide", "main-menu");
		Game.Play(0.1f);
		Assert.False(AudioListener.pause);
		Assert.True(GUIController.instance.mailButton);
		Bridge.VideoAdDisplayListenerDelegate("show", "video");
		Assert.True(AudioListener.pause);

		// The same "free-coins" reward gives a free box on the start panel. In a run on the Pause
		// panel it gives coins equal to freeBoxCoins plus freeCoins.
		Bridge.IncentivizedAdDisplayListenerDelegate("incentivized_result_complete", "free-coins");
		Assert.Equal(1, GameData.LoadFreeBoxes());
		Game.InRun(GUIController.Panel.Pause);
		Bridge.IncentivizedAdDisplayListenerDelegate("incentivized_result_complete", "free-coins");
		Assert.Equal(ShopCharacter.instance.freeBoxCoins + ShopCharacter.instance.freeCoins, GameData.LoadCoins());
		Game.InRun(GUIController.Panel.SaveMe);
		GameAttribute.gameAttribute.life = 0;
		// On the SaveMe panel a completed video revives with one life; an incomplete one returns
		// to the start panel.
		Bridge.IncentivizedAdDisplayListenerDelegate("incentivized_result_complete", "save-me");
		Assert.True(GameController.Instance.gameplay && GameAttribute.gameAttribute.life == 1);
		Game.InRun(GUIController.Panel.SaveMe);
		Bridge.IncentivizedAdDisplayListenerDelegate("incentivized_result_incomplete", "save-me");
		Assert.True(GUIController.instance.IsPanelIni());

		Bridge.IncentivizedAdDisplayListenerDelegate("failed", "free-coins");
		Assert.Equal("No video", Object.FindObjectOfType<Dialog>().title);
	}

	[Fact]
	public void CarouselShowsAnOfferThenClosesSignsInAndShowsAds() {
		Game.Start(() => {
			// Offers are left unbought so the carousel camera is on at 3.1 s. By 7.5 s it is off,
			// the player is signed in, and the premium ad and banner have each shown once.
			Game.Played(false);
			GameData.SavePlayerConnectionAttemps(3);
		});
		Game.Play(3f);
		Assert.True(CarouselCamera().enabled);
		Assert.Equal(0, Game.Count("AdMob: banner shown"));
		Game.Play(4.4f);
		Assert.False(CarouselCamera().enabled);
		Assert.True(GameData.LoadPlayerConnected());
		Assert.Equal(1, Game.Count("AdMob: premium ad shown"));
		Assert.Equal(1, Game.Count("AdMob: banner shown"));
	}
}
