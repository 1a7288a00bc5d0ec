using System;
using System.IO;
using Core.Utils;
using Evrario;
using Evrario.Market;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class GameplayTests
    {
        private readonly string m_dataPath = NewDataPath();

        public GameplayTests()
        {
            EngineLoop.Reset(m_dataPath);
        }

        private static GameplayScreen Play(int level)
        {
            Boot();
            return Open(level);
        }

        private static GridCreator Grid(GameplayScreen screen)
        {
            return screen.GetComponentInChildren<GridCreator>(true);
        }

        private static GridPiece Cell(GameplayScreen screen, int column, int row)
        {
            return Grid(screen).GetGrid()[row][column];
        }

        private static int Number(GameplayScreen screen, int column, int row)
        {
            GridPiece cell = Cell(screen, column, row);
            return cell.IsEmpty() || cell.IsBlocker() ? -1 : cell.GetDiceState().number;
        }

        /// <summary>
        /// Puts these groups in the tray: one die each, or a pair with the second die above.
        /// </summary>
        private static void SetTray(GameplayScreen screen, params int[][] groups)
        {
            DiceGroup.State[] states = Array.ConvertAll(groups, numbers => new DiceGroup.State
            {
                diceNumbers = numbers,
                shape = numbers.Length == 1 ? DiceGroup.Shape.SINGLE : DiceGroup.Shape.DOUBLE
            });
            Grid(screen).GetTray().SetDiceGroups(states);
        }

        private static void SetTray(GameplayScreen screen, params int[] singles)
        {
            SetTray(screen, Array.ConvertAll(singles, number => new int[] { number }));
        }

        private static int[] TrayNumbers(GameplayScreen screen)
        {
            return Array.ConvertAll(Grid(screen).GetTray().GetDiceGroups(), g => g.GetState().diceNumbers[0]);
        }

        /// <summary>
        /// Drags the tray group whose first die shows the number so that die lands on the cell,
        /// through the pointer handlers a finger reaches, then runs the turn for up to frames.
        /// </summary>
        private static void Drag(GameplayScreen screen, int number, int column, int row, int frames = 300)
        {
            DiceGroup group = Array.Find(Grid(screen).GetTray().GetDiceGroups(), g => g.GetState().diceNumbers[0] == number);
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = group.transform.position;
            ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.pointerDownHandler);
            data.position = Cell(screen, column, row).transform.position;
            ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(group.gameObject, data, ExecuteEvents.pointerUpHandler);
            EngineLoop.RunUntilIdle(frames);
        }

        private static int Score(GameplayScreen screen)
        {
            return screen.GetComponentInChildren<ScoreBar>(true).Score;
        }

        [Fact]
        public void RowOfTenClearsAndScoresItsDice()
        {
            GameplayScreen screen = Play(-1);
            SetTray(screen, 5, 4, 6);

            Drag(screen, 5, 4, 4);
            Drag(screen, 4, 0, 0);
            Assert.Equal(4, Number(screen, 0, 0));
            Drag(screen, 6, 1, 0);

            Assert.Equal(-1, Number(screen, 0, 0));
            Assert.Equal(-1, Number(screen, 1, 0));
            Assert.Equal(5, Number(screen, 4, 4));
            Assert.Equal(2, Score(screen));
        }

        [Fact]
        public void DropOnAnOccupiedCellGoesBackToTheTray()
        {
            GameplayScreen screen = Play(-1);
            SetTray(screen, 3, 2);
            int droppedBack = 0;
            GameplayEvents.GameEvent handler = () => droppedBack++;
            GameplayEvents.DiceDroppedbackToTray += handler;

            Drag(screen, 3, 0, 0);
            Drag(screen, 2, 0, 0);
            GameplayEvents.DiceDroppedbackToTray -= handler;

            Assert.Equal(1, droppedBack);
            Assert.Equal(3, Number(screen, 0, 0));
            Assert.Equal(new int[] { 2 }, TrayNumbers(screen));
        }

        [Fact]
        public void BoardWherePairsDoNotFitSendsNoMovesLeft()
        {
            GameplayScreen screen = Play(-1);
            GridPiece[][] grid = Grid(screen).GetGrid();
            foreach (GridPiece[] row in grid)
            {
                foreach (GridPiece cell in row)
                {
                    cell.LoadDice(new Dice.State { number = 1 });
                }
            }
            grid[0][0].DestroyDice();
            grid[4][4].DestroyDice();
            SetTray(screen, new int[] { 1 }, new int[] { 2, 2 }, new int[] { 3, 3 });
            int noMoves = 0;
            GameplayEvents.GameEvent handler = () => noMoves++;
            GameplayEvents.NoMovesLeft += handler;

            Drag(screen, 1, 0, 0);
            GameplayEvents.NoMovesLeft -= handler;

            Assert.Equal(1, noMoves);
        }

        [Fact]
        public void UndoBringsBackTheBoardTrayAndScore()
        {
            GameplayScreen screen = Play(-1);
            SetTray(screen, 4, 6, 3);
            Drag(screen, 4, 0, 0);
            Drag(screen, 6, 1, 0);
            Assert.Equal(12, Score(screen));

            screen.OnUndoPressed();
            EngineLoop.RunUntilIdle(300);

            Assert.Equal(4, Number(screen, 0, 0));
            Assert.Equal(-1, Number(screen, 1, 0));
            Assert.Equal(0, Score(screen));
            Assert.Equal(new int[] { 6, 3 }, TrayNumbers(screen));
        }

        [Fact]
        public void EndlessGameSavedAtTurnEndResumesWhenTheScreenOpensAgain()
        {
            GameplayScreen screen = Play(-2);
            SetTray(screen, 4, 6, 3);
            Drag(screen, 4, 0, 0);
            Drag(screen, 6, 1, 0);
            Drag(screen, 3, 2, 2);
            int[] tray = TrayNumbers(screen);

            screen = (GameplayScreen)TensScreenManager.ReplaceScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN);
            EngineLoop.RunUntilIdle(300);
            UnityEngine.Object.FindObjectOfType<PopupYesNo>().PressedYes();
            EngineLoop.RunUntilIdle(300);

            Assert.Equal(3, Number(screen, 2, 2));
            Assert.Equal(-1, Number(screen, 0, 0));
            Assert.Equal(12, Score(screen));
            Assert.Equal(tray, TrayNumbers(screen));
        }

        [Fact]
        public void FinishedAdventureLevelStoresItsStarsAndUnlocksTheNext()
        {
            Boot();
            MonoSingleton<LevelManager>.Instance.GetChallenges()[0].starThresholds = new int[] { 2, 3, 3 };
            GameplayScreen screen = Open(0);
            SetTray(screen, 3, 3, 4);

            Drag(screen, 3, 0, 0);
            Drag(screen, 3, 1, 0);
            Drag(screen, 4, 2, 0);

            Assert.Equal(3, SaveDataManager.GetInt("maxStars", "0", 0));
            Assert.Equal(1, MonoSingleton<LevelManager>.Instance.GetCurrentUnlockedLevel());
            Assert.Equal(0, MonoSingleton<LevelManager>.Instance.GetJustCompletedLevel());
        }

        /// <summary>
        /// Level 6 holds every kind: warps at 0 and 24, a blocker at 6, a number blocker (3) at 8, a
        /// re-roll at 12, a shifter up at 16 and a burner at 18 (index = row * 5 + column).
        /// </summary>
        [Fact]
        public void EachSpecialBlockActsOnADieLandingOnIt()
        {
            GameplayScreen screen = Play(5);
            SetTray(screen, 5, 2, 6);
            Drag(screen, 5, 2, 2);
            Drag(screen, 2, 1, 3);
            Drag(screen, 6, 3, 3);
            SetTray(screen, 1, 4);
            Drag(screen, 1, 0, 0);
            Drag(screen, 4, 1, 1);

            Assert.NotEqual(5, Number(screen, 2, 2));
            Assert.NotEqual(-1, Number(screen, 2, 2));
            Assert.Equal(2, Number(screen, 1, 2));
            Assert.Equal(-1, Number(screen, 1, 3));
            Assert.Equal(-1, Number(screen, 3, 3));
            Assert.Equal(1, Number(screen, 4, 4));
            Assert.Equal(-1, Number(screen, 0, 0));
            Assert.Equal(new int[] { 4 }, TrayNumbers(screen));

            Drag(screen, 4, 0, 1);
            Assert.Equal(7, Cell(screen, 0, 1).GetTotal(GridPiece.Direction.RIGHT));
            Assert.Equal(0, Score(screen));
        }

        [Fact]
        public void FirstGameRunsTheTutorialThenRecordsItDone()
        {
            Boot();
            MonoSingleton<LevelManager>.Instance.SetCurrentLevel(-1);
            GameplayScreen screen = (GameplayScreen)TensScreenManager.PushScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN);
            EngineLoop.RunUntilIdle(300);

            // Only the tutorial's cell takes the die, and the made row is held while it is explained.
            Drag(screen, 3, 0, 0);
            Assert.Equal(new int[] { 3 }, TrayNumbers(screen));
            Drag(screen, 3, 2, 2, 5);
            Assert.True(FTUE.FreezeGameplay());
            Assert.Equal(3, Number(screen, 0, 2));
            EngineLoop.RunUntilIdle(300);
            Assert.Equal(-1, Number(screen, 0, 2));

            Drag(screen, 4, 1, 3);
            Drag(screen, 4, 4, 1);

            Assert.True(MonoSingleton<LevelManager>.Instance.GetFTUECompeleted());
            Assert.Equal(0, GridPiece.GetNumDiceOnGrid());
            Assert.Equal(3, TrayNumbers(screen).Length);
        }
    }
}
