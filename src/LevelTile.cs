/*
 * Represents one level on a level map. Configure uses the current unlocked and just-completed
 * levels to decide whether the tile is locked, plays an unlock animation, or shows its star count,
 * animating the stars when this level is the one just completed. Star counts come from saved data
 * and are capped at three. Clicks pass the level index to the callback given to Configure, and the
 * end of the tile's star animation calls the chunk callback. UpdateWithFriends places up to three
 * friend avatars, loaded through the Facebook Graph API, on the tile.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Core.Localisation;
using Core.Utils;
using Core.Audio;
using ArabicSupport;
using Core.Facebook;
using Facebook.Unity;
using System.Collections;

public class LevelTile : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] private Text m_levelName;
    [SerializeField] private Text m_debugLevelName;
    [SerializeField] private Button m_button;
    [SerializeField] private UI.UIAnimator[] m_stars;

    [SerializeField] private GameObject m_friendCellModel;
    [SerializeField] private GameObject m_friendsContent;
    [SerializeField] private Transform m_oneFriendContainer;
    [SerializeField] private Transform[] m_twoFriendsContainers;
    [SerializeField] private Transform[] m_threeFriendsContainers;
#pragma warning restore 0649

    private const string ANIM_LOCKED = "Locked";
    private const string ANIM_ACTIVE = "Active";
    private const string ANIM_HIGHLIGHTED = "Highlighted";
    private const string ANIM_MASTERED = "Mastered";

    private const string ANIM_STAR_1TO2 = "Star-1to2";
    private const string ANIM_STAR_1TO3 = "Star-1to3";
    private const string ANIM_STAR_2TO3 = "Star-2to3";

    private const string ANIM_UNLOCKING = "Unlocking";
    private const string ANIM_2STAR = "2Star";

    private const string ANIM_STAR_1 = "Star - 1";
    private const string ANIM_1STAR = "1Star";

    private const string ANIM_FULL = "Full";
    private const string ANIM_EMPTY = "Empty";

    private const float UNLOCK_DELAY = 1.2f;
    private const float STAR_DELAY = 0.5f;
    private const float BETWEEN_STARS_DELAY = 0.2f;

    private int m_levelIndex;
    private Action<int> m_onLevelClicked;
    private Action m_onCompletedChunk;
    private UI.UIAnimator m_uiAnimator;

    public void Awake()
    {
        // Cached in Awake because Configure uses it at once, so Configure must come after Awake.
        m_uiAnimator = GetComponent<UI.UIAnimator>();
    }

    public void Configure(int levelIndex, TensServerObjects.LevelSettings levelSettings, Action<int> onLevelClicked, Action onCompletedChunk)
    {
        int currentUnlockedLevel = LevelManager.Instance.GetCurrentUnlockedLevel();

        m_onLevelClicked = onLevelClicked;
        m_levelIndex = levelIndex;
        m_onCompletedChunk = onCompletedChunk;

        // Levels beyond the current unlocked one are locked and not clickable. Only their debug
        // name is set, not the visible name.
        if (levelIndex > currentUnlockedLevel)
        {
            m_uiAnimator.PlayAnimation(ANIM_LOCKED);
            m_button.interactable = false;
            
        }
        else
        {
            int justCompletedLevel = LevelManager.Instance.GetJustCompletedLevel();

            // The unlock animation plays only for the level right after the one just completed,
            // and only when that level is the current unlocked one. For example, with level 4 just
            // completed and level 5 unlocked, tile 5 unlocks after 1.2 s; its stars are not
            // configured in this case.
            if (justCompletedLevel + 1 == m_levelIndex && m_levelIndex == currentUnlockedLevel)
            {
                StartCoroutine(PlayAnimDelayed(m_uiAnimator, UNLOCK_DELAY, ANIM_UNLOCKING, "LevelUnlocked"));
            }
            else
            {
                // A null levelSettings counts as zero stars.
                int stars = levelSettings == null ? 0 : GetNumberStars(levelIndex, levelSettings);
                // Stars are animated only on the tile of the level just completed.
                ConfigureAnims(stars, justCompletedLevel == m_levelIndex);
                ConfigureStars(stars, justCompletedLevel == m_levelIndex);
            }

            m_levelName.text = (levelIndex + 1).ToString();

            m_button.interactable = true;
        }
        m_debugLevelName.text = (levelIndex + 1).ToString();
    }

    private IEnumerator PlayAnimDelayed(UI.UIAnimator animator, float delay, string anim, string audio)
    {
        yield return new WaitForSeconds(delay);

        AudioManager.Instance.PlayOneShot(audio, 2, 1f);
        animator.PlayAnimation(anim);
    }

    private void ConfigureStars(int nStars, bool animated)
    {
        if (animated)
        {
            for (int i = 0; i < m_stars.Length; i++)
            {
                if(i < nStars)
                {
                    // Stars appear in sequence at 0.5, 0.7 and 0.9 s, playing sounds StarAwarded1
                    // to StarAwarded3.
                    float delay = STAR_DELAY + BETWEEN_STARS_DELAY * i;
                    StartCoroutine(PlayAnimDelayed(m_stars[i], delay, ANIM_1STAR, "StarAwarded" + (i + 1).ToString()));
                }
                else
                {
                    m_stars[i].PlayAnimation(ANIM_EMPTY);
                }
            }
        }
        else
        {
            for (int i = 0; i < m_stars.Length; i++)
            {
                string anim = i < nStars ? ANIM_FULL : ANIM_EMPTY;
                m_stars[i].PlayAnimation(anim);
            }
        }
    }

    private void ConfigureAnims(int nStars, bool animated)
    {
        if (animated)
        {
            // With zero stars no tile animation plays here, so the chunk callback is not called.
            switch (nStars)
            {
                case 1:
                    m_uiAnimator.PlayAnimation(ANIM_STAR_1, CompletedStarAnimation);
                    break;
                case 2:
                    m_uiAnimator.PlayAnimation(ANIM_STAR_1TO2, CompletedStarAnimation);
                    break;
                case 3:
                    m_uiAnimator.PlayAnimation(ANIM_STAR_1TO3, CompletedStarAnimation);
                    break;
            }
        }
        else
        {
            switch (nStars)
            {
                // Zero and one star share the Active look.
                case 0:
                    m_uiAnimator.PlayAnimation(ANIM_ACTIVE);
                    break;
                case 1:
                    m_uiAnimator.PlayAnimation(ANIM_ACTIVE);
                    break;
                case 2:
                    m_uiAnimator.PlayAnimation(ANIM_2STAR);
                    break;
                case 3:
                    m_uiAnimator.PlayAnimation(ANIM_MASTERED);
                    break;
            }
        }
    }

    private void CompletedStarAnimation()
    {
        if (m_onCompletedChunk != null)
        {
            m_onCompletedChunk();
        }
    }

    public static int GetNumberStars(int levelNumber, TensServerObjects.LevelSettings level)
    {
        int currentUnlockedLevel = LevelManager.Instance.GetCurrentUnlockedLevel();
        // A missing entry defaults to 1 for levels below the current unlocked one and to 0
        // otherwise.
        int savedStars = SaveDataManager.GetInt("maxStars", levelNumber.ToString(), levelNumber < currentUnlockedLevel ? 1 : 0);
        // Saved values above 3 are clamped, so a stored 5 returns 3.
        if(savedStars > 3)
        {
            savedStars = 3;
        }

        return savedStars;
    }

    public void OnPressedCell()
    {
        // Clicks do nothing, not even the sound, until Configure supplies a callback.
        if (m_onLevelClicked != null)
        {
            AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive, 2, 1f);
            m_onLevelClicked(m_levelIndex);
        }
    }

    private void GenerateFriendCell(string friend, Transform parent)
    {
        GameObject newCell = Instantiate(m_friendCellModel, parent);
        RawImage image = newCell.GetComponentInChildren<RawImage>();

        // With redirect=false the Graph API returns JSON whose data.url holds the picture address;
        // the image itself is downloaded separately.
        string query = friend + "/picture?type=square&redirect=false";
        FB.API(query, HttpMethod.GET, delegate (IGraphResult result)
        {
            // A failed or cancelled request leaves the cell with the model's default image.
            if (string.IsNullOrEmpty(result.Error) && !result.Cancelled)
            {
                IDictionary data = result.ResultDictionary["data"] as IDictionary;
                string url = data["url"] as string;
                StartCoroutine(FetchProfilePic(url, image));
            }
        });
    }

    private IEnumerator FetchProfilePic(string url, RawImage image)
    {
        WWW www = new WWW(url);
        yield return www;
        // On a download error the image keeps its current texture.
        if (string.IsNullOrEmpty(www.error))
        {
            image.texture = www.texture;
        }
    }

    public void UpdateWithFriends(Dictionary<int, List<string>> friendsOnMap)
    {
        // Hidden first, so the tile shows friends only when logged in and the map has a non-empty
        // list for this level.
        m_friendsContent.SetActive(false);

        if (FacebookHelper.IsLoggedIn() && friendsOnMap.ContainsKey(m_levelIndex))
        {
            List<string> friendsForLevel = friendsOnMap[m_levelIndex];
            if (friendsForLevel != null && friendsForLevel.Count > 0)
            {
                m_friendsContent.SetActive(true);

                switch (friendsForLevel.Count)
                {
                    case 1:
                        GenerateFriendCell(friendsForLevel[0], m_oneFriendContainer);
                        break;
                    case 2:
                        GenerateFriendCell(friendsForLevel[0], m_twoFriendsContainers[0]);
                        GenerateFriendCell(friendsForLevel[1], m_twoFriendsContainers[1]);
                        break;
                    // Four or more friends fall through to the three-friend layout, and only the
                    // first three appear.
                    default:
                    case 3:
                        GenerateFriendCell(friendsForLevel[0], m_threeFriendsContainers[0]);
                        GenerateFriendCell(friendsForLevel[1], m_threeFriendsContainers[1]);
                        GenerateFriendCell(friendsForLevel[2], m_threeFriendsContainers[2]);
                        break;
                }
            }
        }
    }
}
