using System;
using EvrarioObjects;

namespace Evrario.Market
{
    /// <summary>
    /// Raised when the product catalogue has arrived (from the server or its cache).
    /// </summary>
    public static class MarketEvents
    {
        public static event Action ProductsFetched;

        public static void SendProductsFetched()
        {
            if (ProductsFetched != null)
            {
                ProductsFetched();
            }
        }
    }

    /// <summary>
    /// Raised with the new coin balance whenever it changes.
    /// </summary>
    public static class CurrencyEvents
    {
        public static event Action<int> CurrencyUpdated;

        public static void SendEventCurrencyUpdate(int newTotal)
        {
            if (CurrencyUpdated != null)
            {
                CurrencyUpdated(newTotal);
            }
        }
    }

    /// <summary>
    /// Raised with the outcome when the player tries to buy a special offer.
    /// </summary>
    public static class SpecialOfferEvents
    {
        public static event Action<Product, ProductManager.PurchaseResult> SpecialOfferPurchased;

        public static void SendSpecialOfferPurchased(Product product, ProductManager.PurchaseResult result)
        {
            if (SpecialOfferPurchased != null)
            {
                SpecialOfferPurchased(product, result);
            }
        }
    }
}
