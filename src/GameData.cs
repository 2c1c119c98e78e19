/*
 * Every value is one PlayerPrefs entry under a fixed key, or under a prefix joined with an index
 * or pack id, such as "UnlockCar2" or "PackStarterOffer". Booleans are stored as the ints 1 and 0,
 * and dates as their tick count in a string, so each Load passes its default in that same form.
 * The setters change PlayerPrefs only, and SaveToDisk flushes them.
 */
using System;
using UnityEngine;

/// <summary>
/// The player's saved data, kept in PlayerPrefs. A new player has the tutorial on, no high score, no bundle version
/// and the first car and skin unlocked.
/// </summary>
public static class GameData
{
	/// <summary>
	/// Any stored int other than 1 reads as false; an absent key gets the default turned into 1 or
	/// 0 first, so it comes back unchanged.
	/// </summary>
	private static bool LoadBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }
	private static void SaveBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }

	/// <summary>
	/// A key never saved reads "0", a DateTime of zero ticks that is earlier than any real time, so
	/// free-box checks treat it as passed. Only the ticks are kept and load always marks them UTC,
	/// so values saved should already be UTC, as ShopCharacter's UtcNow-based times are. A stored
	/// string that is not a whole number makes long.Parse throw.
	/// </summary>
	private static DateTime LoadDate(string key) { return new DateTime(long.Parse(PlayerPrefs.GetString(key, "0")), DateTimeKind.Utc); }
	private static void SaveDate(string key, DateTime value) { PlayerPrefs.SetString(key, value.Ticks.ToString()); }

	public static bool LoadNoAds() { return LoadBool("NoAds", false); }
	public static void SaveNoAds(bool value) { SaveBool("NoAds", value); }

	public static bool LoadTutorial() { return LoadBool("Tutorial", true); }
	public static void SaveTutorial(bool value) { SaveBool("Tutorial", value); }

	public static int LoadPlayerConnectionAttemps() { return PlayerPrefs.GetInt("PlayerConnectionAttemps", 0); }
	public static void SavePlayerConnectionAttemps(int value) { PlayerPrefs.SetInt("PlayerConnectionAttemps", value); }

	public static bool LoadPlayerConnected() { return LoadBool("PlayerConnected", false); }
	public static void SavePlayerConnected(bool value) { SaveBool("PlayerConnected", value); }

	public static bool LoadShowingLeaderboard() { return LoadBool("ShowingLeaderboard", false); }
	public static void SaveShowingLeaderboard(bool value) { SaveBool("ShowingLeaderboard", value); }

	public static int LoadHighScore() { return PlayerPrefs.GetInt("HighScore", 0); }
	public static void SaveHighScore(int value) { PlayerPrefs.SetInt("HighScore", value); }

	public static bool LoadBuyingNutsFromSaveMe() { return LoadBool("BuyingNutsFromSaveMe", false); }
	public static void SaveBuyingNutsFromSaveMe(bool value) { SaveBool("BuyingNutsFromSaveMe", value); }

	public static bool LoadCoinsx2() { return LoadBool("Coinsx2", false); }
	public static void SaveCoinsx2(bool value) { SaveBool("Coinsx2", value); }

	/// <summary>
	/// The default depends on the index: with no entry, car 0 reads unlocked and every other car
	/// reads locked, e.g. LoadUnlockCar(2) is false.
	/// </summary>
	public static bool LoadUnlockCar(int i) { return LoadBool("UnlockCar" + i, i == 0); }
	public static void SaveUnlockCar(int i, bool value) { SaveBool("UnlockCar" + i, value); }

	/// <summary>Whether the car was unlocked by a pack, so it is not taken back when its own product is not bought.</summary>
	public static bool LoadUnlockCarBox(int i) { return LoadBool("UnlockCarBox" + i, false); }
	/// <summary>
	/// Pack.SetUnlocked writes this key together with UnlockCar for each of the pack's vehicles.
	/// </summary>
	public static void SaveUnlockCarBox(int i, bool value) { SaveBool("UnlockCarBox" + i, value); }

	public static bool LoadUnlockSkin(int i) { return LoadBool("UnlockSkin" + i, i == 0); }
	public static void SaveUnlockSkin(int i, bool value) { SaveBool("UnlockSkin" + i, value); }

	public static bool LoadUnlockSkinBox(int i) { return LoadBool("UnlockSkinBox" + i, false); }
	public static void SaveUnlockSkinBox(int i, bool value) { SaveBool("UnlockSkinBox" + i, value); }

	/// <summary>
	/// GetOfferPack in PurchasesManager skips any pack that reads true here.
	/// </summary>
	public static bool IsPackUnlocked(string gameDataId) { return LoadBool("Pack" + gameDataId, false); }
	public static void SavePackUnlocked(string gameDataId, bool value) { SaveBool("Pack" + gameDataId, value); }

	public static string LoadBundleVersion() { return PlayerPrefs.GetString("BundleVersion", String.Empty); }
	public static void SaveBundleVersion(string value) { PlayerPrefs.SetString("BundleVersion", value); }

	public static int LoadCoins() { return PlayerPrefs.GetInt("Coins", 0); }
	public static void SaveCoins(int value) { PlayerPrefs.SetInt("Coins", value); }

	public static int LoadBucks() { return PlayerPrefs.GetInt("Bucks", 0); }
	public static void SaveBucks(int value) { PlayerPrefs.SetInt("Bucks", value); }

	public static int LoadSelectedCar() { return PlayerPrefs.GetInt("SelectedCar", 0); }
	public static void SaveSelectedCar(int value) { PlayerPrefs.SetInt("SelectedCar", value); }

	public static int LoadSelectedSkin() { return PlayerPrefs.GetInt("SelectedSkin", 0); }
	public static void SaveSelectedSkin(int value) { PlayerPrefs.SetInt("SelectedSkin", value); }

	// --- Free boxes: how many were opened in this period, when the next one comes and when the period ends
	public static int LoadFreeBoxes() { return PlayerPrefs.GetInt("FreeBoxes", 0); }
	public static void SaveFreeBoxes(int value) { PlayerPrefs.SetInt("FreeBoxes", value); }

	public static DateTime LoadNextFreeBoxTime() { return LoadDate("NextFreeBoxTime"); }
	public static void SaveNextFreeBoxTime(DateTime value) { SaveDate("NextFreeBoxTime", value); }

	public static DateTime LoadFreeBoxResetTime() { return LoadDate("FreeBoxResetTime"); }
	public static void SaveFreeBoxResetTime(DateTime value) { SaveDate("FreeBoxResetTime", value); }

	public static int LoadMissionProgress(int i) { return PlayerPrefs.GetInt("Mission" + i, 0); }

	/// <summary>Writes the missions' progress.</summary>
	public static void SaveMissionsAttributes() {
		// Missions.Awake must have run, since Missions.instance is read here; with three entries
		// this writes Mission0 to Mission2, the keys LoadMissionProgress reads.
		for (int i = 0; i < Missions.instance.progress.Length; i++) {
			PlayerPrefs.SetInt("Mission" + i, Missions.instance.progress[i]);
		}
	}

	/// <summary>
	/// The setters only change PlayerPrefs in memory; Unity writes them to disk on Save or on quit,
	/// so a crash before either loses them.
	/// </summary>
	public static void SaveToDisk() {
		PlayerPrefs.Save();
	}

	/// <summary>A player who already has a high score gets no tutorial.</summary>
	public static void DisableFirstTimeUseBehaviourIfNecessary() {
		// A score of 0, the default, leaves the tutorial flag as it is; here it can only be turned
		// off.
		if (LoadHighScore() > 0) {
			SaveTutorial(false);
		}
	}
}
