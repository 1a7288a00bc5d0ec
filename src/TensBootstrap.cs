/*
 * Drives game startup by overriding the hooks of the base Bootstrap, each of which touches or
 * configures one singleton service. It also reorders the base init list so several managers start
 * just before the steps that depend on them. Init records the session start time and starts
 * analytics. Start then runs after the base start: it asks for storage permission once, bumps the
 * session counters, starts lives and a Facebook re-login, and pushes the first screen. A static
 * flag records app quit so other code can query it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Utils;
using System;
using Core.Debugging;
using Core.Localisation;
using Facebook.Unity;
using Core.Facebook;
using Core.Ads;
using Evrario;
using EvrarioObjects;
using Core.Store;
using UI;
using System.Xml.Serialization;
using Evrario.Market;



public class TensBootstrap : Core.Bootstrap
{
    /// <summary>
    /// PlayerPrefs flag that is set to 1 once the storage permission request has been shown, so the
    /// request is shown at most once.
    /// </summary>
    private const string PERMISSIONS_ASKED = "permissions_asked";

    /// <summary>
    /// Session start in epoch milliseconds, captured during Init.
    /// </summary>
    private long m_sessionStartTime;

    /// <summary>
    /// Static so IsAppQuitting can read it without an instance; only OnApplicationQuit sets it.
    /// </summary>
    private static bool m_appQuitting = false;

    protected override void Init()
    {
        base.Init();
        m_sessionStartTime = Date.GetEpochTimeMills();

        GameAnalyticsSDK.GameAnalytics.Initialize();
    }

	protected override void InitDebugger()
	{
		Debugger.Init(typeof(TensSystems.Systems), null );
	}

	protected override void InitServer()
	{
		TensServer.Instance.BootStrap();
	}

	protected override void InitGameSettings()
	{
		TensGameSettingsManager.Instance.GetGameSettings();
	}

    /// <summary>
    /// Left empty so the base step creates nothing here; AmmendInitList inserts
    /// InitTensThemeManager instead.
    /// </summary>
    protected override void InitThemeManager()
    {
        //Moved to a further down part of the loading process to allow for the mutation history etc to initialise first before calculating themes via the bucket data.
    }

    protected override void InitAdsManager()
    {
        SlowDeviceCheck.Disable();

        // Touch makes sure the ads singleton exists before the banner and interstitial calls below
        // use it.
        MonoSingleton<AdsManager>.Instance.Touch();

        MonoSingleton<AdsManager>.Instance.SetBannerPosition(AdsManager.BannerPosition.BOTTOM);
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(true);
        MonoSingleton<AdsManager>.Instance.LoadInterstitial();
    }

	protected override void InitSaveDataManager()
	{
		TensSaveManager.Instance.Touch();
    }

    protected override void InitProductManager()
    {
        MonoSingleton<ProductManager>.Instance.RegisterProducts( new TensProducts() );
    }

    protected override void InitCrossPromotionInterstitialsAndBanners()
    {
        CrossPromotionInterstitialPopup.ConfigureCrossPromotionAds( CrossPromotionLocations.INTERSTITIAL, CrossPromotionLocations.BOOT_INTERS );
        CrossPromotionBanner.ConfigureCrossPromotionBannerAds( CrossPromotionLocations.BANNER );
    }

    protected override void InitInventoryItemManager()
    {
        MonoSingleton<InventoryItemManager>.Instance.Touch();
    }
    

    protected override void InitRateAppManager()
    {
        TensRateAppManager.Instance.Touch();
	}


    protected override void InitNotifications()
    {
		LocalPushNotification.CancelAllLocalNotifications();
    }

	protected override void InitSubscriptionManager()
	{
        TensSubscriptionManager.Instance.Touch();
    }

    void InitLevelManager()
    {
        MonoSingleton<LevelManager>.Instance.Touch();
    }

    private void HandleRecievedGameSettings()
    {

    }

    /// <summary>
    /// Each insert finds an anchor step in the base list and places the new step just before it. If
    /// the anchor is missing, IndexOf returns -1 and that step is skipped without error. For
    /// example, InitBankManager lands before InitInventoryItemManager, and InitTensThemeManager
    /// lands before InitMappingsShouldNowBeSet. InitGameSettingsUtils is simply appended at the
    /// end.
    /// </summary>
    protected override void AmmendInitList()
    {
        m_initList.Add(InitGameSettingsUtils);
        int index = m_initList.IndexOf( InitAdsCanShowInterstitial );
        if (index >= 0)
        {
            m_initList.Insert( index, InitNoAdsWithPurchaseManager );
        }
        index = m_initList.IndexOf( InitScreenManager );
        if (index >= 0)
        {
            m_initList.Insert( index, InitMutationHistoryManager );
        }
        index = m_initList.IndexOf( InitInventoryItemManager );
        if (index >= 0)
        {
            m_initList.Insert( index, InitBankManager );
        }
        index = m_initList.IndexOf( InitMappingsShouldNowBeSet );
        if ( index >= 0 )
        {
            m_initList.Insert( index, InitTensThemeManager );
        }
    }

	void InitLivesManager()
	{
		MonoSingleton<LivesManager>.Instance.Touch();
	}

    /// <summary>
    /// The theme manager is created only when a prefab is assigned; with no prefab this step does
    /// nothing.
    /// </summary>
    private void InitTensThemeManager()
    {
        if ( m_prefabThemeManager != null )
        {
            Instantiate( m_prefabThemeManager );
        }
    }

    void InitNoAdsWithPurchaseManager()
    {
        MonoSingleton<NoAdsWithPurchaseManager>.Instance.Touch();
    }

    void InitMutationHistoryManager()
    {
        MonoSingleton<MutationHistoryManager>.Instance.Touch();
    }

    void InitBankManager()
    {
        MonoSingleton<BankManager>.Instance.Touch();
    }

    void InitGameSettingsUtils()
    {
        MonoSingleton<GameSettingsUtils>.Instance.Touch();
    }

    void InitFullScreenLoading()
    {
        MonoSingleton<FullScreenLoading>.Instance.Touch();
    }

    protected override void Start()
    {
        base.Start();

        // The request is shown only when the flag is unset and permission is not already granted.
        // The flag is written before the request, so a refusal is never asked about again on later
        // boots.
        if (PlayerPrefs.GetInt(PERMISSIONS_ASKED, 0) == 0 && !DeviceSettingsManager.Instance.Settings.HasStoragePermission())
        {
            PlayerPrefs.SetInt(PERMISSIONS_ASKED, 1);
            DeviceSettingsManager.Instance.Settings.RequestStoragePermision(TextManager.Get("Android.StoragePermissionTitle"), TextManager.Get("Android.StoragePermissionBody"), TextManager.Get("Android.Okay"));
        }

        // Each counter is a read-then-write with a default of 0, so the first boot stores 1.
        int sessionsPlayed = SaveDataManager.GetInt("sessions_played", 0);
        SaveDataManager.SetInt("sessions_played", sessionsPlayed + 1);

        int sessionsPlayedThisVersion = SaveDataManager.GetInt("sessions_played_this_version", 0);
        SaveDataManager.SetInt("sessions_played_this_version", sessionsPlayedThisVersion + 1);

        int xmasCompetitionSessionsSinceStats = SaveDataManager.GetInt( "xmas_competition_sessions_since_stats", 0 );
        SaveDataManager.SetInt( "xmas_competition_sessions_since_stats", xmasCompetitionSessionsSinceStats + 1 );
        PopupDailyBonus.RecordBoot();

        // StartingCoins is only touched while the gift registration flag is still false.
        if ( !SaveDataManager.GetBool("bank_currency_gift_registration", false ) )
        {
            MonoSingleton<StartingCoins>.Instance.Touch();
        }
        
        InitLivesManager();

        // Re-login runs only for a user marked as logged in and not marked as banned, with both
        // values read from PlayerPrefs.
        if ( PlayerPrefs.GetInt( "fb_logged_in", 0 ) == 1 && PlayerPrefs.GetInt( "fb_banned", 0 ) != 1 )
        {
            StartCoroutine( WaitForFBInitAndLogin() );
        }

        // With the tutorial finished, the start screen opens. Otherwise the level is set to
        // endless normal mode and gameplay opens directly.
        if ( MonoSingleton<LevelManager>.Instance.GetFTUECompeleted() )
        {
            TensScreenManager.PushScreen( TensScreenManager.Screen.START_SCREEN, false );
        }
        else
        {
			MonoSingleton<LevelManager>.Instance.SetCurrentLevel((int)LevelManager.Mode.ENDLESS_NORMAL);
            TensScreenManager.PushScreen( TensScreenManager.Screen.GAMEPLAY_SCREEN, false );
        }
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Debugger.CloseFileStream();
    }

    public static bool IsAppQuitting()
    {
        return m_appQuitting;
    }

    private void OnApplicationQuit()
    {
        m_appQuitting = true;
        if (FacebookAuth.IsSwapAccountPopupPresent)
        {
            FB.LogOut();
        }
    }

    /// <summary>
    /// Checks every frame until the Facebook SDK reports it is initialised, then attempts a
    /// re-login only if no session is active.
    /// </summary>
    IEnumerator WaitForFBInitAndLogin()
    {
        yield return new WaitUntil(FacebookHelper.IsInitialized);
        if (!FacebookHelper.IsLoggedIn())
        {
            FacebookAuth.TryReLogin();
        }
    }
}
