// Stand-in for UnityEngine.UI.FontData (Unity UI): the font settings a Text holds.
namespace UnityEngine.UI
{
    public class FontData
    {
        public Font font { get; set; }

        public int fontSize { get; set; }

        public TextAnchor alignment { get; set; }

        /// <summary>A fresh instance with the default settings: size 14, upper-left alignment, no font.</summary>
        public static FontData defaultFontData
        {
            get
            {
                FontData fontData = new FontData();
                fontData.fontSize = 14;
                fontData.alignment = TextAnchor.UpperLeft;
                return fontData;
            }
        }
    }
}
