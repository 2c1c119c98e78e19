using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlleTro;
using Purchases;

/// <summary>
/// Class defining all the methods which will handle specific events for both Android and iOS platforms which usually are done at the start of the application.
/// </summary>
public class AppEventHandler : MonoBehaviour
{
    /// <summary>
    /// Store any data which would be better to reference it from other classes
    /// </summary>
    private static AppEventHandlerData appData;
    /// <summary>
    /// An event that will be triggered when the application enters from background.
    /// </summary>
    public event ApplicationDidBecameActive OnApplicationDidBecameActive = delegate { };
    /// <summary>
    /// An event that will be triggered when a transaction has finished, successfully or not.
    /// </summary>
    public event TransactionCompleteEventHandler OnTransactionFinished = delegate { };

    public Action OnPlayerMadeAPurchase = delegate { };

    public const string DoubleCoinsId = "com.ws.train.driver.simulator.doublecoins";
    public const string NoAdsId = "com.ws.train.driver.simulator.noads";
    public const string PackIniId = "com.ws.train.driver.simulator.boostpackoffer";
    public const string PackStarterId = "com.ws.train.driver.simulator.starterpackoffer";
    public const string PackSkinsId = "com.ws.train.driver.simulator.pack02";
    public const string PackCarsId = "com.ws.train.driver.simulator.unlockalloffer";
    public const string PackStarterShopId = "com.ws.train.driver.simulator.starterpack";
    public const string PackBoostId = "com.ws.train.driver.simulator.boostpack";
    public const string PackShopSkinsId = "com.ws.train.driver.simulator.unlockallskins";
    public const string PackShopCarsId = "com.ws.train.driver.simulator.unlockall";
    private const string player3Id = "";
    private const string player4Id = "";

    private const string oldUnlockAllId = "com.ws.train.driver.simulator.unlockall";
#region Game Center and achievements information
    /// <summary>
    /// Array that contains all the achievement IDs that will be registered. They are not the same as what we used in the first release.
    /// </summary>
    public static readonly string[] Achievements = { "achievement_slow_robber", 
                                        "achievement_regular_robber", 
                                        "achievement_fast_robber", 
                                        "achievement_faster_robber", 
                                        "achievement_the_fastest_robber"};
    /// <summary>
    /// Array of scores needed to unlock the achievements in the Achievements array.
    /// </summary>
    public static readonly int[] AchievementPoints = { 2500, 
                                            10000, 
                                            100000, 
                                            1000000, 
                                            2000000};

    /// <summary>
    /// Array with the translated messages for the notifications
    /// </summary>
    string[] NotificationsText;

    /// <summary>
    /// Delays in seconds after which each of the notifications is shown
    /// </summary>
    private readonly int[] NotificationsTime = { 172800, 432000, 604800, 1296000, 2074000, 2592000, 5184000 };

    /// <summary>
    /// Translated message for the free gift notification
    /// </summary>
    string FreeGiftText;

    private bool isiOSorAndroid;
#endregion

#region AdMob        
#region Ad unit IDs
    private const string admobPremiumAdUnit = "YOUR_ADMOB_PREMIUM_AD_UNIT_ID";
    private const string admobPremiumRewardedAdUnit = "YOUR_ADMOB_PREMIUM_REWARDED_AD_UNIT_ID";
#endregion

    /// <summary>
    /// Variable to manage AdMob ads so they get displayed ok
    /// </summary>
    private bool firstAppLauch = false;
    /// <summary>
    /// Flag to check if the achievements have been loaded from Game Center
    /// </summary>
    private bool achievementsLoaded = false;
    /// <summary>
    /// Number of times the connection to Game Center has been requested.
    /// </summary>
    private int playerConnectionAttemps = 0;

    /// <summary>
    /// Maximum number of connection attempts to Game Center while the player is not connected.
    /// </summary>
    private int maxConnectionAttemps = 3;

    /// <summary>
    /// Flag to know if no ad has been closed yet.
    /// </summary>
    private bool firstAd = true;

    /// <summary>
    /// Flag to check if billing can start retrieving purchases IF connected and success (ONLY WORK ON ANDROID)
    /// </summary>
    private bool checkPurchases;
#endregion

#region Singleton
    /// <summary>
    /// Current instance of the AppEventHandler class that works as a singleton
    /// </summary>
        private static AppEventHandler instance = null;
    /// <summary>
    /// AppEventHandler instance as a read only variable
    /// </summary>
        public static AppEventHandler Instance { get { return instance; } }
#endregion

#region Variables
        /// <summary>
        /// Flag set when the application regains focus so the next interstitial is logged as shown on becoming active.
        /// </summary>
        private bool isAppDidBecomeActive = false;

        /// <summary>
        /// Seconds to elapse in the main menu between interstitial ads.
        /// </summary>
        public float TimeBetweenAds = 30f;

        private bool anuncio;
        /// <summary>
        /// Number of races to elapse to show an add
        /// </summary>
        public static int RacesBetweenAds = 2;

        /// <summary>
        /// Static, so the timer is shared across instances and can be reset from elsewhere through
        /// ResetAdvertisingTimer.
        /// </summary>
        private static float totalTime = 0f;

        /// <summary>
        /// Number of races elapsed since the last add
        /// </summary>
        private static int addRaces = 1;
#endregion

        AlleTro.AdMobAds admobAds;

    /// <summary>
    /// Manages all the initialization methods that will be called once and remains in the instance along different scenes.
    /// </summary>
    void Awake() 
    {
        // Each Awake overwrites the singleton, so the last created instance is the one returned by
        // Instance.
        instance = this;

        // Get the values from a ScriptableObject instance.
        appData = AppEventHandlerData.Instance;

        // Both run on every platform. InitAndroid registers the Game Center listeners and may
        // start login.
        InitIOS();
        InitAndroid();

        // Find out what platform the player is currently in to set certain flags.
        isiOSorAndroid = Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;

        // --- Init Billing     
        InitBilling();
    }

    /// <summary>
    /// Registers only non-empty achievement ids. The handler added here removes itself once the
    /// list has been processed.
    /// </summary>
    private void InitAchievements() {
        // Init Achievements addon
        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++) {
            if (!String.IsNullOrEmpty(PurchasesManager.Instance.Characters[i].AchievementId)) {
                Bridge.RegisterAchievement(PurchasesManager.Instance.Characters[i].AchievementId);
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++) {
            if (!String.IsNullOrEmpty(PurchasesManager.Instance.Vehicles[i].AchievementId)) {
                Bridge.RegisterAchievement(PurchasesManager.Instance.Vehicles[i].AchievementId);
            }
        }

        Bridge.LoadAchievements();
        Bridge.OnAchievementsLoaded += OnAchievementsLoaded;
        Bridge.addEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
    }

