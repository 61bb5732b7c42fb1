// Stand-in for the Vectrosity plug-in's Vectrosity.VectorLine: holds a line's points, colour and the
// RectTransform of its GameObject; drawing does nothing (no renderer).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public class VectorLine
    {
        private readonly List<Vector2> m_Points;

        public VectorLine(string name, List<Vector2> points, float width, LineType lineType, Joins joins)
            : this(name, points, null, width, lineType, joins)
        {
        }

        /// <summary>
        /// The line keeps the caller's list: refilling it changes the line's points.
        /// </summary>
        public VectorLine(string name, List<Vector2> points, Texture texture, float width, LineType lineType, Joins joins)
        {
            m_Points = points;
            color = Color.white;
            GameObject lineObject = new GameObject(name, typeof(RectTransform));
            rectTransform = lineObject.GetComponent<RectTransform>();
        }

        public Color color { get; set; }

        /// <summary>The RectTransform of the line's own GameObject.</summary>
        public RectTransform rectTransform { get; private set; }

        /// <summary>Line width only matters to a renderer; nothing to do.</summary>
        public void SetWidth(float width)
        {
        }

        /// <summary>Nothing to draw without a renderer.</summary>
        public void Draw()
        {
        }

        /// <summary>
        /// Refills the points with a closed circle (the last point repeats the first). The number of
        /// segments is the point count less one; with fewer than two points, the list's capacity.
        /// </summary>
        public void MakeCircle(Vector3 origin, float radius)
        {
            int segments = m_Points.Count >= 2 ? m_Points.Count - 1 : Math.Max(m_Points.Capacity, 3);
            m_Points.Clear();
            for (int i = 0; i <= segments; i++)
            {
                double angle = 2.0 * Math.PI * (i % segments) / segments;
                m_Points.Add(new Vector2(origin.x + radius * (float)Math.Cos(angle), origin.y + radius * (float)Math.Sin(angle)));
            }
        }
    }
}
