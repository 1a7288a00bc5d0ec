/*
 * Defines a theme asset created from the editor menu: grid prefab, score bubble colours,
 * background sprite and tint, and lock and expert flags.
 */
using System;
using UnityEngine;

[Serializable]
[CreateAssetMenu(menuName = "Tens/Theme")]
public class Theme : ScriptableObject
{
	public GridPiece gridPrefab;
	public BubbleColours scoreBubbleColours;
	public Sprite backgroundSprite;
	public Color backgroundTint;
	public bool isLocked;
	public bool isExpert;	
}
