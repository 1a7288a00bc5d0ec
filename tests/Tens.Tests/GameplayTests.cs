/*
 * Plays real games through the test harness and checks the rules: rows that add up to ten clear
 * and score, drops on an occupied cell bounce back, and running out of moves is detected. It also
 * covers rotation unlocked by a video, undo, server price lists, pause timing, game over, resuming
 * an endless game, adventure stars and unlocks, the level map, special blocks and the tutorial.
 * SetTray fixes the tray's dice, and Drag moves the die with a given number to a column and row.
 * Board numbers, tray contents and score are read back through the helpers below.
 */
using System;
using System.Reflection;
using System.Threading;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class GameplayTests
    {
        private readonly string m_dataPath = NewDataPath();

        /// <summary>
        /// Boots on this test's own data path with FirstGameDone, then opens the given level
        /// through Open.
        /// </summary>
        private GameplayScreen Play(int level)
        {
            Boot(m_dataPath, FirstGameDone);
            return Open(level);
        }

        /// <summary>
        /// An empty cell and a blocker both read as -1, so one value covers a cleared cell and an
        /// unplayable one; any other cell gives its die's number.
        /// </summary>
        private static int Number(GameplayScreen screen, int column, int row)
        {
            GridPiece cell = Cell(screen, column, row);
            return cell.IsEmpty() || cell.IsBlocker() ? -1 : cell.GetDiceState().number;
        }

        /// <summary>
        /// Gives one entry per dice group, taken from the group's first die, so a pair shows only
        /// its first number.
        /// </summary>
        private static int[] TrayNumbers(GameplayScreen screen)
        {
            return Array.ConvertAll(Grid(screen).GetTray().GetDiceGroups(), g => g.GetState().diceNumbers[0]);
        }

        private static int Score(GameplayScreen screen)
        {
            // Passing true finds the ScoreBar even while it is inactive.
            return screen.gameObject.GetComponentInChildren<ScoreBar>(true).Score;
        }

        [Fact]
        public void RowOfTenClearsAndScoresItsDice()
        {
            GameplayScreen screen = Play(-1);
            SetTray(screen, 5, 4, 6);

            // The 5 goes to the far corner, so it takes no part in the row built at (0,0) and
            // (1,0).
            Drag(screen, 5, 4, 4);
            Drag(screen, 4, 0, 0);
            Assert.Equal(4, Number(screen, 0, 0));
            // 4 at (0,0) plus 6 at (1,0) make ten across, so both cells clear while the 5 stays;
            // the score asserted afterwards is 2.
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
            // GameplayEvents' events are static, so the handler is removed before the asserts;
            // otherwise it would outlive this test.
            GameplayEvents.GameEvent handler = () => droppedBack++;
            GameplayEvents.DiceDroppedbackToTray += handler;

            Drag(screen, 3, 0, 0);
            // (0,0) already holds the 3, so the 2 bounces back: the cell keeps its 3 and the tray
            // is left with just the 2.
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
            int noMoves = 0;
            GameplayEvents.GameEvent handler = () => noMoves++;
            GameplayEvents.NoMovesLeft += handler;

            PlayToNoMovesLeft(screen);
            GameplayEvents.NoMovesLeft -= handler;

            Assert.Equal(1, noMoves);
        }

        /// <summary>
        /// Only two cells side by side and one more are left. A video unlocks the pair's rotation
        /// and turns it flat; turned upright again it still lets the game go on after the single is
        /// dropped, and turned flat it fits those two cells.
        /// </summary>
        [Fact]
        public void ATurnedPairFitsOnceRotationIsUnlocked()
        {
            GameplayScreen screen = Play(-1);
            // The free cells left are (0,0) and (1,0) side by side plus (4,4). The tray holds the
            // pair 2-3 and the single 1.
            FillBoard(screen, (0, 0), (1, 0), (4, 4));
            SetTray(screen, new int[] { 2, 3 }, new int[] { 1 });
            PayForRotateWidget rotate = Grid(screen).GetTray().gameObject.GetComponentInChildren<PayForRotateWidget>(false);
            int noMoves = 0;
            GameplayEvents.GameEvent handler = () => noMoves++;
            GameplayEvents.NoMovesLeft += handler;

            // Running the engine until it is idle lets the paid unlock finish before PressedRotate
            // is used.
            rotate.PressedPayForRotate();
            EngineLoop.RunUntilIdle(100);
            rotate.PressedRotate();
            Drag(screen, 1, 4, 4);
            GameplayEvents.NoMovesLeft -= handler;
            Assert.Equal(0, noMoves);

            // Turned flat again, the pair is dragged by its 2 to (1,0). It lands with the 2 on
            // that cell and the 3 to its left at (0,0).
            rotate.PressedRotate();
            Drag(screen, 2, 1, 0);
            Assert.Equal(3, Number(screen, 0, 0));
            Assert.Equal(2, Number(screen, 1, 0));
        }

        [Fact]
        public void UndoBringsBackTheBoardTrayAndScore()
        {
            GameplayScreen screen = Play(-1);
            // 4 at (0,0) and 6 at (1,0) bring the score to 12 here; the 3 stays in the tray.
            SetTray(screen, 4, 6, 3);
            Drag(screen, 4, 0, 0);
            Drag(screen, 6, 1, 0);
            Assert.Equal(12, Score(screen));

            // A single undo reverts only the last drop. (0,0) keeps its 4, (1,0) empties, the
            // score returns to 0 and the 6 goes back ahead of the 3. The engine runs until idle
            // before these checks.
            screen.OnUndoPressed();
            EngineLoop.RunUntilIdle(300);

            Assert.Equal(4, Number(screen, 0, 0));
            Assert.Equal(-1, Number(screen, 1, 0));
            Assert.Equal(0, Score(screen));
            Assert.Equal(new int[] { 6, 3 }, TrayNumbers(screen));
        }

        /// <summary>
        /// The server shortens the undo price list below the step this game has reached: the
        /// button shows the last price.
        /// </summary>
        [Fact]
        public void UndoPriceStepPastAShorterServerListShowsTheLastPrice()
        {
            GameplayScreen screen = Play(-1);
            // Step 2 lies past the end of the two-entry list {50, 100}, so the expected price is
            // the last entry, 100.
            GamePlaySaveManager.SetUndoCoinCostIndex(2);
            TensGameSettingsManager.Instance.GetGameSettings().softCurrencySettings.undoCoinCosts = new int[] { 50, 100 };

            // Replacing the settings array sends no notice by itself, so the event is raised for
            // the screen to refresh its price text.
            Evrario.Utils.EvrarioEvents.SendGameSettingsUpdatedEvent();

            // The price text is found by its object name, inactive objects included.
            Text price = Array.Find(screen.gameObject.GetComponentsInChildren<Text>(true), text => text.name == "m_coinPrice");
            Assert.Equal("100", price.text);
        }

        /// <summary>
        /// The game's time adds up over the sessions between the app's pauses.
        /// </summary>
        [Fact]
        public void GameTimeAddsUpOverPausesOfTheApp()
        {
            ScoreBar bar = Play(-1).gameObject.GetComponentInChildren<ScoreBar>(true);

            // Each of the two 100 ms sleeps ends with a pause and a resume. The assertion of at
            // least 200 matches those two sleeps added together.
            for (int i = 0; i < 2; i++)
            {
                Thread.Sleep(100);
                EngineLoop.Pause(true);
                EngineLoop.Pause(false);
            }

            Assert.True(bar.GetCumulativeGameLength() >= 200);
        }

        /// <summary>
        /// A game screen whose prefab has no cross-promotion still ends the game and keeps its
        /// high score.
        /// </summary>
        [Fact]
        public void GameOverWithoutACrossPromotionKeepsTheHighScore()
        {
            GameplayScreen screen = Play(-1);
            // Clears the private m_crossPromotionModel field by reflection. GetField returns null
            // if GameplayScreen has no field of that name, and SetValue would then throw.
            typeof(GameplayScreen).GetField("m_crossPromotionModel", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(screen, null);
            SetTray(screen, 4, 6, 3);
            Drag(screen, 4, 0, 0);
            Drag(screen, 6, 1, 0);

            PlayToNoMovesLeft(screen);
            screen.OnNoThanksPressed();
            EngineLoop.RunUntilIdle(300);

            // The 4 and the 6 scored 12, and that must be kept as the high score after No Thanks
            // ends the game.
            Assert.Equal(12, SaveDataManager.GetInt("highscore", "-1", 0));
        }

        [Fact]
        public void EndlessGameSavedAtTurnEndResumesWhenTheScreenOpensAgain()
        {
            GameplayScreen screen = Play(-2);
            SetTray(screen, 4, 6, 3);
            Drag(screen, 4, 0, 0);
            Drag(screen, 6, 1, 0);
            Drag(screen, 3, 2, 2);
            // The tray is recorded after the third drop; the 4 and the 6 have already cleared as a
            // ten, which is why (0,0) later reads -1.
            int[] tray = TrayNumbers(screen);

            // Replacing the screen builds a fresh gameplay screen. The popup it shows is answered
            // Yes, and the 3 at (2,2), the score of 12 and the recorded tray must all come back.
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
            Boot(m_dataPath, FirstGameDone);
            // With thresholds {2, 3, 3}, a small score already reaches three stars. The dice 3, 3
            // and 4 fill row 0 to exactly ten, so the level completes, 3 stars are stored and
            // level 1 unlocks.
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
        /// The map rebuilt around a section without scrolling: its tiles open their levels.
        /// </summary>
        [Fact]
        public void MapRebuiltAroundASectionOpensItsLevels()
        {
            Boot(m_dataPath, FirstGameDone);
            UnityEngine.Object.FindObjectOfType<StartScreen>().OnPlayPressed();
            EngineLoop.RunUntilIdle(300);
            ChallengeScreen map = UnityEngine.Object.FindObjectOfType<ChallengeScreen>();

            // Section 0 is rebuilt without scrolling, and one frame runs before the first
            // LevelTile found is pressed; the level that opens is 0.
            map.ScrollToChunk(0, false);
            EngineLoop.Frame();
            map.gameObject.GetComponentInChildren<LevelTile>().OnPressedCell();
            EngineLoop.RunUntilIdle(300);

            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameplayScreen>());
            Assert.Equal(0, MonoSingleton<LevelManager>.Instance.GetLevelNumber());
        }

        /// <summary>
        /// An undo takes the score back below the first star: running out of moves then fails the
        /// level.
        /// </summary>
        [Fact]
        public void LevelWhoseFirstStarIsUndoneFailsAtNoMovesLeft()
        {
            Boot(m_dataPath, FirstGameDone);
            // With thresholds {2, 100, 100}, the 4 at (4,4) and the 6 at (3,4) make ten in row 4.
            // The undo then takes the score back below 2, so the level fails at no moves left and
            // level 0 stays the highest unlocked.
            MonoSingleton<LevelManager>.Instance.GetChallenges()[0].starThresholds = new int[] { 2, 100, 100 };
            GameplayScreen screen = Open(0);
            SetTray(screen, 4, 6, 3);
            Drag(screen, 4, 4, 4);
            Drag(screen, 6, 3, 4);
            screen.OnUndoPressed();
            EngineLoop.RunUntilIdle(300);

            PlayToNoMovesLeft(screen);

            Assert.Equal(0, MonoSingleton<LevelManager>.Instance.GetCurrentUnlockedLevel());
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
            // The 5 lands on the re-roll at index 12 and gets a new number. The 2 on the shifter
            // at index 16 ends one row up at (1,2). The 6 on the burner at index 18 is removed.
            Drag(screen, 5, 2, 2);
            Drag(screen, 2, 1, 3);
            Drag(screen, 6, 3, 3);
            SetTray(screen, 1, 4);
            // The 1 enters the warp at index 0 and comes out at index 24, (4,4). The 4 dropped on
            // the blocker at index 6 returns to the tray.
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

            // The 4 at (0,1) plus the number blocker's 3 at (3,1) total 7 to the right. That is
            // short of ten, so nothing scores.
            Drag(screen, 4, 0, 1);
            Assert.Equal(7, Cell(screen, 0, 1).GetTotal(GridPiece.Direction.RIGHT));
            Assert.Equal(0, Score(screen));
        }

        [Fact]
        public void FirstGameRunsTheTutorialThenRecordsItDone()
        {
            Boot(m_dataPath);
            GameplayScreen screen = UnityEngine.Object.FindObjectOfType<GameplayScreen>();

            // Only the tutorial's cell takes the die, and the made row is held while it is explained.
            Drag(screen, 3, 0, 0);
            // The drop on (0,0) was refused, so the 3 is still in the tray.
            Assert.Equal(new int[] { 3 }, TrayNumbers(screen));
            Drag(screen, 3, 2, 2, 5);
            Assert.True(FTUE.FreezeGameplay());
            Assert.Equal(3, Number(screen, 0, 2));
            EngineLoop.RunUntilIdle(300);
            Assert.Equal(-1, Number(screen, 0, 2));

            // After these two drops the FTUE is recorded as completed, no dice remain on the grid
            // and the tray holds three groups.
            Drag(screen, 4, 1, 3);
            Drag(screen, 4, 4, 1);

            Assert.True(MonoSingleton<LevelManager>.Instance.GetFTUECompeleted());
            Assert.Equal(0, GridPiece.GetNumDiceOnGrid());
            Assert.Equal(3, TrayNumbers(screen).Length);
        }
    }
}
