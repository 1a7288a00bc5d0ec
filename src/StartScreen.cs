/*
 * Drives the game's start screen: mode selection, play and adventure entry, shop, no-ads and
 * expert-mode purchases, the coins-for-video button, Facebook ranking, and start-up popups. Awake
 * builds the widgets, subscribes to market, country-code, high-score and rate-app events, and runs
 * one-time checks. OnEnable reapplies the selected mode and refreshes the video button and
 * cross-promotion each time the screen is shown. Purchases show a loader that the store callbacks
 * hide, with a ten-second CancelLoader coroutine as a fallback. The static s_expertMode flag
 * carries the selected mode between screen instances, and m_buttonPressed blocks a second
 * navigation tap until TransitionedIn clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.Analytics;
using Core.Ads;
using Core.Audio;
using Core.Events;
using Core.Facebook;
using Core.Localisation;
using Core.Utils;

using Facebook.Unity;

using EvrarioObjects;
using Evrario;
using Evrario.Market;
using UI;

using Application = UnityEngine.Application;

public class StartScreen : UI.Screen
{
    /// <summary>
    /// Country codes compared after upper-casing, so "cn" or "chn" from the network also match.
    /// </summary>
    private const string CHINA_COUNTRY_CODE = "CN";
    private const string CHINA_COUNTRY_CODE_ALT = "CHN";

    /// <summary>
    /// Animation state names passed to the UIAnimator fields; a typo here makes PlayAnimation
    /// target a state that does not exist.
    /// </summary>
    private const string ANIM_PLAYTRANSITION = "PlayTransition";
	private const string ANIM_POPUPNOADS = "PopUpNoAds";
	private const string ANIM_POPUPNOADS_OUT = "PopUpNoAdsOut";
    private const string ANIM_POPUPEXPERTIN = "PopUpExpertIn";
    private const string ANIM_POPUPEXPERTOUT = "PopUpExpertOut";
    private const string ANIM_NORMAL = "Normal";
    private const string ANIM_HIGHLIGHTED = "Highlighted";
    private const string ANIM_RANKINGBUTTONTURNOFF = "RankingButtonTurnOff";
    private const string ANIM_RANKINGBUTTONTURNON = "RankingButtonTurnOn";
    private const string ANIM_EXPERTCOLORWIPE = "ExpertColorWipe";
    private const string ANIM_EXPERT = "Expert";
    private const string ANIM_NORMALCOLORWIPE = "NormalColorWipe";

    /// <summary>
    /// PlayerPrefs key for the audio setting; Start reads it with a default of 1, so audio is on
    /// when the key has never been written.
    /// </summary>
    private const string AUDIO_KEY = "audio";

    public const string SFX_TOGGLEON = "ButtonPositive";
    public const string SFX_TOGGLEOFF = "ButtonNegative";

	/// <summary>
	/// Location labels passed to the cross-promotion widgets in GenerateCrossPromotion, one for the
	/// ambient slot and one for the feature slot.
	/// </summary>
	public const string CROSS_PROMOLOCATION = "start_screen";
	public const string CROSS_PROMOLOCATION_FEATURE = "start_screen_feature";

    /// <summary>
    /// Saved versions that PrecedesVersion reports as earlier than this value trigger
    /// ShowReleaseNotesPopup in CheckForReleaseNotesPopup.
    /// </summary>
    private const string RELEASE_NOTES_POPUP_VERSION = "1.4";

    private const string PLAYPHOTO_URL = "https://play.google.com/store/apps/details?id=com.example.photoapp&hl=en_GB";

    [SerializeField] private LoadingBarSpinnerWidget m_loader;
    [SerializeField] private Text m_highScoreText;

    [SerializeField] private UIAnimator m_animator;
    [SerializeField] private UIAnimator m_expert;
    [SerializeField] private UIAnimator m_normal;
    [SerializeField] private UIAnimator m_ranking;

    [SerializeField] private RectTransform m_canvasTransform;

    [SerializeField] private GameObject m_noAdsButton;
    [SerializeField] private Text m_noAdsText;
    [SerializeField] private Text m_expertModePriceText;
	[SerializeField] private Text m_playerIdText;

    [SerializeField] private GameObject m_popupNoAdsObject;

    [SerializeField] private RankingWidget m_rankingWidgetPrefab;
    [SerializeField] private RatingWidget m_ratingWidgetPrefab;
    /// <summary>
    /// Runtime instances created from the prefabs in Awake; m_ratingWidget is only created on
    /// Android and stays null elsewhere.
    /// </summary>
    private RankingWidget m_rankingWidget;
    private RatingWidget m_ratingWidget;

    /// <summary>
    /// Set by the navigation handlers to ignore repeated taps while a screen change is under way,
    /// and cleared again in TransitionedIn.
    /// </summary>
    private bool m_buttonPressed = false;
    private bool m_facebookBanned = false;

    [SerializeField] private OtherGameCell m_otherGamesCellPrefab;
    [SerializeField] private Transform m_otherGamesContainer;
    [SerializeField] private Image m_currentDice;
    [SerializeField] private StartScreenSeasonalExtra m_startScreenSeasonalExtra;

    [SerializeField] private Text m_secondaryPlayButtonText;
    [SerializeField] private GameObject m_AdventureNewBadgeObject;

	[SerializeField] private GameObject m_crossPromoAmbientContainer;
	[SerializeField] private GameObject m_crossPromoAmbientModel;

	[SerializeField] private GameObject m_crossPromoFeatureContainer;
	[SerializeField] private GameObject m_crossPromoFeatureModel;

	[SerializeField] private Text m_noAdsButtonText;

    [SerializeField] private StartScreenFtueWidget m_startScreenFtueWidget;

    [SerializeField] private Transform m_coinWidgetContainer;

    [SerializeField] private Button m_coinsForAdsButton;
    [SerializeField] private Text m_coinsForAdsText;

    [SerializeField] private GameObject m_featureCell;
    [SerializeField] private GameObject m_title;

    /// <summary>
    /// Static, so the chosen mode outlives this screen instance and is restored by OnEnable when
    /// the player comes back from a game.
    /// </summary>
    private static bool s_expertMode = false; // this is the default
    /// <summary>
    /// True while the buy-expert-mode panel is open, so the back button closes that panel first.
    /// </summary>
    private bool m_isPopupBuyExpertMode = false;

    /// <summary>
    /// Guards CreateCoinWidget so the widget is built once even though both Awake and
    /// HandleRecievedGameSettings call it.
    /// </summary>
    private bool m_coinWidgetCreated = false;

    /// <summary>
    /// Handle kept only for the restore flow, so PurchasesRestored can stop the fallback countdown
    /// it started.
    /// </summary>
    private Coroutine m_cancelLoaderCoroutine;
    /// <summary>
    /// The promotion object built by GenerateCrossPromotion, kept so the next enable can destroy it
    /// before building another.
    /// </summary>
    private GameObject m_crossPromo;

    /// <summary>
    /// Retry timing for ConfigureVideoCoinsCoroutine: seconds between checks and the retry limit.
    /// </summary>
    private const float COIN_RETRY_OFFSET = 0.4f;
    private const int COIN_RETRY_ATTEMPS = 4;

    //---------------------------------------------------------------------
    // Protected Functions
    //---------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        // Initial no-ads button state; HandleProductsFetched later overrides it based on whether
        // no-ads was bought.
        m_noAdsButton.SetActive(AdsManager.Instance.GetAdsEnabled());

        // The rating widget is only created on Android, which is why HandleShowRateApp repeats the
        // same platform check before touching it.
        if (Application.platform == RuntimePlatform.Android)
        {
            m_ratingWidget = Instantiate(m_ratingWidgetPrefab, m_canvasTransform, false);
            m_ratingWidget.gameObject.SetActive(false);
        }
        m_rankingWidget = Instantiate(m_rankingWidgetPrefab, m_canvasTransform, false);
        m_rankingWidget.gameObject.SetActive(false);

        // Replaces the serialized reference with the UIAnimator on this GameObject, so the
        // animator used for popups and colour wipes is always this object's own.
        m_animator = GetComponent<UIAnimator>();

        // Each of these subscriptions is removed in OnDestroy; adding a new one here needs a
        // matching removal there.
        MarketEvents.ProductsFetched += HandleProductsFetched;
        DeviceSettings.RecievedCountryCodeNetwork += HandleRecievedCountryCodeNetwork;
        TensSaveManager.HighScoreUpdated += HandleScoreUpdated;
        TensRateAppManager.TensRateAppManagerEvents.ShowRateApp += HandleShowRateApp;

        // Requested after the country-code handler is attached, so an answer that arrives at once
        // is still caught.
        DeviceSettingsManager.Instance.Settings.RequestCountryCodeFromNetwork();

        // Cached ban flag from the last run, used until HandleRecievedCountryCodeNetwork gets a
        // fresh country code.
        m_facebookBanned = PlayerPrefs.GetInt("fb_banned", 0) == 1;

        m_ranking.PlayAnimation(ANIM_EXPERT);

        CheckForReleaseNotesPopup();
        CheckForValentinePopup();

        if (m_startScreenSeasonalExtra != null)
        {
            m_startScreenSeasonalExtra.CheckForSeasonalPopup(null);
        }

        // Localisation keys for the secondary button; when the adventure button is prominent the
        // two buttons swap roles, so the secondary one becomes endless and loses its new badge.
        string secondaryButtonText = "StartScreen.Adventure";
        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        if (gameSettings.startScreenSettings.adventureButtonProminent)
        {
            m_AdventureNewBadgeObject.SetActive(false);
            secondaryButtonText = "StartScreen.Endless";
        }

        string noAdsButtonText = "StartScreen.NoAds";
        if (gameSettings.noAdsTextChange)
        {
            noAdsButtonText = "StartScreen.NoAdsAlt";
        }

        m_noAdsButtonText.text = TextManager.Get(noAdsButtonText);

        m_secondaryPlayButtonText.text = TextManager.Get(secondaryButtonText);

        // Runs before the coin widget is created; each step here is independent of the others'
        // results.
        CheckIfNeedToDeductLife();

        CreateCoinWidget();
    }

    public void OnFeatureCellPressed()
    {
        // Sends the analytics event before leaving the app, since OpenURL may send the app to the
        // background.
        Dispatcher.SendEvent("feature_cell_pressed");

        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        Application.OpenURL(gameSettings.featureCellLink);
    }

    public void OnSettingsPressed()
    {
        PopupBase.ShowPopup<PopUpSettings>("Prefabs/PopUps/PopUpSettings");
    }

    //---------------------------------------------------------------------

    private void HandleRecievedGameSettings()
    {
        CreateCoinWidget();
    }

    //---------------------------------------------------------------------

    private void CreateCoinWidget()
    {
        // Example: Awake creates the widget and sets the flag, so a later
        // HandleRecievedGameSettings call does nothing.
        if (!m_coinWidgetCreated)
        {
            CoinWidget.CreateWidget(m_coinWidgetContainer, CoinWidget.BehaviourType.START_SCREEN);

            m_coinWidgetCreated = true;
        }
    }

    //---------------------------------------------------------------------

    public void WatchVideoForCoins()
    {
        // Checked before asking the ad system, so an offline player gets the no-connection popup
        // and not a hidden button.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            //add no internet popup
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();

        // Both an available ad and server currency settings are needed, because the analytics
        // event and the reward both read freeCoinsForVideo.
        if (AdsManager.Instance.CanShowUserRequestedAd("ad_for_coins") && gameSettings.softCurrencySettings != null)
        {
            AdsManager.Instance.ShowUserRequestedAd(AdVideoForCoinsFinished, "ad_for_coins");

            Dispatcher.SendEvent("watch_video_for_coins", new Dispatcher.Param("location", "home"), new Dispatcher.Param("amount", gameSettings.softCurrencySettings.freeCoinsForVideo));
        }
        else
        {
            // With no ad available, the coins button is hidden instead of the player being left
            // waiting.
            m_coinsForAdsButton.gameObject.SetActive(false);
        }
    }

    //---------------------------------------------------------------------

    private void AdVideoForCoinsFinished(AdsManager.VideoResult result)
    {
        // Only a Finished result pays out; other results other than FailedNoInternet give no
        // reward and no popup.
        if (result == AdsManager.VideoResult.Finished)
        {
            TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
            TensServerObjects.TensGameSettings.SoftCurrencySettings softCurrencySettings = gameSettings.softCurrencySettings;

            // The coin amount is read again from the current settings when the video ends, not
            // from the value logged when it started.
            MutationHistoryManager.Instance.DoBankTransaction("coin", softCurrencySettings.freeCoinsForVideo, "Free coins for video");
        }
        else if (result == AdsManager.VideoResult.FailedNoInternet)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }

        // Runs for every result, so the button reappears only if another ad is ready for the next
        // tap.
        bool canShow = AdsManager.Instance.CanShowUserRequestedAd("ad_for_coins");

        m_coinsForAdsButton.gameObject.SetActive(canShow);
    }

    protected override void Start()
	{
        base.Start();

		// Runs every start-up popup check here in Start, after Awake has already queued the
		// release-notes, valentine and seasonal popups.
		PopUpSubscription.CheckShouldShow();

        // Set audio
        bool audioEnabled = PlayerPrefs.GetInt(AUDIO_KEY, 1) == 1;
        // Applies the saved audio preference on each Start; the two extra flags are passed as the
        // audio manager expects and are not explained here.
        AudioManager.Instance.SetAudioEnable(audioEnabled, false, true);

        // Cross Promotion
        CrossPromotionInterstitialPopup.TryShowBootPromotionInterstitial();

		// Attempt to show special offer
		SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation("location_home_screen", false);
	}

    private void ConfigureVideoCoinsButton()
    {
        StartCoroutine(ConfigureVideoCoinsCoroutine());
    }

    /// <summary>
    /// Polls ad availability because an ad may not be loaded yet when the screen opens. Trace:
    /// retryCounter goes 0 to 5 across five checks, each followed by a 0.4 s wait, and the loop
    /// stops once 5 exceeds 4, so it gives up after about 2 seconds; once an ad is found it shows
    /// the button and exits after one more wait.
    /// </summary>
    private IEnumerator ConfigureVideoCoinsCoroutine()
    {
        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        TensServerObjects.TensGameSettings.SoftCurrencySettings currencySettings = settings.softCurrencySettings;

        // Hidden first, so the button is never shown with stale text while polling.
        m_coinsForAdsButton.gameObject.SetActive(false);

        bool canShowAd = false;
        int retryCounter = 0;
        do
        {
            canShowAd = AdsManager.Instance.CanShowUserRequestedAd("ad_for_coins");
            if (canShowAd)
            {
                m_coinsForAdsButton.gameObject.SetActive(true);

                // With no currency settings the label shows zero coins, not an error.
                int freeCoins = currencySettings != null ? currencySettings.freeCoinsForVideo : 0;
                m_coinsForAdsText.text = CoinWidget.FormatNumber(freeCoins, 4);
            }
            else
            {
                m_coinsForAdsButton.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(COIN_RETRY_OFFSET);

            retryCounter++;
        }
        while (!canShowAd && retryCounter <= COIN_RETRY_ATTEMPS);
    }

    protected override void OnEnable()
    {     
        base.OnEnable();

        // Called before the unlock check, so a daily bonus popup, if opened, keeps the unlock
        // animation from also showing.
        PopupDailyBonus.CheckForDailyBonusPopup(PopupDailyBonus.Locations.START_SCREEN);

		// Only play recently unlocked popup if no other popup is set to appear
        if (!PopupBase.IsTherePopupActive())
        {
            List<ShopDiceSkin> recentlyUnlocked = ThemeManager.Instance.GetRecentlyUnlocked();

            if (recentlyUnlocked != null)
                PlayRecentlyUnlockedAnimation(recentlyUnlocked);
        }

		// Subscribed on enable and removed on disable, so a hidden start screen does not react to
		// the back button.
		GeneralEvents.SystemBackPressed += OnSystemBackButtonPressed;

        m_animator.PlayAnimation(ANIM_NORMAL);
        m_currentDice.sprite = ThemeManager.Instance.GetCurrentDiceSkin().sprite;

		// The flag is cleared first because OnExpertModePressed only acts when s_expertMode is
		// false; this replays the full expert selection, including the purchase popup if expert
		// mode is no longer owned.
		if (s_expertMode) // was set in previous game
		{
			s_expertMode = false;
			OnExpertModePressed();
		}
		else
		{
            // Normal mode reads the high score stored under the "-1" slot; expert mode uses "-2",
            // the same pair EndlessModeStarted uses as level numbers.
            int highscore = SaveDataManager.GetInt("highscore", "-1", 0);
			m_highScoreText.text = highscore.ToString();
			m_normal.PlayAnimation(ANIM_HIGHLIGHTED);
		}

        // Restarted on every enable, so ad availability is re-polled each time the player returns
        // to this screen.
        ConfigureVideoCoinsButton();

        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        // The feature cell takes the title's place only on iPhone with the server setting on;
        // elsewhere the title stays and a cross-promotion is built in its place.
        if (gameSettings.startScreenSettings.newFeatureCellPlacement && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            m_featureCell.SetActive(true);
            m_title.SetActive(false);
        }
        else
        {
            m_featureCell.SetActive(false);
            m_title.SetActive(true);
            GenerateCrossPromotion();
        }
    }

    protected override void OnDisable()
	{
		base.OnDisable();

        // Also removed in OnDestroy, so removing twice does no harm; C# event removal of a handler
        // not attached is a no-op.
        GeneralEvents.SystemBackPressed -= OnSystemBackButtonPressed;
    }

	protected override void OnDestroy()
	{
        base.OnDestroy();

		MarketEvents.ProductsFetched -= HandleProductsFetched;
		DeviceSettings.RecievedCountryCodeNetwork -= HandleRecievedCountryCodeNetwork;

        GeneralEvents.SystemBackPressed -= OnSystemBackButtonPressed;
        TensSaveManager.HighScoreUpdated -= HandleScoreUpdated;
        TensRateAppManager.TensRateAppManagerEvents.ShowRateApp -= HandleShowRateApp;

        // Stops the polling and loader countdown coroutines so they cannot touch destroyed UI
        // objects.
        StopAllCoroutines();
	}

    private void CheckForReleaseNotesPopup()
    {
        // Example: a fresh install has no saved version, so no release notes appear; an install
        // saved under an earlier version that precedes RELEASE_NOTES_POPUP_VERSION sees them once.
        string savedVersion = SaveDataManager.GetString("save_version");

        if (savedVersion != "1.8.1.4904" && string.IsNullOrEmpty(savedVersion) == false)
        {
            if (savedVersion.PrecedesVersion(RELEASE_NOTES_POPUP_VERSION))
            {
                ShowReleaseNotesPopup();
            }
        }

        // Written every time, even when nothing was shown, so the comparison above only fires on
        // the first boot after an update.
        SaveDataManager.SetString("save_version", "1.8.1.4904");
    }

    private void CheckForValentinePopup()
    {
        // Shown once per install: the flag is only set when the popup closes, so a player who
        // never closes it sees it again on the next start.
        if (!SaveDataManager.GetBool("valentine_introduction", false))
        {
            if (!PopupBase.IsTherePopupActive())
            {
                TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();

                if (gameSettings.showValentinesPopup)
                {
                   string path = "Prefabs/PopUps/ValentinesPopUp";

                   PopupWhatsNewValentine popup = PopupBase.ShowPopup<PopupWhatsNewValentine>(path, ClosedNewValentinePopup);

                   popup.Init();
                }
            }
        }
    }

    /// <summary>
    /// The button index is ignored; any way of closing marks the introduction as seen.
    /// </summary>
    private void ClosedNewValentinePopup(int button)
    {
        SaveDataManager.SetBool("valentine_introduction", true);
    }

    private void ShowReleaseNotesPopup()
    {
    }

	public override void TransitionedIn()
	{
        base.TransitionedIn();

		// Re-enables the play, adventure and shop buttons after returning from another screen.
		m_buttonPressed = false;
    }

    private void HandleScoreUpdated(int score)
    {
        // Fired by the save manager whenever the stored high score changes, whatever mode is
        // selected.
        m_highScoreText.text = score.ToString();
    }

	private void OnSystemBackButtonPressed()
	{
		// popup at the top?
		if (PopupBase.IsTherePopupActive())
		{
			// Already handled by onbackbutton system listener
            return;
		}

		// Order matters: open popups first, then the expert panel, then the no-ads panel, and only
		// then the app is backgrounded.
		if (m_isPopupBuyExpertMode)
		{
			OnCancelPurchaseExpertMode();
		}
		
		// popup no ads open?
		else if (m_popupNoAdsObject.activeInHierarchy)
		{
			OnCancelNoAdsPopup();
		}
		else
		{
			// Asks the Android activity to move to the background instead of quitting, so the game
			// keeps its state; this path uses Android Java classes and only works on Android.
			AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			activity.Call<bool>("moveTaskToBack", true);
		}
	}

	private void PlayRecentlyUnlockedAnimation(List<ShopDiceSkin> skins)
	{
		// play unlocked animation
        PopupDiceUnlockWidget popupDiceUnlockWidget = PopupBase.ShowPopup<PopupDiceUnlockWidget>("Prefabs/PopUps/PopUpDiceUnlock");
        popupDiceUnlockWidget.Init(skins);
	}

	private void HandleProductsFetched()
	{
		// Re-evaluated whenever the store reports its product list, since purchase state is only
		// known after that fetch.
		m_noAdsButton.SetActive(!ProductManager.Instance.HasPurchasedNoAds());
	}

	private void HandleRecievedCountryCodeNetwork(string code)
	{
		// Writes the result to PlayerPrefs so the next boot starts with it before the network
		// answers.
		if (code.ToUpper() == CHINA_COUNTRY_CODE || code.ToUpper() == CHINA_COUNTRY_CODE_ALT)
		{
			PlayerPrefs.SetInt("fb_banned", 1);
			m_facebookBanned = true;
		}
		else
		{
			PlayerPrefs.SetInt("fb_banned", 0);
			m_facebookBanned = false;
		}
	}

    private void HandleShowRateApp()
    {
        // Without this check a non-Android device would dereference the null m_ratingWidget.
        if (Application.platform == RuntimePlatform.Android)
            m_ratingWidget.gameObject.SetActive(true);
    }

    /// <summary>
    /// Plays the colour wipe for whichever theme ThemeManager reports as current, not for
    /// s_expertMode.
    /// </summary>
    private void ToggleModeVisual()
    {
        Theme currentTheme = ThemeManager.Instance.GetCurrentTheme();
        if (currentTheme.isExpert)
        {
            m_animator.PlayAnimation(ANIM_EXPERTCOLORWIPE);
        }
        else
        {
            m_animator.PlayAnimation(ANIM_NORMALCOLORWIPE);
        }
    }

    /// <summary>
    /// Called when tapping play
    /// </summary>
    public void OnPlayPressed()
    {
        // Blocks double taps until TransitionedIn resets the flag.
        if (m_buttonPressed)
        {
            return;
        }

        m_buttonPressed = true;

        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        // The main play button starts whichever mode the server marks as prominent;
        // OnAdventurePressed does the opposite, so the two buttons always lead to different modes.
        if (gameSettings.startScreenSettings.adventureButtonProminent)
        {
            AdventureModeStarted();
        }
        else
        {
            EndlessModeStarted();
        }
    }

    //---------------------------------------------------------------------

    public void OnAdventurePressed()
    {
        if (m_buttonPressed)
        {
            return;
        }

        m_buttonPressed = true;

        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

        // Removed on adventure press because the first-time hint points at this button.
        m_startScreenFtueWidget.RemoveWidget();

        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        if (gameSettings.startScreenSettings.adventureButtonProminent)
        {
            EndlessModeStarted();
        }
        else
        {
            AdventureModeStarted();
        }
    }

    //---------------------------------------------------------------------

    private void EndlessModeStarted()
    {
        // Example: expert mode selected gives level -2, normal gives -1; this value also goes into
        // the play_pressed analytics event.
        int currentLevel = s_expertMode ? -2 : -1;
        LevelManager.Instance.SetCurrentLevel(currentLevel);

        // Pushed rather than replaced, so the gameplay screen sits on top and the start screen can
        // be returned to.
        TensScreenManager.PushScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN, true);

        SendPlayPressedAnalytics(currentLevel);
    }

    //---------------------------------------------------------------------

    private void AdventureModeStarted()
    {
        bool ftueChallengeModeExplained = SaveDataManager.GetBool("ftue_challenge_mode_explained", false);
        bool ftueHasClickedAdventureMode = SaveDataManager.GetBool("ftue_has_clicked_adventure_mode", false);
        // Logs a forced click only for a player who has been shown the adventure explanation but
        // has not clicked it yet, with the session count at that moment.
        if (ftueChallengeModeExplained && !ftueHasClickedAdventureMode)
        {
            int totalSessionsPlayed = SaveDataManager.GetInt("sessions_played_this_version", 0);

            Dispatcher.SendEvent("force_adventure_clicked",
                                 "sessions",
                                 totalSessionsPlayed);
        }
        // Set on every adventure start, so the forced-click event above fires at most once.
        SaveDataManager.SetBool("ftue_has_clicked_adventure_mode", true);

        Dispatcher.SendEvent("adventure_pressed");

        // Replaced rather than pushed, unlike the gameplay and shop screens.
        TensScreenManager.ReplaceScreen(TensScreenManager.Screen.CHALLENGER_SCREEN, false);
    }

    //---------------------------------------------------------------------

    /// <summary>
    /// Expert Mode pressed
    /// </summary>
    public void OnExpertModePressed()
	{   
        // Does nothing when expert mode is already selected, so repeat taps play no sound or
        // event.
        if (!s_expertMode)
		{
            if (TensInventoryItems.HasPurchasedExpertMode())
            {
				s_expertMode = true;

				ThemeManager.Instance.SetExpertMode(true);

                int highscore = SaveDataManager.GetInt("highscore", "-2", 0);
				m_highScoreText.text = highscore.ToString();

                m_expert.PlayAnimation(ANIM_HIGHLIGHTED);
                m_normal.PlayAnimation(ANIM_NORMAL);
            }
			else // popup
			{
				// The price shown in the buy panel comes from the store; "error" is shown when the
				// product has not been fetched.
				Product expertModeProduct = ProductManager.Instance.GetProductWithClientID(TensProducts.GetExpertModeProductClientID());
				m_expertModePriceText.text = expertModeProduct != null? expertModeProduct.localizedPrice : "error";

                m_animator.PlayAnimation(ANIM_POPUPEXPERTIN);
                // Lets the back button and CancelLoader know the buy panel is open.
                m_isPopupBuyExpertMode = true;
            }

            // Plays and logs for both the owned and the popup path.
            AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);
            Dispatcher.SendEvent("expert_mode_pressed");
		}
    }

    /// <summary>
    /// Normal Mode pressed
    /// </summary>
    public void OnNormalModePressed()
    {
        // Only acts when switching from expert, mirroring the guard in OnExpertModePressed.
        if (s_expertMode)
        {
            s_expertMode = false;

            int highscore = SaveDataManager.GetInt("highscore", "-1", 0);
            m_highScoreText.text = highscore.ToString();

			ThemeManager.Instance.SetExpertMode(false);

            m_normal.PlayAnimation(ANIM_HIGHLIGHTED);
            m_expert.PlayAnimation(ANIM_NORMAL);

            AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);
        }
    }

    /// <summary>
    /// When the Store Button is pressed, open the store screen and fade this out.
    /// </summary>
    public void OnShop()
    {
		// Shares the double-tap guard with play and adventure, so any navigation blocks the others
		// until TransitionedIn.
		if (m_buttonPressed)
		{
			return;
		}
		AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

		m_buttonPressed = true;

        TensScreenManager.PushScreen(TensScreenManager.Screen.SHOP_SCREEN, true);

        Dispatcher.SendEvent("shop_pressed");
    }

	/// <summary>
	/// Shows the no connection popup 
	/// </summary>
	public void OnCloseNoConnectionPopup()
	{      
        // Open popup
        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
    }

    /// <summary>
    /// Restores purchases when pressed
    /// </summary>
    public void OnRestorePurchases()
    {
        // Show loader
        m_loader.gameObject.SetActive(true);
        m_loader.StartProgress(0f);

        // Restore purchases; the countdown starts first, as the store may answer at once
        m_cancelLoaderCoroutine = StartCoroutine(CancelLoader());
        ProductManager.Instance.RestorePurchases(PurchasesRestored);
    }

    /// <summary>
    /// On resume, shows any dice skins unlocked while the app was paused.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            List<ShopDiceSkin> recentlyUnlocked = ThemeManager.Instance.GetRecentlyUnlocked();

            if (recentlyUnlocked != null)
                PlayRecentlyUnlockedAnimation(recentlyUnlocked);
        }
    }

    public void OnRateUsPressed()
    {
        StartCoroutine(OnRateUsPressedCoroutine());
    }

    public IEnumerator OnRateUsPressedCoroutine()
    {
        // Play button audio
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

        // Short delay so the button sound plays before the store page takes focus.
        yield return new WaitForSeconds(0.3f);

        RateAppManager.Instance.GoToRateUsPage();

        SendRateUsPressedAnalytics();
    }

    /// <summary>
    /// When the No Ads button is pressed, open the no ads popup.
    /// </summary>
    public void OnNoAdsPressed()
    {
        // Play button audio
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

        // The no-ads panel is an animator state on this screen, not a PopupBase popup, so
        // IsTherePopupActive does not see it.
        m_animator.PlayAnimation(ANIM_POPUPNOADS);

        SendNoAdsPressedAnalytics();
    }

    /// <summary>
    /// Called when you want to close the pop up screen for no ads, closes the screen and recovers the used buttons.
    /// </summary>
    public void OnCancelNoAdsPopup()
	{
        m_animator.PlayAnimation(ANIM_POPUPNOADS_OUT);

        // Play button audio
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonNegative, 2);
    }

    /// <summary>
    /// Purchases removal of ads.
    /// </summary>
    public void OnPurchaseNoAds()
    {
        // Play button audio
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

        // No connection check
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // Add no internet popup
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        // Show loader
        m_loader.gameObject.SetActive(true);
        m_loader.StartProgress(0f);
        
        // Cancel loader after delay
        StartCoroutine(CancelLoader());

        // Purchase No Ads
        ProductManager.Instance.BuyNoAds(NoAdsFinished);
    }

    /// <summary>
    /// Pressed No Thanks from the Purchase Expert Mode Panel
    /// </summary>
    public void OnCancelPurchaseExpertMode()
    {
        // Play button audio
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonNegative, 2);

        // Clearing the flag lets the back button fall through to the next check.
        m_animator.PlayAnimation(ANIM_POPUPEXPERTOUT);
        m_isPopupBuyExpertMode = false;
        
		Dispatcher.SendEvent("expert_mode_no_thanks");
    }

    /// <summary>
    /// Purchase Expert Mode
    /// </summary>
    public void OnPurchaseExpertMode()
    {
        // Play button audio
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

        // no connection check
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // add no internet popup
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        // The loader here is hidden by ExpertModePurchased or, if the product is missing and no
        // purchase starts, only by CancelLoader after ten seconds.
        m_loader.gameObject.SetActive(true);
        m_loader.StartProgress(0f);
        StartCoroutine(CancelLoader());

        Product expertModeProduct = ProductManager.Instance.GetProductWithClientID(TensProducts.GetExpertModeProductClientID());
        if (expertModeProduct != null)
        {
            ProductManager.Instance.BuyProduct(expertModeProduct, ExpertModePurchased);
        }
    }

    public void OnRankingPressed()
    {
        // Ranking is unavailable in expert mode; the tap is ignored with no sound.
        if (s_expertMode)
            return;

        bool ftueRankingExplained = SaveDataManager.GetBool("ftue_ranking_explained", false);
        bool ftueHasClickedRanking = SaveDataManager.GetBool("ftue_has_clicked_ranking", false);
        // Same once-only forced-click logging as in AdventureModeStarted, with its own pair of
        // flags.
        if (ftueRankingExplained && !ftueHasClickedRanking)
        {
            int totalSessionsPlayed = SaveDataManager.GetInt("sessions_played_this_version", 0);

            Dispatcher.SendEvent("force_ranking_clicked",
                                "sessions",
                                totalSessionsPlayed);
        }
        SaveDataManager.SetBool("ftue_has_clicked_ranking", true);

        // The widget is shown at once, before login finishes, and hidden again by either failure
        // callback below.
        m_rankingWidget.gameObject.SetActive(true);

        AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2);

        Dispatcher.SendEvent("ranking_pressed");

        m_loader.gameObject.SetActive(true);

        // Two-stage login: read permissions first, then publish permissions inside the read
        // success callback. In each call the first callback hides the loader and widget, and the
        // second continues; only after both succeed is the leaderboard synchronised.
        FacebookAuth.CheckReadPermissionsOrLogin(() =>
        {
            m_loader.gameObject.SetActive(false);
            m_rankingWidget.gameObject.SetActive(false);
        },
        (FacebookAuth.LoginType readConnectType) =>
        {
            // Any login type other than PERMISSION_ADD counts as a fresh connection.
            bool justConnected = (readConnectType != FacebookAuth.LoginType.PERMISSION_ADD);

            PlayerPrefs.SetInt("fb_logged_in", 1);

            FacebookAuth.CheckPublishPermissionsOrLogin(() =>
            {
                m_loader.gameObject.SetActive(false);
                m_rankingWidget.gameObject.SetActive(false);
            },
            (FacebookAuth.LoginType publishConnectType) =>
            {
                m_loader.gameObject.SetActive(false);

                if (justConnected)
                    PlayerPrefs.SetInt("fb_logged_in", 1);

                CheckLeaderboardAndUpdate();
            });
        });

        // Runs right after starting the login chain, without waiting for its callbacks.
        m_startScreenFtueWidget.RemoveWidget();
    }

    /// <summary>
    /// Makes sure the users stored high score is represented on Facebook
    /// </summary>
    private void CheckLeaderboardAndUpdate()
    {
        // Only the normal-mode score slot takes part in the Facebook leaderboard.
        int highScore = SaveDataManager.GetInt("highscore", "-1", 0);

        FacebookHelper.GetMyLeaderboardScore((string score) =>
        {
            FBLeaderboardData leaderboardData = JsonUtility.FromJson<FBLeaderboardData>(score);

            // if you get a response with data, check your facebook score
            if (leaderboardData.data != null && leaderboardData.data.Length > 0 && leaderboardData.data[0].score > highScore)
            {
                m_highScoreText.text = leaderboardData.data[0].score.ToString();

                // Writing the save also fires HighScoreUpdated, which sets the same label again
                // through HandleScoreUpdated.
                SaveDataManager.SetInt("highscore", "-1", leaderboardData.data[0].score);

                m_rankingWidget.FetchData();
            }
            else // either no data or your score is lower than your save data, so update the leaderboard with the current score
            {
                //post score to ranking and then load ranking
                FacebookHelper.PostLeaderboardScore(highScore, () =>
                {
                    m_rankingWidget.FetchData();
                });
            }
        }, () =>
        {
            // When reading the leaderboard fails, the local score is posted so the ranking still
            // loads.
            FacebookHelper.PostLeaderboardScore(highScore, () =>
            {
                m_rankingWidget.FetchData();
            });
        });
    }

    //---------------------------------------------------------------------

    private IEnumerator WaitForFBInitAndLogin()
    {
        // Waits until FacebookHelper reports it is initialised before checking login, since the
        // login state is not meaningful earlier.
        yield return new WaitUntil(FacebookHelper.IsInitialized);

        if (FacebookHelper.IsLoggedIn() == false)
        {
            FacebookAuth.TryReLogin();
        }
    }

    //---------------------------------------------------------------------

    private IEnumerator CancelLoader()
    {
        // Wait for 10s
        yield return new WaitForSeconds(10f);

        // Closes the expert buy panel if it is still open, so a purchase that never answers does
        // not leave the panel stuck.
        if (m_animator.GetCurrentAnim() == ANIM_POPUPEXPERTIN)
        {
            m_animator.PlayAnimation(ANIM_POPUPEXPERTOUT);
        }

        // Deactivate loader
        m_loader.gameObject.SetActive(false);
    }

    //---------------------------------------------------------------------

    /// <summary>
    /// Event function for when the consumables are restored. 
    /// </summary>
    /// <param name="product"></param>
    /// <param name="result"></param>
    private void PurchasesRestored(Product product, ProductManager.PurchaseResult result)
    {
        // Hide loader
        m_loader.gameObject.SetActive(false);

        // Stop countdown
        StopCoroutine(m_cancelLoaderCoroutine);

        // Success check

        if (result == ProductManager.PurchaseResult.SUCCESS)
        {
            //Check if they own no ads
            if (ProductManager.Instance.HasPurchasedNoAds())
            {
                AdsManager.Instance.OnPurchasedNoAds();

                // Closes the no-ads panel only if it is active, in case the restore was started
                // with it open.
                if (m_popupNoAdsObject.activeSelf)
                {
                    m_uiAnimator.PlayAnimation(ANIM_POPUPNOADS_OUT);
                }
            }
        }
    }

    //---------------------------------------------------------------------

    /// <summary>
    /// Event function for when the No Ads is purchased.
    /// </summary>
    /// <param name="product"></param>
    /// <param name="result"></param>
    private void NoAdsFinished(Product product, ProductManager.PurchaseResult result)
    {
        m_loader.gameObject.SetActive(false);

        if (result == ProductManager.PurchaseResult.SUCCESS)
        {
            // Tells the ad system first, then logs and updates the UI.
            AdsManager.Instance.OnPurchasedNoAds();

			Dispatcher.SendEvent("no_ads_purchased", "location", "home_screen");

            m_animator.PlayAnimation(ANIM_POPUPNOADS_OUT);

            // Records the app version of the first no-ads purchase once; later purchases or
            // restores do not overwrite it.
            if (string.IsNullOrEmpty(SaveDataManager.GetString("first_no_ads_version_key")))
            {
                SaveDataManager.SetString("first_no_ads_version_key", Core.Utils.Application.GetApplicationVersion());
            }

            m_noAdsButton.SetActive(false);
        }
    }

    //---------------------------------------------------------------------

    /// <summary>
    /// Event function for when the Expert Mode is purchased.
    /// </summary>
    /// <param name="product"></param>
    /// <param name="result"></param>
    private void ExpertModePurchased(Product product, ProductManager.PurchaseResult result)
    {
        m_loader.gameObject.SetActive(false);

        if (result == ProductManager.PurchaseResult.SUCCESS)
        {
            // Closes the buy panel; the dice unlock runs as a coroutine on this screen, so it
            // stops if the screen is destroyed first.
            m_animator.PlayAnimation(ANIM_POPUPEXPERTOUT);

			Dispatcher.SendEvent("expert_mode_purchased", "location", "home_screen");

            StartCoroutine(ThemeManager.Instance.UnlockDiceAfterDelay(ThemeManager.Instance.GetExpertDiceSkin()));

            // Reuses the mode-selection path: s_expertMode is still false here, so if
            // HasPurchasedExpertMode now reports the purchase, expert mode is selected as if
            // tapped.
            OnExpertModePressed();
		}
    }

    //---------------------------------------------------------------------
    // Analytics
    //---------------------------------------------------------------------

    private void SendPlayPressedAnalytics(int levelNumber)
    {
        Dispatcher.SendEvent("play_pressed",
                             "level_number",
                             levelNumber);
    }

    //---------------------------------------------------------------------

    private void SendNoAdsPressedAnalytics()
    {
        Dispatcher.SendEvent("no_ads_pressed");
    }

    //---------------------------------------------------------------------
    private void SendRateUsPressedAnalytics()
    {
        Dispatcher.SendEvent("rate_us_home_pressed");
    }

    private void CheckIfNeedToDeductLife()
    {
        // The flag is cleared before the life is deducted, so the deduction happens at most once
        // per flag setting.
        if (PlayerPrefs.GetInt("deduct_life_on_boot", 0) > 0)
        {
            PlayerPrefs.SetInt("deduct_life_on_boot", 0);

            LivesManager.Instance.DeductLife();
        }
    }

    private void GenerateCrossPromotion()
    {
        // Each enable builds a new promotion, so the one from the last enable goes first.
        if (m_crossPromo != null)
        {
            Destroy(m_crossPromo);
        }

        // The feature slot is preferred when both its model is assigned and the manager allows it;
        // otherwise the ambient slot is used, and if neither model is set nothing is built.
        bool canShowFeatureCross = CrossPromotionManager.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURE);
        if (m_crossPromoFeatureModel != null && canShowFeatureCross)
        {
            List<CrossPromotion.VisualDependency> visualDependencies = new List<CrossPromotion.VisualDependency>();
            // The title is passed as a visual dependency of the feature promotion, since that
            // promotion is placed where the title sits.
            visualDependencies.Add(new CrossPromotion.VisualDependency(false, m_title));
            m_crossPromo = Instantiate(m_crossPromoFeatureModel, m_crossPromoFeatureContainer.transform);
            m_crossPromo.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.FEATURE, CROSS_PROMOLOCATION_FEATURE, visualDependencies);
        }
        else if (m_crossPromoAmbientModel != null)
        {
            m_crossPromo = Instantiate(m_crossPromoAmbientModel, m_crossPromoAmbientContainer.transform);
            m_crossPromo.GetComponent<CrossPromotionAmbient>().Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION, null);
        }
    }
}
