// Stand-in for the Unity engine's TextMesh Pro package (TMPro): text components that hold their text.
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [UnityEngine.SerializeField] private string m_text = "";

        public string text
        {
            get { return m_text; }
            set { value = value ?? ""; UnityEngine.EngineLoop.s_textChanged |= value != m_text; m_text = value; }
        }
    }
}
