/*
 * Coin sprite that plays one named animation through the UIAnimator on the same object and reports
 * back to its owner. PlayMoveAnim and PlayPurchaseAnim each pick one of six animation variants at
 * random, while PlayDropAnim always uses the single drop clip. Init must be called first to
 * register the callback that CoinArrivesAtDestination hands the coin to.
 */
using System;
using UI;
using UnityEngine;

public class Coin : MonoBehaviour
{
    private const string ANIM_COINMOVE01 = "CoinMove01";
    private const string ANIM_COINMOVE02 = "CoinMove02";
    private const string ANIM_COINMOVE03 = "CoinMove03";
    private const string ANIM_COINMOVE04 = "CoinMove04";
    private const string ANIM_COINMOVE05 = "CoinMove05";
    private const string ANIM_COINMOVE06 = "CoinMove06";
    private const string ANIM_COINPURCHASEDMOVE01 = "CoinPurchasedMove01";
    private const string ANIM_COINPURCHASEDMOVE02 = "CoinPurchasedMove02";
    private const string ANIM_COINPURCHASEDMOVE03 = "CoinPurchasedMove03";
    private const string ANIM_COINPURCHASEDMOVE04 = "CoinPurchasedMove04";
    private const string ANIM_COINPURCHASEDMOVE05 = "CoinPurchasedMove05";
    private const string ANIM_COINPURCHASEDMOVE06 = "CoinPurchasedMove06";
    private const string ANIM_COINSPENDDROP02 = "CoinSpendDrop02";  
    
    private Action<Coin> m_callback;

    private static string[] s_animsMove = { 
        ANIM_COINMOVE01, 
        ANIM_COINMOVE02, 
        ANIM_COINMOVE03, 
        ANIM_COINMOVE04, 
        ANIM_COINMOVE05, 
        ANIM_COINMOVE06 
    };

    private static string[] s_purchaseAnim = { 
        ANIM_COINPURCHASEDMOVE01, 
        ANIM_COINPURCHASEDMOVE02, 
        ANIM_COINPURCHASEDMOVE03, 
        ANIM_COINPURCHASEDMOVE04, 
        ANIM_COINPURCHASEDMOVE05, 
        ANIM_COINPURCHASEDMOVE06 
    };

    private UIAnimator m_coinAnim;

    private void Awake()
    {
        // Cached once here; PlayAnim uses it, so the coin object needs a UIAnimator component.
        m_coinAnim = GetComponent<UIAnimator>();
    }

    public void Init (Action<Coin> callback)
    {
        m_callback = callback;
    }

    public void PlayDropAnim()
    {
        PlayAnim(ANIM_COINSPENDDROP02);
    }

    public void PlayMoveAnim()
    {
        PlayAnimArray(s_animsMove);
    }

    public void PlayPurchaseAnim()
    {
        PlayAnimArray(s_purchaseAnim);
    }

    private void PlayAnimArray( string[] animArray )
    {
        // Integer Random.Range excludes its upper bound, giving indices 0 to 5 for the six-entry
        // arrays.
        string anim = animArray[UnityEngine.Random.Range(0, s_animsMove.Length)];
        PlayAnim(anim);
    }

    private void PlayAnim(string anim)
    {
        m_coinAnim.PlayAnimation(anim, CoinAnimFinished);
    }

    private void CoinAnimFinished()
    {
    }

    /// <summary>
    /// Passes this coin to the callback set by Init, or does nothing if none was set; CoinWidget
    /// registers SingleCoinAnimFinished here to take the coin back into its pool.
    /// </summary>
    private void CoinArrivesAtDestination()
    {
        if(m_callback != null)
        {
            m_callback(this);
        }
    }
}
