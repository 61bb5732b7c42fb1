// Stand-in for UnityEngine.GameObject (Unity engine): components, hierarchy (through Transform),
// active state with the Awake/OnEnable/OnDisable messages, tags, layers and the Find methods.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            if (components == null)
            {
                return;
            }
            foreach (Type t in components)
            {
                if (t != typeof(RectTransform) && t != typeof(Transform))
                {
                    AddComponent(t);
                }
            }
        }

        /// <summary>Creates the object with a Transform (or RectTransform) and registers it as live.</summary>
        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Component.s_ConstructingOwner = this;
            m_Transform = rectTransform ? new RectTransform() : new Transform();
            Component.s_ConstructingOwner = null;
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            EngineLoop.Register(this);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept as the layer, unlike Unity, which accepts only layers 0 to 31 and logs
        /// an error for other values.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return m_Tag; }
            // Any non-empty string is accepted as a tag here, unlike Unity, which throws for a tag
            // that is not defined in the Tag Manager.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
            {
                PropagateActive(isActive);
            }
        }

        /// <summary>Sends Awake/OnEnable (or OnDisable) through this object and its active children.</summary>
        internal void PropagateActive(bool nowActive)
        {
            foreach (Component c in m_Components.ToArray())
            {
                if (c.m_Destroyed || c.m_GameObject != this)
                {
                    continue;
                }
                if (nowActive)
                {
                    if (!activeInHierarchy)
                    {
                        return;
                    }
                    c.OnActivated();
                }
                else
                {
                    c.OnDeactivated();
                }
            }
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf && !child.m_GameObject.m_Destroyed)
                {
                    child.m_GameObject.PropagateActive(nowActive);
                }
            }
        }

        // ---- components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentSilently(componentType);
            if (c != null && !(c is Transform) && activeInHierarchy)
            {
                c.OnActivated();
            }
            return c;
        }

        /// <summary>Creates and attaches the component (and the ones it requires) without sending messages.</summary>
        internal Component AddComponentSilently(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                    return m_Transform;
                }
                return componentType.IsInstanceOfType(m_Transform) ? m_Transform : null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && GetComponent(needed) == null)
                    {
                        AddComponent(needed);
                    }
                }
            }
            Component c;
            Component.s_ConstructingOwner = this;
            try
            {
                c = (Component)Activator.CreateInstance(componentType, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            finally
            {
                Component.s_ConstructingOwner = null;
            }
            c.m_GameObject = this;
            m_Components.Add(c);
            c.OnAttached();
            return c;
        }

        /// <summary>Swaps the plain Transform for a RectTransform, keeping hierarchy and local values.</summary>
        internal void ReplaceTransform(Transform replacement)
        {
            Transform old = m_Transform;
            replacement.m_GameObject = this;
            replacement.m_LocalScale = old.m_LocalScale;
            replacement.m_LocalRotation = old.m_LocalRotation;
            replacement.m_Parent = old.m_Parent;
            replacement.m_Children.AddRange(old.m_Children);
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = replacement;
            }
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = replacement;
            }
            else
            {
                EngineLoop.ReplaceRoot(old, replacement);
            }
            replacement.localPosition = old.localPosition;
            m_Components[0] = replacement;
            m_Transform = replacement;
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
        }

        internal void RemoveComponentInternal(Component c)
        {
            m_Components.Remove(c);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T)
                {
                    return (T)(object)c;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> result = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T)
                {
                    result.Add((T)(object)c);
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = GetComponentInChildren(typeof(T), includeInactive);
            return c != null ? (T)(object)c : default(T);
        }

        private Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component own = GetComponent(type);
            if (own != null)
            {
                return own;
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                Component found = child.m_GameObject.GetComponentInChildren(type, includeInactive);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, found);
            List<T> result = new List<T>();
            foreach (Component c in found)
            {
                result.Add((T)(object)c);
            }
            return result.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in m_Transform.m_Children)
            {
                child.m_GameObject.CollectInChildren(type, includeInactive, found);
            }
        }

        public T GetComponentInParent<T>()
        {
            Component c = GetComponentInParent(typeof(T));
            return c != null ? (T)(object)c : default(T);
        }

        private Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy)
                {
                    continue;
                }
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        // ---- messages ----

        /// <summary>Calls the named method (private ones too) on every script of this object.</summary>
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                if (b != null && !b.m_Destroyed && Messages.Send(b, methodName, value))
                {
                    received = true;
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // ---- destroy ----

        internal override void DestroyNow()
        {
            if (m_Destroyed)
            {
                return;
            }
            if (activeInHierarchy)
            {
                PropagateActive(false);
            }
            DestroyHierarchy();
            if (m_Transform.m_Parent != null)
            {
                m_Transform.m_Parent.m_Children.Remove(m_Transform);
                m_Transform.m_Parent = null;
            }
            else
            {
                EngineLoop.RemoveRoot(m_Transform);
            }
        }

        private void DestroyHierarchy()
        {
            foreach (Transform child in m_Transform.m_Children.ToArray())
            {
                child.m_GameObject.DestroyHierarchy();
            }
            foreach (Component c in m_Components.ToArray())
            {
                c.OnDestroying();
                c.m_Destroyed = true;
            }
            m_Destroyed = true;
            EngineLoop.Unregister(this);
        }

        // ---- static finds ----

        /// <summary>Finds an active object by name, or by path ("a/b/c") from a root object.</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                string path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = slash < 0 ? path : path.Substring(0, slash);
                foreach (Transform root in EngineLoop.Roots())
                {
                    if (root.name != rootName || !root.m_GameObject.activeInHierarchy)
                    {
                        continue;
                    }
                    Transform found = slash < 0 ? root : root.Find(path.Substring(slash + 1));
                    if (found != null && found.m_GameObject.activeInHierarchy)
                    {
                        return found.m_GameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag no object carries gives null in this stub, unlike Unity, which throws when the
            // tag is not defined in the Tag Manager.
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (go.m_Tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public static GameObject FindWithTag(string tag)
        {
            return FindGameObjectWithTag(tag);
        }
    }
}
