/*
 * Builds and runs a dice-placement board of GridPiece objects in a jagged array indexed
 * [row][column], sized from the current level settings. Awake subscribes to gameplay events and
 * generates the grid. On TurnStarted, the DoTurn coroutine waits for piece effects and for
 * counter, dice, tutorial and score animations, then asks for combos, respawns tray groups and
 * checks whether any group still fits. Each completed turn advances a ring of undo slots and
 * raises a Save event; SaveGrid handles it by storing the dice states as JSON under the level
 * number plus slot index. Undo and Configure read those slots back through LoadGrid, and restart,
 * game over and running out of moves wipe them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Ads;
using Core.Audio;
using Core.Utils;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class GridCreator : BaseBehaviour
{
    const string UNDO_MOVE_SFX = "UndoMove";

    [SerializeField] Counter m_colCounterPrefab;
    [SerializeField] Counter m_rowCounterPrefab;
    [SerializeField] GridLayoutGroup m_gridContainer;
    [SerializeField] DiceGroupTray m_tray;
    [SerializeField] Button m_pauseButton;
    [SerializeField] Button m_helpButton;
    [SerializeField] Button m_collectionButton;
    [SerializeField] GameObject m_bombTip;
    [SerializeField] FTUE m_ftue;
    [SerializeField] ScoreBar m_scoreBar;
    /// <summary>
    /// Effects started by grid pieces that are still being watched. ApplySpecialGridPieces adds
    /// active ones without duplicates, and CheckFinishedEffects empties the list once none is
    /// active. Configure replaces it with a new list, so any serialized contents are dropped on
    /// every configure.
    /// </summary>
    [SerializeField] List<Effect> m_animatingEffects;

    GridPiece m_gridPiecePrefab;
    /// <summary>
    /// Both dimensions are overwritten from the level settings in GenerateGrid before any
    /// allocation.
    /// </summary>
    int m_gridWidth = 5;
    int m_gridHeight = 5;
    /// <summary>
    /// Outer index is the row (y), inner index is the column (x), so cells are read as
    /// m_grid[y][x].
    /// </summary>
    GridPiece[][] m_grid;
    bool m_gameOver;
    /// <summary>
    /// Undo slot that holds the board currently shown, from 0 to numUndos. It is set to -1 after
    /// game over.
    /// </summary>
    int m_currentUndo;
    /// <summary>
    /// -1 means no board has been saved yet. TurnComplete raises it to 0 and then caps it at
    /// numUndos, and Undo lowers it.
    /// </summary>
    int m_undosAvailable = -1;
    int m_score;
    /// <summary>
    /// DoTurn keeps waiting while this is false. ApplySpecialGridPieces clears it when it tracks a
    /// new effect, and CheckFinishedEffects sets it again.
    /// </summary>
    bool m_isFinishedEffects;
    /// <summary>
    /// Static, so it is shared by every instance. DoCentreBomb adds one per burned cell, and each
    /// burn animation's callback takes one away.
    /// </summary>
    static int s_centreBombAnimating;

    /// <summary>
    /// Wraps the array because JsonUtility cannot serialize a bare array at the top level. Holds
    /// one entry per cell in row-major order.
    /// </summary>
    private class SaveState
    {
        public Dice.State[] state;
    }

    public static bool IsCentreBombAnimating()
    {
        return s_centreBombAnimating != 0;
    }

    public DiceGroupTray GetTray()
    {
        return m_tray;
    }

    public int GetScore()
    {
        return m_score;
    }

    /// <summary>
    /// Needs m_undosAvailable above zero, which means at least one board older than the current
    /// slot has been saved. When undo ads are blocked, only that count matters. Otherwise an ad or
    /// coin payment must also be available.
    /// </summary>
    public bool CanUndo()
    {
        if (TensGameSettingsManager.Instance.ShouldBlockUndoAds())
        {
            return m_undosAvailable > 0;
        }

        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        return m_undosAvailable > 0 && (AdsManager.Instance.CanShowUserRequestedAd("undo") || gameSettings.undoUsesCoins);
    }

    /// <summary>
    /// Every handler subscribed here is removed in OnDestroy. The saved undo slot is read only
    /// after the tutorial is completed, so tutorial play keeps slot 0. The grid is generated last,
    /// after the static dice counters are reset.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.TurnStarted += HandleTurnStart;
        GameplayEvents.Restart += Restart;
        GameplayEvents.Save += SaveGrid;
        GameplayEvents.ActivateBomb += HandleActiveBomb;
        GameplayEvents.ActivateCentreBomb += HandleActiveCentreBomb;
        GameplayEvents.GameOver += HandleGameOver;
        GameplayEvents.TurnComplete += HandleTurnComplete;
        GameplayEvents.GridHasChanged += HandleGridHasChanged;
        GameplayEvents.NoMovesLeft += HandleNoMovesLeft;

        if (LevelManager.Instance.GetFTUECompeleted())
        {
            m_currentUndo = GamePlaySaveManager.GetInt("current_undo",
                LevelManager.Instance.GetLevelNumber().ToString());
        }

        // These counters are static and outlive a previous board, so they are reset before the new
        // grid is built.
        GridPiece.ResetDiceOnGrid();
        Dice.ResetDiceAnimating();
        GenerateGrid();
    }

    /// <summary>
    /// Forwards only when the tray is the shuffle variant; with any other tray this does nothing.
    /// </summary>
    public void FirstShuffleCancel()
    {
        DiceGroupTrayShuffle trayShuffle = m_tray as DiceGroupTrayShuffle;
        if (trayShuffle != null)
        {
            trayShuffle.FirstShuffleCancel();
        }
    }

    public void FirstShuffleConfirm()
    {
        DiceGroupTrayShuffle trayShuffle = m_tray as DiceGroupTrayShuffle;
        if (trayShuffle != null)
        {
            trayShuffle.FirstShuffleConfirm();
        }
    }

    /// <summary>
    /// The restart event is sent after regeneration, so the Restart handler clears saves and dice
    /// on the new grid.
    /// </summary>
    public void ReloadGrid()
    {
        GenerateGrid();
        GameplayEvents.SendRestartEvent();
    }

    /// <summary>
    /// The old piece objects are destroyed using the old width and height before the new dimensions
    /// are read. The loops must match the existing arrays, so reading the new size first would
    /// index outside them.
    /// </summary>
    void GenerateGrid()
    {
        LevelSettings levelSettings = LevelManager.Instance.GetCurrentLevel();

        // Clean up the grid before generating a new one.
        if (m_grid != null)
        {
            for (int y = 0; y < m_gridHeight; y++)
            {
                for (int x = 0; x < m_gridWidth; x++)
                {
                    GridPiece gridPiece = m_grid[y][x];
                    Destroy(gridPiece.gameObject);
                }
            }

            m_grid = null;
        }

        m_gridWidth = levelSettings.gridWidth;
        m_gridHeight = levelSettings.gridHeight;

        Configure(m_gridWidth, m_gridHeight);
    }

    // Call this to remove all dice pieces and replace the
    // grid with all empty grid pieces for the most recently configured grid. 
    void ClearGrid()
    {
        if (m_grid != null)
        {
            for (int y = 0; y < m_gridHeight; y++)
            {
                for (int x = 0; x < m_gridWidth; x++)
                {
                    GridPiece gridPiece = m_grid[y][x];
                    gridPiece.DestroyDice();
                }
            }
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.TurnStarted -= HandleTurnStart;
        GameplayEvents.Restart -= Restart;
        GameplayEvents.Save -= SaveGrid;
        GameplayEvents.ActivateBomb -= HandleActiveBomb;
        GameplayEvents.ActivateCentreBomb -= HandleActiveCentreBomb;
        GameplayEvents.GameOver -= HandleGameOver;
        GameplayEvents.TurnComplete -= HandleTurnComplete;
        GameplayEvents.GridHasChanged -= HandleGridHasChanged;
        GameplayEvents.NoMovesLeft -= HandleNoMovesLeft;
    }

    /// <summary>
    /// Disables undo and wipes every saved slot, so a lost board is not resumed from storage.
    /// </summary>
    void HandleNoMovesLeft()
    {
        m_undosAvailable = -1;
        ClearSave();
    }

    void HandleGridHasChanged()
    {
        // Reports finished only when nothing is tracked. Otherwise DoTurn keeps waiting until
        // CheckFinishedEffects sees every effect inactive.
        m_isFinishedEffects = m_animatingEffects.Count == 0;
    }

    /// <summary>
    /// Asks every piece to begin its effect and tracks any that become active. Tracking a new one
    /// sets the finished flag false, which sends DoTurn back into its wait. DoTurn calls this again
    /// after each wait to pick up effects that became active since the last pass.
    /// </summary>
    void ApplySpecialGridPieces()
    {
        if (m_grid != null)
        {
            for (int i = 0; i < m_gridHeight; i++)
            {
                for (int j = 0; j < m_gridWidth; j++)
                {
                    GridPiece gridPiece = m_grid[i][j];
                    gridPiece.TryBeginEffect();

                    Effect gridPieceEffect = m_grid[i][j].GetEffect();
                    if (gridPieceEffect != null && gridPieceEffect.IsActive())
                    {
                        if (!m_animatingEffects.Contains(gridPieceEffect))
                        {
                            m_isFinishedEffects = false;
                            m_animatingEffects.Add(gridPieceEffect);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Null entries count as finished. The list is cleared only when every entry is inactive, so a
    /// partly finished set stays tracked.
    /// </summary>
    void CheckFinishedEffects()
    {
        m_isFinishedEffects = true;
        for (int i = 0; i < m_animatingEffects.Count; i++)
        {
            Effect effect = m_animatingEffects[i];
            if (effect != null && effect.IsActive())
            {
                m_isFinishedEffects = false;
            }
        }

        if (m_isFinishedEffects)
        {
            m_animatingEffects.Clear();
        }
    }

    /// <summary>
    /// Resets the undo ring to slot 0 with nothing available, wipes saves, removes all dice and
    /// re-enables the buttons that HandleTurnStart locked.
    /// </summary>
    void Restart()
    {
        m_bombTip.SetActive(false);
        m_helpButton.interactable = true;
        m_pauseButton.interactable = true;
        m_collectionButton.interactable = true;
        m_gameOver = false;
        m_score = 0;
        m_currentUndo = 0;
        m_undosAvailable = -1;
        ClearSave();
        for (int i = 0, gLen = m_grid.Length; i < gLen; i++)
        {
            for (int j = 0, jLen = m_grid[i].Length; j < jLen; j++)
            {
                m_grid[i][j].DestroyDice();
            }
        }

        Dice.ResetDiceAnimating();
        GameplayEvents.SendGridHasChangedEvent();
    }

    /// <summary>
    /// Uses &lt;= so all numUndos + 1 slots are wiped. The key is the level number text followed by
    /// the slot index; level 3 with numUndos 2 gives "30", "31" and "32". The in-progress flag is
    /// reset only for negative level numbers, matching where SaveGrid sets it.
    /// </summary>
    void ClearSave()
    {
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        for (int i = 0; i <= gameSettings.numUndos; i++)
        {
            GamePlaySaveManager.SetString("grid_state",
                LevelManager.Instance.GetLevelNumber().ToString() + i, string.Empty);
        }

        GamePlaySaveManager.SetInt("current_undo",
            LevelManager.Instance.GetLevelNumber().ToString(), 0);
        if (LevelManager.Instance.GetLevelNumber() < 0)
        {
            GamePlaySaveManager.SetInt("game_in_progress_key", 0);
        }
    }

    public GridLayoutGroup GetLayoutGroup()
    {
        return m_gridContainer;
    }

    /// <summary>
    /// The prefab is fetched first because AllocGrid sizes the board from it. Saved dice are loaded
    /// only for negative level numbers after the tutorial, and only after InitGrid has set up
    /// special blocks and neighbours.
    /// </summary>
    public void Configure(int width, int height)
    {
        m_gridPiecePrefab = ThemeManager.Instance.GetGridPiecePrefab();

        AllocGrid(width, height);
        InitGrid();

        if (LevelManager.Instance.GetFTUECompeleted() && LevelManager.Instance.GetLevelNumber() < 0)
        {
            LoadGrid();
        }

        m_animatingEffects = new List<Effect>();
        GameplayEvents.SendGridHasChangedEvent();
    }

    /// <summary>
    /// Each dimension is cells times cell size plus the gaps between them. With 100-unit cells,
    /// spacing 10 and width 5, the width is 100*5 + 10*4 = 540. Column counters go on the pieces in
    /// row 0, and row counters go on the pieces in the last column.
    /// </summary>
    void AllocGrid(int width, int height)
    {
        RectTransform root = (RectTransform) transform;
        RectTransform child = (RectTransform) m_gridPiecePrefab.transform;

        Vector2 size;
        size.x = child.sizeDelta.x * width + m_gridContainer.spacing.x * (width - 1);
        size.y = child.sizeDelta.y * height + m_gridContainer.spacing.y * (height - 1);

        m_gridContainer.cellSize = child.sizeDelta;
        root.sizeDelta = size;

        m_grid = new GridPiece[height][];
        for (int i = 0; i < height; i++)
        {
            m_grid[i] = new GridPiece[width];
            for (int j = 0; j < width; j++)
            {
                // Pieces are parented to this object's transform. IsPointOverGridPiece relies on
                // this when it compares their local positions in this space.
                m_grid[i][j] = Instantiate(m_gridPiecePrefab, root, false);
                if (i == 0)
                {
                    Counter c = Instantiate(m_colCounterPrefab, m_grid[i][j].transform, false);
                    c.Configure(Counter.Axis.COLUMN, m_grid[i][j]);
                }

                if (j == width - 1)
                {
                    Counter c = Instantiate(m_rowCounterPrefab, m_grid[i][j].transform, false);
                    c.Configure(Counter.Axis.ROW, m_grid[i][j]);
                }
            }
        }
    }

    // Populate the grid.
    void InitGrid()
    {
        LevelSettings levelSettings = LevelManager.Instance.GetCurrentLevel();

        for (int i = 0, gLen = m_grid.Length; i < gLen; i++)
        {
            for (int j = 0, jLen = m_grid[i].Length; j < jLen; j++)
            {
                int gridIndex = i * m_gridWidth + j;
                if (levelSettings.gridData != null)
                {
                    for (int gridNum = 0; gridNum < levelSettings.gridData.Length; gridNum++)
                    {
                        LevelSettings.GridData gridData = levelSettings.gridData[gridNum];
                        if (gridIndex == gridData.index)
                        {
                            LevelBlockTemplate blockTemplate =
                                LevelManager.Instance.GetBlockTemplateInfo(gridData.type);
                            if (m_grid[i][j].Initialize(this, blockTemplate, gridIndex))
                            {
                                m_grid[i][j].SetGridIndex(gridIndex);
                                m_ftue.CheckSeenBlockType(m_grid[i][j]);
                            }
                            else
                            {
                                m_ftue.ShowUpgradeMessage();
                            }
                        }
                    }
                }

                if (i != 0)
                {
                    m_grid[i][j].SetNeighbour(GridPiece.Direction.UP, m_grid[i - 1][j]);
                }

                if (i != gLen - 1)
                {
                    m_grid[i][j].SetNeighbour(GridPiece.Direction.DOWN, m_grid[i + 1][j]);
                }

                if (j != 0)
                {
                    m_grid[i][j].SetNeighbour(GridPiece.Direction.LEFT, m_grid[i][j - 1]);
                }

                if (j != jLen - 1)
                {
                    m_grid[i][j].SetNeighbour(GridPiece.Direction.RIGHT, m_grid[i][j + 1]);
                }
            }
        }
    }

    /// <summary>
    /// Clears the interior cells and skips the first and last rows and columns, so a 5x5 board
    /// burns 9 cells. The counter is zeroed and raised before each animation starts, so the wait
    /// coroutine cannot see zero until every callback has run.
    /// </summary>
    public void DoCentreBomb()
    {
        s_centreBombAnimating = 0;

        for (int i = 0, gLen = m_grid.Length; i < gLen; i++)
        {
            if (0 == i || gLen - 1 == i)
            {
                continue;
            }

            for (int j = 0, jLen = m_grid[i].Length; j < jLen; j++)
            {
                if (0 == j || jLen - 1 == j)
                {
                    continue;
                }

                s_centreBombAnimating++;
                m_grid[i][j].DestroyDice();
                m_grid[i][j].PlayBurnAnim(() => { s_centreBombAnimating--; });
            }
        }

        StartCoroutine(WaitForEndOfBombAnimations());
    }

    /// <summary>
    /// Unlike DoTurn, this path neither respawns tray groups nor checks for game over before
    /// completing the turn.
    /// </summary>
    IEnumerator WaitForEndOfBombAnimations()
    {
        while (IsCentreBombAnimating())
        {
            yield return null;
        }

        GameplayEvents.SendGridHasChangedEvent();
        GameplayEvents.SendStartProcessCombosEvent();

        while (ScoreBar.IsAnimating())
        {
            yield return null;
        }

        m_tray.DisableAllGroups(false);
        TurnComplete();
    }

    /// <summary>
    /// Steps the ring back one slot and wraps from -1 to numUndos; with numUndos 3, slot 0 goes to
    /// 3. It does not check CanUndo itself. The board is cleared and reloaded from that slot, and
    /// the new slot is stored only after the tutorial.
    /// </summary>
    public void Undo()
    {
        m_undosAvailable--;
        m_currentUndo--;
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        if (m_currentUndo < 0)
        {
            m_currentUndo = gameSettings.numUndos;
        }

        ClearGrid();
        LoadGrid();

        AudioManager.Instance.PlayOneShot(UNDO_MOVE_SFX);
        GameplayEvents.SendUndoEvent(m_currentUndo);
        GameplayEvents.SendGridHasChangedEvent();

        if (LevelManager.Instance.GetFTUECompeleted())
        {
            // Save the current undo.
            GamePlaySaveManager.SetInt("current_undo",
                LevelManager.Instance.GetLevelNumber().ToString(), m_currentUndo);
        }
    }

    /// <summary>
    /// Cells that are empty or hold a blocker keep the default array entry. The JSON is stored
    /// under the level number text plus undoLevel, and a negative level number also marks a game as
    /// in progress.
    /// </summary>
    void SaveGrid(int undoLevel)
    {
        SaveState saveState = new SaveState();
        saveState.state = new Dice.State[m_gridWidth * m_gridHeight];

        for (int i = 0; i < m_gridHeight; i++)
        {
            for (int j = 0; j < m_gridWidth; j++)
            {
                GridPiece gridPiece = m_grid[i][j];

                // The grid piece may be empty if it hasn't been set.
                if (!gridPiece.IsEmpty() && !gridPiece.IsBlocker())
                {
                    saveState.state[(i * m_gridWidth) + j] = gridPiece.GetDiceState();
                }
            }
        }

        string json = JsonUtility.ToJson(saveState);
        if (LevelManager.Instance.GetLevelNumber() < 0)
        {
            GamePlaySaveManager.SetInt("game_in_progress_key", 1);
        }

        GamePlaySaveManager.SetString("grid_state",
            LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, json);
    }

    /// <summary>
    /// Reads the slot at m_currentUndo. Entries beyond the saved array length, and entries whose
    /// number is -1, leave their cell untouched. When the slot is empty, the ring restarts at 0 and
    /// the video-offer flag for the current mode is reset.
    /// </summary>
    void LoadGrid()
    {
        string json = GamePlaySaveManager.GetString("grid_state",
            LevelManager.Instance.GetLevelNumber().ToString() + m_currentUndo, string.Empty);

        if (!string.IsNullOrEmpty(json))
        {
            SaveState saveState = JsonUtility.FromJson<SaveState>(json);

            // If we've loaded the grid, we can always undo at least once,
            // even if we didn't come from exiting an FTUE mid-game.
            m_undosAvailable = Math.Max(m_undosAvailable, 0);

            for (int i = 0; i < m_gridHeight; i++)
            {
                for (int j = 0; j < m_gridWidth; j++)
                {
                    if (saveState.state.Length > (i * m_gridWidth) + j)
                    {
                        Dice.State diceState = saveState.state[(i * m_gridWidth) + j];

                        if (diceState.number != -1)
                        {
                            m_grid[i][j].LoadDice(diceState);
                        }
                    }
                }
            }
        }
        else
        {
            m_currentUndo = 0;
            if (LevelManager.Instance.GetLevelNumber() == (int)LevelManager.Mode.ENDLESS_NORMAL)
            {
                GamePlaySaveManager.SetInt("video_offered", 0);
            }
            else
            {
                GamePlaySaveManager.SetInt("expert_video_offered_key", 0);
            }
        }
    }

    /// <summary>
    /// Converts the world point into this transform's local space and offsets each piece's rect by
    /// its local position. It returns the first piece that contains the point and is empty and not
    /// busy. It returns null when the point is outside the board or over an occupied or busy piece.
    /// </summary>
    public GridPiece IsPointOverGridPiece(Vector3 position)
    {
        int gLen = m_grid.Length;
        int jLen = 0;
        position = transform.worldToLocalMatrix.MultiplyPoint(position);

        for (int i = 0; i < gLen; i++)
        {
            jLen = m_grid[i].Length;
            for (int j = 0; j < jLen; j++)
            {
                GridPiece gridPiece = m_grid[i][j];
                RectTransform gridPieceRectTransform = (RectTransform) gridPiece.transform;
                Rect gridPieceRect = gridPieceRectTransform.rect;
                gridPieceRect.position += new Vector2(gridPieceRectTransform.localPosition.x,
                    gridPieceRectTransform.localPosition.y);
                if (gridPieceRect.Contains(position) && gridPiece.IsEmpty() && !gridPiece.IsBusy())
                {
                    return gridPiece;
                }
            }
        }

        return null;
    }

    public void DisableGrid(bool disabled)
    {
        int gLen = m_grid.Length;
        int jLen = 0;

        for (int i = 0; i < gLen; i++)
        {
            jLen = m_grid[i].Length;
            for (int j = 0; j < jLen; j++)
            {
                m_grid[i][j].SetBusy(disabled);
            }
        }
    }

    /// <summary>
    /// x is the column and y is the row, matching the [row][column] layout of m_grid.
    /// </summary>
    public void SetGridPieceBusy(bool busy, int x, int y)
    {
        m_grid[y][x].SetBusy(busy);
    }

    /// <summary>
    /// Activating a bomb clears the game-over flag, so CheckForGameOver can evaluate the board
    /// again afterwards.
    /// </summary>
    void HandleActiveBomb()
    {
        m_gameOver = false;
        m_bombTip.SetActive(true);
    }

    void HandleActiveCentreBomb()
    {
        m_gameOver = false;
    }

    /// <summary>
    /// Locks the pause, help and collection buttons for the whole turn; HandleTurnComplete and
    /// Restart unlock them.
    /// </summary>
    void HandleTurnStart()
    {
        m_pauseButton.interactable = false;
        m_helpButton.interactable = false;
        m_collectionButton.interactable = false;
        m_bombTip.SetActive(false);
        StartCoroutine(DoTurn());
    }

    /// <summary>
    /// Wipes the saved slots and stores -1 as the current slot for this level.
    /// </summary>
    void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
    {
        ClearSave();
        m_gameOver = true;
        m_currentUndo = -1;
        GamePlaySaveManager.SetInt("current_undo",
            LevelManager.Instance.GetLevelNumber().ToString(), -1);
    }

    /// <summary>
    /// Unlocks the buttons and copies the score from the score bar. The slot is persisted only
    /// after the tutorial, as in Awake and Undo.
    /// </summary>
    void HandleTurnComplete()
    {
        m_pauseButton.interactable = true;
        m_helpButton.interactable = true;
        m_collectionButton.interactable = true;
        m_score = m_scoreBar.Score;

        if (LevelManager.Instance.GetFTUECompeleted())
        {
            // Save the current undo.
            GamePlaySaveManager.SetInt("current_undo",
                LevelManager.Instance.GetLevelNumber().ToString(), m_currentUndo);
        }
    }

    /// <summary>
    /// Polls once per frame at end of frame until CheckFinishedEffects reports every tracked effect
    /// inactive.
    /// </summary>
    IEnumerator WaitForEffects()
    {
        while (!m_isFinishedEffects)
        {
            yield return new WaitForEndOfFrame();
            CheckFinishedEffects();
        }
    }

    IEnumerator WaitForScore()
    {
        while (IsCentreBombAnimating() || Counter.IsAnimating() || Dice.IsAnimating() || FTUE.FreezeGameplay() ||
               ScoreBar.IsAnimating())
        {
            yield return null;
        }
    }

    /// <summary>
    /// The first yield defers the work by one frame. The outer loop repeats until no bomb, counter,
    /// dice, tutorial or effect activity remains, reapplying special pieces after each wait so new
    /// effects are caught. Combos are then requested and the tray is re-enabled and refilled.
    /// TurnComplete runs only if the game-over check leaves the game running.
    /// </summary>
    IEnumerator DoTurn()
    {
        yield return null;
        m_isFinishedEffects = false;

        ApplySpecialGridPieces();
        m_tray.DisableAllGroups(true);

        while (IsCentreBombAnimating() || Counter.IsAnimating() || Dice.IsAnimating() || FTUE.FreezeGameplay() ||
               !m_isFinishedEffects)
        {
            while (!m_isFinishedEffects)
            {
                yield return WaitForEffects();
                ApplySpecialGridPieces();
            }

            GameplayEvents.SendGridHasChangedEvent();

            yield return WaitForScore();
            ApplySpecialGridPieces();
        }

        GameplayEvents.SendStartProcessCombosEvent();

        while (ScoreBar.IsAnimating())
        {
            yield return null;
        }

        m_tray.DisableAllGroups(false);
        m_tray.SpawnDiceGroups(false);
        CheckForGameOver();

        if (!m_gameOver)
        {
            TurnComplete();
        }
    }

    /// <summary>
    /// Advances the undo ring. It has numUndos + 1 slots, numbered 0 to numUndos. With numUndos = 3
    /// the slots run 0, 1, 2, 3, 0 and so on. m_undosAvailable starts at -1, becomes 0 after the
    /// first completed turn and is capped at numUndos, so it counts how many earlier boards can be
    /// stepped back to.
    /// </summary>
    void TurnComplete()
    {
        m_currentUndo++;
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        m_undosAvailable = Math.Min(m_undosAvailable + 1, gameSettings.numUndos);
        if (m_currentUndo > gameSettings.numUndos)
        {
            m_currentUndo = 0;
        }

        // The save is raised before the turn-complete event, so by the time HandleTurnComplete
        // stores the slot index, that slot has already been asked to be written.
        GameplayEvents.SendSaveEvent(m_currentUndo);
        GameplayEvents.SendTurnCompleteEvent();
    }

    /// <summary>
    /// Checks only the four direct neighbours that the group's flags mark as occupied around the
    /// anchor cell (i, j). A neighbour that is off the board or not empty fails the fit. The caller
    /// checks that the anchor itself is empty.
    /// </summary>
    bool CheckFit(DiceGroup.PopulatedSpaces populatedSpaces, int i, int j)
    {
        int gLen = m_gridHeight;
        int jLen = 0;
        if (populatedSpaces.left)
        {
            if (j - 1 < 0 || !m_grid[i][j - 1].IsEmpty())
            {
                return false;
            }
        }

        if (populatedSpaces.right)
        {
            jLen = m_grid[i].Length;
            if (j + 1 >= jLen || !m_grid[i][j + 1].IsEmpty())
            {
                return false;
            }
        }

        if (populatedSpaces.up)
        {
            if (i - 1 < 0 || !m_grid[i - 1][j].IsEmpty())
            {
                return false;
            }
        }

        if (populatedSpaces.down)
        {
            if (i + 1 >= gLen || !m_grid[i + 1][j].IsEmpty())
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Does nothing once the game is over. Otherwise it stops every piece's tweens, stores -1 as
    /// the slot, triggers failure haptics and raises NoMovesLeft, which makes HandleNoMovesLeft
    /// wipe the saves.
    /// </summary>
    public void CheckForGameOver()
    {
        if (m_gameOver)
        {
            return;
        }

        DiceGroup[] diceGroups = m_tray.GetDiceGroups();

        if (!IsGameOver(diceGroups))
        {
            return;
        }

        for (int i = 0; i < m_gridHeight; i++)
        {
            for (int j = 0; j < m_gridWidth; j++)
            {
                GridPiece gridPiece = m_grid[i][j];
                gridPiece.StopTweening();
            }
        }

        GamePlaySaveManager.SetInt("current_undo",
            LevelManager.Instance.GetLevelNumber().ToString(), -1);
        m_gameOver = true;
        HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(HapticFeedbackManager.HapticNotifier.Type.FAIL);
        GameplayEvents.SendNoMovesLeftEvent();
    }

    /// <summary>
    /// Checks with the provided <paramref name="diceGroups"/>
    /// if there's any way to fit a piece of dice with available
    /// gridpieces around the dice group. If there is no way, then
    /// the game is over.
    /// </summary>
    /// <returns>True if the game is over.</returns>
    public bool IsGameOver(DiceGroup[] diceGroups)
    {
        for (int i = 0; i < m_gridHeight; i++)
        {
            for (int j = 0; j < m_gridWidth; j++)
            {
                GridPiece gridPiece = m_grid[i][j];
                if (!gridPiece.IsEmpty())
                {
                    continue;
                }

                for (int k = 0; k < diceGroups.Length; k++)
                {
                    // Rotatable groups are tried in all four rotations, others only in their
                    // current layout. With an empty group array no fit is found and the game
                    // counts as over.
                    if (diceGroups[k].IsRotateAllowed())
                    {
                        for (int l = 0; l < 4; l++)
                        {
                            DiceGroup.PopulatedSpaces ps = diceGroups[k].GetRotatedPopulatedSpaces(l);
                            bool fit = CheckFit(ps, i, j);
                            if (fit)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        DiceGroup.PopulatedSpaces ps = diceGroups[k].GetPopulatedSpaces();
                        bool fit = CheckFit(ps, i, j);
                        if (fit)
                        {
                            return false;
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Finds the first empty cell whose right neighbour is also empty and picks two dice for it.
    /// For example, a row total of 8 and a column total of 7 give dice1 = 3 and dice0 = 10 - 3 - 8
    /// = -1, which becomes 10 - 8 = 2. Since 2 + 3 &lt; 10, the pair [2, 3] is returned. It returns
    /// null when no cell passes every check.
    /// </summary>
    public DiceGroup.State GetStateForRotateTutorial()
    {
        DiceGroup.PopulatedSpaces rightOnlyPopulation = new DiceGroup.PopulatedSpaces();
        rightOnlyPopulation.right = true;
        for (int i = 0; i < m_gridHeight; i++)
        {
            for (int j = 0; j < m_gridWidth; j++)
            {
                GridPiece gridPiece = m_grid[i][j];
                bool fit = gridPiece.IsEmpty() && CheckFit(rightOnlyPopulation, i, j);
                if (fit)
                {
                    int horizontalTotal = m_grid[i][0].GetTotal(GridPiece.Direction.RIGHT);
                    if (horizontalTotal <= 8)
                    {
                        int vertTotal = m_grid[0][j].GetTotal(GridPiece.Direction.DOWN);
                        if (vertTotal <= 9)
                        {
                            int dice1 = 10 - vertTotal;
                            if (dice1 <= 6)
                            {
                                int dice0 = 10 - dice1 - horizontalTotal;
                                if (dice0 <= 0)
                                {
                                    dice0 = 10 - horizontalTotal;
                                }

                                if (dice0 > 0 && dice0 <= 6 && (dice0 + dice1 < 10))
                                {
                                    DiceGroup.State state = new DiceGroup.State();
                                    state.diceNumbers = new int[2];
                                    state.diceNumbers[0] = dice0;
                                    state.diceNumbers[1] = dice1;
                                    state.shape = DiceGroup.Shape.DOUBLE;
                                    state.rotation = 1;
                                    state.coloringRotation = 1;
                                    // The event carries the cell as (column, row).
                                    GameplayEvents.SendTriggerRotateTutorialEvent(new Vector2Int(j, i));
                                    return state;
                                }
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the live array, so callers share the board rather than a copy.
    /// </summary>
    public GridPiece[][] GetGrid()
    {
        return m_grid;
    }
}
