/*
 * Holds dice tray save values, registers its three key names with the shared key-to-bucket map,
 * and folds per-slot legacy keys back onto their prefixes.
 */
using System.Collections.Generic;

public class BucketDiceTray : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_DICE_TRAY";
	public const string TRAY_PREFS_KEY = "tray_state_";
	public const string TRAY_SAVED_KEY = "tray_saved_";
    public const string NUM_ROTATES_USED = "num_rotates_used";
    public BucketDiceTray(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);

		keyBucketDict.Add (TRAY_PREFS_KEY, this);
		keyBucketDict.Add (TRAY_SAVED_KEY, this);
        keyBucketDict.Add(NUM_ROTATES_USED, this);
    }
	/// <summary>
	/// Example: "tray_saved_2" returns "tray_saved_"; a key starting with neither prefix goes to
	/// the base rule.
	/// </summary>
	public override string CutLegacyKey(string fullKey)
	{
		if(fullKey.StartsWith(TRAY_PREFS_KEY)) {
			return TRAY_PREFS_KEY;
		}
		if(fullKey.StartsWith(TRAY_SAVED_KEY)) {
			return TRAY_SAVED_KEY;
		}

		return base.CutLegacyKey (fullKey);
	}
}
