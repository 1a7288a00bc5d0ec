using System;

using Core.Ads;
using Core.Utils;
using Core;
using EvrarioObjects;
using TensServerObjects;
using UnityEngine;

public class NoAdsWithPurchaseManager : MonoSingleton<NoAdsWithPurchaseManager> {
    private const string NO_ADS_WITH_PURCHASE_FREE_TIME_KEY = "free_no_ads_time";
    
    #region implemented abstract members of MonoSingleton
    /// <summary>
    /// Performs initialization and setup for the derived class
    /// </summary>
    protected override void Init ()
    {
        LoadFreeTime();
    }
    #endregion
    /// <summary>
    /// Grants the free no ads time configured for the given admin key after a successful purchase
    /// </summary>
    /// <param name="key">Key.</param>
    public void OnProductPurchased(String key) {
        // Every entry whose idKey matches is granted, so duplicate entries add their time
        // together. The total is saved after each grant so the stored value follows AdsManager.
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        TensGameSettings.NoAdsWithPurchaseSettings[] setting = settings.noAdsWithPurchaseSettings;
        if (setting != null) {
            for (int i = 0; i < setting.Length; ++i) {
                if (setting[i].idKey == key) {
                    long timeToNoAds = setting[i].timeToAdd;
                    AdsManager.Instance.GiveFreeNoAdsTime(timeToNoAds);
                    SaveFreeTime();
                }
            }
        }
    }

    /// <summary>
    /// This Checks to see if there is an admin value set for the given key. 
    /// Returns whether or not there is a corresponding gift of free no ads for buying this admin key
    /// </summary>
    /// <returns><c>true</c>, if free no ad time was hased, <c>false</c> otherwise.</returns>
    /// <param name="key">Key.</param>
    public bool HasFreeNoAdsTime(String key) {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        TensGameSettings.NoAdsWithPurchaseSettings[] setting = settings.noAdsWithPurchaseSettings;
        if (setting != null) {
            for (int i = 0; i < setting.Length; ++i) {
                if (setting[i].idKey == key) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// This Checks to get the admin value set for the given key. 
    /// Returns the time to add in hours
    /// </summary>
    /// <returns>The free no ads time in hours, or 0 if none is set.</returns>
    /// <param name="key">Key.</param>
    public int GetFreeNoAdsTime(String key) {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        TensGameSettings.NoAdsWithPurchaseSettings[] setting = settings.noAdsWithPurchaseSettings;
        if (setting != null) {
            for (int i = 0; i < setting.Length; ++i) {
                if (setting[i].idKey == key) {
                    // timeToAdd is in milliseconds and is returned here as whole hours.
                    return MillisecondsToHours(setting[i].timeToAdd);
                }
            }
        }

        return 0;
    }

    /// <summary>
    /// Converts milliseconds to hours
    /// </summary>
    /// <returns>The to hours.</returns>
    /// <param name="milli">Milli.</param>
    public int MillisecondsToHours(long milli)
    {
        // Truncates toward zero: 5400000 ms is 1.5 hours and returns 1.
        return (int)(TimeSpan.FromMilliseconds(milli).TotalHours);
    }

    /// <summary>
    /// Loads the free no ads time into the Ads Manager
    /// </summary>
    private void LoadFreeTime()
    {
        // A missing key gives 0, meaning no free time.
        long time = SaveDataManager.GetLong(NO_ADS_WITH_PURCHASE_FREE_TIME_KEY, 0L);
        AdsManager.Instance.SetFreeNoAdsTime(time);
    }

    /// <summary>
    /// Saves the free no ads time 
    /// </summary>
    private void SaveFreeTime()
    {
        long time = AdsManager.Instance.GetFreeNoAdsTime();
        SaveDataManager.SetLong(NO_ADS_WITH_PURCHASE_FREE_TIME_KEY, time);
    }
}
