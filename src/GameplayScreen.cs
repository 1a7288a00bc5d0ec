using Core.Utils;
using UI;
using Tens;
using System.Collections;
using TMPro;
using Core.Analytics;
using System.Collections.Generic;
using TensServerObjects;
using Core.Events;
using GeneralEvents = Core.Events.GeneralEvents;
using Core.Audio;
using Core.Localisation;
using Core.Ads;
using Evrario;
using Evrario.Market;
using UnityEngine;

public class GameplayScreen : UI.Screen, CompetitionsServer.IDelegate {
	const string ANIM_HELPOUT = "HelpOut";
	const string ANIM_HELPIN = "HelpIn";
	const string ANIM_POPUPIN = "PopUpIn";
	const string ANIM_POPUPOUT = "PopUpOut";
	const string ANIM_QUITCONFIRMATION = "QuitConfirmation";
	const string ANIM_RESTARTCONFIRMATION = "RestartConfirmation";
	const string ANIM_QUITCANCEL = "QuitCancel";
	const string ANIM_RESTARTCANCEL = "RestartCancel";
	const string ANIM_UNDOPOPUPIN = "UndoPopUpIn";
	const string ANIM_UNDOPOPUPOUT = "UndoPopUpOut";
	const string ANIM_NOMOREMOVES = "TimerTextAnim";
	const string ANIM_TARGETSCOREMESSAGEIN = "TargetScoreMessageIN";
	const string TIMED_POPUP_INTERSTITIAL_LOCATION = "timed_popup_interstitial_location";
	const string AUDIO_KEY = "audio";
	static bool s_navigatedToCollectionScreen = false;
	public const string CROSS_PROMOLOCATION = "game_over";
	public const string CROSS_PROMOLOCATION_FEATURE = "game_over_feature";

	[SerializeField] GameObject	m_helpButton;
	[SerializeField] GameObject	m_gameOverUI;
	[SerializeField] GameObject	m_pauseUI;
	[SerializeField] GameObject	m_helpUI;
	[SerializeField] GameObject	m_outOfMovesUI;
	[SerializeField] GameObject m_noAdsButton;
	[SerializeField] GameObject m_subscriptionButton;
	[SerializeField] GameOverHalloweenDoubleTensWidget m_gameOverDoubleTensHalloween; 
	[SerializeField] GameOverDoubleCoinsWidget m_gameOverDoubleCoins;	
	[SerializeField] GameObject	m_collectionButton;
	[SerializeField] EveryplayReplayButtonWidget m_everyplayReplayWidget;
	[SerializeField] UIAnimator m_helpAnimator;
	[SerializeField] UIAnimator m_pauseAnimator;
	[SerializeField] UIAnimator m_challengeAnimator;
	[SerializeField] UIAnimator m_timedAdAnimator;
	[SerializeField] GameObject m_noMovesLeftOptions;
	[SerializeField] GameObject m_highscoreObject; 
	[SerializeField] GameObject m_options;
	[SerializeField] GameObject m_watchVideoIcon;
	[SerializeField] DiceGroupTray m_tray;
	[SerializeField] GridCreator m_grid;
	[SerializeField] ScoreBar m_scoreBar;
	[SerializeField] FTUE m_ftue;
	[SerializeField] GameObject m_timedAdPopup;
	[SerializeField] UnityEngine.UI.Text[] m_quitButtonText;
	[SerializeField] UnityEngine.UI.Text m_quitConfirmText;
	[SerializeField] UnityEngine.UI.Text m_pauseSubtext;
	[SerializeField] GameObject m_shareMomentPopupModel;
	[SerializeField] Transform m_shareMomentContainer;
	[SerializeField] UnityEngine.UI.Text m_noAdsPriceText;
	[SerializeField] UnityEngine.Animator m_audioToggleAnim;
	[SerializeField] UnityEngine.GameObject m_hideAllLayout;
	[SerializeField] UnityEngine.GameObject m_homeLife;
	[SerializeField] UnityEngine.GameObject m_restartLife;
	[SerializeField] UnityEngine.GameObject m_crossPromotionContainer;
	[SerializeField] UnityEngine.GameObject m_crossPromotionModel;
	[SerializeField] UnityEngine.GameObject m_crossPromoFeatureContainer;
	[SerializeField] UnityEngine.GameObject m_crossPromoFeatureModel;
	[SerializeField] UnityEngine.GameObject m_centreBomb;
	[SerializeField] UndoButton m_undoButton;

	UnityEngine.GameObject m_crossPromotionObject;
	UnityEngine.GameObject m_crossPromotionFeatureObject;
	UnityEngine.Texture2D  m_textureSnap;
	long  m_timeSinceGameStart;
	bool m_interstitialPlaying;
	bool m_buttonPressed;
	ScoreBar.GameoverLocation m_gameOverLocation;
	bool m_processingCompletingVideo;
	string m_analyticReplayMethodName;
	CompetitionsServer m_competitionsServer;
	UnityEngine.GameObject m_shareMomentGO;

