#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using Core.Events;
using UnityEngine;
using UnityEngine.UI;

using Core.Audio;
using Core.Localisation;
using Core.Utils;
using EvrarioObjects;
using Evrario.Market;
using Core.Analytics;
using Core.Facebook;
using UI;
using Evrario;

#endregion // Using Directives

public class ShopScreen : UI.Screen
{
    #region Serialized Vars

    [SerializeField]
    private string m_unlockedText;
    [SerializeField]
    private Sprite m_unlockedSprite;
    [SerializeField]
    private RectTransform m_gridTransform;
    [SerializeField]
    private ScrollRect m_scroll;
    [SerializeField]
    private Text m_expertModePrice;
    [SerializeField]
    private ShopItemCell m_shopItemPrefab;
    [SerializeField]
    private SeasonalShopCell m_seasonalShopCell;
    [SerializeField]
    private GameObject m_expertCell;
    [SerializeField]
    private Text m_numberOwned;
    [SerializeField]
    private Text m_totalNumber;
    [SerializeField]
    private Button m_backButton;

    [SerializeField]
    private GameObject m_shopFTUEObject;
    [SerializeField]
    private GameObject m_restorePurchasesButtonObject;
    [SerializeField]
    private LoadingBarSpinnerWidget m_loader;
    [SerializeField]
    private Transform m_coinWidgetContainer;

    #endregion // Serialized Vars

    #region Non-Serialized Vars

    private EvrarioObjects.Product m_unlockingProduct;
    private ShopItemCell[] m_shopItemCells;
    private const string IOS_PURCHASE_PREFIX = "ios_shop_";
    private const string ANDROID_PURCHASE_PREFIX = "android_shop_";

    private List<Product> m_shopProducts;

    private int m_currentIndex;

    public const string APP_LINK = "https://fb.me/YOUR_APP_LINK_ID";
    private const int FB_SHARE_CONTENT_URL_INDEX_ANDROID = 0;
    private const int FB_SHARE_CONTENT_URL_INDEX_IOS = 1;
    private const int FB_SHARE_CONTENT_URL_INDEX_AMAZON = 2;
    private const int FB_INVITE_IMAGE_URL_INDEX = 0;

    bool m_replaceOnBackClicked = false;

    bool m_backClicked = false;

    private Coroutine m_cancelLoaderCoroutine;

    public const float DELAY_BEFORE_UNLOCKING_DICE_SKIN = 0.5f;

    #endregion // Non-Serialized Vars


    #region Monobehaviours

    protected override void Awake() {
        base.Awake();
        m_shopItemCells = new ShopItemCell[0];
        ResetShopProducts();
        m_restorePurchasesButtonObject.SetActive(false);
        CreateCoinWidget();
    }

    private void ResetShopProducts() {
        m_shopProducts = MonoSingleton<ProductManager>.Instance.GetAllShopProducts(true);
        RemoveAnySpecialCaseProducts();
        OrderProducts();
        m_expertCell.SetActive(!TensInventoryItems.HasPurchasedExpertMode());
        for(int i=0; i<m_shopItemCells.Length; i++) {
            m_shopItemCells[i].transform.parent = null;
            Destroy(m_shopItemCells[i].gameObject);
        }
        m_shopItemCells = new ShopItemCell[m_shopProducts.Count];
        for(int i=0; i<m_shopProducts.Count; i++) {
            m_shopItemCells[i] = Instantiate(m_shopItemPrefab, m_gridTransform, false);
        }
        UpdateShopItems();
    }

