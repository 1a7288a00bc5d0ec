using System;
using System.Collections;
using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// The server's player document ("player").
    /// </summary>
    [Serializable]
    public class Player : ServerObjectDocument
    {
        public string name;
        public string facebookId;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("name", () => name);
            AddMapping("facebook_id", () => facebookId);
        }
    }

    /// <summary>
    /// The player's save buckets as the server keeps them ("save_data"): a table per bucket key,
    /// and the flat table of older clients under "legacy".
    /// </summary>
    [Serializable]
    public class PlayerSaveData : ServerObjectDocument
    {
        public Hashtable buckets;
        public Hashtable legacy;

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("buckets", () => buckets);
            AddMapping("legacy", () => legacy);
        }
    }
}
