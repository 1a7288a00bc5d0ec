/*
 * Holds the shuffle and valentine introduction flags and registers both key names under this
 * bucket in the shared key map, with no legacy or server handling of its own.
 */
using System.Collections.Generic;

public class BucketNewFeatures : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_NEW_FEATURES";
    public const string SHUFFLE_INTRODUCTION = "shuffle_introduction";
    public const string VALENTINE_INTRODUCTION = "valentine_introduction";
    public BucketNewFeatures(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);
		keyBucketDict.Add (SHUFFLE_INTRODUCTION, this);
        keyBucketDict.Add(VALENTINE_INTRODUCTION, this);
    }
}
