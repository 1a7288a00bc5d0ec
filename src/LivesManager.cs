/*
 * Counts the player's lives, regenerates them over real time up to a configured maximum, and
 * tracks a difficulty value that drops with each lost life and rises through IncreaseDifficulty.
 * Init restores lives, difficulty and the last replenish time from SaveDataManager and starts a
 * once-a-second coroutine. Losses, purchases and regeneration update these fields and write them
 * back at once. A local push notification is scheduled when lives hit zero and cancelled once they
 * are full again, and life packs bought from special offers add lives and grant no-ads time.
 */
using System.Collections;
using System.Collections.Generic;
using Core.Analytics;
using Core.Utils;
using UnityEngine;
using Evrario;
using EvrarioObjects;
using TensServerObjects;
using Evrario.Market;
using Core;
using Core.Localisation;
using Tens;

// Tracks the number of lives as well as their replenish time
public class LivesManager : MonoSingleton<LivesManager> {
    private const string LIFE_PACK_1_ADMIN_KEY = "LifePack1";
    private const string LIFE_PACK_2_ADMIN_KEY = "LifePack2";
    private const string LIFE_PACK_3_ADMIN_KEY = "LifePack3";
    private const string LAST_REPLENISH_TIME = "last_replenish_time";
    private const string NUM_LIVES = "num_lives";
    private const string DIFFICULTY = "difficulty"; // the difficulty decreases as the player loses lives
    private const string LOCAL_NOTIF_CANCEL_KEY_IOS = "replenished_lives"; // use for local notif replenish, and cancel key on iOS

    /// <summary>
    /// Overwritten in Init from saved data or the configured starting lives.
    /// </summary>
    private int m_lives = 5;
	/// <summary>
	/// -1 means no notification is scheduled.
	/// </summary>
	private int m_notifIDAndroid = -1;
    private long m_lastReplenishTime;
    private int m_difficulty; // 0 is default, negative is easier, positive is harder
	/// <summary>
	/// Non-null while the regeneration coroutine runs; it keeps the count of running coroutines to
	/// one.
	/// </summary>
	private IEnumerator m_replenishLifeCoroutine;

    protected override void Init() {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        m_lives = SaveDataManager.GetInt(NUM_LIVES, settings.livesSettings.startingLives);
        m_difficulty = SaveDataManager.GetInt(DIFFICULTY, 0);
        // When nothing is saved the default is now, so the clock starts on first launch; a saved
        // string that fails to parse leaves the value at 0.
        long.TryParse(SaveDataManager.GetString(LAST_REPLENISH_TIME, Date.GetEpochTimeMills().ToString()), out m_lastReplenishTime);
        // Writing the value back means the key exists even after the first launch.
        SaveDataManager.SetString(LAST_REPLENISH_TIME, m_lastReplenishTime.ToString());

        TryStartReplenishLive();

		SpecialOfferEvents.SpecialOfferPurchased += OnProductPurchasedFromSpecialOffer;
    }

    protected override void OnDestroy() {
		base.OnDestroy ();

		SpecialOfferEvents.SpecialOfferPurchased -= OnProductPurchasedFromSpecialOffer;
    }

	/// <summary>
	/// Only successful purchases of the three life pack client IDs count; any other ID is ignored.
	/// </summary>
	private void OnProductPurchasedFromSpecialOffer(Product product, ProductManager.PurchaseResult result) {
		if (result == ProductManager.PurchaseResult.SUCCESS) {
			TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
			switch (product.clientID) {
			case "product_life_pack_1":
				LivesManager.Instance.AddLife (settings.livesSettings.lifePack1.lives);
				NoAdsWithPurchaseManager.Instance.OnProductPurchased(LIFE_PACK_1_ADMIN_KEY);
				break;
			case "product_life_pack_2":
				LivesManager.Instance.AddLife (settings.livesSettings.lifePack2.lives);
				NoAdsWithPurchaseManager.Instance.OnProductPurchased(LIFE_PACK_2_ADMIN_KEY);
				break;
			case "product_life_pack_3":
				LivesManager.Instance.AddLife (settings.livesSettings.lifePack3.lives);
				NoAdsWithPurchaseManager.Instance.OnProductPurchased(LIFE_PACK_3_ADMIN_KEY);
				break;
			}
		}
	}

    private void TryStartReplenishLive() {
        if (m_replenishLifeCoroutine != null) {
            return;
        }

		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        if (m_lives < settings.livesSettings.maxReplenishLives) {
            m_replenishLifeCoroutine = ReplenishLife();
            StartCoroutine(m_replenishLifeCoroutine);
        }
    }

