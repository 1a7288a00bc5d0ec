using System;
using EvrarioObjects;

namespace Evrario.Utils
{
    /// <summary>
    /// Events of the SDK: new settings, a new player, a fetched bank.
    /// </summary>
    public static class EvrarioEvents
    {
        public static event Action GameSettingsUpdated;
        public static event Action<Player> NewPlayer;
        public static event Action BankFetched;

        public static void SendGameSettingsUpdatedEvent()
        {
            if (GameSettingsUpdated != null)
            {
                GameSettingsUpdated();
            }
        }

        public static void SendNewPlayerEvent(Player player)
        {
            if (NewPlayer != null)
            {
                NewPlayer(player);
            }
        }

        /// <summary>Nothing in the game follows a swapped account, so the event goes nowhere.</summary>
        public static void SendPlayerSwappedAccountEvent(Player player)
        {
        }

        public static void SendBankFetchedEvent()
        {
            if (BankFetched != null)
            {
                BankFetched();
            }
        }
    }
}
