using System;
using Core.Store;
using Core.Utils;
using Evrario.Market;
using EvrarioObjects;

namespace Core
{
    /// <summary>
    /// Offers the subscription on the start screen, at most once a day, while the market sells it
    /// and the player does not hold it. Buying goes through the store; a paid purchase closes it.
    /// </summary>
    public class PopUpSubscription : PopupBase
    {
        public const string PREFAB_NAME = "Prefabs/PopUps/PopUpSubscription";

        /// <summary>
        /// Saved in BucketSubscriptions: the day the offer was last shown, as yyyy-MM-dd.
        /// </summary>
        public const string LAST_SHOWN_DAY_KEY = "subscription_popup_day";

        public static void CheckShouldShow()
        {
            SubscriptionManager subscriptionManager = MonoSingleton<SubscriptionManager>.Instance;
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            if (subscriptionManager.IsSubscriptionEnabled() && !subscriptionManager.HasActiveSubscription() &&
                !IsTherePopupActive() && SaveDataManager.GetString(LAST_SHOWN_DAY_KEY, string.Empty) != today)
            {
                SaveDataManager.SetString(LAST_SHOWN_DAY_KEY, today);
                ShowPopup<PopUpSubscription>(PREFAB_NAME);
            }
        }

        public void OnSubscribePressed()
        {
            MonoSingleton<SubscriptionManager>.Instance.BuySubscription(SubscriptionPurchased);
        }

        public void OnClosePressed()
        {
            Close();
        }

        private void SubscriptionPurchased(Product product, ProductManager.PurchaseResult result)
        {
            if (result == ProductManager.PurchaseResult.SUCCESS)
            {
                Close();
            }
        }
    }
}
