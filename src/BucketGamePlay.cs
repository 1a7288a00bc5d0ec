/*
 * Holds level progress and first-use flags and registers their key names with the shared key map.
 * On either server load path it runs the base handler, then compares level_unlocked between server
 * and local data.
 */
using System.Collections;
using System.Collections.Generic;

public class BucketGamePlay : BucketBase {
	private const string BUCKET_KEY = "BUCKET_GAME_PLAY";
	public const string LEVEL_UNLOCKED_KEY = "level_unlocked";
	public const string LEVEL_PLAYED_KEY = "level_played";
	public const string FIRST_UNDO_KEY = "first_undo";
    public const string FIRST_SHUFFLE_KEY = "first_shuffle";
    public const string VIDEO_OFFERED_KEY = "video_offered";
        public const string EXPERT_VIDEO_OFFERED_KEY = "expert_video_offered_key";
        public const string FREE_UNDO_KEY = "free_undo_key";
        public const string ROTATE_PRESSED = "rotate_pressed";
        public BucketGamePlay(){}
	public override string GetBucketKey () {
		return BUCKET_KEY;
	}
	public override void AddKeys (Dictionary<string, BucketBase> keyBucketDict) {
		base.AddKeys (keyBucketDict);

		keyBucketDict.Add (LEVEL_UNLOCKED_KEY, this);
		keyBucketDict.Add (LEVEL_PLAYED_KEY, this);
		keyBucketDict.Add (FIRST_UNDO_KEY, this);
        keyBucketDict.Add(VIDEO_OFFERED_KEY, this);
		    keyBucketDict.Add(EXPERT_VIDEO_OFFERED_KEY, this);
		    keyBucketDict.Add(FREE_UNDO_KEY, this);
            keyBucketDict.Add(ROTATE_PRESSED, this);
		}
	/// <summary>
	/// Both entry points call their own base handler before the shared comparison, so base
	/// processing of the data always happens first.
	/// </summary>
	public override void HandleLegacyServerData (Hashtable data) {
		base.HandleLegacyServerData (data);
		HandleServerData (data);
	}
	public override void HandleBucketServerData (Hashtable data) {
		base.HandleBucketServerData (data);
		HandleServerData (data);
	}
	/// <summary>
	/// Only level_unlocked is reconciled here, through the inherited CompareKeysGreater with no
	/// suffix; level_played and the flags are left to the base handlers.
	/// </summary>
	private void HandleServerData (Hashtable data) {
		CompareKeysGreater (data, LEVEL_UNLOCKED_KEY);
	}
}
