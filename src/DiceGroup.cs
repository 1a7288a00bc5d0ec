using System;
using System.Collections.Generic;
using Core.Audio;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A tray piece: an anchor die plus up to two of its four neighbours. It is dragged onto the grid
/// and placed only when every die is over an empty cell; otherwise it goes back to its slot.
/// </summary>
public class DiceGroup : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler,
    IPointerUpHandler
{
    /// <summary>
    /// The order matches LevelSettings.shapeProbabilities.
    /// </summary>
    public enum Shape { SINGLE, DOUBLE, L }

    /// <summary>
    /// The cells beside the anchor that the group covers.
    /// </summary>
    public class PopulatedSpaces
    {
        public bool left;
        public bool right;
        public bool up;
        public bool down;
    }

    /// <summary>
    /// A group as saved with the tray. diceNumbers[0] is the anchor; the others follow the
    /// shape's cells in clockwise order.
    /// </summary>
    [Serializable]
    public class State
    {
        public int[] diceNumbers;
        public Shape shape;
        public int rotation;
        public int coloringRotation;
        public bool rotateAllowed;
    }

    /// <summary>
    /// Cells beside the anchor at rotation 0; each rotation turns them a quarter clockwise.
    /// </summary>
    static readonly GridPiece.Direction[][] s_shapeCells =
    {
        new GridPiece.Direction[0],
        new GridPiece.Direction[] { GridPiece.Direction.UP },
        new GridPiece.Direction[] { GridPiece.Direction.UP, GridPiece.Direction.RIGHT },
    };

    static readonly GridPiece.Direction[] s_clockwise =
    {
        GridPiece.Direction.UP, GridPiece.Direction.RIGHT, GridPiece.Direction.DOWN, GridPiece.Direction.LEFT
    };

    [SerializeField] Dice m_dicePrefab;
    [SerializeField] float m_trayScale = 0.6f;

    DiceGroupTray m_tray;
    GridCreator m_grid;
    State m_state;
    List<Dice> m_dice;
    Vector3 m_grabOffset;
    bool m_pickedUp;
    bool m_dragged;
    bool m_rotateCounted;

    public static int GetDiceCount(Shape shape)
    {
        return s_shapeCells[(int)shape].Length + 1;
    }

    /// <summary>
    /// Builds the dice for the state and sits the group in its tray slot.
    /// </summary>
    public void Configure(DiceGroupTray tray, GridCreator grid, State state)
    {
        m_tray = tray;
        m_grid = grid;
        m_state = state;
        m_dice = new List<Dice>();
        for (int i = 0; i < GetDiceCount(state.shape); i++)
        {
            m_dice.Add(Dice.Create(m_dicePrefab, transform, state.diceNumbers[i]));
        }

        LayoutDice();
        ReturnToSlot();
    }

    public State GetState()
    {
        return m_state;
    }

    public int GetDiceCount()
    {
        return m_dice.Count;
    }

    public PopulatedSpaces GetPopulatedSpaces()
    {
        return GetRotatedPopulatedSpaces(m_state.rotation);
    }

    public PopulatedSpaces GetRotatedPopulatedSpaces(int rotation)
    {
        PopulatedSpaces spaces = new PopulatedSpaces();
        foreach (GridPiece.Direction direction in GetCells(rotation))
        {
            spaces.up |= direction == GridPiece.Direction.UP;
            spaces.right |= direction == GridPiece.Direction.RIGHT;
            spaces.down |= direction == GridPiece.Direction.DOWN;
            spaces.left |= direction == GridPiece.Direction.LEFT;
        }

        return spaces;
    }

    GridPiece.Direction[] GetCells(int rotation)
    {
        GridPiece.Direction[] cells = (GridPiece.Direction[])s_shapeCells[(int)m_state.shape].Clone();
        for (int i = 0; i < cells.Length; i++)
        {
            cells[i] = s_clockwise[(Array.IndexOf(s_clockwise, cells[i]) + rotation) % 4];
        }

        return cells;
    }

    /// <summary>
    /// A single die looks the same every way round.
    /// </summary>
    public bool CanRotate()
    {
        return m_state.shape != Shape.SINGLE;
    }

    public bool IsRotateAllowed()
    {
        return m_state.rotateAllowed && CanRotate();
    }

    public void AllowRotate()
    {
        m_state.rotateAllowed = true;
    }

    /// <summary>
    /// Turns the group a quarter clockwise. The first turn of each group counts as one rotate used
    /// in this level.
    /// </summary>
    public void TryRotate()
    {
        if (!IsRotateAllowed() || m_pickedUp)
        {
            return;
        }

        m_state.rotation = (m_state.rotation + 1) % 4;
        LayoutDice();

        if (!m_rotateCounted)
        {
            m_rotateCounted = true;
            string level = LevelManager.Instance.GetLevelNumber().ToString();
            GamePlaySaveManager.SetInt("num_rotates_used", level,
                GamePlaySaveManager.GetInt("num_rotates_used", level) + 1);
        }

        GameplayEvents.SendPieceRotatedEvent();
    }

    /// <summary>
    /// The anchor sits on the group's origin and the others one grid cell away, so at full size
    /// each die lines up with a cell.
    /// </summary>
    void LayoutDice()
    {
        UnityEngine.UI.GridLayoutGroup layout = m_grid.GetLayoutGroup();
        Vector2 step = layout.cellSize + layout.spacing;
        GridPiece.Direction[] cells = GetCells(m_state.rotation);
        m_dice[0].transform.localPosition = Vector3.zero;
        for (int i = 0; i < cells.Length; i++)
        {
            Vector3 offset = Vector3.zero;
            switch (cells[i])
            {
                case GridPiece.Direction.UP:
                    offset.y = step.y;
                    break;
                case GridPiece.Direction.RIGHT:
                    offset.x = step.x;
                    break;
                case GridPiece.Direction.DOWN:
                    offset.y = -step.y;
                    break;
                case GridPiece.Direction.LEFT:
                    offset.x = -step.x;
                    break;
            }

            m_dice[i + 1].transform.localPosition = offset;
        }
    }

    void ReturnToSlot()
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one * m_trayScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (m_pickedUp || m_tray.AreGroupsDisabled())
        {
            return;
        }

        m_pickedUp = true;
        m_dragged = false;
        LayoutDice();
        transform.localScale = Vector3.one;
        m_grabOffset = transform.position - (Vector3)eventData.position;
        AudioManager.Instance.PlayOneShot(AudioClips.DicePickedUp);
        GameplayEvents.SendDicePickedUpEvent();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        OnDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (m_pickedUp)
        {
            m_dragged = true;
            transform.position = (Vector3)eventData.position + m_grabOffset;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Drop();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Drop();
    }

    /// <summary>
    /// Places the group when it was dragged and every die is over an empty cell, else sends it
    /// back to the tray.
    /// </summary>
    void Drop()
    {
        if (!m_pickedUp)
        {
            return;
        }

        m_pickedUp = false;
        List<GridPiece> cells = m_dragged && !m_tray.AreGroupsDisabled() ? FindCells() : null;
        if (cells == null)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.DicePlacedFail);
            ReturnToSlot();
            GameplayEvents.SendDiceDroppedbackToTrayEvent();
            return;
        }

        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].PlaceDice(m_dice[i]);
        }

        AudioManager.Instance.PlayOneShot(AudioClips.DicePlacedSuccessful);
        m_tray.GroupPlaced(this);
        Destroy(gameObject);
        GameplayEvents.SendTurnStartEvent();
    }

    List<GridPiece> FindCells()
    {
        List<GridPiece> cells = new List<GridPiece>();
        foreach (Dice dice in m_dice)
        {
            GridPiece cell = m_grid.IsPointOverGridPiece(dice.transform.position);
            if (cell == null)
            {
                return null;
            }

            cells.Add(cell);
        }

        return cells;
    }
}
