/*
 * Checks the server layer and save-data sync: player creation and reload, competition fetching and
 * team scoring, and settings filled from the server's game document. It also checks how each save
 * bucket merges server values with local ones on load. Tests start TensServer on a per-test data
 * path, then run the engine loop so requests complete. After that they assert on singletons and
 * SaveDataManager. Each merge test follows the same pattern: Save(true), then change local values,
 * then call LoadFromServer, so server and local values differ.
 */
using System;
using Core.Utils;
using Evrario;
using Evrario.Utils;
using TensRequests;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class ServerTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets a fresh data path that the
        /// constructor resets.
        /// </summary>
        private readonly string m_dataPath = NewDataPath();

        public ServerTests()
        {
            Reset(m_dataPath);
        }

        /// <summary>
        /// Starts the server and runs the loop so the player is created or loaded before the caller
        /// continues.
        /// </summary>
        private static void BootServer()
        {
            TensServer.Instance.BootStrap();
            EngineLoop.RunUntilIdle(200);
        }

        /// <summary>
        /// Records what competition requests return. The fetched competition is kept, any of the
        /// three fail callbacks sets failed, and the other successes are ignored.
        /// </summary>
        private class CompetitionDelegate : CompetitionsServer.IDelegate
        {
            public Competition competition;
            public bool failed;

            public void GetCompetitionSuccess(Competition competition) { this.competition = competition; }
            public void GetCompetitionFail() { failed = true; }
            public void GetCompetitionsSuccess(ResponseObjectHandler objHandler) { }
            public void GetCompetitionsFail() { failed = true; }
            public void SendCompetitionScoreSuccess(Competition competition) { }
            public void SendCompetitionScoreFail() { failed = true; }
        }

        [Fact]
        public void BootStrapCreatesThenReloadsTheSamePlayer()
        {
            BootServer();
            string playerId = TensServer.Instance.GetAuthPlayer().authPlayerId;

            Assert.False(string.IsNullOrEmpty(playerId));
            Assert.Equal(playerId, MonoSingleton<PlayerHandler>.Instance.GetPlayerID());
            // Booting also registers the server object types under the names "competition" and
            // "game".
            Assert.Equal(typeof(Competition), ServerObjectFactory.GetRegisteredType("competition"));
            Assert.Equal(typeof(TensGameSettings), ServerObjectFactory.GetRegisteredType("game"));

            Reset(m_dataPath);
            // The loop is not run after this second boot, so the player must come straight back
            // from what the first boot stored under the same data path.
            TensServer.Instance.BootStrap();

            Assert.Equal(playerId, TensServer.Instance.GetAuthPlayer().authPlayerId);
            Assert.Equal(playerId, MonoSingleton<PlayerHandler>.Instance.GetPlayerID());
        }

        /// <summary>
        /// The team's total as the server holds it now.
        /// </summary>
        private static int TeamScore(string competitionID, string teamID)
        {
            // A fresh listener and CompetitionsServer per call keep earlier results from leaking
            // in. If the request fails, competition stays null and GetScore throws.
            CompetitionDelegate listener = new CompetitionDelegate();
            new CompetitionsServer(listener).GetCompetition(new Competitions.GetCompetitionOptions(competitionID));
            EngineLoop.RunUntilIdle(200);
            return listener.competition.GetScore(teamID);
        }

        /// <summary>
        /// A player picks a team in the competition popup that the start screen shows, then ends an
        /// endless game with two tens made.
        /// </summary>
        [Fact]
        public void CompetitionScoreIsAddedToTheTeam()
        {
            Boot(m_dataPath, FirstGameDone);
            PopupSeasonCompetition popup = UnityEngine.Object.FindObjectOfType<PopupSeasonCompetition>();
            // Continue, pick the left team, continue again: this order joins a team, and the loop
            // run afterwards lets the joined competition and team IDs be saved.
            popup.PressedContinuePlayingButton();
            popup.OnTeamLeftPressed();
            popup.PressedContinuePlayingButton();
            EngineLoop.RunUntilIdle(200);
            string competitionID = SaveDataManager.GetString(BucketCompetition.SEASON_COMPETITION_ID);
            string teamID = SaveDataManager.GetString(BucketCompetition.SEASON_COMPETITION_TEAM_ID);
            // The score is read after joining and before playing, so the check below measures only
            // this game.
            int before = TeamScore(competitionID, teamID);

            // Open(-1) starts the endless game; the tray and drags below make two tens.
            GameplayScreen screen = Open(-1);
            SetTray(screen, 4, 6, 4);
            Drag(screen, 4, 0, 0);
            Drag(screen, 6, 1, 0);
            Drag(screen, 4, 0, 0);
            SetTray(screen, 6);
            Drag(screen, 6, 1, 0);
            PlayToNoMovesLeft(screen);
            // Declining the continue offer ends the game, and the loop then runs until the score
            // has been sent.
            screen.OnNoThanksPressed();
            EngineLoop.RunUntilIdle(300);

            // The two tens must add exactly 2 to the team's total.
            Assert.Equal(before + 2, TeamScore(competitionID, teamID));
        }

        [Fact]
        public void UnknownCompetitionReachesTheFailCallback()
        {
            BootServer();
            CompetitionDelegate listener = new CompetitionDelegate();

            // An ID the server doesn't know must end in a fail callback, not an exception or
            // silence.
            new CompetitionsServer(listener).GetCompetition(new Competitions.GetCompetitionOptions("no_such_competition"));
            EngineLoop.RunUntilIdle(200);

            Assert.True(listener.failed);
        }

        [Fact]
        public void CompetitionIsRunningOnlyWhileItHasTimeLeft()
        {
            // 1000 ms left counts as started, and 0 does not.
            Assert.True(new Competition { msRemaining = 1000 }.GetHasStarted());
            Assert.False(new Competition { msRemaining = 0 }.GetHasStarted());
        }

        [Fact]
        public void GameSettingsAreFilledFromTheGameDocument()
        {
            bool updated = false;
            Action onUpdate = () => updated = true;
            // The event is static, so the handler is removed in finally. This keeps it from firing
            // in later tests even when the boot throws.
            EvrarioEvents.GameSettingsUpdated += onUpdate;
            try
            {
                BootServer();
                // The settings are asked for before the loop runs, and the update event must fire
                // while the loop completes the load.
                TensGameSettingsManager.Instance.GetGameSettings();
                EngineLoop.RunUntilIdle(200);
            }
            finally
            {
                EvrarioEvents.GameSettingsUpdated -= onUpdate;
            }
            TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

            Assert.True(updated);
            Assert.Equal(1, settings.noAdsProduct);
            Assert.Equal(1000, settings.dailyBonusProbabilitySets[1].coinsThreshold);
            Assert.Equal(750, settings.softCurrencySettings.diceCurrencyCost["tens_dice_three"]);
            Assert.Equal(3, settings.adsBeforeFirstNoAdsOffer);
            Assert.Equal("Push.InProgressTitle", settings.inProgressPushNotificationInfos[0].title);
            // The base manager must return the very same object, so code reading
            // GameSettingsManager sees the Tens fields.
            Assert.Same(settings, GameSettingsManager.Instance.GetGameSettings());
        }

        private static void BootServerAndSaveData()
        {
            BootServer();
            TensSaveManager.Instance.Touch();
        }

        private static void LoadFromServer()
        {
            bool done = false;
            TensSaveManager.Instance.LoadFromServer(() => done = true);
            EngineLoop.RunUntilIdle(200);
            // Fails the test if the load's callback did not run within the loop.
            Assert.True(done);
        }

        [Fact]
        public void GamePlayBucketKeepsTheGreaterUnlockedLevel()
        {
            BootServerAndSaveData();
            // 5 is saved to the server, then the local value drops to 3.
            SaveDataManager.SetInt(BucketGamePlay.LEVEL_UNLOCKED_KEY, 5);
            TensSaveManager.Instance.Save(true);
            SaveDataManager.SetInt(BucketGamePlay.LEVEL_UNLOCKED_KEY, 3);

            LoadFromServer();
            // The greater value wins in both directions: server 5 beats local 3, then local 8
            // beats the server's 5.
            Assert.Equal(5, SaveDataManager.GetInt(BucketGamePlay.LEVEL_UNLOCKED_KEY, 0));

            SaveDataManager.SetInt(BucketGamePlay.LEVEL_UNLOCKED_KEY, 8);
            LoadFromServer();
            Assert.Equal(8, SaveDataManager.GetInt(BucketGamePlay.LEVEL_UNLOCKED_KEY, 0));
        }

        [Fact]
        public void ScoreBarBucketTakesAHigherServerHighScoreAndAnnouncesIt()
        {
            int announced = 0;
            TensSaveManager.HighScoreUpdateDelegate onHighScore = score => announced = score;
            TensSaveManager.HighScoreUpdated += onHighScore;
            try
            {
                BootServerAndSaveData();
                // The "-1" key part is passed as it stands in every call; 900 goes to the server
                // and 400 stays local.
                SaveDataManager.SetInt(BucketScoreBar.HIGHSCORE_KEY, "-1", 900);
                TensSaveManager.Instance.Save(true);
                SaveDataManager.SetInt(BucketScoreBar.HIGHSCORE_KEY, "-1", 400);

                LoadFromServer();
            }
            finally
            {
                TensSaveManager.HighScoreUpdated -= onHighScore;
            }

            Assert.Equal(900, SaveDataManager.GetInt(BucketScoreBar.HIGHSCORE_KEY, "-1", 0));
            // The server's higher score replaces the local one and is announced through
            // HighScoreUpdated with that value.
            Assert.Equal(900, announced);
        }

        [Fact]
        public void CompetitionBucketTakesTheServerTeamAndKeepsOtherLocalValues()
        {
            BootServerAndSaveData();
            SaveDataManager.SetString(BucketCompetition.SEASON_COMPETITION_ID, "competition_christmas2017");
            SaveDataManager.SetString(BucketCompetition.SEASON_COMPETITION_TEAM_ID, "team_red");
            SaveDataManager.SetInt(BucketCompetition.SEASON_COMPETITION_TEAM_TYPE, 1);
            SaveDataManager.SetBool(BucketCompetition.SEASON_COMPETITION_ACKNOWLEDGED, true);
            SaveDataManager.SetInt(BucketCompetition.SEASON_COMPETITION_PERSONAL_PROGRESS, 40);
            // Team red, acknowledged and progress 40 go to the server; the local copy then changes
            // team, acknowledgement and progress.
            TensSaveManager.Instance.Save(true);
            SaveDataManager.SetString(BucketCompetition.SEASON_COMPETITION_TEAM_ID, "team_green");
            SaveDataManager.SetBool(BucketCompetition.SEASON_COMPETITION_ACKNOWLEDGED, false);
            SaveDataManager.SetInt(BucketCompetition.SEASON_COMPETITION_PERSONAL_PROGRESS, 55);

            LoadFromServer();

            // Team and acknowledgement come from the server, while personal progress keeps the
            // local 55 rather than the server's 40.
            Assert.Equal("team_red", SaveDataManager.GetString(BucketCompetition.SEASON_COMPETITION_TEAM_ID));
            Assert.True(SaveDataManager.GetBool(BucketCompetition.SEASON_COMPETITION_ACKNOWLEDGED));
            Assert.Equal(55, SaveDataManager.GetInt(BucketCompetition.SEASON_COMPETITION_PERSONAL_PROGRESS, 0));
        }

        [Fact]
        public void SeasonalShopScreenOnlyWhenTheSettingsAskForIt()
        {
            Boot(m_dataPath, FirstGameDone);
            TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

            settings.showValentinesPopup = false;
            TensScreenManager.PushScreen(TensScreenManager.Screen.SHOP_SCREEN);
            // Unity names instantiated copies with a "(Clone)" suffix, so the name tells which
            // prefab was pushed.
            Assert.Equal("ShopScreen(Clone)", UnityEngine.Object.FindObjectOfType<ShopScreen>().name);

            settings.showValentinesPopup = true;
            TensScreenManager.PushScreen(TensScreenManager.Screen.SHOP_SCREEN);
            Assert.Equal("ShopScreenValentines(Clone)", UnityEngine.Object.FindObjectOfType<ShopScreen>().name);
        }

        /// <summary>
        /// Before the store's products are known the Valentine cell still counts down to the end of
        /// the competition.
        /// </summary>
        [Fact]
        public void SeasonalCellCountsDownBeforeItsProductIsKnown()
        {
            Boot(m_dataPath, FirstGameDone);
            TensGameSettingsManager.Instance.GetGameSettings().showValentinesPopup = true;
            // The Valentine product is removed from the product list, so the cell is built before
            // its product is known.
            MonoSingleton<Evrario.Market.ProductManager>.Instance.GetAllProducts().RemoveAll(product => product.clientID == "Dice Skin 0 Valentines");

            TensScreenManager.PushScreen(TensScreenManager.Screen.SHOP_SCREEN);
            EngineLoop.RunUntilIdle(100);

            Text timer = Array.Find(UnityEngine.Object.FindObjectOfType<SeasonalShopCell>().gameObject.GetComponentsInChildren<Text>(true), text => text.name == "m_timer");
            // The timer must still show a countdown, whose text ends in "s".
            Assert.EndsWith("s", timer.text);
        }
    }
}
