// Stand-in for TextMesh Pro's TMP_Text, TextMeshProUGUI, TextMeshPro and TextAlignmentOptions (text, colour and settings kept; nothing is drawn).
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Only Center exists here, unlike TextMesh Pro, whose enum has many alignment values.
    /// </summary>
    public enum TextAlignmentOptions { Center }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] string m_text = "";
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] TextAlignmentOptions m_textAlignment = TextAlignmentOptions.Center;
        [SerializeField] bool m_autoSizeTextContainer;

        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }
        public virtual bool autoSizeTextContainer { get { return m_autoSizeTextContainer; } set { m_autoSizeTextContainer = value; } }

        public void SetText(string sourceText) { text = sourceText; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
