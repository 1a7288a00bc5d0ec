using System;
using Core.Utils;
using Evrario.Market;
using EvrarioObjects;

namespace Core.Store
{
    /// <summary>
    /// The subscription product that the settings name: on offer while the game's client switch
    /// is on and the market holds it; active while the player owns it.
    /// </summary>
    public class SubscriptionManager : MonoSingleton<SubscriptionManager>
    {
        /// <summary>
        /// The game turns subscriptions on by overriding this.
        /// </summary>
        protected virtual bool SubscriptionEnabledClientSwitch()
        {
            return false;
        }

        public Product GetSubscriptionProduct()
        {
            return MonoSingleton<ProductManager>.Instance.GetProduct(MonoSingleton<ProductManager>.Instance.GetSubscriptionProductID());
        }

        public bool IsSubscriptionEnabled()
        {
            return SubscriptionEnabledClientSwitch() && GetSubscriptionProduct() != null;
        }

        public bool HasActiveSubscription()
        {
            return MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(GetSubscriptionProduct());
        }

        public void BuySubscription(Action<Product, ProductManager.PurchaseResult> callback)
        {
            MonoSingleton<ProductManager>.Instance.BuyProduct(GetSubscriptionProduct(), callback);
        }
    }
}
