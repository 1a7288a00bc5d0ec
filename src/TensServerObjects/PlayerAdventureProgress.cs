/*
 * Maps the server's adventure-progress document fields current_level and facebook_id onto this
 * object, after the base document mappings.
 */
using System;
using System.Linq.Expressions;
using Evrario;

namespace TensServerObjects
{
    [Serializable]
    public class PlayerAdventureProgress : ServerObjectDocument
    {
        public int currentLevel;
        public string facebookId;

        public PlayerAdventureProgress()
        {
        }

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("current_level", () => this.currentLevel);
            AddMapping("facebook_id", () => this.facebookId);
        }
    }
}
