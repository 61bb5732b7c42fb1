// Stand-in for UnityEngine.Object (Unity engine): identity, names, "destroyed equals null",
// Destroy (at the end of the frame), Instantiate (copy of the object, its components and children)
// and FindObject(s)OfType over the live objects.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextInstanceId;

        private int m_InstanceId;
        private string m_Name = string.Empty;
        internal bool m_Destroyed;
        internal bool m_DestroyRequested;

        public Object()
        {
            m_InstanceId = Interlocked.Increment(ref s_NextInstanceId);
        }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetNameInternal()
        {
            return m_Name;
        }

        internal virtual void SetNameInternal(string value)
        {
            m_Name = value ?? string.Empty;
        }

        public int GetInstanceID()
        {
            return m_InstanceId;
        }

        internal void AssignNewInstanceId()
        {
            m_InstanceId = Interlocked.Increment(ref s_NextInstanceId);
        }

        /// <summary>True when the reference is set and the object has not been destroyed.</summary>
        internal static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o.m_Destroyed;
        }

        private static bool CompareObjects(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null);
            bool bNull = ReferenceEquals(b, null);
            if (aNull && bNull)
            {
                return true;
            }
            if (aNull)
            {
                return b.m_Destroyed;
            }
            if (bNull)
            {
                return a.m_Destroyed;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return CompareObjects(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !CompareObjects(a, b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
            {
                return false;
            }
            return CompareObjects(this, (Object)other);
        }

        public override int GetHashCode()
        {
            return m_InstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        // ---- Destroy ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored, so any live object is destroyed at once, while Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsAlive(obj))
            {
                return;
            }
            obj.DestroyNow();
        }

        /// <summary>
        /// Nothing is done with the target, unlike Unity, which marks its root object to survive
        /// later scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            // There are no scene loads that would unload anything.
        }

        /// <summary>Really destroys the object (called at the end of the frame or by DestroyImmediate).</summary>
        internal virtual void DestroyNow()
        {
            m_Destroyed = true;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Instantiator.Clone(original, null, false);
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return Instantiator.Clone(original, parent, false);
        }

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace)
        {
            return Instantiator.Clone(original, parent, instantiateInWorldSpace);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiator.Clone(original, null, false);
            Transform t = Instantiator.TransformOf(copy);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
        {
            Object copy = Instantiator.Clone(original, parent, false);
            Transform t = Instantiator.TransformOf(copy);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiator.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiator.Clone(original, parent, false);
        }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)Instantiator.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation, parent);
        }

        /// <summary>Copy of a non-GameObject object (assets such as Material or Sprite).</summary>
        internal virtual Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.AssignNewInstanceId();
            copy.m_DestroyRequested = false;
            return copy;
        }

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.FindLiveObjects(type, true))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> result = new List<T>();
            foreach (Object o in EngineLoop.FindLiveObjects(typeof(T), false))
            {
                result.Add((T)o);
            }
            return result.ToArray();
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>(EngineLoop.FindLiveObjects(type, false));
            Array typed = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                typed.SetValue(found[i], i);
            }
            return (Object[])typed;
        }
    }

    public enum HideFlags
    {
        None = 0,
        HideAndDontSave = 61
    }
}
