/*
 * Animates a milestone flag on the map after a half-second delay. The flag rises with a sound when
 * its milestone was just completed or is the current unlocked level, loops when the milestone is
 * already passed, and is lowered otherwise. Configure sets the milestone once, and each later
 * enable runs the check again.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Audio;
using Core.Utils;
using UI;
using UnityEngine;

public class MapFlag : BaseBehaviour
{
	const string ANIM_FLAGLOOP = "FlagLoop";
	const string ANIM_FLAGUP = "FlagUp";
	const string ANIM_FLAGDOWN = "FlagDown";
	const float ANIM_WAIT_TIME = 0.5f;

	UIAnimator m_animator;

	int m_milestoneNumber = 0;
	/// <summary>
	/// Only the first Configure takes effect, and an OnEnable before any Configure does nothing.
	/// </summary>
	bool m_configured = false;



	protected override void Awake()
	{
		base.Awake();
		m_animator = GetComponent<UIAnimator>();
	}



	protected override void OnEnable()
	{
		base.OnEnable();

		if(m_configured)
		{
			StartCoroutine(CalculateFlagState());
		}
	}



	public void Configure(int level)
	{
		if(!m_configured)
		{
			m_milestoneNumber = level;
			m_configured = true;

			StartCoroutine(CalculateFlagState());
		}
	}



	IEnumerator CalculateFlagState()
	{
		// Level state is read only after the delay.
		yield return new WaitForSeconds(ANIM_WAIT_TIME);

		// Equality is tested first, so a milestone equal to the unlocked level raises the flag
		// instead of looping it.
		if(MonoSingleton<LevelManager>.Instance.GetJustCompletedLevel() == m_milestoneNumber || MonoSingleton<LevelManager>.Instance.GetCurrentUnlockedLevel() == m_milestoneNumber)
		{
			MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.FlagUp);
			m_animator.PlayAnimation(ANIM_FLAGUP);
		}
		else if(MonoSingleton<LevelManager>.Instance.GetCurrentUnlockedLevel() > m_milestoneNumber)
		{
			m_animator.PlayAnimation(ANIM_FLAGLOOP);
		}
		else
		{
			m_animator.PlayAnimation(ANIM_FLAGDOWN);
		}
	}
}
