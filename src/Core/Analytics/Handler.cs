using GameAnalyticsSDK;

namespace Core.Analytics
{
    public static class Handler
    {
        /// <summary>
        /// Ties the events sent from now on to the signed-in player.
        /// </summary>
        public static void Initialize(string playerId)
        {
            GameAnalytics.SetCustomId(playerId);
        }
    }
}
