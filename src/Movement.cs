/*
 * Moves a UI element's local position from its current spot to a target over a given time,
 * advanced in Update. MoveTo and MoveBy record the start and restart the clock, and ResetPosition
 * snaps back to that recorded start and stops. The motion is eased with smoothstep unless linear
 * mode is set.
 */
using Core.Utils;
using UnityEngine;
using UI;

public class Movement : BaseBehaviour
{
	Vector2 m_startPos = new Vector2();
	Vector2 m_destinationPos = new Vector2();
	float m_travelTime = 0f;
	float m_timePassed = 0f;
	bool m_moving = false;
	bool m_isLinear;


	protected override void Awake()
	{
		base.Awake();
		m_moving = false;
	}



	public void MoveTo(Vector2 p, float time)
	{
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		// MoveTo leaves m_isLinear untouched, so it keeps whatever easing mode the last MoveBy
		// set, which is eased before any MoveBy.
		m_startPos = transform.localPosition;

		m_destinationPos = p;
		m_travelTime = time;
		m_timePassed = 0;

		m_moving = true;
	}



	public void ResetPosition()
	{
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		transform.localPosition = m_startPos;

		m_moving = false;
	}



	public void MoveBy(Vector2 offset, float time, bool linear = false)
	{
		RectTransform transform = gameObject.GetComponent<RectTransform>();
		m_startPos = transform.localPosition;

		m_destinationPos = m_startPos + offset; 
		m_travelTime = time;
		m_timePassed = 0;

		m_moving = true;
		m_isLinear = linear;
	}



	protected override void Update()
	{
		if(m_moving)
		{
			m_timePassed += Time.deltaTime;

			// A zero travel time finishes the move on the first frame with a positive deltaTime.
			float normalised = m_timePassed / m_travelTime;
			if(normalised >= 1f)
			{
				normalised = 1f;
				m_moving = false;
			}

			if(!m_isLinear)
			{
				// Smoothstep easing: 0.25 becomes 0.15625 and 0.5 stays 0.5, so the element starts
				// and stops slowly.
				normalised = normalised * normalised * (3f - 2f * normalised);
			}

			Vector2 pos = Vector2.Lerp(m_startPos, m_destinationPos, normalised);
			RectTransform transform = gameObject.GetComponent<RectTransform>();
			// Only x and y are animated; z is kept as it is.
			transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
		}
	}
}
