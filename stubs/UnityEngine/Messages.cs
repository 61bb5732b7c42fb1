// Part of the Unity engine stand-in: finds script messages (Awake, Update, SendMessage targets...)
// by name through the class chain, private ones included, and calls them, logging exceptions.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly ConcurrentDictionary<(Type, string, int), MethodInfo> s_Cache = new ConcurrentDictionary<(Type, string, int), MethodInfo>();

        /// <summary>The most derived instance method with that name and parameter count, or null.</summary>
        internal static MethodInfo Find(Type type, string name, int parameterCount)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            return s_Cache.GetOrAdd((type, name, parameterCount), k => Lookup(k.Item1, k.Item2, k.Item3));
        }

        private static MethodInfo Lookup(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        /// <summary>Sends a message without argument; an IEnumerator result runs as a coroutine.</summary>
        internal static bool Send(MonoBehaviour target, string name)
        {
            MethodInfo m = Find(target.GetType(), name, 0);
            if (m == null)
            {
                return false;
            }
            Call(target, m, null);
            return true;
        }

        /// <summary>Sends a message with one argument (or none, if the method takes none).</summary>
        internal static bool Send(MonoBehaviour target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m != null)
            {
                Call(target, m, new object[] { value });
                return true;
            }
            return Send(target, name);
        }

        internal static void Call(MonoBehaviour target, MethodInfo m, object[] args)
        {
            object result;
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, target);
                return;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e, target);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            if (routine != null)
            {
                target.StartCoroutineInternal(routine, m.Name);
            }
        }
    }
}
