using System;
using System.IO;
using Core.Utils;
using Evrario;
using Evrario.Market;
using UnityEngine;

namespace Tens.Tests
{
    /// <summary>
    /// The game's singletons started in TensBootstrap's order, then the fetches, and the screens
    /// opened as the start screen or the map opens them.
    /// </summary>
    public static class TestGame
    {
        public static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "tens_" + Guid.NewGuid().ToString("N"));
        }

        public static void Boot()
        {
            TensServer.Instance.BootStrap();
            TensGameSettingsManager.Instance.Touch();
            TensSaveManager.Instance.Touch();
            MonoSingleton<ProductManager>.Instance.RegisterProducts(new TensProducts());
            MonoSingleton<MutationHistoryManager>.Instance.Touch();
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Bootstrap.m_prefabThemeManager"));
            MonoSingleton<StartingCoins>.Instance.Touch();
            MonoSingleton<LevelManager>.Instance.Touch();
            EngineLoop.RunUntilIdle(300);
        }

        /// <summary>
        /// Opens the level with the first game done.
        /// </summary>
        public static GameplayScreen Open(int level)
        {
            SaveDataManager.SetBool("ftue_completed", true);
            MonoSingleton<LevelManager>.Instance.SetCurrentLevel(level);
            GameplayScreen screen = (GameplayScreen)TensScreenManager.PushScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN);
            EngineLoop.RunUntilIdle(300);
            return screen;
        }

        public static int Coins()
        {
            return MonoSingleton<BankManager>.Instance.GetCurrencyBalance(TensCurrencies.CURRENCY_COINS);
        }
    }
}
