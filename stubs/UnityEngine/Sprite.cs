// Stand-in for UnityEngine.Sprite (Unity engine): a texture region holder; nothing is drawn.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private float m_PixelsPerUnit = 100f;

        private Sprite()
        {
        }

        /// <summary>A blank placeholder (for art that is not on this host).</summary>
        internal static Sprite Placeholder(string name)
        {
            Sprite s = new Sprite();
            s.m_Texture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            s.m_Texture.name = name;
            s.m_Rect = new Rect(0f, 0f, 4f, 4f);
            s.name = name;
            return s;
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public Rect textureRect
        {
            get { return m_Rect; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }
    }
}
