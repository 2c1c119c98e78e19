using UnityEngine;

/// <summary>
/// Data of the app that AppEventHandler reads: the leaderboard and the app's version.
/// </summary>
public class AppEventHandlerData : ScriptableObject
{
	private static AppEventHandlerData instance;
	public static AppEventHandlerData Instance { get { return instance ?? (instance = CreateInstance<AppEventHandlerData>()); } }

	public string LeaderboardId = "YOUR_LEADERBOARD_ID";
	public string BundleVersion = "1.0";
}
