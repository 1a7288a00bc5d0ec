/*
 * Closes the shop explainer: pressing close saves a flag marking it as seen, plays the out
 * animation, and only when that ends plays the button sound and deactivates the object.
 */
using Core.Audio;
using Core.Utils;
using Core.Analytics;
using UnityEngine;
using UI;

public class ShopExplainerWidget : BaseBehaviour
{
    const string ANIM_CEPOPUPIN = "CEPopupIn";
    const string ANIM_CEPOPUPOUT = "CEPopUpOut";

    [SerializeField] private UIAnimator m_uiAnimator;

    public void OnClosePressed()
    {
        SaveDataManager.SetBool("ftue_shop_explained", true);
        m_uiAnimator.PlayAnimation(ANIM_CEPOPUPOUT, CloseAnimFinished);
    }

    private void CloseAnimFinished()
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive, -1);
        gameObject.SetActive(false);
    }
}
