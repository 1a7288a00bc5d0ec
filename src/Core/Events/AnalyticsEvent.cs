namespace Core.Events
{
    /// <summary>
    /// Analytics event names the framework's coin shop sends.
    /// </summary>
    public static class AnalyticsEvent
    {
        public const string BALANCE_PRESSED = "balance_pressed";
        public const string OUT_OF_COINS_POPUP = "out_of_coins_popup";
        public const string WATCH_VIDEO_FOR_COINS = "watch_video_for_coins";
    }
}
