using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using Evrario.Market;
using Evrario.Utils;
using UnityEngine;

namespace Evrario
{
    /// <summary>
    /// Applies bank and inventory changes on the device at once and keeps each one as a pending
    /// mutation, saved across sessions, until the server has accepted it with the player's wallet
    /// (balances and items). At start the device takes the server's wallet plus what is pending.
    /// </summary>
    public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
    {
        private const string PENDING_KEY = "market_pending_mutations";
        private const string BANK = "bank";
        private const string INVENTORY = "inventory";

        [Serializable]
        private class Mutation
        {
            public string kind;
            public string key;
            public int amount;
            public string reason;
        }

        [Serializable]
        private class MutationList
        {
            public List<Mutation> mutations = new List<Mutation>();
        }

        private MutationList m_pending;
        private int m_sendingCount;

        protected override void Init()
        {
            m_pending = JsonUtility.FromJson<MutationList>(PlayerPrefs.GetString(PENDING_KEY, "{}"));
            RequestSendToServer();

            Request request = new Request()
            {
                method = "GET",
                endpoint = "wallets"
            };
            MonoSingleton<Server>.Instance.QueueRequest(request, null, null, WalletFetched, null, 0, null);
        }

        /// <summary>
        /// Adds a signed amount of a currency, e.g. ("coin", -500, "Purchase tens_dice_pool").
        /// </summary>
        public void DoBankTransaction(string currency, int amount, string reason)
        {
            Add(new Mutation() { kind = BANK, key = currency, amount = amount, reason = reason });
        }

        public void DoInventoryTransaction(string code, int quantity = 1)
        {
            Add(new Mutation() { kind = INVENTORY, key = code, amount = quantity, reason = "Inventory grant" });
        }

        /// <summary>
        /// Sends the pending mutations, which are dropped once the server accepts them; a send
        /// already under way is left to finish first.
        /// </summary>
        public void RequestSendToServer()
        {
            if (m_sendingCount > 0 || m_pending.mutations.Count == 0)
            {
                return;
            }

            m_sendingCount = m_pending.mutations.Count;
            ArrayList mutations = new ArrayList();
            for (int i = 0; i < m_sendingCount; i++)
            {
                Mutation mutation = m_pending.mutations[i];
                Hashtable entry = new Hashtable();
                entry["kind"] = mutation.kind;
                entry["key"] = mutation.key;
                entry["amount"] = mutation.amount;
                entry["reason"] = mutation.reason;
                mutations.Add(entry);
            }

            Request request = new Request()
            {
                method = "PUT",
                endpoint = "wallets"
            };
            // Copies: the wallet as it stands after exactly these mutations.
            request.requestData.args["balances"] = new Hashtable(MonoSingleton<BankManager>.Instance.GetBalances());
            request.requestData.args["inventory"] = new Hashtable(MonoSingleton<InventoryItemManager>.Instance.GetOwned());
            request.requestData.args["mutations"] = mutations;
            MonoSingleton<Server>.Instance.QueueRequest(request, string.Empty, SendFailed, SendSucceeded, null, 0, null);
        }

        /// <summary>
        /// A player with no wallet on the server yet keeps the device's.
        /// </summary>
        private void WalletFetched(ResponseObjectHandler response)
        {
            Hashtable wallet = response.GetHitData(0);
            if (wallet == null)
            {
                return;
            }
            MonoSingleton<BankManager>.Instance.SetBalances((Hashtable)wallet["balances"]);
            MonoSingleton<InventoryItemManager>.Instance.SetOwned((Hashtable)wallet["inventory"]);
            foreach (Mutation mutation in m_pending.mutations)
            {
                Apply(mutation);
            }
            EvrarioEvents.SendBankFetchedEvent();
        }

        private void SendSucceeded(ResponseObjectHandler response)
        {
            m_pending.mutations.RemoveRange(0, m_sendingCount);
            m_sendingCount = 0;
            SavePending();
        }

        private void SendFailed(Hashtable error)
        {
            m_sendingCount = 0;
        }

        private void Add(Mutation mutation)
        {
            Apply(mutation);
            m_pending.mutations.Add(mutation);
            SavePending();
        }

        private void Apply(Mutation mutation)
        {
            if (mutation.kind == BANK)
            {
                MonoSingleton<BankManager>.Instance.ApplyTransaction(mutation.key, mutation.amount);
            }
            else
            {
                MonoSingleton<InventoryItemManager>.Instance.ApplyTransaction(mutation.key, mutation.amount);
            }
        }

        private void SavePending()
        {
            PlayerPrefs.SetString(PENDING_KEY, JsonUtility.ToJson(m_pending));
            PlayerPrefs.Save();
        }
    }
}
