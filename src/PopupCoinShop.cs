/*
 * A coin shop popup opens either as a plain shop or as an out-of-coins prompt, and offers a
 * rewarded video and three in-app coin packs. Init sets everything up: it picks the title from the
 * state, reads the video reward from game settings, looks up the three products to show their
 * prices and coin amounts, shows the balance, sends analytics and sets up the free no-ads badges.
 * Button handlers start an ad or a purchase. Their callbacks award coins or refresh the balance,
 * report WATCHED_AD, PURCHASED or CLOSED through m_callback, and close the popup. A
 * currency-updated subscription, held from Awake to OnDestroy, keeps the balance text current.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using Evrario;
using Evrario.Market;
using EvrarioObjects;

public class PopupCoinShop : PopupBase
{
	/// <summary>
	/// These keys go to NoAdsWithPurchaseManager. Pack indices 0, 1 and 2 in ProductPurchased map
	/// to keys 1, 2 and 3.
	/// </summary>
	private const string COIN_PACK_1_ADMIN_KEY = "CoinPack1";
	private const string COIN_PACK_2_ADMIN_KEY = "CoinPack2";
	private const string COIN_PACK_3_ADMIN_KEY = "CoinPack3";

	public const string PREFAB_NAME = "Prefabs/PopUps/PopUpShopAndOutOfCoins";

	[SerializeField] private Text m_titleText = null;

	[SerializeField] private GameObject m_watchVideoObject = null;
	[SerializeField] private Text m_watchVideoCoinsRewardText = null;

	[SerializeField] private Text m_coinPack1PriceText = null;
	[SerializeField] private Text m_coinPack2PriceText = null;
	[SerializeField] private Text m_coinPack3PriceText = null;

	[SerializeField] private Text m_coinPack1RewardText = null;
	[SerializeField] private Text m_coinPack2RewardText = null;
	[SerializeField] private Text m_coinPack3RewardText = null;

	[SerializeField] private Text m_currentCoinTotal = null;

	[SerializeField] private FreeNoAdsOffer m_freeNoAds1 = null;
	[SerializeField] private FreeNoAdsOffer m_freeNoAds2 = null;
	[SerializeField] private FreeNoAdsOffer m_freeNoAds3 = null;

	/// <summary>
	/// The state picks the title, the analytics event and the location label. NUM comes after the
	/// real states, so its value equals their count, 2.
	/// </summary>
	public enum State
	{
		SHOP,
		OUT_OF_COINS,

		NUM
	}

	/// <summary>
	/// Result codes passed to m_callback: CLOSED on close or on an unsuccessful purchase,
	/// WATCHED_AD after a finished video, PURCHASED after a successful purchase.
	/// </summary>
	public const int CLOSED = 0;
	public const int WATCHED_AD = 1;
	public const int PURCHASED = 2;

	private State m_state = State.SHOP;

	/// <summary>
	/// This is set only in Init, and only when game settings and their coinShop section exist.
	/// Otherwise it stays 0, and a finished video awards 0 coins.
	/// </summary>
	private int m_coinsToAwardFromVideo = 0;

	private Product m_productCoinPack1;
	private Product m_productCoinPack2;
	private Product m_productCoinPack3;

	protected override void Awake()
	{
		base.Awake();

		// OnDestroy removes this handler again, so the static event never calls into a destroyed
		// popup.
		CurrencyEvents.CurrencyUpdated += HandleCurrencyUpdated;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		CurrencyEvents.CurrencyUpdated -= HandleCurrencyUpdated;
	}

	public void Init(State state, string location = null)
	{
		m_state = state;

		if (m_state == State.SHOP)
		{
			m_titleText.text = TextManager.Get("CoinShop.TitleShop");
		}
		else if(m_state == State.OUT_OF_COINS)
		{
			m_titleText.text = TextManager.Get("CoinShop.OutOfCoins");
		}

		// Rewarded for watching video
		var gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		// When the settings or their coinShop section are missing, the video row keeps the active
		// state it has in the prefab.
		if (gameSettings != null && gameSettings.coinShop != null)
		{
			m_coinsToAwardFromVideo = gameSettings.softCurrencySettings.freeCoinsForVideo;
			// The video row is shown only when an ad is ready for this placement and the settings
			// enable it.
			m_watchVideoObject.SetActive(AdsManager.Instance.CanShowUserRequestedAd(Constants.PlacementIds.AD_FOR_COINS) && gameSettings.coinShop.showWatchVideoForCoins);
			m_watchVideoCoinsRewardText.text = CoinWidget.FormatNumber(m_coinsToAwardFromVideo);
		}
			
		// IAPs
		m_productCoinPack1 = ProductManager.Instance.GetProductWithClientID("product_coin_pack_1");
		m_productCoinPack2 = ProductManager.Instance.GetProductWithClientID("product_coin_pack_2");
		m_productCoinPack3 = ProductManager.Instance.GetProductWithClientID("product_coin_pack_3");

		m_coinPack1PriceText.text = m_productCoinPack1.localizedPrice;
		m_coinPack2PriceText.text = m_productCoinPack2.localizedPrice;
		m_coinPack3PriceText.text = m_productCoinPack3.localizedPrice;

		m_coinPack1RewardText.text = CoinWidget.FormatNumber(m_productCoinPack1.GetCurrencyQuantity("coin"));
		m_coinPack2RewardText.text = CoinWidget.FormatNumber(m_productCoinPack2.GetCurrencyQuantity("coin"));
		m_coinPack3RewardText.text = CoinWidget.FormatNumber(m_productCoinPack3.GetCurrencyQuantity("coin"));

		// Balance
		UpdateCoinsText();

		// Analytics
		if (state == State.SHOP)
		{
			// location is used only for analytics. In SHOP it is sent as LOCATION, otherwise as
			// CAUSE.
			Dispatcher.SendEvent(AnalyticsEvent.BALANCE_PRESSED, AnalyticsParam.LOCATION, location);
		}
		else
		{
			Dispatcher.SendEvent(AnalyticsEvent.OUT_OF_COINS_POPUP, AnalyticsParam.CAUSE, location);
		}

		FreeNoAds();
	}

	private void FreeNoAds()
	{
		// Badges appear only while no-ads has not been bought. Each pack's badge is shown on its
		// own, with that pack's free time.
		if (!ProductManager.Instance.HasPurchasedNoAds())
		{
			if (NoAdsWithPurchaseManager.Instance.HasFreeNoAdsTime(COIN_PACK_1_ADMIN_KEY))
			{
				m_freeNoAds1.gameObject.SetActive(true);
				int freeTime = NoAdsWithPurchaseManager.Instance.GetFreeNoAdsTime(COIN_PACK_1_ADMIN_KEY);
				m_freeNoAds1.Init(freeTime);
			}
			else
			{
				m_freeNoAds1.gameObject.SetActive(false);
			}

			if (NoAdsWithPurchaseManager.Instance.HasFreeNoAdsTime(COIN_PACK_2_ADMIN_KEY))
			{
				m_freeNoAds2.gameObject.SetActive(true);
				int freeTime = NoAdsWithPurchaseManager.Instance.GetFreeNoAdsTime(COIN_PACK_2_ADMIN_KEY);
				m_freeNoAds2.Init(freeTime);
			}
			else
			{
				m_freeNoAds2.gameObject.SetActive(false);
			}

			if (NoAdsWithPurchaseManager.Instance.HasFreeNoAdsTime(COIN_PACK_3_ADMIN_KEY))
			{
				m_freeNoAds3.gameObject.SetActive(true);
				int freeTime = NoAdsWithPurchaseManager.Instance.GetFreeNoAdsTime(COIN_PACK_3_ADMIN_KEY);
				m_freeNoAds3.Init(freeTime);
			}
			else
			{
				m_freeNoAds3.gameObject.SetActive(false);
			}
		}
		else
		{
			m_freeNoAds1.gameObject.SetActive(false);
			m_freeNoAds2.gameObject.SetActive(false);
			m_freeNoAds3.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The passed amount is ignored; the balance is read again from BankManager.
	/// </summary>
	private void HandleCurrencyUpdated(int amount)
	{
		UpdateCoinsText();
	}

	private void UpdateCoinsText()
	{
		m_currentCoinTotal.text = BankManager.Instance.GetCurrencyBalance(Constants.CurrencyAdminKeys.COIN).ToString();
	}

	private void VideoFinishedCallback(AdsManager.VideoResult videoResult)
	{
		// Only Finished awards coins and closes the popup. FailedNoInternet opens a no-connection
		// popup and leaves this one open. Other results do nothing.
		switch (videoResult)
		{
			case AdsManager.VideoResult.Finished:
				AudioManager.Instance.PlayOneShot(AudioClips.CoinReceived);
				MutationHistoryManager.Instance.DoBankTransaction(Constants.CurrencyAdminKeys.COIN, m_coinsToAwardFromVideo, "Video reward");

				// Here the callback runs before Close, while in ProductPurchased it runs after
				// Close.
				if (m_callback != null)
				{
					m_callback(WATCHED_AD);
				}
				Close();
				break;

			case AdsManager.VideoResult.FailedNoInternet:
				ShowPopup<PopupNoConnection>(PopupNoConnection.PREFAB_NAME);
				break;

			default:
				break;
		}
	}

	private void ProductPurchased(ProductManager.PurchaseResult result, int pack)
	{
		// The balance is broadcast for every result, including failures, so listeners such as this
		// popup's own handler refresh.
		int currencyAmount = BankManager.Instance.GetCurrencyBalance(Constants.CurrencyAdminKeys.COIN);
		CurrencyEvents.SendEventCurrencyUpdate(currencyAmount);

		if (result == ProductManager.PurchaseResult.SUCCESS)
		{
			switch (pack)
			{
				case 0:
					NoAdsWithPurchaseManager.Instance.OnProductPurchased(COIN_PACK_1_ADMIN_KEY);
					break;

				case 1:
					NoAdsWithPurchaseManager.Instance.OnProductPurchased(COIN_PACK_2_ADMIN_KEY);
					break;

				case 2:
					NoAdsWithPurchaseManager.Instance.OnProductPurchased(COIN_PACK_3_ADMIN_KEY);
					break;
			}
		}

		// The coin sound and Close happen whatever the result, so a failed purchase also closes
		// the shop and reports CLOSED.
		AudioManager.Instance.PlayOneShot(AudioClips.CoinReceived);

		Close();

		if (m_callback != null)
		{
			m_callback(result == ProductManager.PurchaseResult.SUCCESS ? PURCHASED : CLOSED);
		}
	}

	public void OnWatchVideoPressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);

		// Availability is checked again because it may have changed since Init. If no ad is ready,
		// the press does nothing beyond the sound.
		if (AdsManager.Instance.CanShowUserRequestedAd(Constants.PlacementIds.AD_FOR_COINS))
		{
			AdsManager.Instance.ShowUserRequestedAd(VideoFinishedCallback, Constants.PlacementIds.AD_FOR_COINS);
			PressedVideoAnalytics();
		}
	}

	private void PressedVideoAnalytics()
	{
		// For example, in OUT_OF_COINS with a reward of 50, this sends location
		// "out_of_coins_popup" and amount 50.
		Dispatcher.SendEvent(AnalyticsEvent.WATCH_VIDEO_FOR_COINS, new Dispatcher.Param(AnalyticsParam.LOCATION, (m_state == State.SHOP ? "coin_shop" : "out_of_coins_popup")), new Dispatcher.Param(AnalyticsParam.AMOUNT, m_coinsToAwardFromVideo));
	}

	public void OnCoinPack1Pressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);

		// The zero-based pack index passed to ProductPurchased selects which no-ads key is
		// credited on success.
		ProductManager.Instance.BuyProduct(m_productCoinPack1, (product, result) =>
		{
			ProductPurchased(result, 0);
		});
	}

	public void OnCoinPack2Pressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);

		ProductManager.Instance.BuyProduct(m_productCoinPack2, (product, result) =>
		{
			ProductPurchased(result, 1);
		});
	}

	public void OnCoinPack3Pressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);

		ProductManager.Instance.BuyProduct(m_productCoinPack3, (product, result) =>
		{
			ProductPurchased(result, 2);
		});
	}

	public void OnClosePressed()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.ButtonNegative);

		// The callback is told CLOSED before the popup closes.
		if (m_callback != null)
		{
			m_callback(CLOSED);
		}

		Close();
	}
}
