/*
 * Runs a timed watch-video button: Initialise stores a completion callback, plays the intro at
 * normal speed, and shows the video icon only for players without no-ads and without free ad time.
 * The intro's end starts the countdown animation, slowed to the configured time, with a ticking
 * sound when effects are on; the countdown's end plays the fail sound and the outro, and the
 * outro's end calls the callback.
 */
using Core.Analytics;
using Core.Ads;
using Core.Audio;
using Core.Utils;
using Evrario.Market;
using TensServerObjects;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class WatchVideoCountdownButtonWidget : BaseBehaviour
{
    const string ANIM_COUNTDOWN = "Countdown";
    const string ANIM_BUTTONIN = "ButtonIn";
    const string ANIM_BUTTONOUT = "ButtonOut";
    const string ANIM_STARTSTATE = "StartState";
    const string ANIM_DEFAULT = "DefaultState";
    const string SFX_COUNTDOWN_FINISHED = "LastChanceFail";

    [SerializeField] private UIAnimator m_uiAnimator;
    [SerializeField] private GameObject m_videoIcon;

    private System.Action m_callbackFinished;
    private AudioSource m_tickingCountdownAudioSource;

    protected override void Awake()
    {
        base.Awake();
        m_tickingCountdownAudioSource = GetComponent<AudioSource>();
    }

    public void Initialise(System.Action callback)
    {
        m_callbackFinished = callback;

        StartTimeCountdown();
        m_videoIcon.SetActive(!MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds() && !MonoSingleton<AdsManager>.Instance.DoesUserHaveFreeAdTime());
    }

    private void StartTimeCountdown()
    {
        m_uiAnimator.SetAnimatorSpeed(1.0f);
        m_uiAnimator.PlayAnimation(ANIM_BUTTONIN, FinishIntro);
    }

    private void FinishIntro()
    {
        //Speed for the countdown.
        float countdownSpeed = 1f / TensGameSettingsManager.Instance.GetGameSettings().oneMoreChanceCountdownTime;

        m_uiAnimator.PlayAnimation(ANIM_COUNTDOWN, FinishedCountdown);
        m_uiAnimator.SetAnimatorSpeed(countdownSpeed);

        if (m_tickingCountdownAudioSource != null && MonoSingleton<AudioManager>.Instance.SFXEnabled)
        {
            m_tickingCountdownAudioSource.Play();
        }
    }

    private void FinishedCountdown()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.LastChanceFail);

        if (m_tickingCountdownAudioSource != null)
        {
            m_tickingCountdownAudioSource.Stop();
        }

        m_uiAnimator.PlayAnimation(ANIM_BUTTONOUT, FinishedOutro);
        // Speed goes back to 1 after the outro starts, so the outro plays at normal pace rather
        // than the countdown's.
        m_uiAnimator.SetAnimatorSpeed(1.0f);
    }

    private void FinishedOutro()
    {
        if (m_callbackFinished != null)
        {
            m_callbackFinished();
        }
    }

    public void PlayDefaultAnim()
    {
        m_uiAnimator.PlayAnimation(ANIM_DEFAULT);
    }
}
