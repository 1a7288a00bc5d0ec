/*
 * Holds the seasonal competition save values, registers their ten key names with the shared
 * key-to-bucket map, removes leftover halloween_ keys from local data, and merges competition
 * state from the server. Both the legacy and the per-bucket server entry points feed the same
 * private HandleServerData; only the per-bucket entry runs the base handler first. The merge
 * overwrites local values instead of comparing them, and only when the server sends the
 * competition id, team id and team type together.
 */
using System.Collections.Generic;
using System.Collections;

public class BucketCompetition : BucketBase
{
	private const string BUCKET_KEY = "BUCKET_COMPETITION";

    public const string SEASON_COMPETITION_SEEN_EXPLANATION = "xmas_seen_explanation";
    public const string SEASON_COMPETITION_ACKNOWLEDGED = "xmas_acknowledged";
    public const string SEASON_COMPETITION_TEAM_ID = "xmas_team_id";
    public const string SEASON_COMPETITION_TEAM_TYPE = "xmas_team_type";
    public const string SEASON_COMPETITION_ID = "xmas_competition_id";
    public const string SEASON_COMPETITION_SEEN_RESULTS = "xmas_competition_seen_results";
    public const string SEASON_COMPETITION_PERSONAL_PROGRESS = "xmas_competition_personal_progress";
    public const string SEASON_COMPETITION_ACTIVE = "xmas_competition_active";
    public const string SEASON_COMPETITION_SESSIONS_SINCE_STATS = "xmas_competition_sessions_since_stats";
    public const string SEASON_COMPETITION_DAYS_REMAINING_ON_JOIN = "xmas_competition_days_remaining_on_join";
    public BucketCompetition(){}
	public override string GetBucketKey()
	{
		return BUCKET_KEY;
	}

	/// <summary>
	/// Each name maps to this bucket so a lookup of that key resolves here; Dictionary.Add throws
	/// ArgumentException if any of these names is already in the map.
	/// </summary>
	public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
	{
		base.AddKeys (keyBucketDict);

        keyBucketDict.Add(SEASON_COMPETITION_SEEN_EXPLANATION, this);
        keyBucketDict.Add(SEASON_COMPETITION_ACKNOWLEDGED, this);
        keyBucketDict.Add(SEASON_COMPETITION_TEAM_ID, this);
        keyBucketDict.Add(SEASON_COMPETITION_TEAM_TYPE, this);
        keyBucketDict.Add(SEASON_COMPETITION_ID, this);
        keyBucketDict.Add(SEASON_COMPETITION_SEEN_RESULTS, this);
        keyBucketDict.Add(SEASON_COMPETITION_PERSONAL_PROGRESS, this);
        keyBucketDict.Add(SEASON_COMPETITION_ACTIVE, this);
        keyBucketDict.Add(SEASON_COMPETITION_SESSIONS_SINCE_STATS, this);
        keyBucketDict.Add(SEASON_COMPETITION_DAYS_REMAINING_ON_JOIN, this);
    }


    /// <summary>
    /// Base cleanup runs before the removals; only these five exact halloween_ names are deleted,
    /// and every xmas_ key is left alone.
    /// </summary>
    public override void RemoveAnyOldKeys()
    {
        // remove old halloween competition keys
        base.RemoveAnyOldKeys();

        if (m_data.ContainsKey("halloween_seen_explanation"))
        {
            m_data.Remove("halloween_seen_explanation");
        }

        if (m_data.ContainsKey("halloween_acknowledged"))
        {
            m_data.Remove("halloween_acknowledged");
        }

        if (m_data.ContainsKey("halloween_team_id"))
        {
            m_data.Remove("halloween_team_id");
        }

        if (m_data.ContainsKey("halloween_team_type"))
        {
            m_data.Remove("halloween_team_type");
        }

        if (m_data.ContainsKey("halloween_competition_id"))
        {
            m_data.Remove("halloween_competition_id");
        }
    }

    /// <summary>
    /// Unlike HandleBucketServerData, this path skips the base handler and goes straight to the
    /// shared merge.
    /// </summary>
    public override void HandleLegacyServerData(Hashtable data)
    {
        HandleServerData(data);
    }

    public override void HandleBucketServerData(Hashtable data)
    {
        base.HandleBucketServerData(data);
        HandleServerData(data);
    }

    /// <summary>
    /// Example: server data with id, team id and team type but no acknowledged flag replaces those
    /// three locally and keeps the local acknowledged value; if any one of the three is missing,
    /// nothing is copied. Seen results, personal progress, active, sessions since stats and days
    /// remaining are never taken from the server here.
    /// </summary>
    private void HandleServerData(Hashtable data)
    {
        // If we loaded a key from the server, we already acknowledged any complete season, so overwrite our local data
        if (data.ContainsKey(SEASON_COMPETITION_ID) && data.ContainsKey(SEASON_COMPETITION_TEAM_ID) && data.ContainsKey(SEASON_COMPETITION_TEAM_TYPE))
        {
            m_data[SEASON_COMPETITION_ID] = data[SEASON_COMPETITION_ID];
            m_data[SEASON_COMPETITION_TEAM_ID] = data[SEASON_COMPETITION_TEAM_ID];
            m_data[SEASON_COMPETITION_TEAM_TYPE] = data[SEASON_COMPETITION_TEAM_TYPE];

            if (data.ContainsKey(SEASON_COMPETITION_ACKNOWLEDGED))
            {
                m_data[SEASON_COMPETITION_ACKNOWLEDGED] = data[SEASON_COMPETITION_ACKNOWLEDGED];
            }

            if (data.ContainsKey(SEASON_COMPETITION_SEEN_EXPLANATION))
            {
                m_data[SEASON_COMPETITION_SEEN_EXPLANATION] = data[SEASON_COMPETITION_SEEN_EXPLANATION];
            }
        }
    }
}
