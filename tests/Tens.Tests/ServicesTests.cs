using System;
using System.IO;
using Core.Audio;
using Core.Utils;
using Evrario;
using Evrario.Market;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class ServicesTests
    {
        private readonly string m_dataPath = NewDataPath();

        public ServicesTests()
        {
            EngineLoop.Reset(m_dataPath);
        }

        private static StartScreen ShowStartScreen()
        {
            StartScreen screen = (StartScreen)TensScreenManager.PushScreen(TensScreenManager.Screen.START_SCREEN);
            EngineLoop.RunUntilIdle(300);
            return screen;
        }

        /// <summary>
        /// Fills every empty cell with a 1 but the top-left one, leaves pairs in the tray and drops a
        /// single 1 on that cell, through the pointer handlers a finger reaches: nothing fits after it.
        /// </summary>
        private static void PlayToNoMovesLeft(GameplayScreen screen)
        {
            GridCreator grid = screen.GetComponentInChildren<GridCreator>(true);
            foreach (GridPiece[] row in grid.GetGrid())
            {
                foreach (GridPiece cell in row)
                {
                    if (cell.IsEmpty())
                    {
                        cell.LoadDice(new Dice.State { number = 1 });
                    }
                }
            }
            GridPiece target = grid.GetGrid()[0][0];
            target.DestroyDice();
            grid.GetTray().SetDiceGroups(new DiceGroup.State[]
            {
                new DiceGroup.State { diceNumbers = new int[] { 1 }, shape = DiceGroup.Shape.SINGLE },
                new DiceGroup.State { diceNumbers = new int[] { 2, 2 }, shape = DiceGroup.Shape.DOUBLE }
            });
            DiceGroup single = grid.GetTray().GetDiceGroups()[0];
            PointerEventData data = new PointerEventData(EventSystem.current);
            data.position = single.transform.position;
            ExecuteEvents.Execute(single.gameObject, data, ExecuteEvents.pointerDownHandler);
            data.position = target.transform.position;
            ExecuteEvents.Execute(single.gameObject, data, ExecuteEvents.beginDragHandler);
            ExecuteEvents.Execute(single.gameObject, data, ExecuteEvents.endDragHandler);
            ExecuteEvents.Execute(single.gameObject, data, ExecuteEvents.pointerUpHandler);
            EngineLoop.RunUntilIdle(300);
        }

        [Fact]
        public void DailyBonusRollsCollectsAndBanksItsCoinsOnceADay()
        {
            Boot();
            PopupDailyBonus.RecordBoot();
            PopupDailyBonus.RecordBoot();
            ShowStartScreen();
            PopupDailyBonus popup = UnityEngine.Object.FindObjectOfType<PopupDailyBonus>();
            int coins = Coins();

            popup.OnRollPressed();
            EngineLoop.RunUntilIdle(600);
            Text collect = Array.Find(popup.GetComponentsInChildren<Text>(true), text => text.text.StartsWith("Collect "));
            int prize = int.Parse(collect.text.Substring("Collect ".Length));
            popup.OnCollectPressed();
            EngineLoop.RunUntilIdle(300);

            Assert.True(prize >= 3);
            Assert.Equal(coins + prize, Coins());
            Assert.True(popup == null);
            PopupDailyBonus.CheckForDailyBonusPopup(PopupDailyBonus.Locations.START_SCREEN);
            Assert.False(PopupBase.IsTherePopupActive());
        }

        [Fact]
        public void SettingsSoundToggleIsKeptAcrossARestart()
        {
            Boot();
            ShowStartScreen().OnSettingsPressed();
            PopUpSettings settings = UnityEngine.Object.FindObjectOfType<PopUpSettings>();
            Toggle sound = settings.GetComponentInChildren<Toggle>(true);
            Assert.True(sound.isOn);

            sound.isOn = false;
            settings.ToggleSFX();
            settings.OnSettingsClosed();
            EngineLoop.RunUntilIdle(100);
            Assert.True(settings == null);

            EngineLoop.Reset(m_dataPath);
            Boot();
            ShowStartScreen().OnSettingsPressed();
            settings = UnityEngine.Object.FindObjectOfType<PopUpSettings>();

            Assert.False(settings.GetComponentInChildren<Toggle>(true).isOn);
            Assert.False(AudioManager.Instance.SFXEnabled);
        }

        [Fact]
        public void FailedAdventureLevelCostsALifeThatComesBackAfterTheReplenishTime()
        {
            Boot();
            SaveDataManager.SetInt("num_lives", 1);
            GameplayScreen screen = Open(0);

            PlayToNoMovesLeft(screen);
            Assert.Equal(0, LivesManager.Instance.GetNumLives());
            screen.OnGameOverRetryPressed();
            EngineLoop.RunUntilIdle(100);
            PopupNoLives popup = UnityEngine.Object.FindObjectOfType<PopupNoLives>();
            Assert.NotNull(popup);
            popup.OnClosePressed();
            EngineLoop.RunUntilIdle(100);
            Assert.Equal(0, LivesManager.Instance.GetNumLives());

            // Back after the replenish time: the app is started again that much later.
            long replenishTime = TensGameSettingsManager.Instance.GetGameSettings().livesSettings.replenishTime;
            SaveDataManager.SetString("last_replenish_time", (Date.GetEpochTimeMills() - replenishTime - 1000).ToString());
            UnityEngine.Object.Destroy(LivesManager.Instance.gameObject);
            EngineLoop.Frame();
            LivesManager.Instance.Touch();
            EngineLoop.Frames(40);

            Assert.Equal(1, LivesManager.Instance.GetNumLives());
        }

        [Fact]
        public void AtNoMovesLeftAWatchedVideoContinuesTheGameWithABomb()
        {
            Boot();
            GameplayScreen screen = Open(-1);
            int gameOvers = 0;
            GameplayEvents.GameOverEvent onGameOver = (triggerUI, location) => gameOvers++;
            GameplayEvents.GameOver += onGameOver;

            PlayToNoMovesLeft(screen);
            screen.OnContinuePressed();
            EngineLoop.RunUntilIdle(300);
            GameplayEvents.GameOver -= onGameOver;

            // The centre bomb cleared the 3x3 centre of the full 5x5 board.
            int empty = 0;
            foreach (GridPiece[] row in screen.GetComponentInChildren<GridCreator>(true).GetGrid())
            {
                empty += Array.FindAll(row, cell => cell.IsEmpty()).Length;
            }
            Assert.Equal(9, empty);
            Assert.Equal(0, gameOvers);
        }
    }
}
