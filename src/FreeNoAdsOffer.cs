/*
 * Shows the number of free ad-free days in a text field and can play the out-of-lives attract
 * animation on the object's Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreeNoAdsOffer : MonoBehaviour
{
    [SerializeField]
    private Text m_daysField;

    private const string OUT_OF_LIFES_ANIM_NAME = "RemoveAdsAttractLoopLives";

    public void Init(int days)
    {
        m_daysField.text = days.ToString();
    }

    public void PlayOutOfLifesAnim()
    {
        Animator animator = GetComponent<Animator>();
        animator.Play(OUT_OF_LIFES_ANIM_NAME);
    }
}
