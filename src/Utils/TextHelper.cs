/*
 * Text helpers for TextMeshPro labels. One cuts a string and adds "..." until it fits the label's
 * rect width. The other replaces surrogate pairs and symbols in the listed BMP ranges with U+FFFD,
 * then removes any remaining lone surrogates.
 */
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

namespace Utils
{
    public abstract class TextHelper
    {
        private static string PatternReplaceWithUnknown = "(\\p{Cs}\\p{Cs}|[\\u2600-\\u2BFF\\u2FF0-\\u2FFF\\u4DC0-\\u4DFF\\uA000-\\uA4CF])";

        public static void SetTextAndTruncateWithDots(TextMeshProUGUI textView, string s)
        {
            textView.text = s;
            float maxWidth = textView.rectTransform.rect.width;
            if (textView.GetWidthForString(s) > maxWidth) {
                // Trimming starts at the first line's last visible character index and removes one
                // more character each pass; for example, with index 12 it tries the first 12
                // characters plus "...", then 11.
                int sLengthMinusOne = textView.textInfo.lineInfo[0].lastVisibleCharacterIndex;
                string truncString;
                do {
                    truncString = s.Substring(0, sLengthMinusOne) + "...";
                    sLengthMinusOne--;
                } while (textView.GetWidthForString(truncString) > maxWidth);
                textView.text = truncString;
            }
        }

        public static string FilterUnprintableCharacters(string value)
        {
            string filteredValue;
            filteredValue = Regex.Replace(value, PatternReplaceWithUnknown, "\ufffd");
            filteredValue = Regex.Replace(filteredValue, "\\p{Cs}", string.Empty);
            return filteredValue;
        }
    }
}
