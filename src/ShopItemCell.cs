/*
 * Displays one dice-skin product in the shop. Configure stores the product, skin, index and click
 * callback, sets the title and picture, then picks one animator state: equip or equipped for owned
 * skins or, for locked ones, a state matching the product's cost type. OnClick passes the stored
 * product, index and skin back to the callback.
 */
using Core.Localisation;
using Core.Utils;
using Evrario;
using EvrarioObjects;
using System;
using UnityEngine;
using UnityEngine.UI;


public class ShopItemCell : BaseBehaviour
{
    [SerializeField] private Text m_title;
    [SerializeField] private Text m_priceText;
    [SerializeField] private Text m_challengeText;
    [SerializeField] private Text m_urlText;
    [SerializeField] private Text m_softCurrencyValue;
    [SerializeField] private Image m_image;
    [SerializeField] private GameObject m_lockOverlay;
    [SerializeField] private UI.UIAnimator m_animator;

    private const string ANIM_EQUIP = "Equip";
    private const string ANIM_EQUIPPED = "Equipped";
    private const string ANIM_PURCHASE = "Purchase";
    private const string ANIM_CHALLENGE = "Challenge";
    private const string ANIM_FACEBOOK = "Facebook";
    private const string ANIM_SOFTCURRENCY = "SoftCurrency";

    private ShopDiceSkin m_diceSkin;
    private Action<EvrarioObjects.Product, int, ShopDiceSkin> m_clickCallback;

    private int m_index;
    private bool m_isLocked;
    private bool m_isEquipped;
    string m_description;

    private EvrarioObjects.Product m_product;

    public void Configure(EvrarioObjects.Product product,
        ShopDiceSkin diceSkin,
        int index,
        bool purchased,
        Action<EvrarioObjects.Product, int, ShopDiceSkin> clickCallback)
    {
        m_index = index;
        m_diceSkin = diceSkin;
        m_product = product;
        // Locked simply means not purchased; equipped is asked of the theme manager separately.
        m_isLocked = !purchased;
        m_isEquipped = MonoSingleton<ThemeManager>.Instance.HasEquippedDiceSkin(diceSkin);

        m_image.sprite = diceSkin.sprite;
        m_clickCallback = clickCallback;

        // Falls back to the product name when descriptions are missing or description1 is empty.
        m_title.text = (m_product.descriptions != null && !string.IsNullOrEmpty(m_product.descriptions.description1)) ? m_product.descriptions.description1 : m_product.name;

        if (m_isLocked)
        {
            ConfigureLocked();
        }
        else
        {
            ConfigureUnlocked();
        }
    }

    protected override void Update()
    {
        base.Update();
    }

    private void ConfigureUnlocked()
    {
        m_priceText.text = m_isEquipped ? TextManager.Get("ShopScreen.Equipped") : TextManager.Get("ShopScreen.Equip");
        m_animator.PlayAnimation(m_isEquipped ? ANIM_EQUIPPED : ANIM_EQUIP);
    }

    private void ConfigureLocked()
    {
        // The branches are tested in order and the first match wins, so a product with a currency
        // cost shows only that even if it also has social or challenge costs; if none match, no
        // animation is played and the animator is left as it was.
        if (!string.IsNullOrEmpty(m_product.GetCostCurrency()))
        {
            m_softCurrencyValue.text = m_product.GetCost().ToString();
            m_animator.PlayAnimation(ANIM_SOFTCURRENCY);
        }
        else if (!string.IsNullOrEmpty(m_product.extraData.costUrl) ||
            m_product.extraData.costFacebookShare ||
            m_product.extraData.costFacebookInvite ||
            m_product.extraData.costFacebookLike ||
            m_product.extraData.costTwitterFollow)
        {
            // Every social cost (URL, Facebook share, invite or like, Twitter follow) uses the one
            // Facebook state, with description2 or the name as its text.
            m_urlText.text = (m_product.descriptions != null && !string.IsNullOrEmpty(m_product.descriptions.description2)) ? m_product.descriptions.description2 : m_product.name;
            m_animator.PlayAnimation(ANIM_FACEBOOK);
        }
        else if (m_product.extraData.costPointCount > 0)
        {
            // Point, challenge and star requirements share the challenge state and differ only in
            // format string and count.
            m_challengeText.text = string.Format(TextManager.Get("ShopScreen.PointsRequirement"), m_product.extraData.costPointCount);
            m_animator.PlayAnimation(ANIM_CHALLENGE);
        }
        else if (m_product.extraData.costChallengeCount > 0)
        {
            m_challengeText.text = string.Format(TextManager.Get("ShopScreen.ChallengeRequirement"), m_product.extraData.costChallengeCount);
            m_animator.PlayAnimation(ANIM_CHALLENGE);
        }
        else if (m_product.extraData.costStarCount > 0)
        {
            m_challengeText.text = string.Format(TextManager.Get("ShopScreen.StarRequirement"), m_product.extraData.costStarCount);
            m_animator.PlayAnimation(ANIM_CHALLENGE);
        }
        else if (!string.IsNullOrEmpty(m_product.localizedPrice))
        {
            m_priceText.text = m_product.localizedPrice;
            m_animator.PlayAnimation(ANIM_PURCHASE);
        }
        else if (m_product.requiresStoreReceipt)
        {
            // A store-receipt product with no localised price shows a dash in place of a price.
            m_priceText.text = "-";
            m_animator.PlayAnimation(ANIM_PURCHASE);
        }
    }

    public void OnClick()
    {
        if (m_clickCallback != null)
        {
            // The callback is optional; a cell that was never configured does nothing on click.
            m_clickCallback(m_product, m_index, m_diceSkin);
        }
    }
}
