/*
 * Exercises the shared UI services. It shows a yes/no popup over a pushed test screen and checks
 * that the popup answers through its callback, closes unless told not to, and ignores the back
 * key. It also checks that the full-screen loading spinner stays on while any request is still
 * outstanding. Every test starts from a reset game on a new data path.
 */
using System;
using Core.Utils;
using UI;
using UnityEngine;
using Xunit;
using static Tens.Tests.TestGame;

namespace Tens.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every fact.
        /// </summary>
        public CoreTests()
        {
            Reset(NewDataPath());
        }

        /// <summary>
        /// Pushes a screen before showing the popup; the first test then checks that the popup is a
        /// direct child of the ScreenManager's canvas.
        /// </summary>
        private static PopupYesNo ShowYesNoOverScreen(Action<int> callback)
        {
            MonoSingleton<ScreenManager>.Instance.PushScreen("Prefabs/Screens/TestLevelScreen");
            return PopupBase.ShowPopup<PopupYesNo>(PopupYesNo.PREFAB_NAME, callback).Init("Quit?", "Progress is lost.");
        }

        [Fact]
        public void PopupYesNoAnswersThePressedButtonAndCloses()
        {
            int answer = -1;
            PopupYesNo popup = ShowYesNoOverScreen(button => answer = button);
            Assert.Same(MonoSingleton<ScreenManager>.Instance.GetCanvas().transform, popup.transform.parent);

            popup.PressedYes();
            Assert.Equal(PopupYesNo.YES, answer);
            Assert.False(PopupBase.IsTherePopupActive());
            // IsTherePopupActive is already false, but the object is destroyed only during the
            // next frame; after that, Unity's overloaded == compares it equal to null.
            EngineLoop.Frame();
            Assert.True(popup == null);
        }

        [Fact]
        public void PopupYesNoStaysOpenAfterNotAutoClose()
        {
            int answer = -1;
            PopupYesNo popup = ShowYesNoOverScreen(button => answer = button).NotAutoClose();

            popup.PressedNo();
            EngineLoop.Frame();
            Assert.Equal(PopupYesNo.NO, answer);
            Assert.Equal(1, PopupBase.NumPopupsActive());
            Assert.True(popup != null);
        }

        [Fact]
        public void BackKeyDoesNotAnswerOrClosePopupYesNo()
        {
            int answer = -1;
            PopupYesNo popup = ShowYesNoOverScreen(button => answer = button);

            // The popup stays up after the back key, so the callback keeps its initial -1.
            MonoSingleton<ScreenManager>.Instance.OnBackPressed();
            EngineLoop.Frame();
            Assert.Equal(-1, answer);
            Assert.True(popup != null && PopupBase.IsTherePopupActive());
        }

        [Fact]
        public void FullScreenLoadingShowsItsSpinnerUntilEveryRequestHasAnswered()
        {
            FullScreenLoading loading = MonoSingleton<FullScreenLoading>.Instance;
            GameObject spinner = MonoSingleton<ScreenManager>.Instance.GetCanvas().gameObject.GetComponentInChildren<LoadingSpinnerWidget>(true).gameObject;
            Assert.False(spinner.activeSelf);

            // Two requests sent and one answered leave one outstanding, so the spinner stays on.
            // It goes off only when the second answer brings the count back to zero.
            loading.RequestSent();
            loading.RequestSent();
            loading.RequestReceived();
            Assert.True(spinner.activeSelf);

            loading.RequestReceived();
            Assert.False(spinner.activeSelf);
        }
    }
}
