using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using Core.XP;
using Evrario.CustomObjectSerializer;
using EvrarioObjects;
using UnityEngine;

namespace Evrario.Market
{
    /// <summary>
    /// The market's inventory items and the quantities that the player owns, kept on the device;
    /// grants go through MutationHistoryManager, which sends them to the server.
    /// </summary>
    public class InventoryItemManager : MonoSingleton<InventoryItemManager>
    {
        private const string OWNED_KEY = "market_inventory";

        private List<InventoryItem> m_inventoryItems = new List<InventoryItem>();
        private Hashtable m_owned;

        protected override void Init()
        {
            m_owned = HashtableJson.ParseObject(PlayerPrefs.GetString(OWNED_KEY, "{}"));
        }

        public void SetInventoryItems(List<InventoryItem> inventoryItems)
        {
            m_inventoryItems = inventoryItems;
        }

        public InventoryItem GetInventoryItemWithClientID(string clientID)
        {
            return m_inventoryItems.Find(item => item.clientID == clientID);
        }

        /// <summary>
        /// Null when the market has no item with that client id.
        /// </summary>
        public ItemRarity GetInventoryItemRarietyWithClientID(string clientID)
        {
            InventoryItem item = GetInventoryItemWithClientID(clientID);
            return item != null ? new ItemRarity() { name = item.rarity } : null;
        }

        public bool GetPlayerOwnsInventoryItem(InventoryItem inventoryItem)
        {
            return GetQuantityOwned(inventoryItem.code) > 0;
        }

        /// <summary>
        /// True when the product grants items and the player owns each of them; false for a null
        /// product and for one that grants only currency.
        /// </summary>
        public bool HasPurchasedProduct(Product product)
        {
            if (product == null || product.inventoryItems.Count == 0)
            {
                return false;
            }
            foreach (string code in product.inventoryItems.Keys)
            {
                if (GetQuantityOwned(code) <= 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Grants the product's items without charging for it.
        /// </summary>
        public void PurchaseInventoryItemsFromProduct(Product product)
        {
            foreach (KeyValuePair<string, int> item in product.inventoryItems)
            {
                MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(item.Key, item.Value);
            }
        }

        private int GetQuantityOwned(string code)
        {
            return m_owned.ContainsKey(code) ? Convert.ToInt32(m_owned[code]) : 0;
        }

        public void ApplyTransaction(string code, int quantity)
        {
            m_owned[code] = GetQuantityOwned(code) + quantity;
            SetOwned(m_owned);
        }

        /// <summary>
        /// Item code to quantity owned.
        /// </summary>
        public Hashtable GetOwned()
        {
            return m_owned;
        }

        public void SetOwned(Hashtable owned)
        {
            m_owned = owned;
            PlayerPrefs.SetString(OWNED_KEY, HashtableJson.ToJson(owned));
            PlayerPrefs.Save();
        }
    }
}
