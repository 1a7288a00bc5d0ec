/*
 * Keeps the running score, tens count, coins earned and per-game analytics counters for one game,
 * and drives the score, star and end-of-game UI from them. Awake subscribes its handlers to
 * GameplayEvents and OnDestroy removes them. Score, tens and coins are saved per level and per
 * undo slot under keys made from the level number followed by the slot, and Undo reads a slot
 * back. At the end of each turn, bonus animations for multi-lines, combos and board clears are
 * queued and played one at a time, and each feeds its bonus back in through the add-to-score
 * event. Negative level numbers get a best score and crown, while zero and up are challenge levels
 * judged by star thresholds, which HandleGameOver uses to pick the end screen.
 */
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UI;
using UnityEngine.UI;
using Core.Localisation;
using TensServerObjects;

using Evrario;
using Evrario.Market;
using Core.Facebook;

public class ScoreBar : BaseBehaviour
{
    /// <summary>
    /// Shows m_tens; Awake disables it after Reload, but every score change still updates its text.
    /// </summary>
    [SerializeField]
    UnityEngine.UI.Text m_debugTensMadeText;
    [SerializeField] UnityEngine.UI.Text m_scoreText;
    [SerializeField] UnityEngine.UI.Text m_bestScoreText;
    [SerializeField] UnityEngine.UI.Text m_gameOverScoreText;

    [SerializeField] UnityEngine.UI.Text m_challengeTarget;
    [SerializeField] UnityEngine.UI.Text m_bonusAmount;
    [SerializeField] UnityEngine.UI.Text m_bonusMultiplier;
    [SerializeField] UnityEngine.UI.Text m_bonusMultiplierShadow1;
    [SerializeField] UnityEngine.UI.Text m_bonusMultiplierShadow2;
    /// <summary>
    /// m_gameOverAnimator plays every end screen (new best, game over, challenge complete, failed,
    /// life lost), while m_splatAnimator plays the score pop in AddScore.
    /// </summary>
    [SerializeField] UIAnimator m_gameOverAnimator = null;
    [SerializeField] UIAnimator m_splatAnimator = null;
    [SerializeField] UIAnimator m_ChallengeIntroAnimator = null;
    [SerializeField] UIAnimator m_challengeStarsAnimator = null;

    [SerializeField] GameObject m_crown = null;
    [SerializeField] UIAnimator m_bonusAnimator = null;
    [SerializeField] GameObject m_challengeStars = null;
    [SerializeField] GameObject m_bestScoreUI = null;
    [SerializeField] GameObject m_collectionButton = null;
    /// <summary>
    /// Indexed by star threshold in HandleGameOver, so it needs at least as many entries as the
    /// level's starThresholds.
    /// </summary>
    [SerializeField] GameObject[] m_stars = null;
    [SerializeField] GameObject m_lifeLostUI = null;
    /// <summary>
    /// SetStarRequirements reads starThresholds[i] for each entry here, so the thresholds array
    /// must be at least this long.
    /// </summary>
    [SerializeField] UnityEngine.UI.Text[] m_starRequirements = null;
    [SerializeField] UnityEngine.UI.Text m_previousNumLives = null;
    [SerializeField] UnityEngine.UI.Text m_newNumLives = null;

    [SerializeField] GameObject m_restart = null;
    [SerializeField] GameObject m_nextLevel = null;
    [SerializeField] UnityEngine.UI.Button m_homeButton = null;
    [SerializeField] UnityEngine.UI.Button m_restartButton = null;
    [SerializeField] GameObject m_homeLife = null;
    [SerializeField] GameObject m_restartLife = null;
    [SerializeField] GameObject m_pauseRestart = null;

    /// <summary>
    /// One bar per star; UpdateTargetBars reads starThresholds[i] for each bar and shrinks it
    /// against its parent's width cached in Awake.
    /// </summary>
    [SerializeField] private RectTransform[] m_targetBars = null;
    [SerializeField]
    private UndoButton m_undoButton = null;

    [SerializeField] Transform m_coinWidgetContainer = null;

    /// <summary>
    /// Indexes into LevelSettings.starThresholds, lowest target first.
    /// </summary>
    public const int FIRST_STAR = 0;
    public const int SECOND_STAR = 1;
    public const int THIRD_STAR = 2;

    /// <summary>
    /// AddScore picks from this by m_scoreThisTurn - 1, capped at MAX_SCORE_SOUND_INDEX, so it must
    /// hold MAX_SCORE_SOUND_INDEX + 1 entries.
    /// </summary>
    private string[] m_scoreSounds = new string[] { "TenMadePhase5-1", "TenMadePhase5-2", "TenMadePhase5-3", "TenMadePhase5-4", "TenMadePhase5-5" };
    private const int MAX_SCORE_SOUND_INDEX = 4;
    private const int MAX_COINS_EARNED_BEFORE_SYNC = 30;

    // UIAnimator Anim names
    private const string ANIM_BOARDCLEARED = "BoardCleared";
    private const string ANIM_BOARDCLEARED1 = "BoardCleared1";
    private const string ANIM_COMBO = "Combo";
    private const string ANIM_MULTILINE = "MultiLine";
    private const string ANIM_GAMEOVERNEWHIGHSCORE2 = "GameOverNewHighScore2";
    private const string ANIM_GAMEOVER2 = "GameOver2";
    private const string ANIM_STARTSTATE = "StartState";
    private const string ANIM_GAMEOVERNEWHIGHSCORELOOP = "GameOverNewHighScoreLoop";
    private const string ANIM_CHALLENGEFAILED = "ChallengeFailed";
    private const string ANIM_CHALLENGECOMPLETE = "ChallengeComplete";
    private const string ANIM_CHALLENGELIFELOST = "ChallengeLifeLost";
    private const string ANIM_SCORESPLAT = "ScoreSplat";
    private const string ANIM_SCORESCALE = "ScoreScale";
    private const string ANIM_SCORESPLATFADE = "ScoreSplatFade";
    private const string ANIM_CHALLENGESTAR1 = "ChallengeStar1";
    private const string ANIM_CHALLENGESTAR2 = "ChallengeStar2";
    private const string ANIM_CHALLENGESTAR3 = "ChallengeStar3";
    private const string ANIM_CHALLENGESTARSTARTSTATE = "ChallengeStarStartState";
    private const string ANIM_CHALLENGESTAR = "ChallengeStar";
    private const string ANIM_TARGETSCOREMESSAGEIN = "TargetScoreMessageIN";
    private const string ANIM_EMPTY = "Empty";
    private const string ANIM_TARGETSTARMESSAGEIN = "TargetStarMessageIN";

