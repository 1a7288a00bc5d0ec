using System.Collections.Generic;
using Core.Events;
using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// Holds a stack of screens, loaded by resource path, and the popups open over them, all under
    /// one canvas. Only the top screen is active.
    /// </summary>
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        private Canvas m_canvas;

        private List<Screen> m_screens = new List<Screen>();

        private List<PopupBase> m_popups = new List<PopupBase>();

        private int m_pendingPopups;

        protected override void Init()
        {
            GameObject canvasObject = new GameObject("Canvas", typeof(RectTransform));
            canvasObject.transform.SetParent(transform, false);
            m_canvas = canvasObject.AddComponent<Canvas>();
            m_canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            ((RectTransform)canvasObject.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        }

        public Canvas GetCanvas()
        {
            return m_canvas;
        }

        public int GetScreenStackCount()
        {
            return m_screens.Count;
        }

        /// <summary>
        /// Opens the screen at path on top of the stack and hides the one below. With pushBehind
        /// the new screen is drawn under the current one, which leaves over it.
        /// </summary>
        public Screen PushScreen(string path, bool pushBehind = false)
        {
            Screen previous = m_screens.Count > 0 ? m_screens[m_screens.Count - 1] : null;
            Screen screen = CreateScreen(path);
            // Screens stay under the popups that share the canvas.
            screen.transform.SetSiblingIndex(previous == null ? 0 : previous.transform.GetSiblingIndex() + (pushBehind ? 0 : 1));
            if (previous != null)
            {
                previous.gameObject.SetActive(false);
            }
            m_screens.Add(screen);
            screen.TransitionedIn();
            return screen;
        }

        /// <summary>
        /// Closes the top screen and opens the one at path in its place.
        /// </summary>
        public Screen ReplaceScreen(string path, bool pushBehind = false)
        {
            if (m_screens.Count > 0)
            {
                DestroyScreen(m_screens.Count - 1);
            }
            return PushScreen(path, pushBehind);
        }

        /// <summary>
        /// Closes every screen and opens the one at path.
        /// </summary>
        public Screen ReplaceAllScreens(string path)
        {
            while (m_screens.Count > 0)
            {
                DestroyScreen(m_screens.Count - 1);
            }
            return PushScreen(path);
        }

        /// <summary>
        /// Closes the top screen and returns to the one below it.
        /// </summary>
        public void PopScreen()
        {
            DestroyScreen(m_screens.Count - 1);
            if (m_screens.Count > 0)
            {
                Screen screen = m_screens[m_screens.Count - 1];
                screen.gameObject.SetActive(true);
                screen.TransitionedIn();
            }
        }

        /// <summary>
        /// The system back key: listeners of SystemBackPressed hear it first (screens ignore it
        /// while a popup is open), then the popup that was on top, if it is still open.
        /// </summary>
        public void OnBackPressed()
        {
            PopupBase top = GetTopPopup();
            GeneralEvents.SendSystemBackPressed();
            if (top != null && m_popups.Contains(top))
            {
                top.HandleBackPressed();
            }
        }

        public void AddPopup(PopupBase popup)
        {
            if (m_pendingPopups > 0)
            {
                m_pendingPopups--;
            }
            m_popups.Add(popup);
        }

        public void RemovePopup(PopupBase popup)
        {
            m_popups.Remove(popup);
        }

        public int GetNumPopups()
        {
            m_popups.RemoveAll(popup => popup == null);
            return m_popups.Count;
        }

        public void AddPendingPopup()
        {
            m_pendingPopups++;
        }

        public int GetNumPendingPopups()
        {
            return m_pendingPopups;
        }

        private PopupBase GetTopPopup()
        {
            return GetNumPopups() > 0 ? m_popups[m_popups.Count - 1] : null;
        }

        private Screen CreateScreen(string path)
        {
            GameObject screenObject = Instantiate(Resources.Load<GameObject>(path), m_canvas.transform);
            screenObject.SetActive(true);
            return screenObject.GetComponent<Screen>();
        }

        private void DestroyScreen(int index)
        {
            m_screens[index].gameObject.SetActive(false);
            Destroy(m_screens[index].gameObject);
            m_screens.RemoveAt(index);
        }
    }
}
