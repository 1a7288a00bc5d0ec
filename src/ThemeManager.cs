using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using Evrario;
using EvrarioObjects;
using Evrario.Market;

/// <summary>
/// Owns the dice skin and theme lists, maps skin names to skins, and queues newly unlocked skins
/// for the unlock popup.
/// </summary>
public class ThemeManager : MonoSingleton<ThemeManager>
{

    [SerializeField] ShopDiceSkin[] m_shopDiceSkins = null;
    /// <summary>
    /// Indexed by the old saved "selected_skin" integer, so its order must not change or old saves
    /// map to the wrong skin.
    /// </summary>
    [SerializeField] [HideInInspector] ShopDiceSkin[] m_legacyDiceSkins = null;
    [SerializeField] Theme[] m_themes = null;

    ShopDiceSkin m_currentDiceSkin;

    List<ShopDiceSkin> m_recentlyUnlocked;

    /// <summary>
    /// Keyed by skin asset name, which is also the product client ID used by the market.
    /// </summary>
    Dictionary<string, ShopDiceSkin> m_skinDict;

    protected override void Init()
    {
        SpecialOfferEvents.SpecialOfferPurchased += OnProductPurchasedFromSpecialOffer;
        // The dictionary must exist before any lookup by ID, and Add throws if two shop skins
        // share a name.
        CreateSkinDictionary();

        // Runs once per start but only writes when no "selected_skin_id" is saved yet.
        ConvertLegacyDiceSkinIndexToID();
    }

    protected override void OnDestroy()
    {
        SpecialOfferEvents.SpecialOfferPurchased -= OnProductPurchasedFromSpecialOffer;
    }

    /// <summary>
    /// Diceskin unlocked from product purchased from special offer
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="result">Result.</param>
    void OnProductPurchasedFromSpecialOffer(Product product, ProductManager.PurchaseResult result)
    {
        if(result == ProductManager.PurchaseResult.SUCCESS)
        {
            ShopDiceSkin diceSkin = GetDiceSkinFromProduct(product);
            if(diceSkin != null)
            {
                StartCoroutine(MonoSingleton<ThemeManager>.Instance.UnlockDiceAfterDelay(diceSkin));
            }
        }
    }

    void CreateSkinDictionary()
    {
        m_skinDict = new Dictionary<string, ShopDiceSkin>(m_shopDiceSkins.Length);
        foreach (ShopDiceSkin diceSkin in m_shopDiceSkins)
        {
            m_skinDict.Add(diceSkin.name, diceSkin);
        }
    }

    void ConvertLegacyDiceSkinIndexToID()
    {
        // Save data must be loaded before the reads below.
        TensSaveManager.Instance.Touch();

        string skinID = SaveDataManager.GetString("selected_skin_id", null);
        if (string.IsNullOrEmpty(skinID))
        {
            // A value of -1 means no saved index in SaveDataManager, so the older PlayerPrefs
            // value is tried next, defaulting to skin 0.
            int skinNum = SaveDataManager.GetInt("selected_skin", -1);

            if (skinNum == -1)
            {
                // convert the PlayerPrefs to SaveDataManager - do it now as a one off.
                skinNum = PlayerPrefs.GetInt("selected_skin", 0);
            }

            // An index outside the legacy array throws here, because the saved index is used
            // without a range check.
            ShopDiceSkin diceSkin = m_legacyDiceSkins[skinNum];
            string newSkinID = diceSkin.name;
            SaveDataManager.SetString("selected_skin_id", newSkinID);
        }
    }

