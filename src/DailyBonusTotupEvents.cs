/*
 * Exposes a parameterless method that forwards to the rolling balance's RevealNewTotal, so the
 * reveal can be fired from a component event.
 */
using UnityEngine;
using Core.Utils;

public class DailyBonusTotupEvents : BaseBehaviour
{
#pragma warning disable 0649
    [SerializeField] DailyBonusRollingBalance m_rollingBalance;
#pragma warning restore 0649

    public void UpdateBalance()
    {
        m_rollingBalance.RevealNewTotal();
    }
}
