/*
 * Sets up the game-over one-more-chance video prompt each time the widget is enabled. When the
 * settings enable the variant, it shows the countdown button and hides the continue and no-thanks
 * buttons. After a short delay it starts the countdown, and when the countdown ends it reports the
 * game over as if no thanks had been pressed.
 */
using UnityEngine;
using Core.Ads;
using Core.Utils;
using Core.Analytics;
using TensServerObjects;
using System.Collections;
public class GameOverWatchVideoWidget : BaseBehaviour
{
#pragma warning disable 0649
    [SerializeField] private WatchVideoCountdownButtonWidget m_watchVideoCountdownButtonWidget;
    [SerializeField] private GameObject m_ContinuePlayingButton;
    [SerializeField] private GameObject m_noThanksButton;
#pragma warning restore 0649

    private const float COUNTDOWN_BUTTON_INTRO_DELAY = 0.4f;

    protected override void OnEnable()
    {
        base.OnEnable();
        SetupForMode();
    }
    private void SetupForMode()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        // When the variant is off, nothing is changed and the buttons keep the state the scene
        // gives them.
        if (settings.oneMoreChanceVariant)
        {
            m_watchVideoCountdownButtonWidget.gameObject.SetActive(true);
            m_watchVideoCountdownButtonWidget.PlayDefaultAnim();
            m_ContinuePlayingButton.SetActive(false);

            m_noThanksButton.SetActive(false);

            StartCoroutine(StartCountdown());
        }
    }
    private IEnumerator StartCountdown()
    {
        // Starts the countdown 0.4 s after the button's default animation is started.
        yield return new WaitForSeconds(COUNTDOWN_BUTTON_INTRO_DELAY);
        m_watchVideoCountdownButtonWidget.Initialise(CountdownFinished);
    }
    private void CountdownFinished()
    {
        // Reports the game over with the same location and event name as a no-thanks press.
        GameplayEvents.SendGameOverEvent(true, ScoreBar.GameoverLocation.VIDEO_NO_THANKS);
        Dispatcher.SendEvent("game_over_no_thanks_pressed");
    }
}
