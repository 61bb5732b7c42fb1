// Part of the Unity engine stand-in (not a Unity type): the frame loop and the registry of live objects.
// A host program calls EngineLoop.RunFrame() (or RunFrames(n)) to run frames: Time advances by
// FrameStep, then Start for behaviours new since the last frame, Update, coroutines and Invoke,
// LateUpdate, OnGUI, end-of-frame coroutines, and the destroys that are due.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly object s_Lock = new object();
        private static readonly List<GameObject> s_Live = new List<GameObject>();
        private static readonly List<Transform> s_Roots = new List<Transform>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();

        /// <summary>Game time added per frame (seconds).</summary>
        public static float FrameStep = 1f / 30f;

        private sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public bool Cancelled;
        }

        // ---- frames ----

        /// <summary>Runs one frame.</summary>
        public static void RunFrame()
        {
            Application.s_MainThreadId = Thread.CurrentThread.ManagedThreadId;
            // Time moves by the fixed FrameStep each frame, whereas Unity advances it by the real
            // elapsed time unless a capture frame rate is set.
            Time.AdvanceFrame(FrameStep);

            RunStarts();

            // No FixedUpdate or physics step runs before Update here, unlike Unity's player loop.
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Messages.Send(b, "Update");
                }
            }

            StepCoroutines(false);
            RunInvokes();

            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Messages.Send(b, "LateUpdate");
                }
            }
            // OnGUI is sent once per frame here; Unity sends it once per GUI event, which means at
            // least a layout pass and a repaint pass each frame.
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (b.m_Started && b.isActiveAndEnabled)
                {
                    Messages.Send(b, "OnGUI");
                }
            }

            StepCoroutines(true);
            // Destroys that are due run last, after the end-of-frame coroutines. Unity completes
            // them before rendering, and so before any WaitForEndOfFrame resumes.
            ProcessDestroys();
        }

        /// <summary>Runs n frames.</summary>
        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until the condition holds or maxFrames have run; true if it holds.</summary>
        public static bool RunFramesUntil(Func<bool> condition, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                RunFrame();
            }
            return condition();
        }

        private static void RunStarts()
        {
            for (int pass = 0; pass < 16; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in ActiveBehaviours())
                {
                    if (!b.m_Started && b.m_Awoken && b.isActiveAndEnabled)
                    {
                        any = true;
                        b.RunStart();
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        /// <summary>Snapshot of the MonoBehaviours on active live objects.</summary>
        private static List<MonoBehaviour> ActiveBehaviours()
        {
            List<MonoBehaviour> result = new List<MonoBehaviour>();
            foreach (GameObject go in LiveGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.m_Components)
                {
                    MonoBehaviour b = c as MonoBehaviour;
                    if (b != null)
                    {
                        result.Add(b);
                    }
                }
            }
            return result;
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            lock (s_Lock)
            {
                s_Live.Add(go);
                s_Roots.Add(go.transform);
            }
        }

        internal static void Unregister(GameObject go)
        {
            lock (s_Lock)
            {
                s_Live.Remove(go);
            }
        }

        internal static List<Transform> RootList
        {
            get { return s_Roots; }
        }

        internal static void AddRoot(Transform t)
        {
            lock (s_Lock)
            {
                if (!s_Roots.Contains(t))
                {
                    s_Roots.Add(t);
                }
            }
        }

        internal static void RemoveRoot(Transform t)
        {
            lock (s_Lock)
            {
                s_Roots.Remove(t);
            }
        }

        internal static void ReplaceRoot(Transform old, Transform replacement)
        {
            lock (s_Lock)
            {
                int i = s_Roots.IndexOf(old);
                if (i >= 0)
                {
                    s_Roots[i] = replacement;
                }
                else
                {
                    s_Roots.Add(replacement);
                }
            }
        }

        internal static Transform[] Roots()
        {
            lock (s_Lock)
            {
                return s_Roots.ToArray();
            }
        }

        internal static GameObject[] LiveGameObjects()
        {
            lock (s_Lock)
            {
                return s_Live.ToArray();
            }
        }

        /// <summary>Live objects of the type: GameObjects or components on active objects.</summary>
        internal static IEnumerable<Object> FindLiveObjects(Type type, bool firstOnly)
        {
            foreach (GameObject go in LiveGameObjects())
            {
                if (go.m_Destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                    {
                        yield return c;
                    }
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            lock (s_Lock)
            {
                if (delay <= 0f)
                {
                    if (obj.m_DestroyRequested)
                    {
                        return;
                    }
                    obj.m_DestroyRequested = true;
                }
                s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
            }
        }

        private static void ProcessDestroys()
        {
            List<Object> due = new List<Object>();
            lock (s_Lock)
            {
                for (int i = 0; i < s_PendingDestroys.Count; i++)
                {
                    if (s_PendingDestroys[i].Value <= Time.time)
                    {
                        due.Add(s_PendingDestroys[i].Key);
                        s_PendingDestroys.RemoveAt(i);
                        i--;
                    }
                }
            }
            foreach (Object o in due)
            {
                if (!o.m_Destroyed)
                {
                    o.DestroyNow();
                }
            }
        }

        // ---- coroutines ----

        internal static void AddCoroutine(Coroutine c)
        {
            lock (s_Lock)
            {
                s_Coroutines.Add(c);
            }
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            Coroutine[] snapshot;
            lock (s_Lock)
            {
                snapshot = s_Coroutines.ToArray();
            }
            foreach (Coroutine c in snapshot)
            {
                if (c.IsReady(endOfFrame))
                {
                    c.Step();
                }
            }
            lock (s_Lock)
            {
                s_Coroutines.RemoveAll(c => c.m_Finished);
            }
        }

        /// <summary>Stops the owner's coroutines that match (all when match is null).</summary>
        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            Coroutine[] snapshot;
            lock (s_Lock)
            {
                snapshot = s_Coroutines.ToArray();
            }
            foreach (Coroutine c in snapshot)
            {
                if (ReferenceEquals(c.m_Owner, owner) && !c.m_Finished && (match == null || match(c)))
                {
                    c.Finish();
                }
            }
            lock (s_Lock)
            {
                s_Coroutines.RemoveAll(c => c.m_Finished);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            lock (s_Lock)
            {
                s_Invokes.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + delay });
            }
        }

        internal static void CancelInvokes(MonoBehaviour owner)
        {
            lock (s_Lock)
            {
                foreach (Invocation inv in s_Invokes)
                {
                    if (ReferenceEquals(inv.Owner, owner))
                    {
                        inv.Cancelled = true;
                    }
                }
                s_Invokes.RemoveAll(inv => inv.Cancelled);
            }
        }

        private static void RunInvokes()
        {
            Invocation[] snapshot;
            lock (s_Lock)
            {
                snapshot = s_Invokes.ToArray();
            }
            foreach (Invocation inv in snapshot)
            {
                if (inv.Cancelled || inv.Due > Time.time)
                {
                    continue;
                }
                if (inv.Owner.m_Destroyed)
                {
                    inv.Cancelled = true;
                    continue;
                }
                inv.Cancelled = true;
                if (!Messages.Send(inv.Owner, inv.Method))
                {
                    Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Method + " couldn't be called.");
                }
            }
            lock (s_Lock)
            {
                s_Invokes.RemoveAll(inv => inv.Cancelled);
            }
        }
    }
}