    // Used for saves
    private const string SAVE_TENSMADE = "tensMade";
    private const string SAVE_UNDOSUSED = "undosUsed";
    private const string SAVE_SHUFFLESUSED = "shufflesUsed";
    private const string SAVE_BOMBUSED = "bombUsed";
    private const string SAVE_NCOMBOS = "nCombos";
    private const string SAVE_NMULTILINES = "nMultiLines";
    private const string SAVE_NBOARDCLEARS = "nBoardClears";
    /// <summary>
    /// Turns completed is also written on destroy and on pause and read back on resume, so the
    /// count survives between sessions.
    /// </summary>
    public const string SAVE_TURNSCOMPLETED = "TurnsCompleted";

    /// <summary>
    /// Width and height of each target bar's parent, cached in Awake before any bar is resized,
    /// since bars are sized relative to these.
    /// </summary>
    private Vector2[] m_targetParentBarsSize = null;

    /// <summary>
    /// Time.time of the last ten made this turn; 0 means none yet. HandleTenMade compares it to
    /// tell tens made in the same frame from tens made later.
    /// </summary>
    private float m_lastCombo = 0;

    /// <summary>
    /// Epoch milliseconds when this level's game began, loaded from save with the current time as
    /// default; sent as time_started in the game_over event.
    /// </summary>
    private long m_timeStampStarted = 0;
    /// <summary>
    /// Epoch milliseconds when timing of the current session began; reset by Reload, on resume and
    /// by ResetTimedAd.
    /// </summary>
    private long m_currentSessionStarted = 0;

    /// <summary>
    /// Per-turn tallies reset by HandleTurnStart; the combo and multi-line tallies start at -1 so
    /// the first ten of a turn brings them to 0.
    /// </summary>
    int m_scoreThisTurn = 0;
    int m_multilinesMadeThisTurn = 0;
    int m_tenComboThisTurn = 0;

    int m_tens = 0;

    /// <summary>
    /// Coins derived from the score this game; AddScore banks only the rise in this number, and
    /// Undo takes back a fall.
    /// </summary>
    int m_coinsEarned = 0;
    int m_coinsEarnedSinceLastSync = 0;

    public int Score
    {
        get { return m_score; }
    }

    public int CoinsEarned
    {
        get { return m_coinsEarned; }
    }

    /// <summary>
    /// m_bestScore is loaded per level in Reload and written back in HandleGameOver.
    /// </summary>
    int m_score = 0; int m_bestScore = 0;
    int m_undosUsed = 0;
    int m_shufflesUsed = 0;
    int m_tensMade = 0;

    int m_gamesPlayed = 0;

    const string TIMES_BEATEN_KEY = "times_beaten_highscore";

    /// <summary>
    /// True when a new score should start the scale animation; StopSplat clears it and fades only
    /// if no score arrived during its 0.1 s wait.
    /// </summary>
    bool m_newSplat = true;
    bool m_comboBonus = false;
    /// <summary>
    /// Set once the score reaches the first star and cleared if an undo drops it back below;
    /// HandleGameOver uses it to choose complete over failed.
    /// </summary>
    bool m_challengeComplete = false;

    /// <summary>
    /// While set, AddScore ignores all points; HandleGameOver sets it and either bomb handler
    /// clears it.
    /// </summary>
    bool m_gameOver = false;

    bool m_bombUsed = false;

    /// <summary>
    /// Milliseconds played on this level in earlier sessions, loaded from the per-level game_time
    /// save.
    /// </summary>
    long m_previousGameTime = 0;

    /// <summary>
    /// Counted up and down by UpdateTargetBars as thresholds are crossed, not recomputed from the
    /// score.
    /// </summary>
    int m_starsEarned = 0;

    int m_nMultiLines = 0;
    int m_nCombos = 0;
    int m_nBoardClears = 0;
    private int m_turnsCompleted = 0;

    /// <summary>
    /// Bonus animations queued by HandleStartProcessCombos and run in order, one at a time, by
    /// PlayNextAnim.
    /// </summary>
    List<Action> m_animsToPlay = new List<Action>();

    /// <summary>
    /// Records that PlayNextAnim itself disabled the undo button, so it re-enables only what it
    /// turned off.
    /// </summary>
    bool m_disabledUndo = false;

    int m_levelNumber = 0;

    /// <summary>
    /// Mapped to analytics strings in SendGameOverAnalytics; CHALLENGE_COMPLETE sends no game-over
    /// analytics from here.
    /// </summary>
    public enum GameoverLocation
    {
        GAME_OVER = 0,
        PAUSE_QUIT,
        PAUSE_RETRY,
        VIDEO_NO_THANKS,
        CHALLENGE_COMPLETE
    }

    /// <summary>
    /// Returns the score text's world position cached in Start; before that it is the default zero
    /// vector.
    /// </summary>
    public static Vector3 GetPosition()
    {
        return s_position;
    }

    /// <summary>
    /// True while the bonus animation queue is playing, cleared when PlayNextAnim finds it empty.
    /// </summary>
    public static bool IsAnimating()
    {
        return s_animating;
    }

    /// <summary>
    /// Subscribes all gameplay handlers, caches bar sizes, creates the coin widget, then loads
    /// state with Reload.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        GameplayEvents.NoMovesLeft += HandleNoMovesLeft;

        GameplayEvents.TurnStarted += HandleTurnStart;
        GameplayEvents.TenMade += HandleTenMade;

        GameplayEvents.AddToScore += AddScore;
        GameplayEvents.Restart += Restart;
        GameplayEvents.Save += Save;
        GameplayEvents.Undo += Undo;
        GameplayEvents.TrayShuffled += HandleTrayShuffled;

        GameplayEvents.ActivateBomb += HandleActivateBomb;
        GameplayEvents.ActivateCentreBomb += HandleActivateCentreBomb;

        GameplayEvents.StartProcessCombos += HandleStartProcessCombos;

        // The bar sizes must be cached before Reload, because Reload can call Restart, which on
        // challenge levels calls UpdateTargetBars and reads m_targetParentBarsSize.
        m_targetParentBarsSize = new Vector2[m_targetBars.Length];

        CreateCoinWidget();

        for (int i = 0; i < m_targetBars.Length; i++)
        {
            m_targetParentBarsSize[i] = ((RectTransform)(m_targetBars[i].parent)).sizeDelta;
        }

        Reload();

