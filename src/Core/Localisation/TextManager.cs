using System.Collections.Generic;
using UnityEngine;

namespace Core.Localisation
{
    /// <summary>
    /// Texts by key from the Localisation table in Resources: one "Key&lt;TAB&gt;Text" a line, with \n
    /// written for a line break. A key with no text comes back as it is.
    /// </summary>
    public static class TextManager
    {
        private const string TABLE_NAME = "Localisation";

        private static Dictionary<string, string> s_texts;

        public static string Get(string key)
        {
            if (s_texts == null)
            {
                s_texts = Load();
            }

            string text;
            if (key != null && s_texts.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> texts = new Dictionary<string, string>();
            TextAsset table = Resources.Load<TextAsset>(TABLE_NAME);
            foreach (string line in table.text.Split('\n'))
            {
                int tab = line.IndexOf('\t');
                if (tab > 0)
                {
                    texts[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
                }
            }
            return texts;
        }
    }
}
