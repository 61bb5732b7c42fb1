// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity engine): keeps parameters; there are
// no animation clips, so a trigger enters a state named after it that has already played through
// (normalizedTime 1).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        private readonly HashSet<string> m_Triggers = new HashSet<string>();
        private string m_State = "Entry";

        public void SetBool(string name, bool value)
        {
            m_Bools[name] = value;
        }

        public void SetTrigger(string name)
        {
            m_Triggers.Add(name);
            m_State = name;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_State, 1f);
        }
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly float m_NormalizedTime;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            m_Name = name;
            m_NormalizedTime = normalizedTime;
        }

        public float normalizedTime
        {
            get { return m_NormalizedTime; }
        }

        public bool IsName(string name)
        {
            return name == m_Name;
        }
    }
}
