// Stand-in for TextMeshPro's TMPro.VertexGradient: the four corner colours of a text's gradient.
using UnityEngine;

namespace TMPro
{
    public struct VertexGradient
    {
        public Color topLeft;
        public Color topRight;
        public Color bottomLeft;
        public Color bottomRight;

        /// <summary>
        /// All four corners get the same colour.
        /// </summary>
        public VertexGradient(Color color)
        {
            topLeft = color;
            topRight = color;
            bottomLeft = color;
            bottomRight = color;
        }
    }
}
