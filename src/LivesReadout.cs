/*
 * Shows the player's lives count, or a countdown to the next life, and refreshes it every frame
 * from the lives manager singleton. Update decides each frame between the countdown, drawn by
 * DisplayTimer, and an idle state. A life-replenished event updates the count and sets a flag that
 * suppresses the optional countdown until the component is enabled again. It supports two layouts:
 * a single lives text for both count and time, or separate hour, minute and second texts when
 * m_livesText is not assigned.
 */
using Core;
using Core.Utils;
using Tens;
using UnityEngine;
using UnityEngine.UI;
using TensServerObjects;

public class LivesReadout: BaseBehaviour
{
	/// <summary>
	/// Vertical fill offset for a full wait; the fill moves linearly from here toward zero as the
	/// remaining time shrinks.
	/// </summary>
	const float START_POS = -90f;
	[SerializeField]
	Text m_livesText;
	[SerializeField]
	RectTransform m_fill;
	[SerializeField]
	Text m_hours;
	[SerializeField]
	Text m_minutes;
	[SerializeField]
	Text m_seconds;
	[SerializeField]
	bool m_alwaysShow;
	
	/// <summary>
	/// Set when a life returns while enabled and cleared in OnEnable; while set, it blocks the
	/// m_alwaysShow countdown.
	/// </summary>
	bool m_lifeReplenished;



	protected override void Awake()
	{
		base.Awake();
		GeneralEvents.LifeReplenished += HandleLifeReplenished;
	}



	protected override void OnDestroy()
	{
		base.OnDestroy();
		GeneralEvents.LifeReplenished -= HandleLifeReplenished;
	}



	protected override void OnEnable()
	{
		base.OnEnable();
		m_lifeReplenished = false;
		if(m_livesText != null)
		{
			m_livesText.text = MonoSingleton<LivesManager>.Instance.GetNumLives().ToString();
		}
	}



	void HandleLifeReplenished()
	{
		if(m_livesText != null)
		{
			m_livesText.text = MonoSingleton<LivesManager>.Instance.GetNumLives().ToString();
		}
		m_lifeReplenished = true;
	}



	protected override void Update()
	{
		base.Update();

		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		int numLivesRemaining = MonoSingleton<LivesManager>.Instance.GetNumLives();

		// With zero lives the timer branch is always taken, whatever m_alwaysShow says.
		if(numLivesRemaining == 0)
		{
			DisplayTimer(settings);
		}
		else if(m_alwaysShow && MonoSingleton<LivesManager>.Instance.GetTimeMillUntilNextLife() > 0 && numLivesRemaining <= 1 && !m_lifeReplenished &&
			   numLivesRemaining < settings.livesSettings.maxReplenishLives)
		{
			// Reached only with m_alwaysShow set, a timer still running, at most one life left, no
			// replenish since enabling, and lives below the replenish cap.
			DisplayTimer(settings);
		}
		else
		{
			// Idle state: the fill resets, and in the split layout every time field shows a dash.
			m_fill.localPosition = Vector3.zero;
			if(m_livesText == null)
			{
				m_hours.text = "-";
				m_minutes.text = "-";
				m_seconds.text = "-";
			}
		}
	}



	void DisplayTimer(TensGameSettings settings)
	{
		if(MonoSingleton<LivesManager>.Instance.GetNumLives() < settings.livesSettings.maxReplenishLives)
		{
			long timeLeft = MonoSingleton<LivesManager>.Instance.GetTimeMillUntilNextLife();
			// Despite its name this is the fraction still remaining; if replenishTime is in the
			// same milliseconds, 450000 of 1800000 gives 0.25 and a fill y of -22.5.
			float percentComplete = (float)timeLeft / settings.livesSettings.replenishTime;
			m_fill.localPosition = new Vector3(0f, START_POS * percentComplete, 0f);

			// Integer division splits milliseconds into whole units: 3725000 ms gives 1 hour, 2
			// minutes and 5 seconds, with the leftover milliseconds dropped.
			int hours = (int)(timeLeft / 60 / 60 / 1000);
			int minutes = (int)((timeLeft - (hours * 60 * 60 * 1000)) / 60 / 1000);
			int seconds = (int)((timeLeft - (hours * 60 * 60 * 1000) - (minutes * 60 * 1000)) / 1000);


			if(m_livesText != null)
			{
				// Hours appear only when nonzero, so 125000 ms shows "02:05" and 3725000 ms shows
				// "01:02:05".
				string displayHours = string.Empty;
				if(hours > 0)
				{
					displayHours = hours.ToString("00") + ":";
				}
				m_livesText.text = displayHours + minutes.ToString("00") + ":" + seconds.ToString("00");
			}
			else
			{
				// The split layout pads only the seconds field to two digits.
				m_hours.text = hours.ToString();
				m_minutes.text = minutes.ToString();
				m_seconds.text = seconds.ToString("00");
			}
		}
	}
}
