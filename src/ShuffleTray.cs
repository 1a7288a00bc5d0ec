/*
 * Exposes two inspector-set RectTransform arrays. The getters return the arrays themselves, so a
 * caller that changes an element changes this tray's data.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.Utils;
using Evrario.Market;

public class ShuffleTray : BaseBehaviour
{
	[SerializeField]
	private RectTransform[] m_spawnPoints;
	[SerializeField]
	protected RectTransform[] m_rotationWidgetsContainers;	

	//-- PUBLIC ---------------------------------------------------
	public RectTransform[] GetSpawnPoints()
	{
		return m_spawnPoints;
	}

	public RectTransform[] GetRotationContainers()
	{
		return m_rotationWidgetsContainers;
	}		
	
}	
