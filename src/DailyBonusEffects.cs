/*
 * Relays the ends of the daily bonus intro and outro effect animations to the popup, which starts
 * its outro or ends the sequence.
 */
using Core.Utils;

public class DailyBonusEffects : BaseBehaviour 
{
    [UnityEngine.SerializeField]
    private PopupDailyBonus m_popupDailyBonus;
    
    public void OnEndOfIntroEffectAnim()
    {
        m_popupDailyBonus.PlayBonusSequenceOutro();
    }
    
    public void OnEndOfOutroEffectAnim()
    {
        m_popupDailyBonus.BonusSequenceEnd();
    }
}
