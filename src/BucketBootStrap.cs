/// <summary>
/// Bucket bootstrap.
/// </summary>
using System.Collections.Generic;

/// <summary>
/// Registers the save_version and first_no_ads_version_key names under this bucket; because the
/// shared map is filled with Dictionary.Add, a name already registered by another bucket throws
/// ArgumentException.
/// </summary>
public class BucketBootStrap : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_BOOT_STRAP";
    public const string SAVE_VERSION_KEY = "save_version";
    public const string NO_ADS_VERSION_KEY = "first_no_ads_version_key";
	public BucketBootStrap(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(SAVE_VERSION_KEY, this);
        keyBucketDict.Add(NO_ADS_VERSION_KEY, this);
    }
}
