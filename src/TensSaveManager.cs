/*
 * Adds the game's own save buckets to the save data manager, a static high-score event, and a
 * migration that turns older saved flags into bank currency and inventory grants. The migration
 * runs each time the market reports that products were fetched, because it looks products up
 * through ProductManager. It moves saved coins to the bank, grants the no-ads and default dice
 * items, and converts theme dice. It then rebuilds hashed flag keys from the advertising id to
 * grant dice, expert mode, no-ads and special offers. Each grant clears its flag so later runs do
 * not repeat it.
 */
using System;
using UnityEngine;
using Evrario.Utils;
using Core.Utils;
using Core.Events;
using UnityEngine.SceneManagement;
using Core.Store;
using EvrarioObjects;
using Evrario;
using Evrario.Market;
using Evrario.CustomObjectSerializer;

public class TensSaveManager : EvrarioSaveDataManager
{
	public delegate void HighScoreUpdateDelegate( int score );
	/// <summary>
	/// Static event raised only through SendHighScoreUpdatedEvent; subscribers stay attached until
	/// they remove themselves.
	/// </summary>
	public static event HighScoreUpdateDelegate HighScoreUpdated;

	public new static TensSaveManager Instance
	{
		get
		{
			return GetTypedInstance<TensSaveManager>();
		}
	}

	public static void SendHighScoreUpdatedEvent( int score )
	{
		// Skips raising when nothing is subscribed, because invoking a null delegate would throw.
		if ( HighScoreUpdated != null )
		{
			HighScoreUpdated( score );
		}
	}

	protected override void CreateBuckets()
	{
		// The base buckets are created first, then the game's own buckets are added after them.
		base.CreateBuckets();
		AddBucket( new BucketBootStrap() );
		AddBucket( new BucketCompetition() );
		AddBucket( new BucketDiceTray() );
		AddBucket( new BucketFacebook() );
		AddBucket( new BucketFtue() );
		AddBucket( new BucketGamePlay() );
		AddBucket( new BucketGridCreator() );
		AddBucket( new BucketScoreBar() );
		AddBucket( new BucketStart() );
		AddBucket( new BucketStats() );
		AddBucket( new BucketTheme() );
        AddBucket( new BucketSubscriptions() );
	}

#region Monobehaviour

	protected override void Awake()
	{
		base.Awake();
		// Subscribed in Awake and removed in OnDestroy, so a destroyed instance does not stay
		// attached to the static market event.
		MarketEvents.ProductsFetched += HandleProductsFetched;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		MarketEvents.ProductsFetched -= HandleProductsFetched;
	}

#endregion //Monobehaviour

#region Event Handlers

    private void HandleProductsFetched()
    {
        ProcessMigrationDataToMarket();
    }

#endregion //Event Handlers

