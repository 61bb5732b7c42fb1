// Stand-in for UnityEngine.TextAsset (Unity engine): the contents of a text or binary resource file.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            m_Bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes ?? new byte[0];
        }

        public string text
        {
            get { return DecodeText(m_Bytes); }
        }

        public byte[] bytes
        {
            get { return (byte[])m_Bytes.Clone(); }
        }

        /// <summary>UTF-8 text without a leading byte-order mark.</summary>
        internal static string DecodeText(byte[] data)
        {
            if (data == null)
            {
                return string.Empty;
            }
            int start = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, start, data.Length - start);
        }

        public override string ToString()
        {
            return text;
        }
    }
}
