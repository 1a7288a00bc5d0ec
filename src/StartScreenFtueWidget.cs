/*
 * Decides on enable whether to show the adventure-mode tutorial, skipping the check while a popup
 * is open. It plays only if the player has neither used adventure mode nor seen it, the adventure
 * button is not set to be prominent, and enough sessions were played this version; showing it logs
 * an analytics event and saves a flag so it does not repeat.
 */
using Core.Analytics;
using Core.Utils;
using UnityEngine;

public class StartScreenFtueWidget : BaseBehaviour
{
    const string ANIM_CHALLENGES = "Challenges";
    const string ANIM_RANKING = "Ranking";
    const string ANIM_EMPTY = "Empty";

    [SerializeField]
    private UI.UIAnimator m_uiAnimator;

    protected override void OnEnable()
    {
        base.OnEnable();

        if(!PopupBase.IsTherePopupActive())
        {
            CheckForTutorialsToShow();
        }
    }

    void CheckForTutorialsToShow()
    {
        TryShowAdventureModeFTUE();
    }

    bool TryShowAdventureModeFTUE()
    {
        if (SaveDataManager.GetBool("ftue_has_clicked_adventure_mode", false) == false && SaveDataManager.GetBool("ftue_challenge_mode_explained", false) == false)
        {
            var gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
            if (!gameSettings.startScreenSettings.adventureButtonProminent)
            {
                // E.g. with sessionsRequired 3, the tutorial first appears on the enable where the
                // saved count reaches 3; a missing count reads as 0.
                int sessions = SaveDataManager.GetInt("sessions_played_this_version", 0);
                int sessionsRequired = gameSettings.ftueSettings.sessionsRequiredToTriggerChallengeModeFtue;
                if (sessions >= sessionsRequired)
                {
                    ShowAdventureModeFTUE();
                    return true;
                }
            }
        }
        return false;
    }

    void ShowAdventureModeFTUE()
    {
        int sessions = SaveDataManager.GetInt("sessions_played_this_version", 0);
        Core.Analytics.Dispatcher.SendEvent("force_adventure_displayed", "sessions", sessions);

        SaveDataManager.SetBool("ftue_challenge_mode_explained", true);
        m_uiAnimator.PlayAnimation(ANIM_CHALLENGES);
    }

    void ShowRankingFTUE()
    {
        int sessions = SaveDataManager.GetInt("sessions_played_this_version", 0);
        Core.Analytics.Dispatcher.SendEvent("force_ranking_displayed", "sessions", sessions);

        SaveDataManager.SetBool("ftue_ranking_explained", true);
        m_uiAnimator.PlayAnimation(ANIM_RANKING);
    }

    public void RemoveWidget()
    {
        gameObject.SetActive(false);
    }
}