    private void RemoveAnySpecialCaseProducts() {
        List<Product> productsToRemove = new List<Product>();
        foreach(Product product in m_shopProducts) {
            if(TensProducts.GetShouldDiceOnlyAppearInShopIfUnlocked(product.clientID) && !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product)) {
                productsToRemove.Add(product);
            }
        }
        foreach(Product product in productsToRemove) {
            m_shopProducts.Remove(product);
        }
    }

    private void OrderProducts() {
        m_shopProducts.Sort((Product x, Product y) => x.order.CompareTo(y.order));
    }

    public void ScrollToDice(string shopForCoinsKey) {
    }

    private void CreateCoinWidget() {
        CoinWidget.CreateWidget(m_coinWidgetContainer, CoinWidget.BehaviourType.SHOP_SCREEN);
    }

    protected override void OnEnable() {
        base.OnEnable();
        GeneralEvents.SystemBackPressed += OnBackClicked;
        m_backClicked = false;
        m_backButton.interactable = true;
    }

    protected override void OnDisable() {
        base.OnDisable();
        GeneralEvents.SystemBackPressed -= OnBackClicked;
    }

    public override void TransitionedIn() {
        base.TransitionedIn();

        if(!SaveDataManager.GetBool("ftue_shop_explained")) {
            m_shopFTUEObject.SetActive(true);
        }
    }


    #endregion // Monobehaviours

    #region Public Methods

    private void UpdateShopItems() {
        int numberOwned = 0;

        InventoryItem expertModeInventoryItem = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID("inventory_expert_mode");
        if(expertModeInventoryItem != null && MonoSingleton<InventoryItemManager>.Instance.GetPlayerOwnsInventoryItem(expertModeInventoryItem)) {
            m_expertModePrice.text = TextManager.Get("ShopScreen.Unlocked");
        } else {
            Product expertModeProduct = MonoSingleton<ProductManager>.Instance.GetProductWithClientID(TensProducts.GetExpertModeProductClientID());
            m_expertModePrice.text = expertModeProduct != null ? expertModeProduct.localizedPrice : "error";
        }

        for(int i=0; i<m_shopItemCells.Length; i++) {
            Product product = m_shopProducts[i];
            ShopDiceSkin diceSkin = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromProduct(product);
            if(diceSkin == null) { continue; }
            if(MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product)) {
                m_shopItemCells[i].Configure(product, diceSkin, i, true, OnUnlockedClicked);
                numberOwned++;
            } else {
                m_shopItemCells[i].Configure(product, diceSkin, i, false, OnLockedProductClicked);
            }
        }

        int totalCount = 0;
        for(int i=0; i<m_shopItemCells.Length; i++) {
            if(m_shopItemCells[i].gameObject.activeInHierarchy) { totalCount++; }
        }
        m_numberOwned.text = numberOwned.ToString();
        m_totalNumber.text = totalCount.ToString();
    }

    private void OnUnlockedClicked(Product product, int index, ShopDiceSkin diceSkin) {
        if(diceSkin != null) {
            MonoSingleton<ThemeManager>.Instance.SetCurrentDiceSkin(diceSkin);
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.DiceSkinEquipped, 2, 1);
            UpdateShopItems();
        }
    }

    private void OnLockedProductClicked(Product product, int index, ShopDiceSkin diceSkin) {
        StartCoroutine(OnLockedProductClickedCoroutine(product, index, diceSkin));
    }
    private IEnumerator OnLockedProductClickedCoroutine(Product product, int index, ShopDiceSkin diceSkin) {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive, 2, 1);
        yield return new WaitForSeconds(0.2f);
        OnLockedProductClickedLogic(product, index, diceSkin);
    }

    private void OnLockedProductClickedLogic(Product product, int index, ShopDiceSkin diceSkin) {
        if(!string.IsNullOrEmpty(product.GetCostCurrency())) {
            MonoSingleton<ProductManager>.Instance.BuyProduct(product.code, OnPurchasedSkin);
        } else if(product.requiresStoreReceipt) {
            bool hasInternet = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);
        
            if(!hasInternet) {
                PopupBase.ShowPopup<PopupNoConnection>(@"Prefabs/PopUps/PopUpNoConnection");
                return;
            }
            MonoSingleton<ProductManager>.Instance.BuyProduct(product.code, OnPurchasedSkin);
        } else if(!string.IsNullOrEmpty(product.extraData.costUrl)) {
            UnityEngine.Application.OpenURL(diceSkin.url);
            StartCoroutine(UnlockDiceAfterDelay(diceSkin));
            MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
        } else if(product.extraData.costFacebookInvite) {
            m_unlockingProduct = product;
            FacebookHelper.SendAppInvite(
                APP_LINK, 
                TextManager.Get(diceSkin.facebookData[FB_INVITE_IMAGE_URL_INDEX]), 
                DidUnlockDice
            );
        } else if(product.extraData.costFacebookShare) {
            m_unlockingProduct = product;
            #if UNITY_ANDROID && !UNITY_EDITOR
            FacebookHelper.ShareLink(new Uri(TextManager.Get(diceSkin.facebookData[FB_SHARE_CONTENT_URL_INDEX_AMAZON])), null, DidUnlockDice);
            #else
            FacebookHelper.ShareLink(new Uri(TextManager.Get(diceSkin.facebookData[FB_SHARE_CONTENT_URL_INDEX_ANDROID])), null, DidUnlockDice);
            #endif
        }
    }

    private IEnumerator CancelLoader() {
        yield return new WaitForSeconds(10);
        m_loader.gameObject.SetActive(false);
    }

    public void OnRestorePurchases() {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive, 2, 1);

        m_loader.gameObject.SetActive(true);
        m_loader.StartProgress(0);

        MonoSingleton<ProductManager>.Instance.RestorePurchases(PurchasesRestored);
        m_cancelLoaderCoroutine = StartCoroutine(CancelLoader());
    }

    private void PurchasesRestored(Product product, ProductManager.PurchaseResult result) {
        m_loader.gameObject.SetActive(false);
        if(m_cancelLoaderCoroutine != null) {
            StopCoroutine(m_cancelLoaderCoroutine);
            m_cancelLoaderCoroutine = null;
        }

        if(result == ProductManager.PurchaseResult.SUCCESS) {
            m_restorePurchasesButtonObject.SetActive(false);
            if(MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds()) {
                MonoSingleton<Core.Ads.AdsManager>.Instance.OnPurchasedNoAds();
            }

            UpdateShopItems();
        }
    }

    private IEnumerator UnlockDiceAfterDelay(ShopDiceSkin diceSkin) {
        yield return new WaitForSeconds(DELAY_BEFORE_UNLOCKING_DICE_SKIN);
        MonoSingleton<ThemeManager>.Instance.UnlockSkin(diceSkin);
        PopupBase.ShowPopup<PopupDiceUnlockWidget>(@"Prefabs/PopUps/PopUpDiceUnlock").Init(MonoSingleton<ThemeManager>.Instance.GetRecentlyUnlocked());
        UpdateShopItems();
    }

    private void SendDiceUnlockAnalytics(Product product, ShopDiceSkin diceSkin) {
        if(diceSkin != null) {
            if(product.extraData.costFacebookInvite) { Core.Analytics.Dispatcher.SendEvent("invite_your_friends"); }
            else if(product.extraData.costFacebookShare) { Core.Analytics.Dispatcher.SendEvent("share_tens_on_facebook"); }
            else if(product.extraData.costTwitterFollow) { Core.Analytics.Dispatcher.SendEvent("follow_us_on_twitter"); }
            else if(product.extraData.costFacebookLike) { Core.Analytics.Dispatcher.SendEvent("like_us_on_facebook"); }
        }
    }

    private void DidUnlockDice(bool unlocked) {
        if(unlocked && m_unlockingProduct != null) {
            ShopDiceSkin skin = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromProduct(m_unlockingProduct);
            MonoSingleton<ThemeManager>.Instance.UnlockSkin(skin);
            MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(m_unlockingProduct);
            PopupBase.ShowPopup<PopupDiceUnlockWidget>(@"Prefabs/PopUps/PopUpDiceUnlock").Init(MonoSingleton<ThemeManager>.Instance.GetRecentlyUnlocked());
            UpdateShopItems();
        }
    }

    private void OnPurchasedSkin(Product product, ProductManager.PurchaseResult result) {
        if(result == ProductManager.PurchaseResult.SUCCESS) {
            ShopDiceSkin diceSkin = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromProduct(product);
            SendDiceUnlockAnalytics(product, diceSkin);
            if(diceSkin != null) {
                MonoSingleton<ThemeManager>.Instance.SetCurrentDiceSkin(diceSkin);
                MonoSingleton<ThemeManager>.Instance.UnlockSkin(diceSkin);
                PopupBase.ShowPopup<PopupDiceUnlockWidget>(@"Prefabs/PopUps/PopUpDiceUnlock").Init(MonoSingleton<ThemeManager>.Instance.GetRecentlyUnlocked());
                MonoSingleton<NoAdsWithPurchaseManager>.Instance.OnProductPurchased(string.Empty);
                UpdateShopItems();
                MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PurchaseComplete, 2, 1);

                Core.Analytics.Dispatcher.Param[] skinPurchasedParams = new Core.Analytics.Dispatcher.Param[2]; 
                skinPurchasedParams[0] = new Core.Analytics.Dispatcher.Param(); 
                skinPurchasedParams[0].name = "name"; 
                skinPurchasedParams[0].value = diceSkin.defaultTitle.Replace(" ", "_");

                skinPurchasedParams[1] = new Core.Analytics.Dispatcher.Param(); 
                skinPurchasedParams[1].name = "product_id"; 
                skinPurchasedParams[1].value = product.code;
                Core.Analytics.Dispatcher.SendEvent("skin_purchased", skinPurchasedParams);
            }
        } else if(result == ProductManager.PurchaseResult.CANNOT_AFFORD) {
            PopupBase.ShowPopup<PopupCoinShop>(@"Prefabs/PopUps/PopUpShopAndOutOfCoins").Init(PopupCoinShop.State.OUT_OF_COINS, "buy_dice_skin");
        }
    }

    private void OnPurchasedExpertMode(Product product, ProductManager.PurchaseResult result) {
        if(result == ProductManager.PurchaseResult.SUCCESS) {
            m_expertCell.SetActive(false);
            Core.Analytics.Dispatcher.SendEvent("expert_mode_purchased", "location", "collection_screen");
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PurchaseComplete, 2, 1);
            ShopDiceSkin skin = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromID(TensProducts.GetExpertModeDiceClientID());

            SendDiceUnlockAnalytics(product, skin);

            StartCoroutine(UnlockDiceAfterDelay(skin));
            UpdateShopItems();
        }
    }

    public void OnPurchaseNoAds() {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive, 2, 1);
        bool hasInternet = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);
        
        if(!hasInternet) {
            PopupBase.ShowPopup<PopupNoConnection>(@"Prefabs/PopUps/PopUpNoConnection");
            return;
        }
        MonoSingleton<ProductManager>.Instance.BuyNoAds(NoAdsFinished);
    }

    private void NoAdsFinished(Product product, ProductManager.PurchaseResult result) {
        if(result == ProductManager.PurchaseResult.SUCCESS) {
            MonoSingleton<Core.Ads.AdsManager>.Instance.OnPurchasedNoAds();
            Core.Analytics.Dispatcher.SendEvent("no_ads_purchased", "location", "collection_screen");
            if(string.IsNullOrEmpty(SaveDataManager.GetString("first_no_ads_version_key"))) {
                SaveDataManager.SetString("first_no_ads_version_key", Core.Utils.Application.GetApplicationVersion());
            }
        }
    }

    public void SetReplaceOnBackClicked() {
        m_replaceOnBackClicked = true;
    }

    public void OnBackClicked() {
        if(!m_backClicked) {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative, 2, 1);
            m_backClicked = true;
            m_backButton.interactable = false;
            if(m_replaceOnBackClicked) {
                TensScreenManager.ReplaceScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN);
            } else {
                MonoSingleton<ScreenManager>.Instance.PopScreen();
            }
        }
    }

    public void OnExpertModeClicked() {
        bool hasInternet = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);
        
        if(!hasInternet) {
            PopupBase.ShowPopup<PopupNoConnection>(@"Prefabs/PopUps/PopUpNoConnection");
            return;
        }


        InventoryItem expertModeInventoryItem = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID("inventory_expert_mode");
        if(expertModeInventoryItem != null && !MonoSingleton<InventoryItemManager>.Instance.GetPlayerOwnsInventoryItem(expertModeInventoryItem)) {
            string expertModeProductClientID = TensProducts.GetExpertModeProductClientID();
            EvrarioObjects.Product expertProduct = MonoSingleton<ProductManager>.Instance.GetProductWithClientID(expertModeProductClientID);
            if(expertProduct != null) {
                MonoSingleton<ProductManager>.Instance.BuyProduct(expertProduct, OnPurchasedExpertMode);
            }
        }
    }

    public void TryPurchaseSeasonal(string inventoryClientID, string productClientID) {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive, 2, 1);
        
        bool hasInternet = (UnityEngine.Application.internetReachability != NetworkReachability.NotReachable);
        
        if(!hasInternet) {
            PopupBase.ShowPopup<PopupNoConnection>(@"Prefabs/PopUps/PopUpNoConnection");
            return;
        }

        InventoryItem inventoryItem = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID(inventoryClientID);
        if(inventoryItem != null && !MonoSingleton<InventoryItemManager>.Instance.GetPlayerOwnsInventoryItem(inventoryItem)) {
            EvrarioObjects.Product product = MonoSingleton<ProductManager>.Instance.GetProductWithClientID(productClientID);
            if(product != null) {
                MonoSingleton<ProductManager>.Instance.BuyProduct(product, OnPurchasedSeasonal);
            }
        }
    }

    private void OnPurchasedSeasonal(Product product, ProductManager.PurchaseResult result) {
        if(result == ProductManager.PurchaseResult.SUCCESS) {
            m_seasonalShopCell.gameObject.SetActive(false);
            Core.Analytics.Dispatcher.SendEvent("expert_mode_purchased", "location", "collection_screen");
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PurchaseComplete, 2, 1);

            ShopDiceSkin skin = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromID(product.clientID);
            SendDiceUnlockAnalytics(product, skin);

            StartCoroutine(UnlockDiceAfterDelay(skin));
            ResetShopProducts();
        }
    }
    #endregion // Public Methods
}