	public override void ProcessMigrationDataToMarket()
	{
        #region Migrate Saved Coins to Bank

        base.ProcessMigrationDataToMarket();

        // The old key is reset to 0 after the transfer, so later runs of this migration find
        // nothing more to move.
        int savedBankCurrency = SaveDataManager.GetInt("bank_currency_ammount", 0);
		if(savedBankCurrency >= 0)
        {
            MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction("coin", savedBankCurrency, "Data migration");
            SaveDataManager.SetInt("bank_currency_ammount", 0);
        }

        #endregion //Migrate Saved Coins to Bank
        #region Check for No Ads Purchase (Removes Ads)

        //See if no ads is set to already have been purchased, if so then grant the reward if they own it.
        bool hasPurchasedNoAds = SaveDataManager.GetBool("has_purchased_no_ads", false);

        // The flag is cleared whether or not the product is found, so a missing product means this
        // grant is not tried again.
        if(hasPurchasedNoAds)
        {
            //Try fetch the reward
            Product noAdsReward = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("tens_no_ads");

            if (noAdsReward != null)
            {
                //Give the free inventory item from this store item
                MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(noAdsReward);
            }

            SaveDataManager.SetBool("has_purchased_no_ads", false);
        }

        #endregion //Check for No Ads Purchase (Removes Ads)

        //Migrate Dice unlocks to the market
        MonoSingleton<ThemeManager>.Instance.ConvertBucketDiceToMarketDice();
        
        // productNames and productEnumNames are parallel arrays: entry i of one pairs with entry i
        // of the other, so both must keep the same length and order. For example, index 13 pairs
        // tens_dice_sixteen with DICE_PUMPKIN_SIXTEEN.
        string[] productNames = {   "tens_dice_free",
                                    "tens_dice_rate",
                                    "tens_dice_two",
                                    "tens_dice_three",
                                    "tens_dice_four",
                                    "tens_dice_five",
                                    "tens_dice_six",
                                    "tens_dice_seven",
                                    "tens_dice_eight",
                                    "tens_dice_nine",
                                    "tens_dice_ten",
                                    "tens_dice_eleven",
                                    "tens_dice_twelve",
                                    "tens_dice_sixteen",
                                    "tens_dice_spider",
                                    "tens_dice_christmas_tree",
                                    "tens_dice_christmas_present",
                                    "tens_dice_snowman_01",
                                    "tens_dice_pizza",
                                    "tens_dice_scifi",
                                    "tens_dice_pool" };

        string[] productEnumNames = {   "DICE_FREE",
                                        "DICE_RATE",
                                        "DICE_TWO",
                                        "DICE_THREE",
                                        "DICE_FOUR",
                                        "DICE_FIVE",
                                        "DICE_SIX",
                                        "DICE_SEVEN",
                                        "DICE_EIGHT",
                                        "DICE_NINE",
                                        "DICE_TEN",
                                        "DICE_ELEVEN",
                                        "DICE_TWELVE",
                                        "DICE_PUMPKIN_SIXTEEN",
                                        "DICE_SPIDER",
                                        "DICE_CHRISTMAS_TREE",
                                        "DICE_CHRISTMAS_PRESENT",
                                        "DICE_CHRISTMAS_SNOWMAN",
                                        "DICE_PIZZA",
                                        "DICE_SCIFI",
                                        "DICE_POOL" };

        string[] expertEnumNames = { "EXPERT_MODE", "EXPERT_MODE_0", "EXPERT_MODE_1", "EXPERT_MODE_2" };
        string[] noAdsEnumNames = { "NO_ADS_0", "NO_ADS_1", "NO_ADS_2", "SPECIAL_OFFER_3" };

        // The default dice is granted only when it is not already owned, so repeated runs do not
        // duplicate it.
        Product defaultDice = MonoSingleton<ProductManager>.Instance.GetProductFromProductCode("tens_dice_default");

        if(defaultDice != null)
        {
            if(!MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(defaultDice))
            {
                MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(defaultDice);
            }
        }

        // All of the checks inside the callback depend on the advertising id, because it is the
        // key used to rebuild every stored flag key.
        UnityEngine.Application.RequestAdvertisingIdentifierAsync(
		(string advertisingId, bool trackingEnabled, string error) =>
		{
			// HMAC-SHA256 keyed with the ASCII bytes of the advertising id. Each flag key is the
			// Base64 form of the HMAC of an enum name, so the same name gives a different key
			// under a different id.
			System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256( System.Text.Encoding.ASCII.GetBytes(advertisingId));

		            for ( int i = 0; i < productNames.Length; i++ )
		            {
		                // Dice
		                string enumName = productEnumNames[i];
		                string hashedKey = System.Convert.ToBase64String( hmac.ComputeHash( System.Text.Encoding.ASCII.GetBytes( enumName ) ) );
		                // A flag counts as set when either PlayerPrefs or save data holds 1 under
		                // that key. Both copies are cleared only after the product is found, so an
		                // unresolved product leaves the flag for a later run.
		                if ( PlayerPrefs.GetInt( hashedKey , 0) == 1 || SaveDataManager.GetInt( hashedKey, 0 ) == 1 )
		                {
		                    //Try fetch the reward
		                    Product reward = MonoSingleton<ProductManager>.Instance.GetProductFromProductCode(productNames[i]);
		
		                    if (reward != null)
		                    {
		                        //Give the free inventory item from this store item
		                        MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(reward);
		
		                        PlayerPrefs.SetInt( hashedKey, 0 );
		                        SaveDataManager.SetInt( hashedKey, 0 );
		                    }
		                }
		            }
		            // Any one of the expert flags is enough; the loop clears every set flag but
		            // notes only that at least one was found.
		            bool expertModeMigration = false;
		            for ( int i = 0; i < expertEnumNames.Length; i++ )
		            {
		                string enumName = expertEnumNames[i];
		                string hashedKey = System.Convert.ToBase64String( hmac.ComputeHash( System.Text.Encoding.ASCII.GetBytes( enumName ) ) );
		                if (PlayerPrefs.GetInt(hashedKey, 0) == 1 || SaveDataManager.GetInt(hashedKey, 0) == 1)
		                {
		                    expertModeMigration = true;
		
		                    PlayerPrefs.SetInt(hashedKey, 0);
		                    SaveDataManager.SetInt(hashedKey, 0);
		                }
		            }
		
		            // The expert mode product is granted once, however many expert flags were set,
		            // and those flags are already cleared even if the lookup fails.
		            if(expertModeMigration)
		            {
		                Product reward = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("product_expert_mode_1");
		
		                if (reward != null)
		                {
		                    //Give the free inventory item from this store item
		                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(reward);
		                }
		            }
		
		            // SPECIAL_OFFER_3 is in this list, so it also leads to the single no-ads
		            // grant.
		            bool noAdsModeMigration = false;
		            for (int i = 0; i < noAdsEnumNames.Length; i++)
		            {
		                string enumName = noAdsEnumNames[i];
		                string hashedKey = System.Convert.ToBase64String( hmac.ComputeHash( System.Text.Encoding.ASCII.GetBytes( enumName ) ) );
		                if (PlayerPrefs.GetInt(hashedKey, 0) == 1 || SaveDataManager.GetInt(hashedKey, 0) == 1)
		                {
		                    noAdsModeMigration = true;
		
		                    PlayerPrefs.SetInt(hashedKey, 0);
		                    SaveDataManager.SetInt(hashedKey, 0);
		                }
		            }
		
		            if (noAdsModeMigration)
		            {
		                Product reward = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("tens_no_ads");
		
		                if (reward != null)
		                {
		                    //Give the free inventory item from this store item
		                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(reward);
		                }
		            }
		
		            // Resolve SPECIAL_OFFER_1

		string specialOffer1EnumName = "SPECIAL_OFFER_1";
		string hashedKey1 = System.Convert.ToBase64String( hmac.ComputeHash( System.Text.Encoding.ASCII.GetBytes( specialOffer1EnumName ) ) );
		// Unlike the dice loop, each special-offer flag is cleared before the product lookup, so
		// it is not retried if the product is missing.
		if (PlayerPrefs.GetInt(hashedKey1, 0) == 1 || SaveDataManager.GetInt(hashedKey1, 0) == 1)
		            {
		                PlayerPrefs.SetInt(hashedKey1, 0);
		                SaveDataManager.SetInt(hashedKey1, 0);
		
		                Product bomb=null;

		                bomb = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("tens_special_offer_1");

		                if (bomb != null)
		                {
		                    //Give the free inventory item from this store item
		                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(bomb);
		                }
		            }

		// Resolve SPECIAL_OFFER_2

		string specialOffer2EnumName = "SPECIAL_OFFER_2";
		string hashedKey2 = System.Convert.ToBase64String( hmac.ComputeHash( System.Text.Encoding.ASCII.GetBytes( specialOffer2EnumName ) ) );
		// Same pattern as the first offer, resolving to its own product.
		if (PlayerPrefs.GetInt(hashedKey2, 0) == 1 || SaveDataManager.GetInt(hashedKey2, 0) == 1)
		            {
		                PlayerPrefs.SetInt(hashedKey2, 0);
		                SaveDataManager.SetInt(hashedKey2, 0);
		
		                Product bomb2=null;

		                bomb2 = MonoSingleton<ProductManager>.Instance.GetProductWithClientID("tens_special_offer_2");

		                if (bomb2 != null)
		                {
		                    //Give the free inventory item from this store item
		                    MonoSingleton<InventoryItemManager>.Instance.PurchaseInventoryItemsFromProduct(bomb2);
		                }
		            }

		} );
		
		// Save Progress
		
		Save( true );
    }
}
