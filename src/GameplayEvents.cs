/*
 * Static event hub for gameplay. Each Send method invokes its event only when a handler is
 * attached, so senders need no check of their own. Handlers run synchronously, in the order they
 * subscribed; one that throws stops the rest, and the exception reaches the sender. Because the
 * events are static, subscribers stay referenced until they unsubscribe, as Counter does in
 * OnDestroy. A handler may call another Send method, and the nested event runs to completion
 * before the outer call returns.
 */
using UnityEngine;

public class GameplayEvents
{
    public delegate void GameEvent();
    public delegate void GameScoreEvent(int score);
    public delegate void RotateTutorialEvent(Vector2Int gridPos);

    public delegate void EffectPressedEvent(string effect);
    public delegate void SaveEvent(int undoLevel);
    /// <summary>
    /// The arguments are passed in the order coins, cost, dice, and SendTrayShuffledEvent keeps
    /// that order.
    /// </summary>
    public delegate void ShuffleEvent(bool coins, int cost, int dice);
    public delegate void GameOverEvent(bool triggerUI, ScoreBar.GameoverLocation location);

    /// <summary>
    /// Counter both listens to this event and raises it from FinishedAnimations, so a broadcast can
    /// lead to further broadcasts while tens keep forming.
    /// </summary>
    public static event GameEvent GridHasChanged;
    public static event GameEvent TurnStarted;
    public static event GameEvent DicePickedUp;
    public static event GameEvent DiceDroppedbackToTray;
    /// <summary>
    /// Arms the bomb on every subscribed Counter; the next GridHasChanged disarms it.
    /// </summary>
    public static event GameEvent ActivateBomb;
    public static event GameEvent ActivateCentreBomb;
    public static event GameEvent TenMade;
    public static event GameEvent TurnComplete;
    public static event GameEvent StartProcessCombos;
    public static event GameScoreEvent AddToScore;
    public static event RotateTutorialEvent RotateTutorialTriggered;
    public static event GameEvent PieceRotated;

    public static event GameOverEvent GameOver;
    public static event GameEvent Restart;
    public static event GameEvent NoMovesLeft;

    public static event EffectPressedEvent EffectPressed;
    /// <summary>
    /// Undo and Save share the SaveEvent delegate type, and each passes an undo level to its
    /// handlers.
    /// </summary>
    public static event SaveEvent Undo;
    public static event ShuffleEvent TrayShuffled;
    public static event SaveEvent Save;

    public static void SendGridHasChangedEvent()
    {
        // A null field means no subscribers, and invoking a null delegate would throw a
        // NullReferenceException.
        if (GridHasChanged != null)
        {
            GridHasChanged();
        }
    }

    public static void SendTurnStartEvent()
    {
        if (TurnStarted != null)
        {
            TurnStarted();
        }
    }

    public static void SendDicePickedUpEvent()
    {
        if (DicePickedUp != null)
        {
            DicePickedUp();
        }
    }

    public static void SendDiceDroppedbackToTrayEvent()
    {
        if (DiceDroppedbackToTray != null)
        {
            DiceDroppedbackToTray();
        }
    }

    public static void SendActivateBombEvent()
    {
        if (ActivateBomb != null)
        {
            ActivateBomb();
        }
    }

    public static void SendActivateCentreBombEvent()
    {
        if (ActivateCentreBomb != null)
        {
            ActivateCentreBomb();
        }
    }
    
    public static void SendTenMadeEvent()
    {
        if (TenMade != null)
        {
            TenMade();
        }
    }

    public static void SendTurnCompleteEvent()
    {
        if (TurnComplete != null)
        {
            TurnComplete();
        }
    }

    public static void SendStartProcessCombosEvent()
    {
        if (StartProcessCombos != null)
        {
            StartProcessCombos();
        }
    }

    public static void SendAddToScoreEvent(int score)
    {
        if(AddToScore != null)
        {
            AddToScore(score);
        }
    }

    public static void SendTriggerRotateTutorialEvent(Vector2Int gridPos)
    {
        if (RotateTutorialTriggered != null)
        {
            RotateTutorialTriggered(gridPos);
        }
    }

    public static void SendPieceRotatedEvent()
    {
        if (PieceRotated != null)
        {
            PieceRotated();
        }
    }

    /// <summary>
    /// Both arguments pass straight through, so each handler decides for itself what triggerUI and
    /// location mean.
    /// </summary>
    public static void SendGameOverEvent(bool triggerUI, ScoreBar.GameoverLocation location)
    {
        if (GameOver != null)
        {
            GameOver(triggerUI, location);
        }
    }

    public static void SendRestartEvent()
    {
        if (Restart != null)
        {
            Restart();
        }
    }

    public static void SendEffectPressedEvent(string effect)
    {
        if (EffectPressed != null)
        {
            EffectPressed(effect);
        }
    }

    public static void SendUndoEvent(int undoLevel)
    {
        if(Undo != null)
        {
            Undo(undoLevel);
        }
    }

    public static void SendTrayShuffledEvent(bool coins, int cost, int dice)
    {
        if(TrayShuffled != null)
        {
            TrayShuffled(coins, cost, dice);
        }
    }

    /// <summary>
    /// Same pattern as the other Send methods: a null check, then one synchronous call to every
    /// subscribed handler with undoLevel.
    /// </summary>
    public static void SendSaveEvent(int undoLevel)
    {
        if(Save != null)
        {
            Save(undoLevel);
        }
    }

    public static void SendNoMovesLeftEvent()
    {
        if (NoMovesLeft != null)
        {
            NoMovesLeft();
        }
    }
}
