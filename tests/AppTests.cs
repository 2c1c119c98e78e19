/*
 * Checks start-up, backgrounding, quitting and back-key handling, along with the static helpers of
 * AppEventHandler. Each case starts a fresh player through Game.Start, sends Unity application
 * messages with PlayerLoop.Send, and asserts on saved data, Bridge state and logged lines.
 * PlayerLoop.Reload is used mid-test to show that values were written to the prefs file. It resets
 * the stub's cached PlayerPrefs dictionary to null, so the next read loads the file again.
 */
using AlleTro;
using UnityEngine;
using Xunit;

public class AppTests
{
	[Fact]
	public void StartUpSignsInWhileAttemptsRemainRestoresPurchasesAndResetsNotifications() {
		Game.Start(() => {
			// With two sign-in attempts saved, start-up signs in and the count reaches 3. In the
			// second run, starting at 3, it stays 3 and no sign-in happens.
			GameData.SavePlayerConnectionAttemps(2);
			GameData.SaveHighScore(100);
			Bridge.Purchased.Add(AppEventHandler.DoubleCoinsId);
			Bridge.ScheduleNotification(60, "old", true, 1);
			Bridge.ApplicationIconBadgeNumber(3);
		});
		Game.Play(0.3f);
		Assert.Equal(3, GameData.LoadPlayerConnectionAttemps());
		Assert.True(GameData.LoadPlayerConnected());
		Assert.True(GameData.LoadCoinsx2());
		Assert.Empty(Bridge.Notifications);
		Assert.Equal(0, Bridge.Badge);
		Assert.False(GameData.LoadTutorial());
		Assert.Equal(1, Game.Count("Analytics: session started"));
		Assert.Equal(1, Game.Count("OneAudience: init"));

		Game.Start(() => GameData.SavePlayerConnectionAttemps(3));
		Game.Play(0.3f);
		Assert.Equal(3, GameData.LoadPlayerConnectionAttemps());
		Assert.False(GameData.LoadPlayerConnected());
		Assert.True(GameData.LoadTutorial());
	}

	[Fact]
	public void BackgroundSavesPausesSchedulesAndSuspendsThenReturnResumes() {
		Game.Start();
		ShopCharacter.Instance.UseFreeBox();
		Missions.instance.progress[0] = 4;
		Game.InRun(GUIController.Panel.None);
		bool becameActive = false;
		// Subscribed after Game.Start, so only the return from background below can set the flag.
		AppEventHandler.Instance.OnApplicationDidBecameActive += () => becameActive = true;

		PlayerLoop.Send("OnApplicationPause", true);
		Assert.True(AudioListener.pause);
		// 5184000 s is 60 days. The free gift is due 4 h (14400 s) from now; the lower bound gives
		// 5 s of slack for time spent before the assertion.
		Assert.Equal(8, Bridge.Notifications.Count);
		Assert.Equal("Your train is waiting at the station!", Bridge.Notifications[0].Value);
		Assert.Equal(5184000, Bridge.Notifications[6].Key);
		Assert.Equal("⛽ Your free gift is ready! ⛽", Bridge.Notifications[7].Value);
		Assert.InRange(Bridge.Notifications[7].Key, 4 * 3600 - 5, 4 * 3600);
		Assert.True(GameAttribute.gameAttribute.suspended);
		Assert.True(GUIController.instance.IsPanelPause());

		PlayerLoop.Send("OnApplicationPause", false);
		Assert.False(AudioListener.pause);
		Assert.False(GUIController.instance.freeBoxButton);
		Assert.Empty(Bridge.Notifications);
		Assert.False(GameAttribute.gameAttribute.suspended);
		Assert.True(GameAttribute.gameAttribute.pause);
		Assert.True(becameActive);

		// Reading 4 and 1 after the reload proves that the pause wrote mission progress and the
		// used free box to disk.
		PlayerLoop.Reload(typeof(MainScene).Assembly);
		Assert.Equal(4, GameData.LoadMissionProgress(0));
		Assert.Equal(1, GameData.LoadFreeBoxes());
	}

	[Fact]
	public void FreeGiftNotificationComesAtTheResetOnceTheBoxesAreUsedUp() {
		Game.Start();
		for (int i = 0; i < ShopCharacter.Instance.maxFreeBoxes; i++) {
			ShopCharacter.Instance.UseFreeBox();
		}
		PlayerLoop.Send("OnApplicationPause", true);
		// Once all free boxes are used, the gift notice moves to the daily reset, 86400 s away.
		Assert.InRange(Bridge.Notifications[7].Key, 24 * 3600 - 5, 24 * 3600);
	}

