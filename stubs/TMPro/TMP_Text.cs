// Stand-in for TMPro's TMP_Text and TextMeshProUGUI: text labels that store their text and size.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>A text label; the text is stored as given (rich-text tags included).</summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] private string m_text = "";

        public string text
        {
            get => m_text;
            set => m_text = value;
        }

        /// <summary>Same as setting text.</summary>
        public void SetText(string sourceText)
        {
            m_text = sourceText;
        }

        [field: SerializeField] public float fontSize { get; set; } = 36f;
    }

    /// <summary>A text label on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
