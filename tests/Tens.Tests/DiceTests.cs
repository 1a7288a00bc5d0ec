using System;
using System.IO;
using Core.Utils;
using Evrario;
using Evrario.Market;
using UnityEngine;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class DiceTests
    {
        public DiceTests()
        {
            EngineLoop.Reset(NewDataPath());
        }

        private static GridCreator PlayEndless()
        {
            Boot();
            return Open(-1).GetComponentInChildren<GridCreator>(true);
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
