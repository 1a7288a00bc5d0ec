/*
 * Gathers settings-driven decisions in a singleton. On pause it schedules local push notifications
 * and on resume it cancels them; it also reads the shifter block speed, decides whether a timed ad
 * popup may show, and decides whether undo is free. Each answer reads the settings managers at
 * call time, so it follows whatever settings are currently loaded. The string constants name ad
 * placements and save keys, and several placements share one value.
 */
using Core;
using Core.Ads;
using Core.Utils;
using Evrario;
using UnityEngine;
using Evrario.Utils;
using Core.Localisation;
using Evrario.Market;

public class GameSettingsUtils : MonoSingleton<GameSettingsUtils>
{
	public const string BEFORE_GAME_OVER_POPUP = "int_before_game_over_popup";
	
	public const string GAME_OVER_RETRY = "DefaultInterstitial";
	public const string GAME_OVER_HOME = "DefaultInterstitial";
	public const string PAUSE_RETRY = "DefaultInterstitial";
	public const string PAUSE_QUIT = "DefaultInterstitial";
	public const string NEXT_LEVEL = "DefaultInterstitial";
	
	private const string INTERSTITIAL_START_DELAY = "interstitial_start_delay";
	private const string BANNER_REFRESH_TIMER = "banner_refresh_timer";
	
	public const string GAMES_SINCE_LAST_INTERSTITIAL = "games_since_last_interstitial";
	public const string CHALLENGES_SINCE_LAST_INTERSTITIAL = "challenges_since_last_interstitial";
	public static string NO_ADS_GIVES_FREE_UNDO_FOREVER_VERSION = "1.5.2";

	protected override void Init()
	{

	}

	/// <summary>
	/// On pause, one notification is scheduled per entry of a single list, picked by whether the
	/// saved in-progress flag is exactly 1. On resume, every pending notification is cancelled, so
	/// those left from the last pause are cleared.
	/// </summary>
	public void OnApplicationPause(bool paused)
	{
		if (paused)
		{
			EvrarioObjects.GameSettings gameSettings = GameSettingsManager.Instance.GetGameSettings();

			if (gameSettings.pushNotificationInfos != null)
			{
				if (SaveDataManager.GetInt("game_in_progress_key", 0) == 1)
				{
					for (int i = 0; i < gameSettings.inProgressPushNotificationInfos.Length; i++)
					{
						// Title and message are keys that are passed through TextManager.Get
						// before scheduling; the delay comes from timeInMilliSeconds.
						LocalPushNotification.SendLocalPushNotification(gameSettings.inProgressPushNotificationInfos[i].timeInMilliSeconds, TextManager.Get(gameSettings.inProgressPushNotificationInfos[i].title), TextManager.Get(gameSettings.inProgressPushNotificationInfos[i].message), string.Empty);
					}
				}
				else
				{
					for (int i = 0; i < gameSettings.pushNotificationInfos.Length; i++)
					{
						LocalPushNotification.SendLocalPushNotification(gameSettings.pushNotificationInfos[i].timeInMilliSeconds, TextManager.Get(gameSettings.pushNotificationInfos[i].title), TextManager.Get(gameSettings.pushNotificationInfos[i].message), string.Empty);
					}
				}
			}
		}
		else
		{
			LocalPushNotification.CancelAllLocalNotifications();
		}
	}

	public static float GetShifterBlockSpeed()
	{
		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		return gameSettings.shifterCellPushSpeed;
	}

	/// <summary>
	/// Returns false when ads are off, the timed ad is disabled, the start cooldown exceeds
	/// currentGameTime, or a level number of 0 or more is active. After that either enabled trigger
	/// can pass. With a game-time threshold of 500, a cumulative time of 500 fails and 501 passes,
	/// whereas the dice trigger uses &gt;=, so a count equal to timedAdDicePlacedCount passes.
	/// </summary>
	public static bool CanDisplayTimedAdPopup(long cumulativeGameTime, long currentGameTime, int turnsCompleted)
	{
		if (!AdsManager.Instance.GetAdsEnabled())
			return false;
		
		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		if (!gameSettings.showTimedAd || gameSettings.timedAdPopupStartCooldown > currentGameTime || LevelManager.Instance.GetLevelNumber() >= 0)
			return false;

		if (gameSettings.useGameTimeForTimedAdPopup && cumulativeGameTime > gameSettings.timedAdPopupGameTime)
			return true;

		if (gameSettings.useDicePlacedForTimedAdPopup && turnsCompleted >= gameSettings.timedAdDicePlacedCount)
			return true;
		
		return false;
	}

    /// <summary>
    /// Only a no-ads purchase can make undo free. noAdsGivesFreeUndo16 grants it outright. The
    /// forever flag grants it only when a first no-ads version was saved and PrecedesVersion
    /// returns true for it against NO_ADS_GIVES_FREE_UNDO_FOREVER_VERSION. A missing or empty saved
    /// version gives false.
    /// </summary>
    public static bool ShouldGiveFreeUndo()
    {
	    TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
	    
	    if (ProductManager.Instance.HasPurchasedNoAds())
	    {
		    if (gameSettings.noAdsGivesFreeUndo16)
		    {
			    return true;
		    }
		    
		    if (gameSettings.noAdsGivesFreeUndoForever)
		    {
				string firstNoAdsVersion = SaveDataManager.GetString("first_no_ads_version_key", null);
				if (string.IsNullOrEmpty(firstNoAdsVersion))
				{
					return false;
				}
				return Core.Utils.Application.PrecedesVersion(firstNoAdsVersion, NO_ADS_GIVES_FREE_UNDO_FOREVER_VERSION);
		    }
	    }

	    return false;
    }
}
