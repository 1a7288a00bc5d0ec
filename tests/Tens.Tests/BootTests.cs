/*
 * Checks where the game boots. A fresh data path lands in the tutorial game, with level number -1
 * and no start screen. Once ftue_completed is saved, a second boot on the same path opens the
 * start screen instead.
 */
using Core.Utils;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class BootTests
    {
        private readonly string m_dataPath = NewDataPath();

        [Fact]
        public void BootsToTheTutorialGameOnAFirstRunAndToTheStartScreenOnceItIsDone()
        {
            Boot(m_dataPath);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<GameplayScreen>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<StartScreen>());
            Assert.Equal(-1, MonoSingleton<LevelManager>.Instance.GetLevelNumber());

            SaveDataManager.SetBool("ftue_completed", true);
            Boot(m_dataPath);
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<StartScreen>());
            Assert.Null(UnityEngine.Object.FindObjectOfType<GameplayScreen>());
        }
    }
}