    /// <summary>
    /// Two-way sync for items not bought with real money. An unlocked item missing on Game Center
    /// is reported, and an achievement obtained on Game Center unlocks the item locally. Real-money
    /// items are left to checkPendingPurchases.
    /// </summary>
    private void OnAchievementsLoaded(List<AchievementInfo> achievementList) {
        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++) {
            if (PurchasesManager.Instance.Characters[i].Currency != CurrencyType.RealMoney) {
                AchievementInfo aux = getAchievement(PurchasesManager.Instance.Characters[i].AchievementId, achievementList);
                if (aux != null) {
                    if (PurchasesManager.Instance.Characters[i].IsUnlocked && !aux.Obtained) {
                        Bridge.UnlockAchievement(aux.Id);
                    } else if (!PurchasesManager.Instance.Characters[i].IsUnlocked && aux.Obtained) {
                        PurchasesManager.Instance.UnlockCharacter(i, false, true);
                    }
                }

            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++) {
            if (PurchasesManager.Instance.Vehicles[i].Currency != CurrencyType.RealMoney) {
                AchievementInfo aux = getAchievement(PurchasesManager.Instance.Vehicles[i].AchievementId, achievementList);
                if (aux != null) {
                    if (PurchasesManager.Instance.Vehicles[i].IsUnlocked && !aux.Obtained) {
                        Bridge.UnlockAchievement(aux.Id);
                    } else if (!PurchasesManager.Instance.Vehicles[i].IsUnlocked && aux.Obtained) {
                        PurchasesManager.Instance.UnlockVehicle(i, false, true);
                    }
                }

            }
        }

        // Set before unsubscribing so OnGameCenterAuth does not register and load the achievements
        // again. Removing the handler keeps a later load event from repeating the sync.
        achievementsLoaded = true;
        Bridge.removeEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");
        Bridge.OnAchievementsLoaded -= OnAchievementsLoaded;
    }

    private AchievementInfo getAchievement(string id, List<AchievementInfo> achievementList) {
        // Returns null when no achievement has this id, including a null or empty id; callers skip
        // such items.
        return achievementList.Find(achievement => {return achievement.Id == id;});
    }

    void Start() 
    {
        // --- Translate
        var languageFile = TranslationsManager.Instance;
       
        // NotificationsText is sized from NotificationsTime so the indices match. Adding a delay
        // needs a matching translation here, or that slot stays null.
        NotificationsText = new string[NotificationsTime.Length];
        NotificationsText[0] = languageFile.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_01");
        NotificationsText[1]= languageFile.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_02");
        NotificationsText[2] = languageFile.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_03");
        NotificationsText[3] = languageFile.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_04");
        NotificationsText[4] = languageFile.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_05");
        NotificationsText[5] = languageFile.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_06");
        NotificationsText[6] = languageFile.GetTranslationWithFullId("NOTIFICACIONES/NOTIFICACION_07");

        string iconSrt = "⛽";
        // The translated text is wrapped with the icon on both sides.
        FreeGiftText = iconSrt + " " + languageFile.GetTranslationWithFullId("NOTIFICACIONES/FREE_GIFT") + " " + iconSrt;        

        // --- GoogleAnalytics
        Bridge.StartSessionGoogleAnalytics(GetComponent<GoogleAnalyticsV3>());

        if (isiOSorAndroid) 
        { 
            // --- Oneaudience
            OneAudienceUnity oneAudienceUnity = GetComponent<OneAudienceUnity>();
            oneAudienceUnity.init("YOUR_ONEAUDIENCE_API_KEY");

            // --- AdMob
            AdMobAd.Instance.initInterstitial();
            AdMobAd.Instance.initRewarded();
            AdMobAd.Instance.interstitial.RequestAd();
            AdMobAd.Instance.rewarded.RequestAd();

            // --- Heyzap
            Bridge.startHeyzapAds("YOUR_HEYZAP_PUBLISHER_ID", "FLAG_DISABLE_AUTOMATIC_FETCHING");
            Bridge.setDisplayListenerHeyzapAds("InterstitialAdDisplayListener");
            Bridge.setDisplayListenerHeyzapAds("VideoAdDisplayListener");
            Bridge.setDisplayListenerHeyzapAds("IncentivizedAdDisplayListener");

            Bridge.InterstitialAdDisplayListenerDelegate += InterstitialAdDisplayListener;
            Bridge.VideoAdDisplayListenerDelegate += VideoAdDisplayListener;
            Bridge.IncentivizedAdDisplayListenerDelegate += IncentivizedAdDisplayListener;

            Bridge.fetchHZInterstitialAd("main-menu");            
            Bridge.fetchHZInterstitialAd("score-menu");
            Bridge.fetchHZIncentivizedAd("free-coins");
            Bridge.fetchHZIncentivizedAd("free-box");
            Bridge.fetchHZIncentivizedAd("save-me");

            // Init advertising if player don't have no ads.
            if (!GameData.LoadNoAds() && !GameData.LoadTutorial())
            {
                admobAds = AdMobAds.Create(admobPremiumAdUnit);
                admobAds.OnAdClosed += HandleOnAdClosed;
                admobAds.OnAdFailedToLoad += HandleOnAdFailedLoaded;
                admobAds.OnAdOpening += HandleOnAdOpened;
                admobAds.OnAdLoaded += HandleOnAdLoaded;

                StartCoroutine(DelayedShowCarousel());
            }

            // With no-ads owned, Game Center login starts here. In the ad path it is also started
            // from the carousel close callback and from the ad close handlers.
            if (isiOSorAndroid && GameData.LoadNoAds()) { Bridge.initGameCenterManager(); }

            // Notifications and Badges for the Game
            // --- Refresh notifications
            Bridge.RequestNotificationPermissions();
            // --- Cancel pending notifications
            Bridge.CancelAllLocalNotifications();
            // --- Remove icon badge number from notifications
            Bridge.ApplicationIconBadgeNumber(0);
        }

        GameData.DisableFirstTimeUseBehaviourIfNecessary();

    }

