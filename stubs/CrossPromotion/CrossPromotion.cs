// Stand-in for the cross-promotion service (CrossPromotionManager, CrossPromotionAmbient, CrossPromotionInterstitialPopup, CrossPromotionBanner, CrossPromotion.VisualDependency): there are no other games to promote, so nothing is shown; each request is logged.
using System.Collections.Generic;
using Core.Utils;
using UnityEngine;

namespace CrossPromotion
{
    /// <summary>
    /// An object whose active state would follow a shown promotion.
    /// </summary>
    public class VisualDependency
    {
        public VisualDependency(bool activeWhileShown, GameObject target)
        {
        }
    }
}

namespace Core.Ads
{
    public class CrossPromotionManager : MonoSingleton<CrossPromotionManager>
    {
        public bool CanShowCrossPromotionAtLocation(string location)
        {
            Debug.Log("CrossPromotion: nothing to promote at " + location);
            return false;
        }
    }

    /// <summary>
    /// A promotion slot inside a screen; it stays empty.
    /// </summary>
    public class CrossPromotionAmbient : MonoBehaviour
    {
        public void Init(string location, string analyticsName, List<CrossPromotion.VisualDependency> visualDependencies = null)
        {
            Debug.Log("CrossPromotion: slot " + analyticsName + " at " + location + " left empty");
        }
    }

    public static class CrossPromotionInterstitialPopup
    {
        private static string s_bootLocation;

        public static void ConfigureCrossPromotionAds(string interstitialLocation, string bootLocation)
        {
            s_bootLocation = bootLocation;
            Debug.Log("CrossPromotion: interstitials at " + interstitialLocation + " and " + bootLocation + " left empty");
        }

        public static void TryShowBootPromotionInterstitial()
        {
            Debug.Log("CrossPromotion: no boot interstitial at " + s_bootLocation);
        }
    }

    public static class CrossPromotionBanner
    {
        public static void ConfigureCrossPromotionBannerAds(string bannerLocation)
        {
            Debug.Log("CrossPromotion: banner at " + bannerLocation + " left empty");
        }
    }
}
