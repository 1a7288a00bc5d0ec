/*
 * Offers lives to a player who has run out: one life for a rewarded video, or one of three paid
 * life packs. Which offers appear and how many lives each pack grants come from the server lives
 * settings. Awake fills in prices, counts and free no-ads badges once. A reward-ad availability
 * event keeps the video button in step while the popup exists. Each way out reports one of the
 * CLOSED_* codes through m_callback before closing. The system back hook is left empty, so only
 * the buttons close it.
 */
using Core.Ads;
using Core.Audio;
using Core.Analytics;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Evrario.Market;
using EvrarioObjects;
using TensServerObjects;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;

public class PopupNoLives : PopupBase
{
    /// <summary>
    /// These codes are passed to m_callback so the opener can tell whether the player left with a
    /// life from an ad, with a purchased pack, or with nothing.
    /// </summary>
    public const int CLOSED_FROM_AD = 0;
    public const int CLOSED_FROM_PRODUCT_PURCHASED = 1;
    public const int CLOSED = 2;
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpOutofLives";

    /// <summary>
    /// These admin keys pair pack index 0, 1 and 2 with NoAdsWithPurchaseManager entries. They are
    /// used both for reading the free no-ads badge and for reporting a purchase.
    /// </summary>
    private const string LIFE_PACK_1_ADMIN_KEY = "LifePack1";
    private const string LIFE_PACK_2_ADMIN_KEY = "LifePack2";
    private const string LIFE_PACK_3_ADMIN_KEY = "LifePack3";

    [SerializeField]
    private GameObject m_watchVideoButton;
    [SerializeField]
    private GameObject m_product1;
    [SerializeField]
    private GameObject m_product2;
    [SerializeField]
    private GameObject m_product3;

    [SerializeField]
    private Text m_product1Cost;
    [SerializeField]
    private Text m_product2Cost;
    [SerializeField]
    private Text m_product3Cost; 

    [SerializeField]
    private Text m_product1Num;
    [SerializeField]
    private Text m_product2Num;
    [SerializeField]
    private Text m_product3Num;

    [SerializeField]
    private FreeNoAdsOffer m_freeNoAds1;
    [SerializeField]
    private FreeNoAdsOffer m_freeNoAds2;
    [SerializeField]
    private FreeNoAdsOffer m_freeNoAds3;


    private Product m_productLifePack1;
    private Product m_productLifePack2;
    private Product m_productLifePack3;

    protected override void Awake()
    {
        base.Awake();

        // The handler is subscribed for the popup's whole lifetime and removed in OnDestroy, so a
        // change in ad availability can show or hide the video button while the popup is open.
        AdEvents.RewardAdAvailability += HandleRewardAdAvailability;

        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        // The video button needs both a fillable ad and the server setting;
        // HandleRewardAdAvailability applies the same two conditions later.
        m_watchVideoButton.SetActive(MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("popup_no_lives") && gameSettings.livesSettings.videoForLivesEnabled);

        // The prices are read without a null check, so all three products must already be known to
        // ProductManager when the popup wakes.
        m_productLifePack1 = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("product_life_pack_1");
        m_productLifePack2 = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("product_life_pack_2");
        m_productLifePack3 = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("product_life_pack_3");

        m_product1Cost.text = m_productLifePack1.localizedPrice;
        m_product2Cost.text = m_productLifePack2.localizedPrice;
        m_product3Cost.text = m_productLifePack3.localizedPrice;

        // These counts come from the same settings ProductPurchased uses to grant lives, so the
        // label matches what the player receives.
        m_product1Num.text = gameSettings.livesSettings.lifePack1.lives.ToString();
        m_product2Num.text = gameSettings.livesSettings.lifePack2.lives.ToString();
        m_product3Num.text = gameSettings.livesSettings.lifePack3.lives.ToString();

        // A pack turned off in settings is hidden as a whole, and FreeNoAds then skips its badge.
        m_product1.SetActive(gameSettings.livesSettings.lifePack1.enabled);
        m_product2.SetActive(gameSettings.livesSettings.lifePack2.enabled);
        m_product3.SetActive(gameSettings.livesSettings.lifePack3.enabled);

        FreeNoAds();
    }

