// Stand-in for UnityEngine.UI.ToggleGroup (Unity UI): keeps at most one of its active toggles on.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ToggleGroup : UIBehaviour
    {
        private readonly List<Toggle> m_Toggles = new List<Toggle>();

        /// <summary>When false (the default) the last toggle on cannot be switched off.</summary>
        public bool allowSwitchOff { get; set; }

        /// <summary>The registered toggles that are on.</summary>
        public IEnumerable<Toggle> ActiveToggles()
        {
            List<Toggle> active = new List<Toggle>();
            foreach (Toggle toggle in m_Toggles)
            {
                if (toggle.isOn)
                {
                    active.Add(toggle);
                }
            }
            return active;
        }

        public bool AnyTogglesOn()
        {
            foreach (Toggle toggle in m_Toggles)
            {
                if (toggle.isOn)
                {
                    return true;
                }
            }
            return false;
        }

        internal void RegisterToggle(Toggle toggle)
        {
            if (!m_Toggles.Contains(toggle))
            {
                m_Toggles.Add(toggle);
            }
        }

        internal void UnregisterToggle(Toggle toggle)
        {
            m_Toggles.Remove(toggle);
        }

        internal bool IsOnlyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles)
            {
                if (other != toggle && other.isOn)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Switches every other registered toggle off (their listeners are called).</summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle other in m_Toggles.ToArray())
            {
                if (other != toggle)
                {
                    other.isOn = false;
                }
            }
        }
    }
}
