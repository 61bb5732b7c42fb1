// Stand-in for UnityEngine 2-D physics (Collider2D, BoxCollider2D, Rigidbody2D, Physics2D, LayerMask)
// (Unity engine): shapes are kept, but there is no physics: nothing overlaps, queries return empty
// arrays and no trigger messages are sent.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }

        public Vector2 offset { get; set; }

        /// <summary>World-space box of the shape (centre = TransformPoint(offset)).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 center = transform.TransformPoint(offset);
                Vector3 size = Vector3.Scale(LocalSize, transform.lossyScale);
                size = new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), 0f);
                return new Bounds(center, size);
            }
        }

        internal virtual Vector2 LocalSize
        {
            get { return Vector2.zero; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Vector2 LocalSize
        {
            get { return size; }
        }
    }

    public sealed class Rigidbody2D : Component
    {
        public bool simulated { get; set; } = true;
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            return new Collider2D[0];
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            return new Collider2D[0];
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB)
        {
            return new Collider2D[0];
        }

        public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask)
        {
            return new Collider2D[0];
        }
    }

    public struct LayerMask
    {
        private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
        {
            { "Default", 0 },
            { "TransparentFX", 1 },
            { "Ignore Raycast", 2 },
            { "Water", 4 },
            { "UI", 5 },
            { "InstructionShape", 8 },
            { "InnerCanvasShape", 9 },
            { "InstructionDynamic", 10 },
            { "InstructionStatic", 11 },
            { "RenderTexture", 12 },
            { "Hidden", 13 }
        };

        /// <summary>The layer index of a layer name from the project's fixed table, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            int layer;
            return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
