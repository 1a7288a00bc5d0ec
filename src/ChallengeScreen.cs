/*
 * Shows the challenge level map as a vertical scroll built from map chunks of ten levels each,
 * with only the middle chunk and its two neighbours alive at once. Awake measures the chunk height
 * in local and world units, picks the starting chunk from the unlocked or just-completed level,
 * and builds the three chunks; Start then configures their levels. Update and OnDrag feed a scroll
 * speed into Scroll, which moves the chunks, clamps m_scroll between 0 and m_maxScroll, and swaps
 * chunks when one passes a screen edge. FixedUpdate decays that speed so the map coasts to a stop
 * after a drag. Level clicks and the back button leave for the gameplay or start screen. When
 * lives are enabled and none remain, an out-of-lives popup is shown instead of starting a level.
 */
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Core.Utils;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using TensServerObjects;
using UI;
using UnityEngine;
using Application = UnityEngine.Application;
using UnityEngine.UI;

public class ChallengeScreen : UI.Screen
{
    private const string ANIM_CHALLENGESCREENIN = "ChallengeScreenIN";
    private const string ANIM_CHALLENGESCREENOUT = "ChallengeScreenOut";
    private const string ANIM_CHALLENGEHAND = "ChallengeHand";
    private const int LEVELS_PER_CHUNK = 10;
    private const int STARS_PER_LEVEL = 3;
    private const float DECCELERATION_RATIO = 18f;
    private const float STOP_THRESHOLD = 0.01f;
    private const float BETWEEN_LEVELS_OFFSET = -100f;
    private const float CONTROL_VALUE = -999f;

    [SerializeField]
    private string m_onPressLevelClipName;
    /// <summary>
    /// Scroll position in world units from the start of the map; Scroll keeps it between 0 and
    /// m_maxScroll.
    /// </summary>
    private float m_scroll;
    [SerializeField]
    private Transform m_mapContainer;
    [SerializeField]
    private MapChunk[] m_mapChunkModels;
    [SerializeField]
    private int m_chunksPerArea;
    /// <summary>
    /// Index of the chunk held in m_middleChunk; the bottom and top chunks are built and configured
    /// for this index minus one and plus one.
    /// </summary>
    private int m_middleLevelChunkIndex;
    [SerializeField]
    private Text m_nStartsText;
    [SerializeField]
    private Text m_totalStartsText;
    [SerializeField]
    private Image m_backGround;
    [SerializeField]
    private GameObject m_livesPill;
    [SerializeField]
    private UIAnimator m_handAnimator;

    [SerializeField]
    private GameObject m_handContainer;

    [SerializeField]
    private Transform m_coinWidgetContainer;

    [SerializeField]
    private RatingWidget m_ratingWidgetPrefab;

    [SerializeField]
    private Transform m_ratingWidgetTranform;

