// Stand-in for the ad network's events (Core.Events.AdEvents), raised by the AdsManager stand-in.
namespace Core.Events
{
    public static class AdEvents
    {
        public delegate void AdStartedShowHandler();
        public delegate void RewardAdAvailabilityHandler(bool available);

        public static event AdStartedShowHandler AdStartedShow;
        public static event RewardAdAvailabilityHandler RewardAdAvailability;

        public static void SendAdStartedShow()
        {
            if (AdStartedShow != null)
            {
                AdStartedShow();
            }
        }

        public static void SendRewardAdAvailability(bool available)
        {
            if (RewardAdAvailability != null)
            {
                RewardAdAvailability(available);
            }
        }
    }
}
