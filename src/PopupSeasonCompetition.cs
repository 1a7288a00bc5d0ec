/*
 * Runs a team-based seasonal competition popup in two steps: an explanation, then a team pick.
 * Init resets the saved team choice, sets the state, and in the explanation state either uses the
 * given competition or fetches competitions through CompetitionsServer, which calls back into this
 * class as its delegate. Those results are filtered down to the competition whose client ID
 * matches CURRENT_COMPETITION_CLIENT_ID. The popup's progress, such as team ID, team side,
 * acknowledgement and active flag, is written to SaveDataManager keys for other code to read.
 * Banner ads are hidden while the popup exists.
 */
using Core.Ads;
using Core.Audio;
using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using Evrario;
using Evrario.Utils;
using EvrarioObjects;
using System;
using TensServerObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;


public class PopupSeasonCompetition : PopupBase, CompetitionsServer.IDelegate
{
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpChristmas";

    public const string CURRENT_COMPETITION_CLIENT_ID = "christmas2017";

    private const string ANIM_ITSHALLOWEEN = "ItsHalloween";
    private const string ANIM_PICKYOURSIDE = "PickYourSide";
    private const string ANIM_TEAMGHOSTLOADING = "TeamGhostLoading";
    private const string ANIM_TEAMSKELETONLOADING = "TeamSkeletonLoading";

    private const string ANIM_SKELETONWINNING = "SkeletonWinning";
    private const string ANIM_SKELETONLOSING = "SkeletonLosing";
    private const string ANIM_GHOSTWINNING = "GhostWinning";
    private const string ANIM_GHOSTLOSING = "GhostLosing";

    private const string ANIM_SKELETONWON = "SkeletonWon";
    private const string ANIM_GHOSTWON = "GhostWon";
    private const string ANIM_SKELETONLOST = "SkeletonLost";
    private const string ANIM_GHOSTLOST = "GhostLost";


    /// <summary>
    /// NUM is the state before Init, and PressedContinuePlayingButton's default branch simply
    /// closes in that state.
    /// </summary>
    public enum State
    {
        EXPLANATION,
        PICK_TEAM,
        
        NUM
    }

    /// <summary>
    /// LEFT and RIGHT are used as indices into the competition's teams array (0 and 1). NONE marks
    /// an opted-out player.
    /// </summary>
    public enum TeamType
    {
        LEFT,
        RIGHT,
        NONE,
    }

    [SerializeField]
    private UIAnimator m_uiAnimator;

    [SerializeField]
    private GameObject m_teamLeftObject;
    [SerializeField]
    private GameObject m_teamRightObject;

    [SerializeField]
    private Button m_teamLeftButton;
    [SerializeField]
    private Button m_teamRightButton;

    [SerializeField]
    private Transform m_teamLeftImageTransform;
    [SerializeField]
    private Transform m_teamRightImageTransform;

    [SerializeField]
    private Button m_pickTeamContinueButton;

    [SerializeField]
    private Text m_pickTeamContinueText;

    [SerializeField]
    private GameObject m_confirmOptOutObject;

    private CompetitionsServer m_competitionsServer;

    private Competition m_competition;

    /// <summary>
    /// This field starts at NUM, so a continue press that arrives before Init closes the popup.
    /// </summary>
    private State m_currentState = State.NUM;

    protected override void Awake()
    {
        base.Awake();

        // Banner ads are hidden here and restored in OnDestroy, which keeps this pair balanced
        // over the popup's lifetime.
        EvrarioEvents.NewPlayer += HandleNewPlayer;
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EvrarioEvents.NewPlayer -= HandleNewPlayer;
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(true);
    }

