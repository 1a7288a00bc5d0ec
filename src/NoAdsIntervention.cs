/*
 * Picks the no-ads button label for the timed ad popup during Awake, switching to the alternate
 * localised key when the game settings' noAdsTextChange flag is set.
 */
using Core.Localisation;
using Core.Utils;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class NoAdsIntervention : BaseBehaviour
{
	[SerializeField]
	Text m_buttonText;

	protected override void Awake()
	{
		string resText = "TimedAdPopup.NoAds";

		TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
		if (gameSettings.noAdsTextChange) { resText = "TimedAdPopup.NoAdsAlt"; }

		m_buttonText.text = TextManager.Get(resText);
	}

}
