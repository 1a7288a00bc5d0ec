/*
 * Defines an asset created from the editor menu that describes one dice skin: sprite, dice prefab,
 * title, link and string data, three counts with several flags, an unlock description, and two
 * colour lists for dice shapes.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Tens/Dice Skin")]
[Serializable]
public class ShopDiceSkin : ScriptableObject
{
    public Sprite sprite;
    public string defaultTitle;
    public Dice dicePrefab;
    public string url;
    public string[] facebookData;
    public int challengeCount;
    public int pointCount;
    public int starCount;
    public bool isRateUs;
    public bool isExpert;
    public bool isNoAds;
    public string unlockDescription;
    [Header("Dice Shape Colours")]
    public Color[] primaryShapeColours;
    public Color[] secondaryShapeColours;
    public bool isDefault;
    public bool isFree;
    public string adminIDKey;
}
