using System.Collections;
using System.Collections.Generic;
using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The tutorials of the gameplay screen: the scripted first game, the explanation of each special
/// block the first time it appears, and the rotate tutorial.
/// </summary>
public class FTUE : BaseBehaviour
{
    const string FTUE_COMPLETED_KEY = "ftue_completed";
    const string FTUE_ROTATE_COMPLETED_KEY = "ftue_rotate_completed";
    const string BLOCK_SEEN_KEY = "ftue_block_seen";

    /// <summary>
    /// One move of the first game: the dice already on the board, the piece in the tray and the
    /// cells it must go to (x = column, y = row).
    /// </summary>
    class Step
    {
        public Vector2Int[] boardCells;
        public int[] boardNumbers;
        public DiceGroup.State piece;
        public Vector2Int[] targetCells;
        public string textKey;
    }

    [SerializeField] GridCreator m_grid;
    [SerializeField] GameObject m_hand;
    [SerializeField] GameObject m_messagePanel;
    [SerializeField] Text m_message;
    [SerializeField] GameObject m_upgradeMessage;
    [SerializeField] float m_freezeTime = 1.5f;

    static bool s_freezeGameplay;

    List<string> m_pendingBlockTutorials = new List<string>();
    Step[] m_steps;
    int m_step;
    bool m_upgradeRequired;
    bool m_rotateTutorialActive;
    Transform m_rotateCell;

    /// <summary>
    /// True while a tutorial holds a completed line on the board so it can be explained.
    /// </summary>
    public static bool FreezeGameplay()
    {
        return s_freezeGameplay;
    }

    protected override void Awake()
    {
        base.Awake();
        s_freezeGameplay = false;
        CloseMessage();
        // The grid may have asked for the upgrade message before this woke.
        m_upgradeMessage.SetActive(m_upgradeRequired);

        GameplayEvents.Restart += HandleRestart;
        GameplayEvents.DicePickedUp += HideMessage;
        GameplayEvents.RotateTutorialTriggered += HandleRotateTutorialTriggered;
        GameplayEvents.PieceRotated += HandlePieceRotated;
        GameplayEvents.TurnStarted += HandleTurnStarted;
        GameplayEvents.TurnComplete += HandleTurnComplete;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        s_freezeGameplay = false;

        GameplayEvents.Restart -= HandleRestart;
        GameplayEvents.DicePickedUp -= HideMessage;
        GameplayEvents.RotateTutorialTriggered -= HandleRotateTutorialTriggered;
        GameplayEvents.PieceRotated -= HandlePieceRotated;
        GameplayEvents.TurnStarted -= HandleTurnStarted;
        GameplayEvents.TurnComplete -= HandleTurnComplete;
    }

    /// <summary>
    /// Plays the first game when the tutorial has not been completed; it then starts a normal game.
    /// </summary>
    public void TryBeginFTUE()
    {
        if (!LevelManager.Instance.GetFTUECompeleted())
        {
            m_steps = CreateSteps();
            StartCoroutine(BeginFirstGame());
        }
    }

    IEnumerator BeginFirstGame()
    {
        // The grid and the tray finish starting up first.
        yield return null;
        BeginStep(0);
    }

    /// <summary>
    /// Lays out the step's dice and piece and leaves only its cells open.
    /// </summary>
    void BeginStep(int index)
    {
        m_step = index;
        Step step = m_steps[index];
        GridPiece[][] grid = m_grid.GetGrid();
        for (int i = 0; i < step.boardCells.Length; i++)
        {
            Dice.State dice = new Dice.State();
            dice.number = step.boardNumbers[i];
            grid[step.boardCells[i].y][step.boardCells[i].x].LoadDice(dice);
        }

        GameplayEvents.SendGridHasChangedEvent();
        m_grid.GetTray().SetDiceGroups(new DiceGroup.State[] { step.piece });

        m_grid.DisableGrid(true);
        for (int i = 0; i < step.targetCells.Length; i++)
        {
            m_grid.SetGridPieceBusy(false, step.targetCells[i].x, step.targetCells[i].y);
        }

        ShowMessage(step.textKey, grid[step.targetCells[0].y][step.targetCells[0].x].transform);
    }

    /// <summary>
    /// Records the first game as done and starts a real one.
    /// </summary>
    void FinishFirstGame()
    {
        m_steps = null;
        m_grid.DisableGrid(false);
        CloseMessage();
        SaveDataManager.SetBool(FTUE_COMPLETED_KEY, true);
        Dispatcher.SendEvent("tutorial_played");
        GameplayEvents.SendRestartEvent();
    }

    /// <summary>
    /// A row made with a single die, a row made with a pair, then a column.
    /// </summary>
    Step[] CreateSteps()
    {
        return new Step[]
        {
            new Step
            {
                boardCells = new Vector2Int[] { new Vector2Int(0, 2), new Vector2Int(1, 2) },
                boardNumbers = new int[] { 3, 4 },
                piece = CreatePiece(DiceGroup.Shape.SINGLE, 0, 3),
                targetCells = new Vector2Int[] { new Vector2Int(2, 2) },
                textKey = "FTUE.MakeRow"
            },
            new Step
            {
                boardCells = new Vector2Int[] { new Vector2Int(0, 3), new Vector2Int(3, 3) },
                boardNumbers = new int[] { 1, 2 },
                piece = CreatePiece(DiceGroup.Shape.DOUBLE, 1, 4, 3),
                targetCells = new Vector2Int[] { new Vector2Int(1, 3), new Vector2Int(2, 3) },
                textKey = "FTUE.PlacePair"
            },
            new Step
            {
                boardCells = new Vector2Int[] { new Vector2Int(4, 0) },
                boardNumbers = new int[] { 6 },
                piece = CreatePiece(DiceGroup.Shape.SINGLE, 0, 4),
                targetCells = new Vector2Int[] { new Vector2Int(4, 1) },
                textKey = "FTUE.MakeColumn"
            }
        };
    }

