/*
 * Holds the client IDs for the store products and legacy dice skins. It also turns server game
 * settings into the concrete product IDs to use for no-ads, expert mode and subscription.
 */
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;
using Evrario.Market;
using EvrarioObjects;

public class TensProducts : Products
{
	// ------------------------------------------------------------------------------------------------------------------------------------------------
	// NEW MARKET PRODUCT ID'S
	// Realised that Android product id's can't exceed 19 characters. we use application.identifier to form the full product id ie com.evrario.tens.iap
	
	public const string LIFE_SHOP_PACK_1_CLIENT_ID = "product_life_pack_1";
	public const string LIFE_SHOP_PACK_2_CLIENT_ID = "product_life_pack_2";
	public const string LIFE_SHOP_PACK_3_CLIENT_ID = "product_life_pack_3";
	public const string COIN_SHOP_PACK_1_CLIENT_ID = "product_coin_pack_1";
	public const string COIN_SHOP_PACK_2_CLIENT_ID = "product_coin_pack_2";
	public const string COIN_SHOP_PACK_3_CLIENT_ID = "product_coin_pack_3";
	public const string NO_ADS_CLIENT_ID_0 = "tens_no_ads";
	public const string NO_ADS_CLIENT_ID_1 = "tens_no_ads_1";
	public const string NO_ADS_CLIENT_ID_2 = "tens_no_ads_2";
	public const string EXPERT_MODE_0_CLIENT_ID = "product_expert_mode_1";
	public const string EXPERT_MODE_1_CLIENT_ID = "product_expert_mode_2";
	public const string EXPERT_MODE_2_CLIENT_ID = "product_expert_mode_3";
	public const string LEGACY_DICE_NEON_CLIENT_ID = "Dice Skin 0 Neon";
	public const string LEGACY_DICE_CHRISTMAS_PRESENT_CLIENT_ID = "Dice Skin 16 Christmas Present";
	public const string LEGACY_DICE_COLOUR_DOT_CLIENT_ID = "Dice Skin 0 Colour Dot";
	public const string LEGACY_DICE_PIZZA_CLIENT_ID = "Dice Skin 0 Pizza";
	public const string LEGACY_DICE_HALLOWEEN_SPIDER_CLIENT_ID = "Dice Skin 14 HalloweenSpider";
	public const string LEGACY_DICE_CHRISTMAS_TREE_CLIENT_ID = "Dice Skin 15 Christmas Tree";
	public const string LEGACY_DICE_SCIFI_CLIENT_ID = "Dice Skin 0 Scifi";
	public const string LEGACY_DICE_POOL_CLIENT_ID = "Dice Skin 0 Pool";
	public const string LEGACY_DICE_STARS_AND_STRIPES_CLIENT_ID = "Dice Skin 3 Stars and Stripes";
	public const string LEGACY_DICE_SNOWMAN_CLIENT_ID = "Dice Skin 17 Snowman";
	public const string LEGACY_DICE_HALLOWEEN_CLIENT_ID = "Dice Skin 13 Halloween";
	public const string LEGACY_DICE_VALENTINES_CLIENT_ID = "Dice Skin 0 Valentines";
	public const string LEGACY_DICE_FB_APP_INVITE_CLIENT_ID = "Dice Skin 0 White Dot";
	public const string LEGACY_DICE_NUMERICAL_CLIENT_ID = "Dice Skin 7 Numerical";
	public const string SPECIAL_OFFER_1_CLIENT_ID = "tens_special_offer_1";
	public const string SPECIAL_OFFER_2_CLIENT_ID = "tens_special_offer_2";

	/// <summary>
	/// The no-ads variant is chosen on the server as an integer and mapped to a client ID by
	/// GetNoAdsProductClientID.
	/// </summary>
	public override string GetNoAdsProduct()
	{
		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		return GetNoAdsProductClientID(gameSettings.noAdsProduct);
	}
	
	/// <summary>
	/// The subscription product ID is taken directly from the server's subscription settings.
	/// </summary>
	public override string GetSubscriptionProductID()
	{
		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		return gameSettings.subscriptionSettings.productID;
	}

	/// <summary>
	/// Decides whether a dice skin is hidden from the shop unless the player already has it.
	/// </summary>
	public static bool GetShouldDiceOnlyAppearInShopIfUnlocked(string clientID)
	{
		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		
		switch (clientID)
		{
			// The app-invite die is checked first because its answer depends on a setting: it is
			// hidden unless unlocked only while app invites are inactive.
			case LEGACY_DICE_FB_APP_INVITE_CLIENT_ID:
				return !gameSettings.fbAppInviteActive;
		}
		
		switch(clientID)
		{
			// Each listed legacy die is hidden from the shop unless unlocked. The colour-dot ID
			// here is the same string as TensInventoryItems.DICE_COLOUR_DOT_CLIENT_ID.
			case LEGACY_DICE_NEON_CLIENT_ID:
			case LEGACY_DICE_CHRISTMAS_PRESENT_CLIENT_ID:
			case LEGACY_DICE_COLOUR_DOT_CLIENT_ID:
			case LEGACY_DICE_PIZZA_CLIENT_ID:
			case LEGACY_DICE_HALLOWEEN_SPIDER_CLIENT_ID:
			case LEGACY_DICE_CHRISTMAS_TREE_CLIENT_ID:
			case LEGACY_DICE_SCIFI_CLIENT_ID:
			case LEGACY_DICE_POOL_CLIENT_ID:
			case LEGACY_DICE_STARS_AND_STRIPES_CLIENT_ID:
			case LEGACY_DICE_SNOWMAN_CLIENT_ID:
			case LEGACY_DICE_HALLOWEEN_CLIENT_ID:
			case LEGACY_DICE_VALENTINES_CLIENT_ID:
				return true;

            default:
                return false;
		}
	}

	/// <summary>
	/// Expert mode's die is the neon legacy die, which is also in the list above that is shown in
	/// the shop only once unlocked.
	/// </summary>
	public static string GetExpertModeDiceClientID()
	{
		return LEGACY_DICE_NEON_CLIENT_ID;
	}
	
	public static string GetExpertModeProductClientID()
	{
		TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		string clientID;
		// Settings value 0 gives "product_expert_mode_1" and 1 gives "product_expert_mode_2". Any
		// other value, negative ones included, falls back to "product_expert_mode_3".
		switch (gameSettings.expertModeProduct)
		{
		case 0:
			clientID = EXPERT_MODE_0_CLIENT_ID;
			break;
		case 1:
			clientID = EXPERT_MODE_1_CLIENT_ID;
			break;
		default:
			clientID = EXPERT_MODE_2_CLIENT_ID;
			break;
		}
		return clientID;
	}

	public static string GetNoAdsProductClientID(int id)
	{
		string clientID;

		// For example, id 0 gives "tens_no_ads", id 1 gives "tens_no_ads_1", and any other value,
		// such as 5 or -1, gives "tens_no_ads_2".
		switch (id)
		{
			case 0:
				clientID = NO_ADS_CLIENT_ID_0;
				break;
			case 1:
				clientID = NO_ADS_CLIENT_ID_1;
				break;
			default:
				clientID = NO_ADS_CLIENT_ID_2;
				break;
		}

		return clientID;
	}
}
