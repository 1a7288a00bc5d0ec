// Stand-in for the ad network behind the framework's ad manager (Core.Ads.AdsManager): rewarded videos play to the end, interstitials close at once, banners keep the state they are given; each ad shown is logged.
using System;
using System.Collections;
using Core.Events;
using Core.Utils;
using UnityEngine;

namespace Core.Ads
{
    public class AdsManager : MonoSingleton<AdsManager>
    {
        private const string ADS_ENABLED_KEY = "ads_enabled";

        public enum BannerPosition
        {
            BOTTOM
        }

        public enum VideoResult
        {
            Finished,
            Skipped,
            Failed,
            FailedNoInternet
        }

        private BannerPosition m_bannerPosition = BannerPosition.BOTTOM;
        private bool m_interstitialLoaded;

        /// <summary>
        /// Until this epoch time (ms) no ads are shown; purchases grant such periods.
        /// </summary>
        private long m_freeNoAdsUntil;

        /// <summary>
        /// False for good once no-ads has been bought.
        /// </summary>
        public bool GetAdsEnabled()
        {
            return PlayerPrefs.GetInt(ADS_ENABLED_KEY, 1) == 1;
        }

        public void OnPurchasedNoAds()
        {
            Debug.Log("Ads: no-ads purchased, ads disabled");
            PlayerPrefs.SetInt(ADS_ENABLED_KEY, 0);
            PlayerPrefs.Save();
        }

        public void SetBannerPosition(BannerPosition position)
        {
            m_bannerPosition = position;
        }

        public void EnableBannerAds(bool enable)
        {
            Debug.Log("Ads: banner " + (enable && GetAdsEnabled() ? "shown at " + m_bannerPosition : "hidden"));
        }

        public void LoadInterstitial()
        {
            m_interstitialLoaded = true;
        }

        public bool IsInterstitialReady()
        {
            return m_interstitialLoaded && GetAdsEnabled() && !DoesUserHaveFreeAdTime();
        }

        /// <summary>
        /// Shows an interstitial when one may be shown; it closes on the next frame and then calls back.
        /// Returns false, without calling back, when no interstitial was shown.
        /// </summary>
        public bool TryToShowInterstitial(string location, Action closedCallback = null)
        {
            if (!IsInterstitialReady())
            {
                return false;
            }
            Debug.Log("Ads: interstitial shown at " + location);
            AdEvents.SendAdStartedShow();
            StartCoroutine(FinishNextFrame(() =>
            {
                if (closedCallback != null)
                {
                    closedCallback();
                }
            }));
            return true;
        }

        /// <summary>
        /// Rewarded videos need a connection; they stay on offer after no-ads is bought.
        /// </summary>
        public bool CanShowUserRequestedAd(string placement)
        {
            return UnityEngine.Application.internetReachability != NetworkReachability.NotReachable;
        }

        /// <summary>
        /// Plays a rewarded video, which is watched to the end and reports on the next frame.
        /// </summary>
        public void ShowUserRequestedAd(Action<VideoResult> callback, string placement)
        {
            VideoResult result = CanShowUserRequestedAd(placement) ? VideoResult.Finished : VideoResult.FailedNoInternet;
            if (result == VideoResult.Finished)
            {
                AdEvents.SendAdStartedShow();
            }
            Debug.Log("Ads: rewarded video " + placement + " " + result);
            StartCoroutine(FinishNextFrame(() =>
            {
                callback(result);
                AdEvents.SendRewardAdAvailability(CanShowUserRequestedAd(placement));
            }));
        }

        public long GetFreeNoAdsTime()
        {
            return m_freeNoAdsUntil;
        }

        public void SetFreeNoAdsTime(long time)
        {
            m_freeNoAdsUntil = time;
        }

        /// <summary>
        /// Adds the given milliseconds to the ad-free period, which starts now when none is running.
        /// </summary>
        public void GiveFreeNoAdsTime(long time)
        {
            m_freeNoAdsUntil = Math.Max(m_freeNoAdsUntil, Date.GetEpochTimeMills()) + time;
            Debug.Log("Ads: no ads until " + m_freeNoAdsUntil);
        }

        /// <summary>
        /// The ad-free period is loaded by NoAdsWithPurchaseManager, so it is asked to start first.
        /// </summary>
        public bool DoesUserHaveFreeAdTime()
        {
            MonoSingleton<NoAdsWithPurchaseManager>.Instance.Touch();
            return m_freeNoAdsUntil > Date.GetEpochTimeMills();
        }

        private IEnumerator FinishNextFrame(Action finish)
        {
            yield return null;
            finish();
        }
    }
}
