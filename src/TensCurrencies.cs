/*
 * Holds the currency id used for coin balances and bank transactions.
 */
using UnityEngine;

public class TensCurrencies 
{
	public const string CURRENCY_COINS = "coin";
}
