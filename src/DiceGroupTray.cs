using System;
using System.Collections.Generic;
using Core.Utils;
using TensServerObjects;
using UnityEngine;

/// <summary>
/// The slots of dice groups under the grid. A new batch fills every slot once all are used; the
/// tray is saved with each undo slot and restored on undo and on resume.
/// </summary>
public class DiceGroupTray : MonoBehaviour
{
    const string TRAY_STATE_KEY = "tray_state_";
    const string TRAY_SAVED_KEY = "tray_saved_";

    class SaveState
    {
        public DiceGroup.State[] groups;
        public int groupsSpawned;
    }

    [SerializeField] protected GridCreator m_grid;
    [SerializeField] ShuffleTray m_shuffleTray;
    [SerializeField] DiceGroup m_diceGroupPrefab;
    [SerializeField] PayForRotateWidget m_rotateWidgetPrefab;
    [SerializeField] int m_numSlots = 3;
    [SerializeField] float m_slotSpacing = 220f;

    RectTransform[] m_slots;
    DiceGroup[] m_groups;
    PayForRotateWidget[] m_widgets;
    bool m_disabled;
    int m_groupsSpawned;
    int m_dicePlaced;
    int m_currentSlot;
    bool m_rotateTutorialSpawned;
    DiceGroup m_rotateTutorialGroup;

    protected virtual void Awake()
    {
        GameplayEvents.Restart += Restart;
        GameplayEvents.Save += HandleSave;
        GameplayEvents.Undo += HandleUndo;
        GameplayEvents.GameOver += HandleGameOver;
        GameplayEvents.NoMovesLeft += HandleNoMovesLeft;

        CreateSlots();

        // A game left mid-way is resumed from the undo slot that was current, as the grid is.
        int level = LevelManager.Instance.GetLevelNumber();
        if (LevelManager.Instance.GetFTUECompeleted() && level < 0 &&
            GamePlaySaveManager.GetBool(TRAY_SAVED_KEY, level.ToString()))
        {
            m_currentSlot = GamePlaySaveManager.GetInt("current_undo", level.ToString());
            LoadTray(m_currentSlot);
            if (GetDiceGroups().Length == 0)
            {
                SpawnDiceGroups(true);
            }
        }
    }

    protected virtual void OnDestroy()
    {
        GameplayEvents.Restart -= Restart;
        GameplayEvents.Save -= HandleSave;
        GameplayEvents.Undo -= HandleUndo;
        GameplayEvents.GameOver -= HandleGameOver;
        GameplayEvents.NoMovesLeft -= HandleNoMovesLeft;
    }

    /// <summary>
    /// Slots sit on the shuffle tray's spawn points, or in a row under this object when it has
    /// none. Each slot gets a rotate widget when rotation is on.
    /// </summary>
    void CreateSlots()
    {
        RectTransform[] spawnPoints = m_shuffleTray != null ? m_shuffleTray.GetSpawnPoints() : null;
        if (spawnPoints != null && spawnPoints.Length > 0)
        {
            m_slots = spawnPoints;
        }
        else
        {
            m_slots = new RectTransform[m_numSlots];
            for (int i = 0; i < m_numSlots; i++)
            {
                GameObject slot = new GameObject("Slot" + i, typeof(RectTransform));
                m_slots[i] = (RectTransform)slot.transform;
                m_slots[i].SetParent(transform, false);
                m_slots[i].localPosition = new Vector3((i - (m_numSlots - 1) * 0.5f) * m_slotSpacing, 0f, 0f);
            }
        }

        m_groups = new DiceGroup[m_slots.Length];
        m_widgets = new PayForRotateWidget[m_slots.Length];

        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        if (settings.rotateOptions == null || !settings.rotateOptions.enabled)
        {
            return;
        }

        RectTransform[] containers = m_shuffleTray != null ? m_shuffleTray.GetRotationContainers() : null;
        for (int i = 0; i < m_slots.Length; i++)
        {
            Transform parent = containers != null && i < containers.Length ? containers[i] : m_slots[i];
            m_widgets[i] = Instantiate(m_rotateWidgetPrefab, parent, false);
            m_widgets[i].gameObject.SetActive(true);
            m_widgets[i].Init(this);
        }
    }

    /// <summary>
    /// Starts a new tray. The saved-tray flag is set again only at the end of a turn.
    /// </summary>
    public virtual void Restart()
    {
        m_disabled = false;
        m_groupsSpawned = 0;
        SpawnDiceGroups(true);
        m_currentSlot = 0;
        SaveTray(0);
        GamePlaySaveManager.SetBool(TRAY_SAVED_KEY, LevelManager.Instance.GetLevelNumber().ToString(), false);
    }

    public void DisableAllGroups(bool disable = true)
    {
        m_disabled = disable;
    }

