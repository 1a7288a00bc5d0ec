/*
 * Drives the start screen's seasonal team competition extras from saved progress flags and
 * competition data fetched from the server. Each time it is enabled, it grants the personal-goal
 * dice skin if the saved score meets the target, and shows at most one team stats button. It then
 * requests the competition, by its saved ID if there is one or as a full list otherwise. The
 * server callbacks show the explanation popup, the stats or results popup, or refresh the buttons,
 * depending on whether the competition is running or finished. Progress is kept in save-data keys,
 * so the flow carries over between sessions.
 */
using Core.Audio;
using Core.Utils;
using Evrario.Market;
using TensServerObjects;
using UnityEngine;

public class StartScreenSeasonalExtra : RequestBaseBehaviour, CompetitionsServer.IDelegate
{
    [SerializeField]
    private GameObject m_teamLeftStatsButtonObject;

    [SerializeField]
    private GameObject m_teamRightStatsButtonObject;

    [SerializeField]
    private ShopDiceSkin m_personalTensGoalDiceSkin;

    private CompetitionsServer m_competitionsServer;
        
    protected override void OnEnable()
    {
        base.OnEnable();

        CheckForPersonalGoalAchieved();
        SetupSeasonStatsButtonObject();
        FetchLatestCompetition();
    }

    public void CheckForSeasonalPopup(TensServerObjects.Competition competition)
    {
        // Popups show only when results are unseen, the object is active, both buttons are
        // assigned, the first-time flow is done, the seasonal settings are on and the competition
        // is not yet acknowledged.
        bool seenResults = SaveDataManager.GetBool("xmas_competition_seen_results", false);
        if (!seenResults && gameObject.activeSelf && m_teamRightStatsButtonObject != null && m_teamLeftStatsButtonObject != null)
        {
            var settings = TensGameSettingsManager.Instance.GetGameSettings();
            if (MonoSingleton<LevelManager>.Instance.GetFTUECompeleted() && settings.christmasSettings.on)
            {
                bool acknowledgedComp = SaveDataManager.GetBool("xmas_acknowledged", false);
                if (!acknowledgedComp)
                {
                    bool seenComp = SaveDataManager.GetBool("xmas_seen_explanation", false);
                    if (!seenComp)
                    {
                        // While the explanation is unseen, it opens with no competition and
                        // without checking for other popups; after that, it needs a fetched
                        // competition and no active popup.
                        PopupSeasonCompetition popup = PopupBase.ShowPopup<PopupSeasonCompetition>("Prefabs/PopUps/PopUpChristmas", SeasonCompetitionPopupClosed);
                        popup.Init(PopupSeasonCompetition.State.EXPLANATION, null);
                    }
                    else if (competition != null && !PopupBase.IsTherePopupActive())
                    {
                        PopupSeasonCompetition popup = PopupBase.ShowPopup<PopupSeasonCompetition>("Prefabs/PopUps/PopUpChristmas", SeasonCompetitionPopupClosed);
                        popup.Init(PopupSeasonCompetition.State.EXPLANATION, competition);
                    }
                }
            }
        }
    }

    private void CheckForAutoShowStats(TensServerObjects.Competition competition)
    {
        // Auto-shows stats only for a running competition, with no other popup open and a team
        // chosen and acknowledged.
        if (competition.GetHasStarted() && !competition.GetHasFinished() && !PopupBase.IsTherePopupActive())
        {
            var settings = TensGameSettingsManager.Instance.GetGameSettings();
            if (settings != null && settings.christmasSettings != null)
            {
                // Defaulting to BOTH means a player with no saved team never gets the auto popup.
                int teamType = SaveDataManager.GetInt("xmas_team_type", (int)TensServerObjects.TensGameSettings.CriteriaType.BOTH);
                if (teamType != (int)TensServerObjects.TensGameSettings.CriteriaType.BOTH)
                {
                    bool acknowledgedComp = SaveDataManager.GetBool("xmas_acknowledged", false);
                    if (acknowledgedComp)
                    {
                        int seasonCompSessionLastSinceStatsSeen = SaveDataManager.GetInt("xmas_competition_sessions_since_stats", 0);
                        // The check is strictly greater: with a setting of 3, a count of 4 shows
                        // the stats and a count of 3 does not.
                        if (seasonCompSessionLastSinceStatsSeen > settings.christmasSettings.sessionsForAutoShowStats)
                        {
                            PopupStatsSeasonCompetition popup = PopupBase.ShowPopup<PopupStatsSeasonCompetition>("Prefabs/PopUps/PopupStatsChristmas", StatsPopupClosed);
                            popup.Init(PopupStatsSeasonCompetition.State.STATS);
                        }
                    }
                }
            }
        }
    }