	protected override void Awake() {
		base.Awake();

		GamePlaySaveManager.ResetForNewGame();
		HandleRestart();

		m_competitionsServer = new CompetitionsServer(this);

		int level = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		m_collectionButton.SetActive( level < 0 );

		m_gameOverUI.SetActive(false);
		m_pauseUI.SetActive(false);

		m_helpButton.SetActive(level == (int)LevelManager.Mode.ENDLESS_NORMAL);

		if(m_watchVideoIcon != null)
		{
			m_watchVideoIcon.SetActive(!TensGameSettingsManager.Instance.ShouldBlockBombAds() && TensGameSettingsManager.Instance.ShowAdsIcon());
		}

		var settings = TensGameSettingsManager.Instance.GetGameSettings();

		if(level >= 0)
		{
			m_homeLife.SetActive(settings.livesSettings.enabled);
			m_restartLife.SetActive(settings.livesSettings.enabled);
		}
		// Update the 'Quit' (or 'Home') button text depending on which GameMode we're playing now
		ConfigureQuitScreenTexts(level);

		GameplayEvents.GameOver += HandleGameOver;
		GameplayEvents.Restart += HandleRestart;
		GameplayEvents.NoMovesLeft += HandleNoMovesLeft;
		GameplayEvents.ActivateBomb += HandleActivateBomb;
		GameplayEvents.ActivateCentreBomb += HandleActivateCentreBomb;

		GameplayEvents.TurnComplete += HandleTurnComplete;
		GameplayEvents.TurnStarted += HandleTurnStarted;
		GameplayEvents.DicePickedUp += HandleDicePickedUp;
		GameplayEvents.DiceDroppedbackToTray += HandleDiceDroppedbackToTray;

		GeneralEvents.SystemBackPressed += HandleSystemBackPressed;
		AdEvents.AdStartedShow += HandleAdStartedShow;

		//on start of gameplay screen request an add to cache
		AdsManager.Instance.LoadInterstitial();

        m_undoButton.Initialize(m_grid);
        m_tray = m_grid.GetTray();
	}

	private void ConfigureQuitScreenTexts(int level)
	{
		m_quitConfirmText.ArabicLeftCarriageReturn(TextManager.Get(level < 0 ? "GameplayScreen.HomeConfirm" : "GameplayScreen.QuitConfirm"));

		string textID = level < 0 ? "GameplayScreen.Home" : "GameplayScreen.Quit";
		foreach (var text in m_quitButtonText)
		{
			text.ArabicLeftCarriageReturn(TextManager.Get(textID));
		}

		m_pauseSubtext.gameObject.SetActive(level < 0);
	}

	private void ShowTimedAd()
	{
		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

		if (settings.timedAdIsInterstitial)
		{
			AdsManager.Instance.TryToShowInterstitial(TIMED_POPUP_INTERSTITIAL_LOCATION, CloseTimedAdPopup);
		}
		else
		{
			AdsManager.Instance.ShowUserRequestedAd(result => {
				switch (result) {
					case AdsManager.VideoResult.Finished:
					case AdsManager.VideoResult.FailedNoInternet:
						// NOTE: Video failures are still considered 'continues' from a user perspective
						Dispatcher.SendEvent("ad_video_continue");
						m_timedAdAnimator.PlayAnimation(ANIM_POPUPOUT, CloseTimedAdPopup);
						break;
				}
			}, "timed_ad");
		}
	}

	private void TryShowTimedAdPopup()
	{
		bool bCanShowTimedPopup = !MonoSingleton<Server>.Instance.NetworkLoss;
		bCanShowTimedPopup &= GameSettingsUtils.CanDisplayTimedAdPopup(m_scoreBar.GetCumulativeGameLength(), m_scoreBar.GetCurrentGameLength(), UnityEngine.PlayerPrefs.GetInt(ScoreBar.SAVE_TURNSCOMPLETED, 0));
		if(bCanShowTimedPopup)
		{
			TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

			if (settings.useDirectAdForTimedAdPopup)
			{
				if (IsTimedAdReady())
				{
					ShowTimedAd();
					Core.Analytics.Dispatcher.SendEvent("ad_interrupt_shown", "doing_great_shown", 0);
				}
			}
			else
			{
				string noAdsClientID = TensProducts.GetNoAdsProductClientID(settings.noAdsProduct);
				EvrarioObjects.Product noAdsProduct = MonoSingleton<ProductManager>.Instance.GetProductWithClientID(noAdsClientID);

				bool bCanShowTimedAdPopup = noAdsProduct != null;
				bCanShowTimedAdPopup &= m_timedAdPopup.activeInHierarchy == false;
				bCanShowTimedAdPopup &= IsTimedAdReady();
				if (bCanShowTimedAdPopup)
				{
					m_timedAdPopup.SetActive(true);
					m_scoreBar.ResetTimedAd();
					m_noAdsPriceText.text = noAdsProduct.localizedPrice;
					m_timedAdAnimator.PlayAnimation(ANIM_POPUPIN);
					m_tray.DisableAllGroups();
					Core.Analytics.Dispatcher.SendEvent("ad_interrupt_shown", "doing_great_shown", 1);
				}
			}
		}
	}

	private void OnReturnFromNoLifePopUp (int index)
	{
		if (MonoSingleton<LivesManager>.Instance.GetNumLives() > 1)
		{
			SendPauseMenuRetryPressedAnalytics(MonoSingleton<LevelManager>.Instance.GetLevelNumber());
			OnRetry();
		}
	}

	private bool IsTimedAdReady()
	{
		if (TensGameSettingsManager.Instance.GetGameSettings().timedAdIsInterstitial)
		{
			return AdsManager.Instance.IsInterstitialReady();
		}
		else
		{
			return AdsManager.Instance.CanShowUserRequestedAd("timed_ad");
		}
	}

	private void CloseTimedAdPopup()
	{
		m_timedAdPopup.SetActive(false);
		m_tray.DisableAllGroups(false);

		string saveGameLength = m_scoreBar.GetCumulativeGameLength().ToString();
		GamePlaySaveManager.SetString("game_time", MonoSingleton<LevelManager>.Instance.GetLevelNumber().ToString(), saveGameLength);
	}

	public void OnWatchAdInterruptPressed()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
		Dispatcher.SendEvent("ad_interrupt_watch_ad");

