using System;
using System.Collections.Generic;
using Core.Utils;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Evrario.Market
{
    /// <summary>
    /// The market's products, fetched from the server once the game registers its catalogue. A
    /// product priced in a currency is bought from the bank; any other goes through the app store.
    /// </summary>
    public class ProductManager : MonoSingleton<ProductManager>
    {
        public enum PurchaseResult
        {
            SUCCESS,
            CANNOT_AFFORD,
            CANCELLED,
            FAILED
        }

        private Products m_catalogue;
        private List<Product> m_products = new List<Product>();

        protected override void Init()
        {
            ServerObjectFactory.RegisterType<Product>("product");
            ServerObjectFactory.RegisterType<InventoryItem>("inventory_item");
        }

        /// <summary>
        /// Keeps the catalogue and fetches the products and inventory items; ProductsFetched follows
        /// the server's answer. Answers cached in an earlier run fill the lists first, and alone when
        /// offline.
        /// </summary>
        public void RegisterProducts(Products catalogue)
        {
            m_catalogue = catalogue;
            Fetch("products", response => m_products = GetHits<Product>(response), null);
            Fetch("inventory-items", response => MonoSingleton<InventoryItemManager>.Instance.SetInventoryItems(GetHits<InventoryItem>(response)), MarketEvents.SendProductsFetched);
        }

        public Product GetProductWithClientID(string clientID)
        {
            return m_products.Find(product => product.clientID == clientID);
        }

        public Product GetProductFromProductCode(string code)
        {
            return m_products.Find(product => product.code == code);
        }

        /// <summary>
        /// Looks a product up by its server object id.
        /// </summary>
        public Product GetProduct(string productID)
        {
            return m_products.Find(product => product.objectID == productID);
        }

        public string GetSubscriptionProductID()
        {
            return m_catalogue.GetSubscriptionProductID();
        }

        public Product GetNoAdsProduct()
        {
            return GetProductWithClientID(m_catalogue.GetNoAdsProduct());
        }

        public bool HasPurchasedNoAds()
        {
            return MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(GetNoAdsProduct());
        }

        public List<Product> GetAllProducts()
        {
            return m_products;
        }

        /// <summary>
        /// The products shown in the shop, optionally leaving out those already owned.
        /// </summary>
        public List<Product> GetAllShopProducts(bool includePurchased)
        {
            return m_products.FindAll(product => product.showInShop && (includePurchased || !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product)));
        }

        public void BuyNoAds(Action<Product, PurchaseResult> callback)
        {
            BuyProduct(GetNoAdsProduct(), callback);
        }

        public void BuyProduct(string code, Action<Product, PurchaseResult> callback)
        {
            BuyProduct(GetProductFromProductCode(code), callback);
        }

        /// <summary>
        /// A currency price is debited and the product granted, or CANNOT_AFFORD answered when the
        /// balance is short; otherwise the app store charges and the product is granted on payment.
        /// </summary>
        public void BuyProduct(Product product, Action<Product, PurchaseResult> callback)
        {
            string currency = product.GetCostCurrency();
            if (!string.IsNullOrEmpty(currency))
            {
                if (MonoSingleton<BankManager>.Instance.GetCurrencyBalance(currency) < product.GetCost())
                {
                    callback(product, PurchaseResult.CANNOT_AFFORD);
                    return;
                }
                MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction(currency, -product.GetCost(), "Purchase " + product.code);
                Grant(product);
                callback(product, PurchaseResult.SUCCESS);
                return;
            }

            StoreController.InitiatePurchase(product.code,
                receipt =>
                {
                    Grant(product);
                    callback(product, PurchaseResult.SUCCESS);
                },
                reason => callback(product, reason == PurchaseFailureReason.UserCancelled ? PurchaseResult.CANCELLED : PurchaseResult.FAILED));
        }

        /// <summary>
        /// Grants the items of each product that the store restores; answers with the last one.
        /// </summary>
        public void RestorePurchases(Action<Product, PurchaseResult> callback)
        {
            StoreController.RestoreTransactions((restored, storeProductIDs) =>
            {
                Product product = null;
                foreach (string code in storeProductIDs)
                {
                    product = GetProductFromProductCode(code);
                    if (product != null && !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product))
                    {
                        MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
                    }
                }
                callback(product, restored ? PurchaseResult.SUCCESS : PurchaseResult.FAILED);
            });
        }

        private void Grant(Product product)
        {
            MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(product);
            foreach (KeyValuePair<string, int> currency in product.currencies)
            {
                MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction(currency.Key, currency.Value, "Purchase " + product.code);
            }
            MonoSingleton<MutationHistoryManager>.Instance.RequestSendToServer();
        }

        private void Fetch(string endpoint, Action<ResponseObjectHandler> received, Action fetched)
        {
            Request request = new Request()
            {
                method = "GET",
                endpoint = endpoint,
                cacheToDisk = true
            };
            // The cached answer fills the lists at once, so the first screen already sees them.
            ResponseObjectHandler cached = MonoSingleton<Server>.Instance.GetCachedResponse(request);
            if (cached != null)
            {
                received(cached);
            }
            MonoSingleton<Server>.Instance.QueueRequest(request, string.Empty,
                error => Debug.LogWarning("Market: " + endpoint + " not fetched (code " + error["code"] + ")"),
                response =>
                {
                    received(response);
                    if (fetched != null)
                    {
                        fetched();
                    }
                },
                null, 0, null);
        }

        private static List<T> GetHits<T>(ResponseObjectHandler response) where T : ServerObjectDocument
        {
            List<T> hits = new List<T>();
            foreach (string id in response.GetOrder())
            {
                hits.Add(response.GetHit<T>(id));
            }
            return hits;
        }
    }
}
