using System;
using System.IO;
using Core.Utils;
using UnityEngine;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class BootTests
    {
        private readonly string m_dataPath = NewDataPath();

        /// <summary>
        /// Starts the game as the Player does: the boot scene's object carrying TensBootstrap, then frames.
        /// </summary>
        private void Boot()
        {
            EngineLoop.Reset(m_dataPath);
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Scenes/Boot"));
            EngineLoop.RunUntilIdle(600);
        }

        [Fact]
        public void BootsToTheTutorialGameOnAFirstRunAndToTheStartScreenOnceItIsDone()
        {
            Boot();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameplayScreen>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<StartScreen>());
            Assert.Equal(-1, MonoSingleton<LevelManager>.Instance.GetLevelNumber());

            SaveDataManager.SetBool("ftue_completed", true);
            Boot();
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<StartScreen>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<GameplayScreen>());
        }
    }
}
