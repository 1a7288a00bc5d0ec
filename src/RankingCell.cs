/*
 * Fills one leaderboard row from an entry and its rank, then loads the player's photo in two
 * steps: a Graph API call returns JSON holding the picture URL, and a coroutine downloads that URL
 * into the row's image.
 */
using Core.Localisation;
using Core.Utils;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class RankingCell : BaseBehaviour
{
    [SerializeField] private Text m_nameField;
    [SerializeField] private Text m_score;
    [SerializeField] private RawImage m_profilePic;
    [SerializeField] private Image m_bg;
    [SerializeField] private GameObject m_crown;

    public void Configure(FBLeaderboardData.Data data, int rank)
    {
        m_nameField.text = data.user.name;
        m_score.text = data.score.ToString();
        // Even ranks (0, 2, 4…) get a background for alternating shading; only rank 0 shows the
        // crown.
        m_bg.enabled = rank % 2 == 0;
        m_crown.SetActive(rank == 0);

        // With redirect=false the Graph API answers with JSON carrying data.url instead of the
        // image itself.
        FB.API(data.user.id + "/picture?type=normal&redirect=false", HttpMethod.GET, ProfilePhotoCallback);
    }

    void ProfilePhotoCallback(IGraphResult result)
    {
        if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
        {
            var picture = result.ResultDictionary["data"] as IDictionary;
            string url = picture["url"] as string;

            StartCoroutine(FetchProfilePic(url));
        }
    }

    IEnumerator FetchProfilePic(string url)
    {
        WWW www = new WWW(url);
        yield return www;

        // A failed download keeps the photo the cell already shows.
        if (string.IsNullOrEmpty(www.error))
        {
            m_profilePic.texture = www.texture;
        }
    }
}
