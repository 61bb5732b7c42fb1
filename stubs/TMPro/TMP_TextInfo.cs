// Stand-in for TextMeshPro's TMPro.TMP_TextInfo and TMP_LineInfo: per-line facts about a text,
// worked out from its explicit lines (no wrapping, no font engine).

namespace TMPro
{
    public class TMP_TextInfo
    {
        /// <summary>
        /// One entry per line of the text (split at '\n'); at least one, even for an empty text.
        /// </summary>
        public TMP_LineInfo[] lineInfo;

        internal static TMP_TextInfo FromText(string text)
        {
            string[] lines = (text ?? string.Empty).Split('\n');
            TMP_TextInfo info = new TMP_TextInfo();
            info.lineInfo = new TMP_LineInfo[lines.Length];
            int lineStart = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                // The last visible character is the last one that is not white space; a blank
                // line gives the index just before the line.
                int lastVisible = lineStart - 1;
                for (int j = lines[i].Length - 1; j >= 0; j--)
                {
                    if (!char.IsWhiteSpace(lines[i][j]))
                    {
                        lastVisible = lineStart + j;
                        break;
                    }
                }
                info.lineInfo[i].lastVisibleCharacterIndex = lastVisible;
                lineStart += lines[i].Length + 1;
            }
            return info;
        }
    }

    public struct TMP_LineInfo
    {
        public int lastVisibleCharacterIndex;
    }
}