    /// <summary>
    /// Example with replenishTime 600000, max 5 and 2 lives: after 1500000 ms the count becomes 2 +
    /// 1500000/600000 = 4, and the clock restarts at now, so the remaining 300000 ms is not carried
    /// over. WaitForSecondsRealtime keeps the tick at one real second regardless of Time.timeScale.
    /// </summary>
    private IEnumerator ReplenishLife() {
        yield return null; // always skip 1 frame

        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        while (m_lives < settings.livesSettings.maxReplenishLives) {
            long diff = Date.GetEpochTimeMills() - m_lastReplenishTime;
            if (diff > settings.livesSettings.replenishTime) {
                if (m_lives < settings.livesSettings.maxReplenishLives) {
                    m_lives = System.Math.Min(settings.livesSettings.maxReplenishLives, m_lives + (int)(diff / settings.livesSettings.replenishTime));
                }

                if (m_lives >= settings.livesSettings.maxReplenishLives) {
                    CancelLocalNotificationForFullLifeReplenish();
                }

                m_lastReplenishTime = Date.GetEpochTimeMills();
                SaveDataManager.SetString(LAST_REPLENISH_TIME, Date.GetEpochTimeMills().ToString());
                SaveDataManager.SetInt(NUM_LIVES, m_lives);

                GeneralEvents.SendLifeReplenishedEvent();
            }

            yield return new WaitForSecondsRealtime(1);
        }

        // Clearing the handle lets TryStartReplenishLive start a new coroutine after the next lost
        // life.
        m_replenishLifeCoroutine = null;
    }

    public int GetDifficulty() {
        return m_difficulty;
    }

    public int GetNumLives() {
        return m_lives;
    }

    /// <summary>
    /// Goes negative once more than replenishTime has passed since the clock was last reset, for
    /// example while lives sit at the maximum.
    /// </summary>
    public long GetTimeMillUntilNextLife() {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        long diff = Date.GetEpochTimeMills() - m_lastReplenishTime;
        return settings.livesSettings.replenishTime - diff;
    }

    public void DeductLife() {
		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        // With no life left there is none to lose, e.g. a loss from a quit that was already paid.
        if (m_lives <= 0) {
            return;
        }
        // No regeneration ran while lives were full, so the clock for the life lost starts now.
        if (m_lives >= settings.livesSettings.maxReplenishLives) {
            UpdateLastReplenish();
        }
        m_lives--;
        // Example with difficultyCap 3: a difficulty of -3 stays -3.
        m_difficulty = System.Math.Max(m_difficulty - 1, -settings.livesSettings.difficultyCap);
        SaveDataManager.SetInt(NUM_LIVES, m_lives);
        SaveDataManager.SetInt(DIFFICULTY, m_difficulty);

        if (m_lives == 0) {
            SetLocalNotificationForFullLifeReplenish();
        }

        TryStartReplenishLive();
    }

    private void SetLocalNotificationForFullLifeReplenish() {
        CancelLocalNotificationForFullLifeReplenish();

        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        // This is the time for a full refill from zero, e.g. 600000 * 5 = 3000000 ms; any older
        // pending notification is cancelled first so only one stays scheduled.
        long millFromNow = settings.livesSettings.replenishTime * settings.livesSettings.maxReplenishLives;
		m_notifIDAndroid = LocalPushNotification.SendLocalPushNotification(millFromNow,
																		   TextManager.Get("LivesReplenishedLocalPush.Title"),
																		   TextManager.Get("LivesReplenishedLocalPush.MesageBody"),
																		   LOCAL_NOTIF_CANCEL_KEY_IOS);
    }

    private void CancelLocalNotificationForFullLifeReplenish() {
		// Resetting the ID to -1 makes repeated cancels do nothing.
		if (m_notifIDAndroid >= 0) {
			LocalPushNotification.CancelLocalNotification (LOCAL_NOTIF_CANCEL_KEY_IOS, /* Only for iOS, don't bother passing for Android */
				m_notifIDAndroid);
			m_notifIDAndroid = -1;
		}
    }

    public void CancelLifeReplishNotification() {
        CancelLocalNotificationForFullLifeReplenish();
    }

    public void IncreaseDifficulty() {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        m_difficulty = System.Math.Min(m_difficulty + 1, settings.livesSettings.difficultyCap);
        SaveDataManager.SetInt(DIFFICULTY, m_difficulty);
    }

    /// <summary>
    /// Lives are not capped here, so a pack can raise the count above maxReplenishLives; reaching
    /// that maximum restarts the clock and cancels the pending notification.
    /// </summary>
    public void AddLife(int numLives) {
        m_lives += numLives;
		SaveDataManager.SetInt(NUM_LIVES, m_lives);

        GeneralEvents.SendLifeReplenishedEvent();

        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        if (m_lives >= settings.livesSettings.maxReplenishLives) {
            UpdateLastReplenish();
            CancelLocalNotificationForFullLifeReplenish();
        }
    }

    private void UpdateLastReplenish() {
        m_lastReplenishTime = Date.GetEpochTimeMills();
        SaveDataManager.SetString(LAST_REPLENISH_TIME, Date.GetEpochTimeMills().ToString());
    }

    /// <summary>
    /// When LevelManager reports a level number of 0 or above and at least one life remains,
    /// quitting counts as a lost life.
    /// </summary>
    private void OnApplicationQuit() {
        if (LevelManager.Instance.GetLevelNumber() >= 0 && m_lives >= 1) {
            DeductLife();
        }
    }
}
