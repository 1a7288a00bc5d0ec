/*
 * Maps a server document's facebook_friend_ids onto a string array, after the base document
 * mappings.
 */
using System;
using System.Linq.Expressions;
using Evrario;

namespace TensServerObjects
{
    [Serializable]
    public class PlayerFriendCollection : ServerObjectDocument
    {
        public string[] facebookFriendIds;

        public PlayerFriendCollection()
        {
        }

        protected override void AddMappings()
        {
            base.AddMappings();
            AddMapping("facebook_friend_ids", () => this.facebookFriendIds);
        }
    }
}
