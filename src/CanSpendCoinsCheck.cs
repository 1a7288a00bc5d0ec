/*
 * Sets the saved seen_spend_coins_popup flag the first time any key in the server's dice currency
 * cost table matches a shop dice skin's adminIDKey, stopping at the first match. Once the flag is
 * set, later calls do nothing. With no match the flag stays false and the scan repeats on the next
 * call.
 */
using UnityEngine;
using Core.Utils;

public static class CanSpendCoinsCheck
{
    public static void CheckCanSpendCoins()
    {
        if(!SaveDataManager.GetBool("seen_spend_coins_popup", false))
        {
            TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
            foreach(string diceSkinKey in gameSettings.softCurrencySettings.diceCurrencyCost.Keys)
            {
               ShopDiceSkin[] skins = ThemeManager.Instance.GetShopDiceSkins();
                for(int i =0; i < skins.Length; i++)
                {
                    if(skins[i].adminIDKey == diceSkinKey)
                    {
                        SaveDataManager.SetBool("seen_spend_coins_popup", true);
                        return;
                    }
                }
            }
        }
    }
}
