/*
 * Holds the Facebook login, ban and last info update stamp values and registers those three key
 * names under this bucket in the shared key map, where Dictionary.Add rejects a name registered
 * twice.
 */
using System.Collections.Generic;

public class BucketFacebook : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_FACEBOOK";
	public const string FB_LOGGED_IN_KEY = "fb_logged_in";
	public const string FB_BANNED_KEY = "fb_banned";
    public const string FB_LAST_INFO_UPDATE_STAMP = "fb_last_info_stamp";
    public BucketFacebook(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);

		keyBucketDict.Add (FB_LOGGED_IN_KEY, this);
		keyBucketDict.Add (FB_BANNED_KEY, this);
        keyBucketDict.Add(FB_LAST_INFO_UPDATE_STAMP, this);
    }}
