using System;
using System.Collections;
using TensServerObjects;
using UnityEngine;

/// <summary>
/// One cell of the grid. It holds at most one die, or a special block whose effect acts on a die
/// that lands on it. Neighbours are wired by GridCreator; row 0 is the top row.
/// </summary>
public class GridPiece : MonoBehaviour
{
    public enum Direction { UP, DOWN, LEFT, RIGHT, NONE }

    const float HIGHLIGHT_SCALE = 1.15f;

    [SerializeField] Dice m_dicePrefab;
    [SerializeField] float m_sweepStepTime = 0.05f;
    [SerializeField] float m_burnTime = 0.3f;

    GridPiece m_up;
    GridPiece m_down;
    GridPiece m_left;
    GridPiece m_right;
    GridCreator m_grid;
    Effect m_effect;
    Dice m_dice;
    bool m_busy;
    bool m_diceLanded;
    int m_gridIndex = -1;

    /// <summary>
    /// Dice on the board, blockers excluded. Only placing, loading and DestroyDice change it, so
    /// pieces destroyed wholesale must be preceded by ResetDiceOnGrid.
    /// </summary>
    static int s_numDiceOnGrid;

    public static int GetNumDiceOnGrid()
    {
        return s_numDiceOnGrid;
    }

    public static void ResetDiceOnGrid()
    {
        s_numDiceOnGrid = 0;
    }

    /// <summary>
    /// Sets up a special block from its template. False when the template or its effect is
    /// unknown to this version; the cell then stays plain.
    /// </summary>
    public bool Initialize(GridCreator grid, LevelBlockTemplate template, int gridIndex)
    {
        m_grid = grid;
        m_gridIndex = gridIndex;
        if (template == null)
        {
            return false;
        }

        Effect effect = template.CreateEffect();
        if (effect == null)
        {
            return false;
        }

        m_effect = effect;
        m_effect.Attach(this);
        return true;
    }

    public void SetGridIndex(int gridIndex)
    {
        m_gridIndex = gridIndex;
    }

    public GridCreator GetGrid()
    {
        return m_grid;
    }

    public Effect GetEffect()
    {
        return m_effect;
    }

    public void SetNeighbour(Direction direction, GridPiece piece)
    {
        switch (direction)
        {
            case Direction.UP:
                m_up = piece;
                break;
            case Direction.DOWN:
                m_down = piece;
                break;
            case Direction.LEFT:
                m_left = piece;
                break;
            case Direction.RIGHT:
                m_right = piece;
                break;
        }
    }

    public GridPiece GetNeighbour(Direction direction)
    {
        switch (direction)
        {
            case Direction.UP:
                return m_up;
            case Direction.DOWN:
                return m_down;
            case Direction.LEFT:
                return m_left;
            case Direction.RIGHT:
                return m_right;
            default:
                return null;
        }
    }

    /// <summary>
    /// The die's number, a number blocker's value, or 0.
    /// </summary>
    public int GetValue()
    {
        if (m_dice != null)
        {
            return m_dice.GetNumber();
        }

        return m_effect != null ? m_effect.GetValue() : 0;
    }

    /// <summary>
    /// This cell's value plus every cell after it in the direction, up to the edge.
    /// </summary>
    public int GetTotal(Direction direction)
    {
        GridPiece next = GetNeighbour(direction);
        return GetValue() + (next != null ? next.GetTotal(direction) : 0);
    }

    public GridPiece GetLastPiece(Direction direction)
    {
        GridPiece piece = this;
        while (piece.GetNeighbour(direction) != null)
        {
            piece = piece.GetNeighbour(direction);
        }

        return piece;
    }

    public bool IsEmpty()
    {
        return m_dice == null && !IsBlocker();
    }

    public bool IsBlocker()
    {
        return m_effect != null && m_effect.IsBlocker();
    }

    public bool IsBusy()
    {
        return m_busy;
    }

    public void SetBusy(bool busy)
    {
        m_busy = busy;
    }

    /// <summary>
    /// Takes a die dropped from the tray; its cell effect starts on the next TryBeginEffect.
    /// </summary>
    public void PlaceDice(Dice dice)
    {
        s_numDiceOnGrid++;
        AttachDice(dice, true);
        dice.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Takes a die moved here by an effect. The die stays counted on the grid. landed marks it for
    /// this cell's effect; a warped die arrives unmarked so it does not warp back.
    /// </summary>
    public void AttachDice(Dice dice, bool landed)
    {
        m_dice = dice;
        m_diceLanded = landed;
        dice.transform.SetParent(transform, false);
        dice.transform.localScale = Vector3.one;
    }

    /// <summary>
    /// Lets go of the die without destroying it, for an effect that moves it to another cell.
    /// </summary>
    public Dice DetachDice()
    {
        Dice dice = m_dice;
        m_dice = null;
        m_diceLanded = false;
        return dice;
    }

    public void MarkDiceLanded()
    {
        m_diceLanded = m_dice != null;
    }

    public Dice.State GetDiceState()
    {
        return m_dice.GetState();
    }

    public void LoadDice(Dice.State state)
    {
        DestroyDice();
        Dice dice = Dice.Create(m_dicePrefab, transform, state.number);
        s_numDiceOnGrid++;
        AttachDice(dice, false);
    }

    /// <summary>
    /// Removes the die at once, if there is one. Blockers are not dice and stay.
    /// </summary>
    public void DestroyDice()
    {
        if (m_dice != null)
        {
            Destroy(m_dice.gameObject);
            m_dice = null;
            m_diceLanded = false;
            s_numDiceOnGrid--;
        }
    }

    /// <summary>
    /// Starts this cell's effect on a die that has landed here and was not processed yet, so
    /// repeated calls in a turn start it once.
    /// </summary>
    public void TryBeginEffect()
    {
        if (m_effect != null && m_dice != null && m_diceLanded)
        {
            m_diceLanded = false;
            m_effect.Begin(m_dice);
        }
    }

    /// <summary>
    /// Sweeps from this cell to the edge in the direction. The first pass highlights the dice;
    /// with destroy set, each die is removed and scores one point. onDone runs once at the end,
    /// even when the cells were already empty.
    /// </summary>
    public void PlayAnimations(Direction direction, Action onDone, bool destroy)
    {
        StartCoroutine(Sweep(direction, onDone, destroy));
    }

    IEnumerator Sweep(Direction direction, Action onDone, bool destroy)
    {
        for (GridPiece piece = this; piece != null; piece = piece.GetNeighbour(direction))
        {
            if (piece.m_dice == null)
            {
                continue;
            }

            if (destroy)
            {
                piece.DestroyDice();
                GameplayEvents.SendAddToScoreEvent(1);
            }
            else
            {
                piece.m_dice.transform.localScale = Vector3.one * HIGHLIGHT_SCALE;
            }

            yield return new WaitForSeconds(m_sweepStepTime);
        }

        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// The burn plays on the cell whether or not it still holds a die; onDone runs once after it.
    /// </summary>
    public void PlayBurnAnim(Action onDone)
    {
        StartCoroutine(Burn(onDone));
    }

    IEnumerator Burn(Action onDone)
    {
        yield return new WaitForSeconds(m_burnTime);
        onDone();
    }

    /// <summary>
    /// Puts a highlighted die back to its resting size.
    /// </summary>
    public void StopTweening()
    {
        if (m_dice != null)
        {
            m_dice.transform.localScale = Vector3.one;
        }
    }
}
