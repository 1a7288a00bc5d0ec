/*
 * Sets the no-ads button label at Start to one of two localised strings, using the alternate
 * string when the game settings' noAdsTextChange flag is on.
 */
using Core.Localisation;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class NoAdsButton : MonoBehaviour
{
	[SerializeField]
	Text m_noAdsText;



	void Start()
	{
		TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		if (gameSettings.noAdsTextChange)
		{
			m_noAdsText.text = TextManager.Get ("StartScreen.NoAdsAlt");
		}
		else
		{
			m_noAdsText.text = TextManager.Get ("StartScreen.NoAds");
		}
	}
}
