/*
 * Drives a segmented loading bar. StartProgress shows the object and lights segments for the given
 * progress, SetProgress lights more as the percentage changes, and Stop dims every segment and
 * hides the object. Each segment is a child of the container whose first child holds an Image, and
 * lighting a segment raises that Image's alpha. While the object is active, if the percentage
 * stays unchanged for 1000 ms, Update plays a ripple animation; the next change in percentage ends
 * it by playing the start state.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Object = UnityEngine.Object;

public class LoadingBarSpinnerWidget : BaseBehaviour
{
	public const string PREFAB_NAME = "LoadingBarSpinnerWidget";
	
	private const string ANIM_TICKRIPPLE  = "TickRipple";
	private const string ANIM_STARTSTATE  = "StartState";

	private const long NO_RESPONSE_TIME_MILLS_TO_IDLE = 1000;
	
	//Start Alpha = 0.509
	private const float BAR_OFF_ALPHA = 0.509f;
	private const float BAR_ON_ALPHA = 1f;
	
	[SerializeField] private Transform m_segmentsContainer;

	/// <summary>
	/// Set on start and on each change in percentage; Update measures idle time from this value.
	/// </summary>
	private long m_lastUpdateTimeMills;
	
	/// <summary>
	/// Starts at 0, so a progress of exactly 0 does nothing, while 0.004 rounds up to 1 and lights
	/// a segment.
	/// </summary>
	private int m_previousProgressPercentage;
	
	private bool m_playingRipple;

	private UIAnimator m_uiAnimator;

	//== PRIVATE =========================================================================================================

	protected override void Awake()
	{
		base.Awake();
		m_uiAnimator = GetComponent<UIAnimator>();
	}

	//== PUBLIC ==========================================================================================================
	
	public void StartProgress(float progress)
	{
		// Activation comes first so Update runs. The timestamp is reset even if the percentage is
		// unchanged, so the ripple waits a full interval.
		gameObject.SetActive(true);
		m_lastUpdateTimeMills = Date.GetEpochTimeMills();
		SetProgress(progress);
	}

	public void Stop()
	{
		Reset();
		gameObject.SetActive(false);
	}

	protected override void Update()
	{
		if (!m_playingRipple && gameObject.activeSelf)
		{
			long timeSinceLastUpdateMills = Date.GetEpochTimeMills() - m_lastUpdateTimeMills;
			if (timeSinceLastUpdateMills >= NO_RESPONSE_TIME_MILLS_TO_IDLE)
			{
				m_playingRipple = true;
				m_uiAnimator.PlayAnimation(ANIM_TICKRIPPLE);
			}
		}
	}
	
	public void SetProgress(float progress)
	{
		// Rounds up, so 0.421 gives 43.
		int progressPercentage = Mathf.CeilToInt(progress*100);
		if (progressPercentage != m_previousProgressPercentage)
		{
			m_previousProgressPercentage = progressPercentage;
			m_lastUpdateTimeMills = Date.GetEpochTimeMills();

			// A new percentage ends the idle ripple by returning the animator to its start state.
			if (m_playingRipple)
			{
				m_playingRipple = false;
				m_uiAnimator.PlayAnimation(ANIM_STARTSTATE);
			}
			
			// With 10 segments the step is 0.1, so progress 0.42 lights ceil(4.2) = 5 segments.
			// Lower progress never dims segments; only Reset does that.
			float progressMultiple = 1.0f / m_segmentsContainer.childCount;
			int segmentCount = Mathf.CeilToInt(progress / progressMultiple);
			for (int i = 0; i < segmentCount; i++)
			{
				Transform container = m_segmentsContainer.GetChild(i);
				if (container != null)
				{
					Transform child = container.GetChild(0);
					if (child != null)
					{
						Image img = child.GetComponent<Image>();
						if (img != null)
						{			
							Color newColor = img.color;
							newColor.a = BAR_ON_ALPHA;
							img.color = newColor;	
						}
					}
				}
			}			
		}
	}

	/// <summary>
	/// Returns to the baseline of start animation, percentage 0 and every segment at the dim alpha,
	/// so the next StartProgress lights from scratch.
	/// </summary>
	private void Reset()
	{
		m_playingRipple = false;
		m_uiAnimator.PlayAnimation(ANIM_STARTSTATE);
		m_previousProgressPercentage = 0;
		m_lastUpdateTimeMills = 0;
		int childCount = m_segmentsContainer.childCount;
		for (int i = 0; i < childCount; i++)
		{
			Transform container = m_segmentsContainer.GetChild(i);
			if (container != null)
			{
				Transform child = container.GetChild(0);
				if (child != null)
				{
					Image img = child.GetComponent<Image>();
					if (img != null)
					{			
						Color newColor = img.color;
						newColor.a = BAR_OFF_ALPHA;
						img.color = newColor;	
					}
				}
			}
		}
	}
}
