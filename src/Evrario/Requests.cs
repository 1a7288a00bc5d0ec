using System;
using System.Collections;
using Core.Utils;
using Evrario;

namespace EvrarioRequests
{
    /// <summary>
    /// Options of a request: the cache timeout (seconds) and request group go to the queue;
    /// subclasses add their arguments in UpdateArgs after calling the base.
    /// </summary>
    public class BaseOptions
    {
        public int cacheTimeOut;
        public string requestGroupId;

        /// <summary>
        /// The base options carry no server arguments of their own.
        /// </summary>
        public virtual void UpdateArgs(Hashtable args)
        {
        }
    }

    /// <summary>
    /// Base of the game's request wrappers: requests made for an owner behaviour go in its request
    /// group, so they are dropped when the owner goes away.
    /// </summary>
    public class BaseServer
    {
        private readonly RequestBaseBehaviour m_owner;

        public BaseServer(RequestBaseBehaviour owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Null without a (living) owner: such requests belong to no group.
        /// </summary>
        public string GetRequestGroup()
        {
            return m_owner != null ? m_owner.GetRequestGroupId() : null;
        }
    }

    /// <summary>
    /// Player account requests: Facebook sign-in and profile updates.
    /// </summary>
    public static class Users
    {
        /// <summary>
        /// Asks which player a Facebook account belongs to. The answer's first hit is that
        /// player; code 401 means the account belongs to no player yet.
        /// </summary>
        public static void FacebookaAuthenticate(FBAuthOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request()
            {
                method = "POST",
                endpoint = "users/facebook-authenticate"
            };
            options.UpdateArgs(request.requestData.args);
            MonoSingleton<Server>.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
        }

        /// <summary>
        /// Updates the signed-in player with the options' non-null values; the answer's first hit
        /// is the updated player.
        /// </summary>
        public static void UpdateUser(UpdateOptions options, Action<Hashtable> errorCallback, Action<ResponseObjectHandler> successCallback, Action<ResponseObjectHandler> cacheCallback)
        {
            Request request = new Request()
            {
                method = "PUT",
                endpoint = "players",
                uriObject = MonoSingleton<Server>.Instance.GetAuthPlayer().authPlayerId
            };
            options.UpdateArgs(request.requestData.args);
            MonoSingleton<Server>.Instance.QueueRequest(request, options.requestGroupId, errorCallback, successCallback, cacheCallback, options.cacheTimeOut, null);
        }

        private static void AddIfSet(Hashtable args, string key, string value)
        {
            if (value != null)
            {
                args.Add(key, value);
            }
        }

        public class FBAuthOptions : BaseOptions
        {
            private readonly string[] m_values;
            private static readonly string[] KEYS = { "player_id", "facebook_id", "facebook_business_id", "facebook_access_token", "install_id", "language", "game_id", "game_edition_id", "game_edition_version" };

            public FBAuthOptions(string playerId, string facebookId, string facebookBusinessId, string facebookAccessToken, string installId, string language, string gameId, string gameEditionId, string gameEditionVersion)
            {
                m_values = new string[] { playerId, facebookId, facebookBusinessId, facebookAccessToken, installId, language, gameId, gameEditionId, gameEditionVersion };
            }

            public override void UpdateArgs(Hashtable args)
            {
                base.UpdateArgs(args);
                for (int i = 0; i < KEYS.Length; i++)
                {
                    AddIfSet(args, KEYS[i], m_values[i]);
                }
            }
        }

        public class UpdateOptions : BaseOptions
        {
            private readonly string[] m_values;
            private static readonly string[] KEYS = { "email", "facebook_access_token", "facebook_business_id", "name", "facebook_id", "gender", "age_range", "language" };

            public UpdateOptions(string email, string facebookAccessToken, string facebookBusinessId, string name, string facebookId, string gender, string ageRange, string language)
            {
                m_values = new string[] { email, facebookAccessToken, facebookBusinessId, name, facebookId, gender, ageRange, language };
            }

            public override void UpdateArgs(Hashtable args)
            {
                base.UpdateArgs(args);
                for (int i = 0; i < KEYS.Length; i++)
                {
                    AddIfSet(args, KEYS[i], m_values[i]);
                }
            }
        }
    }
}
