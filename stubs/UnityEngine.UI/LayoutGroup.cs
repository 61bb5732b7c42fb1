// Stand-in for the UnityEngine.UI layout groups (Unity UI): they hold padding, spacing and cell size; nothing is laid out. The minimum size is summed from the children's LayoutElement hints.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        private readonly RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
        }

        /// <summary>Minimum width: the padding plus what the children need along x.</summary>
        public float minWidth
        {
            get { return m_Padding.left + m_Padding.right + ChildrenMinSize(false); }
        }

        /// <summary>Minimum height: the padding plus what the children need along y.</summary>
        public float minHeight
        {
            get { return m_Padding.top + m_Padding.bottom + ChildrenMinSize(true); }
        }

        /// <summary>What the children need along one axis; the base type knows no arrangement and needs nothing.</summary>
        protected virtual float ChildrenMinSize(bool vertical)
        {
            return 0f;
        }

        /// <summary>The minimum size hint of an active child along one axis (0 when unset or ignored).</summary>
        protected static float ChildMinSize(Transform child, bool vertical, out bool counts)
        {
            counts = child.gameObject.activeInHierarchy;
            LayoutElement element = child.GetComponent<LayoutElement>();
            if (element != null && element.ignoreLayout)
            {
                counts = false;
            }
            if (!counts || element == null)
            {
                return 0f;
            }
            float size = vertical ? element.minHeight : element.minWidth;
            return size > 0f ? size : 0f;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        /// <summary>True for the vertical group, false for the horizontal one.</summary>
        internal abstract bool IsVertical { get; }

        /// <summary>Along the group's axis the children and the spacing between them add up; across it the largest child counts.</summary>
        protected override float ChildrenMinSize(bool vertical)
        {
            float total = 0f;
            float largest = 0f;
            int counted = 0;
            for (int i = 0; i < transform.childCount; i++)
            {
                bool counts;
                float size = ChildMinSize(transform.GetChild(i), vertical, out counts);
                if (!counts)
                {
                    continue;
                }
                counted++;
                total += size;
                if (size > largest)
                {
                    largest = size;
                }
            }

            if (vertical != IsVertical)
            {
                return largest;
            }
            return counted > 1 ? total + spacing * (counted - 1) : total;
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool IsVertical
        {
            get { return false; }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool IsVertical
        {
            get { return true; }
        }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        private Vector2 m_CellSize = new Vector2(100f, 100f);

        public Vector2 cellSize
        {
            get { return m_CellSize; }
            set { m_CellSize = value; }
        }

        public Vector2 spacing { get; set; }
    }
}
