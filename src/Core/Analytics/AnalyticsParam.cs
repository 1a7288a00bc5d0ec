namespace Core.Analytics
{
    /// <summary>
    /// Analytics parameter names shared by the framework's events.
    /// </summary>
    public static class AnalyticsParam
    {
        public const string LOCATION = "location";
        public const string CAUSE = "cause";
        public const string AMOUNT = "amount";
    }
}
