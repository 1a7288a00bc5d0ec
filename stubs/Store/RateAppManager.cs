// Stand-in for the framework's app-store rating service (Core.Analytics.RateAppManager): opening the store's rate page is logged, and the player's answers are kept in PlayerPrefs.
using Core.Utils;
using UnityEngine;

namespace Core.Analytics
{
    public class RateAppManager : MonoSingleton<RateAppManager>
    {
        private const string APP_REVIEWED_KEY = "rate_app_reviewed";
        private const string RATED_POSITIVE_NOT_NOW_KEY = "rate_app_positive_not_now";

        /// <summary>
        /// Opens the store's page for this app; the app then counts as reviewed.
        /// </summary>
        public void GoToRateUsPage()
        {
            Debug.Log("RateApp: store rate page opened");
            PlayerPrefs.SetInt(APP_REVIEWED_KEY, 1);
            PlayerPrefs.Save();
        }

        public bool IsAppReviewed()
        {
            return PlayerPrefs.GetInt(APP_REVIEWED_KEY, 0) == 1;
        }

        /// <summary>
        /// The player liked the app but put off the store review.
        /// </summary>
        public void SetAppRatedPositiveNotNow()
        {
            PlayerPrefs.SetInt(RATED_POSITIVE_NOT_NOW_KEY, 1);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Asks for the rating prompt; the game decides in its override whether and how to show it.
        /// </summary>
        public virtual void SendShowRateAppEvent()
        {
            Debug.Log("RateApp: rating prompt asked for");
        }
    }
}
