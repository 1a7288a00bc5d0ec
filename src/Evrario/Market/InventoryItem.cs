using System;
using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// A market inventory item, from the server's "inventory_item" documents. Products grant items
    /// by code; the game looks them up by client id.
    /// </summary>
    [Serializable]
    public class InventoryItem : ServerObjectDocument
    {
        public string clientID;
        public string code;
        /// <summary>
        /// Text key of the item's rarity, e.g. "Rarity.Common".
        /// </summary>
        public string rarity;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("client_id", () => clientID);
            AddMapping("code", () => code);
            AddMapping("rarity", () => rarity);
        }
    }
}
