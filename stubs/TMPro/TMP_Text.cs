// Stand-in for TMPro.TMP_Text (TextMesh Pro): text label state; sizes are estimated, nothing is laid out.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        // Rough glyph metrics for the size estimate: average glyph width and line height per font size.
        private const float GlyphWidth = 0.5f;
        private const float LineHeight = 1.2f;

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected float m_fontSize = 36f;

        /// <summary>Raised whenever the text changes (this project's TMP carries it).</summary>
        public UnityEvent onTextChanged = new UnityEvent();

        public virtual string text
        {
            get { return m_text; }
            set
            {
                value = value ?? string.Empty;
                if (m_text == value)
                    return;
                m_text = value;
                onTextChanged.Invoke();
            }
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public float preferredWidth
        {
            get { return Lines().Max(l => l.Length) * m_fontSize * GlyphWidth; }
        }

        public float preferredHeight
        {
            get { return m_text.Length == 0 ? 0f : Lines().Length * m_fontSize * LineHeight; }
        }

        private string[] Lines()
        {
            return m_text.Split('\n');
        }
    }
}