    /// <summary>
    /// Moves the popup forward from its current step. In the explanation step it closes if there is
    /// no competition or it has finished, and otherwise switches to the team pick. In the team-pick
    /// step it finishes only after a team ID has been saved. The button sound plays in every case.
    /// </summary>
    public void PressedContinuePlayingButton()
    {
        switch(m_currentState)
        {
            case State.EXPLANATION:
                // The competition may still be null here if the fetch has not returned or no
                // matching competition was found. In that case continuing just closes the popup.
                if (m_competition != null)
                {
                    Core.Analytics.Dispatcher.SendEvent("competition_acknowledged", "competition_id", m_competition.objectID);

                    if (m_competition.GetHasFinished())
                    {
                        Close();
                    }
                    else
                    {
                        m_uiAnimator.PlayAnimation(ANIM_PICKYOURSIDE);
                        m_currentState = State.PICK_TEAM;
                    }
                }
                else
                {
                    Close();
                }
                break;

            case State.PICK_TEAM:
                // Init deletes the saved team ID, so this only passes after TeamSelected or
                // opt-out has stored one. Until then the continue press only plays a sound.
                if (!string.IsNullOrEmpty(SaveDataManager.GetString("xmas_team_id", null)))
                {
                    SaveDataManager.SetBool("xmas_acknowledged", true);
                    // Converts milliseconds to whole days, rounding up. For example, 129,600,000
                    // ms divided by 86,400,000 is 1.5, which becomes 2. Any leftover part of a day
                    // counts as a full day.
                    int daysRemaining = (int)Math.Ceiling(m_competition.msRemaining / 86400000.0);
                    SaveDataManager.SetInt("xmas_competition_days_remaining_on_join", daysRemaining);

                    SendTeamPickedAnalyticEvent();
                    m_callback(0);
                    Close();

                }
                break;
            default:
                Close();
                break;
        }
            

        // The sound plays after the switch, so it is heard for every state, including the
        // team-pick case that does nothing.
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
    }

    private void TryHandleSwapTeamSide()
    {
        System.Random rng = new System.Random();
        int val = rng.Next(0, 100);

        if(val < 50)
        {
        }
    }

    private void SendTeamPickedAnalyticEvent()
    {
        string team_id = SaveDataManager.GetString("xmas_team_id", null);
        string competition_id = m_competition.objectID;
        int days_remaining = SaveDataManager.GetInt("xmas_competition_days_remaining_on_join", 0);

        Core.Analytics.Dispatcher.SendEvent("competition_picked_team",
            new Core.Analytics.Dispatcher.Param() { name = "competition_id", value = competition_id },
            new Core.Analytics.Dispatcher.Param() { name = "team_id", value = team_id },
            new Core.Analytics.Dispatcher.Param() { name = "days_remaining", value = days_remaining });
    }

    /// <summary>
    /// A new player only triggers a fetch while the explanation is showing. That matches Init,
    /// which creates m_competitionsServer only in that state.
    /// </summary>
    private void HandleNewPlayer(Player player)
    {
        if(m_currentState == State.EXPLANATION)
        {
            m_competitionsServer.GetCompetitions();
        }
    }

    /// <summary>
    /// The pressed side's button is disabled and the other is enabled, so the player can switch
    /// sides but not re-select the current one.
    /// </summary>
    public void OnTeamLeftPressed()
    {
        TeamSelected(TeamType.LEFT);

        m_teamLeftButton.interactable = false;
        m_teamRightButton.interactable = true;

        m_pickTeamContinueText.text = TextManager.Get("PopUpChristmas.PickTeamContinueSnowman");
    }

    public void OnTeamRightPressed()
    {
        TeamSelected(TeamType.RIGHT);

        m_teamLeftButton.interactable = true;
        m_teamRightButton.interactable = false;
        m_pickTeamContinueText.text = TextManager.Get("PopUpChristmas.PickTeamContinueElf");
    }