        // Hidden only after Reload has set its text.
        m_debugTensMadeText.enabled = false;
    }

    /// <summary>
    /// Sets which UI is shown for the level type, resumes the current undo slot's score, tens and
    /// coins for negative levels once FTUE is done, and otherwise restarts from zero. It also
    /// restores the game timing and starts the first-star intro on challenge levels.
    /// </summary>
    public void Reload()
    {
        s_animating = false;
        SetStarRequirements();

        int level = LevelManager.Instance.GetLevelNumber();
        m_levelNumber = level;

        m_crown.SetActive(level < 0);
        m_challengeStars.SetActive(level >= 0);
        m_bestScoreUI.SetActive(level < 0);
        m_collectionButton.SetActive(level < 0);
        m_lifeLostUI.SetActive(false);
        m_homeLife.SetActive(false);
        m_restartLife.SetActive(false);

        m_homeButton.interactable = true;
        m_restartButton.interactable = true;

        m_challengeComplete = false;

        m_gamesPlayed = GamePlaySaveManager.GetInt("games_played", 0);

        // The slot number is appended to the level number to form save keys, so level -1 with slot
        // 2 reads "temp_score" under "-12".
        int currentUndoLevel = GamePlaySaveManager.GetInt("current_undo", level.ToString(), 0);

        m_bestScore = GamePlaySaveManager.GetInt("highscore", level.ToString(), 0);
        // Only negative levels after FTUE resume a saved game; challenge levels and FTUE always go
        // through Restart.
        if (LevelManager.Instance.GetLevelNumber() < 0 && LevelManager.Instance.GetFTUECompeleted())
        {
            m_score = GamePlaySaveManager.GetInt("temp_score", level.ToString() + currentUndoLevel, 0);
            m_tens = GamePlaySaveManager.GetInt("temp_tens", level.ToString() + currentUndoLevel, 0);
            m_coinsEarned = GamePlaySaveManager.GetInt("coins_earned", level.ToString() + currentUndoLevel, 0);

            m_tensMade = PlayerPrefs.GetInt(SAVE_TENSMADE, 0);
            m_undosUsed = PlayerPrefs.GetInt(SAVE_UNDOSUSED, 0);
            m_shufflesUsed = PlayerPrefs.GetInt(SAVE_SHUFFLESUSED, 0);
            m_bombUsed = PlayerPrefs.GetInt(SAVE_BOMBUSED, 0) == 1;
            m_nCombos = PlayerPrefs.GetInt(SAVE_NCOMBOS, 0);
            m_nMultiLines = PlayerPrefs.GetInt(SAVE_NMULTILINES, 0);
            m_nBoardClears = PlayerPrefs.GetInt(SAVE_NBOARDCLEARS, 0);
            m_turnsCompleted = PlayerPrefs.GetInt(SAVE_TURNSCOMPLETED, 0);
        }
        else
        {
            // for modes/entries without stars, restart the data
            Restart();
        }

        // If nothing is saved, the current time is used, so a new game starts its clock now; a
        // failed parse leaves 0.
        long.TryParse(GamePlaySaveManager.GetString("time_stamp_started", level.ToString(), Core.Utils.Date.GetEpochTimeMills().ToString()), out m_timeStampStarted);
        long.TryParse(GamePlaySaveManager.GetString("game_time", level.ToString(), "0"), out m_previousGameTime);

        // Starts the session clock that GetCurrentGameLength measures from.
        m_currentSessionStarted = Core.Utils.Date.GetEpochTimeMills();

        m_scoreText.text = string.Format("{0}", m_score);
        m_debugTensMadeText.text = string.Format("{0}", m_tens);
        m_bestScoreText.text = string.Format("{0}", m_bestScore);

        LevelSettings currentChallenge = LevelManager.Instance.GetCurrentLevel();
        // Levels with a positive first threshold show that threshold in place of the best score,
        // hidden until the intro animation's callback shows it again.
        if (currentChallenge.starThresholds != null && currentChallenge.starThresholds[FIRST_STAR] > 0)
        {
            m_bestScoreText.gameObject.SetActive(false);
            m_challengeTarget.text = m_bestScoreText.text = currentChallenge.starThresholds[FIRST_STAR].ToString();

            m_ChallengeIntroAnimator.gameObject.SetActive(true);
            m_ChallengeIntroAnimator.PlayAnimation(ANIM_TARGETSTARMESSAGEIN, () => {
                    m_ChallengeIntroAnimator.gameObject.SetActive(false);
                    m_bestScoreText.gameObject.SetActive(true);
                }
                , timescale: 0.0f);
        }
    }

    private void CreateCoinWidget()
    {
        CoinWidget.CreateWidget(m_coinWidgetContainer, CoinWidget.BehaviourType.GAMEPLAY_SCREEN);
    }

    /// <summary>
    /// Does nothing when the level has no thresholds; otherwise labels each star with its score
    /// target.
    /// </summary>
    private void SetStarRequirements() {
        LevelSettings currentChallenge = LevelManager.Instance.GetCurrentLevel();
        if(currentChallenge.starThresholds != null) {
            for(int i = 0; i < m_starRequirements.Length; ++i) {
                m_starRequirements[i].text = currentChallenge.starThresholds[i].ToString();
            }
        }
    }

    /// <summary>
    /// Total milliseconds on this level across sessions; for example, 120000 saved plus 30000 since
    /// the session started gives 150000.
    /// </summary>
    public long GetCumulativeGameLength()
    {
        return m_previousGameTime + GetCurrentGameLength();
    }

    public long GetCurrentGameLength()
    {
        return Core.Utils.Date.GetEpochTimeMills() - m_currentSessionStarted;
    }

    /// <summary>
    /// Caches the score text position for GetPosition and re-reads the level number.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        s_position = m_scoreText.transform.position;

        m_levelNumber = LevelManager.Instance.GetLevelNumber();
    }

    /// <summary>
    /// Removes every handler added in Awake, so the static events stop calling this destroyed
    /// object. It saves cumulative game time unless the app is quitting, and saves turns completed
    /// in all cases.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameplayEvents.NoMovesLeft -= HandleNoMovesLeft;

        GameplayEvents.TurnStarted -= HandleTurnStart;
        GameplayEvents.TenMade -= HandleTenMade;

        GameplayEvents.AddToScore -= AddScore;
        GameplayEvents.Restart -= Restart;
        GameplayEvents.Save -= Save;
        GameplayEvents.Undo -= Undo;
        GameplayEvents.TrayShuffled -= HandleTrayShuffled;

        GameplayEvents.ActivateBomb -= HandleActivateBomb;
        GameplayEvents.ActivateCentreBomb -= HandleActivateCentreBomb;

        GameplayEvents.StartProcessCombos -= HandleStartProcessCombos;

        if (!TensBootstrap.IsAppQuitting())
        {
            // The cumulative time is stored, so the sessions before this one are kept. Writing is
            // skipped while the app is quitting.
            GamePlaySaveManager.SetString("game_time", m_levelNumber.ToString(), GetCumulativeGameLength().ToString());
        }

        PlayerPrefs.SetInt(SAVE_TURNSCOMPLETED, m_turnsCompleted);
    }

    /// <summary>
    /// On challenge levels, leaves a saved flag named deduct_life_on_boot set to 1 when the app
    /// quits.
    /// </summary>
    void OnApplicationQuit()
    {
        if (m_levelNumber >= 0)
        {
            PlayerPrefs.SetInt("deduct_life_on_boot", 1);
        }
    }

    /// <summary>
    /// On pause, saves turns and cumulative time. On resume, reloads both and restarts the session
    /// clock, so time spent paused is never counted.
    /// </summary>
    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            PlayerPrefs.SetInt(SAVE_TURNSCOMPLETED, m_turnsCompleted);

            GamePlaySaveManager.SetString("game_time", m_levelNumber.ToString(), GetCumulativeGameLength().ToString());
        }
        else
        {
            long.TryParse(GamePlaySaveManager.GetString("game_time", m_levelNumber.ToString(), "0"), out m_previousGameTime);

            m_turnsCompleted = PlayerPrefs.GetInt(SAVE_TURNSCOMPLETED, 0);

            m_currentSessionStarted = Core.Utils.Date.GetEpochTimeMills();
        }
    }

    /// <summary>
    /// Each settings flag resets its own measure: dice placed resets the turn count, and game time
    /// resets the saved and live clocks.
    /// </summary>
    public void ResetTimedAd()
    {
        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        int level = LevelManager.Instance.GetLevelNumber();

        if (gameSettings.useDicePlacedForTimedAdPopup)
        {
            m_turnsCompleted = 0;
            PlayerPrefs.SetInt(SAVE_TURNSCOMPLETED, m_turnsCompleted);
        }

        if (gameSettings.useGameTimeForTimedAdPopup)
        {
            m_previousGameTime = 0;
            GamePlaySaveManager.SetString("game_time", level.ToString(), "0");

            m_currentSessionStarted = Core.Utils.Date.GetEpochTimeMills();
        }
    }

    /// <summary>
    /// Clears undo slots, score, tens, coins and all per-game counters, resets the timed-ad
    /// measures and the star display, then writes zeroed values to slot 0.
    /// </summary>
    private void Restart()
    {
        var gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        int level = LevelManager.Instance.GetLevelNumber();

        m_levelNumber = level;

        // Clears numUndos + 1 slots, inclusive; with numUndos 3, slots 0 to 3 are zeroed.
        for (int i = 0; i <= gameSettings.numUndos; i++)
        {
            GamePlaySaveManager.SetInt("temp_score", LevelManager.Instance.GetLevelNumber().ToString() + i, 0);
            GamePlaySaveManager.SetInt("temp_tens", LevelManager.Instance.GetLevelNumber().ToString() + i, 0);
        }

        m_debugTensMadeText.text = "0";
        m_scoreText.text = "0";
        m_score = 0; m_tens = 0;
        m_coinsEarned = 0;

        // time and analytics
        m_tensMade = 0;
        m_undosUsed = 0;
        m_shufflesUsed = 0;
        m_gameOver = false;
        m_bombUsed = false;

        m_challengeComplete = false;
        m_starsEarned = 0;
        m_nCombos = 0;
        m_nMultiLines = 0;
        m_nBoardClears = 0;
        m_turnsCompleted = 0;

        ResetTimedAd();

        if (level >= 0)
        { //we are on a challenge level
            // Resets the star animation and empties the bars for a score of 0.
            m_challengeStarsAnimator.PlayAnimation(ANIM_CHALLENGESTARSTARTSTATE);
            UpdateTargetBars(0);
        }

        // m_undosUsed was just zeroed, so this writes the zeroed values to slot 0.
        Save(m_undosUsed);
    }

    /// <summary>
    /// Restores score, tens and coins from the given slot, refunds coins banked since then and
    /// counts the undo. It passes the score change to UpdateTargetBars so stars can be taken back.
    /// </summary>
    private void Undo(int undoLevel)
    {
        int previousScore = m_score;

        m_score = GamePlaySaveManager.GetInt("temp_score", LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, 0);
        m_scoreText.text = string.Format("{0}", m_score);

        m_tens = GamePlaySaveManager.GetInt("temp_tens", LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, 0);
        m_debugTensMadeText.text = string.Format("{0}", m_tens);

        int oldCoinsEarned = m_coinsEarned;
        m_coinsEarned = GamePlaySaveManager.GetInt("coins_earned", LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, 0);

        // Example: 4 coins earned now and 2 in the slot gives a -2 coin transaction; no
        // transaction when coins did not fall.
        int coinDiscount = oldCoinsEarned - m_coinsEarned;
        if (coinDiscount > 0)
        {
            MutationHistoryManager.Instance.DoBankTransaction("coin", -coinDiscount, "Undo remove coins earned");
        }

        m_undosUsed++;
        PlayerPrefs.SetInt(SAVE_UNDOSUSED, m_undosUsed);

        // Usually negative; for example, going back from 40 to 25 passes -15, which lets
        // UpdateTargetBars detect thresholds crossed downward.
        UpdateTargetBars(m_score - previousScore);
    }

    /// <summary>
    /// Counts and saves the shuffle, then sends a shuffle_used event whose method is "coins" or
    /// "video" from the flag.
    /// </summary>
    private void HandleTrayShuffled(bool coins, int cost, int dice)
    {
        m_shufflesUsed++;
        PlayerPrefs.SetInt(SAVE_SHUFFLESUSED, m_shufflesUsed);

        List<Dispatcher.Param> parameters = new List<Dispatcher.Param>();
        parameters.Add(new Dispatcher.Param("count", m_shufflesUsed));
        parameters.Add(new Dispatcher.Param("cost", cost));
        parameters.Add(new Dispatcher.Param("method", coins ? "coins" : "video"));
        parameters.Add(new Dispatcher.Param("dice", dice));
        Dispatcher.SendEvent("shuffle_used", parameters.ToArray());
    }

    /// <summary>
    /// Writes score, tens and coins for this level into the given undo slot, under the same keys
    /// Undo and Reload read.
    /// </summary>
    private void Save(int undoLevel)
    {
        GamePlaySaveManager.SetInt("temp_score", LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, m_score);
        GamePlaySaveManager.SetInt("temp_tens", LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, m_tens);
        GamePlaySaveManager.SetInt("coins_earned", LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, m_coinsEarned);
    }

    public int GetTens()
    {
        return m_tens;
    }

    /// <summary>
    /// Adds points to the game and the turn, banks new coins, plays sound, haptics and the score
    /// pop, checks rewards and challenge stars, and updates the bars. Bonus points from
    /// PlayNextAnim also arrive here.
    /// </summary>
    public void AddScore(int score)
    {
        if (m_gameOver)
        { // if the game over event has already fired then dont add this score
            return;
        }

        m_score += score;

        m_scoreThisTurn += score;

        var gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        if (gameSettings.coinShop.pointsPerCoin > 0)
        {
            // calculate coins to add
            int coinsEarned = Mathf.FloorToInt(m_score / gameSettings.coinShop.pointsPerCoin);
            int coinsEarnedSinceLastCall = coinsEarned - m_coinsEarned;
            if (coinsEarnedSinceLastCall > 0)
            {
                MutationHistoryManager.Instance.DoBankTransaction("coin", coinsEarnedSinceLastCall, "Coins per points");
            }
            m_coinsEarned = coinsEarned;
        }


        // Sound
        if (m_scoreThisTurn > MAX_SCORE_SOUND_INDEX)
        {
            AudioManager.Instance.PlayOneShot(m_scoreSounds[MAX_SCORE_SOUND_INDEX], 2);
            HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger(true);
        }
        else
        {
            AudioManager.Instance.PlayOneShot(m_scoreSounds[m_scoreThisTurn - 1], 2);
            HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger(m_scoreThisTurn != 4);
        }

        m_scoreText.text = m_score.ToString();
        m_debugTensMadeText.text = m_tens.ToString();

        // When a StopSplat is waiting, the splat replays; otherwise the scale animation runs and
        // starts StopSplat. Setting the flag afterwards stops a waiting StopSplat from fading.
        if (!m_newSplat)
        {
            m_splatAnimator.PlayAnimation(ANIM_SCORESPLAT);
        }
        else
        {
            m_splatAnimator.PlayAnimation(ANIM_SCORESCALE, () =>
            {
                StartCoroutine(StopSplat());
            });
        }

        m_newSplat = true;

        ThemeManager.Instance.CheckPointsReward(m_score);

        LevelSettings currentChallenge = LevelManager.Instance.GetCurrentLevel();
        // Reaching the first star marks the challenge complete. Only on a later call, once it is
        // complete, does reaching the third star end the game with CHALLENGE_COMPLETE. Because of
        // the else-if, the call that first reaches the first star never ends the game, even if it
        // also passes the third.
        if (!m_challengeComplete && currentChallenge.starThresholds != null
            && currentChallenge.starThresholds[FIRST_STAR] > 0 && m_score >= currentChallenge.starThresholds[FIRST_STAR])
        {
            m_challengeComplete = true;
        }
        else if (m_challengeComplete && currentChallenge.starThresholds != null
            && currentChallenge.starThresholds[THIRD_STAR] > 0
            && m_score >= currentChallenge.starThresholds[THIRD_STAR])
        {
            GameplayEvents.SendGameOverEvent(true, ScoreBar.GameoverLocation.CHALLENGE_COMPLETE);
            SendChallengeCompleteAdEvents();
        }

        UpdateTargetBars(score);
    }

    public int GetCurrentStarsEarned()
    {
        return m_starsEarned;
    }

    /// <summary>
    /// Fills each bar by the score's progress between the previous threshold and its own, and
    /// awards or removes stars crossed by this change. The score before the change is m_score -
    /// scoreThisFrame.
    /// </summary>
    private void UpdateTargetBars(int scoreThisFrame)
    {
        LevelSettings currentChallenge = LevelManager.Instance.GetCurrentLevel();

        bool unearnedStars = false;

        if (currentChallenge.starThresholds != null && currentChallenge.starThresholds[FIRST_STAR] > 0)
        {
            float previousTarget = 0.0f;
            for (int i = 0; i < m_targetBars.Length; i++)
            {
                // With thresholds 50, 100 and 150 and a score of 75, bar 0 is full (fraction 0),
                // bar 1 is half (75-50)/(100-50) so it shrinks by half its parent width, and bar 2
                // is empty (fraction 1).
                float fraction = 1.0f - Mathf.Clamp((m_score - previousTarget) / (currentChallenge.starThresholds[i] - previousTarget), 0.0f, 1.0f);
                m_targetBars[i].sizeDelta = new Vector2(-m_targetParentBarsSize[i].x * fraction, 0.0f);
                previousTarget = currentChallenge.starThresholds[i];

                // A star is awarded only when this change moves the score from below the threshold
                // to at or above it.
                if (m_score >= currentChallenge.starThresholds[i] && m_score - scoreThisFrame < currentChallenge.starThresholds[i])
                {
                    AudioManager.Instance.PlayOneShot(AudioClips.StarAwarded1, 2);
                    m_challengeStarsAnimator.PlayAnimation(ANIM_CHALLENGESTAR + (i + 1));
                    m_starsEarned++;
                }

                // A negative delta, as from Undo, can drop the score back below a threshold. Each
                // star lost is taken back from the count. Only the lowest star lost is animated, and
                // its state is reset to the previous star's animation, or to the start state for the
                // first star.
                if (m_score - scoreThisFrame >= currentChallenge.starThresholds[i] && m_score < currentChallenge.starThresholds[i])
                {
                    m_starsEarned--;
                    // Below the first star the challenge is no longer complete.
                    if (i == FIRST_STAR)
                    {
                        m_challengeComplete = false;
                    }
                }
                if (!unearnedStars && m_score - scoreThisFrame >= currentChallenge.starThresholds[i] && m_score < currentChallenge.starThresholds[i])
                {
                    unearnedStars = true;
                    if (i == 0)
                    {
                        m_challengeStarsAnimator.PlayAnimation(ANIM_CHALLENGESTARSTARTSTATE);
                    }
                    else
                    {
                        m_challengeStarsAnimator.PlayAnimation(ANIM_CHALLENGESTAR + i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs after the scale animation: clears the flag, waits 0.1 s, and fades the splat only if
    /// AddScore has not set the flag again meanwhile.
    /// </summary>
    IEnumerator StopSplat()
    {
        m_newSplat = false;
        yield return new WaitForSeconds(0.1f);

        if (!m_newSplat)
        {
            m_splatAnimator.PlayAnimation(ANIM_SCORESPLATFADE);
        }
    }

    /// <summary>
    /// Called at turn start; -1 tallies plus a zero m_lastCombo mean the first ten of the turn sets
    /// both tallies to 0.
    /// </summary>
    private void HandleTurnStart()
    {
        m_multilinesMadeThisTurn = -1;
        m_scoreThisTurn = 0;
        m_tenComboThisTurn = -1;
        m_lastCombo = 0;
    }

    /// <summary>
    /// True when tens were made in at least two different frames during the turn.
    /// </summary>
    public bool DidAchieveComboLastTurn()
    {
        return m_tenComboThisTurn > 0;
    }

    /// <summary>
    /// True when at least one ten was made in the same frame as the ten before it.
    /// </summary>
    public bool DidAchieveMulitLineLastTurn()
    {
        return m_multilinesMadeThisTurn > 0;
    }

    private void HandleTenMade()
    {
        // When a saved competition flag is set, a saved progress counter goes up by one for each
        // ten.
        var xmasActive = SaveDataManager.GetBool("xmas_competition_active", false);
        if(xmasActive == true)
        {
            var personalProgress = SaveDataManager.GetInt("xmas_competition_personal_progress", 0);
            personalProgress++;

            SaveDataManager.SetInt("xmas_competition_personal_progress", personalProgress);
        }

        m_tensMade++;
        m_tens++;

        HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger(false);
        HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger(false);

        if (m_lastCombo != Time.time)
        {
            m_tenComboThisTurn++;
        }

        if (m_lastCombo == Time.time || m_lastCombo == 0)
        {
            m_multilinesMadeThisTurn++;
        }

        m_lastCombo = Time.time;
    }

    /// <summary>
    /// Writes all per-game counters to PlayerPrefs under the keys Reload reads back.
    /// </summary>
    private void SaveAnalyticVariables()
    {
        PlayerPrefs.SetInt(SAVE_UNDOSUSED, m_undosUsed);
        PlayerPrefs.SetInt(SAVE_SHUFFLESUSED, m_shufflesUsed);
        PlayerPrefs.SetInt(SAVE_TENSMADE, m_tensMade);

        PlayerPrefs.SetInt(SAVE_BOMBUSED, m_bombUsed ? 1 : 0);

        PlayerPrefs.SetInt(SAVE_NCOMBOS, m_nCombos);
        PlayerPrefs.SetInt(SAVE_NMULTILINES, m_nMultiLines);
        PlayerPrefs.SetInt(SAVE_NBOARDCLEARS, m_nBoardClears);

        PlayerPrefs.SetInt(SAVE_TURNSCOMPLETED, m_turnsCompleted);
    }

    /// <summary>
    /// Clears m_gameOver so AddScore accepts points again after a bomb.
    /// </summary>
    private void HandleActivateBomb()
    {
        m_bombUsed = true;
        m_gameOver = false;
    }

    /// <summary>
    /// Also cancels this turn's combo and multi-line tallies, so no bonus is queued for them unless
    /// more tens follow.
    /// </summary>
    private void HandleActivateCentreBomb()
    {
        m_bombUsed = true;
        m_gameOver = false;
        m_tenComboThisTurn = -1;
        m_multilinesMadeThisTurn = -1;
    }

    /// <summary>
    /// At the end of a turn, queues multi-line, then combo, then board-clear bonuses and adds them
    /// to the game counters. It then counts the turn, starts the queue and saves the counters.
    /// PlayCombo relies on multi-line being queued first.
    /// </summary>
    private void HandleStartProcessCombos()
    {
        if (m_multilinesMadeThisTurn > 0)
        {
            m_animsToPlay.Add(PlayMultiline);
            m_nMultiLines += m_multilinesMadeThisTurn;
        }

        if (m_tenComboThisTurn > 0)
        {
            m_animsToPlay.Add(PlayCombo);
            m_nCombos += m_tenComboThisTurn;
        }

        // Board clears count only on negative levels.
        if (GridPiece.GetNumDiceOnGrid() == 0 && LevelManager.Instance.GetLevelNumber() < 0)
        {
            m_animsToPlay.Add(PlayEmptyBoard);
            m_nBoardClears++;
        }

        m_turnsCompleted++;

        TensRateAppManager.Instance.TryShowNativeXDicePlaced(m_turnsCompleted);

        // Reset before the queue starts, so only a disable made in this run is undone when it
        // empties.
        m_disabledUndo = false;
        PlayNextAnim();

        SaveAnalyticVariables();
    }

    /// <summary>
    /// Takes the first queued action and runs it; each action's animation callback calls this
    /// again, so the queue drains one entry at a time. When the queue is empty, it hides the bonus
    /// UI, clears s_animating and re-enables undo only if this method disabled it.
    /// </summary>
    private void PlayNextAnim()
    {
        if (m_animsToPlay.Count > 0)
        {
            if (m_undoButton.IsEnabled())
            {
                m_undoButton.Disable();
                m_disabledUndo = true;
            }

            s_animating = true;
            m_bonusAnimator.gameObject.SetActive(true);
            Action action = m_animsToPlay[0];
            m_animsToPlay.Remove(action);
            action();
        }
        else
        {
            m_bonusAnimator.gameObject.SetActive(false);
            s_animating = false;

            if(m_disabledUndo)
            {
                m_undoButton.TryEnable();
                m_disabledUndo = false;
            }
        }
    }

    /// <summary>
    /// Always adds a flat 5, however many multi-lines were made.
    /// </summary>
    private void PlayMultiline()
    {
        m_bonusAmount.text = "5";
        m_bonusAnimator.PlayAnimation(ANIM_MULTILINE, () =>
        {
            GameplayEvents.SendAddToScoreEvent(5);
            PlayNextAnim();
        }, timescale: 0.0f);
    }

    private void PlayCombo()
    {
        // The multi-line animation is queued before the combo, so its single +5 is already in
        // m_scoreThisTurn and is taken back out here. Example: combo 2, turn score 14, a
        // multi-line gives 2 * (14 - 5) = 18, and the label shows x3.
        int bonusScore = m_tenComboThisTurn * (m_scoreThisTurn - (m_multilinesMadeThisTurn > 0 ? 5 : 0));
        m_bonusAmount.text = bonusScore.ToString();
        string text = string.Format(TextManager.Get("GameplayScreen.ComboMultiplier"), (m_tenComboThisTurn + 1));
        m_bonusMultiplier.text = m_bonusMultiplierShadow1.text = m_bonusMultiplierShadow2.text = text;
        m_bonusAnimator.PlayAnimation(ANIM_COMBO, () =>
        {
            // Adding the bonus through the event runs AddScore, so it also passes through coins,
            // sounds and star checks.
            GameplayEvents.SendAddToScoreEvent(bonusScore);
            PlayNextAnim();
        }, timescale: 0.0f);
    }

    /// <summary>
    /// A cleared board always adds a flat 10.
    /// </summary>
    private void PlayEmptyBoard()
    {
        m_bonusAmount.text = "10";
        m_bonusAnimator.PlayAnimation(ANIM_BOARDCLEARED1, () =>
        {
            GameplayEvents.SendAddToScoreEvent(10);
            PlayNextAnim();
        }, timescale: 0.0f);
    }


    /// <summary>
    /// Ends the game in one of four ways: a negative level with a new best score, a negative level
    /// without one, a challenge completed or a challenge failed. All four then share one tail that
    /// resets the save slots, sends analytics, zeroes counters and saves. triggerUI controls only
    /// the end-screen animations and their sounds.
    /// </summary>
    public void HandleGameOver(bool triggerUI, GameoverLocation location)
    {
        // Set first, so any bonus score still arriving is ignored by AddScore.
        m_gameOver = true;

        m_gameOverScoreText.text = m_score.ToString();

        m_gamesPlayed++;
        GamePlaySaveManager.SetInt("games_played", m_gamesPlayed);

        // Uses m_gamesPlayed after the increment above, so the fifth game sends played_5_games.
        SendGameoverAdEvents();

        MutationHistoryManager.Instance.RequestSendToServer();

        if (m_score > m_bestScore && LevelManager.Instance.GetLevelNumber() < 0)
        {
            m_bestScore = m_score;

            m_bestScoreText.text = string.Format("{0}", m_bestScore);

            GamePlaySaveManager.SetInt("highscore", LevelManager.Instance.GetLevelNumber().ToString(), m_bestScore);

            HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(HapticFeedbackManager.HapticNotifier.Type.SUCCESS);

            AudioManager.Instance.PlayOneShot(AudioClips.NewHighScore, 2);

            if (triggerUI)
            {
                AudioManager.Instance.PlayOneShot(AudioClips.GameOver, 2);
                m_gameOverAnimator.PlayAnimation(ANIM_GAMEOVERNEWHIGHSCORE2, () =>
                {
                    SpecialOfferManager.Instance.TryShowSpecialOfferAtLocation("location_game_over_new_highscore");
                });
            }

            // Only normal endless posts its score to the Facebook leaderboard.
            if (LevelManager.Instance.GetLevelNumber() == (int)LevelManager.Mode.ENDLESS_NORMAL 
                && FacebookHelper.IsLoggedIn())
            {
                FacebookHelper.PostLeaderboardScore(m_score);
            }

            // Counts how many times the best score has been beaten and fires the matching menu
            // trigger with the new total.
            int timesBeaten = GamePlaySaveManager.GetInt(TIMES_BEATEN_KEY, 0);
            timesBeaten++;
            GamePlaySaveManager.SetInt(TIMES_BEATEN_KEY, timesBeaten);
            Core.Utils.MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.TIMES_HIGHSCORE_BEATEN, timesBeaten);

            m_nextLevel.SetActive(false);
            m_restart.SetActive(true);
        }
        else if (LevelManager.Instance.GetLevelNumber() < 0)
        {
            if (triggerUI)
            {
                AudioManager.Instance.PlayOneShot(AudioClips.GameOver, 2);
                m_gameOverAnimator.PlayAnimation(ANIM_GAMEOVER2);
            }
            m_nextLevel.SetActive(false);
            m_restart.SetActive(true);
        }
        else
        {
            // On challenge levels, the best score is always saved, whether or not the challenge
            // was completed.
            m_bestScore = Math.Max(m_score, m_bestScore);

            GamePlaySaveManager.SetInt("highscore", LevelManager.Instance.GetLevelNumber().ToString(), m_bestScore);

            TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();

            if (m_challengeComplete)
            {
                // SHOW CHALLENGE COMPLETE SCREEN
                LevelSettings currentChallenge = LevelManager.Instance.GetCurrentLevel();

                // Shows each star reached and counts them; for example, score 120 with thresholds
                // 50, 100 and 150 gives 2 stars.
                int numStars = 0;
                for (int i = 0; i < currentChallenge.starThresholds.Length; ++i)
                {
                    m_stars[i].SetActive(m_score >= currentChallenge.starThresholds[i]);
                    if (m_score >= currentChallenge.starThresholds[i])
                    {
                        ++numStars;
                    }
                }

                // With three stars and homeOnlyThreeStars, both buttons are hidden; otherwise next
                // level appears only for three stars and restart for fewer.
                if(gameSettings.homeOnlyThreeStars && numStars == 3)
                {
                    m_nextLevel.SetActive(false);
                    m_restart.SetActive(false);
                }
                else
                {
                    m_nextLevel.SetActive(numStars == 3);
                    m_restart.SetActive(!(numStars == 3));
                }

                LevelManager.Instance.SetCurrentLevelComplete(numStars);
                
                if(triggerUI)
                {
                    AudioManager.Instance.PlayOneShot(AudioClips.YouWin, 2);
                    m_gameOverAnimator.PlayAnimation(ANIM_CHALLENGECOMPLETE);
                }

                HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(HapticFeedbackManager.HapticNotifier.Type.SUCCESS);

                int challengesBeaten = GamePlaySaveManager.GetInt("challenges_beaten", 0);
                challengesBeaten++;
                GamePlaySaveManager.SetInt("challenges_beaten", challengesBeaten);
                Core.Utils.MonoSingleton<MenuObserver>.Instance.FireTrigger(MenuObserver.Triggers.COMPLETED_CHALLENGE, challengesBeaten);
            }
            else
            {
                // DEAL WITH GAME OVER SCREEN
                m_nextLevel.SetActive(false);
                m_restart.SetActive(true);
                m_gameOverScoreText.text = m_score.ToString();
                LevelManager.Instance.ResetJustCompleted();

                AudioManager.Instance.PlayOneShot(AudioClips.GameOver, 2);


                // With lives enabled, shows the count before and after deducting one; with
                // triggerUI, home and restart stay locked until the life-lost animation finishes.
                if (gameSettings.livesSettings.enabled)
                {
                    // Deduct the life
                    m_previousNumLives.text = LivesManager.Instance.GetNumLives().ToString();
                    LivesManager.Instance.DeductLife();
                    m_newNumLives.text = LivesManager.Instance.GetNumLives().ToString();

                    if (triggerUI)
                    {
                        m_homeButton.interactable = false;
                        m_restartButton.interactable = false;

                        m_gameOverAnimator.PlayAnimation(ANIM_CHALLENGEFAILED, () =>
                        {
                            m_lifeLostUI.SetActive(true);
                            AudioManager.Instance.PlayOneShot(AudioClips.LifeLost, 2);
                            m_gameOverAnimator.PlayAnimation(ANIM_CHALLENGELIFELOST, () =>
                            {
                                m_homeButton.interactable = true;
                                m_restartButton.interactable = true;
                            });
                        });
                    }
                }
                else if (triggerUI)
                {
                    m_gameOverAnimator.PlayAnimation(ANIM_CHALLENGEFAILED);
                }
            }
        }

        // Reset temp score and tens on game end
        GamePlaySaveManager.SetInt("temp_score", LevelManager.Instance.GetLevelNumber().ToString(), 0);
        GamePlaySaveManager.SetInt("temp_tens", LevelManager.Instance.GetLevelNumber().ToString(), 0);

        SendGameOverAnalytics(location);

        // Counters are zeroed only after SendGameOverAnalytics, so the event reports this game's
        // values.
        m_tensMade = 0;
        m_undosUsed = 0;
        m_shufflesUsed = 0;
        m_bombUsed = false;
        m_nCombos = 0;
        m_nMultiLines = 0;
        m_nBoardClears = 0;

        m_turnsCompleted = 0;

        // m_undosUsed is zero here, so slot 0 receives the current score, tens and coins.
        Save(m_undosUsed);

        SaveAnalyticVariables();

        ThemeManager.Instance.CheckStarReward(StarsCount());


        TensSaveManager.Instance.Save(true);
        Core.Utils.MonoSingleton<SpecialOfferManager>.Instance.TryShowSpecialOfferAtLocation("location_game_over");

        TensRateAppManager.Instance.TryShowNativeXGames();
    }

    /// <summary>
    /// Sums the stars of every challenge below the current unlocked level number, so GetChallenges
    /// must hold at least that many entries.
    /// </summary>
    private int StarsCount()
    {
        LevelSettings[] challenges = LevelManager.Instance.GetChallenges();
        int numberOfChallenges = LevelManager.Instance.GetCurrentUnlockedLevel();
        int numStars = 0;
        for (int i = 0; i < numberOfChallenges; ++i)
        {
            numStars += LevelTile.GetNumberStars(i, challenges[i]);
        }

        return numStars;
    }

    /// <summary>
    /// Score events use strict greater-than, so 100 sends none and 600 sends the 100, 200, 300 and
    /// 500 events; games-played events fire only at the exact counts.
    /// </summary>
    private void SendGameoverAdEvents()
    {
        if (m_score > 100)
        {
            Dispatcher.SendAdEvent("score_100_or_more");
        }
        if (m_score > 200)
        {
            Dispatcher.SendAdEvent("score_200_or_more");
        }
        if (m_score > 300)
        {
            Dispatcher.SendAdEvent("score_300_or_more");
        }
        if (m_score > 500)
        {
            Dispatcher.SendAdEvent("score_500_or_more");
        }
        if (m_score > 750)
        {
            Dispatcher.SendAdEvent("score_750_or_more");
        }
        if (m_score > 1000)
        {
            Dispatcher.SendAdEvent("score_1000_or_more");
        }
        if (m_score > 1500)
        {
            Dispatcher.SendAdEvent("score_1500_or_more");
        }
        if (m_score > 2000)
        {
            Dispatcher.SendAdEvent("score_2000_or_more");
        }
        if (m_gamesPlayed == 5)
        {
            Dispatcher.SendAdEvent("played_5_games");
        }
        if (m_gamesPlayed == 10)
        {
            Dispatcher.SendAdEvent("played_10_games");
        }
        if (m_gamesPlayed == 25)
        {
            Dispatcher.SendAdEvent("played_25_games");
        }
        if (m_gamesPlayed == 50)
        {
            Dispatcher.SendAdEvent("played_50_games");
        }
        if (m_gamesPlayed == 75)
        {
            Dispatcher.SendAdEvent("played_75_games");
        }
        if (m_gamesPlayed == 100)
        {
            Dispatcher.SendAdEvent("played_100_games");
        }
    }

    /// <summary>
    /// Level number 4 sends the _5 event, and so on in steps of five up to 19; other levels send
    /// nothing.
    /// </summary>
    private void SendChallengeCompleteAdEvents()
    {
        if (LevelManager.Instance.GetLevelNumber() == 4)
        {
            Dispatcher.SendAdEvent("complete_challange_5");
        }
        if (LevelManager.Instance.GetLevelNumber() == 9)
        {
            Dispatcher.SendAdEvent("complete_challange_10");
        }
        if (LevelManager.Instance.GetLevelNumber() == 14)
        {
            Dispatcher.SendAdEvent("complete_challange_15");
        }
        if (LevelManager.Instance.GetLevelNumber() == 19)
        {
            Dispatcher.SendAdEvent("complete_challange_20");
        }
    }



    /// <summary>
    /// Only plays the game-over sound; the end screen is left to HandleGameOver.
    /// </summary>
    private void HandleNoMovesLeft()
    {
        AudioManager.Instance.PlayOneShot(AudioClips.GameOver, 2);
    }

    /// <summary>
    /// Replays the game-over animation with the current score, without saving or sending analytics.
    /// </summary>
    public void AnimateTryAgainScreen()
    {
        m_gameOverScoreText.text = m_score.ToString();
        m_gameOverAnimator.PlayAnimation(ANIM_GAMEOVER2);
    }

    /// <summary>
    /// Sends tens_game_over_stats with this game's counters, rotates used, coins and dice skin
    /// code, then reuses the list for a shorter game_over event. The bomb method is "free" when the
    /// setting is on and ads are disabled, otherwise "video", and is blank when no bomb was used.
    /// </summary>
    private void SendGameOverAnalytics(GameoverLocation location)
    {
        if (location == GameoverLocation.CHALLENGE_COMPLETE)
        {
            // Let the challenge complete screen handle the analytics event
            return;
        }

        string sLocation = String.Empty;

        switch (location)
        {
            case GameoverLocation.GAME_OVER:
                sLocation = "game_over";
                break;
            case GameoverLocation.PAUSE_QUIT:
                sLocation = "pause_quit";
                break;
            case GameoverLocation.PAUSE_RETRY:
                sLocation = "pause_retry";
                break;
            case GameoverLocation.VIDEO_NO_THANKS:
                sLocation = "continue_no_thanks";
                break;
        }

        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        string sBombMethod = gameSettings.noAdsGivesFreeBomb && !AdsManager.Instance.GetAdsEnabled() ? "free" : "video";

        List<Dispatcher.Param> parameters = new List<Dispatcher.Param>();
        parameters.Add(new Dispatcher.Param("score", m_score));
        parameters.Add(new Dispatcher.Param("tens_made", m_tensMade));
        parameters.Add(new Dispatcher.Param("undos_used", m_undosUsed));
        parameters.Add(new Dispatcher.Param("shuffles_used", m_shufflesUsed));
        parameters.Add(new Dispatcher.Param("bomb_used", m_bombUsed));
        parameters.Add(new Dispatcher.Param("bomb_used_method", m_bombUsed ? sBombMethod : string.Empty));
        parameters.Add(new Dispatcher.Param("level_number", LevelManager.Instance.GetLevelNumber()));
        parameters.Add(new Dispatcher.Param("location", sLocation));
        parameters.Add(new Dispatcher.Param("combos_done", m_nCombos));
        parameters.Add(new Dispatcher.Param("multiline_done", m_nMultiLines));
        parameters.Add(new Dispatcher.Param("clears_done", m_nBoardClears));
        parameters.Add(new Dispatcher.Param("coin_amount", m_coinsEarned));

        int currentLevel = LevelManager.Instance.GetLevelNumber();

        int rotatesUsed = GamePlaySaveManager.GetInt("num_rotates_used", currentLevel.ToString(), 0);
        parameters.Add(new Dispatcher.Param("rotates_used", rotatesUsed));

        EvrarioObjects.Product currentDiceSkinProduct = ThemeManager.Instance.GetProductFromDiceSkin(ThemeManager.Instance.GetCurrentDiceSkin());

        parameters.Add(new Dispatcher.Param("dice_id", currentDiceSkinProduct.code));


        Dispatcher.SendEvent("tens_game_over_stats", parameters.ToArray());

        parameters.Clear();

        TensServerObjects.LevelSettings currentChallenge = LevelManager.Instance.GetCurrentLevel();

        // A null objectID is sent as an empty string.
        parameters.Add(new Dispatcher.Param("level_id", currentChallenge.objectID == null ? string.Empty : currentChallenge.objectID));
        parameters.Add(new Dispatcher.Param("level_number", LevelManager.Instance.GetLevelNumber()));
        parameters.Add(new Dispatcher.Param("time_started", m_timeStampStarted));
        parameters.Add(new Dispatcher.Param("reason", sLocation));
        parameters.Add(new Dispatcher.Param("score", m_score));

        Dispatcher.SendEvent("game_over", parameters.ToArray());
    }


    /// <summary>
    /// Static, so GetPosition and IsAnimating return whatever the last instance set.
    /// </summary>
    private static Vector3 s_position;
    private static bool s_animating = false;
}
