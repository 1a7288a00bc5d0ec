/*
 * Shows the player's standing in a two-team seasonal competition, either as live stats or as final
 * results. Init picks the team panel from saved data, shows a spinner and asks CompetitionsServer
 * for the saved competition ID. The reply arrives at GetCompetitionSuccess, which picks the stats
 * or results layout depending on whether the competition has started or finished. Both layouts
 * fill in the two team scores and start a countdown: Update lowers the remaining milliseconds
 * every frame, and a coroutine rewrites the text once a second. Closing or claiming reports a
 * result code through the popup callback, and claiming also unlocks the prize dice skin.
 */
using System;
using System.Collections;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Evrario.Market;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;
using Time = UnityEngine.Time;

public class PopupStatsSeasonCompetition : PopupBase, CompetitionsServer.IDelegate
{
    public const string PREFAB_NAME = "Prefabs/PopUps/PopupStatsChristmas";
    
    [SerializeField]
    private ShopDiceSkin m_winningDiceSkin;

    [SerializeField]
    private GameObject m_teamLeft;

    [SerializeField]
    private GameObject m_teamRight;

    [SerializeField]
    Text m_winningText;

    [SerializeField]
    Text m_losingText;

    [SerializeField]
    Text m_wonText;

    [SerializeField]
    Text m_loseText;

    [SerializeField]
    Text m_leftScore;

    [SerializeField]
    Text m_rightScore;

    [SerializeField]
    Text m_timeRemainingText;

    [SerializeField]
    GameObject m_spinnerObject;

    [SerializeField]
    GameObject m_teamCurrently;

    [SerializeField]
    GameObject m_teamHas;

    [SerializeField]
    GameObject m_timeObject;

    [SerializeField]
    SeasonCompPersonalGoalWidget m_personalGoal;

    [SerializeField]
    GameObject m_claimObject;

    [SerializeField]
    GameObject m_teamGoalObject;

    [SerializeField]
    GameObject m_closeObject;

    /// <summary>
    /// Milliseconds left in the competition, seeded from the server's msRemaining. Update lowers it
    /// every frame and the countdown coroutine reads it.
    /// </summary>
    double m_startCompTime;
    
    CompetitionsServer m_competitionsServer;

    public enum State
    {
        STATS,
        RESULTS,

        NUM
    }

    /// <summary>
    /// Result codes passed to m_callback: closing reports STATS or RESULTS_NO_CLAIM depending on
    /// m_state, and claiming reports RESULTS_CLAIM_REWARD.
    /// </summary>
    public const int STATS = 0;
    public const int RESULTS_NO_CLAIM = 1;
    public const int RESULTS_CLAIM_REWARD = 2;

    State m_state;
    
    string m_timeFormat;

    Competition m_competition;

    /// <summary>
    /// Makes sure the prize-claimed analytics event is sent at most once for this popup instance,
    /// even if claim is pressed again.
    /// </summary>
    bool m_eventSent;

    public void Init(State state)
    {
        // The format is read before the fetch starts, so UpdateTimeString has it ready once a
        // layout starts the countdown.
        m_timeFormat = TextManager.Get("Countdown.TimeFormat");
        m_state = state;
        // The spinner stays up until a layout method hides it after the server replies.
        m_spinnerObject.SetActive(true);
        ConfigureTeam();
        FetchLatestCompetition();

        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
    }

    void ConfigureTeam()
    {
        // The right team type shows the right team, any other value the left.
        int teamType = SaveDataManager.GetInt("xmas_team_type", 0);
        if (teamType == (int)PopupSeasonCompetition.TeamType.RIGHT)
        {
            m_teamRight.SetActive(true);
        }
        else
        {
            m_teamLeft.SetActive(true);
        }
    }
    
    void ConfigureForStatsWithCompetition(Competition competition)
    {
        m_competition = competition;
        // Opening the stats view resets the saved sessions-since-stats counter to zero.
        SaveDataManager.SetInt("xmas_competition_sessions_since_stats", 0);

        string teamID = SaveDataManager.GetString("xmas_team_id");

        m_teamGoalObject.SetActive(true);
        m_teamCurrently.SetActive(true);

        m_personalGoal.gameObject.SetActive(true);
        m_personalGoal.Initialise(competition);

        // The player's team comes from the saved team ID, and only one of the winning or losing
        // labels is shown.
        bool isWinningTeam = competition.IsWinningTeam(teamID);
        
        m_winningText.gameObject.SetActive(isWinningTeam);
        m_losingText.gameObject.SetActive(!isWinningTeam);

        // Team index 0 fills the left score and index 1 fills the right score, whichever team the
        // player is on.
        int score1 = competition.GetScore(0);
        int score2 = competition.GetScore(1);
        
        string score = score1.ToString();
        m_leftScore.text = score.AddCommas();

        score = score2.ToString();
        m_rightScore.text = score.AddCommas();

        // The countdown starts from the server's remaining time, so the text shows time left
        // rather than time elapsed.
        m_startCompTime = competition.msRemaining;
        StartCoroutine(PeriodicallyUpdateTimeString());
        m_timeObject.SetActive(true);
        m_spinnerObject.SetActive(false);
    }
    