    private void CheckForPersonalGoalAchieved()
    {
        int individualScore = SaveDataManager.GetInt("xmas_competition_personal_progress", 0);
        string compid = SaveDataManager.GetString("xmas_competition_id", null);

        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        if (settings != null && settings.christmasSettings != null && !string.IsNullOrEmpty(compid))
        {
            int daysRemainingOnJoin = SaveDataManager.GetInt("xmas_competition_days_remaining_on_join", 0);
            // The target depends on how many days were left when the player joined, as read from
            // the seasonal settings.
            int personalTarget = settings.christmasSettings.GetPersonalTarget(daysRemainingOnJoin);
            if (!PopupBase.IsTherePopupActive() && individualScore >= personalTarget)
            {
                EvrarioObjects.Product personalTensGoalProduct = MonoSingleton<ThemeManager>.Instance.GetProductFromDiceSkin(m_personalTensGoalDiceSkin);
                // Unlocking happens only while the reward product is unpurchased; if the skin has
                // no product, nothing is granted.
                if (personalTensGoalProduct != null && !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(personalTensGoalProduct))
                {
                    MonoSingleton<ThemeManager>.Instance.UnlockSkin(m_personalTensGoalDiceSkin);
                    MonoSingleton<ThemeManager>.Instance.PlayUnlockedNewDiceForRecentlyUnlocked();
                    Core.Analytics.Dispatcher.SendEvent("competition_personal_goal_achieved", "competition_id", compid);
                }
            }
        }
    }

    /// <summary>
    /// Both handled buttons mark the results seen and save, which stops further fetches and popups;
    /// claiming the reward also plays any pending dice unlock.
    /// </summary>
    private void StatsPopupClosed(int button)
    {
        if (button == PopupStatsSeasonCompetition.RESULTS_CLAIM_REWARD)
        {
            SaveDataManager.SetBool("xmas_competition_seen_results", true);
            TensSaveManager.Instance.Save(false);
            
            MonoSingleton<ThemeManager>.Instance.PlayUnlockedNewDiceForRecentlyUnlocked();

            // The refresh now finds the results seen and leaves both buttons hidden.
            SetupSeasonStatsButtonObject();
        }
        else if (button == PopupStatsSeasonCompetition.RESULTS_NO_CLAIM)
        {
            SaveDataManager.SetBool("xmas_competition_seen_results", true);

            TensSaveManager.Instance.Save(false);
            
            SetupSeasonStatsButtonObject();
        }
    }

    /// <summary>
    /// Hides both buttons, then shows one when the competition is acknowledged, its results are
    /// unseen, a team type other than BOTH is saved, and both competition and team IDs are saved.
    /// RED shows the right button and any other type shows the left. The NONE default lets a
    /// missing team type through the BOTH check, which leaves the ID checks to decide.
    /// </summary>
    public void SetupSeasonStatsButtonObject()
    {
        if (m_teamRightStatsButtonObject != null && 
            m_teamLeftStatsButtonObject != null)
        {
            m_teamLeftStatsButtonObject.SetActive(false);
            m_teamRightStatsButtonObject.SetActive(false);
            bool acknowledgedComp = SaveDataManager.GetBool("xmas_acknowledged", false);
            if (acknowledgedComp)
            {
                bool seenResults = SaveDataManager.GetBool("xmas_competition_seen_results", false);
                if (!seenResults)
                {
                    int teamType = SaveDataManager.GetInt("xmas_team_type", (int)TensServerObjects.TensGameSettings.CriteriaType.NONE);
                    if (teamType != (int)TensServerObjects.TensGameSettings.CriteriaType.BOTH)
                    {
                        string compId = SaveDataManager.GetString("xmas_competition_id", null);
                        string teamId = SaveDataManager.GetString("xmas_team_id", null);
                        if (!string.IsNullOrEmpty(compId) && !string.IsNullOrEmpty(teamId))
                        {
                            if (teamType == (int)TensServerObjects.TensGameSettings.CriteriaType.RED)
                            {
                                m_teamRightStatsButtonObject.SetActive(true);
                            }
                            else
                            {
                                m_teamLeftStatsButtonObject.SetActive(true);
                            } 
                        }
                    }
                }
            }
        }
    }

