// Stand-in for UnityEngine.UI.Text (Unity UI): holds the string and font settings; no glyphs are generated.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private readonly FontData m_FontData = FontData.defaultFontData;

        /// <summary>The string shown; subclasses read it directly.</summary>
        protected string m_Text = string.Empty;

        private TextGenerator m_TextCache;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public Font font
        {
            get { return m_FontData.font; }
            set { m_FontData.font = value; }
        }

        public int fontSize
        {
            get { return m_FontData.fontSize; }
            set { m_FontData.fontSize = value; }
        }

        public TextAnchor alignment
        {
            get { return m_FontData.alignment; }
            set { m_FontData.alignment = value; }
        }

        /// <summary>The generator for this text (it produces no glyphs here).</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                if (m_TextCache == null)
                {
                    m_TextCache = new TextGenerator();
                }
                return m_TextCache;
            }
        }

        /// <summary>Generation settings for the given size, filled from this text's font settings.</summary>
        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            TextGenerationSettings settings = new TextGenerationSettings();
            settings.generationExtents = extents;
            settings.font = font;
            settings.fontSize = fontSize;
            settings.textAnchor = alignment;
            settings.color = color;
            return settings;
        }

        /// <summary>
        /// The pivot of an anchor inside its rectangle: x 0 / 0.5 / 1 for left / center / right,
        /// y 1 / 0.5 / 0 for upper / middle / lower.
        /// </summary>
        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            string name = anchor.ToString();
            float x = name.EndsWith("Left", StringComparison.Ordinal) ? 0f
                : name.EndsWith("Right", StringComparison.Ordinal) ? 1f : 0.5f;
            float y = name.StartsWith("Upper", StringComparison.Ordinal) ? 1f
                : name.StartsWith("Lower", StringComparison.Ordinal) ? 0f : 0.5f;
            return new Vector2(x, y);
        }
    }
}
