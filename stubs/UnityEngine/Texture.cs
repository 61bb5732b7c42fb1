// Stand-in for UnityEngine.Texture, Texture2D and RenderTexture (Unity engine): size holders; nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        internal int m_Width;
        internal int m_Height;

        public int width
        {
            get { return m_Width; }
        }

        public int height
        {
            get { return m_Height; }
        }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Format and mipmap are ignored and only the size is kept, while Unity's Texture2D keeps
        /// its format and mip chain.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
        }

        /// <summary>No screen to read from: does nothing.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        /// <summary>
        /// Does nothing here, while Unity uploads pending pixel changes to the GPU.
        /// </summary>
        public void Apply()
        {
        }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public int antiAliasing { get; set; } = 1;

        public bool generateMips { get; set; }

    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }
}