    public void OnTeamStatsPressed()
    {
        SendStatsPressedAnalyticEvent();
        PopupStatsSeasonCompetition popup = PopupBase.ShowPopup<PopupStatsSeasonCompetition>("Prefabs/PopUps/PopupStatsChristmas", StatsPopupClosed);
        popup.Init(PopupStatsSeasonCompetition.State.STATS);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive, 2, 1f);
    }

    /// <summary>
    /// The saved competition ID is sent as it is, even when none is saved.
    /// </summary>
    private void SendStatsPressedAnalyticEvent()
    {
        string compId = SaveDataManager.GetString("xmas_competition_id", null);
        Core.Analytics.Dispatcher.SendEvent("competition_stats_pressed", "competition_id", compId);
    }

    private void SeasonCompetitionPopupClosed(int button)
    {
        // Any button closing the explanation popup triggers a fresh fetch.
        FetchLatestCompetition();
    }

    private void FetchLatestCompetition()
    {
        bool seenResults = SaveDataManager.GetBool("xmas_competition_seen_results", false);
        if (!seenResults)
        {
            bool seenExplanation = SaveDataManager.GetBool("xmas_seen_explanation", false);
            if (seenExplanation)
            {
                // The server client is created on first fetch and reused, with this object as its
                // callback target.
                if(m_competitionsServer == null)
                {
                    m_competitionsServer = new CompetitionsServer(this);
                }

                string compId = SaveDataManager.GetString("xmas_competition_id", null);
                // Without a saved ID the whole list is requested and filtered in
                // GetCompetitionsSuccess; otherwise only the saved competition is requested.
                if(string.IsNullOrEmpty(compId))
                {
                    m_competitionsServer.GetCompetitions();
                }
                else
                {
                    TensRequests.Competitions.GetCompetitionOptions options = new TensRequests.Competitions.GetCompetitionOptions(compId);
                    m_competitionsServer.GetCompetition(options);
                }
            }
        }
    }

    /// <summary>
    /// Hides both buttons and opens the results popup, whose close handler marks the results seen.
    /// </summary>
    private void ProcessCompetitionResults(TensServerObjects.Competition competition)
    {
        if (m_teamRightStatsButtonObject != null &&
            m_teamLeftStatsButtonObject != null)
        {
            m_teamLeftStatsButtonObject.SetActive(false);
            m_teamRightStatsButtonObject.SetActive(false);
        }
        
        PopupStatsSeasonCompetition popup = PopupBase.ShowPopup<PopupStatsSeasonCompetition>("Prefabs/PopUps/PopupStatsChristmas", StatsPopupClosed);
        popup.Init(PopupStatsSeasonCompetition.State.RESULTS);
    }

    #region Server Callback (CompetitionsServer.IDelegate)

    public void GetCompetitionsSuccess(Evrario.ResponseObjectHandler objHandler)
    {
        bool seenResults = SaveDataManager.GetBool("xmas_competition_seen_results", false);
        if (!seenResults)
        {
            TensServerObjects.Competition christmasCompetition = null;
            // Takes the first entry matching the fixed client ID and ignores the rest; if none
            // matches, or the match is not running, nothing happens.
            string[] objIds = objHandler.GetOrder();
            if (objIds != null && objIds.Length > 0)
            {
                foreach (string objId in objIds)
                {
                    TensServerObjects.Competition competition = objHandler.GetHit<TensServerObjects.Competition>(objId);
                    if (competition.clientID == "christmas2017")
                    {
                        christmasCompetition = competition;
                        break;
                    }
                }
            }
            if (christmasCompetition != null &&
                christmasCompetition.GetHasStarted() && !christmasCompetition.GetHasFinished())
            {
                CheckForSeasonalPopup(christmasCompetition);

                SetupSeasonStatsButtonObject();
            }
        }
    }

    public void GetCompetitionsFail()
    {
    }

    /// <summary>
    /// A finished competition shows the results; a running one checks the explanation popup,
    /// refreshes the buttons and may auto-show stats. A competition that has not started is
    /// ignored.
    /// </summary>
    public void GetCompetitionSuccess(TensServerObjects.Competition competition)
    {
        bool seenResults = SaveDataManager.GetBool("xmas_competition_seen_results", false);
        if (!seenResults)
        {
            if (competition != null && competition.GetHasFinished())
            {
                ProcessCompetitionResults(competition);
            }
            else if (competition != null && competition.GetHasStarted() && !competition.GetHasFinished())
            {            
                CheckForSeasonalPopup(competition);
                SetupSeasonStatsButtonObject();

                CheckForAutoShowStats(competition);
            }
        }
    }

    public void GetCompetitionFail()
    {
    }

    public void SendCompetitionScoreSuccess(TensServerObjects.Competition competition)
    {
    }

    public void SendCompetitionScoreFail()
    {
    }

    #endregion
}
