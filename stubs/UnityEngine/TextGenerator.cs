// Stand-in for UnityEngine.TextGenerator, TextGenerationSettings and UIVertex (Unity engine):
// there is no font rasteriser here, so text generation produces no vertices.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    public struct TextGenerationSettings
    {
        public Font font;
        public Color color;
        public int fontSize;
        public TextAnchor textAnchor;
        public Vector2 generationExtents;
    }

    public sealed class TextGenerator
    {
        private readonly List<UIVertex> m_Verts = new List<UIVertex>();

        public IList<UIVertex> verts
        {
            get { return m_Verts; }
        }

        /// <summary>No glyphs: leaves the vertex list empty and reports success.</summary>
        public bool Populate(string str, TextGenerationSettings settings)
        {
            m_Verts.Clear();
            return true;
        }
    }
}
