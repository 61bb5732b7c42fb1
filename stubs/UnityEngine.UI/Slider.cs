// Stand-in for UnityEngine.UI.Slider (Unity UI): a value kept between minValue and maxValue that calls onValueChanged when it changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        private readonly UnityEvent<float> m_OnValueChanged = new UnityEvent<float>();
        private float m_MinValue;
        private float m_MaxValue = 1f;
        private float m_Value;

        public UnityEvent<float> onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        /// <summary>Changing a bound clamps the value again (listeners are called if it moves).</summary>
        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                m_MinValue = value;
                SetValue(m_Value);
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                m_MaxValue = value;
                SetValue(m_Value);
            }
        }

        /// <summary>Clamped to [minValue, maxValue]; a change calls the onValueChanged listeners.</summary>
        public float value
        {
            get { return m_Value; }
            set { SetValue(value); }
        }

        private void SetValue(float newValue)
        {
            if (newValue > m_MaxValue)
            {
                newValue = m_MaxValue;
            }
            if (newValue < m_MinValue)
            {
                newValue = m_MinValue;
            }
            if (newValue == m_Value)
            {
                return;
            }
            m_Value = newValue;
            m_OnValueChanged.Invoke(m_Value);
        }
    }
}
