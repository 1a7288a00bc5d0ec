/*
 * A typed front for saved values. Every Get and Set overload, with or without a sub-key, goes
 * through the generic Get or Set. These ask the EvrarioSaveDataManager singleton for the bucket
 * that owns the key, then read or write the value there. Reads convert whatever object the bucket
 * holds to the requested type using the invariant culture, so a stored string "3" read by GetInt
 * gives 3. A value that cannot be converted reads as the default.
 */
using System;
using System.Globalization;
using Evrario;

namespace Core.Utils
{
    /// <summary>
    /// Reads and writes saved values by key, or by key and sub-key (stored as key + subKey, e.g.
    /// "highscore" and "-1" give "highscore-1"). Values live in the save manager's buckets and are
    /// persisted by it; a value missing or of another kind reads as the default.
    /// </summary>
    public static class SaveDataManager
    {
        public static int GetInt(string key, int defaultValue)
        {
            return Get(key, defaultValue);
        }

        /// <summary>
        /// Unlike GetInt(key, default), this overload's default is 0. Key and sub-key are joined
        /// with no separator, so ("a", "bc") and ("ab", "c") address the same slot "abc".
        /// </summary>
        public static int GetInt(string key, string subKey, int defaultValue = 0)
        {
            return Get(key + subKey, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static void SetInt(string key, string subKey, int value)
        {
            Set(key + subKey, value);
        }

        public static long GetLong(string key, long defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static long GetLong(string key, string subKey, long defaultValue)
        {
            return Get(key + subKey, defaultValue);
        }

        public static void SetLong(string key, long value)
        {
            Set(key, value);
        }

        public static void SetLong(string key, string subKey, long value)
        {
            Set(key + subKey, value);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Get(key, defaultValue);
        }

        public static float GetFloat(string key, string subKey, float defaultValue)
        {
            return Get(key + subKey, defaultValue);
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static void SetFloat(string key, string subKey, float value)
        {
            Set(key + subKey, value);
        }

        public static bool GetBool(string key, bool defaultValue = false)
        {
            return Get(key, defaultValue);
        }

        public static bool GetBool(string key, string subKey, bool defaultValue)
        {
            return Get(key + subKey, defaultValue);
        }

        public static void SetBool(string key, bool value)
        {
            Set(key, value);
        }

        public static void SetBool(string key, string subKey, bool value)
        {
            Set(key + subKey, value);
        }

        public static string GetString(string key, string defaultValue = null)
        {
            return Get(key, defaultValue);
        }

        public static string GetString(string key, string subKey, string defaultValue)
        {
            return Get(key + subKey, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }

        public static void SetString(string key, string subKey, string value)
        {
            Set(key + subKey, value);
        }

        public static void DeleteKey(string key)
        {
            Store().GetBucketForKey(key).DeleteKey(key);
        }

        private static EvrarioSaveDataManager Store()
        {
            return MonoSingleton<EvrarioSaveDataManager>.Instance;
        }

        private static T Get<T>(string key, T defaultValue)
        {
            // The bucket from GetBucketForKey is used without a null check, so every key passed
            // here needs a bucket that owns it.
            object value = Store().GetBucketForKey(key).GetValue(key);
            if (value == null)
            {
                return defaultValue;
            }
            try
            {
                // Examples: a stored long 5 read as int gives 5, and a stored bool true read as
                // int gives 1. A long above int.MaxValue throws OverflowException, so the default
                // comes back.
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException)
            {
                return defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            // The boxed value is stored as given; conversion happens only when it is read.
            Store().GetBucketForKey(key).SetValue(key, value);
        }
    }
}