    /// <summary>
    /// Waits for loading to finish, plus 2 seconds, before deciding between the carousel and the
    /// AdMob banner and premium ad. admobAds is always set here, since this only starts after it is
    /// created.
    /// </summary>
    private IEnumerator DelayedShowCarousel() {
        // Esperamos a que el juego esté cargado
        while (!PatternSystem.Instance.GetLoadingComplete()) {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        CarouselPromotionsViewController carouselView = FindObjectOfType<CarouselPromotionsViewController>();
        Camera cam = carouselView != null ? carouselView.transform.Find("UI Root/CarouselView").GetComponent<Camera>() : null;
        if (cam != null) {
            cam.enabled = false;
        }
        if (carouselView != null) {
            if (cam != null) { cam.enabled = false; }
            // The first callback gets whether the promotion was shown; if not, the banner and
            // premium ad are requested at once. The second callback runs when the box is closed
            // and also starts Game Center login.
            carouselView.ShowIfMustShowOnStart(
                //Acción que se ejecuta cuando se ha mostrado la shoppromotion onstart
                (bool shown) => {
                    //Habilitamos la cámara principal
                    if (cam != null) { cam.enabled = true; }
                    if (!shown) {
                        //Mostramos el banner de ADmob
                        AdMobCallRevolution.showBanner();
                        if (cam != null) { cam.enabled = false; }
                        //Cragamos un anuncio de admob premium
                        admobAds.requestAdmobAd();
                    }
                },
                //Acción que ejecuta en el onclose dleright de la caja
                ()=> {
                    if (cam != null) { cam.enabled = false; }
                    //Conectamos con game center (login)
                    Bridge.initGameCenterManager();
                    //Cargamos el anuncio de admob premium
                    admobAds.requestAdmobAd();
                    //Mostramos el banner admob
                    AdMobCallRevolution.showBanner();
                },
                5f
            );
        } else { //Si no es necesario mostrar ningun anuncio
                //Mostramos el banner admob
            AdMobCallRevolution.showBanner();
            //Cargamos el anuncio de admob premium
            admobAds.requestAdmobAd();
        }
    }

    /// <summary>
    /// Clears the ready flag that OnApplicationFocus uses. Every show, hide, fail and result path
    /// of the ads calls this.
    /// </summary>
    public void NotifyAdShown()
    {
        anuncio = false;
    }

    /// <summary>
    /// Platform specific initialization for iOS. Right now it does not do anything but keep for future support.
    /// </summary>
    void InitIOS() 
    {
    }

    void InitAndroid() 
    {
        // --- Add listeners(plugins)		
        Bridge.addEventListener("GAME_CENTER_PLAYER_AUTHENTICATED");
        Bridge.addEventListener("GAME_CENTER_LEADERBOARD_SCORE_LOADED");            
        Bridge.addEventListener("PLAYER_DISCONNECTED");            
        Bridge.OnGameCenterAuth+= OnGameCenterAuth;
        Bridge.OnScoreLoaded += OnScoreLoaded;
        Bridge.OnPlayerDisconnected += OnPlayerDisconnected;

        // When the bridge already reports a connected player, auth handling runs now, so
        // achievements and score are processed without waiting for an auth event.
        if (Bridge.IsPlayerConnected) {
            OnGameCenterAuth(true);
        }

        // Login attempts are counted across launches. A previously connected player always
        // retries; otherwise at most maxConnectionAttemps tries are made. Example: stored 2 gives
        // one more try and saves 3; on the next launch 3 < 3 fails and no login is started.
        int attemps = GameData.LoadPlayerConnectionAttemps();
        if (GameData.LoadPlayerConnected() || attemps < maxConnectionAttemps) {
            attemps++;
            GameData.SavePlayerConnectionAttemps(attemps);
            Bridge.initGameCenterManager();
        }
    }

    /// <summary>
    /// Flag so the billing products and listeners are registered only once
    /// </summary>
    static bool listnersAddedBilling = false;

    void InitBilling()
    {
        // The flag is static, so products and billing listeners are registered once per process,
        // even if a new AppEventHandler is created.
        if (listnersAddedBilling)
            return;

        // 2x Coins & MaxLvl
        Bridge.addProduct(AppEventHandler.DoubleCoinsId);                         // --- I don't know if it's needed on Android
        Bridge.addProduct(AppEventHandler.NoAdsId);          // --- I don't know if it's needed on Android
        Bridge.addProduct(oldUnlockAllId); //OLD Hurry Train 2 bundle. Required for purchase check
        Bridge.addProduct(PackCarsId); //OLD Hurry Train 2 bundle. Required for purchase check
        
        //Register the products to the purchases manager
        foreach (VehicleData v in PurchasesManager.Instance.Vehicles) {
            // Only real-money items with a product id are registered with the store.
            if (v.Currency == CurrencyType.RealMoney && !String.IsNullOrEmpty(v.ProductId)) {
                Bridge.addProduct(v.ProductId);
            }
        }

        foreach (CharacterData c in PurchasesManager.Instance.Characters) {
            if (c.Currency == CurrencyType.RealMoney && !String.IsNullOrEmpty(c.ProductId)) {
                Bridge.addProduct(c.ProductId);
            }
        }

        foreach (Pack p in PurchasesManager.Instance.Packs) {
            Bridge.addProduct(p.Id);
        }

        foreach (Pack p in PurchasesManager.Instance.CoinPacks) {
            Bridge.addProduct(p.Id);
        }

        foreach (Pack p in PurchasesManager.Instance.BuckPacks) {
            Bridge.addProduct(p.Id);
        }

        // The billing handlers are subscribed before SubscribeInAppPurchases and loadStore, so
        // they are in place when the store answers.
        Bridge.addEventListener("ON_PRODUCT_PURCHASED");
        Bridge.addEventListener("ON_PRODUCT_CONSUMED");
        Bridge.OnProductConsumed += OnProductConsumed;
        Bridge.addEventListener("ON_BILLING_SETUP_FINISHED");
        // ------------------------------------------------------------------------
        Bridge.OnBillingConnected += OnBillingConnected;
        Bridge.OnTransactionComplete += OnTransactionComplete;

        // ------------------------------------------------------------------------
        Bridge.SubscribeInAppPurchases();
        // -- Load purchases for current

        Bridge.loadStore();
        listnersAddedBilling = true;
    }

    void OnApplicationQuit()
    {
        GameData.SaveToDisk();
    }

    void OnApplicationFocus(bool focus)
    {
        // Store purchase flows take the app out of focus. Skipping while buying, and for 2 seconds
        // after buyingEnd, keeps the return from the store from triggering an interstitial.
        if (PatternSystem.instance.GetLoadingComplete() && !GameData.LoadTutorial() &&
            !ShopCharacter.instance.buying && Time.time - ShopCharacter.instance.buyingEnd > 2.0f && GameAttribute.gameAttribute != null)
        {
            // Only in menus (not animating, not on the premium screen) or in a paused run that is
            // not resuming.
            if ((!GameAttribute.gameAttribute.isPlaying && !MainMenuSceneController.Instance.IsAnimation() && !GUIController.instance.PlayerIsOnPremiunScreen()) ||
                (GameAttribute.gameAttribute.isPlaying && GameAttribute.gameAttribute.pause && !GUIController.instance.IsResuming()))
            {
                if (focus)
                {
                    Debug.Log("ALEX ADSBECOME--->ONAPPLICATIONFOCUS TRUE variable anuncio: " + anuncio);
                    // anuncio is true only after an ad was reported loaded or available at least 5
                    // seconds ago and no ad has been shown since.
                    if (anuncio)
                    {
                        NotifyAdShown();
                        Debug.Log("ALEX ADSBECOME--->if anuncio true become active now");
                        isAppDidBecomeActive = true;
                        totalTime = 0;
                        // Marks the next interstitial for the "application-did-become-active"
                        // analytics label. Resetting totalTime keeps the main-menu timer from
                        // firing right after it.
                        StartCoroutine(DelayedShowPromotion(1f));
                    }
                }
            }
        }
    }

    void OnApplicationPause(bool paused) {
        if (paused) {
            // State is written to disk before going to the background, since the OS may end the
            // process there.
            GameData.SaveMissionsAttributes();

            if (SoundManager.Instance != null) {
                SoundManager.Instance.PauseAllSounds();
            }

            GameData.SaveToDisk();
            // Notifications and Badges for the Game
            // --- Programar nottis de descanso        
            
            if (isiOSorAndroid && NotificationsText != null) {
                // The seven delays are 2, 5, 7, 15, about 24, 30 and 60 days (172800 s = 2 ×
                // 86400). They are scheduled on every pause, and resume cancels them all, so they
                // only fire if the app stays in the background.
                for (int i=0;i < NotificationsTime.Length;i++)
                {
                    Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                }

                // --- Avisar del regalito si toca
                if (!ShopCharacter.Instance.IsFreeBoxAvailable()) {
                    // Seconds until the next free box, from a difference of 100-ns ticks,
                    // truncated by the cast. Example: a box due in 90 minutes gives 5400. A time
                    // already past gives a negative value, which is passed on as is.
                    int time = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks)).TotalSeconds;
                    int time2 = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks)).TotalSeconds;

                    if (ShopCharacter.Instance.MaxFreeBoxes()) {
                        Bridge.ScheduleNotification(time2, FreeGiftText, true, 1);
                    } else {
                        // Notifies at the earlier of the two moments. Example: time 1800 and time2
                        // 7200 gives 1800. When MaxFreeBoxes is true, only the reset time is used.
                        Bridge.ScheduleNotification((time < time2) ? time : time2, FreeGiftText, true, 1);
                    }
                }
            }

            if (GameAttribute.gameAttribute != null && GUIController.instance != null)
            {
                // Suspends a run that is not paused, or one caught mid-resume. On resume only a
                // run marked suspended is resumed.
                if (!GameAttribute.gameAttribute.pause || GUIController.instance.IsResuming())
                {
                    GUICallbacks.instance.OnClickGPSuspend();
                }
            }

        } else {

            if (SoundManager.Instance != null) {
                SoundManager.Instance.ResumeAllSounds();
            }


            if (GUIController.Instance != null) {
                GUIController.Instance.FreeBox();
            }

            if (isiOSorAndroid) {
                // Clears the notifications scheduled on pause and the badge, so nothing fires
                // while the app is in the foreground.
                Bridge.CancelAllLocalNotifications();
                Bridge.ApplicationIconBadgeNumber(0);     
            }

            if (GameAttribute.gameAttribute != null && GameAttribute.gameAttribute.suspended) {
                GUICallbacks.instance.OnClickGPResumeSuspend();
            }


            // The event starts with an empty delegate, so it can be invoked without a null check.
            OnApplicationDidBecameActive();
        }
    }

    void delayedShowPromotion()
    {        
         StartCoroutine(DelayedShowPromotion(5f));
    }

    IEnumerator DelayedShowPromotion(float time)
    {
        
        yield return new WaitForSeconds(time);
        // Same wait as StartPremiumAd, after the initial delay.
        while (GUIController.Instance == null || GUIController.Instance.IsPanelNews())
        {
            yield return 0;
        }
        ShowPromotion();
    }
    /// <summary>
    /// Same reward routing as the "incentivized_result_complete" branch below: save-me, then a free
    /// box on the main panel, then free coins. Keep both in step.
    /// </summary>
    private void HandleOnRewardedAdRewarded()
    {
        if (GUIController.instance.IsPanelSaveMe())
        {
            GUICallbacks.instance.OnGPSaveMeVideoComplete();
        }
        else if (GUIController.instance.IsPanelIni())
        {
            ShopCharacter.instance.UseFreeBox();
        } else
        {
            // Play sounds effect
            if (SoundManager.Instance != null) {
                SoundManager.Instance.Play("BuyClick");
            }
            ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins, "FreeCoins");
        }            
    }

    private void HandleOnBannerFailedLoaded() {
        Debug.Log("ADMOB - Banner Failed, showing heyzap");
        HeyzapBannerAdsManager.ShowHeyzapBannerAd();
    }

    // Update is called once per frame
    void Update() 
    {
        // --- Update AdMob (iOS&Android)
        if (AdMobAd.Instance != null && isiOSorAndroid) {
            // Drains every queued event each frame, so several events from one frame are all
            // handled.
            while (AdMobAd.Instance.interstitial != null && AdMobAd.Instance.interstitial.IsThereAdEvents()) {
                AdMobManager.AdMobState state = AdMobAd.Instance.interstitial.NextAdEvent();
                switch (state) {
                    case AdMobManager.AdMobState.LOADED:
                    // A loaded interstitial marks an ad ready only after the 5-second wait in
                    // AdPrepared.
                    StartCoroutine(AdPrepared(5f));
                        break;
                }
            }
            while (AdMobAd.Instance.rewarded != null && AdMobAd.Instance.rewarded.IsThereAdEvents()) {
                AdMobManager.AdMobState stateRewarded = AdMobAd.Instance.rewarded.NextAdEvent();
                switch (stateRewarded) {
                    case AdMobManager.AdMobState.REWARDED:
                        HandleOnRewardedAdRewarded();
                        break;
                    case AdMobManager.AdMobState.LOADED:
                        StartCoroutine(AdPrepared(5f));
                        break;
                }
            }

            while (AdMobAd.Instance.banner != null && AdMobAd.Instance.banner.IsThereAdEvents()) {
                AdMobManager.AdMobState state = AdMobAd.Instance.banner.NextAdEvent();
                switch (state) {
                    case AdMobManager.AdMobState.FAILED:
                        HandleOnBannerFailedLoaded();
                        break;
                }
            }
        }

        // --- iOS, Android
        // Solo mostramos promos por tiempo si no estamos en partida ni en cambio de planta ni en comprar + Vidas
        if (isiOSorAndroid && PatternSystem.instance.GetLoadingComplete() && !GameData.LoadTutorial() && GameAttribute.gameAttribute != null &&
            !GameAttribute.gameAttribute.isPlaying && GUIController.Instance != null && GUIController.instance.IsPanelIni() &&
            !GUIController.instance.IsPanelReward() && !GUIController.instance.IsPanelNews())
        {
            // The timer stops while the rate-me panel is open and only runs on the main menu
            // panel. With TimeBetweenAds at 30, an interstitial is shown after 30 seconds there.
            if (!GUIController.Instance.IsPanelRateMe()) {
                totalTime += Time.deltaTime;
            }

            if (totalTime >= TimeBetweenAds && GUIController.instance.IsPanelIni() && 
                GameController.Instance != null &&
                !GameController.instace.noAds)
            {
                NotifyAdShown();
                AdMobCallRevolution.showInterstitial("main-menu");
                Bridge.logEventGoogleAnalytics("Ads","Show Static", "main-menu", null);
                totalTime = 0;
            }
        }

        // --- Check processed purchases iOS-Android
        if (checkPurchases) {
            // --- Check unibillDeal
            checkPendingPurchases();
            // --- Set false
            checkPurchases = false;
        }

        /* Ability to exit the game simply pressing back key while on main menu screen*/
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape first pauses a run unless the pause or consumables panel is open, then opens
            // the quit dialog. Each press creates a new dialog.
            if (GUIController.Instance != null && !GUIController.instance.IsPanelPause() && !GUIController.instance.IsPanelConsumibles()) {
                GUICallbacks.instance.OnClickGPPause();
            }
            if (GUIController.Instance != null) {
                Dialog d = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_48"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_49"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_50"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_51"));
                d.OnComplete += OnQuitDialogComplete;
            }
        }
    }

    private void OnQuitDialogComplete(bool result) {
        if (result) {
            if (isiOSorAndroid) {
                // Medimos el tiempo que llevamos aqui.. (NOTIFICATIONS)
                // --- Programar nottis de descanso
                for (int i = 0; i < NotificationsTime.Length; i++) {
                    Bridge.ScheduleNotification(NotificationsTime[i], NotificationsText[i], true, 1);
                }

                // --- Avisar del regalito si toca
                if (ShopCharacter.Instance != null && !ShopCharacter.Instance.IsFreeBoxAvailable()) {
                    int time = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxTime().Ticks - DateTime.UtcNow.Ticks)).TotalSeconds;
                    int time2 = (int)(new TimeSpan(ShopCharacter.Instance.GetNextFreeBoxResetTime().Ticks - DateTime.UtcNow.Ticks)).TotalSeconds;

                    if (ShopCharacter.Instance.MaxFreeBoxes()) {
                        Bridge.ScheduleNotification(time2, FreeGiftText, true, 1);
                    } else {
                        Bridge.ScheduleNotification((time < time2) ? time : time2, FreeGiftText, true, 1);
                    }
                }

            }

            Application.Quit();
        }
    }

    /// <summary>
    /// Method that tells when the application did enter background. Right now it does not do anything but keep for future support.
    /// </summary>
    void OnApplicationDidEnterBackground() 
    {
    }

    /// <summary>
    /// Method that tells when the application will resign to being active. Right now it does not do anything but keep for future support.
    /// </summary>
    void OnApplicationWillResignActive() 
    {
    }

    /// <summary>
    /// Method that tells when the application did become active. Right now it does not do anything but keep for future support.
    /// </summary>
    void OnApplicationDidBecomeActive() 
    {
    }

    /// <summary>
    /// Method to know from other scripts how to know if the player is already connected.
    /// </summary>
    /// <returns>Boolean value dependent of GameData's member variable (false by default).</returns>
    public static bool IsPlayerGameCenterAuthenticated() 
    {        
        return GameData.LoadPlayerConnected();
    }

    /// <summary>
    /// Method called when the authentication into Game Centre ends. It saves whether the player is connected and,
    /// when he is, shows the leaderboard if requested, loads the player score and unlocks the reached achievements.
    /// </summary>
    /// <param name="resultIsSucceeded">Determines if the authentication was successful.</param>
    public void OnGameCenterAuth(bool resultIsSucceeded) 
    {
        // Saved before the early return, so a failed auth records the player as not connected.
        GameData.SavePlayerConnected(resultIsSucceeded);
        if (!resultIsSucceeded) { return; }
        if (!achievementsLoaded) { InitAchievements(); }

        //If the user will like to see the leaderboards, we show the leaderboard, if not we will just authenticate him
        if (GameData.LoadShowingLeaderboard()) {
            GameData.SaveShowingLeaderboard(false);
            Bridge.showLeaderboard(appData.LeaderboardId);
        }

        // --- Load current score
        Bridge.loadCurrentPlayerScore(appData.LeaderboardId);

        // --- Report achivement unlocked
        for (int i = 0; i < Achievements.Length; i++)
        {
            // --- Check unlocked achievements
            if (GameData.LoadHighScore() >= AchievementPoints[i])
            {
                // --- Report
                Bridge.UnlockAchievement(Achievements[i]);
            }

        }
    }

    /// <summary>
    /// Called when the score is loaded. If it is higher than the local one it is saved in GameData, and if the local
    /// one is higher it is reported to the leaderboard.
    /// </summary>
    /// <param name="resultIsSucceeded">Obvious result, true or false.</param>
    /// <param name="loadedScore">The high score found in the player account.</param>
    public void OnScoreLoaded(bool resultIsSucceeded, int loadedScore) 
    {
        // Keeps the higher of the two scores. Example: loaded 5000 and local 8000 reports 8000;
        // loaded 9000 and local 8000 saves 9000, and since 9000 > 9000 is false nothing is
        // reported.
        if (resultIsSucceeded) {
            if (loadedScore > GameData.LoadHighScore()) {
                GameData.SaveHighScore(loadedScore);
                GUIController.instance.SetHighScore(GameData.LoadHighScore());
            }

            if (GameData.LoadHighScore() > 0 && GameData.LoadHighScore() > loadedScore) {
                Bridge.reportScore(GameData.LoadHighScore(), appData.LeaderboardId);
            }
        }
    }

    /// <summary>
    /// Called when the player disconnects from Game Center.
    /// </summary>
    private void OnPlayerDisconnected() 
    {
        GameData.SavePlayerConnected(false);
    }

    /// <summary>
    /// Called when the transaction has finished.
    /// </summary>
    /// <param name="state">What state it is since purchasing finishes up.</param>
    /// <param name="productIdentifier">The identifier for specific in-app purchase.</param>
    /// <param name="error">Error while processing the transaction.</param>
    /// <param name="isSuccess">Determines if everything has been successful.</param>
    private void OnTransactionComplete(string state, string productIdentifier, string error, bool isSuccess)
    {   
        if (isSuccess)
        {
            OnProcessingPurchasedProduct(productIdentifier);

            // Play sounds effect
            if (SoundManager.Instance != null) {
                SoundManager.Instance.Play("BuyClick");
            }

            OnTransactionFinished(true);
        }else
        {
            
            // A cancelled purchase started from save-me resets the save-me flow.
            if(error=="ON_BILLING_SETUP_FINISHED" || error=="BILLINGHELPERR_USER_CANCELLED" )
            {
                if(GameData.LoadBuyingNutsFromSaveMe())
                {
                    GameData.SaveBuyingNutsFromSaveMe(false);
                    GameController.instace.ResetSaveMe();
                }
            }            
            else if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE") {
                Dialog d = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                d.OnComplete += OnCompleteMessage;
            } else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED") {
                Dialog d = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                d.OnComplete += OnCompleteMessage;
            } else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" || error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" || error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED") {
                Dialog d = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                d.OnComplete += OnCompleteMessage;
            }
			
            // --- Force close and unlock the ban of clicks in the shop
            if (ShopCharacter.Instance != null) {
                // Cleared on every failure so the shop accepts clicks again.
                ShopCharacter.instance.buying = false;
            }

            OnTransactionFinished(false);

        }
    }

    /// <summary>
    /// When the purchase has been successfully completed save the car, skin or pack.
    /// </summary>
    private void OnProcessingPurchasedProduct(string packId)
    {
        // Vehicles and characters return on the first match. Packs, coin packs, buck packs and the
        // fixed ids are all checked, so an id listed in several of them is handled by each.
        for(int i= 0;i< PurchasesManager.Instance.Vehicles.Length; i++) {
            if(packId == PurchasesManager.Instance.Vehicles[i].ProductId) {
                PurchasesManager.Instance.UnlockVehicle(i, true, true);
                if (ShopCharacter.Instance != null) {
                    ShopCharacter.Instance.SelectCar(i);
                    ShopCharacter.instance.buying = false;
                }
                return;
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++) {
            if (packId == PurchasesManager.Instance.Characters[i].ProductId) {
                PurchasesManager.Instance.UnlockCharacter(i, true, true);
                if (ShopCharacter.Instance != null) {
                    ShopCharacter.Instance.SelectSkin(i);
                    ShopCharacter.instance.buying = false;
                }
                return;
            }
        }

        foreach (Pack p in PurchasesManager.Instance.Packs) {
            if (p.Id == packId) {
                // Consumable packs are not granted here; Bridge.Consume triggers
                // OnProductConsumed, which grants them. Granting here as well would give the
                // contents twice.
                if (p.IsConsumable) {
                    Bridge.Consume(packId);
                } else {
                    p.OnPackBought(true);
                    if (ShopCharacter.Instance != null) {
                        ShopCharacter.instance.buying = false;
                    }
                }
            }

            // The banner is shown for any matched pack, consumable or not.
            if (p.Id == packId && GUIController.Instance != null) {
                GUIController.Instance.ShowBanner();
            }
        }

        foreach (Pack p in PurchasesManager.Instance.CoinPacks) {
            if (p.Id == packId) {
                Bridge.Consume(packId);
            }
        }

        foreach (Pack p in PurchasesManager.Instance.BuckPacks) {
            if (p.Id == packId) {
                Bridge.Consume(packId);
            }
        }

        switch(packId)
        {
            case AppEventHandler.DoubleCoinsId:
                PurchasesManager.Instance.BuyCoinsx2();
                if (ShopCharacter.Instance != null) {
                    ShopCharacter.instance.buying = false;
                }
                break;
            case AppEventHandler.NoAdsId:
                PurchasesManager.Instance.BuyNoAds();
                if (ShopCharacter.Instance != null) {
                    ShopCharacter.instance.buying = false;
                }
                break;    
        }

    }

    public void OnProductConsumed(bool isSuccess, string productIdentifier, string error)
    {
        if (isSuccess)
        {
            OnProcessingConsumeProduct(productIdentifier);
        }
        else
        {
            if (error == "ON_BILLING_SETUP_FINISHED" || error == "BILLINGHELPERR_USER_CANCELLED")
            {
                if (GameData.LoadBuyingNutsFromSaveMe())
                {
                    GameData.SaveBuyingNutsFromSaveMe(false);
                    GameController.instace.ResetSaveMe();
                }
            }
            else if (error == "BILLING_RESPONSE_RESULT_BILLING_UNAVAILABLE")
            {
                Dialog d = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_37"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_38"));
                d.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_ALREADY_OWNED")
            {
                Dialog d = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_40"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_41"));
                d.OnComplete += OnCompleteMessage;
            }
            else if (error == "BILLING_RESPONSE_RESULT_ITEM_UNAVAILABLE" || error == "BILLING_RESPONSE_RESULT_DEVELOPER_ERROR" || error == "BILLING_RESPONSE_RESULT_ERROR" || error == "BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED")
            {
                Dialog d = Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_35"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_36"));
                d.OnComplete += OnCompleteMessage;
            }

            // --- Force close and unlock the ban of clicks in the shop
            if (ShopCharacter.Instance != null) {
                ShopCharacter.instance.buying = false;
            }

        }
    }

    /// <summary>
    /// Grants consumables after a successful consume. The Packs loop does not return, but coin and
    /// buck packs stop at the first match.
    /// </summary>
    private static void OnProcessingConsumeProduct(string packId) {

        foreach (Pack p in PurchasesManager.Instance.Packs) {
            if (p.Id == packId) {
                p.OnPackBought(true);
                if (ShopCharacter.Instance != null) {
                    ShopCharacter.instance.buying = false;
                }
                if (GUIController.Instance != null) {
                    GUIController.Instance.ShowBanner();
                }                
            }
        }

        foreach (Pack p in PurchasesManager.Instance.CoinPacks) {
            if (packId == p.Id) {
                p.OnPackBought(true);
                return;
            }
        }

        foreach (Pack p in PurchasesManager.Instance.BuckPacks) {
            if (packId == p.Id) {
                p.OnPackBought(true);

                // If the bucks were bought from the save-me screen and the player is still in a
                // run with no lives left, the save-me is applied. Invoke looks the method up by
                // name, so renaming DoSaveMe breaks this without a compile error.
                if (GameData.LoadBuyingNutsFromSaveMe()) {
                    GameData.SaveBuyingNutsFromSaveMe(false);
                    if (GameController.Instance != null && GameController.instace.IsPlaying() && GameAttribute.gameAttribute.life<=0)
                    {
                        ShopCharacter.Instance.Invoke("DoSaveMe", 0.1f);
                    }
                }
                return;
            }
        }
    }

    /// <summary>
    /// Called when the billing service has been connected. If it succeeds the product details are requested.
    /// </summary>
    /// <param name="isSuccess">Determines if the connection has been successful.</param>
    void OnBillingConnected(bool isSuccess)
    {
        // Unsubscribes itself, so only the first connection result requests product details.
        Bridge.OnBillingConnected -= OnBillingConnected;

        if (isSuccess)
        {
            Bridge.addEventListener("ON_RETRIEVE_PRODUC_FINISHED");
            Bridge.OnRetrieveProductFinished += OnRetriveProductsFinised;
            Bridge.RetrieveProducDetails();

        }
    }

    /// <summary>
    /// Called when the product details have been retrieved. If it succeeds the pending purchases are checked
    /// on the next frame, otherwise an error dialog is shown.
    /// </summary>
    /// <param name="isSuccess">Determines if the product details have been retrieved.</param>
    void OnRetriveProductsFinised(bool isSuccess)
    {
        // Unsubscribes itself, so pending purchases are checked once per retrieval.
        Bridge.OnRetrieveProductFinished -= OnRetriveProductsFinised;

        if (isSuccess)
        {
            // The check itself runs in Update on the next frame, which then clears the flag.
            checkPurchases = true;
        }else
        {
            Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_42"),
                                Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_43"));
        }
    }

    /// <summary>
    /// Reconciles local unlock state with what the store reports as owned. Items owned but not
    /// recorded are granted, and items recorded but no longer owned are refunded.
    /// </summary>
    void checkPendingPurchases()
    {
        // Coins 2x
        if (Bridge.IsProductPurchased(DoubleCoinsId)) {
            if (!GameData.LoadCoinsx2()) {
                PurchasesManager.Instance.BuyCoinsx2();
            }
        }
        else if (GameData.LoadCoinsx2()) {
            PurchasesManager.Instance.RefundCoinsx2();
        } 
        

        // No ads
        if (Bridge.IsProductPurchased(NoAdsId)) {
            if (!GameData.LoadNoAds()) {
                PurchasesManager.Instance.BuyNoAds();
            }
        }
        else if (GameData.LoadNoAds()) {
            PurchasesManager.Instance.RefundNoAds();
        }

        for (int i = 0; i < PurchasesManager.Instance.Vehicles.Length; i++) {
            string id = PurchasesManager.Instance.Vehicles[i].ProductId;
            if (!String.IsNullOrEmpty(id) && Bridge.IsProductPurchased(id)) {
                if (!GameData.LoadUnlockCar(i)) {
                    PurchasesManager.Instance.UnlockVehicle(i, false, false);
                }
            }
            //if mark as unlocked
            else if (PurchasesManager.Instance.Vehicles[i].Currency == CurrencyType.RealMoney &&
                GameData.LoadUnlockCar(i) && !GameData.LoadUnlockCarBox(i)) {

                PurchasesManager.Instance.RefundVehicle(i);
            }
        }

        for (int i = 0; i < PurchasesManager.Instance.Characters.Length; i++) {
            string id = PurchasesManager.Instance.Characters[i].ProductId;
            if (!String.IsNullOrEmpty(id) && Bridge.IsProductPurchased(id)) {
                if (!GameData.LoadUnlockSkin(i)) {
                    PurchasesManager.Instance.UnlockCharacter(i, false, false);
                }
            }
            //if mark as unlocked
            else if (PurchasesManager.Instance.Characters[i].Currency == CurrencyType.RealMoney &&
                GameData.LoadUnlockSkin(i) && !GameData.LoadUnlockSkinBox(i)) {
                PurchasesManager.Instance.RefundCharacter(i);
            }
        }

        foreach (Pack p in PurchasesManager.Instance.Packs) {
            if (Bridge.IsProductPurchased(p.Id)) {
                // Consumable packs are consumed rather than granted; the grant happens in
                // OnProcessingConsumeProduct once the consume succeeds. Non-consumables are
                // restored only when they have a GameDataId that is not unlocked yet.
                if (p.IsConsumable || (!String.IsNullOrEmpty(p.GameDataId) && !GameData.IsPackUnlocked(p.GameDataId))) {
                    if (p.IsConsumable) {
                        Bridge.Consume(p.Id);
                    } else {
                        p.OnPackRestored();
                    }

                }
            }
            else if (!String.IsNullOrEmpty(p.GameDataId) && GameData.IsPackUnlocked(p.GameDataId)) {
                p.OnRefund();
            }
        }

        // Owned coin and buck packs are consumed, and their contents are granted only from the
        // consume callback.
        foreach (Pack p in PurchasesManager.Instance.CoinPacks) {
            if (Bridge.IsProductPurchased(p.Id)) {
                Bridge.Consume(p.Id);
            }
        }

        foreach (Pack p in PurchasesManager.Instance.BuckPacks) {
            if (Bridge.IsProductPurchased(p.Id)) {
                Bridge.Consume(p.Id);
            }
        }
    }

    private void OnCompleteMessage(bool result) {
        if (GameData.LoadBuyingNutsFromSaveMe()) {
            GameData.SaveBuyingNutsFromSaveMe(false);
            GameController.instace.ResetSaveMe();
        }
    }

    
    /// <summary>
    /// nplayer must be a valid index into Vehicles; there is no bounds check here.
    /// </summary>
    public static string GetPlayerId(int nplayer)
    {
        return PurchasesManager.Instance.Vehicles[nplayer].ProductId;
    }
    /// <summary>
    /// nskin must be a valid index into Characters.
    /// </summary>
    public static string GetSkinId(int nskin)
    {
        return PurchasesManager.Instance.Characters[nskin].ProductId;
    }
    public static int GetPlayerIndex(string playerId)
    {
        return PurchasesManager.Instance.GetVehicleIndex(playerId);
    }
    public static int GetSkinIndex(string skinId)
    {
        return PurchasesManager.Instance.GetCharacterIndex(skinId);
    }       

