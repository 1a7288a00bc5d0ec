/*
 * Builds a row for one named test with one option entry per code and tracks which code is chosen.
 * A click goes through the entry's callback into OptionSelected, which clears every highlight and
 * records the code before the entry highlights itself again. GetABTest and GetSelectedCode read
 * the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ABTestSelectionCell : MonoBehaviour
{
    [SerializeField]
    private GameObject m_prefabOption;
    [SerializeField]
    private Text m_testName;
    [SerializeField]
    private Transform m_optionItemRoot;

    private string m_selectedCode;
    private string m_abTest;

    private List<ABTestOptionItem> m_optionItems = new List<ABTestOptionItem>();

    public void Initialise(string abTest, string[] codes)
    {
        m_abTest = abTest;
        m_testName.text = abTest;
        foreach (string code in codes)
        {
            GameObject newObj = Instantiate(m_prefabOption);
            ABTestOptionItem optionItem = newObj.GetComponent<ABTestOptionItem>();
            optionItem.transform.SetParent(m_optionItemRoot, false);
            optionItem.Initialise(code, OptionSelected);
            m_optionItems.Add(optionItem);
            // The first code becomes the default choice only if nothing was chosen before; an
            // empty codes array leaves the choice null.
            if(m_selectedCode == null)
            {
                m_selectedCode = code;
                optionItem.Select();
            }
        }
    }

    private void OptionSelected(string selectedCode)
    {
        foreach (ABTestOptionItem optionItem in m_optionItems)
        {
            optionItem.Deselect();
        }
        m_selectedCode = selectedCode;
    }

    public string GetABTest()
    {
        return m_abTest;
    }
    
    public string GetSelectedCode()
    {
        return m_selectedCode;
    }
}