    private LevelSettings[] m_levels;
    private MapChunk m_bottomChunk;
    private MapChunk m_middleChunk;
    private MapChunk m_topChunk;
    private RatingWidget m_ratingWidget;
    private Vector3 m_lastWorldMousePosition;
    /// <summary>
    /// Chunk height in the container's local units, read from the first model's RectTransform.
    /// </summary>
    private float m_chunkSizeY;
    /// <summary>
    /// The same height in world units, the unit used by m_scroll, m_maxScroll and the chunk swap
    /// thresholds.
    /// </summary>
    private float m_chunkWorldSizeY;
    private float m_extraScroll = 2f;
    private float m_maxScroll;
    private float m_screenCorrection = CONTROL_VALUE;
    private bool m_autoScroll;
    private float m_initialOffset;
    /// <summary>
    /// Per-step scroll amount in world units; OnDrag sets it, Update applies it after release, and
    /// FixedUpdate decays it.
    /// </summary>
    private float m_scrollSpeed;
    private bool m_dragging;
    private int m_nChunks;
    private Dictionary<int, List<string>> m_friendsOnMap;
    /// <summary>
    /// Static, so the canvas root found by the first instance is reused by later ones.
    /// </summary>
    private static GameObject s_canvas;
    protected override void Awake()
    {
        base.Awake();

        TensRateAppManager.TensRateAppManagerEvents.ShowRateApp += HandleShowRateApp;
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        m_livesPill.SetActive(settings.livesSettings.enabled);
        Core.Events.GeneralEvents.SystemBackPressed += OnBackClicked;
        // Only the first model is measured, so every chunk is laid out with its height.
        m_chunkSizeY = ((RectTransform)m_mapChunkModels[0].transform).sizeDelta.y;
        m_levels = MonoSingleton<LevelManager>.Instance.GetChallenges();
        if (s_canvas == null)
            s_canvas = MonoSingleton<ScreenManager>.Instance.GetCanvas().transform.parent.gameObject;
        Vector3[] corners = new Vector3[4];
        ((RectTransform)m_mapChunkModels[0].transform).GetWorldCorners(corners);
        // GetWorldCorners lists bottom-left then top-left first, so corners[1].y - corners[0].y is
        // the world height, which is then scaled by the canvas root's y scale.
        m_chunkWorldSizeY = (corners[1].y - corners[0].y) * s_canvas.transform.localScale.y;
        // Integer division drops any levels past the last full group of ten; 35 levels give 3
        // chunks.
        int nChunks = m_levels.Length / LEVELS_PER_CHUNK;
        // CONTROL_VALUE marks the correction as not yet computed. worldTopRight.y*2 is the visible
        // world height when the camera is centered on y 0. The correction is how much taller a
        // chunk is than that height, and it sets where chunks are recycled in Scroll.
        if (m_screenCorrection == CONTROL_VALUE)
        {
            Vector2 viewportTopRight = new Vector2(1f, 1f);
            Vector2 worldTopRight = Camera.main.ViewportToWorldPoint(viewportTopRight);
            float visibleWorldHeight = worldTopRight.y * 2;
            m_screenCorrection = m_chunkWorldSizeY - visibleWorldHeight;
        }
        // For example, 5 chunks 10 world units tall give (10*4)+2 = 42. The last chunk's start is
        // reachable, plus m_extraScroll of slack.
        m_maxScroll = (m_chunkWorldSizeY * (nChunks - 1)) + m_extraScroll;
        int initialLevel = MonoSingleton<LevelManager>.Instance.GetCurrentUnlockedLevel();
        // The hand hint is shown only when level 0 is the current unlocked level.
        if (initialLevel == 0)
        {
            m_handContainer.SetActive(true);
            m_handAnimator.PlayAnimation(ANIM_CHALLENGEHAND);
        }
        if (MonoSingleton<LevelManager>.Instance.GetJustCompletedLevel() > 0)
        {
            initialLevel = MonoSingleton<LevelManager>.Instance.GetJustCompletedLevel(); //EXTRA Logic to revert scroll back to point before we went to adventure
        }
        // For example, level 23 lands in chunk 2.
        int initialChunk = initialLevel / LEVELS_PER_CHUNK;
        m_nChunks = m_levels.Length / LEVELS_PER_CHUNK;
        // The offset must exist before the chunks are built, because GenerateInitialChunks places
        // them with it and derives the starting m_scroll from it.
        CalculateInitialOffset(initialLevel, initialChunk);
        GenerateInitialChunks(initialChunk);

        StarsCount();
        CreateCoinWidget();

        //	This is the necessary code in order to prevent scroll overflow, it gives a visual consitency when the level map ends.
        //  I'm distracting the extra scroll space so that the edge is sweetened
        if (m_scroll > m_maxScroll)
        {
            m_scroll = m_maxScroll;

            if (m_bottomChunk != null)
            {
                m_bottomChunk.transform.localPosition = new Vector3(0, -m_extraScroll, 0);
                MoveChunk(m_extraScroll, m_bottomChunk);
            }
        }

        if(Application.platform == RuntimePlatform.Android)
        {
            // The rating widget is created only on Android, which is why HandleShowRateApp repeats
            // the platform check before using it.
            m_ratingWidget = Instantiate(m_ratingWidgetPrefab, m_ratingWidgetTranform, false);
            m_ratingWidget.gameObject.SetActive(false);
        }

    }
	/// <summary>
	/// Adds a coin widget under m_coinWidgetContainer using the challenge-screen behaviour.
	/// </summary>
	private void CreateCoinWidget() {
		CoinWidget.CreateWidget(m_coinWidgetContainer, CoinWidget.BehaviourType.CHALLENGE_SCREEN);
	}

	public override void TransitionedIn()
	{
		base.TransitionedIn();

		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		// When lives are enabled and none remain, the out-of-lives popup opens once the screen has
		// transitioned in, and an analytics event records the location.
		if (settings.livesSettings.enabled && MonoSingleton <LivesManager>.Instance.GetNumLives() == 0) {
			PopupBase.ShowPopup<PopupNoLives>( "Prefabs/PopUps/PopUpOutofLives" );

			Dispatcher.SendEvent("out_of_lives_popup", "location", "adventure_screen");
		}
	}

