/*
 * Holds board state, undo and coin cost index save values, registers six key names with the shared
 * map, and maps per-level legacy keys back to their prefixes. After data loads from disk, each
 * grid_state key whose next character is not a minus sign is marked to be ignored on server load,
 * and every key in that ignore list is then deleted.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class BucketGridCreator : BucketBase {
	private const string BUCKET_KEY = "BUCKET_GRID_CREATOR";
	public const string GRID_STATE_PREFS_KEY = "grid_state";
    public const string UNDO_KEY = "current_undo";
    public const string GAME_IN_PROGRESS_KEY = "game_in_progress_key";
    public const string WAS_SET_THIS_TURN_KEY = "was_set_this_turn_key";
    public const string UNDO_COIN_COST_INDEX_ENDLESS = "undo_coin_cost_index_endless";
    public const string UNDO_COIN_COST_INDEX_ADVENTURE = "undo_coin_cost_index_adventure";
    public const string SHUFFLE_COIN_COST_INDEX = "shuffle_coin_cost_index";
    
    public BucketGridCreator(){}
	public override string GetBucketKey () {
		return BUCKET_KEY;
	}
	public override void AddKeys (Dictionary<string, BucketBase> keyBucketDict) {
		base.AddKeys (keyBucketDict);
        keyBucketDict.Add (GRID_STATE_PREFS_KEY, this);
        keyBucketDict.Add(UNDO_KEY, this);
        keyBucketDict.Add(GAME_IN_PROGRESS_KEY, this);
        keyBucketDict.Add(WAS_SET_THIS_TURN_KEY, this);
        keyBucketDict.Add(UNDO_COIN_COST_INDEX_ENDLESS, this);
        keyBucketDict.Add(UNDO_COIN_COST_INDEX_ADVENTURE, this);
	}

	public override string CutLegacyKey(string fullKey) {
		if(fullKey.StartsWith(GRID_STATE_PREFS_KEY)) {
			return GRID_STATE_PREFS_KEY;
        }
        if (fullKey.StartsWith(UNDO_KEY)) {
            return UNDO_KEY;
        }
        return base.CutLegacyKey(fullKey);
    }

	protected override void ProcessDataFromDisk() {
		base.ProcessDataFromDisk();
		
		if(m_data != null) {
			foreach(DictionaryEntry kvp in m_data) {
				string key = (string) kvp.Key;
				
				if(key.StartsWith(GRID_STATE_PREFS_KEY)) {
					// Only the first character after the prefix is read: "grid_state12" gives "1"
					// and is marked, while "grid_state-1" gives "-" and is kept.
					string levelNumStr = key.Substring(GRID_STATE_PREFS_KEY.Length, 1);
                    
					if(levelNumStr != "-" && !m_keysToIgnoreOnServerLoad.Contains(key)) {
						m_keysToIgnoreOnServerLoad.Add(key);
					}
				}
			}
		}
        // Deleting in a second loop keeps m_data unchanged while it is enumerated; this also
        // covers keys the base step put in the list and runs even when m_data is null.
        foreach (string key in m_keysToIgnoreOnServerLoad) {
            DeleteKey(key);
        }
	}
}
