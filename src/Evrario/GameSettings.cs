/*
 * Declares the SDK's fields of the server's game settings document. Each class registers one
 * getter per field name in AddMappings, and each nested settings group is a ServerObjectBase
 * mapped the same way. Fields start as empty groups and zero-length arrays rather than null, and
 * the rating threshold starts at 3.
 */
using System;
using Evrario;

namespace EvrarioObjects
{
    /// <summary>
    /// The SDK's part of the "game" settings document; games derive their own settings from it.
    /// </summary>
    [Serializable]
    public class GameSettings : ServerObjectDocument
    {
        public string abGroup;
        public SubscriptionSettings subscriptionSettings = new SubscriptionSettings();
        public RatingsSettings ratingsSettings = new RatingsSettings();
        public XPSystemSettings xpSystemSettings = new XPSystemSettings();
        public Links links = new Links();
        public PushNotificationInfo[] pushNotificationInfos = new PushNotificationInfo[0];
        public PushNotificationInfo[] inProgressPushNotificationInfos = new PushNotificationInfo[0];

        protected override void AddMappings()
        {
            // base.AddMappings runs first so the document's own fields stay mapped; a derived
            // settings class overriding this must call its base in the same way.
            base.AddMappings();
            // Each mapping pairs the name used in the server document with a getter for the field;
            // here every name matches its field's name.
            AddMapping("abGroup", () => abGroup);
            AddMapping("subscriptionSettings", () => subscriptionSettings);
            AddMapping("ratingsSettings", () => ratingsSettings);
            AddMapping("xpSystemSettings", () => xpSystemSettings);
            AddMapping("links", () => links);
            AddMapping("pushNotificationInfos", () => pushNotificationInfos);
            AddMapping("inProgressPushNotificationInfos", () => inProgressPushNotificationInfos);
        }

        [Serializable]
        public class SubscriptionSettings : ServerObjectBase
        {
            public string productID;
            public bool showGameOverNoAds;

            protected override void AddMappings()
            {
                AddMapping("productID", () => productID);
                AddMapping("showGameOverNoAds", () => showGameOverNoAds);
            }
        }

        /// <summary>
        /// Ratings above the threshold are sent on to the store's review page.
        /// </summary>
        [Serializable]
        public class RatingsSettings : ServerObjectBase
        {
            /// <summary>
            /// This default holds until a mapped value replaces it; with it, only a rating greater
            /// than 3 goes on to the review page.
            /// </summary>
            public int ratingReviewThreshold = 3;

            protected override void AddMappings()
            {
                AddMapping("ratingReviewThreshold", () => ratingReviewThreshold);
            }
        }

        [Serializable]
        public class XPSystemSettings : ServerObjectBase
        {
            public bool watchVideoToEquip;
            public int delayLaterButtonForXLevels;
            public bool twoStageUnlockReroll;

            protected override void AddMappings()
            {
                AddMapping("watchVideoToEquip", () => watchVideoToEquip);
                AddMapping("delayLaterButtonForXLevels", () => delayLaterButtonForXLevels);
                AddMapping("twoStageUnlockReroll", () => twoStageUnlockReroll);
            }
        }

        [Serializable]
        public class Links : ServerObjectBase
        {
            public string shareLink;

            protected override void AddMappings()
            {
                AddMapping("shareLink", () => shareLink);
            }
        }
    }

    /// <summary>
    /// A local notification scheduled when the app is paused: its delay, and text keys for the
    /// title and message.
    /// </summary>
    [Serializable]
    public class PushNotificationInfo : ServerObjectBase
    {
        /// <summary>
        /// Being a long, the delay can exceed what int milliseconds hold, which is about 24.8 days.
        /// </summary>
        public long timeInMilliSeconds;
        public string title;
        public string message;

        protected override void AddMappings()
        {
            AddMapping("timeInMilliSeconds", () => timeInMilliSeconds);
            AddMapping("title", () => title);
            AddMapping("message", () => message);
        }
    }
}