	/// <summary>
	/// Sets a local y shift for the starting chunks based on the level's position within its chunk.
	/// Levels 0 to 4 shift up by (5 - n) * 100; for example, level 23 gives (3-5)*-100 = 200.
	/// Levels 5 to 9 shift down; for example, level 27 gives -700. Levels 0 to 4 of the first
	/// chunk, and every level of the last chunk, get no shift.
	/// </summary>
	private void CalculateInitialOffset(int initialLevel, int initialChunk)
    {
        int levelInChunk = initialLevel % LEVELS_PER_CHUNK;
        if (initialChunk == m_nChunks - 1) 
            m_initialOffset = 0;
        else if (levelInChunk < 5)
        {
            if (initialChunk == 0) 
                m_initialOffset = 0;
            else
                m_initialOffset = (levelInChunk - 5) * BETWEEN_LEVELS_OFFSET;
        }
        else
            m_initialOffset = levelInChunk * BETWEEN_LEVELS_OFFSET;  
    }

    /// <summary>
    /// Levels are configured here rather than in Awake, so the chunks built in Awake already exist.
    /// </summary>
    protected override void Start()
    {
        ConfigureLevels();
    }

    private void StarsCount()
    {
        // Counts stars for levels 0 through the current unlocked level, stopping early at
        // m_levels.Length. The total shown is three per counted level; for example, unlocked level
        // 4 gives 5 levels and a total of 15.
        int levelsCompleted = MonoSingleton<LevelManager>.Instance.GetCurrentUnlockedLevel() + 1;
        int starsEarned = 0;
        for (int i = 0; i < levelsCompleted && i < m_levels.Length; i++)
        {
            starsEarned += LevelTile.GetNumberStars(i, m_levels[i]);
        }
        m_nStartsText.text = starsEarned.ToString();
        m_totalStartsText.text = (levelsCompleted * STARS_PER_LEVEL).ToString();
    }

    /// <summary>
    /// Builds the bottom, middle and top chunks one local chunk height apart, all shifted by
    /// m_initialOffset. GenerateMapChunk gives null below chunk 0 or past the last chunk, so the
    /// first and last chunks have no neighbour on one side.
    /// </summary>
    private void GenerateInitialChunks(int chunkIndex)
    {
        m_middleLevelChunkIndex = chunkIndex;
        m_bottomChunk = GenerateMapChunk(new Vector3(0,-m_chunkSizeY +	 m_initialOffset, 0), m_middleLevelChunkIndex - 1);
        m_middleChunk = GenerateMapChunk(new Vector3(0, m_initialOffset, 0), m_middleLevelChunkIndex);
        m_topChunk = GenerateMapChunk(new Vector3(0, m_chunkSizeY + m_initialOffset, 0), m_middleLevelChunkIndex + 1);

        //need to compensate the location of the middle chunk
        float extraOffset = m_initialOffset * (m_chunkWorldSizeY / m_chunkSizeY); //change the ratio to world space
        
        //this is the true position of the camera in the beggining 
        m_scroll = (m_middleLevelChunkIndex) * m_chunkWorldSizeY - extraOffset;
    }

    void HandleShowRateApp()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            m_ratingWidget.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unsubscribes the two handlers that Awake added.
    /// </summary>
    protected override void OnDestroy()
    {
        GeneralEvents.SystemBackPressed -= OnBackClicked;

        TensRateAppManager.TensRateAppManagerEvents.ShowRateApp -= HandleShowRateApp;
    }

    public void OnBackClicked()
    {
        // Back does nothing while any popup is open.
        if (PopupBase.IsTherePopupActive() == false)
        {
            MonoSingleton<AudioManager>.Instance.PlayOneShot(AudioClips.ButtonNegative, (int)AudioChannels.FirstSfx);
            m_uiAnimator.PlayAnimation(ANIM_CHALLENGESCREENOUT);

            TensScreenManager.ReplaceScreen(TensScreenManager.Screen.START_SCREEN);
        }
    }

