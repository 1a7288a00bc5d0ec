using System;

namespace Core.XP
{
    /// <summary>
    /// How rare an inventory item is; name is the rarity's text key.
    /// </summary>
    [Serializable]
    public class ItemRarity
    {
        public string name;
    }
}
