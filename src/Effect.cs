using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using TensServerObjects;
using UnityEngine;

/// <summary>
/// A special block's behaviour on its grid piece. Begin runs once for each die that lands on the
/// piece; IsActive stays true until what it started has finished.
/// </summary>
public abstract class Effect
{
    protected GridPiece m_piece;
    protected bool m_active;

    public bool IsActive()
    {
        return m_active;
    }

    public void Attach(GridPiece piece)
    {
        m_piece = piece;
    }

    public virtual bool IsBlocker()
    {
        return false;
    }

    /// <summary>
    /// What the block adds to its row and column totals.
    /// </summary>
    public virtual int GetValue()
    {
        return 0;
    }

    public abstract void Begin(Dice dice);

    /// <summary>
    /// Moves the die from this piece to the target and marks it active until it arrives.
    /// </summary>
    protected void MoveDice(GridPiece target, float time, bool landed)
    {
        m_active = true;
        Dice dice = m_piece.DetachDice();
        Vector3 from = dice.transform.position;
        target.AttachDice(dice, false);
        dice.transform.position = from;
        dice.SlideHome(time, () =>
        {
            if (landed)
            {
                target.MarkDiceLanded();
            }

            m_active = false;
        });
    }
}

/// <summary>
/// A permanent occupant; with a value above 0 it is a number blocker counted in line totals.
/// </summary>
public class BlockerEffect : Effect
{
    int m_value;

    public BlockerEffect(LevelBlockTemplate template)
    {
        m_value = template.value;
    }

    public override bool IsBlocker()
    {
        return true;
    }

    public override int GetValue()
    {
        return m_value;
    }

    /// <summary>
    /// Never reached: a blocker is never empty, so no die lands on it.
    /// </summary>
    public override void Begin(Dice dice)
    {
    }
}

/// <summary>
/// Rolls the landed die again, to a different number.
/// </summary>
public class RerollEffect : Effect
{
    const float ROLL_TIME = 0.3f;

    public override void Begin(Dice dice)
    {
        m_active = true;
        m_piece.StartCoroutine(Roll(dice));
    }

    IEnumerator Roll(Dice dice)
    {
        AudioManager.Instance.PlayOneShot(AudioClips.SpecialReRoll);
        yield return new WaitForSeconds(ROLL_TIME);
        // A numbered die rolls one of the five other faces: 1..5, shifted up past the old number.
        int old = dice.GetNumber();
        int number = Random.Range(1, old >= 1 ? 6 : 7);
        if (old >= 1 && number >= old)
        {
            number++;
        }

        dice.SetNumber(number);
        m_active = false;
    }
}

/// <summary>
/// Pushes the landed die in the block's direction as far as the cells are free.
/// </summary>
public class ShifterEffect : Effect
{
    GridPiece.Direction m_direction;

    public ShifterEffect(LevelBlockTemplate template)
    {
        m_direction = template.GetDirection();
    }

    public override void Begin(Dice dice)
    {
        int cells = 0;
        GridPiece target = m_piece;
        GridPiece next = m_piece.GetNeighbour(m_direction);
        while (next != null && next.IsEmpty() && !next.IsBusy())
        {
            target = next;
            cells++;
            next = next.GetNeighbour(m_direction);
        }

        if (cells == 0)
        {
            return;
        }

        // The push speed is the time the die takes per cell.
        AudioManager.Instance.PlayOneShot(AudioClips.SpecialShifter);
        MoveDice(target, cells * Mathf.Max(0f, GameSettingsUtils.GetShifterBlockSpeed()), true);
    }
}

/// <summary>
/// Burns the landed die away, with no points.
/// </summary>
public class BurnEffect : Effect
{
    public override void Begin(Dice dice)
    {
        m_active = true;
        AudioManager.Instance.PlayOneShot(AudioClips.SpecialBurner);
        m_piece.PlayBurnAnim(() =>
        {
            m_piece.DestroyDice();
            m_active = false;
        });
    }
}

/// <summary>
/// Sends the landed die to the next free warp cell in row-major order, wrapping round the grid.
/// </summary>
public class WarpEffect : Effect
{
    const float WARP_TIME = 0.2f;

    public override void Begin(Dice dice)
    {
        List<GridPiece> pieces = new List<GridPiece>();
        foreach (GridPiece[] row in m_piece.GetGrid().GetGrid())
        {
            pieces.AddRange(row);
        }

        int start = pieces.IndexOf(m_piece);
        for (int i = 1; i < pieces.Count; i++)
        {
            GridPiece piece = pieces[(start + i) % pieces.Count];
            if (piece.GetEffect() is WarpEffect && piece.IsEmpty() && !piece.IsBusy())
            {
                AudioManager.Instance.PlayOneShot(AudioClips.WarpOut);
                MoveDice(piece, WARP_TIME, false);
                return;
            }
        }
    }
}
