/*
 * Runs the undo button for a grid. It listens to gameplay, ad and settings events, enables after a
 * completed turn when the grid can undo, and disables when a turn starts. Settings pick ads or
 * coins as payment and show the matching container. Coin prices climb through a server list by a
 * saved index that resets on restart and on game over. TryUndo pays by the chosen method, or skips
 * payment when undo is free or outside levels before FTUE completion, and then sends an undo_used
 * event. Initialize must run before turn events arrive, because the handlers use m_gridCreator
 * without a null check.
 */
using UnityEngine;
using UnityEngine.UI;

using Core.Analytics;
using Core.Ads;
using Core.Utils;
using Core.Localisation;
using Core.Events;
using Evrario;
using Evrario.Market;
using Evrario.Utils;

public class UndoButton : BaseBehaviour
{
	[SerializeField]
	private Button m_button;

	[Header("Ads")]
	[SerializeField]
	private GameObject m_undoWithAdsContainer;
	[SerializeField]
	private GameObject m_adsIcon;
	[SerializeField]
	private GameObject m_adsIconDisabled;

	[Header("Coins")]
	[SerializeField]
	private GameObject m_undoWithCoinsContainer;
	[SerializeField]
	private GameObject m_coinsIcon;
	[SerializeField]
	private GameObject m_coinsIconDisabled;
	[SerializeField]
	private Text m_coinPrice;
	
	private bool m_undoWithAds;
	private GridCreator m_gridCreator;
	private int m_coinCostIndex;
	private int m_coinsCost;
	private int m_undosUsed;
	
	/// <summary>
	/// Handlers are subscribed here and removed only in OnDestroy, so they still run while the
	/// object is inactive.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		AdEvents.RewardAdAvailability += HandleRewardAdAvailability;
		GameplayEvents.Restart += HandleRestart;
		GameplayEvents.TurnComplete += TryEnable;
		GameplayEvents.TurnStarted += Disable;
		GameplayEvents.GameOver += HandleGameOver;

		EvrarioEvents.GameSettingsUpdated += UpdateState;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		AdEvents.RewardAdAvailability -= HandleRewardAdAvailability;
		GameplayEvents.Restart -= HandleRestart;
		GameplayEvents.TurnComplete -= TryEnable;
		GameplayEvents.TurnStarted -= Disable;
		GameplayEvents.GameOver -= HandleGameOver;

