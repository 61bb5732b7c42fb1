// Stand-in for TextMeshPro's TMPro.TMP_Text: a plain state holder for a text graphic. Sizes come
// from a fixed width per character times the font size; there is no font engine.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        /// <summary>Width of one character, as a fraction of the font size.</summary>
        internal const float CharacterWidthPerFontSize = 0.5f;

        private string m_Text = string.Empty;
        private TMP_TextInfo m_TextInfo;
        private string m_TextInfoSource;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public float fontSize { get; set; } = 36f;

        public bool enableVertexGradient { get; set; }

        public VertexGradient colorGradient { get; set; } = new VertexGradient(Color.white);

        /// <summary>
        /// Width of the longest line: its character count times the fixed character width.
        /// </summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in (m_Text ?? string.Empty).Split('\n'))
                {
                    longest = Math.Max(longest, line.Length);
                }
                return longest * CharacterWidthPerFontSize * fontSize;
            }
        }

        /// <summary>
        /// Size a string needs within the given width: lines wrap at the characters that fit,
        /// and each line is one font size high.
        /// </summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            float charWidth = CharacterWidthPerFontSize * fontSize;
            int perLine = Math.Max(1, (int)(width / charWidth));
            int longest = 0;
            int lines = 0;
            foreach (string line in (text ?? string.Empty).Split('\n'))
            {
                longest = Math.Max(longest, Math.Min(line.Length, perLine));
                lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
            }
            return new Vector2(longest * charWidth, lines * fontSize);
        }

        /// <summary>
        /// Line facts for the current text; always reflects the text last set.
        /// </summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                if (m_TextInfo == null || !ReferenceEquals(m_TextInfoSource, m_Text))
                {
                    m_TextInfo = TMP_TextInfo.FromText(m_Text);
                    m_TextInfoSource = m_Text;
                }
                return m_TextInfo;
            }
        }

        /// <summary>
        /// Brings textInfo up to date with the text (there is no mesh to build).
        /// </summary>
        public void ForceMeshUpdate()
        {
            m_TextInfo = TMP_TextInfo.FromText(m_Text);
            m_TextInfoSource = m_Text;
        }
    }
}
