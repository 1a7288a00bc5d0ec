/*
 * Places and scales a centre-bomb effect over the grid each time it is enabled, then plays its
 * animation. Animation events drive the rest of the sequence: one clears the grid centre through
 * GridCreator.DoCentreBomb, others play sounds or haptics, and the last hides the parent so that a
 * later enable starts the sequence again.
 */
using UnityEngine;
using Core;
using Core.Utils;
using Core.Audio;

public class CentreBomb : MonoBehaviour
{
    private const string ANIM_CENTRE_BOMB_VFX = "Explosion";

    [SerializeField]
    private GridCreator m_gridCreator;

    // Use this for initialization
    private void Start()
    {

    }

    // Update is called once per frame
    private void Update()
    {

    }

    private void OnEnable()
    {
        // The grid rect is read in world space. Taking min and max over the four corners gives its
        // bounding box even if it is rotated, and the box centre becomes this object's position.
        RectTransform rt = m_gridCreator.transform as RectTransform;
        Vector3[] corners = new Vector3[4];
        rt.GetWorldCorners(corners);

        float[] cornerX = new float[4];
        float[] cornerY = new float[4];

        for (int i = 0; i < 4; i++)
        {
            cornerX[i] = corners[i].x;
            cornerY[i] = corners[i].y;
        }

        Vector2 bottomLeft = new Vector2(Mathf.Min(cornerX), Mathf.Min(cornerY));
        Vector2 topRight = new Vector2(Mathf.Max(cornerX), Mathf.Max(cornerY));

        Vector3 middle = new Vector3((bottomLeft.x + topRight.x) / 2, (bottomLeft.y + topRight.y) / 2);

        transform.position = middle;

        TensServerObjects.LevelSettings level = MonoSingleton<LevelManager>.Instance.GetCurrentLevel();
        // Scale grows with grid width. Width 5 gives (5-2)/3 = 1 and width 8 gives 2; the 3f keeps
        // the division in floating point.
        var scale = (level.gridWidth - 2) / 3f;
        transform.localScale = new Vector3(scale, scale, 1); 
        TriggerBombSequence();
    }

    /// <summary>
    /// Unity animation events can call private methods like these by name from the clip.
    /// </summary>
    private void AnimEventClearCentreOfGrid()
    {
        m_gridCreator.DoCentreBomb();
    }

    private void AnimEventEndAnimation()
    {
        // This hides the parent rather than this object, so OnEnable runs again when the parent is
        // shown again.
        transform.parent.gameObject.SetActive(false);
    }

    private void AnimEventPlaySFX(string soundName)
    {
        AudioManager.Instance.PlayOneShot(soundName, (int)SoundChannel.AudioEffects);
    }

    private void AnimEventHapticFeedback()
    {
        HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger();
    }

    public void TriggerBombSequence()
    {
        // Playing by state name restarts the explosion clip from its start on every enable.
        gameObject.GetComponent<Animator>().Play(ANIM_CENTRE_BOMB_VFX);
        AudioManager.Instance.PlayOneShot(AudioClips.CentreBombDrop, (int)SoundChannel.AudioEffects);

    }
}