#region Handle AdMob Events
    /// <summary>
    /// Occurs when the interstitial ad has been loaded.
    /// </summary>
    private void HandleOnAdLoaded(object sender, EventArgs args) {
        // Shows the premium ad right away once loading is complete; otherwise it waits for loading
        // first.
        if (isiOSorAndroid ) {
            NotifyAdShown();
            if (PatternSystem.Instance.GetLoadingComplete()) {
                delayedPremiumAd();
            } else {
                DelayedGUIControllerPremium();
            }
        }
    }

    /// <summary>
    /// When the premium ad fails, an interstitial is shown instead, 5 seconds later, or after the
    /// load screen disappears if loading is not done yet.
    /// </summary>
    private void HandleOnAdFailedLoaded(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args) {
        // Pedimos Interstitial FailLoad
        if (PatternSystem.Instance.GetLoadingComplete()) {
            delayedShowPromotion();
        } else {
            GUIController.Instance.OnLoadScreenDisappeared += delayedShowPromotion;
        }

        // The premium ad is destroyed and its handlers removed, so it runs at most once per
        // launch.
        admobAds.destroyAdMobAd();
        admobAds.OnAdClosed -= HandleOnAdClosed;
        admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
        admobAds.OnAdLoaded -= HandleOnAdLoaded;
        admobAds.OnAdOpening -= HandleOnAdOpened;
    }

    /// <summary>
    /// Occurs when the ad is displayed and covers the screen.
    /// </summary>
    private void HandleOnAdOpened(object sender, EventArgs args) {
        // Pausamos Sonidos
        if (SoundManager.Instance != null) {
            SoundManager.Instance.PauseAllSounds();
        }
    }

    /// <summary>
    /// Occurs when the interstitial ad is closed.
    /// </summary>
    private void HandleOnAdClosed(object sender, EventArgs args) {

        firstAd = false;

        // Reanudamos Sonidos
        if (SoundManager.Instance != null) {
            SoundManager.Instance.ResumeAllSounds();
        }

        // Connect to Game Center if the player was connected or attempts remain.
        playerConnectionAttemps = GameData.LoadPlayerConnectionAttemps();
        // Same attempt rule as in InitAndroid; both read and write the same stored counter.
        if (GameData.LoadPlayerConnected() || playerConnectionAttemps<maxConnectionAttemps) {
            playerConnectionAttemps++;
            GameData.SavePlayerConnectionAttemps(playerConnectionAttemps);
            Bridge.initGameCenterManager();
        }

        NotifyAdShown();
        // Same teardown as after a failed load; the premium ad is shown only once.
        admobAds.destroyAdMobAd();
        admobAds.OnAdClosed -= HandleOnAdClosed;
        admobAds.OnAdFailedToLoad -= HandleOnAdFailedLoaded;
        admobAds.OnAdLoaded -= HandleOnAdLoaded;
        admobAds.OnAdOpening -= HandleOnAdOpened;
    }

    void delayedPremiumAd() {
        StartCoroutine(StartPremiumAd());
            
    }

    IEnumerator StartPremiumAd() {
        // Waits until the GUI exists and the news panel is closed; yield return 0 waits one frame
        // like null.
        while (GUIController.Instance == null || GUIController.Instance.IsPanelNews()) {            
            yield return 0;
        }
        showAdMobPremium();
    }

    void showAdMobPremium() {       
        admobAds.showAdmobAd();
        Bridge.logEventGoogleAnalytics("Ads","Show Static", "main-menu", null);
    }

    public static void ResetAdvertisingTimer()
    {
        totalTime = 0;
    }

    public static void UpdateAddRaces()
    {
        addRaces++;
    }

    public static void RasetAddRaces()
    {
        addRaces = 0;
    }

    public static int GetAddRaces()
    {
        return addRaces;
    }

