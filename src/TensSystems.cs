using UnityEngine;

public class TensSystems
{
    /// <summary>
    /// The values follow on from the shared system ids, which end at
    /// SharedSystems.Systems.MAX_SYSTEMS. MAX_SYSTEMS comes out as 46, one past the last entry.
    /// </summary>
    public enum Systems
    {
        TENS_SERVER = (int)Core.Debugging.SharedSystems.Systems.MAX_SYSTEMS,
        MENU_MEDIATOR = 39,
        RATE_APP_MANAGER = 40,
        GAME_SETTINGS = 41,
        LEVEL_MANAGER = 42,
        ADVENTURE_SERVER = 43,
        FACEBOOK_LOGIN = 44,
        THEME_MANAGER = 45,
        MAX_SYSTEMS
    }
}
