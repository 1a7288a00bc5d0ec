/*
 * Shows the running total of one grid row or column in a coloured bubble and starts the clearing
 * sequence when that total reaches ten. Every Counter listens to the static GameplayEvents hub. A
 * GridHasChanged broadcast makes each counter recompute its line, a ten starts a coroutine that
 * animates the pieces, and the end callback broadcasts GridHasChanged again so every counter
 * rechecks the grid. The static fields are shared by all counters, so one counter's running
 * sequence holds back the others. Configure must run before the first grid change, because the
 * line walk starts from m_firstPiece.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Core.Audio;
using UI;

public class Counter : BaseBehaviour
{
    private const string ANIM_INCREMENTUP = "IncrementUp";
    private const string ANIM_INCREMENTDOWN = "IncrementDown";

    private const string ANIM_TENMADE = "TenMade";
    private const string ANIM_BUBBLEIN = "BubbleIn";
    private const string ANIM_BOMBIN = "BombIn";
    private const string ANIM_BOMBACTIVATE = "BombActivate";

    /// <summary>
    /// ROW walks LEFT from m_firstPiece to total its line; COLUMN walks DOWN.
    /// </summary>
    public enum Axis { ROW, COLUMN }

    [SerializeField] private Text m_total;
    [SerializeField] private Text m_upTotal;
    [SerializeField] private Text m_downTotal;
    [SerializeField] private Image m_bubble;
    [SerializeField] private Image m_triangle;
    [SerializeField] private BubbleColours m_colours;
    /// <summary>
    /// Seconds between the two animation passes in MarkDiceForDestruction.
    /// </summary>
    [SerializeField] private float m_delayForExplosion = 0.2f;

    private Axis m_direction;
    private GridPiece m_firstPiece;
    private UIAnimator m_animator;
    /// <summary>
    /// Total from the last recompute. It sets the colour and decides whether the up or down
    /// animation plays.
    /// </summary>
    private int m_previousTotal;

    /// <summary>
    /// Frame in which a ten last started its sequence. It lets other counters still react to the
    /// same broadcast in that frame.
    /// </summary>
    private static int s_frameAnimationStarted;
    /// <summary>
    /// Number of clear or bomb sequences in progress across all counters. It rises when one starts
    /// and falls in FinishedAnimations, so it reaches 0 only once every started sequence has
    /// reported back.
    /// </summary>
    private static int s_animating;
    /// <summary>
    /// Shared bomb-armed flag. An ActivateBomb broadcast sets it; a click, a grid change, Start or
    /// Restart clears it.
    /// </summary>
    private static bool s_bombActive = false;


    public static bool IsAnimating()
    {
        return (s_animating != 0);
    }

    public void Configure(Axis direction, GridPiece firstPiece)
    {
        // Replaces the serialized palette with the current theme's palette.
        m_colours = ThemeManager.Instance.GetBubbleColours();

        m_direction = direction;
        m_firstPiece = firstPiece;
    }

    protected override void Awake()
    {
        base.Awake();
        // Every Counter that wakes resets the shared count to 0, discarding any count left from
        // before.
        s_animating = 0;
        m_animator = GetComponent<UIAnimator>();
        // Static events keep a reference to this instance. OnDestroy removes the same three
        // handlers.
        GameplayEvents.GridHasChanged += HandleGridHasChanged;
        GameplayEvents.Restart += Restart;
        GameplayEvents.ActivateBomb += HandleActivateBomb;

    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.GridHasChanged -= HandleGridHasChanged;
        GameplayEvents.Restart -= Restart;
        GameplayEvents.ActivateBomb -= HandleActivateBomb;
    }

    protected override void Start()
    {
        base.Start();
        // Shows m_previousTotal, which is 0 on a fresh counter, with its colour before any grid
        // change arrives.
        FinishedScroll();
        s_bombActive = false;
    }

    private void Restart()
    {
        m_total.text = "0";
        s_bombActive = false;
    }

    public void OnClicked()
    {
        // A click acts only when a bomb is armed and no sequence is running. The flag is cleared
        // first, so a second click is ignored.
        if (s_bombActive == true && s_animating == 0)
        {
            s_bombActive = false;
            // Counts the bomb as a running sequence, so grid changes are skipped until
            // FinishedAnimations lowers the count.
            ++s_animating;
            GameplayEvents.SendTurnStartEvent();
            AudioManager.Instance.PlayOneShot(AudioClips.ContinueBombFuseLoopV01, (int)SoundChannel.AudioEffects);

            m_animator.PlayAnimation(ANIM_BOMBACTIVATE, () =>
            {
                // Stops the effects channel, ending the fuse loop, before the blast sound plays.
                AudioManager.Instance.Stop((int)SoundChannel.AudioEffects);
                AudioManager.Instance.PlayOneShot(AudioClips.ContinueBombBomb, (int)SoundChannel.AudioEffects);
                switch (m_direction)
                {
                    case Axis.ROW:
                        // The bomb animates from m_firstPiece outward in a single pass that
                        // reports back through FinishedAnimations.
                        m_firstPiece.PlayAnimations(GridPiece.Direction.LEFT, FinishedAnimations, true);
                        break;
                    case Axis.COLUMN:
                        m_firstPiece.PlayAnimations(GridPiece.Direction.DOWN, FinishedAnimations, true);
                        break;
                }
            });
        }
    }

    public static bool IsBombAnimating()
    {
        return s_bombActive;
    }

    private void HandleActivateBomb()
    {
        s_bombActive = true;
        m_animator.PlayAnimation(ANIM_BOMBIN);
        // Index 4 is the armed colour, so the palette needs at least five entries; FinishedScroll
        // uses indices 0 to 3.
        SetColour(m_colours.colours[4]);
    }

    private void HandleGridHasChanged()
    {
        // While any sequence runs, broadcasts are ignored. The exception is the frame in which a
        // ten started, so every counter whose line changed in that step is still checked; a row
        // and a column reaching ten together both start.
        if (IsAnimating() && Time.frameCount != s_frameAnimationStarted)
        {
            return;
        }

        int total = 0;
        // Any grid change disarms the bomb for all counters.
        s_bombActive = false;
        switch (m_direction)
        {
            case Axis.ROW:
                total = m_firstPiece.GetTotal(GridPiece.Direction.LEFT);
                break;
            case Axis.COLUMN:
                total = m_firstPiece.GetTotal(GridPiece.Direction.DOWN);
                break;
        }
        
        // Only exactly 10 clears the line; 11 does not. FTUE.FreezeGameplay can hold back the
        // clear while the display below still updates.
        if (total == 10 && !FTUE.FreezeGameplay())
        {
            AudioManager.Instance.PlayOneShot(AudioClips.TenMadePhase1, (int)SoundChannel.AudioEffects);
            StartCoroutine(MarkDiceForDestruction());
            // StartCoroutine has already run the coroutine up to its first yield, so s_animating
            // is raised before this frame stamp is saved.
            s_frameAnimationStarted = Time.frameCount;
            GameplayEvents.SendTenMadeEvent();
        }

        // Up and down each write to their own text and play their own animation. For example,
        // going from 7 to 4 plays IncrementDown showing 4.
        if (total > m_previousTotal)
        {
            m_upTotal.text = total.ToString();
            m_animator.PlayAnimation(ANIM_INCREMENTUP);
        }
        else if (total < m_previousTotal)
        {
            m_downTotal.text = total.ToString();
            m_animator.PlayAnimation(ANIM_INCREMENTDOWN);
        }
        else
        {
            // When the total is unchanged but the bomb-in animation is showing, it switches back
            // to the plain bubble, since this grid change has just disarmed the bomb.
            if (m_animator.GetCurrentAnim() == ANIM_BOMBIN)
            {
                m_animator.PlayAnimation(ANIM_BUBBLEIN);
            }
        }

        // Stored before FinishedScroll so the display and colour use the new total.
        m_previousTotal = total;
        FinishedScroll();
    }

    private void FinishedScroll()
    {
        m_total.text = m_previousTotal.ToString();

        if (m_colours == null)
        {
            return;
        }

        // The bands are 0-5 to index 0, 6-10 to 1, 11-13 to 2 and 14 or more to 3. For example, a
        // total of 10 is shown in colours[1].
        if (m_previousTotal <= 5)
        {
            SetColour(m_colours.colours[0]);
        }
        else if (m_previousTotal < 11)
        {
            SetColour(m_colours.colours[1]);
        }
        else if (m_previousTotal < 14)
        {
            SetColour(m_colours.colours[2]);
        }
        else
        {
            SetColour(m_colours.colours[3]);
        }
    }

    private void SetColour(Color color)
    {
        m_bubble.color = color;
        m_triangle.color = color;
    }


    private IEnumerator MarkDiceForDestruction()
    {

        ++s_animating;
        // Waits one frame, after the rest of this frame's broadcast handlers have run, before
        // walking the line.
        yield return null;
        GridPiece piece = null;
        switch (m_direction)
        {
            case Axis.ROW:
                // GetLastPiece reaches the far end of the line, and the pieces are animated back
                // towards m_firstPiece: RIGHT for a row, UP for a column.
                piece = m_firstPiece.GetLastPiece(GridPiece.Direction.LEFT);
                // The first pass gives no callback and false. After m_delayForExplosion seconds
                // (0.2 by default), the second pass gives FinishedAnimations and true, so only the
                // second pass reports back.
                piece.PlayAnimations(GridPiece.Direction.RIGHT, null, false);
                AudioManager.Instance.PlayOneShot(AudioClips.TenMadePhase2, (int)SoundChannel.AudioEffects);
                yield return new WaitForSeconds(m_delayForExplosion);
                piece.PlayAnimations(GridPiece.Direction.RIGHT, FinishedAnimations, true);
                break;
            case Axis.COLUMN:                
                piece = m_firstPiece.GetLastPiece(GridPiece.Direction.DOWN);
                piece.PlayAnimations(GridPiece.Direction.UP, null, false);
                AudioManager.Instance.PlayOneShot(AudioClips.TenMadePhase2, (int)SoundChannel.AudioEffects);
                yield return new WaitForSeconds(m_delayForExplosion);
                piece.PlayAnimations(GridPiece.Direction.UP, FinishedAnimations, true);
                break;
        }

    }

    private void FinishedAnimations()
    {
        // Lowers the shared count and rebroadcasts, so every counter recomputes its line after the
        // animations end. A new ten can then start another sequence.
        --s_animating;
        GameplayEvents.SendGridHasChangedEvent();
    }
}
