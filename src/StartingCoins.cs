/*
 * Grants the one-time coin gift and then destroys its own object. With no network it awards at
 * once, using whatever settings are loaded; otherwise it waits for the first settings update. A
 * saved flag limits the gift to once per save data, and the amount comes from
 * softCurrencySettings.
 */
using System;
using Core.Utils;
using Evrario;
using Evrario.Market;
using Evrario.Utils;
using UnityEngine;
using Random = UnityEngine.Random;

public class StartingCoins : MonoSingleton<StartingCoins>
{
	protected override void Init()
	{
		if (UnityEngine.Application.internetReachability == NetworkReachability.NotReachable)
		{
			AwardFreeCoins();
		}
		else
		{
			EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
		}

		
	}

	//-- PRIVATE ---------------------------------------
	private void HandleRecievedGameSettings()
	{
		// Unsubscribes first so later settings updates never call back into an object that is
		// about to be destroyed.
		EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;

		AwardFreeCoins();
	}
	
	private void AwardFreeCoins()
	{
		bool alreadyGifted = SaveDataManager.GetBool("bank_currency_gift_registration", false);
		if (!alreadyGifted)
		{
			TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
			int coinsToGift = gameSettings.softCurrencySettings.giftedCoins;
		
			MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction (TensCurrencies.CURRENCY_COINS, coinsToGift, "Free coins awarded");
			
			SaveDataManager.SetBool("bank_currency_gift_registration", true);
		}

		Destroy(gameObject);
	}
}