    /// <summary>
    /// Sets up the free no-ads badge on each enabled pack. When no-ads has not been bought, a pack
    /// with remaining free time shows its badge, set up with that time and animated. A pack without
    /// free time hides its badge. Badges of disabled packs are left as they are.
    /// </summary>
    private void FreeNoAds()
    {
        if (!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds())
        {
            TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
            if (gameSettings.livesSettings.lifePack1.enabled)
            {
                if (MonoSingleton<NoAdsWithPurchaseManager>.Instance.HasFreeNoAdsTime(LIFE_PACK_1_ADMIN_KEY))
                {
                    m_freeNoAds1.gameObject.SetActive(true);
                    int freeNoAdsTime = MonoSingleton<NoAdsWithPurchaseManager>.Instance.GetFreeNoAdsTime(LIFE_PACK_1_ADMIN_KEY);
                    m_freeNoAds1.Init(freeNoAdsTime);
                    m_freeNoAds1.PlayOutOfLifesAnim();
                }
                else
                {
                    m_freeNoAds1.gameObject.SetActive(false);
                }
            }

            if (gameSettings.livesSettings.lifePack2.enabled)
            {
                if (MonoSingleton<NoAdsWithPurchaseManager>.Instance.HasFreeNoAdsTime(LIFE_PACK_2_ADMIN_KEY))
                {
                    m_freeNoAds2.gameObject.SetActive(true);
                    int freeNoAdsTime = MonoSingleton<NoAdsWithPurchaseManager>.Instance.GetFreeNoAdsTime(LIFE_PACK_2_ADMIN_KEY);
                    m_freeNoAds2.Init(freeNoAdsTime);
                    m_freeNoAds2.PlayOutOfLifesAnim();
                }
                else
                {
                    m_freeNoAds2.gameObject.SetActive(false);
                }
            }

            if (gameSettings.livesSettings.lifePack3.enabled)
            {
                if (MonoSingleton<NoAdsWithPurchaseManager>.Instance.HasFreeNoAdsTime(LIFE_PACK_3_ADMIN_KEY))
                {
                    m_freeNoAds3.gameObject.SetActive(true);
                    int freeNoAdsTime = MonoSingleton<NoAdsWithPurchaseManager>.Instance.GetFreeNoAdsTime(LIFE_PACK_3_ADMIN_KEY);
                    m_freeNoAds3.Init(freeNoAdsTime);
                    m_freeNoAds3.PlayOutOfLifesAnim();
                }
                else
                {
                    m_freeNoAds3.gameObject.SetActive(false);
                }
            }
        }
        else
        {
            // If no-ads is already owned, no pack can offer it, so all three badges are hidden
            // whatever the settings say.
            m_freeNoAds1.gameObject.SetActive(false);
            m_freeNoAds2.gameObject.SetActive(false);
            m_freeNoAds3.gameObject.SetActive(false);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AdEvents.RewardAdAvailability -= HandleRewardAdAvailability;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    /// <summary>
    /// Applies the same two conditions as Awake, but uses the availability flag from the event
    /// instead of asking AdsManager again.
    /// </summary>
    private void HandleRewardAdAvailability(bool available)
    {
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        m_watchVideoButton.SetActive(available && gameSettings.livesSettings.videoForLivesEnabled);
    }

    public void OnWatchVideoPressed()
	{
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
        // The placement name matches the one checked in Awake, so the button's visibility and the
        // ad request use the same placement.
        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) =>
        {
            // Only a Finished result grants the life and closes. Any other result leaves the popup
            // open so the player can try another option.
            if(result == AdsManager.VideoResult.Finished)
            {
                MonoSingleton<LivesManager>.Instance.AddLife(1);

                // The callback runs before Close, so the opener sees CLOSED_FROM_AD while this
                // popup still exists.
                if (m_callback != null)
                {
                    m_callback(CLOSED_FROM_AD);
                }
		
                Close();
                // The pending life-refill notification is cancelled after the extra life is added.
                // The analytics event records the time left until the next natural life.
                MonoSingleton<LivesManager>.Instance.CancelLifeReplishNotification();
                Core.Analytics.Dispatcher.SendEvent("watched_reward_ad_for_life", "time", MonoSingleton<LivesManager>.Instance.GetTimeMillUntilNextLife());
            }
        }, "popup_no_lives");
    }

