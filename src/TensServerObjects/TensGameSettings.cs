/*
 * Declares the game's tunable settings as a serializable document: plain fields with initial
 * values, plus nested ServerObjectBase classes for grouped options. Each class overrides
 * AddMappings to pair a string key with a lambda that selects one of its fields. The
 * document-level override calls base.AddMappings() first, so whatever EvrarioObjects.GameSettings
 * maps comes before these keys. A field of a nested type is mapped as one entry under its parent's
 * key, and the nested class maps its own fields in its own override. Several keys differ from the
 * field names, so match data to fields by key.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Evrario;

namespace TensServerObjects
{
	[Serializable]
	public class TensGameSettings : EvrarioObjects.GameSettings
	{
		public int maxGamesBetweenInterstitials;
		public int maxChallengesBetweenInterstitials;

		public int noAdsProduct;
		public int expertModeProduct;
		public int noAdsOfferProductID;

		public bool noAdsGivesFreeBomb;
		/// <summary>
		/// noAdsGivesFreeUndo starts false and noAdsGivesFreeUndo16 starts true; each keeps its
		/// initializer value until something assigns it.
		/// </summary>
		public bool noAdsGivesFreeUndo = false;
		public bool noAdsGivesFreeUndo16 = true;

		public int numUndos;

		public bool alwaysSpawnOneNumberDice;
		public bool askForPushNotificationToken;
		public bool centreBombContinue;
		public bool homeOnlyThreeStars;

		public float shifterCellPushSpeed;

		public int spawnBlankDiceGroupsAfter;

		/// <summary>
		/// These three arrays start null, so code that indexes them must allow for an unassigned
		/// field.
		/// </summary>
		public int[] challengeRequirements;
		public int[] pointRequirements;
		public int[] starRequirements;

		/// <summary>
		/// Declared as long, so durations beyond int range are held without overflow.
		/// </summary>
		public long timedAdPopupGameTime;
		public long timedAdPopupStartCooldown;
		public bool showTimedAd;
		public bool timedAdIsInterstitial;
		/// <summary>
		/// The three use...ForTimedAdPopup flags and timedAdDicePlacedCount are separate keys;
		/// nothing in this class stops several flags being true at once or ties the count to the
		/// dice flag.
		/// </summary>
		public bool useDicePlacedForTimedAdPopup;
		public bool useGameTimeForTimedAdPopup;
		public bool useDirectAdForTimedAdPopup;
		public int timedAdDicePlacedCount;

		public bool undoExploit;
		public bool adsIconOn;

		/// <summary>
		/// expertSettings and levelSettings share the LevelSettings type but are separate fields
		/// under separate keys, and both start null.
		/// </summary>
		public LevelSettings expertSettings;

		public LevelSettings levelSettings;
		public LivesSettings livesSettings;
		public ShuffleSettings shuffleSettings;

		public int dailyBonusAltDiceBonus;
		public DailyBonusSet[] dailyBonusProbabilitySets;
		public int[] dailyBonusArray;
		public int dailyBonusDayLength;
		public bool dailyBonusMasterSwitch;
		public int dailyBonusDiceSkin1;
		public int dailyBonusDiceSkin2;
		public int dailyBonusDiceSkin3;
		public int dailyBonusDiceScoreMultiplier;

		public bool outOfMovesIsDisplayed;

		public bool showValentinesPopup;

		public OtherGameInfo[] otherGameInfos;

		public IntersitialLocation[] interstitialLocations;

		public NoAdsWithPurchaseSettings[] noAdsWithPurchaseSettings;

		public bool fbAppInviteActive;

		public string featureCellLink;

		public long offerTimeBeforePopup;
		public long offerTimeBeforePopupAgain;
		public long offerHomePageTimer;
		public int offerSessionsBeforePopup;
		public int offerSessionsBeforePopupAgain;

		/// <summary>
		/// Fields built by an initializer here are not null on a fresh instance: christmasSettings,
		/// everyplaySettings, debugOptions, ftueSettings, startScreenSettings, dynamicDifficulty
		/// and coinShop. levelSettings, livesSettings, shuffleSettings, softCurrencySettings,
		/// productSettings, rotateOptions and iOSIngameRatingSettings start null.
		/// </summary>
		public CompetitionSettings christmasSettings = new CompetitionSettings();
		public EveryplaySettings everyplaySettings = new EveryplaySettings();

		public string[] analyticsSamplingWhiteList;

		public DebugOptions debugOptions = new DebugOptions();
		public int debugVersion;

		public FtueSettings ftueSettings = new FtueSettings();

		public StartScreenSettings startScreenSettings = new StartScreenSettings();

		public bool noAdsTextChange;
		public bool oneMoreChanceVariant = true;

		/// <summary>
		/// A float with an initial value of 4, so fractional values such as 2.5 are held without
		/// truncation.
		/// </summary>
		public float oneMoreChanceCountdownTime = 4;

		public DynamicDifficulty dynamicDifficulty = new DynamicDifficulty();

		public CoinShopSettings coinShop = new CoinShopSettings();

		/// <summary>
		/// Starts null, so the cost defaults declared inside SoftCurrencySettings exist only once
		/// an instance has been assigned here.
		/// </summary>
		public SoftCurrencySettings softCurrencySettings;
		/// <summary>
		/// adsBeforeFirstNoAdsOffer starts at 3 and adsBetweenFirstNoAdsOffer at 20; both keys
		/// match the field names.
		/// </summary>
		public int adsBeforeFirstNoAdsOffer = 3;
		public int adsBetweenFirstNoAdsOffer = 20;
		public bool undoUsesCoins = true;

		public bool noAdsGivesFreeUndoForever = true;

		public ProductSettings productSettings;

		/// <summary>
		/// Starts at 20 and keeps that value until assigned.
		/// </summary>
		public int dicesPlacedBeforeRotationTutorial = 20;
		public RotateOptions rotateOptions;

		public IOSIngameRatingSettings iOSIngameRatingSettings;

		/// <summary>
		/// Competition team criteria, in the order of PopupSeasonCompetition.TeamType (GREEN left, RED
		/// right, NONE); BOTH names no single team.
		/// </summary>
		public enum CriteriaType { GREEN, RED, NONE, BOTH }

		/// <summary>
		/// Calls base.AddMappings() before adding its own keys, so the inherited mappings come
		/// first; the key strings, not the field names, are what each entry is registered under.
		/// </summary>
		protected override void AddMappings()
		{
			base.AddMappings();

			AddMapping<int>("maxGamesBetweenInterstitials", () => maxGamesBetweenInterstitials);
			AddMapping<int>("maxChallengesBetweenInterstitials", () => maxChallengesBetweenInterstitials);

			// The keys differ from the fields here: noAdsProductID selects noAdsProduct and
			// expertModeProductID selects expertModeProduct, while noAdsOfferProductID matches its
			// field. Renaming a field leaves these keys unchanged.
			AddMapping<int>("noAdsProductID", () => noAdsProduct);
			AddMapping<int>("expertModeProductID", () => expertModeProduct);
			AddMapping<int>("noAdsOfferProductID", () => noAdsOfferProductID);

			AddMapping<int>("numUndos", () => numUndos);

			AddMapping<bool>("alwaysSpawnOneNumberDice", () => alwaysSpawnOneNumberDice);
			AddMapping<bool>("askForPushNotificationToken", () => askForPushNotificationToken);
			AddMapping<bool>("centreBombContinue", () => centreBombContinue);

			AddMapping<int>("spawnBlankDiceGroupsAfter", () => spawnBlankDiceGroupsAfter);

			// Each array is registered as one entry, not element by element.
			AddMapping<int[]>("challengeRequirements", () => challengeRequirements);
			AddMapping<int[]>("pointRequirements", () => pointRequirements);
			AddMapping<int[]>("starRequirements", () => starRequirements);


			AddMapping<long>("timedAdPopupGameTime", () => timedAdPopupGameTime);
			AddMapping<long>("timedAdPopupStartCooldown", () => timedAdPopupStartCooldown);
			AddMapping<bool>("showTimedAd", () => showTimedAd);
			AddMapping<bool>("useDicePlacedForTimedAdPopup", () => useDicePlacedForTimedAdPopup);
			AddMapping<bool>("useGameTimeForTimedAdPopup", () => useGameTimeForTimedAdPopup);
			AddMapping<bool>("useDirectAdForTimedAdPopup", () => useDirectAdForTimedAdPopup);
			AddMapping<int>("timedAdDicePlacedCount", () => timedAdDicePlacedCount);

			AddMapping<bool>("timedAdIsInterstitial", () => timedAdIsInterstitial);

			AddMapping<bool>("fbAppInviteActive", () => fbAppInviteActive);

			AddMapping<string>("featureCellLink", () => featureCellLink);

			AddMapping<bool>("undoExploit", () => undoExploit);

			AddMapping<float>("shifterCellPushSpeed", () => shifterCellPushSpeed);
		
			AddMapping<bool>("noAdsGivesFreeBomb", () => noAdsGivesFreeBomb);
			AddMapping<bool>("noAdsGivesFreeUndo", () => noAdsGivesFreeUndo);
			AddMapping<bool>("noAdsGivesFreeUndo16", () => noAdsGivesFreeUndo16);

			AddMapping<bool>("adsIconOn", () => adsIconOn);

			// Both LevelSettings fields are registered as whole objects, each under its own key.
			AddMapping<LevelSettings>("expertSettings", () => expertSettings);
			AddMapping<LevelSettings>("levelSettings", () => levelSettings);

			AddMapping<LivesSettings>("livesSettings", () => livesSettings);
			AddMapping<ShuffleSettings>("shuffleSettings", () => shuffleSettings);

			// dailyBonusProbabilitySets is registered under the key dailyBonusProbabilities, not
			// its field name.
			AddMapping<DailyBonusSet[]>("dailyBonusProbabilities", () => dailyBonusProbabilitySets);
			AddMapping<int>("dailyBonusAltDiceBonus", () => dailyBonusAltDiceBonus);
			AddMapping<int[]>("dailyBonusArray", () => dailyBonusArray);
			AddMapping<int>("dailyBonusDayLength", () => dailyBonusDayLength);
			AddMapping<bool>("dailyBonusMasterSwitch", () => dailyBonusMasterSwitch);
			AddMapping<int>("dailyBonusDiceSkin1", () => dailyBonusDiceSkin1);
			AddMapping<int>("dailyBonusDiceSkin2", () => dailyBonusDiceSkin2);
			AddMapping<int>("dailyBonusDiceSkin3", () => dailyBonusDiceSkin3);
			AddMapping<int>("dailyBonusDiceScoreMultiplier", () => dailyBonusDiceScoreMultiplier);

			AddMapping<bool>("outOfMovesIsDisplayed", () => outOfMovesIsDisplayed);

			AddMapping<bool>("showValentinesPopup", () => showValentinesPopup);

			AddMapping<OtherGameInfo[]>("otherGameInfos", () => otherGameInfos);

			AddMapping<IntersitialLocation[]>("interstitialLocations", () => interstitialLocations);

			// These two fields are inherited from EvrarioObjects.GameSettings and are mapped here
			// under these keys.
			AddMapping<EvrarioObjects.PushNotificationInfo[]>("pushNotificationInfos", () => pushNotificationInfos);
			AddMapping<EvrarioObjects.PushNotificationInfo[]>("inProgressPushNotificationInfos", () => inProgressPushNotificationInfos);

			AddMapping<bool>("homeOnlyThreeStars", () => homeOnlyThreeStars);

			AddMapping<long>("offerHomePageTimer", () => offerHomePageTimer);
			AddMapping<long>("offerTimeBeforePopup", () => offerTimeBeforePopup);
			AddMapping<long>("offerTimeBeforePopupAgain", () => offerTimeBeforePopupAgain);
			AddMapping<int>("offerSessionsBeforePopup", () => offerSessionsBeforePopup);
			AddMapping<int>("offerSessionsBeforePopupAgain", () => offerSessionsBeforePopupAgain);

			AddMapping<CompetitionSettings>("christmasSettings", () => christmasSettings);

			AddMapping<EveryplaySettings>("everyplaySettings", () => everyplaySettings);

			AddMapping<DebugOptions>("debugOptions", () => debugOptions);

			AddMapping<string[]>("analyticsSamplingWhiteList", () => analyticsSamplingWhiteList);

			AddMapping<int>("debugVersion", () => debugVersion);

			AddMapping<FtueSettings>("ftueSettings", () => ftueSettings);

			AddMapping<StartScreenSettings>("startScreenSettings", () => startScreenSettings);

			AddMapping<bool>("noAdsTextChange", () => noAdsTextChange);

			AddMapping<bool>("oneMoreChanceVariant", () => oneMoreChanceVariant);
			AddMapping<float>("oneMoreChanceCountdownTime", () => oneMoreChanceCountdownTime);

			AddMapping<DynamicDifficulty>("dynamicDifficulty", ()=>dynamicDifficulty);

			AddMapping<CoinShopSettings>("coinShop", () => coinShop);

			// softCurrencySettings is registered under the key softCurrencyOptions, not its field
			// name.
			AddMapping<SoftCurrencySettings>("softCurrencyOptions", () => softCurrencySettings);

			AddMapping<RotateOptions>("rotateOptions", () => rotateOptions);

			AddMapping<int>("adsBeforeFirstNoAdsOffer", () => adsBeforeFirstNoAdsOffer);
			AddMapping<int>("adsBetweenFirstNoAdsOffer", () => adsBetweenFirstNoAdsOffer);

			AddMapping<bool>("undoUsesCoins", () => undoUsesCoins);

			AddMapping<NoAdsWithPurchaseSettings[]>("noAdsWithPurchaseSettings", () => noAdsWithPurchaseSettings);

			AddMapping<bool>("noAdsGivesFreeUndoForever", () => noAdsGivesFreeUndoForever);

			AddMapping<ProductSettings>("productSettings", () => productSettings);

			AddMapping<int>("dicesPlacedBeforeRotationTutorial", () => dicesPlacedBeforeRotationTutorial);

			AddMapping<IOSIngameRatingSettings>("iOSIngameRatingSettings", () => iOSIngameRatingSettings);
		}

		/// <summary>
		/// Type of the christmasSettings field. Like every nested class in this file, its
		/// AddMappings adds only its own keys and does not call base.AddMappings().
		/// </summary>
		[Serializable]
		public class CompetitionSettings : ServerObjectBase
		{
			public bool on;
			/// <summary>
			/// Starts at 2 and keeps that value until assigned.
			/// </summary>
			public int sessionsForAutoShowStats = 2;
			public PersonalRampSettings[] personalRampSettings;

			protected override void AddMappings()
			{
				AddMapping<bool>("on", () => on);
				AddMapping<int>("sessionsForAutoShowStats", () => sessionsForAutoShowStats);
				AddMapping<PersonalRampSettings[]>("personalRampSettings", () => personalRampSettings);
			}

			/// <summary>
			/// One element of the personalRampSettings array: two ints, each registered under a key
			/// equal to its name.
			/// </summary>
			[Serializable]
			public class PersonalRampSettings : ServerObjectBase
			{
				public int daysRemaining;
				public int tensRequired;

				protected override void AddMappings()
				{
					AddMapping<int>("daysRemaining", () => daysRemaining);
					AddMapping<int>("tensRequired", () => tensRequired);
				}
			}
		}

		/// <summary>
		/// One element of dailyBonusProbabilitySets: five floats and the int coinsThreshold, each
		/// registered under a key equal to its name. Nothing here requires the floats to fall in a
		/// range or add up to any total.
		/// </summary>
		[Serializable]
		public class DailyBonusSet : ServerObjectBase
		{
			public float dice7orLess;
			public float dice8orMore;
			public float tens;
			public float tensAndDouble;
			public float doubleDice;
			public int coinsThreshold;

			protected override void AddMappings()
			{
				AddMapping<float>("dice7orLess", () => dice7orLess);
				AddMapping<float>("dice8orMore", () => dice8orMore);
				AddMapping<float>("tens", () => tens);
				AddMapping<float>("tensAndDouble", () => tensAndDouble);
				AddMapping<float>("doubleDice", () => doubleDice);
				AddMapping<int>("coinsThreshold", () => coinsThreshold);
			}
		}

		[Serializable]
		public class DebugOptions : ServerObjectBase
		{
			/// <summary>
			/// Starts at 1 and keeps that value until assigned.
			/// </summary>
			public int tensMadeMultiplier = 1;

			protected override void AddMappings()
			{
				AddMapping<int>("tensMadeMultiplier", () => tensMadeMultiplier);
			}
		}

		[Serializable]
		public class FtueSettings : ServerObjectBase
		{
			/// <summary>
			/// Starts at 3 and keeps that value until assigned.
			/// </summary>
			public int sessionsRequiredToTriggerChallengeModeFtue = 3;

			protected override void AddMappings()
			{
				AddMapping<int>("sessionsRequiredToTriggerChallengeModeFtue", () => sessionsRequiredToTriggerChallengeModeFtue);
			}
		}

		/// <summary>
		/// Pairs a location string with a canShow flag; the parent maps an array of these under
		/// interstitialLocations.
		/// </summary>
		[Serializable]
		public class IntersitialLocation : ServerObjectBase
		{
			public string location;
			public bool canShow;

			protected override void AddMappings()
			{
				AddMapping<string>("location", () => location);
				AddMapping<bool>("canShow", () => canShow);
			}
		}

		/// <summary>
		/// Pairs an idKey string with a long timeToAdd; the parent maps an array of these under
		/// noAdsWithPurchaseSettings.
		/// </summary>
		[Serializable]
		public class NoAdsWithPurchaseSettings : ServerObjectBase
		{
			public string idKey;
			public long timeToAdd;
			protected override void AddMappings()
			{
				AddMapping<string>("idKey", () => idKey);
				AddMapping<long>("timeToAdd", () => timeToAdd);
			}
		}

		/// <summary>
		/// Four strings, each registered under a key equal to its name; any of them is null until
		/// assigned.
		/// </summary>
		[Serializable]
		public class OtherGameInfo : ServerObjectBase
		{
			public string iosStorePageURL;
			public string amazonStorePageURL;
			public string androidStorePageURL;
			public string imageURL;

			protected override void AddMappings()
			{
				AddMapping<string>("iosStorePageURL", () => iosStorePageURL);
				AddMapping<string>("amazonStorePageURL", () => amazonStorePageURL);
				AddMapping<string>("androidStorePageURL", () => androidStorePageURL);
				AddMapping<string>("imageURL", () => imageURL);
			}
		}

		/// <summary>
		/// Both flags start true.
		/// </summary>
		[Serializable]
		public class StartScreenSettings : ServerObjectBase
		{
			public bool newFeatureCellPlacement = true;
			public bool adventureButtonProminent = true;
			
			protected override void AddMappings()
			{
				AddMapping<bool>("newFeatureCellPlacement", () => newFeatureCellPlacement);
				AddMapping<bool>("adventureButtonProminent", () => adventureButtonProminent);
			}
		}

		/// <summary>
		/// levels starts as an empty array rather than null, so a loop over it runs zero times
		/// before assignment; enabled starts false.
		/// </summary>
		[Serializable]
		public class DynamicDifficulty : ServerObjectBase
		{
			public Level[] levels = new Level[0];
			public bool enabled;

			protected override void AddMappings()
			{
				AddMapping<Level[]>("levels", () => levels);
				AddMapping<bool>("enabled", () => enabled);
			}

			/// <summary>
			/// One element of levels: an int scoreThreshold and three floats, registered under keys
			/// equal to their names.
			/// </summary>
			[Serializable]
			public class Level : ServerObjectBase
			{
				public int scoreThreshold;
				public float shapeL;
				public float six;
				public float one;

				protected override void AddMappings()
				{
					AddMapping<int>("scoreThreshold", () => scoreThreshold);

					AddMapping<float>("shapeL", () => shapeL);
					AddMapping<float>("six", () => six);
					AddMapping<float>("one", () => one);
				}
			}
		}

		/// <summary>
		/// showWatchVideoForCoins starts true and pointsPerCoin starts at 0.
		/// </summary>
		[Serializable]
		public class CoinShopSettings : ServerObjectBase
		{
			public bool showWatchVideoForCoins = true;
			public float pointsPerCoin;

			protected override void AddMappings()
			{
				AddMapping<bool>("showWatchVideoForCoins", () => showWatchVideoForCoins);
				AddMapping<float>("pointsPerCoin", () => pointsPerCoin);
			}
		}

		/// <summary>
		/// diceCurrencyCost and gameOverProb start null, while the two cost arrays start filled.
		/// </summary>
		[Serializable]
		public class SoftCurrencySettings : ServerObjectBase
		{
			/// <summary>
			/// Each array initializer runs once per instance, so every SoftCurrencySettings object
			/// gets its own {100, 200, 400} arrays, and changing one object's element leaves
			/// another's unchanged.
			/// </summary>
			public int[] undoCoinCosts = { 100, 200, 400 };
			public int[] shuffleCoinCosts = { 100, 200, 400 };
			public Dictionary<string, int> diceCurrencyCost;
			public int freeCoinsForVideo;

			public GameOverProbabilities gameOverProb;
			public int giftedCoins;

			protected override void AddMappings()
			{
				AddMapping<Dictionary<string, int>>("diceCurrencyCost", () => diceCurrencyCost);
				// freeCoinsForVideo is registered as freeCoinsForWatchVideo and gameOverProb as
				// gameOverProbabilities; the other four keys match their field names.
				AddMapping<int>("freeCoinsForWatchVideo", () => freeCoinsForVideo);
				AddMapping<GameOverProbabilities>("gameOverProbabilities", () => gameOverProb);
				AddMapping<int>("giftedCoins", () => giftedCoins);
				AddMapping<int[]>("undoCoinCosts", () => undoCoinCosts);
				AddMapping<int[]>("shuffleCoinCosts", () => shuffleCoinCosts);
			}

			/// <summary>
			/// Wraps the coinThresholds array, so the parent registers it as a single object under
			/// gameOverProbabilities.
			/// </summary>
			[Serializable]
			public class GameOverProbabilities : ServerObjectBase
			{
				public CoinThreshold[] coinThresholds;

				protected override void AddMappings()
				{
					AddMapping<CoinThreshold[]>("coinThresholds", () => coinThresholds);
				}
			}

			/// <summary>
			/// One element of coinThresholds: a threshold and four int probability fields. The
			/// class does not check their ranges or their sum.
			/// </summary>
			[Serializable]
			public class CoinThreshold : ServerObjectBase
			{
				public int threshold;
				public int appearanceProb;
				public int prob15x;
				public int prob2x;
				public int prob3x;

				protected override void AddMappings()
				{
					AddMapping<int>("threshold", () => threshold);
					AddMapping<int>("appearanceProb", () => appearanceProb);
					AddMapping<int>("prob15x", () => prob15x);
					AddMapping<int>("prob2x", () => prob2x);
					AddMapping<int>("prob3x", () => prob3x);
				}
			}
		}

		/// <summary>
		/// A single string, null until assigned.
		/// </summary>
		[Serializable]
		public class ProductSettings : ServerObjectBase
		{
			public string shuffleProductClientID;

			protected override void AddMappings()
			{
				AddMapping<string>("shuffleProductClientID", () => shuffleProductClientID);
			}
		}

		/// <summary>
		/// Three independent bools, all false until assigned.
		/// </summary>
		[Serializable]
		public class RotateOptions : ServerObjectBase
		{
			public bool enabled;
			public bool freeWithNoAds;
			public bool smallButtons;

			protected override void AddMappings()
			{
				AddMapping<bool>("enabled", () => enabled);
				AddMapping<bool>("freeWithNoAds", () => freeWithNoAds);
				AddMapping<bool>("smallButtons", () => smallButtons);
			}
		}

		/// <summary>
		/// Four independent bools, all false until assigned; nothing here stops usesCoins and
		/// usesRewardAd from both being true.
		/// </summary>
		[Serializable]
		public class ShuffleSettings : ServerObjectBase
		{
			public bool enabled;
			public bool bottomButton;
			public bool usesCoins;
			public bool usesRewardAd;

			protected override void AddMappings()
			{
				AddMapping<bool>("enabled", () => enabled);
				AddMapping<bool>("bottomButton", () => bottomButton);
				AddMapping<bool>("usesCoins", () => usesCoins);
				AddMapping<bool>("usesRewardAd", () => usesRewardAd);
			}
		}

		/// <summary>
		/// An enabled flag plus two int counts; all start false or 0 until assigned.
		/// </summary>
		[Serializable]
		public class IOSIngameRatingSettings : ServerObjectBase
		{
			public bool enabled;
			public int showAfterNumberOfDicePlaced;
			public int showAfterNumberOfGamesFinished;

			protected override void AddMappings()
			{
				AddMapping<bool>("enabled", () => enabled);
				AddMapping<int>("showAfterNumberOfDicePlaced", () => showAfterNumberOfDicePlaced);
				AddMapping<int>("showAfterNumberOfGamesFinished", () => showAfterNumberOfGamesFinished);
			}
		}
	}
}
