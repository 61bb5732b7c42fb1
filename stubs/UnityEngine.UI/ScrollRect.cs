// Stand-in for UnityEngine.UI.ScrollRect (Unity UI): holds the content, scroll position and velocity; no scrolling is simulated.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        private float m_HorizontalNormalizedPosition;

        public RectTransform content { get; set; }

        /// <summary>Horizontal scroll position, 0 at the left end and 1 at the right end (not clamped, as overscroll can exceed it).</summary>
        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set { m_HorizontalNormalizedPosition = value; }
        }

        /// <summary>Current scroll speed; stays zero unless set, since no drag is simulated.</summary>
        public Vector2 velocity { get; set; }
    }
}
