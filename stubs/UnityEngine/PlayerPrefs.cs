// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, kept in a JSON file under
// Application.persistentDataPath; SceneManager (no scenes exist, so loading one only logs).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, JToken> s_values = new Dictionary<string, JToken>();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Load()
        {
            s_values = File.Exists(FilePath)
                ? JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(FilePath))
                : new Dictionary<string, JToken>();
        }

        /// <summary>Writes the file (the engine also does this when the game quits).</summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(s_values, Formatting.Indented));
        }

        public static void DeleteAll()
        {
            s_values.Clear();
        }

        public static void SetInt(string key, int value)
        {
            s_values[key] = value;
        }

        public static void SetString(string key, string value)
        {
            s_values[key] = value;
        }

        /// <summary>The stored int; a stored float or string reads as the default, as in the engine.</summary>
        public static int GetInt(string key, int defaultValue = 0)
        {
            return s_values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return s_values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? (string)v : defaultValue;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>No scenes exist here: loading one only logs.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Debug.Log("SceneManager.LoadScene " + sceneName);
        }
    }
}
