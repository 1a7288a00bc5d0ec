using System;
using System.IO;
using Core.Utils;
using Evrario.Market;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Tens.Tests
{
    /// <summary>
    /// The game booted through its boot scene, the screens opened as the start screen or the map
    /// opens them, and a finger's moves on the board.
    /// </summary>
    public static class TestGame
    {
        public static string NewDataPath()
        {
            return Path.Combine(Path.GetTempPath(), "tens_" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Starts the engine empty on the data path, with the deal seeded so that tests know it.
        /// </summary>
        public static void Reset(string dataPath)
        {
            EngineLoop.Reset(dataPath);
            UnityEngine.Random.InitState(12345);
        }

        /// <summary>
        /// Starts the game as the Player does: the boot scene's object carrying TensBootstrap, then
        /// frames. save, if given, first writes the saved data that an earlier run left.
        /// </summary>
        public static void Boot(string dataPath, Action save = null)
        {
            if (save != null)
            {
                Reset(dataPath);
                TensSaveManager.Instance.Touch();
                save();
            }
            Reset(dataPath);
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Boot"));
            EngineLoop.RunUntilIdle(600);
        }

        /// <summary>
        /// Saved data of a player who has played the first game, so the boot opens the start screen.
        /// </summary>
        public static void FirstGameDone()
        {
            SaveDataManager.SetBool("ftue_completed", true);
        }

        /// <summary>
        /// Opens the level over the start screen.
        /// </summary>
        public static GameplayScreen Open(int level)
        {
            MonoSingleton<LevelManager>.Instance.SetCurrentLevel(level);
            GameplayScreen screen = (GameplayScreen)TensScreenManager.PushScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN);
            EngineLoop.RunUntilIdle(300);
            return screen;
        }

        public static int Coins()
        {
            return MonoSingleton<BankManager>.Instance.GetCurrencyBalance(TensCurrencies.CURRENCY_COINS);
        }

        public static GridCreator Grid(GameplayScreen screen)
        {
            return screen.gameObject.GetComponentInChildren<GridCreator>(true);
        }

        public static GridPiece Cell(GameplayScreen screen, int column, int row)
        {
            return Grid(screen).GetGrid()[row][column];
        }

        /// <summary>
        /// Puts these groups in the tray: one die each, or a pair with the second die above.
        /// </summary>
        public static void SetTray(GameplayScreen screen, params int[][] groups)
        {
            DiceGroup.State[] states = Array.ConvertAll(groups, numbers => new DiceGroup.State
            {
                diceNumbers = numbers,
                shape = numbers.Length == 1 ? DiceGroup.Shape.SINGLE : DiceGroup.Shape.DOUBLE
            });
            Grid(screen).GetTray().SetDiceGroups(states);
        }

        public static void SetTray(GameplayScreen screen, params int[] singles)
        {
            SetTray(screen, Array.ConvertAll(singles, number => new int[] { number }));
        }

        /// <summary>
        /// Drags the tray group whose first die shows the number so that die lands on the cell,
        /// through the pointer handlers a finger reaches, then runs the turn for up to frames.
        /// </summary>
        public static void Drag(GameplayScreen screen, int number, int column, int row, int frames = 300)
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

        /// <summary>
        /// Puts a 1 on every empty cell but the given ones (column, row).
        /// </summary>
        public static void FillBoard(GameplayScreen screen, params (int column, int row)[] leftEmpty)
        {
            GridPiece[][] cells = Grid(screen).GetGrid();
            for (int row = 0; row < cells.Length; row++)
            {
                for (int column = 0; column < cells[row].Length; column++)
                {
                    if (cells[row][column].IsEmpty() && Array.IndexOf(leftEmpty, (column, row)) < 0)
                    {
                        cells[row][column].LoadDice(new Dice.State { number = 1 });
                    }
                }
            }
        }

        /// <summary>
        /// Fills the board but the top-left cell, leaves a single 1 and a pair in the tray and drops
        /// the 1 on that cell: nothing fits after it.
        /// </summary>
        public static void PlayToNoMovesLeft(GameplayScreen screen)
        {
            FillBoard(screen, (0, 0));
            SetTray(screen, new int[] { 1 }, new int[] { 2, 2 });
            Drag(screen, 1, 0, 0);
        }
    }
}
