/*
 * Checks Game Center sign-in, leaderboard sync, achievements and disconnection against the
 * Bridge's recorded scores and achievements after a fresh Game.Start. A few frames are played
 * before asserting.
 */
using AlleTro;
using Purchases;
using Xunit;

public class GameCenterTests
{
	private const string Leaderboard = "YOUR_LEADERBOARD_ID";

	[Fact]
	public void SignInSavesConnectedShowsLeaderboardAndUnlocksReachedScoreAchievements() {
		Game.Start(() => {
			GameData.SaveShowingLeaderboard(true);
			GameData.SaveHighScore(20000);
		});
		Game.Play(0.2f);
		Assert.True(GameData.LoadPlayerConnected());
		Assert.False(GameData.LoadShowingLeaderboard());
		Assert.Equal(1, Game.Count("Game Center: leaderboard " + Leaderboard));
		// A saved high score of 20000 unlocks the slow and regular robber achievements but not the
		// fast one.
		Assert.True(Bridge.Achievements["achievement_slow_robber"] && Bridge.Achievements["achievement_regular_robber"]);
		Assert.False(Bridge.Achievements.ContainsKey("achievement_fast_robber"));
	}

	[Fact]
	public void LeaderboardKeepsTheHigherScoreOnBothSides() {
		// A score of 5000 on the leaderboard with none saved is copied into the saved high score.
		// A higher saved 20000 is reported back instead.
		Game.Start(() => Bridge.reportScore(5000, Leaderboard));
		Game.Play(0.2f);
		Assert.Equal(5000, GameData.LoadHighScore());
		Assert.Equal(5000, GUIController.instance.highScoreLabel);

		Game.Start(() => {
			Bridge.reportScore(5000, Leaderboard);
			GameData.SaveHighScore(20000);
		});
		Game.Play(0.2f);
		Assert.Equal(20000, Bridge.Scores[Leaderboard]);
	}

	[Fact]
	public void PlayerDisconnectedIsSaved() {
		Game.Start();
		Bridge.OnPlayerDisconnected();
		Assert.False(AppEventHandler.IsPlayerGameCenterAuthenticated());
	}

	[Fact]
	public void ShopAchievementsAreSyncedBothWaysAfterSignIn() {
		Game.Start(() => {
			GameData.SaveUnlockCar(1, true);
			Bridge.UnlockAchievement(PurchasesManager.Instance.Characters[1].AchievementId);
		});
		Game.Play(0.3f);
		// A locally unlocked car gets its achievement reported, and a character achievement
		// already on the service unlocks skin 1.
		Assert.True(Bridge.Achievements[PurchasesManager.Instance.Vehicles[1].AchievementId]);
		Assert.True(GameData.LoadUnlockSkin(1));
	}
}
