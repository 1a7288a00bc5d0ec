using System.Collections;
using UnityEngine;
using EvrarioObjects;

namespace Evrario
{
    /// <summary>
    /// Who the device plays as: the server's player id with the install, game and edition it was
    /// created for, kept in PlayerPrefs between runs.
    /// </summary>
    public class AuthDetails
    {
        private const string PREFS_PREFIX = "evrario_auth_";

        public string authGameId;
        public string authPlayerId;
        public string authInstallId;
        public string authGameEditionId;
        public string authGameEditionVersion;
        public string facebookAccessToken;

        /// <summary>
        /// False when no player id was saved, i.e. this install has no player yet.
        /// </summary>
        public bool LoadFromPlayerPreferences()
        {
            authPlayerId = PlayerPrefs.GetString(PREFS_PREFIX + "player_id", string.Empty);
            if (string.IsNullOrEmpty(authPlayerId))
            {
                return false;
            }
            authGameId = PlayerPrefs.GetString(PREFS_PREFIX + "game_id", authGameId);
            authInstallId = PlayerPrefs.GetString(PREFS_PREFIX + "install_id", authInstallId);
            authGameEditionId = PlayerPrefs.GetString(PREFS_PREFIX + "game_edition_id", authGameEditionId);
            facebookAccessToken = PlayerPrefs.GetString(PREFS_PREFIX + "facebook_access_token", string.Empty);
            return true;
        }

        public void SaveToPlayerPreferences()
        {
            PlayerPrefs.SetString(PREFS_PREFIX + "player_id", authPlayerId ?? string.Empty);
            PlayerPrefs.SetString(PREFS_PREFIX + "game_id", authGameId ?? string.Empty);
            PlayerPrefs.SetString(PREFS_PREFIX + "install_id", authInstallId ?? string.Empty);
            PlayerPrefs.SetString(PREFS_PREFIX + "game_edition_id", authGameEditionId ?? string.Empty);
            PlayerPrefs.SetString(PREFS_PREFIX + "facebook_access_token", facebookAccessToken ?? string.Empty);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Takes the player id from the first hit of a player answer (a new player, or the account
        /// a Facebook login belongs to) and saves it.
        /// </summary>
        public void SaveAuth(ResponseObjectHandler handler)
        {
            Player player = handler.GetHitFromIndex<Player>(0);
            if (player != null)
            {
                authPlayerId = player.objectID;
                SaveToPlayerPreferences();
            }
        }

        /// <summary>
        /// The identity sent with every request.
        /// </summary>
        public Hashtable ToArgs()
        {
            Hashtable args = new Hashtable();
            args["player_id"] = authPlayerId;
            args["install_id"] = authInstallId;
            args["game_id"] = authGameId;
            args["game_edition_id"] = authGameEditionId;
            args["game_edition_version"] = authGameEditionVersion;
            return args;
        }
    }
}