		EvrarioEvents.GameSettingsUpdated -= UpdateState;
	}

	/// <summary>
	/// Rereads the saved index on each call, so the price step survives reloads. When undo is free
	/// the label shows 0 and the index is not clamped.
	/// </summary>
	private void UpdateState()
	{
		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		m_undoWithAds = !gameSettings.undoUsesCoins;
		m_undoWithAdsContainer.SetActive(m_undoWithAds);
		m_undoWithCoinsContainer.SetActive(!m_undoWithAds);
		
		m_coinCostIndex = GamePlaySaveManager.GetUndoCoinCostIndex();
		
		if (GameSettingsUtils.ShouldGiveFreeUndo())
		{
			m_coinPrice.text = "0";
		}
		else
		{
			// A saved index past the end of undoCoinCosts, for example after the server list gets
			// shorter, takes the last price.
			m_coinCostIndex = Mathf.Min(m_coinCostIndex, gameSettings.softCurrencySettings.undoCoinCosts.Length - 1);
			m_coinPrice.text = gameSettings.softCurrencySettings.undoCoinCosts[m_coinCostIndex].ToString();
		}
	}
	
	/// <summary>
	/// Resets the price step and the undo count, saves the index, then reinitialises if a grid is
	/// known so the label and disabled state match a fresh game.
	/// </summary>
	private void HandleRestart()
	{
		m_coinCostIndex = 0;
		m_undosUsed = 0;
		GamePlaySaveManager.SetUndoCoinCostIndex(m_coinCostIndex);
		
		if (m_gridCreator != null)
		{
			Initialize(m_gridCreator);
		}
	}

	public void Initialize(GridCreator gridCreator)
	{
		m_gridCreator = gridCreator;

		UpdateState();
		Disable();
	}

	/// <summary>
	/// Acts only in ads mode after FTUE: the button is live only when the grid can undo and a
	/// reward ad is available, and the icons follow that state.
	/// </summary>
	private void HandleRewardAdAvailability(bool available)
	{
		if (m_undoWithAds && LevelManager.Instance.GetFTUECompeleted())
		{
			m_button.interactable = m_gridCreator.CanUndo() && available;
			m_adsIcon.SetActive(m_button.interactable);
			m_adsIconDisabled.SetActive(!m_button.interactable);
		}
	}
	
	/// <summary>
	/// Shows only the disabled icon of the current payment mode.
	/// </summary>
	public void Disable()
	{
		m_button.interactable = false;
		m_adsIcon.SetActive(false);
		m_coinsIcon.SetActive(false);
		m_adsIconDisabled.SetActive(m_undoWithAds);
		m_coinsIconDisabled.SetActive(!m_undoWithAds);
	}
	
	public bool IsEnabled()
	{
		return m_button.interactable;
	}

	public void Enable()
	{
		m_button.interactable = true;
		m_adsIcon.SetActive(m_undoWithAds);
		m_coinsIcon.SetActive(!m_undoWithAds);
		m_adsIconDisabled.SetActive(false);
		m_coinsIconDisabled.SetActive(false);
	}
	
	public void TryEnable()
	{
		if (m_gridCreator.CanUndo())
		{
			Enable();
		}
	}

	/// <summary>
	/// Before FTUE completion the grid check is skipped. Outside levels (negative number), undo is
	/// then free and sends no event. Inside a level, the paid path still runs.
	/// </summary>
	public void TryUndo()
	{
		bool ftueComplete = LevelManager.Instance.GetFTUECompeleted();
		
		if(m_gridCreator.CanUndo() || !ftueComplete)
		{
			if (LevelManager.Instance.GetLevelNumber() < 0 && !ftueComplete)
			{
				m_gridCreator.Undo();
				Disable();
				return;
			} 
			else if (m_undoWithAds)
			{
				UndoWithAds();
				// The count rises as soon as payment starts, before an ad ends or a coin shop
				// purchase happens.
				m_undosUsed++;
			}
			else
			{
				UndoWithCoins();
				m_undosUsed++;
			}

			
			string type;
			if (GameSettingsUtils.ShouldGiveFreeUndo())
			{
				type = "free";
			}
			else if (m_undoWithAds)
			{
				type = "video";
			}
			else
			{
				type = "coins";
			}
			
			// cost reports m_coinsCost, which only UndoWithCoins sets.
			Dispatcher.SendEvent("undo_used",
				 new Dispatcher.Param("count", m_undosUsed),
				 new Dispatcher.Param("cost", m_coinsCost),
				 new Dispatcher.Param("method", type)
				 );
		}
	}

	/// <summary>
	/// Resets only the price step; the undo count is left for HandleRestart.
	/// </summary>
	private void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
	{
		m_coinCostIndex = 0;
		GamePlaySaveManager.SetUndoCoinCostIndex(m_coinCostIndex);
	}

	/// <summary>
	/// Stops at max, so with three prices an index of 2 stays 2.
	/// </summary>
	private void IncreaseCoinCostIndex(int max)
	{
		m_coinCostIndex = Mathf.Min(m_coinCostIndex + 1, max);
		GamePlaySaveManager.SetUndoCoinCostIndex(m_coinCostIndex);
	}

	/// <summary>
	/// Charges the current step's price, undoes, then advances the shown price. Without enough
	/// coins it opens the coin shop, whose callback retries this method after a purchase or a
	/// watched ad, and the price is read again at that point.
	/// </summary>
	private void UndoWithCoins()
	{
		if (GameSettingsUtils.ShouldGiveFreeUndo()) {
			m_gridCreator.Undo();
			Disable();
			return;
		}

		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		m_coinsCost = gameSettings.softCurrencySettings.undoCoinCosts[m_coinCostIndex];
		
		if (BankManager.Instance.GetCurrencyBalance(TensCurrencies.CURRENCY_COINS) >= m_coinsCost)
		{
			MutationHistoryManager.Instance.DoBankTransaction(TensCurrencies.CURRENCY_COINS, -m_coinsCost, "Undo with coins");
			
			m_gridCreator.Undo();
			Disable();

			IncreaseCoinCostIndex(gameSettings.softCurrencySettings.undoCoinCosts.Length - 1);
			m_coinPrice.text = gameSettings.softCurrencySettings.undoCoinCosts[m_coinCostIndex].ToString();
		}
		else
		{
			PopupCoinShop popup = PopupBase.ShowPopup<PopupCoinShop>("Prefabs/PopUps/PopUpShopAndOutOfCoins", CoinShopCallback);
			popup.Init(PopupCoinShop.State.OUT_OF_COINS, "undo");
		}
	}

	private void CoinShopCallback(int button)
	{
		if (button == PopupCoinShop.PURCHASED || button == PopupCoinShop.WATCHED_AD)
		{
			UndoWithCoins();
		}
	}

	/// <summary>
	/// Undo runs when the ad finishes and also when it fails. A no-internet result shows a popup
	/// instead, and any other result leaves the grid unchanged.
	/// </summary>
	private void UndoWithAds()
	{
		if (GameSettingsUtils.ShouldGiveFreeUndo()) {
			m_gridCreator.Undo();
			Disable();
			return;
		}

		AdsManager.Instance.ShowUserRequestedAd((AdsManager.VideoResult result) => {
			switch (result)
			{
				case AdsManager.VideoResult.Failed:
				case AdsManager.VideoResult.Finished:
					m_gridCreator.Undo();
					Disable();
					break;
				case AdsManager.VideoResult.FailedNoInternet:
					Core.Utils.PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
					break;
				default:
					break;
			}
		}, "undo");
	}
}
