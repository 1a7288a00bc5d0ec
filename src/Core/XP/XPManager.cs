using System.Collections.Generic;
using Core.Utils;
using Evrario.Market;
using EvrarioObjects;
using UnityEngine;

namespace Core.XP
{
    /// <summary>
    /// The player's XP level and the prizes it unlocks: each level brings one prize box, drawn from
    /// the dice skins whose inventory items the player does not own yet.
    /// </summary>
    public class XPManager : MonoSingleton<XPManager>
    {
        /// <summary>
        /// Counted by the reward screen each time a prize is taken.
        /// </summary>
        private const string PRIZE_UNLOCKS_KEY = "number_of_prize_unlocks";

        public int GetLevel()
        {
            return (int)SaveDataManager.GetLong(PRIZE_UNLOCKS_KEY, 0L) + 1;
        }

        public int NumberOfItemsLeftToUnlock()
        {
            return GetLockedItems().Count;
        }

        /// <summary>
        /// A random locked item, or null when none is left. A reroll never draws currentClientID
        /// again.
        /// </summary>
        public InventoryItem CalculateItemToUnlock(string currentClientID, bool reroll)
        {
            List<InventoryItem> items = GetLockedItems();
            if (reroll)
            {
                items.RemoveAll(item => item.clientID == currentClientID);
            }
            if (items.Count == 0)
            {
                return null;
            }
            return items[Random.Range(0, items.Count)];
        }

        private List<InventoryItem> GetLockedItems()
        {
            List<InventoryItem> items = new List<InventoryItem>();
            InventoryItemManager inventory = MonoSingleton<InventoryItemManager>.Instance;
            foreach (ShopDiceSkin skin in MonoSingleton<ThemeManager>.Instance.GetShopDiceSkins())
            {
                InventoryItem item = inventory.GetInventoryItemWithClientID(skin.name);
                if (item != null && !inventory.GetPlayerOwnsInventoryItem(item))
                {
                    items.Add(item);
                }
            }
            return items;
        }
    }
}