    /// <summary>
    /// Returns null for an index outside 0 to the chunk count minus one, which is how the ends of
    /// the map are represented. The model comes from the area index: with m_chunksPerArea at 3,
    /// chunks 0 to 2 use area 0 and chunk 3 uses area 1, and areas wrap over the available models.
    /// After the range check, chunkIndex is reused to hold the model index.
    /// </summary>
    private MapChunk GenerateMapChunk(Vector3 position, int chunkIndex)
    {
        int totalChunks = m_levels.Length / LEVELS_PER_CHUNK;
        if (chunkIndex >= 0 && chunkIndex < totalChunks)
        {
            int chunkAreaForVisuals = Mathf.CeilToInt(((float)chunkIndex + 1) / m_chunksPerArea ) - 1; // index of the current map
            MapChunk mapChunk = null;
            if (m_mapChunkModels != null)
            {
                chunkIndex = chunkAreaForVisuals % m_mapChunkModels.Length; //wrap around the available models
                if (m_mapChunkModels[chunkIndex] != null && m_mapContainer != null)
                {
                    mapChunk = Instantiate(m_mapChunkModels[chunkIndex], m_mapContainer);

                }
                if (mapChunk != null)
                {
                    mapChunk.transform.localPosition = position;
                }
            }
            return mapChunk;
        }
        else
            return null;
    }

    /// <summary>
    /// The animated path glides over 0.5 seconds. The immediate path destroys all three chunks,
    /// rebuilds them around the target and reconfigures them.
    /// </summary>
    public void ScrollToChunk(int chunkIndex, bool animated = true)
    {
        if (animated)
        {
            StartCoroutine(ScrollToChunk(chunkIndex, 0.5f));
        }
        else
        {
            DestroyChunk(m_topChunk);
            DestroyChunk(m_middleChunk);
            DestroyChunk(m_bottomChunk);
            GenerateInitialChunks(chunkIndex);
            ConfigureLevels();
        }
    }

    /// <summary>
    /// Spreads the distance to the target chunk's start across frames. Each frame scrolls the share
    /// of totalTime that passed since the previous step, and the final step covers the rest, so the
    /// steps sum to the whole distance before Scroll clamps it. The first pass scrolls zero because
    /// timer and lastTime are both 0. While m_autoScroll is set, OnDrag does not scroll.
    /// </summary>
    private IEnumerator ScrollToChunk(int chunkIndex, float totalTime)
    {
        m_autoScroll = true;
        float totalAmountToScroll = (chunkIndex * m_chunkWorldSizeY) - m_scroll;
        float timer = 0f;
        float lastTime = 0f;
        float ammountToScroll = 0f;
        while (timer < totalTime)
        {
            ammountToScroll = totalAmountToScroll * ((timer - lastTime) / totalTime);
            Scroll(ammountToScroll);
            lastTime = timer;
            timer += Time.deltaTime;
            yield return null;
        }
        ammountToScroll = totalAmountToScroll * ((totalTime - lastTime) / totalTime);
        Scroll(ammountToScroll);
        m_autoScroll = false;
    }

