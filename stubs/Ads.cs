// Stand-ins for the ad and tracking SDKs (AdMob with its Google Mobile Ads API, the Heyzap banner, OneAudience and
// the Google Analytics component), not rebuilt here. Ads fill at once and a shown ad is closed at once; what they
// are asked is logged.
using System;
using System.Collections.Generic;
using AlleTro;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message;
	}
}

namespace AlleTro
{
	/// <summary>A premium AdMob ad: requested, it loads (or fails when NoFill, set only by a test), shown, it opens and closes.</summary>
	public class AdMobAds
	{
		public static bool NoFill;
		private string adUnit;

		public event EventHandler OnAdLoaded;
		public event EventHandler<GoogleMobileAds.Api.AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler OnAdOpening;
		public event EventHandler OnAdClosed;

		public static AdMobAds Create(string adUnit) { return new AdMobAds { adUnit = adUnit }; }

		public void requestAdmobAd() {
			if (NoFill) {
				if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new GoogleMobileAds.Api.AdFailedToLoadEventArgs { Message = "No fill" });
			} else if (OnAdLoaded != null) {
				OnAdLoaded(this, EventArgs.Empty);
			}
		}

		public void showAdmobAd() {
			Debug.Log("AdMob: premium ad shown " + adUnit);
			if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
			if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
		}

		public void destroyAdMobAd() { Debug.Log("AdMob: premium ad destroyed"); }
	}
}

/// <summary>One AdMob ad; its events wait in Events (a test may add FAILED or REWARDED).</summary>
public class AdMobManager
{
	public enum AdMobState { LOADED, FAILED, REWARDED }

	public readonly Queue<AdMobState> Events = new Queue<AdMobState>();

	public void RequestAd() { Events.Enqueue(AdMobState.LOADED); }
	public bool IsThereAdEvents() { return Events.Count > 0; }
	public AdMobState NextAdEvent() { return Events.Dequeue(); }
}

public class AdMobAd
{
	private static AdMobAd instance;
	public static AdMobAd Instance { get { return instance ?? (instance = new AdMobAd()); } }

	public AdMobManager interstitial, rewarded, banner;

	public void initInterstitial() { interstitial = new AdMobManager(); }
	public void initRewarded() { rewarded = new AdMobManager(); }
}

public static class AdMobCallRevolution
{
	public static void showBanner() {
		Debug.Log("AdMob: banner shown");
		AdMobAd.Instance.banner = new AdMobManager();
		AdMobAd.Instance.banner.RequestAd();
	}

	/// <summary>The interstitial shows and is closed at once: Bridge's interstitial listener gets show, then hide.</summary>
	public static void showInterstitial(string tag) {
		Debug.Log("AdMob: interstitial shown " + tag);
		Bridge.Answer("InterstitialAdDisplayListener", () => Bridge.InterstitialAdDisplayListenerDelegate("show", tag));
		Bridge.Answer("InterstitialAdDisplayListener", () => Bridge.InterstitialAdDisplayListenerDelegate("hide", tag));
	}
}

public static class HeyzapBannerAdsManager
{
	public static void ShowHeyzapBannerAd() { Debug.Log("Heyzap: banner shown"); }
}

public class OneAudienceUnity : MonoBehaviour
{
	public void init(string apiKey) { Debug.Log("OneAudience: init"); }
}

public class GoogleAnalyticsV3 : MonoBehaviour { }
