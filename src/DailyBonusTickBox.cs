/*
 * Drives one day cell of a daily bonus calendar. Callers toggle which child objects are visible:
 * tick or day number, dice or absent-dice image, the today and tomorrow groups, and the today
 * indicator. They also fill in the day and coin texts and trigger the highlight animation with its
 * sound. Each setter writes straight to serialized scene references, so later calls simply
 * overwrite earlier ones. The today and tomorrow groups can optionally be reparented a few frames
 * after activation so they leave the scroll view's hierarchy.
 */
using UnityEngine;
using System.Collections;
using Core.Utils;
using Core.Audio;
using Core.Localisation;
using UnityEngine.UI;

public class DailyBonusTickBox : BaseBehaviour
{
#pragma warning disable 0649
    [SerializeField] private GameObject m_tick;
    [SerializeField] private Text m_dayNumberText;
    [SerializeField] private Text m_bonusText;
    [SerializeField] private GameObject m_diceContainer;
    [SerializeField] Image m_diceImage;
    [SerializeField] private GameObject m_absentDiceImage;
    [SerializeField] private GameObject m_todayGroup;
    [SerializeField] private GameObject m_tomorrowGroup;
    [SerializeField] private GameObject m_coinValueGroup;
    [SerializeField] private GameObject m_calendarDayGroup;
    [SerializeField] private GameObject m_todayIndicator;
#pragma warning restore 0649

    private const string HIGHLIGHT_DAY_ANIM = "CalendarHighlight";

    public void EnableTick(bool enable)
    {
        // The tick and the calendar day group are mutually exclusive: showing one hides the other.
        m_tick.SetActive(enable);
        m_calendarDayGroup.SetActive(!enable);
    }

    public void SetDayNumber(string text)
    {
        m_dayNumberText.text = text;
    }

    public void SetBonus(int bonus)
    {
        // A zero bonus hides the coin group and clears the text instead of showing "0".
        if (bonus == 0)
        {
            m_coinValueGroup.SetActive(false);
            m_bonusText.text = string.Empty;
        }
        else
        {
            m_coinValueGroup.SetActive(true);

            m_bonusText.text = bonus.ToString();

            // Values above 999 are shown in thousands, because the trailing comma in "#,##0,.#"
            // divides by 1000. For example, 12500 becomes "12.5" in a culture that uses '.' as its
            // decimal separator, and is then inserted into the localised format string.
            if (bonus > 999)
            {
                m_bonusText.text = string.Format(TextManager.Get("Coins.FiveDigitsFormat"), bonus.ToString("#,##0,.#"));
            }
            else
            {
                m_bonusText.text = bonus.ToString();
            }
        }
    }

    public void ShowBonusDice(bool enable)
    {
        m_diceContainer.SetActive(enable);
        m_absentDiceImage.SetActive(!enable);
    }

    public void EnableTodayGroup(bool enable, bool pullOutOfMask = false)
    {
        // The null check lets cells without a today group ignore the toggle.
        if (m_todayGroup != null)
        {
            m_todayGroup.SetActive(enable);
        }

        if(enable && pullOutOfMask)
        {
            StartCoroutine(BringDayGroupOutOfMask(m_todayGroup));
        }
    }

    public void EnableTomorrowGroup(bool enable, bool pullOutOfMask = false)
    {
        if (m_tomorrowGroup != null)
        {
            m_tomorrowGroup.SetActive(enable);
        }

        if(enable && pullOutOfMask)
        {
            StartCoroutine(BringDayGroupOutOfMask(m_tomorrowGroup));
        }
    }

    /// <summary>
    /// The three yielded frames delay the reparent until after the frame in which the group was
    /// activated.
    /// </summary>
    IEnumerator BringDayGroupOutOfMask(GameObject group)
    {
        yield return null;
        yield return null;
        yield return null;

        // Get Scroll view 
        GameObject scrollViewArea = transform.parent.parent.gameObject;

        // The group becomes a sibling of the scroll view area, outside its masked hierarchy.
        // Setting transform.parent keeps the world position, so the group stays where it was
        // drawn.
        group.transform.parent = scrollViewArea.transform.parent;
    }

    public void EnableTodayIndicator(bool enable)
    {
        m_todayIndicator.SetActive(enable);
    }

    public void SetDiceTexture(Sprite sprite)
    {
        m_diceImage.sprite = sprite;
    }

    public void AnimateTick()
    {
        Animator anim = GetComponent<Animator>();
        // The Animator is enabled before playing, so the highlight works even when the Animator
        // starts disabled.
        anim.enabled = true;
        anim.Play(HIGHLIGHT_DAY_ANIM); 

        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusHighlightToday, 2, 1f);
    }

    /// <summary>
    /// Plays the same highlight clip and sound as AnimateTick.
    /// </summary>
    public void AnimateDice()
    {
        Animator anim = GetComponent<Animator>();
        anim.enabled = true;
        anim.Play(HIGHLIGHT_DAY_ANIM);

        AudioManager.Instance.PlayOneShot(AudioClips.DailyBonusHighlightToday, 2, 1f);
    }
}
