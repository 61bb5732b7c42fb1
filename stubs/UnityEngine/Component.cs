// Stand-in for UnityEngine.Component (Unity engine): a part of a GameObject; lookups go through the GameObject.
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        /// <summary>Set by GameObject.AddComponent just before the constructor runs.</summary>
        [ThreadStatic]
        internal static GameObject s_ConstructingOwner;

        internal GameObject m_GameObject;

        public Component()
        {
            m_GameObject = s_ConstructingOwner;
            s_ConstructingOwner = null;
        }

        public GameObject gameObject
        {
            get { return m_GameObject; }
        }

        public Transform transform
        {
            get { return m_GameObject != null ? m_GameObject.transform : null; }
        }

        public string tag
        {
            get { return m_GameObject != null ? m_GameObject.tag : "Untagged"; }
            set { if (m_GameObject != null) { m_GameObject.tag = value; } }
        }

        internal override string GetNameInternal()
        {
            return m_GameObject != null ? m_GameObject.name : base.GetNameInternal();
        }

        internal override void SetNameInternal(string value)
        {
            if (m_GameObject != null)
            {
                m_GameObject.name = value;
            }
            else
            {
                base.SetNameInternal(value);
            }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        // ---- lifecycle hooks driven by GameObject (overridden by MonoBehaviour) ----

        /// <summary>Called right after the component is attached (before Awake); for engine-side set-up.</summary>
        internal virtual void OnAttached()
        {
        }

        /// <summary>The GameObject became active in the hierarchy (or the component was added to an active one).</summary>
        internal virtual void OnActivated()
        {
        }

        /// <summary>The GameObject stops being active in the hierarchy.</summary>
        internal virtual void OnDeactivated()
        {
        }

        /// <summary>Called once when the component is really destroyed (before it is marked destroyed).</summary>
        internal virtual void OnDestroying()
        {
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (this is Transform)
            {
                Debug.LogError("Destroying a Transform is not allowed; destroy the GameObject instead.");
                return;
            }
            if (m_GameObject != null && m_GameObject.activeInHierarchy)
            {
                OnDeactivated();
            }
            OnDestroying();
            if (m_GameObject != null)
            {
                m_GameObject.RemoveComponentInternal(this);
            }
            m_Destroyed = true;
        }
    }
}
