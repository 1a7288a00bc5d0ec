/*
 * A popup announcing a Valentine feature. It hides banner ads while open; OK restores them, calls
 * back with 0 if a callback is set, and closes.
 */
using Core.Ads;
using Core.Audio;
using Core.Utils;
using TensServerObjects;
using UnityEngine;

public class PopupWhatsNewValentine : PopupBase
{
	public const string PREFAB_NAME = "Prefabs/PopUps/ValentinesPopUp";

	public void Init()
    {
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
	}

	public void OnOKPressed()
	{
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
        
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(true);

		if (m_callback != null)
		{
			m_callback.Invoke(0);
		}

		Close();
	}
}
