using System;
using UI;
using UnityEngine;

namespace Core.Utils
{
    /// <summary>
    /// A popup loaded by resource path over the current screen. It answers through m_callback with a
    /// button value and is destroyed by Close.
    /// </summary>
    public class PopupBase : BaseBehaviour
    {
        protected Action<int> m_callback;

        /// <summary>
        /// Loads the popup prefab at path, places it above everything under the screen canvas and
        /// returns its T. A pending popup logged with LogPendingPopup is taken by this call.
        /// </summary>
        public static T ShowPopup<T>(string path, Action<int> callback = null) where T : PopupBase
        {
            ScreenManager screenManager = MonoSingleton<ScreenManager>.Instance;
            GameObject popupObject = Instantiate(Resources.Load<GameObject>(path), screenManager.GetCanvas().transform);
            popupObject.transform.SetAsLastSibling();

            T popup = popupObject.GetComponent<T>();
            popup.m_callback = callback;
            screenManager.AddPopup(popup);
            return popup;
        }

        /// <summary>
        /// True while a popup is open or one has been announced with LogPendingPopup.
        /// </summary>
        public static bool IsTherePopupActive()
        {
            ScreenManager screenManager = MonoSingleton<ScreenManager>.Instance;
            return screenManager.GetNumPopups() > 0 || screenManager.GetNumPendingPopups() > 0;
        }

        public static int NumPopupsActive()
        {
            return MonoSingleton<ScreenManager>.Instance.GetNumPopups();
        }

        /// <summary>
        /// Announces a popup that will be shown shortly, so others wait for it.
        /// </summary>
        public static void LogPendingPopup()
        {
            MonoSingleton<ScreenManager>.Instance.AddPendingPopup();
        }

        public void Close()
        {
            MonoSingleton<ScreenManager>.Instance.RemovePopup(this);
            Destroy(gameObject);
        }

        /// <summary>
        /// The back key closes the popup unless a subclass says otherwise.
        /// </summary>
        protected virtual void OnBackPressed()
        {
            Close();
        }

        /// <summary>
        /// Called by ScreenManager when the back key reaches this popup.
        /// </summary>
        public void HandleBackPressed()
        {
            OnBackPressed();
        }
    }
}