    public bool AreGroupsDisabled()
    {
        return m_disabled;
    }

    /// <summary>
    /// The groups still in the tray, with no gaps; empty once every slot is used.
    /// </summary>
    public DiceGroup[] GetDiceGroups()
    {
        List<DiceGroup> groups = new List<DiceGroup>();
        foreach (DiceGroup group in m_groups)
        {
            if (group != null)
            {
                groups.Add(group);
            }
        }

        return groups.ToArray();
    }

    /// <summary>
    /// The rotate widget of the slot holding the rotate tutorial's piece, while it is in the tray.
    /// </summary>
    public PayForRotateWidget GetRotateTutorialWidget()
    {
        int slot = Array.IndexOf(m_groups, m_rotateTutorialGroup);
        return m_rotateTutorialGroup != null && slot >= 0 ? m_widgets[slot] : null;
    }

    /// <summary>
    /// With all set, every slot gets a new group; otherwise a new batch comes only once the tray
    /// is empty. The rotate tutorial's piece can replace the first group of a batch.
    /// </summary>
    public void SpawnDiceGroups(bool all)
    {
        if (!all && GetDiceGroups().Length > 0)
        {
            return;
        }

        // With alwaysSpawnOneNumberDice one slot of each batch, picked at random, holds a single die.
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        int singleSlot = settings.alwaysSpawnOneNumberDice ? UnityEngine.Random.Range(0, m_slots.Length) : -1;
        DiceGroup.State[] batch = new DiceGroup.State[m_slots.Length];
        for (int i = 0; i < batch.Length; i++)
        {
            batch[i] = CreateRandomState(settings, i == singleSlot);
        }

        if (!all && IsRotateTutorialDue(settings))
        {
            DiceGroup.State tutorial = m_grid.GetStateForRotateTutorial();
            if (tutorial != null)
            {
                m_rotateTutorialSpawned = true;
                batch[0] = tutorial;
                SetDiceGroups(batch);
                m_rotateTutorialGroup = m_groups[0];
                return;
            }
        }

        SetDiceGroups(batch);
    }

    bool IsRotateTutorialDue(TensGameSettings settings)
    {
        return settings.rotateOptions != null && settings.rotateOptions.enabled && !m_rotateTutorialSpawned &&
               LevelManager.Instance.GetFTUECompeleted() && !SaveDataManager.GetBool("ftue_rotate_completed", false) &&
               m_dicePlaced >= settings.dicesPlacedBeforeRotationTutorial;
    }

    /// <summary>
    /// Puts one group per slot; a null state or one without dice leaves the slot empty.
    /// </summary>
    public void SetDiceGroups(DiceGroup.State[] states)
    {
        for (int i = 0; i < m_slots.Length; i++)
        {
            if (m_groups[i] != null)
            {
                Destroy(m_groups[i].gameObject);
                m_groups[i] = null;
            }

            DiceGroup.State state = i < states.Length ? states[i] : null;
            if (state != null && state.diceNumbers != null && state.diceNumbers.Length > 0)
            {
                m_groups[i] = Instantiate(m_diceGroupPrefab, m_slots[i], false);
                m_groups[i].gameObject.SetActive(true);
                m_groups[i].Configure(this, m_grid, state);
            }

            if (m_widgets[i] != null)
            {
                m_widgets[i].Configure(m_groups[i]);
            }
        }
    }

    /// <summary>
    /// Shape and numbers come from the level's weights, steered in endless by the dynamic
    /// difficulty step for the score. Every spawnBlankDiceGroupsAfter-th group of a game is blank.
    /// </summary>
    DiceGroup.State CreateRandomState(TensGameSettings settings, bool single)
    {
        LevelSettings level = LevelManager.Instance.GetCurrentLevel();
        float[] shapeWeights = GetWeights(level.shapeProbabilities, Enum.GetValues(typeof(DiceGroup.Shape)).Length);
        float[] numberWeights = GetWeights(level.numberProbabilities, 6);
        TensGameSettings.DynamicDifficulty.Level step = GetDifficultyStep(settings);
        if (step != null)
        {
            shapeWeights[(int)DiceGroup.Shape.L] = step.shapeL;
            numberWeights[5] = step.six;
            numberWeights[0] = step.one;
        }

        m_groupsSpawned++;
        bool blank = settings.spawnBlankDiceGroupsAfter > 0 && m_groupsSpawned % settings.spawnBlankDiceGroupsAfter == 0;

        DiceGroup.State state = new DiceGroup.State();
        state.shape = single ? DiceGroup.Shape.SINGLE : (DiceGroup.Shape)Pick(shapeWeights);
        state.diceNumbers = new int[DiceGroup.GetDiceCount(state.shape)];
        for (int i = 0; i < state.diceNumbers.Length; i++)
        {
            state.diceNumbers[i] = blank ? 0 : Pick(numberWeights) + 1;
        }

        state.rotation = state.shape == DiceGroup.Shape.SINGLE ? 0 : UnityEngine.Random.Range(0, 4);
        state.coloringRotation = state.rotation;
        return state;
    }

