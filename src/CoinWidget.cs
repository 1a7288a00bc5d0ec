/*
 * Displays the player's coin balance and animates coins flying in when it rises. It keeps two
 * counters: m_value is the real total from currency events, and m_followValue is the number the
 * text shows. A positive change spawns a few staggered coin animations from a reused pool, and
 * each coin's arrival adds its share to the shown number. Once no coins are in flight, Update
 * eases the shown number toward the real total, while bank fetches and updates that arrive while
 * the widget is inactive set the text straight to the total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using Evrario.Market;
using Evrario.Utils;
using UI;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using Core.Events;

public class CoinWidget : BaseBehaviour
{
    public enum BehaviourType
    {
        GAMEPLAY_SCREEN,
        SHOP_SCREEN,
        START_SCREEN,
        CHALLENGE_SCREEN,
        NONE
    }

    private const string PREFAB_NAME = "Prefabs/Widgets/CoinWidget";

    [SerializeField]
    private GameObject m_coin;
    
    [SerializeField]
    private Text m_balanceText;
    
    [SerializeField]
    private Transform m_coinSpawn;

    [SerializeField]
    private BehaviourType m_locationType;

    /// <summary>
    /// MAX_COINS caps the coins spawned for most gains; COINS_LIMIT is the largest gain that the
    /// gameplay screen animates with one coin per unit.
    /// </summary>
    private const int MAX_COINS = 5;
	private const int COINS_LIMIT = 30;
    
    private int m_value;
    private int m_followValue;

    private const float SMALL_DELAY = 0.1f;
    private const float MEDIUM_DELAY = 0.3f;
    
    private List<GameObject> m_coinGOFree;
    private List<GameObject> m_coinGOUsed;

    /// <summary>
    /// Coins still due to arrive; while this is above zero, Update leaves the shown value alone so
    /// that arrivals drive it.
    /// </summary>
    private int m_numFlyingCoins;
    /// <summary>
    /// Share of the last gain added by each arriving coin, set in HandleCurrencyUpdated.
    /// </summary>
    private int m_totalIncPerFlyingCoin;

    protected override void Awake()
    {
        base.Awake();
        int totalCoinBalance = MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin");
        m_value = totalCoinBalance;
        // Both counters start equal, so nothing animates until the next change.
        m_followValue = totalCoinBalance;

        m_balanceText.text = totalCoinBalance.ToString();

        CurrencyEvents.CurrencyUpdated += HandleCurrencyUpdated;

        m_coinGOFree = new List<GameObject>();
        m_coinGOUsed = new List<GameObject>();

        EvrarioEvents.BankFetched += HandleBankFetched;
    }

    private void Init(BehaviourType animationType)
    {
        m_locationType = animationType;
    }

    public static void CreateWidget(Transform container, BehaviourType animationType)
    {
        GameObject prefab = Resources.Load(PREFAB_NAME) as GameObject;
        GameObject widgetGO = Instantiate(prefab, container);
        CoinWidget widget = widgetGO.GetComponent<CoinWidget>();
        // Instantiate has already run Awake on the new widget, so this overrides the serialized
        // location type after setup.
        widget.Init(animationType);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        CurrencyEvents.CurrencyUpdated -= HandleCurrencyUpdated;

        EvrarioEvents.BankFetched -= HandleBankFetched;

        // Destroys every coin the pool created, whether idle or still animating.
        foreach (GameObject coin in m_coinGOFree)
        {
            Destroy(coin);
        }

        foreach (GameObject coin in m_coinGOUsed)
        {
            Destroy(coin);
        }

        m_coinGOUsed.Clear();
        m_coinGOFree.Clear();
    }

    /// <summary>
    /// Coins still queued stop with the widget's coroutines, so the count is dropped and Update
    /// eases the shown value in once the widget is enabled again.
    /// </summary>
    protected override void OnDisable()
    {
        base.OnDisable();

        m_numFlyingCoins = 0;
    }
    
	protected override void Update ()
	{
        base.Update();

        // Easing waits until every flying coin has arrived, so it does not race the per-coin
        // increments.
        if (m_numFlyingCoins <= 0)
        {
            UpdateValue();
        }
    }

	void HandleBankFetched()
	{
        int totalCoinBalance = MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin");
        m_value = totalCoinBalance;
        m_followValue = totalCoinBalance;

        m_balanceText.text = totalCoinBalance.ToString();
	}

    public void OnButtonPress()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive, 2, 1f);

        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }
        else
        {
            PopupCoinShop popup = PopupBase.ShowPopup<PopupCoinShop>("Prefabs/PopUps/PopUpShopAndOutOfCoins");
            if (popup != null)
            {
                // The location type is passed to the shop popup by its enum name.
                popup.Init(PopupCoinShop.State.SHOP, m_locationType.ToString());
            }
        }
    }

    private void HandleCurrencyUpdated(int newTotal)
    {
        int oldTotalCoins = m_value;
        m_value = newTotal;

        if (gameObject.activeInHierarchy)
        {
            //Animate coins
            int currencyChange = newTotal - oldTotalCoins;
            // Example on SHOP_SCREEN: going from 100 to 112 gives a change of 12, capped to 5
            // coins spaced 0.3 s apart, worth 12 / 5 = 2 each. The arrivals show 110, and Update
            // eases in the last 2. On GAMEPLAY_SCREEN, a gain of up to 30 while the shown value is
            // behind spawns one coin per unit, spaced 0.1 s apart and each worth 1.
            if (currencyChange > 0)
            {
                int numCoinsToAnimate = currencyChange;
                if (m_locationType == BehaviourType.GAMEPLAY_SCREEN && m_followValue < newTotal && numCoinsToAnimate <= COINS_LIMIT)
                {   
                    m_numFlyingCoins += numCoinsToAnimate;
                    AnimateCoins(numCoinsToAnimate, SMALL_DELAY);
                }
                else if (m_locationType != BehaviourType.NONE)
                {
                    numCoinsToAnimate = Math.Abs(numCoinsToAnimate);
                    if (numCoinsToAnimate > MAX_COINS)
                        numCoinsToAnimate = MAX_COINS;
                    m_numFlyingCoins += numCoinsToAnimate;
                    AnimateCoins(numCoinsToAnimate, MEDIUM_DELAY);
                }
                // With location type NONE no coin spawns and the count is not raised, so Update
                // eases in the whole change.
                m_totalIncPerFlyingCoin = currencyChange / numCoinsToAnimate;
            }
        }
        else
        {
            // m_value was already set above; the text and the shown value jump to it without
            // animation.
            m_value = newTotal;
            m_balanceText.text = m_value.ToString();
            m_followValue = m_value;
        }
    }

    private void AnimateCoins(int numCoins, float delay)
    {
        for (int i = 0; i < numCoins; i++)
        {
            // Coin i starts after i * delay seconds, so the third gameplay coin waits 0.2 s.
            StartCoroutine(AnimCoin(i * delay));
        }
    }

    IEnumerator AnimCoin(float delay)
    {
        // Both flags are read before the wait. The flying count is raised before AnimateCoins
        // runs, so coins started from a currency update take the move animation.
        bool isTotalIncreasing = m_followValue < m_value;
        bool isFlyingCoins = m_numFlyingCoins > 0;
        
        yield return new WaitForSeconds(delay);
        
        Coin coin = GetNextCoin();
        coin.Init(SingleCoinAnimFinished);
        
        if (isFlyingCoins)
        {
            coin.PlayMoveAnim();
        }
        else if (isTotalIncreasing)
        {
            coin.PlayPurchaseAnim();
        }
        else
        {
            coin.PlayDropAnim();
        }
    }

    private Coin GetNextCoin()
    {
        Coin retVal;

        // The first idle coin is reused before a new one is instantiated; the used list lets
        // OnDestroy find coins that are mid-flight.
        if (m_coinGOFree.Count > 0)
        {
            GameObject coinGO = m_coinGOFree[0];
            m_coinGOFree.Remove(coinGO);

            m_coinGOUsed.Add(coinGO);

            retVal = coinGO.GetComponent<Coin>();
        }
        else
        {
            GameObject coinGO = Instantiate(m_coin, m_coinSpawn);

            m_coinGOUsed.Add(coinGO);

            retVal = coinGO.GetComponent<Coin>();
        }

        return retVal;
    }

    /// <summary>
    /// Runs when a coin reports its arrival through the callback given to Coin.Init.
    /// </summary>
    private void SingleCoinAnimFinished( Coin coin )
    {
        m_coinGOFree.Add(coin.gameObject);
        m_coinGOUsed.Remove(coin.gameObject);

        // After OnDisable zeroes the count, an arriving coin only goes back to the pool and adds
        // nothing to the shown value.
        if (m_numFlyingCoins > 0)
        {
            m_numFlyingCoins--;
            UpdateValue(m_totalIncPerFlyingCoin);
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.CoinReceived, 2, 1f);
        }
    }

    private void UpdateValue(int valueToAdd)
    {
        m_followValue += valueToAdd;

        m_balanceText.text = m_followValue.ToString();
    }

    /// <summary>
    /// Closes a quarter of the gap each frame, truncated toward zero, with a minimum step of 1. For
    /// example, shown 100 and real 110 gives steps of 2, 2, 1, then single steps to 110; for a
    /// drop, a gap of -3 gives -3 / 4 = 0, so the step becomes -1.
    /// </summary>
    private void UpdateValue()
    {
        if (m_followValue != m_value)
        {
            int increment = (m_value - m_followValue);

            int step = increment / 4;

            if (step == 0)
                step = (int)Mathf.Sign(increment);

            m_followValue += step;

            m_balanceText.text = m_followValue.ToString();
        }
    }

	public static string FormatNumber(int number, int maxDigits = 4)
    {
        // With maxDigits 4, 12345 reaches 10^4, so 12345 / 1000 = 12 goes into the localised
        // format; 9999 is returned as is.
        if(number >= Math.Pow(10, maxDigits))
        {
            int thousands = number / 1000;
            string text = thousands.ToString();
            text = string.Format(TextManager.Get("Coins.FiveDigitsFormat"), text);
            return text;
        }

        return number.ToString();
    }
}
