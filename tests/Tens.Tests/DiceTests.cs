using System;
using System.IO;
using Core.Utils;
using Evrario;
using Evrario.Market;
using UnityEngine;
using Xunit;

namespace Tens.Tests
{
    public class DiceTests
    {
        public DiceTests()
        {
            EngineLoop.Reset(Path.Combine(Path.GetTempPath(), "tens_dice_" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// An endless game after the first game, booted as TensBootstrap does.
        /// </summary>
        private static GridCreator PlayEndless()
        {
            TensServer.Instance.BootStrap();
            TensGameSettingsManager.Instance.Touch();
            TensSaveManager.Instance.Touch();
            MonoSingleton<ProductManager>.Instance.RegisterProducts(new TensProducts());
            MonoSingleton<MutationHistoryManager>.Instance.Touch();
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Bootstrap.m_prefabThemeManager"));
            MonoSingleton<LevelManager>.Instance.Touch();
            EngineLoop.RunUntilIdle(300);
            SaveDataManager.SetBool("ftue_completed", true);
            MonoSingleton<LevelManager>.Instance.SetCurrentLevel(-1);
            GameplayScreen screen = (GameplayScreen)TensScreenManager.PushScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN);
            EngineLoop.RunUntilIdle(300);
            return screen.GetComponentInChildren<GridCreator>(true);
        }

        [Fact]
        public void AGroupThatFitsOnlyTurnedEndsTheGameUnlessRotationIsUnlocked()
        {
            GridCreator grid = PlayEndless();
            // Only the two top-left cells, side by side, stay empty.
            GridPiece[][] cells = grid.GetGrid();
            for (int i = 2; i < 25; i++)
            {
                cells[i / 5][i % 5].LoadDice(new Dice.State { number = 1 });
            }

            // A pair standing upright (its second die above the first).
            grid.GetTray().SetDiceGroups(new DiceGroup.State[]
            {
                new DiceGroup.State { diceNumbers = new int[] { 2, 3 }, shape = DiceGroup.Shape.DOUBLE, rotation = 0 }
            });
            DiceGroup[] groups = grid.GetTray().GetDiceGroups();

            Assert.True(grid.IsGameOver(groups));
            groups[0].AllowRotate();
            Assert.False(grid.IsGameOver(groups));
        }
    }
}
