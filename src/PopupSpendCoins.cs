/*
 * Popup shown when the player can afford a dice skin. It logs the player's choice, and it can open
 * the shop scrolled to the dice named by a key set beforehand.
 */
using Core.Audio;
using Core.Analytics;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PopupSpendCoins : PopupBase
{
    public const string PREFAB_NAME = "Prefabs/PopUps/PopupSpendCoins";

    private string m_shopForCoinsKey;

    public void SetShopForCoinsKey(string key)
    {
        m_shopForCoinsKey = key;
    }

    public void OnNotNowPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
        Core.Analytics.Dispatcher.SendEvent("can_afford_product_ftue", "choice", "not_now");
        Close();
    }

    public void OnGoToCollectionPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
        Core.Analytics.Dispatcher.SendEvent("can_afford_product_ftue", "choice", "collection");
        Close();
        // The popup closes before the shop screen is pushed. The key must already be set through
        // SetShopForCoinsKey, because it is passed to ScrollToDice as is.
        ShopScreen shopScreen = (ShopScreen)TensScreenManager.PushScreen(TensScreenManager.Screen.SHOP_SCREEN, true);
        shopScreen.ScrollToDice(m_shopForCoinsKey);
    }
}
