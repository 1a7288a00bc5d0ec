/*
 * Turns the Screen enum into prefab paths and pushes or replaces screens through the shared
 * ScreenManager. Both path arrays are indexed by the enum value, so their entries must stay in
 * enum order.
 */
using Core.Utils;
using UI;

public static class TensScreenManager
{
    public enum Screen
    {
        START_SCREEN,
        GAMEPLAY_SCREEN,
        SHOP_SCREEN,
		CHALLENGER_SCREEN
    }

    public static string[] ScreenNames =
    {
        "Prefabs/Screens/StartScreen",
        "Prefabs/Screens/GameplayScreen",
        "Prefabs/Screens/ShopScreen",
		"Prefabs/Screens/ChallengeScreen"
    };

	/// <summary>
	/// Non-null entries replace the normal path while the seasonal flag is set; only SHOP_SCREEN
	/// has one.
	/// </summary>
	public static string[] SeasonalScreenNames = 
	{
		null,
		null,
		"Prefabs/Screens/Seasonal/ShopScreenValentines",
		null
	};
	
    public static UI.Screen PushScreen(Screen screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);

        return MonoSingleton<ScreenManager>.Instance.PushScreen(screenName, pushBehind);
    }

    public static UI.Screen ReplaceScreen(Screen screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);

        return MonoSingleton<ScreenManager>.Instance.ReplaceScreen(screenName, pushBehind);
    }

    static string GetScreenName(Screen screen)
    {
        TensServerObjects.TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        
        int screenId = (int)screen;
        // Game settings must be non-null here. For example, SHOP_SCREEN (2) uses the seasonal path
        // when showValentinesPopup is set, while START_SCREEN falls back to its normal path
        // because its entry is null.
        if (gameSettings.showValentinesPopup && SeasonalScreenNames[screenId] != null)
        {
            return SeasonalScreenNames[screenId];
        }

        return ScreenNames[screenId];
    }
}
