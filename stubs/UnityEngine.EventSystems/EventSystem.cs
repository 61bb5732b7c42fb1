// Stand-in for UnityEngine.EventSystems.EventSystem (Unity engine): holds the current selection and tells the objects about select and deselect. No input polling or raycasting.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_EnabledSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;
        private bool m_Selecting;

        /// <summary>The first enabled EventSystem, or null when none is enabled.</summary>
        public static EventSystem current
        {
            get { return s_EnabledSystems.Count > 0 ? s_EnabledSystems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!s_EnabledSystems.Contains(this))
            {
                s_EnabledSystems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            s_EnabledSystems.Remove(this);
            base.OnDisable();
        }

        /// <summary>
        /// Makes selected the current selection: the previous object gets OnDeselect and the new one
        /// OnSelect (through their ISelectHandler / IDeselectHandler components).
        /// </summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }

            if (selected == m_CurrentSelected)
            {
                return;
            }

            m_Selecting = true;
            try
            {
                BaseEventData eventData = new BaseEventData(this);
                ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, eventData, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_Selecting = false;
            }
        }
    }
}
