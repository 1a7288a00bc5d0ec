/// <summary>
/// New bucket.
/// </summary>
using System.Collections.Generic;

/// <summary>
/// Bucket for the ftue_ flags: it registers its seven key names, each mapped to this instance, and
/// overrides no server or legacy handling, so those come unchanged from BucketBase.
/// </summary>
public class BucketFtue : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_FTUE";
    public const string FTUE_SHOP_EXPLAINED = "ftue_shop_explained";
    public const string FTUE_HAS_CLICKED_ADVENTURE_MODE = "ftue_has_clicked_adventure_mode";
    public const string FTUE_HAS_CLICKED_RANKING = "ftue_has_clicked_ranking";
    public const string FTUE_CHALLENGE_MODE_EXPLAINED = "ftue_challenge_mode_explained";
    public const string FTUE_RANKING_EXPLAINED = "ftue_ranking_explained";
    public const string FTUE_COMPLETED_KEY = "ftue_completed";
    public const string FTUE_ROTATE_COMPLETED = "ftue_rotate_completed";
    public BucketFtue(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	/// <summary>
	/// Base keys are added first; any of these seven names already in the map makes Dictionary.Add
	/// throw, so the names must stay unique across all buckets.
	/// </summary>
	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);
        keyBucketDict.Add(FTUE_SHOP_EXPLAINED, this);
        keyBucketDict.Add(FTUE_HAS_CLICKED_ADVENTURE_MODE, this);
        keyBucketDict.Add(FTUE_HAS_CLICKED_RANKING, this);
        keyBucketDict.Add(FTUE_CHALLENGE_MODE_EXPLAINED, this);
        keyBucketDict.Add(FTUE_RANKING_EXPLAINED, this);
        keyBucketDict.Add(FTUE_COMPLETED_KEY, this);
        keyBucketDict.Add(FTUE_ROTATE_COMPLETED, this);
    }
}