		ShowTimedAd();
	}

	public void ToggleSFXSound(bool isOn)
	{
		MonoSingleton<AudioManager>.Instance.SetSFXEnable(true, false, true);

		if(isOn)
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
		}
		else
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
		}

		MonoSingleton<AudioManager>.Instance.SetSFXEnable(isOn, true, true);
	}

	// this is the pause menu toggle
	public void ToggleSFX(bool isOn)
	{
		bool bChanged = false;
		if(MonoSingleton<AudioManager>.Instance.SFXEnabled != isOn)
		{
			bChanged = true;
		}

		if(isOn)
		{
			m_audioToggleAnim.Play("AudioOff2On");
		}
		else
		{
			m_audioToggleAnim.Play("AudioOn2Off");
		}

		if(bChanged)
		{
			if(isOn)
			{
				UnityEngine.PlayerPrefs.SetInt(AUDIO_KEY, 1);
			}
			else
			{
				UnityEngine.PlayerPrefs.SetInt(AUDIO_KEY, 0);
			}
			Dispatcher.SendEvent("pause_menu_sound", "enabled", isOn);
		}

		bool audioIsOn = UnityEngine.PlayerPrefs.GetInt(AUDIO_KEY, 1) == 1;
		MonoSingleton<AudioManager>.Instance.SetAudioEnable(audioIsOn, false, true);
		MonoSingleton<AudioManager>.Instance.SetSFXEnable(isOn, true, true);
		MonoSingleton<AudioManager>.Instance.SetMusicEnable(isOn, true, true);
	}

	protected override void Start() {
		base.Start();
		m_ftue.TryBeginFTUE();

		int level = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		// show resume game dialog.
		if(MonoSingleton<LevelManager>.Instance.GetFTUECompeleted() && s_navigatedToCollectionScreen == false)
		{
			if (GamePlaySaveManager.GetBool("tray_saved_", level.ToString()) && level < 0)
			{
				string title = TextManager.Get("GameplayScreen.ContinueGameTitle");
				string body = TextManager.Get("GameplayScreen.ContinueGameBody");
				string button1Text = TextManager.Get("GameplayScreen.Resume");
				string button2Text = TextManager.Get("GameplayScreen.NewGame");

				m_tray.DisableAllGroups();

				Core.Utils.PopupBase.ShowPopup<PopupYesNo>("Prefabs/PopUps/PopupYesNo", (button) =>
				{
					m_tray.DisableAllGroups(false);
					if(button == 1) {
						GameplayEvents.SendRestartEvent();
						Core.Analytics.Dispatcher.SendEvent("continued_game", "choice", "start_again");
					} else {
						Core.Analytics.Dispatcher.SendEvent("continued_game", "choice", "continue");
					}
				}).Init(title, body, button1Text, button2Text);
			}
			else
			{
				GameplayEvents.SendRestartEvent();
			}
		}

		s_navigatedToCollectionScreen = false;
    }

	void HandleRestart()
	{
		int currentLevel = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		// track games since interstitial.
		if (currentLevel >= 0)
		{
			//challenge
			int challengesSinceLastInterstitial = UnityEngine.PlayerPrefs.GetInt("challenges_since_last_interstitial", 0);
			challengesSinceLastInterstitial++;
			UnityEngine.PlayerPrefs.SetInt("challenges_since_last_interstitial", challengesSinceLastInterstitial);
		}
		else
		{
			if(currentLevel == (int)(LevelManager.Mode.ENDLESS_NORMAL))
			{
				GamePlaySaveManager.SetInt("video_offered", 0);
			}
			else if(currentLevel == (int)(LevelManager.Mode.ENDLESS_EXPERT))
			{
				GamePlaySaveManager.SetInt("expert_video_offered_key", 0);
			}

			//endless
			int gamesSinceLastInterstitial = UnityEngine.PlayerPrefs.GetInt("games_since_last_interstitial", 0);
			gamesSinceLastInterstitial++;
			UnityEngine.PlayerPrefs.SetInt("games_since_last_interstitial", gamesSinceLastInterstitial);
		}
	}

    public override void TransitionedIn() {
    }

	protected override void OnDestroy() {
		base.OnDestroy();

		GameplayEvents.GameOver -= HandleGameOver;
		GameplayEvents.NoMovesLeft -= HandleNoMovesLeft;
		GameplayEvents.Restart -= HandleRestart;
		GameplayEvents.ActivateBomb -= HandleActivateBomb;
		GameplayEvents.ActivateCentreBomb -= HandleActivateCentreBomb;
		GameplayEvents.TurnComplete -= HandleTurnComplete;
		GameplayEvents.TurnStarted -= HandleTurnStarted;
		GameplayEvents.DicePickedUp -= HandleDicePickedUp;
		GameplayEvents.DiceDroppedbackToTray -= HandleDiceDroppedbackToTray;

		GeneralEvents.SystemBackPressed -= HandleSystemBackPressed;
		AdEvents.AdStartedShow -= HandleAdStartedShow;
	}

	private void HandleTurnComplete() {
		TensSaveManager.Instance.Save();

		TryShowTimedAdPopup();

		bool bRecordingEnabled = TensGameSettingsManager.Instance.GetGameSettings().everyplaySettings.enabled;
		if (bRecordingEnabled) {
			m_processingCompletingVideo = true;
			StartCoroutine(ProcessCompletingRecording());
		}
	}

	IEnumerator ProcessCompletingRecording() {
		float additionalTime = TensGameSettingsManager.Instance.GetGameSettings().everyplaySettings.videoFinishAdditionalTime;
		yield return new WaitForSeconds(additionalTime);

		bool stoppedRecording = MonoSingleton<EveryplayManager>.Instance.StopRecording();
		if (stoppedRecording) {
			if (m_scoreBar.DidAchieveComboLastTurn() || m_scoreBar.DidAchieveMulitLineLastTurn() ) {
				m_analyticReplayMethodName = m_scoreBar.DidAchieveComboLastTurn() ? "combo" : string.Empty;
				if (m_scoreBar.DidAchieveMulitLineLastTurn()) {
					m_analyticReplayMethodName += string.IsNullOrEmpty(m_analyticReplayMethodName) ? "multiline" : "+multiline";
				}

				if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable)
					m_everyplayReplayWidget.Show();
			}
		}
		m_processingCompletingVideo = false;
	}

	void HandleTurnStarted() {
		StartRecording();
	}

	void HandleDicePickedUp() {
		if (!m_everyplayReplayWidget.IsShown())	{
			StartRecording();
		}
	}

	void StartRecording() {
		int systemRam = UnityEngine.SystemInfo.systemMemorySize;
		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		int	androidEnableMemory = -1;															
#if UNITY_ANDROID						
		androidEnableMemory = settings.everyplaySettings.memoryThresholdForAndroidEnable;
#elif UNITY_IPHONE || UNITY_IOS
#else
#endif	
		if (settings.everyplaySettings.enabled && (systemRam > androidEnableMemory) && !m_processingCompletingVideo) {
			MonoSingleton<EveryplayManager>.Instance.StartRecording();
			m_everyplayReplayWidget.Hide();
		}
	}

	private void HandleDiceDroppedbackToTray() {
		MonoSingleton<EveryplayManager>.Instance.StopRecording();
	}

	private void HandleSystemBackPressed() {
		if (m_pauseUI.activeInHierarchy || m_helpUI.activeInHierarchy) {
			OnResumePressed();
		} else if (MonoSingleton<LevelManager>.Instance.GetFTUECompeleted() && !m_gameOverUI.activeInHierarchy && !PopupBase.IsTherePopupActive() && !m_timedAdPopup.activeInHierarchy) {
			// dont let the game pause when interstitial is showing.
			OnPausedPressed();
		}
	}

	private void HandleAdStartedShow() {
		m_interstitialPlaying = true;
		// dont let the timed ad pop up over an ad.
		m_scoreBar.ResetTimedAd();
	}

	private void HandleNoMovesLeft() {
		DoScreenShot();

		m_noAdsButton.SetActive(false);
		m_options.SetActive(false);
		m_highscoreObject.SetActive(false);
		m_outOfMovesUI.SetActive(true);
		m_tray.DisableAllGroups();

		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		if (settings.outOfMovesIsDisplayed) {
			StartCoroutine(PlayNoMovesAnimInNextFrame());
		} else {
			OnNoMovesAnimFinished();
		}
	}

	private IEnumerator PlayNoMovesAnimInNextFrame() {
		yield return null;
		UIAnimator animator = m_outOfMovesUI.GetComponent<UIAnimator>();
		animator.PlayAnimation(ANIM_NOMOREMOVES, OnNoMovesAnimFinished);
	}

	private void OnNoMovesAnimFinished() {
		m_subscriptionButton.SetActive(false);
		m_noAdsButton.SetActive(false);

		m_outOfMovesUI.SetActive(false);
		bool videoAlreadyOffered = false;
		if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() == (int)LevelManager.Mode.ENDLESS_NORMAL) {
			videoAlreadyOffered = GamePlaySaveManager.GetInt("video_offered", 0) == 1;
		} else {
			videoAlreadyOffered = GamePlaySaveManager.GetInt("expert_video_offered_key", 0) == 1;
		}


		//offer a video ad if its endless mode (level<0) and a video is available and a video hasnt already been offered
		if (AdsManager.Instance.CanShowUserRequestedAd("game_over_continue") && !videoAlreadyOffered && MonoSingleton<LevelManager>.Instance.GetLevelNumber() < 0) {
			ShowTryAgainScreen();
		} else {
			AdsManager.Instance.TryToShowInterstitial("int_before_game_over_popup", () => {
				GameplayEvents.SendGameOverEvent(true, ScoreBar.GameoverLocation.GAME_OVER);
			});
		}
	}

	private void ShowTryAgainScreen() {
		m_outOfMovesUI.SetActive(false);
		m_noMovesLeftOptions.SetActive(true);

		m_gameOverUI.SetActive(true);

		m_scoreBar.AnimateTryAgainScreen();
	}

	private void HandleActivateBomb() {
		m_tray.DisableAllGroups(false);
	}

	private void HandleActivateCentreBomb() {
		StartCoroutine(ActivateBombAfterShortDelay(0.25f));
	}

	private IEnumerator ActivateBombAfterShortDelay(float delay)
	{
		yield return new UnityEngine.WaitForSeconds(delay);
		m_centreBomb.SetActive(true);
	}

	private IEnumerator OnPostRenderSnapShot(System.Action callback = null)
	{
		yield return new UnityEngine.WaitForEndOfFrame();

		UnityEngine.RectTransform rectT = (UnityEngine.RectTransform)m_grid.transform;
		UI.SnapShot.TakeCanvasSnapshot(rectT, (UnityEngine.Texture2D texture2d) => 
		{
			m_textureSnap = texture2d;

			if (callback != null)
			{
				callback();
			}
		});
	}

	private void DoScreenShot(System.Action callback = null)
	{
		StartCoroutine(OnPostRenderSnapShot(callback));
	}

	private void ShowShareMoment()
	{
		m_shareMomentGO = Tens.PopupShareMoment.ShowPopup(m_textureSnap, m_scoreBar.Score, m_shareMomentContainer, m_shareMomentPopupModel);
	}

	public void ShowShareMomentOrFeaturedPromotion()
	{
		//Endless mode
		if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() < 0)
		{
			//if we won, and the ad has loaded (or is a video ad)
			if (m_gameOverLocation == ScoreBar.GameoverLocation.GAME_OVER)
			{
				DoScreenShot(ShowShareMoment);
			}
			//if we saw a video ad and clicked no thanks, we don't need to care about the score, simply display the share moment
			else if (m_gameOverLocation == ScoreBar.GameoverLocation.VIDEO_NO_THANKS)
			{
				ShowShareMoment();
			}
		}

		bool  bShowCrossPromotion = MonoSingleton<CrossPromotionManager>.Instance.CanShowCrossPromotionAtLocation(CrossPromotionLocations.FEATURE);
		if (m_crossPromoFeatureModel != null && bShowCrossPromotion) {
			List<CrossPromotion.VisualDependency> visualDependencies = new List<CrossPromotion.VisualDependency>();
			visualDependencies.Add(new CrossPromotion.VisualDependency(false, m_shareMomentContainer.gameObject));

			m_crossPromotionFeatureObject = UnityEngine.Object.Instantiate(m_crossPromoFeatureModel, m_crossPromoFeatureContainer.transform);
			CrossPromotionAmbient cpAmbient = m_crossPromotionFeatureObject.GetComponent<CrossPromotionAmbient>();
			cpAmbient.Init(CrossPromotionLocations.FEATURE, CROSS_PROMOLOCATION_FEATURE, visualDependencies);
		}
	}

	private void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location) {
		m_gameOverLocation = location;

		if (triggerUI) {
			// Share result
			ShowShareMomentOrFeaturedPromotion();

			// Cross-promotion
			ShowCrossPromotion();

			// Christmas contest
			ProcessAnyCompetitionData();

			ShowDoubleYourCoins();
			TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
			EvrarioObjects.Product subProduct = ProductManager.Instance.GetProduct(ProductManager.Instance.GetSubscriptionProductID());
			EvrarioObjects.Product noAdsProduct = ProductManager.Instance.GetNoAdsProduct();
			bool hasPurchasedSubscription = InventoryItemManager.Instance.HasPurchasedProduct(subProduct);
			bool hasPurchasedNoAds = InventoryItemManager.Instance.HasPurchasedProduct(noAdsProduct);

			m_subscriptionButton.SetActive(false);
			m_noAdsButton.SetActive(settings.subscriptionSettings.showGameOverNoAds && !hasPurchasedNoAds);
		}

		m_noMovesLeftOptions.SetActive(false);
		m_highscoreObject.SetActive(MonoSingleton<LevelManager>.Instance.GetLevelNumber() < 0);
		m_options.SetActive(true);

		m_gameOverUI.SetActive(true);

		m_scoreBar.HandleGameOver(triggerUI, location);
	}

	void ShowDoubleYourCoins()
	{
		m_gameOverDoubleCoins.gameObject.SetActive(false);
		m_noAdsButton.SetActive(false);
		float multiplier = 2f;
		int coinsEarned = m_scoreBar.CoinsEarned;
		if (GameOverDoubleCoinsWidget.CanShowDoubleCoins(coinsEarned, ref multiplier))
		{
			m_gameOverDoubleCoins.gameObject.SetActive(true);
			m_gameOverDoubleCoins.Configure(coinsEarned, multiplier);
		}
		else
		{
			TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
			m_noAdsButton.SetActive(AdsManager.Instance.GetAdsEnabled() && settings.subscriptionSettings.showGameOverNoAds);
		}
	}

	void ProcessAnyCompetitionData()
	{
		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		if (settings.christmasSettings.on)
		{
			string competitionID = SaveDataManager.GetString("xmas_competition_id", null);
			string teamID = SaveDataManager.GetString("xmas_team_id", null);
			if (!string.IsNullOrEmpty(competitionID) && !string.IsNullOrEmpty(teamID))
			{
				int tensScore = m_scoreBar.GetTens();
				if (tensScore > 0)
				{
					TensRequests.Competitions.SendCompetitonTensScoreOptions sendCompetitonTensScoreOptions = new TensRequests.Competitions.SendCompetitonTensScoreOptions(competitionID, teamID, tensScore);
					m_competitionsServer.SendCompetitionTensScore(sendCompetitonTensScoreOptions);
					m_gameOverDoubleTensHalloween.Configure(tensScore);
				}
			}
		}
	}

    public void OnUndoPressed()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        if (!Counter.IsBombAnimating() && !GridCreator.IsCentreBombAnimating()) {
            Core.Utils.MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

            if (!settings.undoUsesCoins) {
                if (SaveDataManager.GetInt("first_undo", 1) == 1 && !ProductManager.Instance.HasPurchasedNoAds()) {
                    if (MonoSingleton<LevelManager>.Instance.GetFTUECompeleted() || MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0) {
                        m_pauseUI.SetActive(true);
                        m_pauseAnimator.PlayAnimation(ANIM_UNDOPOPUPIN);
                    } else {
                        m_undoButton.TryUndo();
                    }
                } else {
                    m_undoButton.TryUndo();
                }
            } else {
                m_undoButton.TryUndo();
            }
        }
    }

	public void OnUndoConfirm() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

		// save an event in pref so we dont show it after any further game resets
		SaveDataManager.SetInt("first_undo", 0);

        m_undoButton.TryUndo();

		m_pauseAnimator.PlayAnimation(ANIM_UNDOPOPUPOUT, () => {
			m_pauseUI.SetActive(false);
		});
	}

	public void OnUndoCancel() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);

		m_pauseAnimator.PlayAnimation(ANIM_UNDOPOPUPOUT, () => {
			m_pauseUI.SetActive(false);
		});
	}

	public void OnCollectionScreenPressed() {
		if (!Counter.IsBombAnimating() && !GridCreator.IsCentreBombAnimating()) {
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
			ShopScreen shopScreen = TensScreenManager.ReplaceScreen(TensScreenManager.Screen.SHOP_SCREEN) as ShopScreen;
			shopScreen.SetReplaceOnBackClicked();

			s_navigatedToCollectionScreen = true;
		}
	}

	private void StartNewLevel() {
		m_challengeAnimator.gameObject.SetActive(true);

		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ChallengeStartWithWoosh);
		m_challengeAnimator.PlayAnimation(ANIM_TARGETSCOREMESSAGEIN);

		m_grid.ReloadGrid();
		m_gameOverUI.SetActive(false);
		m_scoreBar.Reload();

		SendAdventureEndAnalytics("next_level", true);
	}

	public void OnNextLevelPressed() {
		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		if (settings.livesSettings.enabled && MonoSingleton<LivesManager>.Instance.GetNumLives() == 0) {
			DisplayNoLivesPopup();
			return;
		}

		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

		MonoSingleton<LevelManager>.Instance.SetNextLevel();
		GridPiece.ResetDiceOnGrid();

		if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("DefaultInterstitial", StartNewLevel)) {
			InterstitialStartedShow();
		}
		else {
			StartNewLevel();
		}

		HideCrossPromotion();
	}

	public void OnContinuePressed()
	{
		StartCoroutine(OnContinuePressedCoroutine());
	}
	private IEnumerator OnContinuePressedCoroutine()
	{
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
		yield return new UnityEngine.WaitForSeconds(0.2f);
		OnContinuePressedLogic();
	}

	private void OnContinuePressedLogic() {
		if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() == (int)LevelManager.Mode.ENDLESS_NORMAL) {
			GamePlaySaveManager.SetInt("video_offered", 1);
		} else if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() == (int)LevelManager.Mode.ENDLESS_EXPERT) {
			GamePlaySaveManager.SetInt("expert_video_offered_key", 1);
		}

		// No video on some platforms
		if (TensGameSettingsManager.Instance.ShouldBlockBombAds())
		{
			m_noMovesLeftOptions.gameObject.SetActive(false);
			m_gameOverUI.SetActive(false);
			m_tray.DisableAllGroups(false);

			StartBombSequence();

			return;
		}

		bool canReachInternet = UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
		if (!canReachInternet) {
			PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
			return;
		}

		m_gameOverUI.SetActive(false);

		// show user requested video ad
		AdsManager.Instance.ShowUserRequestedAd(
			(AdsManager.VideoResult result) => {
				switch (result) {
					// As with the timed ad, a video that fails to play still counts as a continue.
					case AdsManager.VideoResult.Finished:
					case AdsManager.VideoResult.Failed:
					case AdsManager.VideoResult.FailedNoInternet:
						Dispatcher.SendEvent("ad_video_continue");

						m_noMovesLeftOptions.gameObject.SetActive(false);
						m_tray.DisableAllGroups(false);

						StartBombSequence();
						break;
					case AdsManager.VideoResult.Skipped:
						GameplayEvents.SendGameOverEvent(true, ScoreBar.GameoverLocation.GAME_OVER);
						break;
				}
			}, "game_over_continue");
	}

	private void StartBombSequence()
	{
		var settings = TensGameSettingsManager.Instance.GetGameSettings();
		if(settings.centreBombContinue)
		{
			GameplayEvents.SendActivateCentreBombEvent();
		}
		else
		{
			GameplayEvents.SendActivateBombEvent();
		}
	}

	public void OnNoThanksPressed() {
		if (!m_buttonPressed) {
			m_buttonPressed = true;

			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
			GameplayEvents.SendGameOverEvent(true, ScoreBar.GameoverLocation.VIDEO_NO_THANKS);
			Dispatcher.SendEvent("game_over_no_thanks_pressed");
		}
	}

	public void OnPauseQuitSelected() {
		Core.Utils.MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

		if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0) {
			m_pauseAnimator.PlayAnimation(ANIM_QUITCONFIRMATION);
		} else {
			OnPauseMenuQuitPressed();
		}
	}

	public void OnPauseRestartSelected() {
		Core.Utils.MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		if (settings.livesSettings.enabled && MonoSingleton<LivesManager>.Instance.GetNumLives() == 1 && MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0) {
			DisplayNoLivesPopup();
			return;
		}
		m_pauseSubtext.gameObject.SetActive(false);
		m_pauseAnimator.PlayAnimation(ANIM_RESTARTCONFIRMATION);
	}

	public void OnGameOverRetryPressed() {
		Core.Utils.MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		if (settings.livesSettings.enabled && MonoSingleton<LivesManager>.Instance.GetNumLives() == 0 && MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0) {
			DisplayNoLivesPopup();
			return;
		}


		int currentLevel = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		if (currentLevel < 0) {
			SendGameOverRetryPressedAnalytics();
		} else {
			SendAdventureFinishAnalytic("adventure_retry", CROSS_PROMOLOCATION);
			SendAdventureEndAnalytics("retry", MonoSingleton<LevelManager>.Instance.GetLevelNumber() == MonoSingleton<LevelManager>.Instance.GetJustCompletedLevel());
		}

		OnRetry();
		Tens.PopupShareMoment.HidePopup();
		HideCrossPromotion();

		if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("DefaultInterstitial", InterstitialFinishedShow)) {
			MonoSingleton<UI.FullScreenLoading>.Instance.RequestSent();
			InterstitialStartedShow();
		}
	}

	private void InterstitialFinishedShow()
	{
		MonoSingleton<UI.FullScreenLoading>.Instance.RequestReceived();
	}
	private void DisplayNoLivesPopup()
	{
		Dispatcher.SendEvent("out_of_lives_popup", "location", "gameplay_screen");
		PopupBase.ShowPopup<PopupNoLives>("Prefabs/PopUps/PopUpOutofLives", OnReturnFromNoLifePopUp);
	}

	public void OnPauseMenuRetryPressed() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
		int levelNumber = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		SendPauseMenuRetryPressedAnalytics(levelNumber);

		GameplayEvents.SendGameOverEvent(false, ScoreBar.GameoverLocation.PAUSE_RETRY);

		OnRetry();
		
		// show interstitial
		if (MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("DefaultInterstitial", 
			() => {
				MonoSingleton<UI.FullScreenLoading>.Instance.RequestReceived();
			})) {
			MonoSingleton<UI.FullScreenLoading>.Instance.RequestSent();
			InterstitialStartedShow();
		}
	}

	private void OnRetry() {
		m_gameOverDoubleCoins.gameObject.SetActive(false);
		m_noAdsButton.SetActive(false);
		m_gameOverDoubleTensHalloween.gameObject.SetActive(false);

		//cache a new interstitial if possible for the next time you fail
		MonoSingleton<AdsManager>.Instance.LoadInterstitial();

		m_buttonPressed = false;
		m_gameOverUI.SetActive(false);
		m_pauseAnimator.PlayAnimation(ANIM_POPUPOUT, () => {
			m_pauseUI.SetActive(false);
		});

		int currentLevel = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		if (currentLevel == (int)LevelManager.Mode.ENDLESS_NORMAL) {
			GamePlaySaveManager.SetInt("video_offered", 0);
		} else if (currentLevel == (int)LevelManager.Mode.ENDLESS_EXPERT) {
			GamePlaySaveManager.SetInt("expert_video_offered_key", 0);
		}

		//remove the share moment popup when we reset a round;
		if (m_shareMomentGO != null)
		{
			UnityEngine.Object.Destroy(m_shareMomentGO);
			m_shareMomentGO = null;
		}

		GameplayEvents.SendRestartEvent();
	}

	public bool IsMenuPopupActive() {
		return (
			m_pauseUI.activeSelf ||
			m_gameOverUI.activeSelf ||
			PopupBase.IsTherePopupActive()
		);
	}

	public void OnGameOverHomePressed() {
		OnQuitEvents();

		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
		bool adShown = MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("DefaultInterstitial", OnQuit);
		if(adShown) {
			m_hideAllLayout.SetActive(true);
			InterstitialStartedShow();
		}
		else
		{
			OnQuit();
		}

		int currentLevel = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		if (currentLevel < 0) {
			SendGameOverHomePressedAnalytics();
		} else {
			SendAdventureFinishAnalytic("adventure_home", CROSS_PROMOLOCATION);
			SendAdventureEndAnalytics("home", MonoSingleton<LevelManager>.Instance.GetLevelNumber() == MonoSingleton<LevelManager>.Instance.GetJustCompletedLevel());
		}
	}

	public void OnPauseMenuQuitPressed() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

		if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0) {
			// Adventure level didn't complete (only quit option exists)
			SendAdventureFinishAnalytic("adventure_home", "pause");
			GameplayEvents.SendGameOverEvent(false, ScoreBar.GameoverLocation.PAUSE_QUIT);
		}

		if(MonoSingleton<AdsManager>.Instance.TryToShowInterstitial("DefaultInterstitial"))
		{
			InterstitialStartedShow();
		}

		SendQuitPressedAnalytics();
		OnQuit();
	}

	private void InterstitialStartedShow()
	{

	}

	private void OnQuitEvents()
	{
		int currentLevel = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		if (currentLevel == (int)LevelManager.Mode.ENDLESS_NORMAL) {
			GamePlaySaveManager.SetInt("video_offered", 0);
		} else if (currentLevel == (int)LevelManager.Mode.ENDLESS_EXPERT) {
			GamePlaySaveManager.SetInt("expert_video_offered_key", 0);
		} else {
			SendAdventureFinishAnalytic("adventure_home", CROSS_PROMOLOCATION);
		}
		SendQuitPressedAnalytics();

		if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0) {
			GameplayEvents.SendRestartEvent();
		}
	}

	private void OnQuit() {
		HideCrossPromotion();

		int level = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		if (level >= 0) {
			TensScreenManager.ReplaceScreen(TensScreenManager.Screen.CHALLENGER_SCREEN);
		} else if (MonoSingleton<ScreenManager>.Instance.GetScreenStackCount() > 1)	{
			MonoSingleton<ScreenManager>.Instance.PopScreen();
		} else {
			TensScreenManager.ReplaceScreen(TensScreenManager.Screen.START_SCREEN);
		}
	}

	public void OnPausedPressed() {
		if (!Counter.IsBombAnimating() && !GridCreator.IsCentreBombAnimating()) {
			m_pauseUI.SetActive(true);

			// UNITY BUG!!Once unpausing, SFX gets played. Set it off after starting the up animation
			StartCoroutine(PausePopUpToggleSFX());

			m_pauseAnimator.PlayAnimation(ANIM_POPUPIN);

			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
			SendPausePressedAnalytics();
		}
	}

	private IEnumerator PausePopUpToggleSFX () {
		yield return null;

		bool isSFXOn = MonoSingleton<AudioManager>.Instance.SFXEnabled;
		ToggleSFX(isSFXOn);
	}

	public void OnResumePressed() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);

		if (m_helpUI.activeInHierarchy) {
			m_tray.DisableAllGroups(false);

			m_helpAnimator.PlayAnimation(ANIM_HELPOUT, () => {
				m_helpUI.SetActive(false);
			});

			MonoSingleton<AdsManager>.Instance.EnableBannerAds(true);
		} else if (m_pauseUI.activeInHierarchy) {
			m_pauseAnimator.PlayAnimation(ANIM_POPUPOUT, () => {
				m_pauseUI.SetActive(false);
			});
		}
	}

	public void OnPurchaseNoAds() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);

		bool canReachInternet = UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable;
		if (!canReachInternet) {
			PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
			return;
		}

		MonoSingleton<ProductManager>.Instance.BuyNoAds(NoAdsFinished);
	}

	void OnApplicationPause(bool paused) {

		if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android && !paused && !m_interstitialPlaying && !m_pauseUI.activeInHierarchy && 
			!m_gameOverUI.activeInHierarchy && MonoSingleton<LevelManager>.Instance.GetFTUECompeleted()) {
            OnPausedPressed();
		}

		// unset when app resumes
		if (!paused) {
			m_interstitialPlaying = false;
		}
	}

	void NoAdsFinished(EvrarioObjects.Product product, ProductManager.PurchaseResult result) {
		if (result == ProductManager.PurchaseResult.SUCCESS) {
			AdsManager.Instance.OnPurchasedNoAds();
			if (m_timedAdPopup.activeInHierarchy) {
				Dispatcher.SendEvent("no_ads_purchased", "location", "ad_interrupt");
				m_timedAdAnimator.PlayAnimation(ANIM_POPUPOUT, CloseTimedAdPopup);
			} else if (m_gameOverLocation == ScoreBar.GameoverLocation.CHALLENGE_COMPLETE) {
				Dispatcher.SendEvent("no_ads_purchased", "location", "challenge_complete");
			} else if (m_gameOverLocation == ScoreBar.GameoverLocation.GAME_OVER || m_gameOverLocation == ScoreBar.GameoverLocation.VIDEO_NO_THANKS) {
				if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() < 0) {
					Dispatcher.SendEvent("no_ads_purchased", "location", "endless_failed");
				} else {
					Dispatcher.SendEvent("no_ads_purchased", "location", "challenge_failed");
				}
			}

			if (string.IsNullOrEmpty(SaveDataManager.GetString("first_no_ads_version_key", null))) {
				SaveDataManager.SetString("first_no_ads_version_key", Core.Utils.Application.GetApplicationVersion());
			}

			m_noAdsButton.SetActive(false);
		}
	}

	public void ShowHelp() {
		if (!Counter.IsBombAnimating() && !GridCreator.IsCentreBombAnimating()) {
			m_helpUI.SetActive(true);
			m_tray.DisableAllGroups();

			m_helpAnimator.PlayAnimation(ANIM_HELPIN);

			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
			SendHelpPressedAnalytics();

			MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
		}
	}

	void HideCrossPromotion() {
		if (m_crossPromotionObject != null) {
			m_crossPromotionObject.SetActive(false);
		}

		if(m_crossPromotionFeatureObject != null)
		{ 
			UnityEngine.Object.Destroy(m_crossPromotionFeatureObject);
		}
	}

	void ShowCrossPromotion() {
		if (m_crossPromotionModel != null && m_crossPromotionObject == null) {
			m_crossPromotionObject = UnityEngine.Object.Instantiate(m_crossPromotionModel, m_crossPromotionContainer.transform);
			CrossPromotionAmbient cpAmbient = m_crossPromotionObject.GetComponent<CrossPromotionAmbient>();
			cpAmbient.Init(CrossPromotionLocations.AMBIENT, CROSS_PROMOLOCATION);
		} else if (m_crossPromotionObject != null) {
			m_crossPromotionObject.SetActive(true);
		}
	}

	void SendAdventureEndAnalytics(string action, bool win) {
		Dispatcher.Param[] analyticParams = new Dispatcher.Param[2];
		analyticParams[0] = new Dispatcher.Param { name = "action", value = action };
		analyticParams[1] = new Dispatcher.Param { name = "level_number", value = MonoSingleton<LevelManager>.Instance.GetLevelNumber() };
		if (win) {
			Dispatcher.SendEvent("adventure_complete_next", analyticParams);
		} else {
			Dispatcher.SendEvent("adventure_failed_next", analyticParams);
		}
	}

	void SendGameOverRetryPressedAnalytics() {
		Dispatcher.SendEvent("game_over_retry_pressed");
	}

	void SendGameOverHomePressedAnalytics() {
		Dispatcher.SendEvent("game_over_home_pressed");
	}

	void SendHelpPressedAnalytics() {
		Dispatcher.SendEvent("pause_menu_help_pressed");
	}
	void SendPausePressedAnalytics() {
		Dispatcher.SendEvent("pause_pressed");
	}
	void SendQuitPressedAnalytics() {
		Dispatcher.SendEvent("pause_menu_quit_pressed");
	}
	void SendPauseMenuRetryPressedAnalytics(int levelNumber) {
		if (levelNumber >= 0) {
			SendAdventureFinishAnalytic("adventure_retry", "pause");
		}
		Dispatcher.SendEvent("pause_menu_restart_pressed", "challenge", levelNumber);
	}

	void SendAdventureFinishAnalytic(string eventName, string cause) {
		Dispatcher.Param[] analyticParams = new Dispatcher.Param[5];

		// We send this again because the level number might have updated now
		analyticParams[0] = new Dispatcher.Param { name = "level_number", value = MonoSingleton<LevelManager>.Instance.GetLevelNumber() };
		analyticParams[1] = new Dispatcher.Param { name = "level_id", value = MonoSingleton<LevelManager>.Instance.GetLevelNumber().ToString() };

		int numberstars = 0;
		if (MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0) {
			numberstars = m_scoreBar.GetCurrentStarsEarned();
		}

		analyticParams[2] = new Dispatcher.Param { name = "stars", value = numberstars };
		analyticParams[3] = new Dispatcher.Param { name = "cause", value = cause };
		analyticParams[4] = new Dispatcher.Param { name = "high_stars", value = LevelTile.GetNumberStars(MonoSingleton<LevelManager>.Instance.GetLevelNumber(), MonoSingleton<LevelManager>.Instance.GetCurrentLevel()) };

		Dispatcher.SendEvent(eventName, analyticParams);
	}

	public void OnShowEveryplayRecording() {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
		MonoSingleton<EveryplayManager>.Instance.ShowRecording();
		MonoSingleton<EveryplayManager>.Instance.SendReplayPressedAnalyticEvent(m_analyticReplayMethodName);
	}

	public void HandleEveryplayVideoCompletedUpload(int videoID) {
		MonoSingleton<EveryplayManager>.Instance.SendUploadAnalyticEvent(m_analyticReplayMethodName, videoID);
	}

	#region CompetitionsServer.delegate
	public void GetCompetitionSuccess(Competition competition)
	{

	}

	public void GetCompetitionFail()
	{
	}

	public void GetCompetitionsSuccess(Evrario.ResponseObjectHandler objHandler)
	{
	}

	public void GetCompetitionsFail()
	{
	}

	public void SendCompetitionScoreSuccess(Competition competition)
	{
		//this is where we'd update our interface with the correct total
		int tens = m_scoreBar.GetTens();
		if(tens > 0)
		{
			m_gameOverDoubleTensHalloween.gameObject.SetActive(true);
		}
	}

	public void SendCompetitionScoreFail()
	{

	}
	#endregion CompetitionsServer.delegate
}
