using System.Collections.Generic;
using Core.Utils;

namespace Core.Analytics
{
    /// <summary>
    /// Watches the milestones the game reports and asks for the rate-the-app prompt when one is
    /// reached: at a trigger's first count, then every RATE_APP_REPEAT counts after it.
    /// </summary>
    public class MenuObserver : MonoSingleton<MenuObserver>
    {
        public enum Triggers
        {
            TIMES_HIGHSCORE_BEATEN,
            COMPLETED_CHALLENGE
        }

        private const int RATE_APP_REPEAT = 10;

        private static readonly Dictionary<Triggers, int> RATE_APP_FIRST_COUNT = new Dictionary<Triggers, int>
        {
            { Triggers.TIMES_HIGHSCORE_BEATEN, 3 },
            { Triggers.COMPLETED_CHALLENGE, 5 }
        };

        /// <summary>
        /// count is how many times the trigger has happened so far, this time included.
        /// </summary>
        public void FireTrigger(Triggers trigger, int count)
        {
            int first = RATE_APP_FIRST_COUNT[trigger];
            if (count >= first && (count - first) % RATE_APP_REPEAT == 0)
            {
                MonoSingleton<RateAppManager>.Instance.SendShowRateAppEvent();
            }
        }
    }
}