    static DiceGroup.State CreatePiece(DiceGroup.Shape shape, int rotation, params int[] numbers)
    {
        DiceGroup.State state = new DiceGroup.State();
        state.diceNumbers = numbers;
        state.shape = shape;
        state.rotation = rotation;
        state.coloringRotation = rotation;
        return state;
    }

    /// <summary>
    /// A tutorial move holds the completed line while it is explained, then lets it clear.
    /// </summary>
    void HandleTurnStarted()
    {
        if (m_steps != null)
        {
            s_freezeGameplay = true;
            ShowMessage("FTUE.TenMade", null);
            StartCoroutine(Unfreeze());
        }
        else if (m_rotateTutorialActive)
        {
            m_rotateTutorialActive = false;
            HideMessage();
            SaveDataManager.SetBool(FTUE_ROTATE_COMPLETED_KEY, true);
            Dispatcher.SendEvent("rotate_tutorial_played");
        }
    }

    IEnumerator Unfreeze()
    {
        yield return new WaitForSeconds(m_freezeTime);
        s_freezeGameplay = false;
        CloseMessage();
        GameplayEvents.SendGridHasChangedEvent();
    }

    /// <summary>
    /// Once a tutorial move has cleared its line and the turn ended, the next move is laid out.
    /// </summary>
    void HandleTurnComplete()
    {
        if (m_steps == null)
        {
            return;
        }

        if (m_step + 1 < m_steps.Length)
        {
            BeginStep(m_step + 1);
        }
        else
        {
            FinishFirstGame();
        }
    }

    /// <summary>
    /// Records the special block on this cell; its explanation shows when a game starts, one new
    /// block per game.
    /// </summary>
    public void CheckSeenBlockType(GridPiece piece)
    {
        string kind = GetBlockKind(piece);
        if (kind != null && !SaveDataManager.GetBool(BLOCK_SEEN_KEY, kind, false) && !m_pendingBlockTutorials.Contains(kind))
        {
            m_pendingBlockTutorials.Add(kind);
        }
    }

    /// <summary>
    /// The analytics name of the block on the cell, e.g. "number_blocker" for a blocker with a
    /// value; null for a plain cell.
    /// </summary>
    static string GetBlockKind(GridPiece piece)
    {
        Effect effect = piece.GetEffect();
        if (effect is BlockerEffect)
        {
            return effect.GetValue() > 0 ? "number_blocker" : "blocker";
        }

        if (effect is ShifterEffect)
        {
            return "shifter";
        }

        if (effect is BurnEffect)
        {
            return "burn";
        }

        if (effect is WarpEffect)
        {
            return "warp";
        }

        if (effect is RerollEffect)
        {
            return "reroll";
        }

        return null;
    }

    /// <summary>
    /// Shows the explanation of the next new block and marks that block as seen.
    /// </summary>
    void HandleRestart()
    {
        if (m_pendingBlockTutorials.Count == 0)
        {
            return;
        }

        string kind = m_pendingBlockTutorials[0];
        m_pendingBlockTutorials.RemoveAt(0);
        SaveDataManager.SetBool(BLOCK_SEEN_KEY, kind, true);
        Dispatcher.SendEvent(kind + "_tutorial_played");

        Transform blockCell = null;
        foreach (GridPiece[] row in m_grid.GetGrid())
        {
            foreach (GridPiece piece in row)
            {
                if (blockCell == null && GetBlockKind(piece) == kind)
                {
                    blockCell = piece.transform;
                }
            }
        }

        ShowMessage("FTUE.Block." + kind, blockCell);
    }

    /// <summary>
    /// The level holds a block this version does not know.
    /// </summary>
    public void ShowUpgradeMessage()
    {
        m_upgradeRequired = true;
        m_upgradeMessage.SetActive(true);
    }

    /// <summary>
    /// The tray's new pair was made for the cell: its rotation is unlocked for free and the hand
    /// shows the rotate button, then, once the pair is turned, the cell.
    /// </summary>
    void HandleRotateTutorialTriggered(Vector2Int cell)
    {
        StartCoroutine(BeginRotateTutorial(cell));
    }

    IEnumerator BeginRotateTutorial(Vector2Int cell)
    {
        // The tray puts the piece in its slot once the batch is made.
        yield return null;

        PayForRotateWidget widget = m_grid.GetTray().GetRotateTutorialWidget();
        if (widget != null)
        {
            m_rotateTutorialActive = true;
            m_rotateCell = m_grid.GetGrid()[cell.y][cell.x].transform;
            widget.UnlockRotate("tutorial", true);
            ShowMessage("FTUE.Rotate", widget.transform);
        }
    }

    void HandlePieceRotated()
    {
        if (m_rotateTutorialActive)
        {
            ShowMessage("FTUE.RotatePlace", m_rotateCell);
        }
    }

    void ShowMessage(string textKey, Transform handTarget)
    {
        m_messagePanel.SetActive(true);
        m_message.text = TextManager.Get(textKey);
        m_hand.SetActive(handTarget != null);
        if (handTarget != null)
        {
            m_hand.transform.position = handTarget.position;
        }
    }

    /// <summary>
    /// Closes the explanation on screen; a tutorial move keeps its own until it is made.
    /// </summary>
    public void HideMessage()
    {
        if (m_steps == null)
        {
            CloseMessage();
        }
    }

    void CloseMessage()
    {
        m_messagePanel.SetActive(false);
        m_hand.SetActive(false);
    }
}
