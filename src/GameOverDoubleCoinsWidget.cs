/*
 * Runs the game-over offer to multiply the coins just won by watching a rewarded video.
 * CanShowDoubleCoins decides whether to make the offer and picks the multiplier from server
 * settings. Configure then fills in the texts for that multiplier, OnWatchVideoForDouble requests
 * the ad, and AdFinished credits the extra coins and locks the button once the video finishes.
 * m_coins and m_multiplier are set in Configure and read by every later step, so Configure must
 * run first.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Ads;
using Core.Localisation;
using Core.Analytics;
using Evrario;
using TensServerObjects;

public class GameOverDoubleCoinsWidget : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] private Button m_doublePointsButton;
    [SerializeField] private Text m_textCoinsWon;
    [SerializeField] private Text m_textCoins;
    [SerializeField] private Text m_doubleCoinsButtonTextTop;
    [SerializeField] private GameObject m_videoIcon;
#pragma warning restore 0649
  
    private int m_coins;
    private float m_multiplier;

    public void Configure(int coins, float multiplier)
    {
        m_coins = coins;
        m_multiplier = multiplier;

        m_textCoinsWon.text = m_coins.ToString();

        m_doublePointsButton.interactable = true;
         
        m_textCoins.text = TextManager.Get("GameOverCounbleCoinsWidget.Coins");

        // Exact float comparison matches the 2 and 3 that CanShowDoubleCoins assigns. A multiplier
        // of 1.5 falls through to the generic format and is shown as "1.5".
        if (multiplier == 2)
        {
            m_doubleCoinsButtonTextTop.ArabicLeftCarriageReturn(TextManager.Get("GameOverDoubleCoinssWidget.DoubleCoinsTop"));
        }

        else if (multiplier == 3)
        {
            m_doubleCoinsButtonTextTop.ArabicLeftCarriageReturn(TextManager.Get("GameOverDoubleCoinssWidget.TripleCoinsTop"));
        }
        else
        {
            m_doubleCoinsButtonTextTop.ArabicLeftCarriageReturn(string.Format(TextManager.Get("GameOverDoubleCoinssWidget.MultiplyCoinsTop"), multiplier.ToString(".0")));
        }

        Dispatcher.SendEvent("double_coins_displayed", "multiplier", m_multiplier);
    }

    public void OnWatchVideoForDouble()
    {
        if (AdsManager.Instance.CanShowUserRequestedAd("gameover_double_coins"))
        {
            AdsManager.Instance.ShowUserRequestedAd(AdFinished, "gameover_double_coins");
            // The analytics event is sent when the ad is requested, before its outcome is known.
            // coin_bonus is the full multiplied amount: 40 coins at 1.5 gives 60.
            Dispatcher.SendEvent("double_coins_accepted", new Dispatcher.Param("multiplier", m_multiplier), new Dispatcher.Param("coin_amount", m_coins), new Dispatcher.Param("coin_bonus", (int)(m_coins * m_multiplier)));
        }
        else
        {
            // When no ad can be shown, the widget hides itself instead of offering a button that
            // can't work.
            gameObject.SetActive(false);
        }
    }

    private void AdFinished(AdsManager.VideoResult result)
    {
        if (result == AdsManager.VideoResult.Finished)
        {
            ProcessCoinsDoubled();
            // Banks only the extra part. For 40 coins at 1.5 it adds (int)(40 * 0.5) = 20, while
            // the display shows 60.
            MutationHistoryManager.Instance.DoBankTransaction("coin", (int)(m_coins * (m_multiplier - 1)), "Double your coins");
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

    private void ProcessCoinsDoubled()
    {
        m_doublePointsButton.interactable = false;
        m_doubleCoinsButtonTextTop.ArabicLeftCarriageReturn(TextManager.Get("GameOverDoubleCoinssWidget.DoubleCoinsTopSucess"));
        m_videoIcon.SetActive(false);
        m_textCoinsWon.text = ((int)(m_coins * m_multiplier)).ToString();
    }

    /// <summary>
    /// Returns true and writes multiplier only when an offer should appear. On false, multiplier is
    /// left unchanged.
    /// </summary>
    public static bool CanShowDoubleCoins(int coinAmount, ref float multiplier)
    {
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();

        if (gameSettings.softCurrencySettings != null && AdsManager.Instance.CanShowUserRequestedAd("gameover_double_coins"))
        {
            TensGameSettings.SoftCurrencySettings.CoinThreshold[] thresholds = gameSettings.softCurrencySettings.gameOverProb.coinThresholds;
            int bestDiff = int.MaxValue;
            int bestIndex = -1;
            
            // Picks the threshold that coinAmount exceeds by the smallest margin, which is the
            // highest threshold strictly below it; on ties the earliest wins. For example,
            // thresholds 0, 50 and 100 with 80 coins pick 50 (diff 30). If no threshold is
            // exceeded, there is no offer.
            for (int i = 0; i < thresholds.Length; i++)
            {
                TensGameSettings.SoftCurrencySettings.CoinThreshold currentThreshold = thresholds[i];
                if(coinAmount > currentThreshold.threshold)
                {
                    int diff = coinAmount - currentThreshold.threshold;
                    if(diff < bestDiff)
                    {
                        bestDiff = diff;
                        bestIndex = i;
                    }
                }
            }

            if(bestIndex != -1)
            {
                TensGameSettings.SoftCurrencySettings.CoinThreshold t = thresholds[bestIndex];
                int prob = t.appearanceProb;
                // appearanceProb is a percentage. Range(0, 100) yields 0 to 99, so a value of 30
                // gives a 30% chance.
                int randomperc = UnityEngine.Random.Range(0, 100);
                if (randomperc < prob)
                {
                    // The weights are tested in the order 1.5x, 3x, then 2x. For example, with
                    // prob15x 20, prob2x 50 and prob3x 30 the total is 100: rolls 0–19 give 1.5,
                    // rolls 20–49 give 3 and rolls 50–99 give 2.
                    int completeprob = t.prob15x + t.prob2x + t.prob3x;
                    int randomprob = UnityEngine.Random.Range(0, completeprob);
                    if (randomprob < t.prob15x)
                    {
                        multiplier = 1.5f;
                    }
                    else if (randomprob < t.prob15x + t.prob3x)
                    {
                        multiplier = 3f;
                    }
                    else
                    {
                        multiplier = 2f;
                    }
                    return true;
                }
            }
            return false;
        }
        return false;
    }
}
