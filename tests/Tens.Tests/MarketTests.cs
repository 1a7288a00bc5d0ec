/*
 * Exercises the game's coin economy end to end: the one-time starting gift, buying dice skins in
 * the shop, the no-ads purchase, coins earned from videos and the default-dice grant. Each test
 * prepares singletons on its own data path through the shared TestGame helpers. It then drives
 * screens by calling their handlers directly and advances the engine with EngineLoop. Only after
 * that does it assert on the coin balance, the inventory and which objects exist.
 */
using System;
using System.Reflection;
using Core.Ads;
using Core.Utils;
using Evrario;
using Evrario.Market;
using Evrario.Utils;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class MarketTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own data path, and the
        /// constructor's Reset runs before each one.
        /// </summary>
        private readonly string m_dataPath = NewDataPath();

        public MarketTests()
        {
            Reset(m_dataPath);
        }

        private static ShopItemCell CellFor(ShopScreen shop, string clientID)
        {
            // The cell keeps its product in a private field, so the field is read by reflection to
            // match cells by the product's clientID.
            FieldInfo product = typeof(ShopItemCell).GetField("m_product", BindingFlags.NonPublic | BindingFlags.Instance);
            // Array.Find returns null when no cell matches, so a renamed product makes the
            // caller's OnClick throw rather than silently clicking nothing.
            return Array.Find(shop.GetComponentsInChildren<ShopItemCell>(), cell => ((Product)product.GetValue(cell)).clientID == clientID);
        }

        [Fact]
        public void StartingCoinsGiveTheGiftOnceOnly()
        {
            TensServer.Instance.BootStrap();
            TensGameSettingsManager.Instance.Touch();
            TensSaveManager.Instance.Touch();
            MonoSingleton<StartingCoins>.Instance.Touch();
            // The loop runs before asserting so the work started by the touches above can finish.
            EngineLoop.RunUntilIdle(200);
            int gift = TensGameSettingsManager.Instance.GetGameSettings().softCurrencySettings.giftedCoins;
            // Checking that the gift is positive keeps the next assert from passing when both the
            // gift and the balance are zero.
            Assert.True(gift > 0);
            Assert.Equal(gift, Coins());

            // Later settings updates, and an offline start, give nothing more.
            MonoSingleton<StartingCoins>.Instance.Touch();
            EvrarioEvents.SendGameSettingsUpdatedEvent();
            // The reset keeps the same data path, so what the first run stored survives. Starting
            // again offline with the gift already given must leave the balance unchanged.
            Reset(m_dataPath);
            UnityEngine.Application.internetReachability = NetworkReachability.NotReachable;
            TensSaveManager.Instance.Touch();
            MonoSingleton<StartingCoins>.Instance.Touch();
            EngineLoop.Frame();

            Assert.Equal(gift, Coins());
        }

        [Fact]
        public void ShopBuysACoinSkinOrOpensTheCoinShop()
        {
            Boot(m_dataPath, FirstGameDone);
            // Moves the balance up or down to exactly 600, whatever it was after boot, so the
            // prices below give fixed results.
            MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction(TensCurrencies.CURRENCY_COINS, 600 - Coins(), "Test");
            ShopScreen shop = (ShopScreen)TensScreenManager.PushScreen(TensScreenManager.Screen.SHOP_SCREEN);

            CellFor(shop, "Dice Skin 2 Two").OnClick();
            EngineLoop.RunUntilIdle(100);

            Product two = MonoSingleton<ProductManager>.Instance.GetProductFromProductCode("tens_dice_two");
            // Skin two leaves 100 of the 600 coins. A successful purchase also equips the skin and
            // opens no coin shop.
            Assert.Equal(100, Coins());
            Assert.True(MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(two));
            Assert.Equal("Dice Skin 2 Two", MonoSingleton<ThemeManager>.Instance.GetCurrentDiceSkin().name);
            Assert.Null(UnityEngine.Object.FindObjectOfType<PopupCoinShop>());

            CellFor(shop, "Dice Skin 3 Three").OnClick();
            EngineLoop.RunUntilIdle(100);

            Product three = MonoSingleton<ProductManager>.Instance.GetProductFromProductCode("tens_dice_three");
            // With 100 coins, skin three cannot be afforded. The balance, ownership and equipped
            // skin stay as they were, and the coin shop popup opens instead.
            Assert.Equal(100, Coins());
            Assert.False(MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(three));
            Assert.Equal("Dice Skin 2 Two", MonoSingleton<ThemeManager>.Instance.GetCurrentDiceSkin().name);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<PopupCoinShop>());
        }

        /// <summary>
        /// The start screen's loader shows until the store answers the purchase; the stand-in's
        /// user cancels.
        /// </summary>
        [Fact]
        public void NoAdsPurchaseIsUnpaidAndAdsStayOn()
        {
            Boot(m_dataPath, FirstGameDone);
            StartScreen start = UnityEngine.Object.FindObjectOfType<StartScreen>();
            // Passing true includes inactive children, so the loader is found even while it is
            // hidden.
            GameObject loader = start.gameObject.GetComponentInChildren<LoadingBarSpinnerWidget>(true).gameObject;

            start.OnNoAdsPressed();
            start.OnPurchaseNoAds();
            // A single frame must be enough for the store's answer to hide the loader again.
            EngineLoop.Frame();

            Assert.False(loader.activeSelf);
            Assert.False(MonoSingleton<ProductManager>.Instance.HasPurchasedNoAds());
            Assert.True(MonoSingleton<AdsManager>.Instance.GetAdsEnabled());
        }

        /// <summary>
        /// The coins of a video fly in one by one; the shop covering the start screen stops them,
        /// and the balance still shows the whole gain once the start screen is back.
        /// </summary>
        [Fact]
        public void VideoCoinsStillInFlightWhenTheShopOpensAreShownOnReturn()
        {
            Boot(m_dataPath, FirstGameDone);
            StartScreen start = UnityEngine.Object.FindObjectOfType<StartScreen>();
            // The label is matched by its object name and searched among inactive children as
            // well.
            Text balance = Array.Find(start.gameObject.GetComponentsInChildren<Text>(true), text => text.name == "m_balanceText");

            start.WatchVideoForCoins();
            // Three frames let the fly-in start, so some coins are still in flight when the shop
            // covers the start screen.
            EngineLoop.Frames(3);
            start.OnShop();
            MonoSingleton<UI.ScreenManager>.Instance.PopScreen();
            EngineLoop.RunUntilIdle(300);

            // The label must show the full balance, not one missing the coins whose flight was cut
            // short.
            Assert.Equal(Coins().ToString(), balance.text);
        }

        [Fact]
        public void VideoForCoinsWithNoCoinSettingsHidesOnlyItsButton()
        {
            Boot(m_dataPath, FirstGameDone);
            StartScreen start = UnityEngine.Object.FindObjectOfType<StartScreen>();
            // Clearing the soft currency settings leaves the video reward with no coin settings to
            // read.
            TensGameSettingsManager.Instance.GetGameSettings().softCurrencySettings = null;

            start.WatchVideoForCoins();

            // The start screen must stay active; only the coins-for-ads button is hidden.
            Assert.True(start.gameObject.activeSelf);
            Assert.False(Array.Find(start.gameObject.GetComponentsInChildren<UnityEngine.UI.Button>(true), button => button.name == "m_coinsForAdsButton").gameObject.activeSelf);
        }

        [Fact]
        public void MigrationGrantsTheDefaultDice()
        {
            Boot(m_dataPath, FirstGameDone);
            // Booting alone, with no purchase, must leave the default dice owned.
            Product defaultDice = MonoSingleton<ProductManager>.Instance.GetProductFromProductCode("tens_dice_default");

            Assert.True(MonoSingleton<InventoryItemManager>.Instance.HasPurchasedProduct(defaultDice));
        }
    }
}
