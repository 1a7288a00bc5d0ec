using System;
using System.IO;
using System.Reflection;
using Core.Utils;
using Evrario;
using Evrario.Utils;
using TensRequests;
using TensServerObjects;
using UnityEngine;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class ServerTests
    {
        private readonly string m_dataPath = NewDataPath();

        public ServerTests()
        {
            EngineLoop.Reset(m_dataPath);
        }

        private static void BootServer()
        {
            TensServer.Instance.BootStrap();
            EngineLoop.RunUntilIdle(200);
        }

        private class CompetitionDelegate : CompetitionsServer.IDelegate
        {
            public ResponseObjectHandler list;
            public Competition sent;
            public bool failed;

            public void GetCompetitionSuccess(Competition competition) { }
            public void GetCompetitionFail() { failed = true; }
            public void GetCompetitionsSuccess(ResponseObjectHandler objHandler) { list = objHandler; }
            public void GetCompetitionsFail() { failed = true; }
            public void SendCompetitionScoreSuccess(Competition competition) { sent = competition; }
            public void SendCompetitionScoreFail() { failed = true; }
        }

        [Fact]
        public void BootStrapCreatesThenReloadsTheSamePlayer()
        {
            BootServer();
            string playerId = TensServer.Instance.GetAuthPlayer().authPlayerId;

            Assert.False(string.IsNullOrEmpty(playerId));
            Assert.Equal(playerId, MonoSingleton<PlayerHandler>.Instance.GetPlayerID());
            Assert.Equal(typeof(Competition), ServerObjectFactory.GetRegisteredType("competition"));
            Assert.Equal(typeof(TensGameSettings), ServerObjectFactory.GetRegisteredType("game"));

            EngineLoop.Reset(m_dataPath);
            TensServer.Instance.BootStrap();

            Assert.Equal(playerId, TensServer.Instance.GetAuthPlayer().authPlayerId);
            Assert.Equal(playerId, MonoSingleton<PlayerHandler>.Instance.GetPlayerID());
        }

        [Fact]
        public void CompetitionScoreIsAddedToTheTeam()
        {
            BootServer();
            CompetitionDelegate listener = new CompetitionDelegate();
            CompetitionsServer server = new CompetitionsServer(listener);

            server.GetCompetitions();
            EngineLoop.RunUntilIdle(200);
            Competition christmas = null;
            foreach (string id in listener.list.GetOrder())
            {
                Competition competition = listener.list.GetHit<Competition>(id);
                if (competition.clientID == "christmas2017")
                {
                    christmas = competition;
                }
            }
            Assert.NotNull(christmas);
            Assert.Equal(2, christmas.teams.Length);

            server.SendCompetitionTensScore(new Competitions.SendCompetitonTensScoreOptions(christmas.objectID, christmas.teams[1].teamID, 7));
            EngineLoop.RunUntilIdle(200);

            Assert.Equal(christmas.teams[1].score + 7, listener.sent.GetScore(christmas.teams[1].teamID));
            Assert.Equal(christmas.teams[0].score, listener.sent.GetScore(0));
            Assert.False(listener.failed);
        }

        [Fact]
        public void UnknownCompetitionReachesTheFailCallback()
        {
            BootServer();
            CompetitionDelegate listener = new CompetitionDelegate();

            new CompetitionsServer(listener).GetCompetition(new Competitions.GetCompetitionOptions("no_such_competition"));
            EngineLoop.RunUntilIdle(200);

            Assert.True(listener.failed);
        }

        [Fact]
        public void GameSettingsAreFilledFromTheGameDocument()
        {
            bool updated = false;
            Action onUpdate = () => updated = true;
            EvrarioEvents.GameSettingsUpdated += onUpdate;
            try
            {
                BootServer();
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
            Assert.True(done);
        }

        [Fact]
        public void GamePlayBucketKeepsTheGreaterUnlockedLevel()
        {
            BootServerAndSaveData();
            SaveDataManager.SetInt(BucketGamePlay.LEVEL_UNLOCKED_KEY, 5);
            TensSaveManager.Instance.Save(true);
            SaveDataManager.SetInt(BucketGamePlay.LEVEL_UNLOCKED_KEY, 3);

            LoadFromServer();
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
            TensSaveManager.Instance.Save(true);
            SaveDataManager.SetString(BucketCompetition.SEASON_COMPETITION_TEAM_ID, "team_green");
            SaveDataManager.SetBool(BucketCompetition.SEASON_COMPETITION_ACKNOWLEDGED, false);
            SaveDataManager.SetInt(BucketCompetition.SEASON_COMPETITION_PERSONAL_PROGRESS, 55);

            LoadFromServer();

            Assert.Equal("team_red", SaveDataManager.GetString(BucketCompetition.SEASON_COMPETITION_TEAM_ID));
            Assert.True(SaveDataManager.GetBool(BucketCompetition.SEASON_COMPETITION_ACKNOWLEDGED));
            Assert.Equal(55, SaveDataManager.GetInt(BucketCompetition.SEASON_COMPETITION_PERSONAL_PROGRESS, 0));
        }

        [Fact]
        public void SeasonalShopScreenOnlyWhenTheSettingsAskForIt()
        {
            BootServer();
            MethodInfo getScreenName = typeof(TensScreenManager).GetMethod("GetScreenName", BindingFlags.NonPublic | BindingFlags.Static);
            TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

            settings.showValentinesPopup = false;
            Assert.Equal("Prefabs/Screens/ShopScreen", getScreenName.Invoke(null, new object[] { TensScreenManager.Screen.SHOP_SCREEN }));

            settings.showValentinesPopup = true;
            Assert.Equal("Prefabs/Screens/Seasonal/ShopScreenValentines", getScreenName.Invoke(null, new object[] { TensScreenManager.Screen.SHOP_SCREEN }));
            Assert.Equal("Prefabs/Screens/StartScreen", getScreenName.Invoke(null, new object[] { TensScreenManager.Screen.START_SCREEN }));
        }
    }
}
