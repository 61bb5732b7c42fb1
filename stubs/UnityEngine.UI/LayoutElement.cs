// Stand-in for UnityEngine.UI.LayoutElement (Unity UI): holds the size hints a layout group would read (-1 means unset).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        private float m_MinWidth = -1f;
        private float m_MinHeight = -1f;
        private float m_PreferredWidth = -1f;
        private float m_PreferredHeight = -1f;

        public bool ignoreLayout { get; set; }

        /// <summary>
        /// These setters only store the value; Unity's also mark the layout for rebuild when it
        /// changes.
        /// </summary>
        public float minWidth
        {
            get { return m_MinWidth; }
            set { m_MinWidth = value; }
        }

        public float minHeight
        {
            get { return m_MinHeight; }
            set { m_MinHeight = value; }
        }

        public float preferredWidth
        {
            get { return m_PreferredWidth; }
            set { m_PreferredWidth = value; }
        }

        public float preferredHeight
        {
            get { return m_PreferredHeight; }
            set { m_PreferredHeight = value; }
        }
    }
}
