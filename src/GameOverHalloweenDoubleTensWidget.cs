/*
 * Runs the seasonal competition offer to double the points earned in a game by watching a rewarded
 * video. Configure stores the points, shows the player's team and sets the button texts. On a
 * finished video, the points are added to the locally saved personal progress, sent to the
 * competition server for the saved competition and team, and the widget switches to its success
 * state. The CompetitionsServer delegate callbacks are empty, so the server's reply never changes
 * the widget.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Localisation;
using Core.Utils;
using Core.Ads;
using Core.Analytics;
using Evrario;
using TensServerObjects;

public class GameOverHalloweenDoubleTensWidget : RequestBaseBehaviour, CompetitionsServer.IDelegate
{
#pragma warning disable 0649
    [SerializeField] private Text m_textPointsScored;
    [SerializeField] private Button m_doublePointsButton;
    [SerializeField] private Text m_doublePointsButtonTextTop;
    [SerializeField] private Text m_doublePointsButtonTextBottom;
    [SerializeField] private Image m_doublePointsButtonImage;
    [SerializeField] private GameObject m_leftTeam;
    [SerializeField] private GameObject m_rightTeam;
#pragma warning restore 0649

    private CompetitionsServer m_competitionsServer;
    private int m_tens;

    protected override void Awake()
    {
        base.Awake();
        // Created in Awake with this widget as its delegate, so it exists before any ad callback
        // sends a score.
        m_competitionsServer = new CompetitionsServer(this);
    }

    public void Configure(int tens)
    {
        m_tens = tens;
        m_textPointsScored.text = "+" + m_tens.ToString();

        // The right team type shows the right team. Any other value, including an unset one, shows
        // the left team.
        int teamType = SaveDataManager.GetInt("xmas_team_type", 0);
        // Only one team object is activated here; neither is deactivated, so the other keeps its
        // scene state.
        if(teamType == (int)PopupSeasonCompetition.TeamType.RIGHT)
        {
            m_rightTeam.SetActive(true);
        }
        else
        {
            m_leftTeam.SetActive(true);
        }

        m_doublePointsButtonTextTop.text = TextManager.Get("GameOverHalloweenDoubleTensWidget.DoublePointsTop");
        m_doublePointsButtonTextBottom.text = TextManager.Get("GameOverHalloweenDoubleTensWidget.DoublePointsBottom");
        m_doublePointsButton.interactable = true;
    }

    public void OnWatchVideoForDouble()
    {
        if (AdsManager.Instance.CanShowUserRequestedAd("seasonal_double_tens"))
        {
            AdsManager.Instance.ShowUserRequestedAd(AdFinished, "seasonal_double_tens");
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void AdFinished(AdsManager.VideoResult result)
    {
        if (result == AdsManager.VideoResult.Finished)
        {
            int personalProgress = SaveDataManager.GetInt("xmas_competition_personal_progress", 0);
            // Adds the points once more to the saved progress. With 12 points the saved value
            // grows by 12, and the display then shows +24.
            personalProgress += m_tens;
            SaveDataManager.SetInt("xmas_competition_personal_progress", personalProgress);

            SendDoublePointsRequests();
            ProcessPointsDoubled();
        }
        else if (result == AdsManager.VideoResult.FailedNoInternet)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void SendDoublePointsRequests()
    {
        string competitionId = SaveDataManager.GetString("xmas_competition_id");
        string teamId = SaveDataManager.GetString("xmas_team_id");

        // Without both saved ids no score is sent, although the local progress above has already
        // been updated.
        if (!string.IsNullOrEmpty(competitionId) && !string.IsNullOrEmpty(teamId))
        {
            TensRequests.Competitions.SendCompetitonTensScoreOptions options = new TensRequests.Competitions.SendCompetitonTensScoreOptions(competitionId, teamId, m_tens);
            m_competitionsServer.SendCompetitionTensScore(options);
        }
    }

    private void ProcessPointsDoubled()
    {
        // Changes the display only, showing twice the points: +12 becomes +24.
        m_textPointsScored.text = "+" + (m_tens * 2).ToString();
        m_doublePointsButtonImage.gameObject.SetActive(false);
        m_doublePointsButton.interactable = false;
        m_doublePointsButtonTextTop.text = TextManager.Get("GameOverHalloweenDoubleTensWidget.DoublePointsTopSuccess");
        m_doublePointsButtonTextBottom.text = TextManager.Get("GameOverHalloweenDoubleTensWidget.DoublePointsBottomSuccess");
    }

    /// <summary>
    /// Required by CompetitionsServer.IDelegate; the widget takes no action on any of these
    /// responses.
    /// </summary>
    public void GetCompetitionSuccess(Competition competition)
    {
    }

    public void GetCompetitionFail()
    {
    }

    public void GetCompetitionsSuccess(ResponseObjectHandler objHandler)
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
}
