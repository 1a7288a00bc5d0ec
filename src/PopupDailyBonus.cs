/*
 * Runs the daily bonus popup: a streak of daily boxes that awards coins or a dice skin, then one
 * two-dice roll whose result is multiplied and added to the day's streak coins. The static
 * CheckForDailyBonusPopup checks the date and boot count stored in PlayerPrefs, opens the popup
 * and calls Init. Init updates the streak counter and builds the boxes and dice. The roll runs
 * DoRoll, then RewardSequence, then the celebration animations, whose animation events call
 * PlayBonusSequenceOutro and BonusSequenceEnd, then TotupSequence. Collect or close banks
 * m_totalBonusScore through Exit, which the rewarded-ad path can double first. The streak count is
 * static and shared with the analytics events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TensServerObjects;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;
using Core.Audio;
using Core.Ads;
using Core.Utils;
using Core.Analytics;
using Core.Localisation;
using Evrario;
using Evrario.Market;


// <summary>
// Controls the daily bonus popup: a streak of daily tick boxes followed by a dice roll for bonus coins.
// </summary>
public class PopupDailyBonus : PopupBase
{
    // ==========================================
    // SERIALIZED FIELDS
    // ==========================================
    
    [SerializeField] private Transform m_tickBoxesContainer = null;
    /// <summary>
    /// Reveal days (every seventh box) use the large prefab; every other day uses the small one.
    /// </summary>
    [SerializeField] private GameObject m_tickBoxPrefabSmall = null;
    [SerializeField] private GameObject m_tickBoxPrefabLarge = null;

    [SerializeField] private Text m_buttonCollectText = null;
    /// <summary>
    /// Holds at least two parents, one per die created by CreateSpinnyDice.
    /// </summary>
    [SerializeField] private GameObject[] m_spinnyDiceLocators = null;
    [SerializeField] private GameObject m_spinnyDicePrefab = null;

    [SerializeField] private Animator m_celebrationsAnimator = null;
    /// <summary>
    /// Every text in this array is set to the same celebration string by SetCelebrationTexts.
    /// </summary>
    [SerializeField] private Text[] m_celebrationTexts = null;

    [SerializeField]  private Button       m_rollButtonBody = null;     // So we can disable / re-enable it
    [SerializeField]  private Animator     m_rollButtonAnimator = null; // To play button reveal / hide animations

    [SerializeField] private Button      m_collectButtonBody = null; // So we can disable / re-enable it

    [SerializeField]  private Animator   m_totupAnimator = null;
    [SerializeField]  private Text       m_diceTotalText = null;
    [SerializeField]  private Text       m_comebackBonusText = null;

    /// <summary>
    /// Receives the dice total, multipliers and streak bonus step by step during TotupSequence, and
    /// the doubling when a rewarded ad finishes.
    /// </summary>
    [SerializeField]  private DailyBonusRollingBalance m_rollingBalance = null;

    [SerializeField] private GameObject m_closeButton = null;

    [SerializeField] private DailyBonusEffects m_dailyBonusEffect = null;


    // Animation timings for totup:
    [SerializeField] private float m_delayForTotupStart = 0.5f;
    /// <summary>
    /// Each totup delay is the wait after the matching totup animation starts; the double, ten and
    /// comeback waits only happen when that step is shown.
    /// </summary>
    [SerializeField] private float m_delayForDiceTotal = 0.5f;
    [SerializeField] private float m_delayForDouble = 0.5f;
    [SerializeField] private float m_delayForTen = 0.5f;
    [SerializeField] private float m_delayForComebackBonus = 0.5f;
    [SerializeField] private float m_delayForTotupEnd = 0.7f;

    /// <summary>
    /// Hidden until TotupSequence ends, then shown only if an ad can be requested; hidden again
    /// once an ad result comes back.
    /// </summary>
    [SerializeField] private GameObject m_doubleCoinsButton = null;

    // ==========================================
    // SFX
    // ==========================================
    
    private const string SFX_PRESSED_COLLECT = "DailyBonusCollectBonus";
    private const string SFX_PRESSED_SPIN    = "DailyBonusStartSpin";
    private const string SFX_TOTUP1         = "DailyBonusTotUp1";
    private const string SFX_TOTUP2         = "DailyBonusTotUp2";
    private const string SFX_ADD_TO_TOTAL   = "DailyBonusAddToTotal";
    private const string SFX_FINAL_TOTAL    = "DailyBonusFinalTotal";
    private const string SFX_DICE_ROLL      = "DailyBonusDiceSpin";
    
    // ==========================================
    // CONSTANTS
    // ==========================================

    private const int MAX_NUMBER_OF_TICK_BOXES_ON_SCREEN = 16;
    public const string PREFAB_NAME = "Prefabs/PopUps/PopupDailyRoll";


    /// <summary>
    /// The seventh box of every week (n % 7 == 6) is the reveal day that shows a dice skin or
    /// alternative coin bonus.
    /// </summary>
    private const int DAYS_IN_WEEK = 7;
    private const int DOUBLE_MULTIPLIER = 2;
    private const int TEN_MULTIPLIER = 10;
    private const int TEN_TOTAL = 10;

    /// <summary>
    /// A first bonus is offered only once RecordBoot has counted at least two boots.
    /// </summary>
    private const int NUM_BOOTS_BEFORE_FIRST_DAILY_BONUS = 2;
    
    private const string PREVIOUS_PLAY_TIME_KEY     = "DailyBonus_PreviousPlayTime";
    private const string NUM_CONTINUOUS_DAYS_KEY    = "DailyBonus_NumContinuousDays";
    private const string NUM_BOOTS_KEY = "DailyBonus_NumBoots";

    // Order of dice skins doled out for the Season1, 2, 3 win-each-dice-in-succession promo. Stored as IDs so they'll
    // never change, else we'd end up giving people the wrong dice.
    private const string DAILY_BONUS_DICE_SKIN_1 = "DailyBonus_DiceSkin1";
    /// <summary>
    /// These keys store 1-based indices into m_diceProducts, written once by GetBonusDiceSkinOrder
    /// so a player keeps the same skin order.
    /// </summary>
    private const string DAILY_BONUS_DICE_SKIN_2 = "DailyBonus_DiceSkin2";
    private const string DAILY_BONUS_DICE_SKIN_3 = "DailyBonus_DiceSkin3";


    // Animation names:
    private const string ANIM_DOUBLE_IN                 = "DoubleIn";
    private const string ANIM_TEN_IN                    = "TenIn";
    private const string ANIM_DOUBLETEN_IN              = "DoubleTenIn";
    
    private const string ANIM_DOUBLE_OUT                = "DoubleOut";
    private const string ANIM_TEN_OUT                   = "TenOut";
    private const string ANIM_DOUBLETEN_OUT             = "DoubleTenOut";

    private const string ANIM_SPINNY_DICE_STATIONARY    = "Stopped";
    private const string ANIM_SPINNY_DICE_SPIN          = "RollStandard";

    private const string ANIM_ROLL_BUTTON_IN            = "SpinButtonOn";
    private const string ANIM_ROLL_BUTTON_OUT           = "SpinButtonOff";

    private const string ANIM_TOTUP_START               = "TotUpStart";
    private const string ANIM_TOTUP_DICE_TOTAL          = "TotUpDiceTotal";
    private const string ANIM_TOTUP_DOUBLE_BONUS        = "TotUpDoubleBonus";
    private const string ANIM_TOTUP_TEN_BONUS           = "TotUpTenBonus";
    private const string ANIM_TOTUP_COMEBACK_BONUS      = "ComebackBonus";
    private const string ANIM_TOTUP_FINISH              = "TotUpFinish";


    /// <summary>
    /// These delays pace ScrollToTheNextWeek and DoRoll; both coroutines read them in sequence.
    /// </summary>
    private const float DELAY_BEFORE_SCROLL                     = .5f;
    private const float SCROLL_DURATION                         = .5f;
    private const float DELAY_BETWEEN_END_OF_SCROLL_AND_TICK_ANIM = .2f;
    private const float DELAY_BETWEEN_START_OF_DICE_SPIN_ANIM_AND_START_OF_SFX = .5f;
    private const float DELAY_BETWEEN_START_OF_DICE_SPIN_ANIM_AND_REVEAL_DICE_VALUES = .7f;
    private const float DELAY_BETWEEN_REVEAL_DICE_VALUES_AND_REWARD_SEQUENCE = 1.2f;
    private const float DELAY_AFTER_PRESSED_COLLECT = 0.5f;


    // ==========================================
    // MEMBERS
    // ==========================================
    
    private GameObject[]    m_tickBoxes;
    
    /// <summary>
    /// Face values 1 to 6, set by GetDiceValues before the spin animation starts.
    /// </summary>
    private int     m_dice1Value;
    private int     m_dice2Value;

    /// <summary>
    /// Set at the start of DoRoll; it blocks a second roll and makes the displayed analytics report
    /// "roll".
    /// </summary>
    private bool    m_rollDone;

    /// <summary>
    /// Coins banked by Exit: the streak bonus before a roll, the full prize after RewardSequence,
    /// and twice that after a finished ad.
    /// </summary>
    private int     m_totalBonusScore;
    private int     m_dailyBonus;         // Number of coins given for this day's bonus
    
    /// <summary>
    /// Static and persisted under NUM_CONTINUOUS_DAYS_KEY; 0 means today is day 1, so the box for
    /// today has index n equal to this value.
    /// </summary>
    private static int s_numberOfContinuousDays = 0;   // Which day we're on

    private GameObject[] m_spinnyDice;
    private SpecialBonusSequence m_specialBonusSequence;
    
    /// <summary>
    /// Product client IDs for the three reveal-day skins, one per week in order; weeks past the end
    /// of this list get dailyBonusAltDiceBonus coins.
    /// </summary>
    private string[] m_diceProducts = { "Dice Skin 0 Pizza", "Dice Skin 0 Pool", "Dice Skin 0 Scifi" };

    /// <summary>
    /// Slot 0 is unused; slots 1 to 3 hold the stored 1-based skin order that DiceProduct reads.
    /// </summary>
    private int[] m_dailyBonusDiceSkins;

    public enum Locations
    {
        IN_GAME,
        START_SCREEN
    }
    /// <summary>
    /// Only read by SendDailyBonusDisplayedAnalyticEvent to choose the reported location.
    /// </summary>
    private Locations m_location;

    /// <summary>
    /// Picked by RewardSequence from the dice; it selects the intro and outro animations and which
    /// multiplier steps TotupSequence shows.
    /// </summary>
    private enum SpecialBonusSequence
    {
        DOUBLE,
        TEN,
        DOUBLETEN,
        NORMAL
    }

    
    // ==========================================
    // PUBLIC METHODS
    // ==========================================

    // Unity Functions
    protected override void Awake()
    {
        base.Awake();
        // Both reset here so an unrolled popup starts closed to the roll and banks nothing until
        // SetupTickBoxes sets the streak bonus.
        m_rollDone = false;
        m_totalBonusScore = 0;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    // Called from CheckForDailyBonusPopup
    public void Init(Locations location)
    {
        m_location = location;

        // Runs first because SetupTickBoxes calls DiceProduct, which reads the order loaded here.
        GetBonusDiceSkinOrder();
        
        // Elapsed days are measured against the stored date before RecordTodaysDate overwrites it;
        // in the other order the count would always be zero.
        int elapsedDays = NumberOfElapsedDays();
        ReadNumberOfContinuousDays();

        // A gap of two or more days breaks the streak. One day extends it (day 3 becomes day 4).
        // Zero, as on the very first showing after IsTimeForDailyBonus stored today, keeps it.
        if (elapsedDays > 1)
        {
            RecordNumberOfContinuousDays(0);
        }
        else
        {
            RecordNumberOfContinuousDays(s_numberOfContinuousDays + elapsedDays);
        }

        RecordTodaysDate();
        // Tick boxes are built after the streak is recorded, because their ticks, today marker and
        // bonus all compare against s_numberOfContinuousDays.
        SetupTickBoxes();
        CreateSpinnyDice();
        RevealRollButton();

        // Re-enabled here because DoRoll disables it; Awake does not set it.
        m_rollButtonBody.interactable = true;
    }
    private void RevealRollButton()
    {
        m_rollButtonAnimator.Play(ANIM_ROLL_BUTTON_IN);
    }
    private void HideRollButton()
    {
        m_rollButtonAnimator.Play(ANIM_ROLL_BUTTON_OUT);
    }
    private void HideCloseButton()
    {
        m_closeButton.SetActive(false);
    }


    /// <summary>
    /// Builds the row of boxes starting at the week that holds today, fills each with its coin
    /// bonus or dice skin, marks past, today and tomorrow, and stores today's coins in
    /// m_dailyBonus.
    /// </summary>
    private void SetupTickBoxes()
    {
        // Get tick box settings from server
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        m_dailyBonus = 0;
        m_tickBoxes = new GameObject[MAX_NUMBER_OF_TICK_BOXES_ON_SCREEN];

        // A week starts at a whole week of offset, ensuring that the day 7 box is always on the right
        int dayNumIndexOffset = s_numberOfContinuousDays == 0 ? 0 : s_numberOfContinuousDays - 1;
        // With a streak of 8, the offset is 7, weekOffset 1 and the row starts at n = 7; a streak
        // of 7 gives offset 6 and keeps week 0 on screen.
        int weekOffset = dayNumIndexOffset / DAYS_IN_WEEK;
        int dayNumOffset = weekOffset * DAYS_IN_WEEK;

        // If today happens to be the first day of a new week...
        bool startOfNewWeek =  ((weekOffset+1)*DAYS_IN_WEEK == s_numberOfContinuousDays);

        // For each day on this week...
        int i = 0;
        // n is the absolute day index; i is the slot in m_tickBoxes, so slot 7 is the first day of
        // the next week as ScrollToTheNextWeek expects.
        for (int n = dayNumOffset; n < dayNumOffset + MAX_NUMBER_OF_TICK_BOXES_ON_SCREEN; n++)
        {
            // Day 7 of the 7-day weekly cycle reveals dice instead of bonuses
            bool isRevealDay = (n % DAYS_IN_WEEK == 6);
            // weekIndex selects which skin from m_diceProducts the reveal day offers.
            int weekIndex = n / DAYS_IN_WEEK;

            GameObject tickBoxGO;
            // Add boxes with differing sizes
            if (isRevealDay)
            {
                tickBoxGO = Instantiate(m_tickBoxPrefabLarge, m_tickBoxesContainer);
            }
            else
            {
                tickBoxGO = Instantiate(m_tickBoxPrefabSmall, m_tickBoxesContainer);
            }

            m_tickBoxes[i++] = tickBoxGO;

            DailyBonusTickBox tickBox = tickBoxGO.GetComponent<DailyBonusTickBox>();
            
            // Set day number on tickbox
            if (isRevealDay)
            {
                string day = TextManager.Get("DailyBonus.Day");
                // Reveal boxes show "Day" plus the 1-based number, e.g. n = 13 shows day 14; other
                // boxes show only the number.
                tickBox.SetDayNumber(day + " " + (n + 1).ToString());
            }
            else
            { 
                tickBox.SetDayNumber((n + 1).ToString());
            }

            // Find the bonus for today and set
            int bonus = 0;
            
            if (isRevealDay)
            {
                // Weeks with no skin left, or whose skin is already owned, get the alternative
                // coin bonus instead of the dice.
                if (weekIndex >= NumDiceProducts() || InventoryItemManager.Instance.HasPurchasedProduct(DiceProduct(weekIndex)))
                {
                    bonus = settings.dailyBonusAltDiceBonus;
                    tickBox.SetBonus(bonus);
                    tickBox.ShowBonusDice(false);
                }
                else
                {
                    bonus = 0;
                    tickBox.ShowBonusDice(true);
                    Sprite sprite = MonoSingleton<ThemeManager>.Instance.GetDiceSkinFromProduct(DiceProduct(weekIndex)).sprite;
                    tickBox.SetDiceTexture(sprite);
                }
            }
            else
            {
                // Day n = 0 always gives 0 coins. Later days index dailyBonusArray with 6 entries
                // per week, skipping reveal days: n = 1 uses 0, n = 5 uses 4, n = 7 uses 5, n = 8
                // uses 6. Indices past the end reuse the last entry.
                if (n > 0)
                {
                    int index = ((n / DAYS_IN_WEEK) * 6) + (n % DAYS_IN_WEEK);
                    index--;
                    if (index >= settings.dailyBonusArray.Length)
                    {
                        index = settings.dailyBonusArray.Length - 1;
                    }
                    bonus = settings.dailyBonusArray[index];
                }

                // Tick off days already awarded
                if (n < s_numberOfContinuousDays)
                {
                    tickBox.SetBonus(0);
                    tickBox.EnableTick(true);
                }
                else
                {
                    tickBox.SetBonus(bonus);
                    tickBox.EnableTick(false);
                }
            }

            // Mark today
            tickBox.EnableTodayGroup((n == s_numberOfContinuousDays) && !startOfNewWeek, true);
            
            // Mark tomorrow
            tickBox.EnableTomorrowGroup((n == s_numberOfContinuousDays + 1 && !startOfNewWeek), true);

            // Special things
            if (n == s_numberOfContinuousDays)
            {
                // Today's box animates differently on a reveal day, at the start of a new week
                // (which first scrolls) and on an ordinary day.
                if (isRevealDay)
                {
                    tickBox.AnimateDice();

                    // Unlock the dice the first time it shows
                    if (weekIndex < NumDiceProducts())
                    {
                        // The skin is unlocked and reported only while not yet purchased, so
                        // reopening on the same reveal day does not repeat the award.
                        if (!InventoryItemManager.Instance.HasPurchasedProduct(DiceProduct(weekIndex)))
                        {
                            MonoSingleton<ThemeManager>.Instance.UnlockSpecifiedDiceSkin(DiceProduct(weekIndex));
                            SendDiceAwardedAnalyticEvent(DiceProduct(weekIndex).clientID);
                        }
                    }
                }
                else if (startOfNewWeek)
                {
                    // Today's marker and tick for the new week are applied by the coroutine after
                    // the scroll, because the today and tomorrow groups were suppressed above.
                    StartCoroutine(ScrollToTheNextWeek());
                }
                else
                {
                    tickBox.AnimateTick();
                }


                // Reveal days with the dice give 0 here, so their only coins come from the roll.
                m_dailyBonus = bonus;
                tickBox.EnableTodayIndicator(true);
            }
            else
            {
                tickBox.EnableTodayIndicator(false);
            }
        }

        // Closing before rolling banks just this streak amount through Exit.
        m_totalBonusScore = m_dailyBonus;
    }

    /// <summary>
    /// Loads the skin order from PlayerPrefs, or copies it from the game settings and saves it when
    /// all three stored values are 0.
    /// </summary>
    private void GetBonusDiceSkinOrder()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        m_dailyBonusDiceSkins = new int[NumDiceProducts() + 1];
        m_dailyBonusDiceSkins[1] = PlayerPrefs.GetInt(DAILY_BONUS_DICE_SKIN_1, 0);
        m_dailyBonusDiceSkins[2] = PlayerPrefs.GetInt(DAILY_BONUS_DICE_SKIN_2, 0);
        m_dailyBonusDiceSkins[3] = PlayerPrefs.GetInt(DAILY_BONUS_DICE_SKIN_3, 0);
        // A zero sum means no order was ever stored, since stored indices are 1-based.
        if (m_dailyBonusDiceSkins[1] + m_dailyBonusDiceSkins[2] + m_dailyBonusDiceSkins[3] == 0)
        {
            // Nothing stored yet: take the order from the game settings and keep it
            m_dailyBonusDiceSkins[1] = settings.dailyBonusDiceSkin1;
            m_dailyBonusDiceSkins[2] = settings.dailyBonusDiceSkin2;
            m_dailyBonusDiceSkins[3] = settings.dailyBonusDiceSkin3;
            PlayerPrefs.SetInt(DAILY_BONUS_DICE_SKIN_1, m_dailyBonusDiceSkins[1]);
            PlayerPrefs.SetInt(DAILY_BONUS_DICE_SKIN_2, m_dailyBonusDiceSkins[2]);
            PlayerPrefs.SetInt(DAILY_BONUS_DICE_SKIN_3, m_dailyBonusDiceSkins[3]);
        }
    }

    /// <summary>
    /// Maps a week index to its product: 0 uses stored slot 1, 1 uses slot 2, and any other index
    /// uses slot 3.
    /// </summary>
    private EvrarioObjects.Product DiceProduct(int diceNum)
    {
        string productId;
        // Each stored value must be a valid 1-based index into m_diceProducts before it is used.
        if (m_dailyBonusDiceSkins[1] >= 1 && m_dailyBonusDiceSkins[1] <= NumDiceProducts() &&
            m_dailyBonusDiceSkins[2] >= 1 && m_dailyBonusDiceSkins[2] <= NumDiceProducts() &&
            m_dailyBonusDiceSkins[3] >= 1 && m_dailyBonusDiceSkins[3] <= NumDiceProducts())
        {
            switch (diceNum)
            {
                case 0:
                    productId = m_diceProducts[m_dailyBonusDiceSkins[1]-1];
                    break;
                case 1:
                    productId = m_diceProducts[m_dailyBonusDiceSkins[2]-1];
                    break;
                default:
                    productId = m_diceProducts[m_dailyBonusDiceSkins[3]-1];
                    break;
            }
        }
        else
        {
            // Without a valid stored order, the week index picks from m_diceProducts directly,
            // e.g. week 1 gives the second entry.
            productId = m_diceProducts[diceNum];
        }
        return ProductManager.Instance.GetProductWithClientID(productId);
    }
    private int NumDiceProducts()
    {
        return m_diceProducts.Length;
    }

    /// <summary>
    /// Slides the whole row left so the box for the new week's first day sits at the left edge,
    /// then marks it as today and the next box as tomorrow.
    /// </summary>
    private IEnumerator ScrollToTheNextWeek()
    {
        yield return new WaitForSeconds(DELAY_BEFORE_SCROLL);

        // Scroll this week off the screen
        RectTransform rt = m_tickBoxes[DAYS_IN_WEEK].transform as RectTransform;
        // The layout group's left padding is included so the new week lines up where the old one
        // began.
        var hlg = m_tickBoxesContainer.gameObject.GetComponent<HorizontalLayoutGroup>();
        float padding = 0.0f;
        if (hlg != null)
            padding = hlg.padding.left;

        // The box's left edge is its centre x minus half its width; subtracting the padding gives
        // the distance to move in the container's local units.
        float toTheLeft = rt.localPosition.x - rt.rect.width/2 - padding;

        // Converts to the parent's units by the container's x scale, since Movement moves the
        // container itself.
        toTheLeft *= m_tickBoxesContainer.localScale.x;
        var movement = m_tickBoxesContainer.gameObject.GetComponent<Movement>();
        movement.MoveBy(new Vector2(-toTheLeft, 0.0f), SCROLL_DURATION);

        // Waits 0.7 s, longer than the 0.5 s scroll, so the tick plays after the row has settled.
        yield return new WaitForSeconds(DELAY_BETWEEN_START_OF_DICE_SPIN_ANIM_AND_REVEAL_DICE_VALUES);

        // Now show the week's bonus values
        DailyBonusTickBox dayTickBox = m_tickBoxes[DAYS_IN_WEEK].GetComponent<DailyBonusTickBox>();
        dayTickBox.AnimateTick();
        dayTickBox.EnableTodayGroup(true, true);

        DailyBonusTickBox tomorrowTickBox = m_tickBoxes[DAYS_IN_WEEK + 1].GetComponent<DailyBonusTickBox>();
        tomorrowTickBox.EnableTomorrowGroup(true, true);
    }




    /// <summary>
    /// Close banks whatever m_totalBonusScore holds at that moment.
    /// </summary>
    public void OnClosePressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.ButtonNegative, priority:2);
        Exit();
    }
    /// <summary>
    /// Banks the coins, reports the display, calls the popup callback with 0 and closes; the order
    /// keeps the banked amount in the analytics before the popup goes.
    /// </summary>
    private void Exit()
    {
        MutationHistoryManager.Instance.DoBankTransaction("coin", m_totalBonusScore, "Daily bonus score");
        SendDailyBonusDisplayedAnalyticEvent();
        m_callback(0);
        Close();
    }




    /// <summary>
    /// DoRoll sets m_rollDone before its first yield, so a second press in the same frame is
    /// already ignored.
    /// </summary>
    public void OnRollPressed()
    {
        if (m_rollDone == false)
        {
            StartCoroutine(DoRoll());
        }
    }

    public void OnDoublePressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusCollectBonus, priority:2);
        WatchVideoForCoins();
    }

    /// <summary>
    /// Offline shows the no-connection popup. Online but without an ad or soft currency settings,
    /// it hides the double button.
    /// </summary>
    public void WatchVideoForCoins()
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

            if (AdsManager.Instance.CanShowUserRequestedAd("dailyroll_double_coins") &&
                settings.softCurrencySettings != null)
            {
                // Play ad
                AdsManager.Instance.ShowUserRequestedAd(AdVideoForCoinsFinished, "dailyroll_double_coins");
                // The event reports the coins before doubling.
                Dispatcher.Param[] parameters = new Dispatcher.Param[2];
                parameters[0] = new Dispatcher.Param("location", "home");
                parameters[1] = new Dispatcher.Param("amount", m_totalBonusScore);
                Dispatcher.SendEvent("watch_video_daily_bonus", parameters);
            }
            else
            {
                // The button is removed so the player is not offered an ad that cannot be shown.
                m_doubleCoinsButton.SetActive(false);
            }
        }
        else
        {
            ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }
    }

    /// <summary>
    /// A finished video doubles the prize both on screen and in m_totalBonusScore; any other result
    /// leaves the amount unchanged.
    /// </summary>
    private void AdVideoForCoinsFinished(AdsManager.VideoResult result)
    {
        if (result == AdsManager.VideoResult.Finished)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusAddToTotal, priority:2);
            m_rollingBalance.AddNumber(m_totalBonusScore); // This is correct - we just add the total *again* before dishing out
            m_rollingBalance.RevealNewTotal();
            // With 120 coins, the display adds 120 and the banked total becomes 240.
            m_totalBonusScore += m_totalBonusScore;
        }
        else if (result == AdsManager.VideoResult.FailedNoInternet)
        {
            ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
        }
        // The double offer is one-time: the button hides after every result, including failure.
        m_doubleCoinsButton.SetActive(false);
    }


    public void OnCollectPressed()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusCollectBonus, priority:2);
        // Disabled at once so a second press cannot start another coroutine and bank twice.
        m_collectButtonBody.interactable = false;
        SendCollectAnalyticEvent();
        StartCoroutine(OnCollectPressedCoroutine());
    }

    /// <summary>
    /// The delay lets the collect sound and button feedback play before Exit closes the popup.
    /// </summary>
    private IEnumerator OnCollectPressedCoroutine()
    {
        yield return new WaitForSeconds(DELAY_AFTER_PRESSED_COLLECT);
        Exit();
    }
    
    // Instantiate spinny dice, ready for the roll
    private void CreateSpinnyDice()
    {
        // Two dice, placed at the first two locators.
        m_spinnyDice = new GameObject[2];
        for (int i = 0; i<m_spinnyDice.Length; i++)
        {
            m_spinnyDice[i] = Instantiate(m_spinnyDicePrefab, m_spinnyDiceLocators[i].transform);
            m_spinnyDice[i].transform.localPosition = Vector3.zero;
            // Starts stationary until DoRoll plays the spin animation.
            m_spinnyDice[i].GetComponent<Animator>().Play(ANIM_SPINNY_DICE_STATIONARY);
        }
    }



    // Animate the two spinny dice, making values from 1-6 visible on the faces
    private IEnumerator DoRoll()
    {
        // Set before any yield, so OnRollPressed and OnBackPressed see the roll as started
        // straight away.
        m_rollDone = true;

        // Close, roll and collect are all blocked during the spin; RewardSequence re-enables
        // collect once the prize is known.
        HideCloseButton();
        HideRollButton();
        m_rollButtonBody.interactable = false;
        m_collectButtonBody.interactable = false;

        m_buttonCollectText.text = TextManager.Get("DailyBonus.GoodLuck");

        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusStartSpin, priority:2);
        
        // The outcome is fixed before the animation starts; the spin only reveals it.
        GetDiceValues();

        // Spin dice animation
        for (int i = 0; i < m_spinnyDice.Length; i++)
        {
            Animator a = m_spinnyDice[i].GetComponent<Animator>();
            a.Play(ANIM_SPINNY_DICE_SPIN);
        }

        // Wait for the point in the spin animation where the sound starts
        yield return new WaitForSeconds(DELAY_BETWEEN_START_OF_DICE_SPIN_ANIM_AND_START_OF_SFX);

        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusDiceSpin, priority:2);


        // The second wait is 0.7 - 0.5 = 0.2 s, so the faces appear 0.7 s after the spin starts
        // and the sound at 0.5 s.
        yield return new WaitForSeconds(DELAY_BETWEEN_START_OF_DICE_SPIN_ANIM_AND_REVEAL_DICE_VALUES - DELAY_BETWEEN_START_OF_DICE_SPIN_ANIM_AND_START_OF_SFX);

        // Reveal dice values
        m_spinnyDice[0].GetComponent<SpinnyDice>().EnableNumber(m_dice1Value-1);
        // EnableNumber takes a 0-based face, so a value of 6 shows face 5.
        m_spinnyDice[1].GetComponent<SpinnyDice>().EnableNumber(m_dice2Value-1);

        yield return new WaitForSeconds(DELAY_BETWEEN_REVEAL_DICE_VALUES_AND_REWARD_SEQUENCE);

        // Runs 1.2 s after the faces appear.
        RewardSequence();
    }


    // Here we look at the dice values and decide the big bonus sequence to use, then perform the small bonus inside of that
    
    // If dice are the same we use DOUBLE
    // If the total of the dice is 10, we use TEN
    // If both of these are true, we use TEN_AND_DOUBLE
    private void RewardSequence()
    {
        // Works out the final prize and celebration type from the two dice values, then starts the
        // animation chain; the totup display replays the same steps afterwards.
        int diceTotal = m_dice1Value + m_dice2Value;

        // The prize is the dice total, scaled by settings.dailyBonusDiceScoreMultiplier as the totup
        // shows it, times the bonus multiplier, plus the streak bonus. For example, with a
        // multiplier of 1, 3+3 gives 6 × 2 = 12, 4+6 gives 10 × 10 = 100, and 5+5 gives 10 × 20 =
        // 200, each plus m_dailyBonus.
        m_totalBonusScore = diceTotal * TensGameSettingsManager.Instance.GetGameSettings().dailyBonusDiceScoreMultiplier;

        // Double and ten can both hold only for 5+5.
        bool sameDice = m_dice1Value == m_dice2Value;
        bool isTenTotal = diceTotal == TEN_TOTAL;

        if (sameDice && !isTenTotal)
        {
            m_specialBonusSequence = SpecialBonusSequence.DOUBLE;
            m_totalBonusScore *= DOUBLE_MULTIPLIER;
        }
        else if (isTenTotal && !sameDice)
        {
            m_specialBonusSequence = SpecialBonusSequence.TEN;
            m_totalBonusScore *= TEN_MULTIPLIER;
        }
        else if (isTenTotal && sameDice)
        {
            m_specialBonusSequence = SpecialBonusSequence.DOUBLETEN;
            m_totalBonusScore *= DOUBLE_MULTIPLIER * TEN_MULTIPLIER;
        }
        else
        {
            m_specialBonusSequence = SpecialBonusSequence.NORMAL;
        }

        // The streak coins are added after the multiplier, so they are never doubled or multiplied
        // by ten.
        m_totalBonusScore += m_dailyBonus;

        PlayBonusSequenceIntro(m_specialBonusSequence);

        // The collect label shows the final total before the totup animation has counted up to it.
        m_buttonCollectText.text = TextManager.Get("DailyBonus.Collect") + " " + m_totalBonusScore.ToString();
        m_collectButtonBody.interactable = true;

        var canvasGroup = m_totupAnimator.gameObject.GetComponent<CanvasGroup>();
        // The totup is made transparent here; TotupSequence later activates it and plays its start
        // animation.
        canvasGroup.alpha = 0.0f;
    }

    /// <summary>
    /// Used because the celebration shows the same text in several Text components.
    /// </summary>
    private void SetCelebrationTexts(string newText)
    {
        foreach (Text t in m_celebrationTexts)
        {
            t.text = newText;
        }
    }

    // Animate into the Double, Ten, DoubleTen effects
    private void PlayBonusSequenceIntro(SpecialBonusSequence id)
    {
        // A special result plays its intro; its animation events then call the outro and
        // BonusSequenceEnd. NORMAL has no animation, so it calls the outro directly to keep the
        // same chain.
        switch (id)
        {
            case SpecialBonusSequence.DOUBLE:
                AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusTotUp2, priority:2);
                SetCelebrationTexts(TextManager.Get("DailyBonus.Double"));
                m_celebrationsAnimator.Play(ANIM_DOUBLE_IN);
                break;

            case SpecialBonusSequence.TEN:
                AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusTotUp2, priority:2);
                SetCelebrationTexts(TextManager.Get("DailyBonus.Ten"));
                m_celebrationsAnimator.Play(ANIM_TEN_IN);
                break;

            case SpecialBonusSequence.DOUBLETEN:
                SetCelebrationTexts(TextManager.Get("DailyBonus.DoubleTen"));
                AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusTotUp2, priority:2);
                m_celebrationsAnimator.Play(ANIM_DOUBLETEN_IN);
                break;

            case SpecialBonusSequence.NORMAL:
                PlayBonusSequenceOutro();
                break;
        }
    }


    // This is an animation event called at the end of <special>_IN
    public void PlayBonusSequenceOutro()
    {
        // Reads the stored sequence because an animation event calls this without an argument.
        switch (m_specialBonusSequence)
        {
            case SpecialBonusSequence.DOUBLE:
                m_celebrationsAnimator.Play(ANIM_DOUBLE_OUT);
                break;

            case SpecialBonusSequence.TEN:
                m_celebrationsAnimator.Play(ANIM_TEN_OUT);
                break;

            case SpecialBonusSequence.DOUBLETEN:
                m_celebrationsAnimator.Play(ANIM_DOUBLETEN_OUT);
                break;

            // NORMAL goes straight on to the totup.
            case SpecialBonusSequence.NORMAL:
                BonusSequenceEnd();
                break;
        }
    }

    // This is an animation event called at the end of <special>_OUT
    public void BonusSequenceEnd()
    {
        // Entered from an animation event or directly for NORMAL.
        StartCoroutine(TotupSequence());
    }



    /// <summary>
    /// Counts the prize up on screen in the same order as RewardSequence: scaled dice total, then
    /// times 2 and/or times 10, then the streak bonus.
    /// </summary>
    private IEnumerator TotupSequence()
    {
        m_totupAnimator.gameObject.SetActive(true);
        // Each step plays its animation, then waits for its serialized delay before the next.
        m_totupAnimator.Play(ANIM_TOTUP_START);
        yield return new WaitForSeconds(m_delayForTotupStart);

        // Add this to the rolling balance
        int diceTotal = m_dice1Value + m_dice2Value;

        // Scale the dice total by the settings multiplier
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        // The on-screen dice total is scaled by settings.dailyBonusDiceScoreMultiplier, as
        // RewardSequence scales m_totalBonusScore.
        diceTotal *= settings.dailyBonusDiceScoreMultiplier;

        // With a multiplier of 3 and a roll of 4+5, this shows +27.
        m_diceTotalText.text = "+" + diceTotal.ToString();
        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusAddToTotal, priority:2);
        // The rolling balance is fed the same numbers and multipliers that make up
        // m_totalBonusScore, so its total matches the collect label.
        m_rollingBalance.AddNumber(diceTotal);
        m_totupAnimator.Play(ANIM_TOTUP_DICE_TOTAL);
        yield return new WaitForSeconds(m_delayForDiceTotal);

        // Double?
        if (m_specialBonusSequence == SpecialBonusSequence.DOUBLE || m_specialBonusSequence == SpecialBonusSequence.DOUBLETEN)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusAddToTotal, priority:2);
            // DOUBLETEN shows both steps in turn, double then ten, for a factor of 20.
            m_rollingBalance.MultNumber(DOUBLE_MULTIPLIER);
            m_totupAnimator.Play(ANIM_TOTUP_DOUBLE_BONUS);
            yield return new WaitForSeconds(m_delayForDouble);
        }

        // Ten?
        if (m_specialBonusSequence == SpecialBonusSequence.TEN || m_specialBonusSequence == SpecialBonusSequence.DOUBLETEN)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusAddToTotal, priority:2);
            // The ten step is shown for TEN and DOUBLETEN only.
            m_rollingBalance.MultNumber(TEN_MULTIPLIER);
            m_totupAnimator.Play(ANIM_TOTUP_TEN_BONUS);
            yield return new WaitForSeconds(m_delayForTen);
        }

        // Daily Bonus
        if (m_dailyBonus > 0)
        {
            // Skipped when the streak gives nothing, such as on day 1 or a reveal day with the
            // dice.
            AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusAddToTotal, priority:2);
            m_rollingBalance.AddNumber(m_dailyBonus);
            m_comebackBonusText.text = "+" + m_dailyBonus.ToString();
            m_totupAnimator.Play(ANIM_TOTUP_COMEBACK_BONUS);
            yield return new WaitForSeconds(m_delayForComebackBonus);
        }

        // The double offer appears only once the count-up has reached the full prize.
        SetUpCollectButtons();

        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusTotUp1, priority:2);
        m_totupAnimator.Play(ANIM_TOTUP_FINISH);
        yield return new WaitForSeconds(m_delayForTotupEnd);

    }

    
    /// <summary>
    /// Checks ad availability at the end of the totup, not at roll time.
    /// </summary>
    private void SetUpCollectButtons()
    {
        // Only offer the double coins button if an ad can be shown
        bool canShowAd = AdsManager.Instance.CanShowUserRequestedAd("dailyroll_double_coins");

        m_doubleCoinsButton.SetActive(canShowAd);
    }




    /// <summary>
    /// Chooses the probability set whose coinsThreshold is the highest not above the player's coin
    /// balance, or -1 when every threshold is above it. Thresholds 0, 1000 and 5000 with 3200 coins
    /// pick index 1.
    /// </summary>
    private int GetBestSet()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        int currencyBalance = MonoSingleton<BankManager>.Instance.GetCurrencyBalance("coin");

        // Starting at Int32.MaxValue lets any eligible set win the first comparison.
        int smallestDiff = Int32.MaxValue;
        int bestSet = -1;
        for (int i = 0; i < settings.dailyBonusProbabilitySets.Length; i++)
        {
            int threshold = settings.dailyBonusProbabilitySets[i].coinsThreshold;
            if (threshold <= currencyBalance)
            {
                int diff = currencyBalance - threshold;
                // A strict comparison keeps the earlier set when two share a threshold.
                if (diff < smallestDiff)
                { 
                    bestSet = i;
                    smallestDiff = diff;
                }
            }
        }

        // -1 is returned when the list is empty or no threshold is within the balance.
        return bestSet;
    }

    /** Here we pick dice values based on the props in the game settings */
    private void GetDiceValues()
    {
        // Chooses a result group by weighted random from the selected set, then a pair within that
        // group. Every group's pairs are disjoint by total and doubles, so the group decides which
        // bonus RewardSequence gives.
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        // The set depends on the current coin balance, so the odds can change as the player earns
        // coins.
        int setId = GetBestSet();

        // With no eligible set the roll is a plain double 1, a DOUBLE worth 2 × 2 before the
        // streak bonus.
        if (setId < 0)
        {
            // No suitable probability set, so default to 1,1
            m_dice1Value = 1;
            m_dice2Value = 1;
            return;
        }

        // The five weights are relative and need not sum to 1.
        TensGameSettings.DailyBonusSet set = settings.dailyBonusProbabilitySets[setId];

        // Total of all the group weights
        float totalProbability = set.dice7orLess + set.dice8orMore + set.doubleDice + set.tens + set.tensAndDouble;

        // First, determine which dice result group we're choosing from.
        float randomValue = UnityEngine.Random.value * totalProbability;

        // Bands are checked in order: weights 50, 30, 10, 8 and 2 with a draw of 85 fall past 50
        // and 80 and into the doubles band below 90.
        if (randomValue < set.dice7orLess)
        {
            // Every non-double pair with a total of 7 or less.
            int[,] validDiceCombos = new int[,] {
                {1,2}, {1,3}, {1,4}, {1,5}, {1,6}, {2,3}, {2,4}, {2,5}, {3,4}
            };
            ChooseDiceFromArrayOfValidCombos(validDiceCombos);
        }
        else if (randomValue < set.dice7orLess + set.dice8orMore)
        {
            // Non-double pairs totalling 8, 9 or 11; 4+6 is left out because it totals 10.
            int[,] validDiceCombos = new int[,] {
                                    {2,6}, {3,5}, {3,6}, {4,5}, {5,6}
            };
            ChooseDiceFromArrayOfValidCombos(validDiceCombos);
        }
        else if (randomValue < set.dice7orLess + set.dice8orMore + set.doubleDice)
        {
            // Doubles except 5+5, which totals 10 and has its own group.
            int[,] validDiceCombos = new int[,] {
               {1,1}, {2,2}, {3,3}, {4,4}, {6,6}
            };
            ChooseDiceFromArrayOfValidCombos(validDiceCombos);
        }
        else if (randomValue < set.dice7orLess + set.dice8orMore + set.doubleDice + set.tens)
        {
            // The only non-double pair that totals ten.
            int[,] validDiceCombos = new int[,] {
                { 4, 6 }
            };
            ChooseDiceFromArrayOfValidCombos(validDiceCombos);
        }
        else if (randomValue < set.dice7orLess + set.dice8orMore + set.doubleDice + set.tens + set.tensAndDouble)
        {
            // The only roll that is both a double and ten.
            m_dice1Value = 5;
            m_dice2Value = 5;
        }
    }

    // From validDiceCombos, pick a random combination of die values that suits the chosen result group.
    //
    // validDiceCombos is a table of 2-value rows detailing the dice values which fit into that group.
    //
    // What we're doing here is to pick a row, then randomly decide whether it should be presented swapped or not.
    // Which means that for a given outcome with a dice value of 4, the 4 will have a 50% chance to be on die 1 vs die 2.
    private void ChooseDiceFromArrayOfValidCombos(int[,] validDiceCombos)
    {
        // First, choose one of the combos to look at
        int numberOfCombos = validDiceCombos.GetUpperBound(0) + 1; // Remove the 2D part - these are combos we're talking about, now
        // Integer Random.Range excludes its upper bound, so every row from 0 to numberOfCombos - 1
        // can be chosen.
        int chosenCombo = UnityEngine.Random.Range(0, numberOfCombos); // Pick a list element

        // Then swap dice 1 and 2 at random
        if (UnityEngine.Random.value < 0.5f)
        {
            // The listed order is kept here; the other branch swaps the pair so each value is
            // equally likely on either die.
            m_dice1Value = validDiceCombos[chosenCombo, 0];
            m_dice2Value = validDiceCombos[chosenCombo, 1];
        }
        else
        {
            m_dice1Value = validDiceCombos[chosenCombo, 1];
            m_dice2Value = validDiceCombos[chosenCombo, 0];
        }
    }


    /// <summary>
    /// Saves the reference point for NumberOfElapsedDays: today's midnight normally, or the exact
    /// current time when a short test day is configured.
    /// </summary>
    private static void RecordTodaysDate()
    {
        long onlyDate;
        if (UsingShortDayCheat())
        {
            // The full timestamp is needed because a short day can be less than a calendar day.
            onlyDate = DateTime.Now.ToBinary();
        }
        else
        {
            onlyDate = DateTime.Today.ToBinary();
        }

        // Record the date to PlayerPrefs
        string strDate = Convert.ToString(onlyDate);
        // Saved as the decimal text of DateTime.ToBinary; NumberOfElapsedDays parses it back with
        // Convert.ToInt64.
        PlayerPrefs.SetString(PREVIOUS_PLAY_TIME_KEY, strDate);
    }




    /// <summary>
    /// Updates the static counter and its PlayerPrefs copy together so both stay in step.
    /// </summary>
    private static void RecordNumberOfContinuousDays(int number)
    {
        s_numberOfContinuousDays = number;
        PlayerPrefs.SetInt(NUM_CONTINUOUS_DAYS_KEY, s_numberOfContinuousDays);
    }




    /// <summary>
    /// A missing key reads as 0, a fresh streak.
    /// </summary>
    private static void ReadNumberOfContinuousDays()
    {
        s_numberOfContinuousDays = PlayerPrefs.GetInt(NUM_CONTINUOUS_DAYS_KEY, 0);
    }




    /// <summary>
    /// Decides whether the popup should open now. When it returns true for a first-ever showing, it
    /// also records today and a streak of 0, so Init then sees zero elapsed days.
    /// </summary>
    public static bool IsTimeForDailyBonus()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        // The server switch overrides every other check.
        if (!settings.dailyBonusMasterSwitch)
        {
            return false;
        }

        // Get the previous play time, if it exists.
        string previousPlayTime = PlayerPrefs.GetString(PREVIOUS_PLAY_TIME_KEY);

        // If no play time set
        if (previousPlayTime == string.Empty)
        {
            // Before the first bonus, nothing is stored until enough boots have been recorded, so
            // the next check tries again.
            int numBoots = PlayerPrefs.GetInt(NUM_BOOTS_KEY, 0);
            if (numBoots < NUM_BOOTS_BEFORE_FIRST_DAILY_BONUS)
            {
                // Too early - wait for next boot
                return false;
            }

            RecordTodaysDate();
            RecordNumberOfContinuousDays(0);
            return true;
        }

        // Only a positive count of days since the stored date opens the popup.
        int timeDifference = NumberOfElapsedDays();

        // Is it at least one day different from the saved day?
        return (timeDifference > 0);
    }

    /// <summary>
    /// Counts whole days between the stored time and now. Normally both are midnights, so
    /// TimeSpan.Days gives calendar days. In short-day mode, 150,000 ms with a 60,000 ms day gives
    /// 2.
    /// </summary>
    private static int NumberOfElapsedDays()
    {
        // Get the previous play time, if it exists.
        string prevTime = PlayerPrefs.GetString(PREVIOUS_PLAY_TIME_KEY);
        // Needs a date saved by RecordTodaysDate; IsTimeForDailyBonus writes one when none exists
        // before the popup is opened.
        long binPrevTime = Convert.ToInt64(prevTime);

        // Convert both dates to DateTime.
        DateTime dtPrev = DateTime.FromBinary(binPrevTime);

        DateTime dateToCheckAgainst;
        // The same rule as RecordTodaysDate, so both sides of the subtraction use the same time
        // base.
        if (UsingShortDayCheat())
        {
            dateToCheckAgainst = DateTime.Now;
        }
        else
        {
            dateToCheckAgainst = DateTime.Today;
        }

        // Calculate the time span between the two.
        TimeSpan timeDifference = dateToCheckAgainst.Subtract(dtPrev);

        int numberOfElapsedDays;
        // Are we in the shortday debug mode?
        if (UsingShortDayCheat())
        {
            // The cast truncates, so part of a short day counts as zero.
            numberOfElapsedDays = (int)(timeDifference.TotalMilliseconds / ShortDayLength());
        }
        else
        {
            // Days truncates the span, so a span just under two days counts as one.
            numberOfElapsedDays = timeDifference.Days;
        }

        return numberOfElapsedDays;
    }

    /// <summary>
    /// dailyBonusDayLength is in milliseconds; 0 or 86,400,000 (one real day) keeps calendar-date
    /// handling, and any other value turns on short days.
    /// </summary>
    private static bool UsingShortDayCheat()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        int numMS = settings.dailyBonusDayLength;
        return numMS != 0 && numMS != 86400000;
    }

    /// <summary>
    /// Used only when UsingShortDayCheat is true, so it is never 0 when divided by.
    /// </summary>
    private static int ShortDayLength()
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        return settings.dailyBonusDayLength;
    }



    /// <summary>
    /// Entry point: opens the popup only when a bonus is due and no other popup is showing, then
    /// calls Init with the caller's location.
    /// </summary>
    public static void CheckForDailyBonusPopup(Locations location)
    {
        if (IsTimeForDailyBonus() && !IsTherePopupActive())
        {
            // FinishedDailyBonusPopup is passed as the callback for this popup.
            PopupDailyBonus popup = ShowPopup<PopupDailyBonus>(PREFAB_NAME, FinishedDailyBonusPopup);
            // Init is skipped when the popup could not be created.
            if (popup != null)
            {
                popup.Init(location);
            }
        }
    }

    /// <summary>
    /// Shows the dice unlock popup for any skins ThemeManager lists as recently unlocked; the
    /// parameter is not read.
    /// </summary>
    public static void FinishedDailyBonusPopup(int param)
    {
        List<ShopDiceSkin> newDice = MonoSingleton<ThemeManager>.Instance.GetRecentlyUnlocked();
        if (newDice != null)
        {
            ShowPopup<PopupDiceUnlockWidget>("Prefabs/PopUps/PopUpDiceUnlock").Init(newDice);
        }
    }


    /// <summary>
    /// Back acts like close only when this is the only popup open.
    /// </summary>
    protected override void OnBackPressed()
    {        
        // Closing also banks the reward, so back waits while the dice roll and the prize is not
        // yet known.
        if (NumPopupsActive() == 1 && (!m_rollDone || m_collectButtonBody.interactable))
        {
            OnClosePressed();
        }
    }


    /// <summary>
    /// Counts app boots in PlayerPrefs; IsTimeForDailyBonus holds back the first bonus until this
    /// reaches two.
    /// </summary>
    public static void RecordBoot()
    {
        int currentNumBoots = PlayerPrefs.GetInt(NUM_BOOTS_KEY, 0);
        currentNumBoots++;
        PlayerPrefs.SetInt(NUM_BOOTS_KEY, currentNumBoots);
    }







    // ----------------------- ANALYTICS EVENTS -------------------------

    private void SendCollectAnalyticEvent()
    {
        // Sent on collect, after any ad doubling, so the amounts match what Exit banks.
        Dispatcher.Param[] parameters = new Dispatcher.Param[3];
        parameters[0] = new Dispatcher.Param();
        parameters[0].name = "amount";
        parameters[0].value = m_dailyBonus;
        parameters[1] = new Dispatcher.Param();
        parameters[1].name = "bonus";
        // Everything in the total beyond the streak amount, including any ad doubling.
        parameters[1].value = m_totalBonusScore - m_dailyBonus;
        parameters[2] = new Dispatcher.Param();
        parameters[2].name = "day";
        parameters[2].value = s_numberOfContinuousDays;
        Dispatcher.SendEvent("daily_reward_collected", parameters);
    }

    /// <summary>
    /// Sent on the reveal day when SetupTickBoxes unlocks a skin that was not yet owned.
    /// </summary>
    private void SendDiceAwardedAnalyticEvent(string productID)
    {
        Dispatcher.Param[] parameters = new Dispatcher.Param[2];
        parameters[0] = new Dispatcher.Param();
        parameters[0].name = "product_id";
        parameters[0].value = productID;
        parameters[1] = new Dispatcher.Param();
        parameters[1].name = "day";
        parameters[1].value = s_numberOfContinuousDays;
        Dispatcher.SendEvent("daily_dice_rewarded", parameters);
    }

    /// <summary>
    /// Sent from Exit on both close and collect, so each popup that closes through Exit reports
    /// once.
    /// </summary>
    private void SendDailyBonusDisplayedAnalyticEvent()
    {
        string location;
        if (m_location == Locations.IN_GAME)
            location = "endless";
        else
            location = "home";

        Dispatcher.Param[] parameters = new Dispatcher.Param[3];
        parameters[0] = new Dispatcher.Param();
        parameters[0].name = "location";
        parameters[0].value = location;
        parameters[1] = new Dispatcher.Param();
        parameters[1].name = "choice";
        // Reports whether the dice were rolled, not which button closed the popup.
        parameters[1].value = m_rollDone ? "roll" : "closed";
        parameters[2] = new Dispatcher.Param();
        parameters[2].name = "day";
        parameters[2].value = s_numberOfContinuousDays;
        Dispatcher.SendEvent("daily_reward_displayed", parameters);
    }
}
