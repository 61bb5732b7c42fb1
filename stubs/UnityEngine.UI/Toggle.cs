// Stand-in for UnityEngine.UI.Toggle (Unity UI): an on/off state that calls onValueChanged when it changes and keeps its ToggleGroup consistent.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        private readonly UnityEvent<bool> m_OnValueChanged = new UnityEvent<bool>();
        private ToggleGroup m_Group;
        private bool m_IsOn;

        public UnityEvent<bool> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>
        /// Setting a new value calls the onValueChanged listeners. Turning on switches the other
        /// toggles of the group off; the last toggle on in a group that does not allow switching
        /// off stays on.
        /// </summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set { SetIsOn(value); }
        }

        /// <summary>The group this toggle belongs to (while this toggle is active).</summary>
        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                if (m_Group == value)
                {
                    return;
                }
                if (m_Group != null)
                {
                    m_Group.UnregisterToggle(this);
                }
                m_Group = value;
                if (m_Group != null && IsActive())
                {
                    JoinGroup();
                }
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Group != null)
            {
                JoinGroup();
            }
        }

        protected override void OnDisable()
        {
            if (m_Group != null)
            {
                m_Group.UnregisterToggle(this);
            }
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable())
            {
                isOn = !isOn;
            }
        }

        private void JoinGroup()
        {
            m_Group.RegisterToggle(this);
            if (m_IsOn)
            {
                m_Group.NotifyToggleOn(this);
            }
        }

        private void SetIsOn(bool value)
        {
            if (m_IsOn == value)
            {
                return;
            }

            bool inActiveGroup = m_Group != null && IsActive();
            if (!value && inActiveGroup && !m_Group.allowSwitchOff && m_Group.IsOnlyToggleOn(this))
            {
                return;
            }

            m_IsOn = value;
            if (m_IsOn && inActiveGroup)
            {
                m_Group.NotifyToggleOn(this);
            }
            m_OnValueChanged.Invoke(m_IsOn);
        }
    }
}
