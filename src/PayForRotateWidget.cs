/*
 * Controls the rotate option for a dice group in the tray. It shows rotate icons when the group
 * may rotate, or a pay button that unlocks rotation after a rewarded ad. Init stores the parent
 * tray, and Configure runs for each assigned group. Game events and ad availability update whether
 * the pay button can be pressed, while m_noMovesLeft keeps it disabled after a no-moves event
 * until a restart or bomb. Unlocking saves a flag, allows rotation and notifies the tray; outside
 * the tutorial it also logs analytics and rotates at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Core.Ads;
using Core.Audio;
using Evrario.Utils;
using Core.Analytics;
using Evrario.Market;
using TensServerObjects;

public class PayForRotateWidget : BaseBehaviour
{
	[SerializeField] Button m_payButton;
	[SerializeField] GameObject m_rotateIcons;
	[SerializeField] GameObject m_videoIcon;

	DiceGroup m_diceGroup = null;
	DiceGroupTray m_parentTray;
	Vector2 m_startSize;
	bool m_noMovesLeft;

	protected override void Start()
	{
		base.Start();

		// The size is captured before the settings layout may stretch the rect, so the
		// small-button layout can restore it later.
		m_startSize = ((RectTransform)transform).rect.size;
		HandleGameSettingsUpdated();
	}

	public Button GetRotateButton()
	{
		// Includes inactive children, so the button is found even while the icons are hidden.
		return m_rotateIcons.GetComponentInChildren<Button>(true);
	}

	protected override void Awake()
	{
		base.Awake();
		GameplayEvents.NoMovesLeft += HandleNoMovesLeft;
		GameplayEvents.ActivateCentreBomb += HandleCentreBomb;
		GameplayEvents.ActivateBomb += HandleCentreBomb;
		GameplayEvents.Restart += HandleRestart;
		EvrarioEvents.GameSettingsUpdated += HandleGameSettingsUpdated;
		Core.Events.AdEvents.RewardAdAvailability += HandleRewardAdAvailability;
	}



	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameplayEvents.NoMovesLeft -= HandleNoMovesLeft;
		GameplayEvents.ActivateCentreBomb -= HandleCentreBomb;
		GameplayEvents.ActivateBomb -= HandleCentreBomb;
		GameplayEvents.Restart -= HandleRestart;
		EvrarioEvents.GameSettingsUpdated -= HandleGameSettingsUpdated;
		Core.Events.AdEvents.RewardAdAvailability -= HandleRewardAdAvailability;
	}


	void HandleNoMovesLeft()
	{
		// With no moves left the video offer is disabled until a restart or a bomb checks again.
		m_noMovesLeft = true;
		m_payButton.interactable = false;
	}



	void HandleCentreBomb()
	{
		CheckPayButtonInteractability();
	}



	void HandleRestart()
	{
		CheckPayButtonInteractability();
	}

	void HandleGameSettingsUpdated()
	{
		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		// Small buttons keep the original size with centred anchors; otherwise the rect stretches
		// over its whole parent.
		if(settings.rotateOptions.smallButtons)
		{
			((RectTransform)transform).sizeDelta = m_startSize;
			((RectTransform)transform).anchorMin = Vector2.one * 0.5f;
			((RectTransform)transform).anchorMax = Vector2.one * 0.5f;
		}
		else
		{
			((RectTransform)transform).sizeDelta = Vector2.zero;
			((RectTransform)transform).anchorMin = Vector2.zero;
			((RectTransform)transform).anchorMax = Vector2.one;
		}
	}

	void HandleRewardAdAvailability(bool available)
	{
		// Ad availability changes are ignored while the no-moves flag is set.
		if (!m_noMovesLeft)
		{
			CheckPayButtonInteractability();
		}
	}



	void CheckPayButtonInteractability()
	{
		// Every recheck clears the no-moves flag, so a restart or bomb makes the ad offer
		// available again.
		m_noMovesLeft = false;
		m_payButton.interactable = MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("reward_ad_rotate");
	}



	public void Configure(DiceGroup assignedGroup)
	{	
		m_diceGroup = assignedGroup;
		// Both elements are hidden first, so each branch below only turns on what it needs.
		BrandNewConfig();

		if (m_diceGroup != null)
		{
			if (m_diceGroup.IsRotateAllowed())
			{
				EnabledRotateConfig();
			}
			else
			{
				TensGameSettings tgs = TensGameSettingsManager.Instance.GetGameSettings();

				bool canRotate = assignedGroup.CanRotate();

				// Rotation is free without an ad only if the group can rotate, the settings allow
				// it for no-ads buyers, and the no-ads product was bought.
				if(canRotate && tgs.rotateOptions.freeWithNoAds && MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds())
				{
					EnabledRotateConfig();
					m_diceGroup.AllowRotate();
				}
				else
				{
					// The pay button appears only for groups that can rotate, and it can be
					// pressed only when a rewarded ad is available.
					m_payButton.interactable = MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("reward_ad_rotate");
					m_payButton.gameObject.SetActive(canRotate);
				}
			}
		}
		else
		{
			m_rotateIcons.SetActive(false);
		}
	}

	public void Init(DiceGroupTray parentTray)
	{
		m_parentTray = parentTray;
		BrandNewConfig();
	}

	void BrandNewConfig()
	{
		m_rotateIcons.SetActive(false);
		m_payButton.gameObject.SetActive(false);
	}

	public void EnabledRotateConfig()
	{
		m_rotateIcons.SetActive(true);
		m_payButton.gameObject.SetActive(false);
	}

	public void PressedRotate()
	{
		m_diceGroup.TryRotate();
	}

	public void PressedPayForRotate()
	{
		MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(result =>
	    {
			// Results other than finished or no internet do nothing, so rotation stays locked.
			switch (result)
			{
				case AdsManager.VideoResult.Finished:
					UnlockRotate("video");
					break;
				case AdsManager.VideoResult.FailedNoInternet:
					PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection");
					break;
			}
		}, "reward_ad_rotate");
	}

	public void UnlockRotate(string method, bool isTutorial  = false) {
		MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.PressedRotate);
		// The persisted rotate_pressed flag is set on every unlock, including tutorial unlocks.
		SaveDataManager.SetBool("rotate_pressed", true);
		EnabledRotateConfig();
		m_diceGroup.AllowRotate();
		// Init must have run first, because the parent tray is notified here.
		m_parentTray.RotationActivated();

		// A tutorial unlock sends no analytics and does not rotate the group.
		if (!isTutorial)
		{
			SendRotateUsedAnalytics(method);
			m_diceGroup.TryRotate();
		}
	}

	public void DiceGroupPlaced()
	{
		m_diceGroup = null;
		m_rotateIcons.SetActive(false);
		m_payButton.gameObject.SetActive(false);
	}

	void SendRotateUsedAnalytics(string method)
	{
		List<Dispatcher.Param> analyticsParams = new List<Dispatcher.Param>();
		int levelNo = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		// The event reports the level's stored rotate count plus one and a cost of 0; this method
		// reads the stored count but does not write it.
		int numRotatesUsed = GamePlaySaveManager.GetInt("num_rotates_used", levelNo.ToString());
		analyticsParams.Add(new Dispatcher.Param("method", method));
		analyticsParams.Add(new Dispatcher.Param("count", numRotatesUsed+1));
		analyticsParams.Add(new Dispatcher.Param("cost", 0));
		Dispatcher.SendEvent("rotate_used", analyticsParams.ToArray());
	}
}
