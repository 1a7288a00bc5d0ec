namespace Core.Debugging
{
    public class SharedSystems
    {
        /// <summary>
        /// Ids of the framework's systems; a game's own ids start at MAX_SYSTEMS.
        /// </summary>
        public enum Systems
        {
            BOOTSTRAP,
            SCREEN_MANAGER,
            AUDIO_MANAGER,
            TEXT_MANAGER,
            ANALYTICS,
            ADS,
            SERVER,
            SAVE_DATA,
            MARKET,
            FACEBOOK,
            NOTIFICATIONS,
            CROSS_PROMOTION,
            MAX_SYSTEMS = 38
        }
    }
}
