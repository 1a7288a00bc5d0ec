/*
 * Shows the localised title and price prompt for removing ads, picking the alternate pair of text
 * keys when the game settings ask for them. The price comes from the product manager entry for the
 * no-ads product that the settings name. Awake builds the description once and stores it, and
 * Update applies it to the text again whenever the widget's transform changes.
 */
using Core.Localisation;
using Core.Utils;
using Evrario.Market;
using UnityEngine;
using UnityEngine.UI;
using EvrarioObjects;

public class BuyNoAdsWidget :BaseBehaviour
{
    [SerializeField]
    private Text m_titleText;
    [SerializeField]
    private Text m_descriptionText;
    private string m_description;

    protected override void Awake()
    {
        string titleHandle = "StartScreen.NoAds";
        m_description = "StartScreen.BuyQuestion";
        var settings = TensGameSettingsManager.Instance.GetGameSettings();
        if (settings.noAdsTextChange)
        {
            titleHandle = "StartScreen.NoAdsAlt";
            m_description = "StartScreen.BuyQuestionAlt";
        }

        var noAdsProductClientID = TensProducts.GetNoAdsProductClientID( settings.noAdsProduct );
        EvrarioObjects.Product noAdsProduct = MonoSingleton<ProductManager>.Instance.GetProductWithClientID(noAdsProductClientID);
        // A missing product leaves the literal "error" in the description instead of a price.
        string priceText = noAdsProduct != null ? noAdsProduct.localizedPrice : "error";

        m_titleText.text = TextManager.Get(titleHandle);
        // m_description holds the text key until here, then the finished text, with the price as
        // format argument 0.
        m_description = string.Format(TextManager.Get(m_description), priceText);
        m_descriptionText.ArabicLeftCarriageReturn(m_description);
    }

    protected override void Update()
    {
        base.Update();
        // Reapplies the stored formatted description rather than rebuilding it, so the price is
        // not looked up again.
        if (transform.hasChanged)
        {
            m_descriptionText.ArabicLeftCarriageReturn(m_description);
        }
    }
}