    /// <summary>
    /// Uses the same lives check as TransitionedIn; otherwise it stores the chosen level before the
    /// gameplay screen replaces this one.
    /// </summary>
    private void OnLevelClicked(int level)
    {
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        if (settings.livesSettings.enabled && MonoSingleton <LivesManager>.Instance.GetNumLives() == 0)
		{
			PopupBase.ShowPopup<PopupNoLives>( "Prefabs/PopUps/PopUpOutofLives" );

            Dispatcher.SendEvent("out_of_lives_popup", "location", "adventure_level_select");
        }
        else
        {
			MonoSingleton<LevelManager>.Instance.SetCurrentLevel(level);
			TensScreenManager.ReplaceScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN);

			MonoSingleton<AudioManager>.Instance.PlayOneShot(m_onPressLevelClipName, (int)AudioChannels.FirstSfx);
		}
    }

    public void OnMouseDown()
    {
        m_lastWorldMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    }

    /// <summary>
    /// Passed to each chunk as a callback; scrolls to the chunk holding the current unlocked level,
    /// so level 37 goes to chunk 3.
    /// </summary>
    private void TransitionToNextPlayable()
    {
        int currentUnlockedLevel = MonoSingleton<LevelManager>.Instance.GetCurrentUnlockedLevel();
        int nextPlayable = (currentUnlockedLevel) / LEVELS_PER_CHUNK;
        ScrollToChunk(nextPlayable); //<< this is the one responsible for the scroll to the next chunk!
    }

    /// <summary>
    /// The background takes the middle chunk's color, or the bottom chunk's when there is no middle
    /// chunk.
    /// </summary>
    private void ConfigureLevels()
    {
        ConfigureTop();
        ConfigureMiddle();
        ConfigureBottom();
        if (m_middleChunk != null)
        {
            m_backGround.color = m_middleChunk.GetColor();
        }
        else
        {
            m_backGround.color = m_bottomChunk.GetColor();
        }
    }

    private void ConfigureMiddle()
    {
        if (m_middleChunk != null)
        {
            m_middleChunk.Configure(m_levels, m_middleLevelChunkIndex, OnLevelClicked, TransitionToNextPlayable);
            m_middleChunk.UpdateWithFriends(m_friendsOnMap);
        }
    }

    private void ConfigureTop()
    {
        if (m_topChunk != null)
        {
            m_topChunk.Configure(m_levels, m_middleLevelChunkIndex + 1, OnLevelClicked, TransitionToNextPlayable);
            m_topChunk.UpdateWithFriends(m_friendsOnMap);
            // Sibling order sets UI draw order: the top chunk is drawn first and the bottom chunk
            // last, over the others.
            m_topChunk.transform.SetAsFirstSibling();
        }
    }

    private void ConfigureBottom()
    {
        if (m_bottomChunk != null)
        {
            m_bottomChunk.Configure(m_levels, m_middleLevelChunkIndex - 1, OnLevelClicked, TransitionToNextPlayable);
            m_bottomChunk.UpdateWithFriends(m_friendsOnMap);
            m_bottomChunk.transform.SetAsLastSibling();
        }
    }

    private void DestroyChunk(MapChunk chunk)
    {
        if (chunk != null)
            Destroy(chunk.gameObject);
    }

    /// <summary>
    /// Lowers the chunk in world space by delta, so a positive scroll delta moves the map down.
    /// </summary>
    private void MoveChunk(float delta, MapChunk chunk)
    {
        if (chunk != null && delta != 0)
        {
            Vector3 p = chunk.transform.position;
            p.y -= delta;
            chunk.transform.position = p;
        }
    }

    /// <summary>
    /// Keeps the hand hint moving with the map while it is visible.
    /// </summary>
    private void MoveHand(float delta)
    {
        if (m_handContainer.activeInHierarchy)
        {
            Transform handTransform = m_handContainer.transform;
            Vector3 p = handTransform.position;
            p.y -= delta;
            handTransform.position = p;
        }
    }

    /// <summary>
    /// Scrolls by the speed stored at the previous drag step, then stores a new speed from the
    /// pointer's world movement. Dragging up gives a negative speed, which lowers m_scroll and
    /// raises the chunks.
    /// </summary>
    public void OnDrag()
    {
        if (!m_autoScroll)
        {
            Vector3 newWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 difference = newWorldPosition - m_lastWorldMousePosition;
            m_lastWorldMousePosition = newWorldPosition;
            Scroll(m_scrollSpeed);
            m_scrollSpeed = -difference.y;
        }
    }

    /// <summary>
    /// After release, each fixed step keeps 17/18 of the speed. A speed of 1 falls under
    /// STOP_THRESHOLD after about 81 steps and is then set to zero.
    /// </summary>
    private void FixedUpdate()
    {
        if (m_scrollSpeed != 0 && !m_dragging)
        {
            m_scrollSpeed = m_scrollSpeed - m_scrollSpeed / DECCELERATION_RATIO;
            if (Mathf.Abs(m_scrollSpeed) < STOP_THRESHOLD)
            {
                m_scrollSpeed = 0;
            }
        }
    }

    /// <summary>
    /// A press stops any coasting and marks dragging. While dragging, only OnDrag scrolls; after
    /// release, Update keeps applying the stored speed each frame.
    /// </summary>
    protected override void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            OnMouseDown();
            m_scrollSpeed = 0;
            m_dragging = true;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            m_dragging = false;
        }

        if (m_scrollSpeed != 0 && !m_dragging)
        {
            Scroll(m_scrollSpeed);
        }
    }

    /// <summary>
    /// Adds delta to m_scroll. Past either end it clamps and snaps the chunks to fixed positions
    /// instead of moving them. Inside the range it moves every chunk and the hand, then swaps at
    /// most one chunk per call.
    /// </summary>
    private void Scroll(float delta)
    {


        m_scroll += delta;
        if (m_scroll > m_maxScroll)
        {
            m_scroll = m_maxScroll;
            if (m_bottomChunk != null)
            {
                // With no middle chunk, the bottom chunk is the last one shown. It sits
                // m_extraScroll lower, the same as the layout set by the clamp in Awake.
                if(m_middleChunk == null)
                    m_bottomChunk.transform.localPosition = new Vector3(0, -m_extraScroll, 0);
                else
                    m_bottomChunk.transform.localPosition = new Vector3(0, -m_chunkSizeY , 0);
                MoveChunk(m_extraScroll, m_bottomChunk);
            }
            if (m_middleChunk != null)
                m_middleChunk.transform.position = new Vector3(0, -m_extraScroll, 0);
            if (m_topChunk != null)
            {
                m_topChunk.transform.localPosition = new Vector3(0, m_chunkSizeY, 0);
                MoveChunk(m_extraScroll, m_topChunk);
            }
        }
        else if (m_scroll < 0)
        {
            m_scroll = 0;
            // When a chunk exists below the middle one, the whole layout sits one chunk height
            // higher so the bottom chunk is at 0; at chunk 0 the middle chunk is at 0.
            if (m_middleLevelChunkIndex != 0) //TOP no beggining
            {
                if (m_bottomChunk != null)
                    m_bottomChunk.transform.localPosition = Vector3.zero;
                if (m_middleChunk != null)
                    m_middleChunk.transform.localPosition = new Vector3(0, m_chunkSizeY, 0);
                if (m_topChunk != null)
                    m_topChunk.transform.localPosition = new Vector3(0, 2*m_chunkSizeY, 0);
            }
            else //BEGGINING no top
            {
                if (m_bottomChunk != null)
                    m_bottomChunk.transform.localPosition = new Vector3(0, -m_chunkSizeY, 0);
                if (m_middleChunk != null)
                    m_middleChunk.transform.localPosition = Vector3.zero;
                if (m_topChunk != null)
                    m_topChunk.transform.localPosition = new Vector3(0, m_chunkSizeY, 0);
            }
            
            
            m_handContainer.transform.localPosition = Vector3.zero; //<<- this prevents scroll abuse. controls hand transition to outside the camera

        }
        else
        {
            MoveChunk(delta, m_topChunk);
            MoveChunk(delta, m_middleChunk);
            MoveChunk(delta, m_bottomChunk);
            MoveHand(delta);

            // When the top chunk drops below -m_screenCorrection, the window shifts up a chunk.
            // The bottom chunk is destroyed, the middle and top chunks move down one slot, and a
            // new top chunk is built one local chunk height above the new middle.
            if (m_topChunk != null && m_topChunk.transform.position.y < -m_screenCorrection)
            {
                m_middleLevelChunkIndex++;
                MapChunk middleChunk = m_middleChunk;
                DestroyChunk(m_bottomChunk);
                m_middleChunk = m_topChunk;
                m_bottomChunk = middleChunk;
                Vector3 pos = m_middleChunk.transform.localPosition;
                pos.y += m_chunkSizeY;
                m_topChunk = GenerateMapChunk(pos, m_middleLevelChunkIndex + 1);
                ConfigureTop();
                m_backGround.color = m_middleChunk.GetColor();
            }
            else if (m_bottomChunk != null && m_bottomChunk.transform.position.y > m_screenCorrection)
            {
                // This mirrors the upward shift: the top chunk is destroyed and a new bottom chunk
                // is built one chunk height below the new middle, which may be null at chunk 0.
                m_middleLevelChunkIndex--;
                MapChunk middleChunk = m_middleChunk;
                DestroyChunk(m_topChunk);
                m_middleChunk = m_bottomChunk;
                m_topChunk = middleChunk;
                Vector3 pos = m_middleChunk.transform.localPosition;
                pos.y -= m_chunkSizeY;
                m_bottomChunk = GenerateMapChunk(pos, m_middleLevelChunkIndex - 1);
                ConfigureBottom();
                m_backGround.color = m_middleChunk.GetColor();
            }
        }
    }

    /// <summary>
    /// Passes the friends map to one chunk and skips a missing chunk.
    /// </summary>
    private void UpdateChunksWithFriends(MapChunk chunk)
    {
        if (chunk != null)
            chunk.UpdateWithFriends(m_friendsOnMap);
    }

    private void UpdateAllChunksWithFriends()
    {
        UpdateChunksWithFriends(m_topChunk);
        UpdateChunksWithFriends(m_bottomChunk);
        UpdateChunksWithFriends(m_middleChunk);
    }
}
