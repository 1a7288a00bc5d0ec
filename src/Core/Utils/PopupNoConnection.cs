/*
 * A popup whose title and body are filled from localised strings when it wakes. Pressing OK
 * reports button 0 to the callback, if one was given, and then closes the popup.
 */
using Core.Localisation;
using UnityEngine;
using UnityEngine.UI;

namespace Core.Utils
{
    /// <summary>
    /// Tells the player that the action needs an internet connection; OK closes it.
    /// </summary>
    public class PopupNoConnection : PopupBase
    {
        /// <summary>
        /// The resource path of the prefab; DiceGroupTrayShuffle opens this popup with the same
        /// path written out as a literal.
        /// </summary>
        public const string PREFAB_NAME = "Prefabs/PopUps/PopUpNoConnection";

        [SerializeField]
        private Text m_title;

        [SerializeField]
        private Text m_body;

        protected override void Awake()
        {
            base.Awake();

            m_title.text = TextManager.Get("PopupNoConnection.Title");
            m_body.text = TextManager.Get("PopupNoConnection.Body");
        }

        public void OnOkPressed()
        {
            if (m_callback != null)
            {
                m_callback(0);
            }
            Close();
        }
    }
}
