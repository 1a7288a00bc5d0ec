/*
 * Shows one selectable code in a list: Initialise stores and displays it, and OnSelected hands it
 * to the callback before turning green, so a callback that clears all highlights still leaves this
 * one marked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ABTestOptionItem : MonoBehaviour
{
    [SerializeField]
    private Image m_background;
    [SerializeField]
    private Text m_text;

    private string m_code;

    private System.Action<string> m_selectedAction;

    public void Initialise(string code, System.Action<string> selectedAction)
    {
        m_code = code;
        m_selectedAction = selectedAction;
        m_text.text = m_code;
    }

    public void OnSelected()
    {
        m_selectedAction(m_code);
        Select();
    }

    public void Deselect()
    {
        m_background.color = Color.white;
    }

    public void Select()
    {
        m_background.color = Color.green;
    }
}
