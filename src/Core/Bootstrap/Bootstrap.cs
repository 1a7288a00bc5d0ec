using System;
using System.Collections.Generic;
using Core.Ads;
using Core.Debugging;
using Core.Utils;
using Evrario;
using UI;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The boot object. Init lists the start-up steps in order (a game edits the list in
    /// AmmendInitList); Start runs them, one after the other, before the game's own Start code.
    /// </summary>
    public abstract class Bootstrap : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_prefabThemeManager;

        protected List<Action> m_initList = new List<Action>();

        private void Awake()
        {
            Init();
        }

        protected virtual void Init()
        {
            DontDestroyOnLoad(gameObject);

            m_initList.Clear();
            m_initList.Add(InitDebugger);
            m_initList.Add(InitServer);
            m_initList.Add(InitGameSettings);
            m_initList.Add(InitThemeManager);
            m_initList.Add(InitAdsManager);
            m_initList.Add(InitSaveDataManager);
            m_initList.Add(InitProductManager);
            m_initList.Add(InitCrossPromotionInterstitialsAndBanners);
            m_initList.Add(InitAdsCanShowInterstitial);
            m_initList.Add(InitScreenManager);
            m_initList.Add(InitInventoryItemManager);
            m_initList.Add(InitRateAppManager);
            m_initList.Add(InitNotifications);
            m_initList.Add(InitSubscriptionManager);
            m_initList.Add(InitMappingsShouldNowBeSet);
            AmmendInitList();
        }

        /// <summary>
        /// Lets the game add, insert or remove steps; the base list is kept as it is.
        /// </summary>
        protected virtual void AmmendInitList()
        {
        }

        protected virtual void Start()
        {
            foreach (Action step in m_initList)
            {
                step();
            }
        }

        protected virtual void OnDestroy()
        {
            PlayerPrefs.Save();
        }

        protected virtual void InitDebugger()
        {
            Debugger.Init(typeof(SharedSystems.Systems), null);
        }

        protected abstract void InitServer();

        protected abstract void InitGameSettings();

        protected virtual void InitThemeManager()
        {
            if (m_prefabThemeManager != null)
            {
                Instantiate(m_prefabThemeManager);
            }
        }

        protected abstract void InitAdsManager();

        protected abstract void InitSaveDataManager();

        protected abstract void InitProductManager();

        protected abstract void InitCrossPromotionInterstitialsAndBanners();

        /// <summary>
        /// Runs once purchases and ad-free time are known: interstitials are loaded only for players
        /// who may see them, and the banner is hidden for the others.
        /// </summary>
        protected virtual void InitAdsCanShowInterstitial()
        {
            AdsManager ads = MonoSingleton<AdsManager>.Instance;
            if (ads.GetAdsEnabled() && !ads.DoesUserHaveFreeAdTime())
            {
                ads.LoadInterstitial();
            }
            else
            {
                ads.EnableBannerAds(false);
            }
        }

        protected virtual void InitScreenManager()
        {
            MonoSingleton<ScreenManager>.Instance.Touch();
        }

        protected abstract void InitInventoryItemManager();

        protected abstract void InitRateAppManager();

        protected abstract void InitNotifications();

        protected abstract void InitSubscriptionManager();

        /// <summary>
        /// Every manager that maps saved keys to buckets, or moves saved data between them, has
        /// started by now; the save data is written once in its final form.
        /// </summary>
        protected virtual void InitMappingsShouldNowBeSet()
        {
            MonoSingleton<EvrarioSaveDataManager>.Instance.Save(false);
        }
    }
}
