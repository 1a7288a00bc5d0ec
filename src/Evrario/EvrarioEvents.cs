using System;
using EvrarioObjects;

namespace Evrario.Utils
{
    /// <summary>
    /// Events of the SDK: new settings, a new or swapped player, a fetched bank.
    /// </summary>
    public static class EvrarioEvents
    {
        public static event Action GameSettingsUpdated;
        public static event Action<Player> NewPlayer;
        public static event Action<Player> PlayerSwappedAccount;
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

        public static void SendPlayerSwappedAccountEvent(Player player)
        {
            if (PlayerSwappedAccount != null)
            {
                PlayerSwappedAccount(player);
            }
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
