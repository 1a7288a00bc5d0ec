/*
 * Shows a grid image and score, and lets the player share a snapshot of it. ShowPopup creates the
 * popup from a given prefab under a parent and runs Initialize, which sets the image and score and
 * plays the intro animation. Pressing share captures the share area once at the end of a frame,
 * caches the texture, and hands it to NativeShare with a link from the game settings. A static
 * field remembers the last popup created, so HidePopup can remove it without a reference.
 */
using Core.Analytics;
using Core.Audio;
using Core.Utils;
using Evrario;
using EvrarioObjects;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Tens
{
    public class PopupShareMoment : BaseBehaviour
    {
        public const string PREFAB_NAME = "Prefabs/PopUps/PopUpShareMoment";

        private const string ANIM_INTRO = "Intro";
        private const string ANIM_OUTRO = "Outro";

        [SerializeField]
        private Text m_scoreText;

        [SerializeField]
        private RawImage m_gridImage;

        [SerializeField]
        private GameObject m_shareObject;

        private Texture2D m_texture;
        private UIAnimator m_uiAnimator;

        private int m_score;

        /// <summary>
        /// Holds only the most recent popup from ShowPopup, so HidePopup removes that one and
        /// clears the field.
        /// </summary>
        private static GameObject s_gameObject;

        protected override void Awake()
        {
            base.Awake();
        }

        private void Initialize(Texture2D gridImage, int score)
        {
            m_score = score;
            m_gridImage.texture = gridImage;
            m_scoreText.text = m_score.ToString();

            // The animator is fetched once and reused, in case Initialize is called again on the
            // same popup.
            if (m_uiAnimator == null)
            {
                m_uiAnimator = GetComponent<UIAnimator>();
            }

            m_uiAnimator.PlayAnimation(ANIM_INTRO);
        }

        /// <summary>
        /// The snapshot is taken only on the first share. Later presses reuse the cached texture,
        /// so the shared image does not change even if the screen does.
        /// </summary>
        private void TakeShotAndShare()
        {
            if (m_texture == null)
            {
                StartCoroutine(OnPostRenderSnapShot());
            }
            else
            {
                Share();
            }
        }

        private void Share()
        {
            GameSettings gameSettings = MonoSingleton<GameSettingsManager>.Instance.GetGameSettings();
            string url = gameSettings.links.shareLink;
            // An empty share link in settings is replaced by a built-in default, so NativeShare
            // always gets a link.
            if (string.IsNullOrEmpty(url))
            {
                url = "https://redirect.example/index.html";
            }
            NativeShare.PostImage(url, m_texture); 

            Core.Analytics.Dispatcher.SendEvent("moment_shared", "score", m_score);
        }

        private IEnumerator OnPostRenderSnapShot()
        {
            // Waiting for the end of the frame lets the UI finish rendering before the canvas area
            // is captured.
            yield return new WaitForEndOfFrame();

            RectTransform rectT = (RectTransform)m_shareObject.transform;
            // The texture is cached before sharing, so later presses skip the capture.
            SnapShot.TakeCanvasSnapshot(rectT, (Texture2D texture2d) =>
            {
                m_texture = texture2d;
                Share();
            });
        }

        #region Static Interface
        static public GameObject ShowPopup(Texture2D gridImage, int score, Transform parent, GameObject model)
        {
            GameObject gameObject = Instantiate(model, parent);
            // Making the popup the last sibling draws it above the other children of the parent.
            gameObject.transform.SetAsLastSibling();

            s_gameObject = gameObject;

            PopupShareMoment widget = gameObject.GetComponent<PopupShareMoment>();
            widget.Initialize(gridImage, score);
            return gameObject;
        }

        static public void HidePopup()
        {
            if (s_gameObject != null)
            {
                Destroy(s_gameObject);
                s_gameObject = null;
            }
        }
        #endregion

        public void PressedShare()
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
            TakeShotAndShare();
        }

        public void PressedOutSide()
        {
            // The popup is destroyed only after the outro animation's completion callback runs, so
            // the animation plays out fully.
            m_uiAnimator.PlayAnimation(ANIM_OUTRO, () =>
            {
                Destroy(gameObject);
            });
        }
    }
}
