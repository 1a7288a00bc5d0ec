using System;
using System.Collections;
using System.Collections.Generic;
using Core.Analytics;
using Core.Utils;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

namespace Evrario.Market
{
    /// <summary>
    /// Offers, at a game location, the first product whose extra data lists that location and that
    /// the player does not own; each product is offered once a session.
    /// </summary>
    public class SpecialOfferManager : MonoSingleton<SpecialOfferManager>
    {
        private HashSet<string> m_offered = new HashSet<string>();

        /// <summary>
        /// With waitForPopups the offer opens once the popups in front of it have closed;
        /// otherwise it is skipped while any popup is open.
        /// </summary>
        public void TryShowSpecialOfferAtLocation(string location, bool waitForPopups = true)
        {
            Product offer = MonoSingleton<ProductManager>.Instance.GetAllProducts().Find(product =>
                Array.IndexOf(product.extraData.specialOfferLocations, location) >= 0 &&
                !m_offered.Contains(product.clientID) &&
                !MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(product));

            if (offer == null || (!waitForPopups && PopupBase.IsTherePopupActive()))
            {
                return;
            }
            m_offered.Add(offer.clientID);
            StartCoroutine(ShowWhenNoPopup(offer, location));
        }

        private IEnumerator ShowWhenNoPopup(Product offer, string location)
        {
            yield return new WaitWhile(PopupBase.IsTherePopupActive);
            PopupBase.ShowPopup<PopupSpecialOffer>(PopupSpecialOffer.PREFAB_NAME).Init(offer, location);
        }
    }

    /// <summary>
    /// Shows one special offer; buying it reports the result through SpecialOfferEvents, which
    /// the game's managers turn into lives or dice.
    /// </summary>
    public class PopupSpecialOffer : PopupBase
    {
        public const string PREFAB_NAME = "Prefabs/PopUps/PopupSpecialOffer";

        [SerializeField] private Text m_titleText;
        [SerializeField] private Text m_priceText;

        private Product m_product;

        public void Init(Product product, string location)
        {
            m_product = product;
            m_titleText.text = product.descriptions.description1;
            m_priceText.text = product.localizedPrice;
            Dispatcher.SendEvent(Events.SPECIAL_OFFER_POPUP, AnalyticsParam.LOCATION, location);
        }

        public void OnBuyPressed()
        {
            Dispatcher.SendEvent(Events.SPECIAL_OFFER_CLICKED, "product_id", m_product.code);
            MonoSingleton<ProductManager>.Instance.BuyProduct(m_product, (product, result) =>
            {
                SpecialOfferEvents.SendSpecialOfferPurchased(product, result);
                if (result == ProductManager.PurchaseResult.SUCCESS)
                {
                    Close();
                }
            });
        }

        public void OnClosePressed()
        {
            Close();
        }
    }
}
