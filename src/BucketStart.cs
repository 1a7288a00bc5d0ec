/// <summary>
/// New bucket.
/// </summary>
using System.Collections.Generic;

/// <summary>
/// Bucket for the deduct_life_on_boot and seen_spend_coins_popup values; it only registers these
/// two names in the shared key map and keeps the inherited legacy and server handling.
/// </summary>
public class BucketStart : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_START";
    public const string DEDUCT_LIFE_ON_BOOT = "deduct_life_on_boot";
    public const string SEEN_SPEND_COINS_POPUP = "seen_spend_coins_popup";
    public BucketStart(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);
        keyBucketDict.Add(DEDUCT_LIFE_ON_BOOT, this);
		keyBucketDict.Add (SEEN_SPEND_COINS_POPUP, this);
    }
}
