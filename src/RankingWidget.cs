/*
 * Shows the leaderboard panel: it slides in when enabled and listens for the system back button
 * until disabled, and FetchData asks the Facebook helper for leaderboard JSON, which
 * GotLeaderboard turns into one RankingCell per entry. Leaving goes through OnBackClicked, which
 * plays the slide-out animation and deactivates the object only when that animation finishes.
 */
using Core.Analytics;
using Core.Audio;
using Core.Facebook;
using Core.Utils;
using UnityEngine;

using System.Collections.Generic;
using TensServerObjects;

public class RankingWidget : BaseBehaviour
{
    const string ANIM_SLIDEOUT = "SlideOut";
    const string ANIM_SLIDEIN = "SlideIn";

    [SerializeField] private RankingCell m_cellPrefab;
    [SerializeField] private RectTransform m_scrollTransform;
    [SerializeField] private UI.UIAnimator m_animator;
    List<RankingCell> m_cells = new List<RankingCell>();

    protected override void OnEnable()
    {
        base.OnEnable();
        m_animator.PlayAnimation(ANIM_SLIDEIN);
        // Paired with the unsubscribe in OnDisable, so a hidden panel ignores back presses and
        // re-enabling does not subscribe the handler twice.
        Core.Events.GeneralEvents.SystemBackPressed += OnSystemBackButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        Core.Events.GeneralEvents.SystemBackPressed -= OnSystemBackButtonPressed;
    }

    void OnSystemBackButtonPressed()
    {
        OnBackClicked();
    }

    public void FetchData()
    {
        FacebookHelper.GetLeaderboard(GotLeaderboard, GetLeaderboardError);
    }

    /// <summary>
    /// Cells are reused by index and only created when the list grows; surplus cells from a longer
    /// earlier list are hidden.
    /// </summary>
    void GotLeaderboard(string result)
    {
        //NOTE: Json parsing doesn't pick up the rank property
        var leaderboardData = JsonUtility.FromJson<FBLeaderboardData>(result);

        if (leaderboardData != null)
        {
            for (int i = 0; i < leaderboardData.data.Length; ++i)
            {
                RankingCell cell = null;
                if (m_cells.Count > i)
                {
                    cell = m_cells[i];
                    cell.gameObject.SetActive(true);
                }
                else
                {
                    cell = Instantiate(m_cellPrefab);
                    // Passing false keeps the prefab's local layout under the scroll content
                    // rather than preserving its world position.
                    cell.transform.SetParent(m_scrollTransform, false);
                    m_cells.Add(cell);
                }

                // The loop index serves as the rank, so the order of the returned array decides
                // row shading and which row gets the crown.
                cell.Configure(leaderboardData.data[i], i);
            }

            for (int i = leaderboardData.data.Length; i < m_cells.Count; ++i)
            {
                m_cells[i].gameObject.SetActive(false);
            }
        }
    }

    void GetLeaderboardError()
    {
    }

    public void OnBackClicked()
    {
        if (!PopupBase.IsTherePopupActive())
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative);
            m_animator.PlayAnimation(ANIM_SLIDEOUT, () =>
            {
                this.gameObject.SetActive(false);
            });
        }
    }

    public void PlayAudioClip(string name)
    {
        MonoSingleton<AudioManager>.Instance.PlayOneShot(name);
    }
}
