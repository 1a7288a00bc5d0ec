/*
 * Rolling digit display for the daily bonus balance. AddNumber or MultNumber stages a new total
 * from the number currently shown, and RevealNewTotal passes it to ShowNumber. ShowNumber writes
 * the old and new numbers into the outgoing and incoming digit rows and plays the animator state
 * named after their digit counts.
 */
using Core.Utils;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DailyBonusRollingBalance : BaseBehaviour
{
    private const int MAX_DIGITS = 4;

    [SerializeField]
    private Text [] m_incomingDigits;

    [SerializeField]
    private Text [] m_outgoingDigits;

    [SerializeField]
    private Animator m_animator;

    private int m_currentlyDisplayedNumber;
    private int m_nextNumber;

    protected override void OnEnable()
    {
        m_currentlyDisplayedNumber = 0;
    }

    private int NumDigits(int n)
    {
        return n.ToString().Length;
    }

    public void AddNumber(int n)
    {
        // Both staging methods start from the displayed number, so calling them twice before
        // RevealNewTotal keeps only the second result.
        m_nextNumber = m_currentlyDisplayedNumber + n;
    }

    public void MultNumber(int n)
    {
        m_nextNumber = m_currentlyDisplayedNumber * n;
    }

    public int Total()
    {
        return m_currentlyDisplayedNumber;
    }

    public void RevealNewTotal()
    {
        ShowNumber(m_nextNumber);
    }

    public void ShowNumber(int n)
    {
        int numDigitsCurrent = NumDigits(m_currentlyDisplayedNumber);
        int numDigitsNext = NumDigits(n);

        SetDigits(m_outgoingDigits, m_currentlyDisplayedNumber);
        SetDigits(m_incomingDigits, n);

        // Numbers longer than four characters still have their digits written but play no
        // animation; for example, going from 95 to 190 plays "Balance2to3".
        if (numDigitsCurrent > 0 &&  
            numDigitsCurrent <= MAX_DIGITS &&
            numDigitsNext > 0 &&
            numDigitsNext <= MAX_DIGITS)
        {
            // e.g Balance1to2  = spin from 1-digit to 2-digits
            string animName = "Balance" + numDigitsCurrent + "to" + numDigitsNext;
            m_animator.Play(animName);
        }

        m_currentlyDisplayedNumber = n;        
    }

    private void SetDigits(Text[] digits, int n)
    {
        string s = n.ToString();
        int ndigits = s.Length;
        // Fills the slots from the units digit up, so each array needs at least four entries. For
        // example, 305 gives slots 0 to 3 the values "5", "0", "3" and empty.
        for (int i = 0; i < MAX_DIGITS; i++)
        {
            if (i >= ndigits)
                digits[i].text = string.Empty;
            else
                digits[i].text = s[ndigits - 1 - i].ToString();
        }
    }
}
