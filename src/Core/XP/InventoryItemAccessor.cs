using UnityEngine;

namespace Core.XP
{
    /// <summary>
    /// What the reward screen shows of an inventory item: its picture, its text key and its
    /// category's.
    /// </summary>
    public class InventoryItemAccessor
    {
        public string clientID;
        public string category;
        public string categoryLocalisationKey;
        public string localisationKey;
        public Sprite displayImage;
    }
}