    /// <summary>
    /// Used to resupply the new Market Dice with equivalent dice the player already owns after 1.8.0 release, so players dont have to re-unlock their dices
    /// </summary>
    public void ConvertBucketDiceToMarketDice()
    {
        foreach(ShopDiceSkin shopDiceSkin in m_shopDiceSkins)
        {
            // Skins unlocked under the old scheme are granted their product, then the old flag is
            // cleared so the grant happens only once.
            if(SaveDataManager.GetInt("unlocked_skin", shopDiceSkin.defaultTitle) == 1)
            {
                Product product = MonoSingleton<ProductManager>.Instance.GetProductWithClientID(shopDiceSkin.name);

                if(product != null && !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product))
                {
                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
                    SaveDataManager.SetInt("unlocked_skin", shopDiceSkin.defaultTitle, 0);

                    // The free dice also grants one expert mode inventory item.
                    if(shopDiceSkin.defaultTitle == "ShopScreen.FreeDiceTitle")
                    {
                        InventoryItem inventoryItem = MonoSingleton<InventoryItemManager>.Instance.GetInventoryItemWithClientID(TensInventoryItems.EXPERT_MODE_CLIENT_ID);
                        if(inventoryItem != null)
                        {
                            MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(inventoryItem.code, 1);
                        }
                    }
                }
            }
        }
    }

    public ShopDiceSkin[] GetShopDiceSkins()
    {
        return m_shopDiceSkins;
    }

    public Theme[] GetThemes()
    {
        return m_themes;
    }

    public void SetCurrentDiceSkin(ShopDiceSkin diceSkin)
    {
        SaveDataManager.SetString("selected_skin_id", diceSkin.name);
    }

    /// <summary>
    /// Returns the dice skin for the given id, or null if no such id exists.
    /// </summary>
    /// <returns>The dice skin from i.</returns>
    /// <param name="id">Identifier.</param>
    public ShopDiceSkin GetDiceSkinFromID(string id)
    {
        // A null id throws from ContainsKey, so callers must pass a non-null id.
        if(m_skinDict.ContainsKey(id))
        {
            return m_skinDict[id];
        }

        return null;
    }

    public ShopDiceSkin GetDiceSkinFromInventoryItem(InventoryItem invItem)
    {
        if(m_skinDict != null && m_skinDict.ContainsKey(invItem.clientID))
        {
            return m_skinDict[invItem.clientID];
        }

        return null;
    }

    /// <summary>
    /// Gets the dice skin corresponding to the given product, if it exists.
    /// </summary>
    /// <returns>The dice skin from product.</returns>
    /// <param name="product">Product.</param>
    public ShopDiceSkin GetDiceSkinFromProduct(Product product)
    {
        if (product != null && product.clientID != null && m_skinDict != null && m_skinDict.ContainsKey(product.clientID))
        {
            return m_skinDict[product.clientID];
        }

        return null;
    }

    /// <summary>
    /// If specified dice is not default, gets the product for a given ShopDiceSkin - this only works for non default ShopDiceSkins as they don't have products
    /// to begin with
    /// </summary>
    /// <returns>The product from dice skin.</returns>
    /// <param name="diceSkin">Dice skin.</param>
    public Product GetProductFromDiceSkin(ShopDiceSkin diceSkin)
    {
        if(diceSkin != null)
        {
            Product product = MonoSingleton<ProductManager>.Instance.GetProductWithClientID(diceSkin.name);
            return product;
        }

        return null;
    }

    public void SetCurrentDiceSkin(int skinIndex)
    {
        ShopDiceSkin diceSkin = m_shopDiceSkins[skinIndex];
        SetCurrentDiceSkin(diceSkin);
    }

    public ShopDiceSkin GetCurrentDiceSkin()
    {
        // Falls back to an empty ID, which matches no skin, so the result is null when nothing is
        // selected.
        string skinID = SaveDataManager.GetString("selected_skin_id", string.Empty);
        if(m_skinDict.ContainsKey(skinID))
        {
            return m_skinDict[skinID];
        }
        
        return null;
    }

    public Theme GetCurrentTheme()
    {
        int themeNum = SaveDataManager.GetInt("selected_theme", 0);
        // The saved theme number indexes m_themes directly, so it must stay within the array.
        return m_themes[themeNum];
    }

    public BubbleColours GetBubbleColours()
    {
        int themeNum = SaveDataManager.GetInt("selected_theme", 0);
        return ThemeManager.Instance.GetThemes()[themeNum].scoreBubbleColours;
    }

    public GridPiece GetGridPiecePrefab()
    {
        int themeNum = SaveDataManager.GetInt("selected_theme", 0);
        return ThemeManager.Instance.GetThemes()[themeNum].gridPrefab;
    }

    public bool HasEquippedDiceSkin(ShopDiceSkin diceSkin)
    {
        if(GetCurrentDiceSkin() == diceSkin)
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Unlocks every skin whose challenge cost is set and reached, skipping skins already queued
    /// this session and products already owned. Example: costChallengeCount 10 with number 12
    /// unlocks it.
    /// </summary>
    public void CheckChallengeReward(int number)
    {
        for(int i = 0; i < m_shopDiceSkins.Length; i++)
        {
            if(!IsDiceSkinAlreadyAddedToDiceUnlock(m_shopDiceSkins[i]))
            {
                Product product = GetProductFromDiceSkin(m_shopDiceSkins[i]);
                // A cost of 0 means the skin is not a challenge reward.
                if(product != null && product.extraData.costChallengeCount > 0 && number >= product.extraData.costChallengeCount && !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product))
                {
                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
                    UnlockSkin(m_shopDiceSkins[i]);
                }
            }
        }
    }

    public void CheckPointsReward(int number)
    {
        for (int i = 0; i < m_shopDiceSkins.Length; i++)
        {
            if (!IsDiceSkinAlreadyAddedToDiceUnlock(m_shopDiceSkins[i]))
            {
                Product product = GetProductFromDiceSkin(m_shopDiceSkins[i]);
                if (product != null && product.extraData.costPointCount > 0 && number >= product.extraData.costPointCount && !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product))
                {
                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
                    UnlockSkin(m_shopDiceSkins[i]);
                }
            }
        }
    }

    public void CheckStarReward(int number)
    {
        for (int i = 0; i < m_shopDiceSkins.Length; i++)
        {
            if (!IsDiceSkinAlreadyAddedToDiceUnlock(m_shopDiceSkins[i]))
            {
                Product product = GetProductFromDiceSkin(m_shopDiceSkins[i]);
                if (product != null && product.extraData.costStarCount > 0 && number >= product.extraData.costStarCount && !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product))
                {
                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
                    UnlockSkin(m_shopDiceSkins[i]);
                }
            }
        }
    }

    bool IsDiceSkinAlreadyAddedToDiceUnlock(ShopDiceSkin shopDiceSkin)
    {
        // Only checks the pending queue, which is emptied by GetRecentlyUnlocked, so ownership is
        // also checked separately through HasPurchasedProduct.
        return m_recentlyUnlocked != null && m_recentlyUnlocked.Contains(shopDiceSkin);
    }

    /// <summary>
    /// This method will unlock specified dice using Market's inventory item method, and also add to the list of unlocked dice at same time.
    /// </summary>
    /// <returns>The specified dice skin.</returns>
    /// <param name="product">Product.</param>
    public void UnlockSpecifiedDiceSkin(Product product)
    {
        ShopDiceSkin specifiedShopDiceSkin = GetDiceSkinFromProduct(product);

        if(m_recentlyUnlocked == null)
        {
            m_recentlyUnlocked = new List<ShopDiceSkin>();
        }

        // A null skin is still queued when the product matches no skin.
        m_recentlyUnlocked.Add(specifiedShopDiceSkin);

        MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
    }

    /// <summary>
    /// Determines whether product is in list of purchased items, therefore should be checked before walletcanbuyproduct etc
    /// </summary>
    /// <returns><c>true</c> if is specified dice skin unlocked the specified product; otherwise, <c>false</c>.</returns>
    /// <param name="product">Product.</param>
    public bool IsSpecifiedDiceSkinUnlocked(Product product)
    {
        return MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product);
    }

    /// <summary>
    /// Gets the specified dice skin by its product - this is for non default/pack products only
    /// </summary>
    /// <returns>The specified dice skin.</returns>
    /// <param name="product">Product.</param>
    public ShopDiceSkin GetSpecifiedDiceSkin(Product product)
    {
        return GetDiceSkinFromProduct(product);
    }

    /// <summary>
    /// Hands over the pending list and clears it, so each unlock is shown once; returns null when
    /// nothing is pending.
    /// </summary>
    public List<ShopDiceSkin> GetRecentlyUnlocked()
    {
        List<ShopDiceSkin> temp = m_recentlyUnlocked;
        m_recentlyUnlocked = null;        

        return temp;
    }

    public void UnlockSkin(ShopDiceSkin skin)
    {
        if(m_recentlyUnlocked == null)
        {
            m_recentlyUnlocked = new List<ShopDiceSkin>();
        }

        m_recentlyUnlocked.Add(skin);
    }



    /// <summary>
    /// Theme index 1 is expert mode and 0 is normal, matching GetCurrentTheme.
    /// </summary>
    public void SetExpertMode(bool isOn)
    {
        if (isOn == true)
        {
            SaveDataManager.SetInt("selected_theme", 1);
        }
        else
        {
            SaveDataManager.SetInt("selected_theme", 0);
        }
    }

    /// <summary>
    /// Returns the first flagged skin in array order, or null if none.
    /// </summary>
    public ShopDiceSkin GetRateUsDiceSkin()
    {
        for (int i = 0; i < m_shopDiceSkins.Length; ++i)
        {
            if (m_shopDiceSkins[i].isRateUs == true)
            {
                return m_shopDiceSkins[i];
            }
        }

        return null;
    }

    public ShopDiceSkin GetExpertDiceSkin()
    {
        for (int i = 0; i < m_shopDiceSkins.Length; ++i)
        {
            if (m_shopDiceSkins[i].isExpert == true)
            {
                return m_shopDiceSkins[i];
            }
        }

        return null;
    }

    public ShopDiceSkin GetNoAdsDiceSkin()
    {
        for (int i = 0; i < m_shopDiceSkins.Length; ++i)
        {
            if (m_shopDiceSkins[i].isNoAds == true)
            {
                return m_shopDiceSkins[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Unlock dice after some delay, used specifically for purchases from inside the game, so the dice unlock popup appears after the stickers and trophies (like Monument), 
    /// though if opening the skins/shop screen and doing a purchase, then no need to wait
    /// </summary>
    /// <param name="diceSkin">Dice skin.</param>
    public IEnumerator UnlockDiceAfterDelay(ShopDiceSkin diceSkin)
    {
        // Registers the popup as pending before the wait so other popups are ordered ahead of it.
        PopupBase.LogPendingPopup();

        // Half a second lets earlier reward popups show before the dice unlock popup.
        yield return new WaitForSeconds(0.5f);

        MonoSingleton<ThemeManager>.Instance.UnlockSkin(diceSkin);
        PlayUnlockedNewDiceForRecentlyUnlocked();
    }

    public void PlayUnlockedNewDiceForRecentlyUnlocked()
    {
        // This clears the queue, so every skin queued so far appears in this one popup.
        List<ShopDiceSkin> dices = MonoSingleton<ThemeManager>.Instance.GetRecentlyUnlocked(); // Get recently unlocked.
        PopupDiceUnlockWidget diceWindow = PopupBase.ShowPopup<PopupDiceUnlockWidget>("Prefabs/PopUps/PopUpDiceUnlock");
        diceWindow.Init(dices);
    }
}
