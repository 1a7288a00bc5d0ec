/*
 * Runs the rate-the-app prompt: the player taps a star, and the rating is compared with a
 * threshold from game settings to choose between a store-review path and an email-feedback path. A
 * rating above the threshold locks in at once; a lower one locks only after a delay, so the player
 * can still change it in that window. OnConfirmPressed acts on the stored rating and closes the
 * widget, while OnNotNowPressed closes it and tells the rate-app manager the player deferred.
 */
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using Core.Localisation;
using EvrarioObjects;
using Evrario;
using Core.Utils;
using Core.Analytics;

public class RatingWidget : BaseBehaviour
{
    public const string PREFAB_NAME = "RatingWidget";

    const string ANIM_THANKSFORALLTHESTARS = "ThanksForAllTheStars";
    const string ANIM_THANKSFORTHERATING = "ThanksForTheRating";
    const string ANIM_PLEASEGIVEUSFEEDBACK = "PleaseGiveUsFeedback";
    const string ANIM_RATEUS = "RateUs";

    const float SHOW_BUTTON_DELAY = 1.5f;

    [SerializeField] Toggle[] m_stars;
    [SerializeField] Text m_title;
    [SerializeField] Text m_confirmText;
    [SerializeField] Text m_actionLaterText;
    [SerializeField] UI.UIAnimator m_animator;

    Coroutine m_showButtonsCoroutine;

    int m_rating;
    bool m_rated = false;

    protected override void Awake()
    {
        base.Awake();

        m_title.text = TextManager.Get("RatingWidget.Title");
    }

    public void OnStarPressed(int number)
    {
        if(m_rated)
        {
            return;
        }

        GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();

        m_rating = number;
        // Stars below the rating turn on and the rest off; e.g. number 3 with five stars lights
        // indices 0, 1 and 2.
        for (int i = 0; i < m_stars.Length; ++i)
        {
            m_stars[i].isOn = i < m_rating;
        }

        // The test is strictly greater, so a rating equal to the threshold takes the feedback
        // path.
        if(m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            m_title.text = TextManager.Get("RatingWidget.ReviewTitle");
            m_confirmText.text = TextManager.Get("RatingWidget.Review");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");

            if(m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }

            m_animator.PlayAnimation(ANIM_THANKSFORALLTHESTARS);
            m_rated = true;
        }
        else
        {
            m_confirmText.text = TextManager.Get("RatingWidget.GiveFeedback");
            m_actionLaterText.text = TextManager.Get("RatingWidget.NotNow");

            if (m_showButtonsCoroutine != null)
            {
                StopCoroutine(m_showButtonsCoroutine);
            }

            // Restarting the coroutine resets the delay on each low-rating tap, so only the last
            // tap within SHOW_BUTTON_DELAY seconds reaches the feedback screen.
            m_showButtonsCoroutine = StartCoroutine(ShowButtonsCoroutine());
        }
    }

    IEnumerator ShowButtonsCoroutine()
    {
        yield return new WaitForSeconds(SHOW_BUTTON_DELAY);

        m_title.text = TextManager.Get("RatingWidget.FeedbackTitle");
        m_animator.PlayAnimation(ANIM_PLEASEGIVEUSFEEDBACK);
        m_rated = true;
    }

    public void OnNotNowPressed()
    {
        gameObject.SetActive(false);
        MonoSingleton<RateAppManager>.Instance.SetAppRatedPositiveNotNow();
    }
    
    public void OnConfirmPressed()
    {
        GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
        // The analytics event is sent before branching, so both paths record the rating.
        Dispatcher.SendEvent("rate_us_pressed", "rating", m_rating.ToString());
        if (m_rating > gameSettings.ratingsSettings.ratingReviewThreshold)
        {
            MonoSingleton<RateAppManager>.Instance.GoToRateUsPage();

            ShopDiceSkin skin = MonoSingleton<ThemeManager>.Instance.GetRateUsDiceSkin();
            InventoryItem inventoryItem = MonoSingleton<Evrario.Market.InventoryItemManager>.Instance.GetInventoryItemWithClientID("Dice Skin 0 Colour Dot");

            // The skin is granted only when the item exists and is not yet owned, so confirming
            // again does not record a second transaction.
            if (inventoryItem != null && !MonoSingleton<Evrario.Market.InventoryItemManager>.Instance.GetPlayerOwnsInventoryItem(inventoryItem))
            {
                MonoSingleton<MutationHistoryManager>.Instance.DoInventoryTransaction(inventoryItem.code);

                MonoSingleton<ThemeManager>.Instance.UnlockSkin(skin);
                MonoSingleton<ThemeManager>.Instance.PlayUnlockedNewDiceForRecentlyUnlocked();
            }
        }
        else
        {
            LeaveFeedback();
        }

        gameObject.SetActive(false);
    }

    public void LeaveFeedback()
    {
        string playerID = MonoSingleton<PlayerHandler>.Instance.GetPlayerID();
        string version = TensServer.Instance.AuthDetails.authGameEditionVersion;

        string recipient = TextManager.Get("StartScreen.EmailRecipient");
        string subject = EscapeURL(TextManager.Get("StartScreen.EmailSubject"));
        string body = EscapeURL("PlayerID: " + playerID + "\n" + "Version: " + version);
        string url = "mailto:" + recipient + "?subject=" + subject + "&body=" + body;

        Application.OpenURL(url);

        Dispatcher.SendEvent("email_feedback_clicked");
    }

    private string EscapeURL(string url)
    {
        return WWW.EscapeURL(url).Replace("+", "%20");
    }
}
