/*
 * A save bucket keyed BUCKET_SUBSCRIPTIONS that, besides the base class's keys, also owns the
 * subscription popup's last-shown-day key.
 */
using System.Collections.Generic;

/// <summary>
/// Saves and merges the subscription offer's keys.
/// </summary>
public class BucketSubscriptions : BucketBase
{
    private const string BUCKET_KEY = "BUCKET_SUBSCRIPTIONS";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        // Dictionary.Add throws if another bucket already claimed this key.
        keyBucketDict.Add(Core.PopUpSubscription.LAST_SHOWN_DAY_KEY, this);
    }
}
