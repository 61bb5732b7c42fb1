// Stand-in for UnityEngine.MonoBehaviour (Unity engine): script messages (found by name, private
// ones included), coroutines, Invoke and SendMessage, driven by EngineLoop.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken;
        internal bool m_Started;
        internal bool m_OnEnableSent;

        // ---- lifecycle ----

        internal override void OnActivated()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Messages.Send(this, "Awake");
            }
            if (m_Enabled && !m_OnEnableSent && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy)
            {
                m_OnEnableSent = true;
                Messages.Send(this, "OnEnable");
            }
        }

        internal override void OnDeactivated()
        {
            if (m_OnEnableSent)
            {
                m_OnEnableSent = false;
                Messages.Send(this, "OnDisable");
            }
            EngineLoop.StopCoroutines(this, null);
        }

        internal override void OnEnabledChanged(bool value)
        {
            if (!m_Awoken || m_Destroyed || m_GameObject == null || !m_GameObject.activeInHierarchy)
            {
                return;
            }
            if (value && !m_OnEnableSent)
            {
                m_OnEnableSent = true;
                Messages.Send(this, "OnEnable");
            }
            else if (!value && m_OnEnableSent)
            {
                m_OnEnableSent = false;
                Messages.Send(this, "OnDisable");
            }
        }

        internal override void OnDestroying()
        {
            if (m_Awoken)
            {
                Messages.Send(this, "OnDestroy");
            }
            EngineLoop.StopCoroutines(this, null);
            EngineLoop.CancelInvokes(this);
        }

        /// <summary>Runs Start once (as a coroutine when it returns IEnumerator).</summary>
        internal void RunStart()
        {
            m_Started = true;
            Messages.Send(this, "Start");
        }

        // ---- coroutines ----

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return StartCoroutineInternal(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo method = Messages.Find(GetType(), methodName, value != null ? 1 : 0) ?? Messages.Find(GetType(), methodName, 1 - (value != null ? 1 : 0));
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = method.GetParameters().Length == 1 ? new object[] { value } : null;
            IEnumerator routine;
            try
            {
                routine = (IEnumerator)method.Invoke(this, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return StartCoroutineInternal(routine, methodName);
        }

        internal Coroutine StartCoroutineInternal(IEnumerator routine, string methodName)
        {
            // A null routine just gives null here, while Unity's StartCoroutine throws a
            // NullReferenceException for it.
            if (routine == null)
            {
                return null;
            }
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine, methodName);
            EngineLoop.AddCoroutine(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            EngineLoop.StopCoroutines(this, c => c.m_MethodName == methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            EngineLoop.StopCoroutines(this, c => c.m_Root == routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            EngineLoop.StopCoroutines(this, c => c == routine);
        }

        public void StopAllCoroutines()
        {
            EngineLoop.StopCoroutines(this, null);
        }

        // ---- Invoke ----

        /// <summary>Calls the named method (private ones too) after the given game time.</summary>
        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time);
        }
    }
}
