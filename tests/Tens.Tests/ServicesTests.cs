/*
 * Xunit tests that drive the booted game through the TestGame helpers: each one boots on a data
 * path, acts on popups, screens and managers the way the player would, runs engine frames, then
 * asserts on the scene, the bank, lives or saved settings. Booting twice on the same path stands
 * for a later start of the app, because the second boot reads the saved data the first one wrote.
 * Tests that open a level finish it with PlayToNoMovesLeft, which leaves the board full and the
 * tray unable to move.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Audio;
using Core.Utils;
using Evrario;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class ServicesTests
    {
        /// <summary>
        /// Xunit builds a new class instance for each test, so each test gets its own fresh folder
        /// under the temp path, and both boots in one test share it.
        /// </summary>
        private readonly string m_dataPath = NewDataPath();

        [Fact]
        public void DailyBonusRollsCollectsAndBanksItsCoinsOnceADay()
        {
            // The second start shows the bonus.
            Boot(m_dataPath, FirstGameDone);
            Boot(m_dataPath);
            PopupDailyBonus popup = UnityEngine.Object.FindObjectOfType<PopupDailyBonus>();
            int coins = Coins();

            // The back key while the dice roll waits for the prize.
            popup.OnRollPressed();
            // The prize must not be lost to a back press that comes during the roll; the checks
            // below compare the label, the rolling balance and the bank.
            MonoSingleton<UI.ScreenManager>.Instance.OnBackPressed();
            EngineLoop.RunUntilIdle(600);
            // The search passes true, so it also looks at inactive children; the label's tail
            // after the prefix is the prize, so "Collect 7" gives 7.
            Text collect = Array.Find(popup.gameObject.GetComponentsInChildren<Text>(true), text => text.text.StartsWith("Collect "));
            int prize = int.Parse(collect.text.Substring("Collect ".Length));
            // The rolling balance shown in the popup must add up to the same number as the label.
            int shown = popup.gameObject.GetComponentInChildren<DailyBonusRollingBalance>(true).Total();
            popup.OnCollectPressed();
            EngineLoop.RunUntilIdle(300);

            Assert.True(prize >= 3);
            Assert.Equal(shown, prize);
            Assert.Equal(coins + prize, Coins());
            // Unity's overloaded == reports a destroyed object as null, so this checks that
            // collecting destroyed the popup.
            Assert.True(popup == null);
            // A second check on the same day must open no popup.
            PopupDailyBonus.CheckForDailyBonusPopup(PopupDailyBonus.Locations.START_SCREEN);
            Assert.False(PopupBase.IsTherePopupActive());
        }

        /// <summary>
        /// A die told again to show the face it is fading to keeps that face.
        /// </summary>
        [Fact]
        public void DailyBonusDieShownTheSameFaceTwiceKeepsIt()
        {
            Boot(m_dataPath, FirstGameDone);
            Boot(m_dataPath);
            SpinnyDice die = UnityEngine.Object.FindObjectOfType<PopupDailyBonus>().gameObject.GetComponentInChildren<SpinnyDice>(true);
            // The array comes in hierarchy order and also holds any CanvasGroup on the die's own
            // object, so the face at index 2 depends on that order.
            CanvasGroup[] faces = die.gameObject.GetComponentsInChildren<CanvasGroup>(true);

            die.EnableNumber(2);
            // One frame lets the fade toward face 2 begin before the same face is asked for again;
            // ten more frames let it finish.
            EngineLoop.Frame();
            die.EnableNumber(2);
            EngineLoop.Frames(10);

            Assert.True(faces[2].gameObject.activeSelf);
            Assert.Equal(1f, faces[2].alpha);
        }

        /// <summary>
        /// Facebook refuses the login: the ranking panel opens and closes again with its loader.
        /// </summary>
        [Fact]
        public void RankingWithTheLoginRefusedClosesItsPanel()
        {
            Boot(m_dataPath, FirstGameDone);
            StartScreen start = UnityEngine.Object.FindObjectOfType<StartScreen>();

            start.OnRankingPressed();
            EngineLoop.RunUntilIdle(100);

            // Both lookups pass true because the panel and the loader are expected to be inactive
            // by now.
            Assert.False(start.gameObject.GetComponentInChildren<RankingWidget>(true).gameObject.activeSelf);
            Assert.False(start.gameObject.GetComponentInChildren<LoadingBarSpinnerWidget>(true).gameObject.activeSelf);
        }

        /// <summary>
        /// A login that the SDK accepted.
        /// </summary>
        private class AcceptedLogin : ILoginResult
        {
            /// <summary>
            /// A null error together with Cancelled set to false is what makes the result read as
            /// accepted.
            /// </summary>
            public string Error { get { return null; } }
            public bool Cancelled { get { return false; } }
            public IDictionary<string, object> ResultDictionary { get { return new Dictionary<string, object>(); } }
            public string RawResult { get { return "{}"; } }
            public AccessToken AccessToken { get { return new AccessToken(); } }
        }

        /// <summary>
        /// Facebook accepts the login but its Graph calls fail: the login fails without the
        /// business token, and the app requests wait for a later login.
        /// </summary>
        [Fact]
        public void FacebookGraphFailuresFailTheLoginAndThrowNothing()
        {
            Boot(m_dataPath, FirstGameDone);
            bool failed = false;

            // The first delegate is called on failure and sets the flag; the login-type delegate
            // is ignored here.
            FacebookAuth.AuthLoginCallback(new AcceptedLogin(), () => failed = true, type => { });
            // An exception from this call would fail the test, which is the "throw nothing" half
            // of the check.
            FacebookAuth.CheckAppRequests();

            Assert.True(failed);
        }

        /// <summary>
        /// The Facebook account belongs to another player and the player accepts the swap.
        /// </summary>
        [Fact]
        public void FacebookAccountOfAnotherPlayerSwapsOnceThePlayerAccepts()
        {
            Boot(m_dataPath, FirstGameDone);
            Hashtable other = new Hashtable { { "object_type", "player" }, { "id", "other_player" } };
            // The response carries one hit that is a player with another id, so the Facebook
            // account looks as if it belongs to someone else.
            ResponseObjectHandler handler = new ResponseObjectHandler(new Hashtable { { "hits", new ArrayList { other } } });
            FacebookAuth.LoginType? login = null;

            FacebookAuth.LoginCheckIfNeedToSwapUsers(handler, () => { }, type => login = type, null, false);
            // No login type is reported until the player answers the PopupYesNo.
            Assert.Null(login);
            UnityEngine.Object.FindObjectOfType<PopupYesNo>().PressedYes();

            Assert.Equal(FacebookAuth.LoginType.SWAP, login);
            Assert.Equal("other_player", TensServer.Instance.GetAuthPlayer().authPlayerId);
        }

        [Fact]
        public void SettingsSoundToggleIsKeptAcrossARestart()
        {
            Boot(m_dataPath, FirstGameDone);
            UnityEngine.Object.FindObjectOfType<StartScreen>().OnSettingsPressed();
            PopUpSettings settings = UnityEngine.Object.FindObjectOfType<PopUpSettings>();
            Toggle sound = settings.gameObject.GetComponentInChildren<Toggle>(true);
            Assert.True(sound.isOn);

            sound.isOn = false;
            // The toggle's value is changed first, then the settings popup's handler is called.
            settings.ToggleSFX();
            settings.OnSettingsClosed();
            EngineLoop.RunUntilIdle(100);
            Assert.True(settings == null);

            // The choice turned off before the restart must still be off after it, both in the
            // toggle and in the AudioManager.
            Boot(m_dataPath);
            UnityEngine.Object.FindObjectOfType<StartScreen>().OnSettingsPressed();
            settings = UnityEngine.Object.FindObjectOfType<PopUpSettings>();

            Assert.False(settings.gameObject.GetComponentInChildren<Toggle>(true).isOn);
            Assert.False(AudioManager.Instance.SFXEnabled);
        }

        [Fact]
        public void FailedAdventureLevelCostsALifeThatComesBackAfterTheReplenishTime()
        {
            Boot(m_dataPath, () =>
            {
                FirstGameDone();
                // With a single life, failing the level leaves none.
                SaveDataManager.SetInt("num_lives", 1);
            });
            GameplayScreen screen = Open(0);

            PlayToNoMovesLeft(screen);
            Assert.Equal(0, LivesManager.Instance.GetNumLives());
            // Retrying with no lives left must bring up PopupNoLives and must not refund the life.
            screen.OnGameOverRetryPressed();
            EngineLoop.RunUntilIdle(100);
            PopupNoLives popup = UnityEngine.Object.FindObjectOfType<PopupNoLives>();
            Assert.NotNull(popup);
            popup.OnClosePressed();
            EngineLoop.RunUntilIdle(100);
            Assert.Equal(0, LivesManager.Instance.GetNumLives());

            // Back after the replenish time: the app is started again that much later.
            long replenishTime = TensGameSettingsManager.Instance.GetGameSettings().livesSettings.replenishTime;
            // One whole replenish time plus a second's margin has passed since the last replenish:
            // with a replenish time of 600000 ms, the stamp is now minus 601000.
            SaveDataManager.SetString("last_replenish_time", (Date.GetEpochTimeMills() - replenishTime - 1000).ToString());
            // Unity destroys objects at the end of a frame; after that frame, reaching Instance
            // builds a new LivesManager that reads the saved stamp, as a fresh start would.
            UnityEngine.Object.Destroy(LivesManager.Instance.gameObject);
            EngineLoop.Frame();
            LivesManager.Instance.Touch();
            EngineLoop.Frames(40);

            Assert.Equal(1, LivesManager.Instance.GetNumLives());
        }

        /// <summary>
        /// Lives were full for two replenish times before the loss: the life lost still takes a
        /// whole replenish time to come back.
        /// </summary>
        [Fact]
        public void LifeLostAfterALongTimeAtFullLivesIsNotGivenBackAtOnce()
        {
            Boot(m_dataPath, () =>
            {
                FirstGameDone();
                long replenishTime = TensGameSettingsManager.Instance.GetGameSettings().livesSettings.replenishTime;
                // The stamp lies two replenish times back while the lives are still full, so time
                // already passed must not count toward the life lost afterwards.
                SaveDataManager.SetString("last_replenish_time", (Date.GetEpochTimeMills() - 2 * replenishTime).ToString());
            });
            GameplayScreen screen = Open(0);

            PlayToNoMovesLeft(screen);
            EngineLoop.Frames(40);

            // The count is one below the full count, so the lost life has not come back.
            Assert.Equal(4, LivesManager.Instance.GetNumLives());
        }

        /// <summary>
        /// The app was quit on a failed level's game over with the last life already lost: the
        /// next start takes no more.
        /// </summary>
        [Fact]
        public void StartAfterAQuitWithNoLivesLeftTakesNone()
        {
            Boot(m_dataPath, () =>
            {
                FirstGameDone();
                SaveDataManager.SetInt("num_lives", 0);
                // This flag lives in PlayerPrefs, not in SaveDataManager; it marks a life still to
                // be taken when the app starts.
                PlayerPrefs.SetInt("deduct_life_on_boot", 1);
            });

            Assert.Equal(0, LivesManager.Instance.GetNumLives());
        }

        [Fact]
        public void AtNoMovesLeftAWatchedVideoContinuesTheGameWithABomb()
        {
            Boot(m_dataPath, FirstGameDone);
            GameplayScreen screen = Open(-1);
            int gameOvers = 0;
            GameplayEvents.GameOverEvent onGameOver = (triggerUI, location) => gameOvers++;
            // GameOver is a static event, so the handler is removed after the continue and cannot
            // count events in later tests.
            GameplayEvents.GameOver += onGameOver;

            PlayToNoMovesLeft(screen);
            screen.OnContinuePressed();
            EngineLoop.RunUntilIdle(300);
            GameplayEvents.GameOver -= onGameOver;

            // The centre bomb cleared the 3x3 centre of the full 5x5 board.
            int empty = 0;
            // GetGrid is indexed by row first, then by column, as Cell in TestGame uses it.
            foreach (GridPiece[] row in Grid(screen).GetGrid())
            {
                empty += Array.FindAll(row, cell => cell.IsEmpty()).Length;
            }
            Assert.Equal(9, empty);
            // Continuing after the video must not fire a game over, not even the one the dead
            // board would have raised.
            Assert.Equal(0, gameOvers);
        }
    }
}
