// Stand-in for the app store (UnityEngine.Purchasing): every purchase answers unpaid (the user
// cancelled) and a restore finds nothing.
using System;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    /// <summary>
    /// The store's purchase and restore calls; answers arrive at once.
    /// </summary>
    public static class StoreController
    {
        /// <summary>
        /// Charges for the store product; onPurchased would receive the receipt. The stand-in's
        /// user always cancels.
        /// </summary>
        public static void InitiatePurchase(string productId, Action<string> onPurchased, Action<PurchaseFailureReason> onFailed)
        {
            Debug.Log("App store: purchase of " + productId + " cancelled by the user");
            onFailed(PurchaseFailureReason.UserCancelled);
        }

        /// <summary>
        /// Answers whether the restore ran and the store product ids that it restored: none here.
        /// </summary>
        public static void RestoreTransactions(Action<bool, string[]> onRestored)
        {
            Debug.Log("App store: restore found no purchases");
            onRestored(true, new string[0]);
        }
    }
}