    public void OnOptOutPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
        m_confirmOptOutObject.SetActive(true);
    }

    /// <summary>
    /// Opting out stores "none" as the team ID and NONE as the side, then reuses the continue flow.
    /// In the team-pick step the non-empty ID lets it acknowledge and close.
    /// </summary>
    public void OnOptOutConfirmPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
        SaveDataManager.SetString("xmas_team_id", "none");
        SaveDataManager.SetInt("xmas_team_type", (int)TeamType.NONE);
        PressedContinuePlayingButton();
    }

    public void OnOptOutCancelPressed()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
        m_confirmOptOutObject.SetActive(false);
    }

    /// <summary>
    /// Saves the chosen team's ID and side, and enables the continue button that opening the team
    /// pick requires.
    /// </summary>
    private void TeamSelected(TeamType teamType)
    {
        // This needs m_competition to be set and its teams array to have an entry at index 0 or 1.
        SaveDataManager.SetString("xmas_team_id", m_competition.teams[(int)teamType].teamID);
        SaveDataManager.SetInt("xmas_team_type", (int)teamType);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);


        m_pickTeamContinueButton.interactable = true;
    }

    /// <summary>
    /// Resets the saved team keys first, so no choice from an earlier session can satisfy the
    /// team-pick check. Only the explanation state creates the server and loads a competition. The
    /// passed competition is used directly. Without one, a fetch runs only if a player is signed
    /// in; otherwise HandleNewPlayer fetches later.
    /// </summary>
    public void Init(State state, Competition competition)
    {
        m_currentState = state;
        SaveDataManager.DeleteKey("xmas_team_id");
        SaveDataManager.DeleteKey("xmas_team_type");
        // The active flag is set to true here and overwritten by ProcessCompetition once a
        // competition is known.
        SaveDataManager.SetBool("xmas_competition_active", true);

        m_pickTeamContinueText.text = TextManager.Get("PopupHalloween.PickTeamContinueNoneSelected");

        if(m_currentState == State.EXPLANATION)
        {
            m_competitionsServer = new CompetitionsServer(this);
            SaveDataManager.SetBool("xmas_seen_explanation", true);

            if (competition != null)
            {
                ProcessCompetition(competition);
            }
            else if(MonoSingleton<PlayerHandler>.Instance.HasAuthPlayer())
            {
                m_competitionsServer.GetCompetitions();
            }
        }

        SetupTeamSelectionSide();
    }

    /// <summary>
    /// Swaps the two team panels half the time, so neither team always appears on the same side.
    /// </summary>
    private void SetupTeamSelectionSide()
    {
        System.Random rng = new System.Random();
        int val = rng.Next(0, 100);

        // rng.Next(0, 100) returns 0 to 99, so values 0 to 49 (50 out of 100) swap the panels.
        // Only positions change, so the left and right handlers still pick teams[0] and teams[1].
        if (val < 50)
        {
            //Swap em
            Vector3 tmp = m_teamLeftObject.transform.position;

            m_teamLeftObject.transform.position = m_teamRightObject.transform.position;
            m_teamRightObject.transform.position = tmp;


            // Negating the x scale mirrors each team image, so the artwork faces the other way
            // after the panels trade places.
            Vector3 scaleL = m_teamLeftImageTransform.localScale;
            scaleL.x *= -1;
            m_teamLeftImageTransform.localScale = scaleL;

            Vector3 scaleR = m_teamRightImageTransform.localScale;
            scaleR.x *= -1;
            m_teamRightImageTransform.localScale = scaleR;
        }
    }

    private void ProcessCompetition(Competition competition)
    {
        m_competition = competition;

        SaveDataManager.SetString("xmas_competition_id", m_competition.objectID);
        // The competition counts as active only between its start and finish. It is false both
        // before it starts and after it ends.
        bool active = m_competition.GetHasStarted() && !m_competition.GetHasFinished();
        SaveDataManager.SetBool("xmas_competition_active", active);
    }

    public void GetCompetitionSuccess(Competition competition)
    {
        
    }

    public void GetCompetitionFail()
    {
        
    }

    /// <summary>
    /// Ignores the results once the player has seen the competition results. Otherwise it takes the
    /// first competition, in server order, whose client ID matches CURRENT_COMPETITION_CLIENT_ID.
    /// If none matches, nothing changes.
    /// </summary>
    public void GetCompetitionsSuccess(ResponseObjectHandler objHandler)
    {
        bool seenResults = SaveDataManager.GetBool("xmas_competition_seen_results", false);

        if (!seenResults)
        {
            Competition currentCompetition = null;

            string[] compIDsInOrder = objHandler.GetOrder();

            if (compIDsInOrder != null && compIDsInOrder.Length > 0)
            {
                foreach (string compID in compIDsInOrder)
                {
                    Competition competition = objHandler.GetHit<Competition>(compID);

                    // The first match in server order wins, and later entries with the same client
                    // ID are ignored.
                    if (competition.clientID == CURRENT_COMPETITION_CLIENT_ID)
                    {
                        currentCompetition = competition;
                        break;
                    }
                }
            }

            if (currentCompetition != null)
            {
                ProcessCompetition(currentCompetition);
            }
        }
        else
        {

        }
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

    /// <summary>
    /// The empty body means the back button does nothing here, so the player must use the popup's
    /// buttons.
    /// </summary>
    protected override void OnBackPressed()
    {
		
    }
}
