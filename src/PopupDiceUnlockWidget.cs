/*
 * Shows the dice skins the player has just unlocked, one at a time, in a single popup. Init stores
 * the list and shows the first skin. ClosePopup moves to the next skin. The system back button is
 * bound to ClosePopup only while the popup is enabled. After the last skin it closes and asks
 * PopupDailyBonus whether to show the daily bonus on the start screen.
 */
using Core.Audio;
using Core.Analytics;
using Core.Events;
using Core.Localisation;
using Core.Utils;
using System.Collections.Generic;
using UI;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

public class PopupDiceUnlockWidget : PopupBase
{
    public const string PREFAB_NAME = "Prefabs/PopUps/PopUpDiceUnlock";    

    [SerializeField]
    private Text m_diceName;

    [SerializeField]
    private Image m_diceImage;

    [SerializeField]
    private UIAnimator m_anim;

    private const string ANIM_DICEUNLOCKED = "DiceUnlocked";

    private List<ShopDiceSkin> m_skins;

    private int currentIndex;

    protected override void OnEnable()
    {
        base.OnEnable();
        GeneralEvents.SystemBackPressed += ClosePopup;
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        GeneralEvents.SystemBackPressed -= ClosePopup;
    }

    /// <summary>
    /// The list must hold at least one skin, because ShowSkin(0) indexes it without checking the
    /// count.
    /// </summary>
    public void Init(List<ShopDiceSkin> skins)
    {
        currentIndex = 0;
        m_skins = skins;
        ShowSkin(0);
    }

    private void ShowSkin(int i)
    {
        ShopDiceSkin skin = m_skins[i];

        if (skin.isFree)
        {
            m_diceName.text = TextManager.Get("ShopScreen.FreeDiceTitle");
        }
        else
        {
            // Paid skins are looked up in ProductManager using the skin name as the client ID. If
            // no product is found, the label shows "error" instead of failing.
            Product product = MonoSingleton<Evrario.Market.ProductManager>.Instance.GetProductWithClientID(skin.name);
            m_diceName.text = product != null ? product.descriptions.description1 : "error";
        }

        m_diceImage.sprite = skin.sprite;

        m_anim.PlayAnimation(ANIM_DICEUNLOCKED);
        MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.YouWin);
    }

    public void ClosePopup()
    {
        // The index advances before the bounds check. With three skins, the third press makes it
        // 3, which is not below Count, so the popup closes instead of indexing past the end.
        currentIndex++;

        if (currentIndex < m_skins.Count)
        {
            ShowSkin(currentIndex);
        }
        else
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
            Close();

            PopupDailyBonus.CheckForDailyBonusPopup(PopupDailyBonus.Locations.START_SCREEN);
        }    
    }
}
