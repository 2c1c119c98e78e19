// Stand-in for the native plugin Bridge (Game Center, store billing, Heyzap ads, local notifications and
// Google Analytics), not rebuilt here. As the native side does, it answers on a later frame, and only for the
// event names given to addEventListener (or setDisplayListenerHeyzapAds) and not removed.
// Billing answers unpaid: only a test's own call puts an id into Purchased.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AlleTro
{
	public class AchievementInfo
	{
		public string Id;
		public bool Obtained;
	}

	public static class Bridge
	{
		public static Action<bool> OnGameCenterAuth;
		public static Action<bool, int> OnScoreLoaded;
		public static Action OnPlayerDisconnected;
		public static Action<List<AchievementInfo>> OnAchievementsLoaded;
		public static Action<bool> OnBillingConnected;
		public static Action<bool> OnRetrieveProductFinished;
		public static Action<string, string, string, bool> OnTransactionComplete;
		public static Action<bool, string, string> OnProductConsumed;
		public static Action<string, string> InterstitialAdDisplayListenerDelegate;
		public static Action<string, string> VideoAdDisplayListenerDelegate;
		public static Action<string, string> IncentivizedAdDisplayListenerDelegate;

		public static bool IsPlayerConnected { get; private set; }
		/// <summary>Best score per leaderboard, and each achievement with whether it is obtained.</summary>
		public static Dictionary<string, int> Scores = new Dictionary<string, int>();
		public static Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
		/// <summary>Products the store holds as bought (set only by a test); it answers for registered products alone.</summary>
		public static HashSet<string> Purchased = new HashSet<string>();
		/// <summary>Scheduled local notifications (seconds, text) and the icon badge.</summary>
		public static List<KeyValuePair<int, string>> Notifications = new List<KeyValuePair<int, string>>();
		public static int Badge;

		private static HashSet<string> products = new HashSet<string>();
		private static HashSet<string> listeners = new HashSet<string>();
		private static Queue<Tuple<float, string, Action>> answers = new Queue<Tuple<float, string, Action>>();
		private static GameObject listenerObject;

		private class BridgeListener : MonoBehaviour
		{
			private void Update() {
				// --- Only what was asked before this frame
				while (answers.Count > 0 && answers.Peek().Item1 < Time.time) {
					Tuple<float, string, Action> answer = answers.Dequeue();
					if (listeners.Contains(answer.Item2)) {
						answer.Item3();
					}
				}
			}
		}

		/// <summary>Queues an answer for the event name, delivered on a later frame.</summary>
		internal static void Answer(string eventName, Action answer) {
			if (listenerObject == null) {
				listenerObject = new GameObject("BridgeListener");
				listenerObject.AddComponent<BridgeListener>();
			}
			answers.Enqueue(Tuple.Create(Time.time, eventName, answer));
		}

		public static void addEventListener(string eventName) { listeners.Add(eventName); }
		public static void removeEventListener(string eventName) { listeners.Remove(eventName); }

		// --- Game Center
		public static void initGameCenterManager() {
			Answer("GAME_CENTER_PLAYER_AUTHENTICATED", () => {
				IsPlayerConnected = true;
				Debug.Log("Game Center: player signed in");
				if (OnGameCenterAuth != null) OnGameCenterAuth(true);
			});
		}

		public static void reportScore(int score, string leaderboardId) {
			int best;
			Scores.TryGetValue(leaderboardId, out best);
			Scores[leaderboardId] = Math.Max(best, score);
		}

		public static void loadCurrentPlayerScore(string leaderboardId) {
			Answer("GAME_CENTER_LEADERBOARD_SCORE_LOADED", () => {
				int score;
				Scores.TryGetValue(leaderboardId, out score);
				if (OnScoreLoaded != null) OnScoreLoaded(true, score);
			});
		}

		public static void showLeaderboard(string leaderboardId) { Debug.Log("Game Center: leaderboard " + leaderboardId); }

		public static void RegisterAchievement(string id) {
			if (!Achievements.ContainsKey(id)) {
				Achievements[id] = false;
			}
		}

		public static void UnlockAchievement(string id) { Achievements[id] = true; }

		public static void LoadAchievements() {
			Answer("GAME_CENTER_ACHIEVEMENTS_LOADED", () => {
				List<AchievementInfo> list = new List<AchievementInfo>();
				foreach (KeyValuePair<string, bool> a in Achievements) {
					list.Add(new AchievementInfo { Id = a.Key, Obtained = a.Value });
				}
				if (OnAchievementsLoaded != null) OnAchievementsLoaded(list);
			});
		}

		// --- Billing
		public static void addProduct(string productId) { products.Add(productId); }
		public static void SubscribeInAppPurchases() { Debug.Log("Billing: subscribed"); }

		public static void loadStore() {
			Answer("ON_BILLING_SETUP_FINISHED", () => { if (OnBillingConnected != null) OnBillingConnected(true); });
		}

		public static void RetrieveProducDetails() {
			Answer("ON_RETRIEVE_PRODUC_FINISHED", () => { if (OnRetrieveProductFinished != null) OnRetrieveProductFinished(true); });
		}

		public static bool IsProductPurchased(string productId) {
			return products.Contains(productId) && Purchased.Contains(productId);
		}

		public static void Consume(string productId) {
			bool owned = Purchased.Remove(productId);
			Answer("ON_PRODUCT_CONSUMED", () => {
				if (OnProductConsumed != null) OnProductConsumed(owned, productId, owned ? "" : "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED");
			});
		}

		// --- Heyzap
		public static void startHeyzapAds(string publisherId, string flags) { Debug.Log("Heyzap: started " + flags); }
		public static void setDisplayListenerHeyzapAds(string listenerName) { listeners.Add(listenerName); }

		public static void fetchHZInterstitialAd(string tag) {
			Answer("InterstitialAdDisplayListener", () => { if (InterstitialAdDisplayListenerDelegate != null) InterstitialAdDisplayListenerDelegate("available", tag); });
		}

		public static void fetchHZVideoAd(string tag) {
			Answer("VideoAdDisplayListener", () => { if (VideoAdDisplayListenerDelegate != null) VideoAdDisplayListenerDelegate("available", tag); });
		}

		public static void fetchHZIncentivizedAd(string tag) {
			Answer("IncentivizedAdDisplayListener", () => { if (IncentivizedAdDisplayListenerDelegate != null) IncentivizedAdDisplayListenerDelegate("available", tag); });
		}

		// --- Notifications
		public static void RequestNotificationPermissions() { Debug.Log("Notifications: permission asked"); }

		public static void ScheduleNotification(int seconds, string text, bool sound, int badge) {
			Notifications.Add(new KeyValuePair<int, string>(seconds, text));
			Debug.Log("Notification in " + seconds + " s: " + text);
		}

		public static void CancelAllLocalNotifications() { Notifications.Clear(); }
		public static void ApplicationIconBadgeNumber(int number) { Badge = number; }

		// --- Google Analytics
		public static void StartSessionGoogleAnalytics(GoogleAnalyticsV3 tracker) { Debug.Log("Analytics: session started"); }

		public static void logEventGoogleAnalytics(string category, string action, string label, long? value) {
			Debug.Log("Analytics: " + category + "/" + action + "/" + label + "/" + value);
		}
	}
}
