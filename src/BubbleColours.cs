/*
 * Editor-created asset holding the palette that Counter picks bubble colours from by index.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu]
public class BubbleColours : ScriptableObject
{
	public Color[] colours;
}
