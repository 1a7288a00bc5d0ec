using System;
using System.Collections.Generic;
using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// A market product, from the server's "product" documents: what it costs (a currency, or the
    /// app store when it has no currency cost) and what it grants (inventory items, currencies).
    /// </summary>
    [Serializable]
    public class Product : ServerObjectDocument
    {
        /// <summary>
        /// Display texts: description1 is the title, description2 the social or link unlock text.
        /// </summary>
        [Serializable]
        public class Descriptions : ServerObjectBase
        {
            public string description1;
            public string description2;

            protected override void AddMappings()
            {
                AddMapping("description1", () => description1);
                AddMapping("description2", () => description2);
            }
        }

        /// <summary>
        /// Unlock conditions other than a price, and the locations where it is a special offer.
        /// </summary>
        [Serializable]
        public class ExtraData : ServerObjectBase
        {
            public string costUrl;
            public bool costFacebookInvite;
            public bool costFacebookShare;
            public bool costFacebookLike;
            public bool costTwitterFollow;
            public int costChallengeCount;
            public int costPointCount;
            public int costStarCount;
            public string[] specialOfferLocations = new string[0];

            protected override void AddMappings()
            {
                AddMapping("cost_url", () => costUrl);
                AddMapping("cost_facebook_invite", () => costFacebookInvite);
                AddMapping("cost_facebook_share", () => costFacebookShare);
                AddMapping("cost_facebook_like", () => costFacebookLike);
                AddMapping("cost_twitter_follow", () => costTwitterFollow);
                AddMapping("cost_challenge_count", () => costChallengeCount);
                AddMapping("cost_point_count", () => costPointCount);
                AddMapping("cost_star_count", () => costStarCount);
                AddMapping("special_offer_locations", () => specialOfferLocations);
            }
        }

        public string clientID;
        public string code;
        public string name;
        public int order;
        /// <summary>
        /// The store's price text; empty for products that the store does not sell.
        /// </summary>
        public string localizedPrice;
        public bool requiresStoreReceipt;
        public bool showInShop;
        public Descriptions descriptions = new Descriptions();
        public ExtraData extraData = new ExtraData();
        /// <summary>
        /// Currency key to price, e.g. {"coin": 500}; empty when the product is not sold for a
        /// currency.
        /// </summary>
        public Dictionary<string, int> cost = new Dictionary<string, int>();
        /// <summary>
        /// Currency key to the amount that the product credits, e.g. a coin pack.
        /// </summary>
        public Dictionary<string, int> currencies = new Dictionary<string, int>();
        /// <summary>
        /// Inventory item code to the quantity that the product grants.
        /// </summary>
        public Dictionary<string, int> inventoryItems = new Dictionary<string, int>();

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("client_id", () => clientID);
            AddMapping("code", () => code);
            AddMapping("name", () => name);
            AddMapping("order", () => order);
            AddMapping("localized_price", () => localizedPrice);
            AddMapping("requires_store_receipt", () => requiresStoreReceipt);
            AddMapping("show_in_shop", () => showInShop);
            AddMapping("descriptions", () => descriptions);
            AddMapping("extra_data", () => extraData);
            AddMapping("cost", () => cost);
            AddMapping("currencies", () => currencies);
            AddMapping("inventory_items", () => inventoryItems);
        }

        /// <summary>
        /// The currency that the product is priced in, or null when the app store sells it.
        /// </summary>
        public string GetCostCurrency()
        {
            foreach (string currency in cost.Keys)
            {
                return currency;
            }
            return null;
        }

        public int GetCost()
        {
            string currency = GetCostCurrency();
            return currency != null ? cost[currency] : 0;
        }

        public int GetCurrencyQuantity(string currency)
        {
            int quantity;
            currencies.TryGetValue(currency, out quantity);
            return quantity;
        }
    }
}
