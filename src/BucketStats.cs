/// <summary>
/// New bucket.
/// </summary>
using System.Collections.Generic;
using Core.Utils;
using Evrario;

public class BucketStats : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_STATS";
    public const string SESSIONS_PLAYED = "sessions_played";
    public const string SESSIONS_PLAYED_THIS_VERSION = "sessions_played_this_version";
    public BucketStats(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);
        keyBucketDict.Add(SESSIONS_PLAYED, this);
        keyBucketDict.Add(SESSIONS_PLAYED_THIS_VERSION, this);
    }

	/// <summary>
	/// After the base load, and only when local data exists and the Server singleton reports a new
	/// version, sessions_played_this_version is reset to 0 through SetValue, while sessions_played
	/// carries over across versions.
	/// </summary>
	protected override void ProcessDataFromDisk()
	{
		base.ProcessDataFromDisk();

		if (m_data != null)
		{
			if (MonoSingleton<Server>.Instance.IsNewVersion)
			{
                SetValue(SESSIONS_PLAYED_THIS_VERSION, 0);
            }
		}
	}
}
