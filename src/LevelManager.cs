using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using Evrario;
using EvrarioRequests;
using TensServerObjects;

/// <summary>
/// Holds the level being played (negative numbers are the endless modes, 0 and up the adventure
/// levels), the adventure levels and block templates from the server, and the adventure progress.
/// </summary>
public class LevelManager : MonoSingleton<LevelManager>
{
    public enum Mode
    {
        ENDLESS_NORMAL = -1,
        ENDLESS_EXPERT = -2
    }

    const string LEVEL_TYPE = "tens_level";
    const string BLOCK_TEMPLATE_TYPE = "tens_level_block_template";
    const string LEVEL_UNLOCKED_KEY = "level_unlocked";
    const string MAX_STARS_KEY = "maxStars";
    const string FTUE_COMPLETED_KEY = "ftue_completed";
    const int DEFAULT_GRID_SIZE = 5;
    const int NO_LEVEL = -1;

    int m_levelNumber = (int)Mode.ENDLESS_NORMAL;
    int m_justCompletedLevel = NO_LEVEL;
    LevelSettings[] m_challenges = new LevelSettings[0];
    Dictionary<string, LevelBlockTemplate> m_blockTemplates = new Dictionary<string, LevelBlockTemplate>();
    LevelSettings m_defaultEndlessLevel;

    protected override void Init()
    {
        m_defaultEndlessLevel = new LevelSettings();
        m_defaultEndlessLevel.gridWidth = DEFAULT_GRID_SIZE;
        m_defaultEndlessLevel.gridHeight = DEFAULT_GRID_SIZE;

        TensRequests.Levels.RequestLevels(new BaseOptions(), new CacheSearchCriteria(LEVEL_TYPE), HandleRequestFailed, HandleLevels, HandleLevels);
    }

    /// <summary>
    /// Runs for the cached levels first, then for the server's. The levels are played in levelNumber
    /// order. The templates they name came with them, so they are then read from the cache.
    /// </summary>
    void HandleLevels(ResponseObjectHandler objHandler)
    {
        List<LevelSettings> levels = new List<LevelSettings>();
        foreach (string id in objHandler.GetOrder())
        {
            LevelSettings level = objHandler.GetHit<LevelSettings>(id);
            if (level != null)
            {
                levels.Add(level);
            }
        }

        levels.Sort();
        m_challenges = levels.ToArray();

        TensRequests.Levels.RequestLevelTemplates(new CacheSearchCriteria(BLOCK_TEMPLATE_TYPE), HandleRequestFailed, HandleTemplates, null);
    }

    void HandleTemplates(ResponseObjectHandler objHandler)
    {
        foreach (string id in objHandler.GetOrder())
        {
            LevelBlockTemplate template = objHandler.GetHit<LevelBlockTemplate>(id);
            if (template != null)
            {
                m_blockTemplates[id] = template;
            }
        }
    }

    /// <summary>
    /// Without an answer the levels already held (or none) stay in use.
    /// </summary>
    void HandleRequestFailed(Hashtable error)
    {
    }

    public int GetLevelNumber()
    {
        return m_levelNumber;
    }

    public void SetCurrentLevel(int level)
    {
        m_levelNumber = level;
    }

    /// <summary>
    /// Moves to the next adventure level, staying on the last one at the end of the map.
    /// </summary>
    public void SetNextLevel()
    {
        if (m_levelNumber >= 0 && m_levelNumber < m_challenges.Length - 1)
        {
            m_levelNumber++;
        }
    }

    /// <summary>
    /// Endless modes use the game settings' level (expert or normal), or a plain 5x5 grid when the
    /// settings hold none.
    /// </summary>
    public LevelSettings GetCurrentLevel()
    {
        if (m_levelNumber >= 0)
        {
            return m_challenges[m_levelNumber];
        }

        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        LevelSettings level = m_levelNumber == (int)Mode.ENDLESS_EXPERT ? settings.expertSettings : settings.levelSettings;
        return level != null ? level : m_defaultEndlessLevel;
    }

    public LevelSettings[] GetChallenges()
    {
        return m_challenges;
    }

    /// <summary>
    /// A grid cell's type is the id of its block template; an unknown type gives null.
    /// </summary>
    public LevelBlockTemplate GetBlockTemplateInfo(string type)
    {
        LevelBlockTemplate template;
        m_blockTemplates.TryGetValue(type, out template);
        return template;
    }

    /// <summary>
    /// Index of the highest adventure level that can be played.
    /// </summary>
    public int GetCurrentUnlockedLevel()
    {
        return SaveDataManager.GetInt(LEVEL_UNLOCKED_KEY, 0);
    }

    /// <summary>
    /// Keeps the best star count of the current level, unlocks the level after it and remembers it
    /// as just completed for the map.
    /// </summary>
    public void SetCurrentLevelComplete(int numStars)
    {
        string level = m_levelNumber.ToString();
        SaveDataManager.SetInt(MAX_STARS_KEY, level, Math.Max(SaveDataManager.GetInt(MAX_STARS_KEY, level, 0), numStars));
        SaveDataManager.SetInt(LEVEL_UNLOCKED_KEY, Math.Max(GetCurrentUnlockedLevel(), m_levelNumber + 1));
        m_justCompletedLevel = m_levelNumber;
    }

    /// <summary>
    /// -1 when no level was completed since the map last showed it.
    /// </summary>
    public int GetJustCompletedLevel()
    {
        return m_justCompletedLevel;
    }

    public void ResetJustCompleted()
    {
        m_justCompletedLevel = NO_LEVEL;
    }

    public bool GetFTUECompeleted()
    {
        return SaveDataManager.GetBool(FTUE_COMPLETED_KEY, false);
    }
}
