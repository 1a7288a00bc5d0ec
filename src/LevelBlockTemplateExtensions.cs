/*
 * Turns the string fields of a server level block template into game values: an Effect instance
 * from the effect name and a GridPiece.Direction from the direction name. Both switches match
 * exact, case-sensitive strings.
 */
using UnityEngine;

public static class LevelBlockTemplateExtensions
{
    public static Effect CreateEffect(this TensServerObjects.LevelBlockTemplate template)
    {
        // Unrecognised names, including null, give null, so callers must check the result. Only
        // blocker and shifter receive the template.
        switch (template.effect)
        {
            case "blocker":
                return new BlockerEffect(template);
            case "re_roll":
                return new RerollEffect();
            case "shifter":
                return new ShifterEffect(template);
            // The name death maps to BurnEffect.
            case "death":
                return new BurnEffect();
            case "warp":
                return new WarpEffect();
            default:
                return null;
        }
    }

    public static GridPiece.Direction GetDirection(this TensServerObjects.LevelBlockTemplate template)
    {
        // Any other string, such as "Up" or null, gives NONE.
        switch (template.direction)
        {
            case "up":
                return GridPiece.Direction.UP;
            case "down":
                return GridPiece.Direction.DOWN;
            case "left":
                return GridPiece.Direction.LEFT;
            case "right":
                return GridPiece.Direction.RIGHT;
            default:
                return GridPiece.Direction.NONE;
        }
    }
}
