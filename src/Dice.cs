using System;
using System.Collections;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One die, in a tray group or on a grid cell. Its number shows through a Text child; 0 is a blank
/// die.
/// </summary>
public class Dice : MonoBehaviour
{
    /// <summary>
    /// Saved per grid cell. A class, so the default array element keeps number -1 (no die).
    /// </summary>
    [Serializable]
    public class State
    {
        public int number = -1;
    }

    [SerializeField] Text m_numberText;

    int m_number;

    /// <summary>
    /// Dice moving between cells; the turn waits until it is back to zero.
    /// </summary>
    static int s_animating;

    public static bool IsAnimating()
    {
        return s_animating > 0;
    }

    public static void ResetDiceAnimating()
    {
        s_animating = 0;
    }

    /// <summary>
    /// Instantiates the current skin's die, or the fallback prefab when no skin is selected.
    /// </summary>
    public static Dice Create(Dice fallbackPrefab, Transform parent, int number)
    {
        ShopDiceSkin skin = MonoSingleton<ThemeManager>.Instance.GetCurrentDiceSkin();
        Dice prefab = skin != null && skin.dicePrefab != null ? skin.dicePrefab : fallbackPrefab;
        Dice dice = Instantiate(prefab, parent, false);
        dice.gameObject.SetActive(true);
        dice.SetNumber(number);
        return dice;
    }

    public int GetNumber()
    {
        return m_number;
    }

    public void SetNumber(int number)
    {
        m_number = number;
        m_numberText.text = number > 0 ? number.ToString() : string.Empty;
    }

    public State GetState()
    {
        State state = new State();
        state.number = m_number;
        return state;
    }

    /// <summary>
    /// Slides the die from where it is now to the centre of its parent cell, counted as animating.
    /// </summary>
    public void SlideHome(float time, Action onArrived)
    {
        s_animating++;
        StartCoroutine(Slide(time, onArrived));
    }

    IEnumerator Slide(float time, Action onArrived)
    {
        Vector3 start = transform.localPosition;
        for (float t = 0f; t < time; t += Time.deltaTime)
        {
            transform.localPosition = Vector3.Lerp(start, Vector3.zero, t / time);
            yield return null;
        }

        transform.localPosition = Vector3.zero;
        if (s_animating > 0)
        {
            s_animating--;
        }

        onArrived();
    }
}
