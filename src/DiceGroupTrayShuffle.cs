/*
 * Adds a shuffle that replaces every dice group in the tray. A press passes a settings check and,
 * once per save, a confirmation panel. PayForShuffle then either charges the current coin price or
 * plays a rewarded video before Shuffle runs. The price is an index into the settings' cost list.
 * It is saved, so it survives restarts; each paid shuffle moves it one step up, and a restart or
 * game over sets it back to 0.
 */
using Core.Ads;
using Core.Audio;
using Core.Utils;
using Evrario;
using Evrario.Market;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A tray whose groups can all be replaced, paid with coins (the price ramps like undo's) or a
/// rewarded video. The very first shuffle asks for confirmation first.
/// </summary>
public class DiceGroupTrayShuffle : DiceGroupTray
{
    /// <summary>
    /// Reads as 1 (the default) until the first shuffle is confirmed, and is saved as 0 after that.
    /// </summary>
    const string FIRST_SHUFFLE_KEY = "first_shuffle";
    const string SHUFFLE_COIN_COST_INDEX_KEY = "shuffle_coin_cost_index";

    [SerializeField] GameObject m_firstShuffleConfirm;
    [SerializeField] Text m_shufflePrice;

    protected override void Awake()
    {
        base.Awake();
        m_firstShuffleConfirm.SetActive(false);
        UpdatePrice();
    }

    /// <summary>
    /// The shuffle button's handler.
    /// </summary>
    public void OnShufflePressed()
    {
        TensGameSettings.ShuffleSettings shuffleSettings = TensGameSettingsManager.Instance.GetGameSettings().shuffleSettings;
        // A missing or disabled shuffle setting, or disabled tray groups, makes the press do
        // nothing.
        if (shuffleSettings == null || !shuffleSettings.enabled || AreGroupsDisabled())
        {
            return;
        }

        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
        if (SaveDataManager.GetInt(FIRST_SHUFFLE_KEY, 1) == 1)
        {
            // Groups stay disabled while the confirmation panel is up; both confirm and cancel
            // enable them again.
            DisableAllGroups(true);
            m_firstShuffleConfirm.SetActive(true);
            return;
        }

        PayForShuffle();
    }

    public void FirstShuffleConfirm()
    {
        SaveDataManager.SetInt(FIRST_SHUFFLE_KEY, 0);
        m_firstShuffleConfirm.SetActive(false);
        DisableAllGroups(false);
        PayForShuffle();
    }

    public void FirstShuffleCancel()
    {
        m_firstShuffleConfirm.SetActive(false);
        DisableAllGroups(false);
    }

    void PayForShuffle()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        // Coins take precedence when both usesCoins and usesRewardAd are set; with neither set,
        // the call does nothing.
        if (settings.shuffleSettings.usesCoins)
        {
            int[] costs = settings.softCurrencySettings.shuffleCoinCosts;
            // Example: with costs {10, 20, 40} and a saved index of 5, the index is clamped to 2
            // and the price is 40.
            int index = Mathf.Min(SaveDataManager.GetInt(SHUFFLE_COIN_COST_INDEX_KEY, 0), costs.Length - 1);
            int cost = costs[index];
            if (BankManager.Instance.GetCurrencyBalance(TensCurrencies.CURRENCY_COINS) >= cost)
            {
                MutationHistoryManager.Instance.DoBankTransaction(TensCurrencies.CURRENCY_COINS, -cost, "Shuffle with coins");
                // The next index is clamped as well, so after three paid shuffles with {10, 20,
                // 40} the price stays at 40.
                SaveDataManager.SetInt(SHUFFLE_COIN_COST_INDEX_KEY, Mathf.Min(index + 1, costs.Length - 1));
                Shuffle(true, cost);
            }
            else
            {
                // The shop opens and the shuffle is tried again once coins were bought or earned.
                PopupCoinShop popup = PopupBase.ShowPopup<PopupCoinShop>("Prefabs/PopUps/PopUpShopAndOutOfCoins", button =>
                {
                    // Any other shop result leaves the tray unchanged. A purchase or watched ad
                    // re-enters PayForShuffle, which reads the balance again and may reopen the
                    // shop.
                    if (button == PopupCoinShop.PURCHASED || button == PopupCoinShop.WATCHED_AD)
                    {
                        PayForShuffle();
                    }
                });
                popup.Init(PopupCoinShop.State.OUT_OF_COINS, "shuffle");
            }
        }
        else if (settings.shuffleSettings.usesRewardAd)
        {
            AdsManager.Instance.ShowUserRequestedAd(result =>
            {
                // Results other than Finished and FailedNoInternet are ignored, leaving the tray
                // as it was.
                switch (result)
                {
                    case AdsManager.VideoResult.Finished:
                        Shuffle(false, 0);
                        break;
                    case AdsManager.VideoResult.FailedNoInternet:
                        PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
                        break;
                }
            }, "reward_ad_shuffle");
        }
    }

    /// <summary>
    /// Replaces every group, keeps the new tray in the current save slot and checks the board
    /// against it.
    /// </summary>
    void Shuffle(bool coins, int cost)
    {
        // Dice are counted before the groups are respawned, so the event reports the tray as it
        // was before the shuffle.
        int dice = CountDice();
        SpawnDiceGroups(true);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.Shuffle);
        GameplayEvents.SendTrayShuffledEvent(coins, cost, dice);
        SaveCurrentTray();
        UpdatePrice();
        m_grid.CheckForGameOver();
    }

    public override void Restart()
    {
        base.Restart();
        ResetPrice();
    }

    protected override void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
    {
        base.HandleGameOver(triggerUI, location);
        ResetPrice();
    }

    void ResetPrice()
    {
        // Only the price index is reset; the first-shuffle flag stays, so the confirmation appears
        // once per save rather than once per game.
        SaveDataManager.SetInt(SHUFFLE_COIN_COST_INDEX_KEY, 0);
        UpdatePrice();
    }

    void UpdatePrice()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        if (settings.shuffleSettings == null || !settings.shuffleSettings.usesCoins)
        {
            // When the shuffle is paid by video, or no shuffle settings exist, the label is left
            // empty.
            m_shufflePrice.text = string.Empty;
            return;
        }

        int[] costs = settings.softCurrencySettings.shuffleCoinCosts;
        m_shufflePrice.text = costs[Mathf.Min(SaveDataManager.GetInt(SHUFFLE_COIN_COST_INDEX_KEY, 0), costs.Length - 1)].ToString();
    }
}