    public void PurchaseLifePack(int pack)
    {
        // With no network, a no-connection popup is shown before the switch below.
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
        }

        // Pack 0, 1 and 2 map to life packs 1, 2 and 3. Any other value starts no purchase.
        switch(pack)
        {
            case 0:
                MonoSingleton<ProductManager>.Instance.BuyProduct(m_productLifePack1, (Product product, ProductManager.PurchaseResult result) =>
                {
                    // The lambda captures pack, so ProductPurchased receives the same index that
                    // chose the product.
                    ProductPurchased(result, pack);                    
                });
                break;
            case 1:
                MonoSingleton<ProductManager>.Instance.BuyProduct(m_productLifePack2, (Product product, ProductManager.PurchaseResult result) =>
                {
                    ProductPurchased(result, pack);
                });
                break;
            case 2:
                MonoSingleton<ProductManager>.Instance.BuyProduct(m_productLifePack3, (Product product, ProductManager.PurchaseResult result) =>
                {
                    ProductPurchased(result, pack);
                });
                break;
        }
    }

    /// <summary>
    /// Handles a purchase result. Only SUCCESS grants the pack's lives from the current settings
    /// and tells NoAdsWithPurchaseManager which pack was bought. Any other result leaves the popup
    /// open and changes nothing.
    /// </summary>
    private void ProductPurchased(ProductManager.PurchaseResult result, int product)
    {
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();

        if (result == ProductManager.PurchaseResult.SUCCESS)
        {
            switch (product)
            {
                case 0:
                    MonoSingleton<LivesManager>.Instance.AddLife(gameSettings.livesSettings.lifePack1.lives);
                    MonoSingleton<NoAdsWithPurchaseManager>.Instance.OnProductPurchased(LIFE_PACK_1_ADMIN_KEY);
                    break;
                case 1:
                    MonoSingleton<LivesManager>.Instance.AddLife(gameSettings.livesSettings.lifePack2.lives);
                    MonoSingleton<NoAdsWithPurchaseManager>.Instance.OnProductPurchased(LIFE_PACK_2_ADMIN_KEY);
                    break;
                case 2:
                    MonoSingleton<LivesManager>.Instance.AddLife(gameSettings.livesSettings.lifePack3.lives);
                    MonoSingleton<NoAdsWithPurchaseManager>.Instance.OnProductPurchased(LIFE_PACK_3_ADMIN_KEY);
                    break;
            }

            // The refill notification is cancelled after any successful pack, since lives were
            // just added.
            MonoSingleton<LivesManager>.Instance.CancelLifeReplishNotification();

            if (m_callback != null)
            {
                m_callback(CLOSED_FROM_PRODUCT_PURCHASED);
            }

            Close();
        }
    }

    public void OnClosePressed()
	{
        // The dismissal is logged with the time until the next life before the callback and close,
        // so it is sent even if the callback throws.
        Core.Analytics.Dispatcher.SendEvent("out_of_lives_popup_dismissed", "time", MonoSingleton<LivesManager>.Instance.GetTimeMillUntilNextLife());

        if (m_callback != null)
        {
            m_callback(CLOSED);
        }
		Close();
    }

    /// <summary>
    /// The empty body means a back press reaching this override does nothing here.
    /// </summary>
    protected override void OnBackPressed()
    {
        
    }
}
