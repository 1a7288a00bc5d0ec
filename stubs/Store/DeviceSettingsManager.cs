// Stand-in for the device's settings service (Core.Utils.DeviceSettingsManager, DeviceSettings): language and country come from this machine's culture; the storage permission is granted when asked for.
using System;
using System.Globalization;
using UnityEngine;

namespace Core.Utils
{
    public static class DeviceSettings
    {
        public static event Action<string> RecievedCountryCodeNetwork;

        public static void SendRecievedCountryCodeNetwork(string code)
        {
            if (RecievedCountryCodeNetwork != null)
            {
                RecievedCountryCodeNetwork(code);
            }
        }
    }

    public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
    {
        /// <summary>
        /// The platform's answers, as the manager hands them out.
        /// </summary>
        public class PlatformSettings
        {
            private bool m_hasStoragePermission;

            public string GetLanguageCode()
            {
                return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
            }

            /// <summary>
            /// The network answers with the country of this machine's region, through DeviceSettings.
            /// </summary>
            public void RequestCountryCodeFromNetwork()
            {
                string code = RegionInfo.CurrentRegion.TwoLetterISORegionName;
                Debug.Log("DeviceSettings: country code " + code);
                DeviceSettings.SendRecievedCountryCodeNetwork(code);
            }

            public bool HasStoragePermission()
            {
                return m_hasStoragePermission;
            }

            public void RequestStoragePermision(string title, string body, string okay)
            {
                Debug.Log("DeviceSettings: storage permission asked (" + title + ") and granted");
                m_hasStoragePermission = true;
            }
        }

        public PlatformSettings Settings { get; private set; } = new PlatformSettings();
    }
}
