/*
 * Game-specific rate-app manager reached through the shared RateAppManager singleton. It raises
 * the static ShowRateApp event only when the app is not yet reviewed and no popup is open. It
 * gates TryShowNativeReview behind remote settings: in-game rating must be enabled, and the
 * dice-placed or games-finished count must reach its configured threshold.
 */
using Core.Analytics;
using Core.Utils;

public class TensRateAppManager : RateAppManager
{
    private const string MIN_IOS_VERSION_FOR_NATIVE_RATING = "10.3";

    /// <summary>
    /// Fetches the shared singleton typed as this subclass; the new modifier hides the base
    /// Instance.
    /// </summary>
    new static public TensRateAppManager Instance { get { return MonoSingleton<RateAppManager>.GetTypedInstance<TensRateAppManager>(); } }

	public class TensRateAppManagerEvents
	{
		public delegate void RateAppDelegate();
		public static event RateAppDelegate ShowRateApp;

		public static void SendShowRateApp()
		{
			// With no subscribers, raising the event does nothing.
			if (ShowRateApp != null) 
			{
				ShowRateApp.Invoke();
			}
		}
	}

	override public void SendShowRateAppEvent()
    {
        if(!MonoSingleton<RateAppManager>.Instance.IsAppReviewed() && !PopupBase.IsTherePopupActive())
        {
            TensRateAppManagerEvents.SendShowRateApp();
        }
    }

    private void TryShowNativeReview()
	{
	}

    public void TryShowNativeXDicePlaced(int dicePlaced)
    {
        var settings = TensGameSettingsManager.Instance.GetGameSettings();
        // For example, a threshold of 50 with 50 dice placed passes, because the comparison is at
        // least, not greater.
        if (settings != null && settings.iOSIngameRatingSettings != null && settings.iOSIngameRatingSettings.enabled && 
			dicePlaced >= settings.iOSIngameRatingSettings.showAfterNumberOfDicePlaced)
        {
			Instance.TryShowNativeReview();
        }
    }

    public void TryShowNativeXGames()
    {
        int gamesPlayed = GamePlaySaveManager.GetInt("games_played", 0);
        var settings = TensGameSettingsManager.Instance.GetGameSettings();
        // The games count comes from gameplay save data, defaulting to 0, so with a positive
        // threshold and no saved count nothing is tried.
        if (settings != null && settings.iOSIngameRatingSettings != null && settings.iOSIngameRatingSettings.enabled && 
			gamesPlayed >= settings.iOSIngameRatingSettings.showAfterNumberOfGamesFinished)
        {
			Instance.TryShowNativeReview();
        }
    }
}
