using UnityEngine;
using UnityEngine.UI;
using TMPro;



namespace TMPro {
    /// <summary>
    /// Structure containing the information about a word link.
    /// </summary>
    public struct TMP_LinkInfo {
        /// <summary>
        /// A struct, so values are copied on assignment; editing a copy leaves the stored entry
        /// unchanged.
        /// </summary>
        public int hashCode;
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public int characterCount;
    }


    /// <summary>
    /// Structure containing the information about the pages of text.
    /// </summary>
    public struct TMP_PageInfo {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }

    public struct TMP_SpriteInfo {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }


    /// <summary>
    /// Structure used in the TMP to UGUI element renderer
    /// </summary>
    public struct TMP_Vertex {
        /// <summary>
        /// Holds the same per-vertex channels that TMP_MeshInfo keeps as parallel arrays.
        /// </summary>
        public Vector3 position;
        public Vector2 uv;
        public Vector2 uv2;
        public Color32 color;
        public Vector3 normal;
        public Vector4 tangent;
    }


    /// <summary>
    /// Structure used as a return value from some functions.
    /// </summary>
    public struct TMP_MeshInfo {
        /// <summary>
        /// The fields are array references, so a copy of this struct shares the same arrays as the
        /// original.
        /// </summary>
        public Vector3[] vertices;
        public Vector2[] uv0s;
        public Vector2[] uv2s;
        public Color32[] vertexColors;
        public Vector3[] normals;
        public Vector4[] tangents;
        public UIVertex[] uiVertices;
        /// <summary>
        /// Jagged: one separate UIVertex array per entry.
        /// </summary>
        public UIVertex[][] meshArrays;
    }

    /// <summary>
    /// Usage info for tags: Start and Length.
    /// </summary>
    public struct TagAttribute {
        public int startIndex;
        public int length;
        public int hashCode;
    }
}
