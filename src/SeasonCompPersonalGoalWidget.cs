/*
 * Shows the player's personal competition goal: the target comes from the ramp settings using the
 * days left when the player joined, progress is read from saved data, and the progress bar's
 * height is set to the same fraction of the full bar's height.
 */
using Core.Localisation;
using Core.Utils;
using EvrarioObjects;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class SeasonCompPersonalGoalWidget : RequestBaseBehaviour
{
    [SerializeField]
    private Text m_numberGoalText;

    [SerializeField]
    private RectTransform m_fullProgressTransform;

    [SerializeField]
    private RectTransform m_currentProgressTransform;

    [SerializeField]
    private GameObject m_tensToWinObject;

    [SerializeField]
    private GameObject m_goalAchievedObject;

    public void Initialise(Competition competition)
    {
        TensGameSettings gameSettings = TensGameSettingsManager.Instance.GetGameSettings();
        int compTarget = gameSettings.christmasSettings.GetPersonalTarget(SaveDataManager.GetInt("xmas_competition_days_remaining_on_join", 0));
        int compProgress = SaveDataManager.GetInt("xmas_competition_personal_progress", 0);
        m_numberGoalText.text = string.Format(TextManager.Get("ChristmasPopupPersonalGoal.Score"), compProgress, compTarget);

        // Clamped to 0–1 so passing the target still fills the bar exactly; e.g. 600 of 1000 gives
        // 0.6 of the full height.
        float progress = Mathf.Clamp((float)compProgress / compTarget, 0.0f, 1.0f);
        float fullHeight = m_fullProgressTransform.rect.height;
        float currentHeight = fullHeight * progress;
        Vector2 sizeDelta = m_currentProgressTransform.sizeDelta;
        sizeDelta.y = currentHeight;
        m_currentProgressTransform.sizeDelta = sizeDelta;

        if(compProgress >= compTarget)
        {
            m_tensToWinObject.SetActive(false);
            m_goalAchievedObject.SetActive(true);
        }
    }
}
