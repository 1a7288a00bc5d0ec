/*
 * Sends typed save reads and writes to one of two stores, chosen at each call. When LevelManager
 * reports a level number of zero or more, values go to an in-memory Hashtable that lasts only for
 * the process and is emptied by ResetForNewGame. Otherwise they pass straight through to
 * SaveDataManager. In the in-memory branch the sub-key overloads join key and subKey into one
 * string, and reads unbox the stored object, so a key must be read back with the type it was
 * written with. The undo coin-cost index is the exception: it always goes to SaveDataManager, and
 * the mode only picks which of two keys is used.
 */
using System.Collections;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using Core.Analytics;

public static class GamePlaySaveManager
{
	//Only endless should be saved at this point, adventure is saved elsewhere
	private static Hashtable s_hashtableChallengeData = new Hashtable();

    /// <summary>
    /// Empties only the in-memory values; SaveDataManager data, including the undo cost index, is
    /// left as it is.
    /// </summary>
    public static void ResetForNewGame()
    {
        s_hashtableChallengeData.Clear();
    }
    
	/// <summary>
	/// Level 0 or higher counts as challenge, and any negative number, e.g. -1, takes the
	/// SaveDataManager path. Every accessor rechecks this at call time, so a value written in one
	/// mode is not visible from the other.
	/// </summary>
	private static bool IsChallenge()
	{
		return LevelManager.Instance.GetLevelNumber() >= 0;
	}

	public static void SetString(string key, string toValue)
	{
		if (IsChallenge())
		{
			SetValue(key, toValue);
		} else
		{
			SaveDataManager.SetString(key, toValue);
		}
		
	}
	
	public static void SetString(string key, string subKey, string toValue)
	{
		if (IsChallenge())
		{
			// This is plain concatenation, so key "a" with subKey "bc" and key "ab" with subKey
			// "c" both give "abc" and share one slot.
			string fullKey = key+subKey;
			SetValue(fullKey, toValue);
		} else
		{
			SaveDataManager.SetString(key, subKey, toValue);
		}	
	}
	
	public static void SetInt(string key, int toValue)
	{
		if (IsChallenge())
		{
			SetValue(key, toValue);
		} else
		{
			SaveDataManager.SetInt(key, toValue);
		}
		
	}
	
	public static void SetInt(string key, string subKey, int toValue)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			SetValue(fullKey, toValue);
		} else
		{
			SaveDataManager.SetInt(key, subKey, toValue);
		}
	}
	 
	public static void SetLong(string key, long toValue)
	{
		if (IsChallenge())
		{
			SetValue(key, toValue);
		} else
		{
			SaveDataManager.SetLong(key, toValue);
		}
		
	}

	public static void SetLong(string key, string subKey, long toValue)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			SetValue(fullKey, toValue);
		} else
		{
			SaveDataManager.SetLong(key, subKey, toValue);
		}
	}
	
	public static void SetFloat(string key, float toValue)
	{
		if (IsChallenge())
		{
			SetValue(key, toValue);
		} else
		{
			SaveDataManager.SetFloat(key, toValue);
		}
	}
	
	public static void SetFloat(string key, string subKey, float toValue)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			SetValue(fullKey, toValue);
		} else
		{
			SaveDataManager.SetFloat(key, subKey, toValue);
		}
	}
	
	public static void SetBool(string key, bool toValue)
	{
		if (IsChallenge())
		{
			SetValue(key, toValue);
		} else
		{
			SaveDataManager.SetBool(key, toValue);
		}
	}
	
	public static void SetBool(string key, string subKey, bool toValue)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			SetValue(fullKey, toValue);
		} else
		{
			SaveDataManager.SetBool(key, subKey, toValue);
		}
	}

	/// <summary>
	/// Hashtable.Add throws on a duplicate key, so an existing entry is overwritten through the
	/// indexer instead.
	/// </summary>
	private static void SetValue(string fullKey, System.Object toValue)
	{
		if (s_hashtableChallengeData.ContainsKey(fullKey))
		{
			s_hashtableChallengeData[fullKey] = toValue;
		} else
		{
			s_hashtableChallengeData.Add(fullKey, toValue);
		}
	}

	/// <summary>
	/// Returns the stored object as it is, so a key stored as null gives null, not the default.
	/// </summary>
	private static System.Object GetValue(string fullKey, System.Object defaultValue)
	{
		if (s_hashtableChallengeData.ContainsKey(fullKey))
		{
			return s_hashtableChallengeData[fullKey];
		} 
		else
		{
			return defaultValue;
		}
	}

	public static long GetLong(string key, long defaultValue = 0)
	{
		if (IsChallenge())
		{
			// The cast unboxes, so it throws InvalidCastException if the key holds another type,
			// such as an int written by SetInt. The default is boxed as long, so it always casts.
			return (long)GetValue(key, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetLong(key, defaultValue);
		}
	}
	
	public static long GetLong(string key, string subKey, long defaultValue = 0)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			return (long)GetValue(fullKey, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetLong(key, subKey, defaultValue);
		}
	}
	
	public static bool GetBool(string key, bool defaultValue = false)
	{
		if (IsChallenge())
		{
			return (bool)GetValue(key, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetBool(key, defaultValue);
		}
	}
	
	public static bool GetBool(string key, string subKey, bool defaultValue = false)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			return (bool)GetValue(fullKey, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetBool(key, subKey, defaultValue);
		}
	}	
	
	public static float GetFloat(string key, float defaultValue = 0)
	{
		if (IsChallenge())
		{
			return (float)GetValue(key, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetFloat(key, defaultValue);
		}
	}
	
	public static float GetFloat(string key, string subKey, float defaultValue = 0)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			return (float)GetValue(fullKey, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetFloat(key, subKey, defaultValue);
		}
	}
	
	public static string GetString(string key, string defaultValue)
	{
		if (IsChallenge())
		{
			// A stored non-string value makes this cast throw, while a missing key returns
			// defaultValue unchanged, which may be null.
			return (string)GetValue(key, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetString(key, defaultValue);
		}
	}
	
	public static string GetString(string key, string subKey, string defaultValue)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			return (string)GetValue(fullKey, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetString(key, subKey, defaultValue);
		}
	}

	public static int GetInt(string key, int defaultValue = 0)
	{
		if (IsChallenge())
		{
			return (int)GetValue(key, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetInt(key, defaultValue);
		}
	}
	
	public static int GetInt(string key, string subKey, int defaultValue = 0)
	{
		if (IsChallenge())
		{
			string fullKey = key+subKey;
			return (int)GetValue(fullKey, defaultValue);
		} 
		else
		{
			return SaveDataManager.GetInt(key, subKey, defaultValue);
		}
	}
	
	/// <summary>
	/// Both branches persist through SaveDataManager, so challenge and endless each keep their own
	/// undo price step across sessions.
	/// </summary>
	public static int GetUndoCoinCostIndex()
	{
		if (IsChallenge())
		{
			return SaveDataManager.GetInt("undo_coin_cost_index_adventure", 0);
		}
		else
		{
			return SaveDataManager.GetInt("undo_coin_cost_index_endless", 0);
		}
	}

	/// <summary>
	/// Uses the same key choice as GetUndoCoinCostIndex, so a read in the same mode returns this
	/// index.
	/// </summary>
	public static void SetUndoCoinCostIndex(int index)
	{
		if (IsChallenge())
		{
			SaveDataManager.SetInt("undo_coin_cost_index_adventure", index);
		}
		else
		{
			SaveDataManager.SetInt("undo_coin_cost_index_endless", index);
		}
	}
}