    /// <summary>
    /// The highest step whose threshold the score has reached, in endless games only.
    /// </summary>
    TensGameSettings.DynamicDifficulty.Level GetDifficultyStep(TensGameSettings settings)
    {
        if (!settings.dynamicDifficulty.enabled || LevelManager.Instance.GetLevelNumber() >= 0)
        {
            return null;
        }

        TensGameSettings.DynamicDifficulty.Level step = null;
        foreach (TensGameSettings.DynamicDifficulty.Level level in settings.dynamicDifficulty.levels)
        {
            if (level.scoreThreshold <= m_grid.GetScore() && (step == null || level.scoreThreshold > step.scoreThreshold))
            {
                step = level;
            }
        }

        return step;
    }

    /// <summary>
    /// A copy of count weights; missing entries weigh 0, and without any weight all are equal.
    /// </summary>
    static float[] GetWeights(float[] source, int count)
    {
        float[] weights = new float[count];
        float total = 0f;
        for (int i = 0; source != null && i < count && i < source.Length; i++)
        {
            weights[i] = Mathf.Max(0f, source[i]);
            total += weights[i];
        }

        if (total <= 0f)
        {
            for (int i = 0; i < count; i++)
            {
                weights[i] = 1f;
            }
        }

        return weights;
    }

    static int Pick(float[] weights)
    {
        float total = 0f;
        foreach (float weight in weights)
        {
            total += weight;
        }

        float roll = UnityEngine.Random.value * total;
        int last = 0;
        for (int i = 0; i < weights.Length; i++)
        {
            if (weights[i] <= 0f)
            {
                continue;
            }

            last = i;
            if (roll < weights[i])
            {
                return i;
            }

            roll -= weights[i];
        }

        return last;
    }

    /// <summary>
    /// Called by a group that was placed on the grid: its slot empties until the next batch and
    /// the tray stays off until the turn ends.
    /// </summary>
    public void GroupPlaced(DiceGroup group)
    {
        int slot = Array.IndexOf(m_groups, group);
        m_groups[slot] = null;
        if (m_widgets[slot] != null)
        {
            m_widgets[slot].DiceGroupPlaced();
        }

        m_dicePlaced += group.GetDiceCount();
        m_disabled = true;
    }

    /// <summary>
    /// A rotate unlock is kept in the saved tray of the current slot.
    /// </summary>
    public void RotationActivated()
    {
        SaveTray(m_currentSlot);
    }

    protected int CountDice()
    {
        int count = 0;
        foreach (DiceGroup group in GetDiceGroups())
        {
            count += group.GetDiceCount();
        }

        return count;
    }

    protected void SaveTray(int slot)
    {
        SaveState saveState = new SaveState();
        saveState.groups = new DiceGroup.State[m_groups.Length];
        for (int i = 0; i < m_groups.Length; i++)
        {
            saveState.groups[i] = m_groups[i] != null ? m_groups[i].GetState() : null;
        }

        saveState.groupsSpawned = m_groupsSpawned;
        GamePlaySaveManager.SetString(TRAY_STATE_KEY, LevelManager.Instance.GetLevelNumber().ToString() + slot,
            JsonUtility.ToJson(saveState));
    }

    protected void SaveCurrentTray()
    {
        SaveTray(m_currentSlot);
    }

    /// <summary>
    /// Puts back the tray saved for the slot; with nothing saved there the tray stays as it is.
    /// </summary>
    void LoadTray(int slot)
    {
        string json = GamePlaySaveManager.GetString(TRAY_STATE_KEY, LevelManager.Instance.GetLevelNumber().ToString() + slot,
            string.Empty);
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        SaveState saveState = JsonUtility.FromJson<SaveState>(json);
        m_groupsSpawned = saveState.groupsSpawned;
        SetDiceGroups(saveState.groups);
    }

    void HandleSave(int slot)
    {
        m_currentSlot = slot;
        SaveTray(slot);
        GamePlaySaveManager.SetBool(TRAY_SAVED_KEY, LevelManager.Instance.GetLevelNumber().ToString(), true);
    }

    void HandleUndo(int slot)
    {
        m_currentSlot = slot;
        LoadTray(slot);
    }

    protected virtual void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
    {
        GamePlaySaveManager.SetBool(TRAY_SAVED_KEY, LevelManager.Instance.GetLevelNumber().ToString(), false);
    }

    void HandleNoMovesLeft()
    {
        GamePlaySaveManager.SetBool(TRAY_SAVED_KEY, LevelManager.Instance.GetLevelNumber().ToString(), false);
    }
}