#endregion

    /// <summary>
    /// Resets totalTime so the main-menu timer restarts after any promotion. The active flag is
    /// consumed after choosing the analytics label.
    /// </summary>
    private void ShowPromotion()
    {
        if (isiOSorAndroid && !GameData.LoadTutorial() && !GameData.LoadNoAds())
        {
            NotifyAdShown();
            AdMobCallRevolution.showInterstitial("main-menu");
            Bridge.logEventGoogleAnalytics("Ads","Show Static", (isAppDidBecomeActive) ? "application-did-become-active" : "main-menu", null);
            isAppDidBecomeActive = false;
            totalTime = 0;
        }            
    }

    


    /// <summary>
    /// Waits until GUIController is created
    /// </summary>
    void DelayedGUIControllerPremium()
    {
        StartCoroutine(waitUntilGUIControllerPremium());
    }
    void DelayedGUIControllerHeyzap()
    {
        StartCoroutine(waitUntilGUIControllerHeyzap());
    }
    IEnumerator waitUntilGUIControllerPremium()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        delayedPremiumAd();
    }
    IEnumerator waitUntilGUIControllerHeyzap()
    {
        while (!PatternSystem.Instance.GetLoadingComplete())
        {
            yield return null;
        }
        delayedShowPromotion();
    }

    private void InterstitialAdDisplayListener(string state, string tag)
    {
        if (state.Equals("show"))
        {
            Debug.Log("ALEX ADSBECOME--->Anuncio puesto a FALSE en InterstitialListener (Show)");
            NotifyAdShown();

            if (SoundManager.Instance != null) {
                SoundManager.Instance.PauseAllSounds();
            }
            if (Application.platform == RuntimePlatform.Android)
            {
               GUIController.instance.DisableMailBtt();
            }
        }
        else if (state.Equals("hide"))
        {
            Debug.Log("ALEX ADSBECOME--->Anuncio puesto a FALSE en InterstitialListener (Hide)");
            NotifyAdShown();
            // Game Center login is started after the first interstitial closes; firstAd is also
            // cleared by HandleOnAdClosed.
            if (firstAd)
            {
                Debug.Log("ALEX ADSBECOME--->InitGameCenterManager (Hide)");
                Bridge.initGameCenterManager();
            }

            firstAd = false;

            if (SoundManager.Instance != null) {
                SoundManager.Instance.ResumeAllSounds();
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                // The mail button is re-enabled one frame later. StartCoroutine with a string
                // finds the method by name, so renaming EnableMailBtt breaks this without a
                // compile error.
                StartCoroutine("EnableMailBtt");
            }
            // Fetches the same placement again so the next show has an ad ready.
            Bridge.fetchHZInterstitialAd(tag);
        }
        else if (state.Equals("failed"))
        {
            Debug.Log("ALEX ADSBECOME--->Anuncio puesto a FALSE en InterstitialListener (Failed)");
            // set false
            NotifyAdShown();
            // A failed ad starts login only when the player is not connected.
            if (!Bridge.IsPlayerConnected)
            {
                Debug.Log("ALEX ADSBECOME--->InitGameCenterManager (Failed)");
                Bridge.initGameCenterManager();
            }            
        } else if (state.Equals("available")) {
            Debug.Log("ALEX ADSBECOME--->AdPrepared en InterstitialListener (Available)");
            StartCoroutine(AdPrepared(5f));
        }
    }

    /// <summary>
    /// Sets the ready flag 5 seconds after a load event. A later NotifyAdShown does not cancel a
    /// wait already running, so the flag can turn true again after an ad was shown.
    /// </summary>
    IEnumerator AdPrepared(float time) {
        yield return new WaitForSeconds(time);
        Debug.Log("ALEX ADSBECOME--->Anuncio a TRUE (AdPrepared)");
        anuncio = true;
    }

    private void VideoAdDisplayListener(string state, string tag)
    {
        if (state.Equals("show"))
        {
            if (SoundManager.Instance != null) {
                SoundManager.Instance.PauseAllSounds();
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                GUIController.instance.DisableMailBtt();
            }
        }
        else if (state.Equals("hide"))
        {
            if (SoundManager.Instance != null) {
                SoundManager.Instance.ResumeAllSounds();
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                StartCoroutine("EnableMailBtt");
            }
            Bridge.fetchHZVideoAd(tag);
        }
        else if (state.Equals("failed"))
        {
            // Try initGameCenterManager if not connected
            if (!Bridge.IsPlayerConnected)
            {
                Bridge.initGameCenterManager();
            }
        }
    }

    private void IncentivizedAdDisplayListener(string state, string tag)
    {
        if (state.Equals("show"))
        {
            // set false
            NotifyAdShown();
            if (SoundManager.Instance != null) {
                SoundManager.Instance.PauseAllSounds();
            }
        }
        else if (state.Equals("hide"))
        {
            NotifyAdShown();
            if (SoundManager.Instance != null) {
                SoundManager.Instance.ResumeAllSounds();
            }
            Bridge.fetchHZIncentivizedAd(tag);
        }
        else if (state.Equals("failed"))
        {
            NotifyAdShown();
            Dialog.Create(Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_27"),
                                    Missions.instance.GetLanguageSource().GetTermTranslation("TEXTOS/TEXTO_28"));
            
        }
        else if (state.Equals("incentivized_result_complete"))
        {
            NotifyAdShown();
            // Reward routing matches HandleOnRewardedAdRewarded.
            if (GUIController.instance.IsPanelSaveMe())
            {
                GUICallbacks.instance.OnGPSaveMeVideoComplete();
            }
            else if (GUIController.instance.IsPanelIni())
            {
                // Retornamos si el free coins falla y tenemos k abrir un free box de verdad
                ShopCharacter.instance.UseFreeBox();
            }else
            {
                // Play sounds effect
                if (SoundManager.Instance != null) {
                    SoundManager.Instance.Play("BuyClick");
                }
                ShopCharacter.instance.AddCoins(ShopCharacter.instance.freeCoins, "FreeCoins");
            }
            
        }
        else if (state.Equals("incentivized_result_incomplete"))
        {
            NotifyAdShown();
            if (GUIController.instance.IsPanelSaveMe())
            {
                GameController.instace.ResetSaveMe();
            }
        }
        else if (state.Equals("available")) {
            StartCoroutine(AdPrepared(5f));
        }
    }



    /// <summary>
    /// Check the current app bundle, and if doesn't match to current GameData version bundle, means that playing this version for first time.
    /// </summary>
    public static bool FirstTimeNewVersion()
    {
        // False when no version has been stored yet, and true only when a stored version differs
        // from the current one. Example: stored "1.2" and current "1.3" gives true.
        return appData.BundleVersion != GameData.LoadBundleVersion() && GameData.LoadBundleVersion() != String.Empty;
    }

    /// <summary>
    /// Update the bundle version in GameData to appData current Version.
    /// </summary>
    public static void UpdateToNewVersion()
    {
        GameData.SaveBundleVersion(appData.BundleVersion);
    }

    IEnumerator EnableMailBtt()
    {
        yield return 0;
        GUIController.instance.EnableMailBtt();
    }

    public delegate void ApplicationDidBecameActive();

    public delegate void TransactionCompleteEventHandler(bool succeeded);
} // !!-End of AppEventHandler class-!!
