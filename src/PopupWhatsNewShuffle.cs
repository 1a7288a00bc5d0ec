/*
 * A one-screen popup that introduces the shuffle feature. Init hides banner ads and logs an
 * analytics event; OK plays a sound, brings the banners back, calls back with 0 if a callback is
 * set, and closes.
 */
using Core.Ads;
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class PopupWhatsNewShuffle : PopupBase
{
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpFeature";
    public const string PREFAB_NAME_ALT = "Prefabs/PopUps/PopUpFeatureB";

	public void Init()
    {
        MonoSingleton<AdsManager>.Instance.EnableBannerAds(false);
        
        Dispatcher.SendEvent("introducing_shuffle");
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
