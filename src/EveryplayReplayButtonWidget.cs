/*
 * Shows and hides a replay bonus button with two UI animators, and uses m_shown so that repeated
 * Show or Hide calls don't replay the in or out animations. Hiding also resets the timer animator.
 * An animation event starts a countdown whose length comes from game settings, and when it ends
 * the button hides itself if it is still shown.
 */
using UnityEngine;
using Core.Utils;

public class EveryplayReplayButtonWidget : BaseBehaviour
{
#pragma warning disable 0649
    [SerializeField] private UI.UIAnimator m_animatorMain;
    [SerializeField] private UI.UIAnimator m_animatorTimer;
#pragma warning restore 0649

    private const string ANIM_REPLAYBONUSIN = "ReplayBonusIN";
    private const string ANIM_REPLAYBONUSLOOP = "ReplayBonusLOOP";
    private const string ANIM_REPLAYBONUSOUT = "ReplayBonusOUT";
    private const string ANIM_REPLAYBONUSSTART = "ReplayBonusStart";
    private const string ANIM_REPLAYBONUSTIMER = "ReplayBonusTimer";
    private const string ANIM_REPLAYBONUSTIMERSTART = "ReplayBonusTimerStart";

    private bool m_shown = false;

    public void Show()
    {

        if (!m_shown)
        {
            m_shown = true;
            m_animatorMain.PlayAnimation(ANIM_REPLAYBONUSIN);
        }

    }

    public void Hide()
    {
        if (m_shown)
        {
            m_shown = false;
            m_animatorMain.PlayAnimation(ANIM_REPLAYBONUSOUT);
            m_animatorTimer.PlayAnimation(ANIM_REPLAYBONUSTIMERSTART);
        }
    }

    public void AnimEventTriggerTimerCountdown()
    {
        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        // The timer clip's speed is the inverse of removeReplayButtonTime. A setting of 5 gives
        // speed 0.2, stretching a one-second clip to five seconds.
        float speed = 1.0f / settings.everyplaySettings.removeReplayButtonTime;

        m_animatorTimer.PlayAnimation(ANIM_REPLAYBONUSTIMER, FinishedTimerCountdown);
        m_animatorTimer.SetAnimatorSpeed(speed);
    }

    public void FinishedTimerCountdown()
    {
        // Skips the hide when the button was already hidden before the countdown ended.
        if (m_shown)
        {
            Hide();
        }
    }

    public bool IsShown()
    {
        return m_shown;
    }
}
