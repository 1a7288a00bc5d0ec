/*
 * Binds the subscription manager to its game-specific typed singleton and turns the client-side
 * subscription switch on.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using EvrarioObjects;
using Core.Localisation;
using Core.Store;
using Core.Facebook;
using Evrario.Market;
using TensServerObjects;
using Evrario;

public class TensSubscriptionManager : SubscriptionManager
{
	public new static TensSubscriptionManager Instance
	{
		get
		{
			return GetTypedInstance<TensSubscriptionManager>();
		}
	}

	/// <summary>
	/// Always returns true, so this client switch never turns subscriptions off by itself.
	/// </summary>
	protected override bool SubscriptionEnabledClientSwitch()
	{
		return true;
	}
}
