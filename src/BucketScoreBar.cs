/*
 * Holds score, star, play count and timing values, registers their key names, and folds suffixed
 * legacy keys back onto their prefixes. When server data arrives, it raises local highscore,
 * maxStars and games_played values to the server's wherever the server's are higher. It does this
 * through an override of CompareKeysGreater that also posts the highscore-1 value to the Facebook
 * leaderboard and raises a high score event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Facebook;

public class BucketScoreBar : BucketBase {
	private const string BUCKET_KEY = "BUCKET_SCORE_BAR";
	public const string GAMES_PLAYED_KEY = "games_played";
	public const string HIGHSCORE_KEY = "highscore";
	public const string MAXSTARS_KEY = "maxStars";
	public const string SCORE_BAR_PREFS_KEY = "temp_score";
	public const string SCORE_BAR_TENS_PREFS_KEY = "temp_tens";
	public const string TIME_STAMP_STARTED_KEY = "time_stamp_started";
	public const string GAME_TIME_KEY = "game_time";
    public const string TIMES_BEATEN_KEY = "times_beaten_highscore";
    public const string COINS_EARNED = "coins_earned";
    public const string CHALLENGES_BEATEN = "challenges_beaten";
    public BucketScoreBar(){}
	public override string GetBucketKey () {
		return BUCKET_KEY;
	}
	public override void AddKeys (Dictionary<string, BucketBase> keyBucketDict) {
		base.AddKeys (keyBucketDict);
		keyBucketDict.Add (GAMES_PLAYED_KEY, this);
		keyBucketDict.Add (HIGHSCORE_KEY, this);
		keyBucketDict.Add (MAXSTARS_KEY, this);
		keyBucketDict.Add (SCORE_BAR_PREFS_KEY, this);
		keyBucketDict.Add (SCORE_BAR_TENS_PREFS_KEY, this);
		keyBucketDict.Add (TIME_STAMP_STARTED_KEY, this);
        keyBucketDict.Add(GAME_TIME_KEY, this);
        keyBucketDict.Add(TIMES_BEATEN_KEY, this);
		keyBucketDict.Add(CHALLENGES_BEATEN, this);
	}
	/// <summary>
	/// Checks run in order and return the first matching prefix; for example, "highscore-1" and
	/// "highscore7" both return "highscore".
	/// </summary>
	public override string CutLegacyKey(string fullKey) {
		if(fullKey.StartsWith(HIGHSCORE_KEY)) {
			return HIGHSCORE_KEY;
		}
        if (fullKey.StartsWith(MAXSTARS_KEY)) {
            return MAXSTARS_KEY;
        }
        if (fullKey.StartsWith(SCORE_BAR_PREFS_KEY)) {
			return SCORE_BAR_PREFS_KEY;
		}
		if(fullKey.StartsWith(SCORE_BAR_TENS_PREFS_KEY)) {
			return SCORE_BAR_TENS_PREFS_KEY;
		}
        if (fullKey.StartsWith(TIME_STAMP_STARTED_KEY)) {
            return TIME_STAMP_STARTED_KEY;
        }
        if (fullKey.StartsWith(GAME_TIME_KEY)) {
            return GAME_TIME_KEY;
        }
        return base.CutLegacyKey(fullKey);
    }
	public override void HandleLegacyServerData (Hashtable data) {
		HandleServerData(data);
	}
	public override void HandleBucketServerData (Hashtable data) {
		base.HandleBucketServerData (data);
		HandleServerData(data);
	}
	private void HandleServerData(Hashtable data) {
		CompareKeysGreater (data, HIGHSCORE_KEY, "-1");
        CompareKeysGreater(data, HIGHSCORE_KEY, "-2");

        CompareKeysGreater (data, GAMES_PLAYED_KEY);

		// level_unlocked is read from the server data, not local data, and must be a boxed int;
		// when it is absent the per-level loop is skipped. Example: 3 compares maxStars0..2 and
		// highscore0..2.
		int numLevelsUnlocked = data.ContainsKey (BucketGamePlay.LEVEL_UNLOCKED_KEY) ? (int)data [BucketGamePlay.LEVEL_UNLOCKED_KEY] : 0;
		for (int i = 0; i < numLevelsUnlocked; i++) {
			//if value doesn't exist on the server, use what we have locally
			CompareKeysGreater (data, MAXSTARS_KEY, i.ToString ());
			CompareKeysGreater (data, HIGHSCORE_KEY, i.ToString ());
		}
	}

	/// <summary>
	/// Changes nothing unless both sides hold the key and the server value is strictly higher.
	/// Example: server highscore-1 of 500 against local 300 stores 500, posts it to the leaderboard
	/// when logged in and sends the update event; a local 700 or a missing local value leaves
	/// everything as is.
	/// </summary>
	protected override void CompareKeysGreater (Hashtable serverData, string param, string append = "") {
		string key = param + append;
		if (serverData.ContainsKey (key) && m_data.ContainsKey (key) && (int) serverData [key] > (int) m_data [key]) {
			SetValue (key, serverData [key]);

			if (param == HIGHSCORE_KEY && append == "-1") {
				int score = (int)m_data [key];

				if (FacebookHelper.IsLoggedIn ()) {
					FacebookHelper.PostLeaderboardScore (score, null);
				}


				TensSaveManager.SendHighScoreUpdatedEvent (score);
			}
		}
	}
}