	[Fact]
	public void StaticCallsAnswerFromTheCatalogAndSavedData() {
		Game.Start();
		Assert.True(AppEventHandler.IsPlayerGameCenterAuthenticated());
		Assert.Equal(2, AppEventHandler.GetPlayerIndex(AppEventHandler.GetPlayerId(2)));
		Assert.Equal(2, AppEventHandler.GetSkinIndex(AppEventHandler.GetSkinId(2)));
		// An id from outside the skin catalog gives -1.
		Assert.Equal(-1, AppEventHandler.GetSkinIndex(AppEventHandler.NoAdsId));

		AppEventHandler.UpdateAddRaces();
		Assert.Equal(2, AppEventHandler.GetAddRaces());
		AppEventHandler.RasetAddRaces();
		Assert.Equal(0, AppEventHandler.GetAddRaces());

		// A fresh player has an empty saved version and is not treated as first time. A saved
		// "0.9" is, until UpdateToNewVersion.
		Assert.False(AppEventHandler.FirstTimeNewVersion());
		GameData.SaveBundleVersion("0.9");
		Assert.True(AppEventHandler.FirstTimeNewVersion());
		AppEventHandler.UpdateToNewVersion();
		Assert.False(AppEventHandler.FirstTimeNewVersion());
	}

	[Fact]
	public void AdvertisingTimerResetPutsTheMenuInterstitialOff() {
		Game.Start(() => Game.Played(true));
		Game.Play(25f);
		AppEventHandler.ResetAdvertisingTimer();
		Game.Play(10f);
		// Game.Count covers the whole log since Game.Start, so this also asserts that none showed
		// in the 25 s before the reset.
		Assert.Equal(0, Game.Count("AdMob: interstitial shown main-menu"));
	}

	[Fact]
	public void NewPlayerHasTutorialAndFirstCarAndSkin() {
		Game.Start();
		Assert.True(GameData.LoadTutorial());
		Assert.Equal(0, GameData.LoadHighScore());
		Assert.Equal("", GameData.LoadBundleVersion());
		Assert.True(GameData.LoadUnlockCar(0) && GameData.LoadUnlockSkin(0));
		Assert.False(GameData.LoadUnlockCar(1) || GameData.LoadUnlockSkin(1));
	}

	[Fact]
	public void QuitSavesDataToDisk() {
		Game.Start();
		GameData.SaveCoins(77);
		PlayerLoop.Send("OnApplicationQuit");
		PlayerLoop.Reload(typeof(MainScene).Assembly);
		// Passes only if the quit message saved coins to the file, since the reload drops the
		// cached prefs.
		Assert.Equal(77, GameData.LoadCoins());
	}

	[Fact]
	public void BackKeyPausesAndAsksToQuit() {
		Game.Start();
		Game.InRun(GUIController.Panel.None);
		// The stub's Input reports the key as released for this frame only and clears it when the
		// frame ends.
		PlayerLoop.Frame(0.1f, KeyCode.Escape);
		Assert.True(GameAttribute.gameAttribute.pause);
		Dialog d = Object.FindObjectOfType<Dialog>();
		Assert.Equal(new[] { "Exit", "Do you want to leave the game?", "Yes", "No" }, new[] { d.title, d.message, d.yes, d.no });
		d.OnClickButton(false);
		Assert.Null(Object.FindObjectOfType<Dialog>());
		Assert.False(PlayerLoop.HasQuit);

		GameData.SaveCoins(5);
		PlayerLoop.Frame(0.1f, KeyCode.Escape);
		Object.FindObjectOfType<Dialog>().OnClickButton(true);
		// Quitting schedules 7 notifications, one fewer than the 8 from backgrounding.
		Assert.Equal(7, Bridge.Notifications.Count);
		Assert.True(PlayerLoop.HasQuit);
		PlayerLoop.Reload(typeof(MainScene).Assembly);
		Assert.Equal(5, GameData.LoadCoins());
	}

	[Fact]
	public void WheelsTurnOnlyDuringGameplay() {
		Game.Start();
		Transform wheels = Object.FindObjectOfType<TrainWheels>().transform;
		Game.Play(0.2f);
		Assert.Equal(0f, wheels.localEulerAngles.x);
		Game.InRun(GUIController.Panel.None);
		Game.Play(0.3f);
		// The stub adds each rotation to the stored angles with no wrap, so three frames of play
		// give -30. The reading stays at -30 while paused.
		Assert.Equal(-30f, wheels.localEulerAngles.x);
		GameAttribute.gameAttribute.pause = true;
		Game.Play(0.2f);
		Assert.Equal(-30f, wheels.localEulerAngles.x);
	}
}
