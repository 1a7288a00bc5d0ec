using System;
using System.Collections;
using Core.Utils;
using Evrario.CustomObjectSerializer;
using UnityEngine;

namespace Evrario.Market
{
    /// <summary>
    /// The player's currency balances, kept on the device; MutationHistoryManager changes them and
    /// sends them to the server.
    /// </summary>
    public class BankManager : MonoSingleton<BankManager>
    {
        private const string BALANCES_KEY = "market_bank";

        private Hashtable m_balances;

        protected override void Init()
        {
            m_balances = HashtableJson.ParseObject(PlayerPrefs.GetString(BALANCES_KEY, "{}"));
        }

        public int GetCurrencyBalance(string currency)
        {
            return m_balances.ContainsKey(currency) ? Convert.ToInt32(m_balances[currency]) : 0;
        }

        /// <summary>
        /// Adds a signed amount; the balance never goes below zero.
        /// </summary>
        public void ApplyTransaction(string currency, int amount)
        {
            int balance = Math.Max(0, GetCurrencyBalance(currency) + amount);
            m_balances[currency] = balance;
            SetBalances(m_balances);
            CurrencyEvents.SendEventCurrencyUpdate(balance);
        }

        /// <summary>
        /// Currency key to balance.
        /// </summary>
        public Hashtable GetBalances()
        {
            return m_balances;
        }

        public void SetBalances(Hashtable balances)
        {
            m_balances = balances;
            PlayerPrefs.SetString(BALANCES_KEY, HashtableJson.ToJson(balances));
            PlayerPrefs.Save();
        }
    }
}
