/*
 * General yes/no confirmation popup. Init and the two option methods return the popup so they can
 * be chained after it is created. Each button plays a sound and reports YES or NO through
 * m_callback, then closes unless NotAutoClose was called, leaving the caller to close it.
 */
using Core.Audio;
using Core.Localisation;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PopupYesNo : PopupBase
{
    public const int YES = 0;
    public const int NO = 1;

    public const string PREFAB_NAME = "Prefabs/PopUps/PopupYesNo";

    [SerializeField]
    private Text m_title;

    [SerializeField]
    private Text m_body;

    [SerializeField]
    private Text m_confirm;

    [SerializeField]
    private Text m_cancel;

    [SerializeField]
    private GameObject m_yesButton;

	[SerializeField]
	private GameObject m_noButton;

    /// <summary>
    /// This defaults to true, so a button press closes the popup unless NotAutoClose switched it
    /// off.
    /// </summary>
    private bool m_autoClose = true; 

    public PopupYesNo Init(string title, string body, string confirm = null, string cancel = null)
    {
        m_title.text = title;
        m_body.text = body;
        // A null or empty label falls back to the localised "Yes" or "No" text. Passing only the
        // title and body gives the standard wording.
        m_confirm.text = string.IsNullOrEmpty(confirm) ? TextManager.Get("PopupYesNo.Yes") : confirm;
        m_cancel.text = string.IsNullOrEmpty(cancel) ? TextManager.Get("PopupYesNo.No") : cancel;
        return this;
    }

    public PopupYesNo HideNoButton()
    {
        m_noButton.SetActive(false);
        return this;
    }

    public PopupYesNo NotAutoClose()
    {
        m_autoClose = false;
        return this;
    }

    public void PressedYes()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
        // m_callback is called without a null check, so a callback must be set before either
        // button can be pressed.
        m_callback(YES);

        if (m_autoClose)
        {
            Close();
        }
    }

    public void PressedNo() 
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
        m_callback(NO);

        if (m_autoClose)
        {
            Close();
        }
    }
    
    /// <summary>
    /// The back button is ignored, so the player must pick one of the buttons to answer.
    /// </summary>
    protected override void OnBackPressed()
    {
        
    }
}
