using System;
using System.Collections;
using Core.Save;
using Core.Utils;
using Evrario.CustomObjectSerializer;
using Evrario.Utils;
using EvrarioObjects;
using UnityEngine;

namespace Evrario
{
    /// <summary>
    /// Holds the "game" settings document. At start it uses the copy fetched last time (or, on a
    /// first run, the defaults shipped in Resources/GameSettings), then fetches the server's and
    /// raises GameSettingsUpdated when it arrives.
    /// </summary>
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        private const string SETTINGS_FILE = "evrario_game_settings.json";
        private const string DEFAULT_SETTINGS_RESOURCE = "GameSettings";

        protected GameSettings m_gameSettings;

        protected override void Init()
        {
            base.Init();
            Initialize();

            string json = DataFile.Read(SETTINGS_FILE);
            if (json == null)
            {
                TextAsset defaults = Resources.Load<TextAsset>(DEFAULT_SETTINGS_RESOURCE);
                json = defaults != null ? defaults.text : null;
            }
            if (json != null)
            {
                Apply(HashtableJson.ParseObject(json));
            }

            Request request = new Request()
            {
                method = "GET",
                endpoint = "game"
            };
            MonoSingleton<Server>.Instance.QueueRequest(request, null, SettingsFailed, SettingsFetched, null, 0, null);
        }

        /// <summary>
        /// Creates the empty settings; its class is the one every later copy is built as.
        /// </summary>
        protected virtual void Initialize()
        {
            m_gameSettings = new GameSettings();
        }

        public GameSettings GetGameSettings()
        {
            return m_gameSettings;
        }

        private void Apply(Hashtable data)
        {
            GameSettings settings = (GameSettings)Activator.CreateInstance(m_gameSettings.GetType());
            settings.Deserialise(data);
            m_gameSettings = settings;
        }

        private void SettingsFetched(ResponseObjectHandler handler)
        {
            Hashtable data = handler.GetHitData(0);
            if (data == null)
            {
                Debug.LogWarning("GameSettingsManager: the server holds no game settings");
                return;
            }

            Apply(data);
            DataFile.Write(SETTINGS_FILE, HashtableJson.ToJson(data));
            EvrarioEvents.SendGameSettingsUpdatedEvent();
        }

        /// <summary>
        /// The settings in use stay; the next start asks again.
        /// </summary>
        private void SettingsFailed(Hashtable error)
        {
            Debug.LogWarning("GameSettingsManager: settings not fetched (code " + error["code"] + ")");
        }
    }
}