    void ConfigureForResultsWithCompetition(Competition competition)
    {
        m_competition = competition;
        string teamID = SaveDataManager.GetString("xmas_team_id");

        m_teamHas.SetActive(true);

        m_personalGoal.gameObject.SetActive(false);
        
        bool isWinningTeam = competition.IsWinningTeam(teamID);
        
        m_wonText.gameObject.SetActive(isWinningTeam);
        m_loseText.gameObject.SetActive(!isWinningTeam);

        int score1 = competition.GetScore(0);
        int score2 = competition.GetScore(1);
        
        string score = score1.ToString();
        m_leftScore.text = score.AddCommas();

        score = score2.ToString();
        m_rightScore.text = score.AddCommas();

        m_startCompTime = competition.msRemaining;
        StartCoroutine(PeriodicallyUpdateTimeString());
        m_spinnerObject.SetActive(false);
        
        // Winners get the claim button in place of close, so their way out of the results view is
        // claiming the prize.
        if (isWinningTeam)
        {
            m_closeObject.SetActive(false);
            m_claimObject.SetActive(true);
        }

        // Showing the results marks the saved competition as no longer active.
        SaveDataManager.SetBool("xmas_competition_active", false);
    }

    void FetchLatestCompetition()
    {
        string competitionID = SaveDataManager.GetString("xmas_competition_id");
        
        // With no saved competition ID, no request is made and the popup keeps its spinner.
        if (!string.IsNullOrEmpty(competitionID))
        {
            // The server client is created once and reused, with this popup as its delegate.
            if (m_competitionsServer == null)
            {
                m_competitionsServer = new CompetitionsServer(this);
            }
            
            TensRequests.Competitions.GetCompetitionOptions options = new TensRequests.Competitions.GetCompetitionOptions(competitionID);
            m_competitionsServer.GetCompetition(options);
        }
    }
    
    public void OnClosePressed()
    {
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(true);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
        // If no competition was ever loaded, the popup closes without calling the callback.
        if (m_competition == null)
        {
            Close();
        }
        else
        {
            if (m_state == State.RESULTS)
            {
                m_callback(RESULTS_NO_CLAIM);
            }
            else
            {
                m_callback(STATS);
            }
            Close();
        }
    }
    
    public void OnClaimPressed()
    {
        if (!m_eventSent)
        {
            Dispatcher.SendEvent("competition_prize_claimed", "competition_id", m_competition.objectID);
            m_eventSent = true;
        }

        // The prize skin is handed to ThemeManager, which adds it to its recently-unlocked list.
        MonoSingleton<ThemeManager>.Instance.UnlockSkin(m_winningDiceSkin);
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(true);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
        m_callback(RESULTS_CLAIM_REWARD);

        Close();
    }

    protected override void Update()
    {
        base.Update();
        // deltaTime is in seconds, so it is scaled to milliseconds; Math.Max keeps the value from
        // going below zero.
        m_startCompTime = Math.Max(0.0, m_startCompTime - Time.deltaTime * 1000.0);
    }

    IEnumerator PeriodicallyUpdateTimeString()
    {
        UpdateTimeString();
        // The loop ends after the first tick at which the time has reached zero, so the last text
        // written shows all zeros.
        while (m_startCompTime > 0.0)
        {
            yield return new WaitForSeconds(1.0f);
            UpdateTimeString();
        }
    }

    void UpdateTimeString()
    {
        // The parts are passed to the format as arguments 0 to 3. For example, 90,061,000 ms gives
        // 1 day, 1 hour, 1 minute and 1 second.
        TimeSpan timeSpan = TimeSpan.FromMilliseconds(m_startCompTime);
        m_timeRemainingText.text = string.Format(m_timeFormat, timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
    }

    // Competition Server Delegate
    
    public void GetCompetitionSuccess(Competition competition)
    {
        // A null or not-yet-started competition matches neither branch below, so no layout is
        // configured.
        m_competition = competition;

        // If the competition has finished then show results
        if (competition != null && competition.GetHasFinished())
        {
            m_state = State.RESULTS;
            ConfigureForResultsWithCompetition(competition);
        }
        // If the competition has started but hasn't finished, switch to stats
        else if (competition != null && competition.GetHasStarted() && !competition.GetHasFinished())
        {
            m_state = State.STATS;
            ConfigureForStatsWithCompetition(competition);
        }
    }

    public void GetCompetitionFail()
    {
    }

    public void GetCompetitionsSuccess(Evrario.ResponseObjectHandler objHandler)
    {
    }

    public void GetCompetitionsFail()
    {
    }

    public void SendCompetitionScoreSuccess(Competition competition)
    {
    }

    public void SendCompetitionScoreFail()
    {
    }

    protected override void OnBackPressed()
    {
        // Back only closes this popup when it is the topmost and only one open, and not while
        // the winners' claim is the only way out.
        if (NumPopupsActive() == 1 && m_closeObject.activeSelf)
        {
            OnClosePressed();
        }
    }
}
