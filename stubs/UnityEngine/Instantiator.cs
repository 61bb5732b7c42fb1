// Part of the Unity engine stand-in: the copy made by Object.Instantiate. A GameObject is copied
// with its components and children; component fields are copied by reflection (see CopyField),
// and references to objects inside the copied hierarchy are pointed at the copies, as the engine does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Instantiator
    {
        private const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Transform TransformOf(Object o)
        {
            GameObject go = o as GameObject;
            if (go != null)
            {
                return go.transform;
            }
            Component c = o as Component;
            return c != null ? c.transform : null;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!Object.IsAlive(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceGo == null && sourceComponent == null)
            {
                return original.CloneAsset();
            }
            if (sourceGo == null)
            {
                sourceGo = sourceComponent.gameObject;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyHierarchy(sourceGo, map);
            copy.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                Component from = pair.Key as Component;
                if (from != null && !(from is Transform))
                {
                    CopyFields(from, (Component)pair.Value, map);
                }
            }

            Transform st = sourceGo.transform;
            Transform ct = copy.transform;
            if ((parent == null || worldPositionStays) && st.m_Parent != null)
            {
                // The copy starts where the original is in the world.
                ct.m_LocalScale = st.lossyScale;
                ct.position = st.position;
            }
            if (parent != null)
            {
                // Place under the parent without messages, then send them once for the whole copy.
                bool active = copy.m_ActiveSelf;
                copy.m_ActiveSelf = false;
                ct.SetParent(parent, worldPositionStays);
                copy.m_ActiveSelf = active;
            }
            if (copy.activeInHierarchy)
            {
                copy.PropagateActive(true);
            }
            return sourceComponent != null ? (Object)map[sourceComponent] : copy;
        }

        private static GameObject CopyHierarchy(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            map[source] = copy;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;

            Transform st = source.transform;
            Transform ct = copy.transform;
            map[st] = ct;
            RectTransform srt = st as RectTransform;
            if (srt != null)
            {
                ((RectTransform)ct).CopyLayoutFrom(srt);
            }
            ct.m_LocalPosition = st.m_LocalPosition;
            ct.m_LocalRotation = st.m_LocalRotation;
            ct.m_LocalScale = st.m_LocalScale;

            for (int i = 1; i < source.m_Components.Count; i++)
            {
                Component sc = source.m_Components[i];
                Component cc;
                Component.s_ConstructingOwner = copy;
                try
                {
                    cc = (Component)Activator.CreateInstance(sc.GetType(), true);
                }
                finally
                {
                    Component.s_ConstructingOwner = null;
                }
                cc.m_GameObject = copy;
                copy.m_Components.Add(cc);
                Behaviour sb = sc as Behaviour;
                if (sb != null)
                {
                    ((Behaviour)cc).m_Enabled = sb.m_Enabled;
                }
                map[sc] = cc;
                cc.OnAttached();
            }

            foreach (Transform child in st.m_Children)
            {
                GameObject childCopy = CopyHierarchy(child.gameObject, map);
                EngineLoop.RemoveRoot(childCopy.transform);
                childCopy.transform.m_Parent = ct;
                ct.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Copies the fields declared below the engine's own base classes: public and private fields of
        /// values, strings, objects, arrays, lists and [Serializable] classes. Delegates, [NonSerialized]
        /// fields and other containers (dictionaries, sets...) keep what the copy's constructor gave them,
        /// as runtime-only state is not carried over by the engine either.
        /// </summary>
        private static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    // Private fields are copied here whether or not they carry [SerializeField],
                    // unlike Unity, whose Instantiate carries over only public fields and fields
                    // marked [SerializeField].
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || !IsCopyable(f.FieldType))
                    {
                        continue;
                    }
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
        }

        private static bool IsCopyable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal))
            {
                return true;
            }
            if (typeof(Delegate).IsAssignableFrom(type))
            {
                return false;
            }
            // Every struct counts as copyable here, unlike Unity, which serializes a custom struct
            // only when it is marked [Serializable].
            if (type.IsValueType || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return type.GetArrayRank() == 1 && IsCopyable(type.GetElementType());
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsCopyable(type.GetGenericArguments()[0]);
            }
            if (type.IsInterface || type.IsAbstract || type == typeof(object))
            {
                return false;
            }
            return type.IsClass && type.IsDefined(typeof(SerializableAttribute), false)
                && (type.Namespace == null || !type.Namespace.StartsWith("System", StringComparison.Ordinal));
        }

        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
            {
                return value;
            }
            object mapped;
            if (map.TryGetValue(value, out mapped))
            {
                return mapped;
            }
            if (value is Object)
            {
                return value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (!IsCopyable(type))
            {
                return value;
            }
            object clone = RuntimeHelpers.GetUninitializedObject(type);
            // Registering the clone before its fields are filled makes a shared or cyclic
            // reference resolve to this one clone, unlike Unity, which stores such plain classes
            // inline so that each reference gets its own copy.
            map[value] = clone;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(FieldFlags))
                {
                    if (f.IsLiteral)
                    {
                        continue;
                    }
                    f.SetValue(clone, CopyValue(f.GetValue(value), map));
                }
            }
            return clone;
        }
    }
}
