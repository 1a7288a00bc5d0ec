/*
 * Static hub for two app-wide events. Each Send method raises its event only when a handler is
 * subscribed.
 */
using UnityEngine;

namespace Tens
{
    public class GeneralEvents
    {
        /// <summary>
        /// A separate delegate type from GameplayEvents.GameEvent, although both take no arguments.
        /// </summary>
        public delegate void GameEvent();

        public static event GameEvent LifeReplenished;
        public static event GameEvent SpecialOfferAvailable;

        public static void SendLifeReplenishedEvent()
        {
            if (LifeReplenished != null)
            {
                LifeReplenished();
            }
        }

        public static void SendSpecialOfferAvailableEvent()
        {
            if (SpecialOfferAvailable != null)
            {
                SpecialOfferAvailable();
            }
        }
    }
}
