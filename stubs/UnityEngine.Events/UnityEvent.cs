// Stand-in for UnityEngine.Events.UnityEvent (Unity engine): a plain listener list that Invoke calls in order.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>An event without arguments (Button.onClick).</summary>
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>Calls the listeners present when Invoke starts; adding or removing during the call is safe.</summary>
        public void Invoke()
        {
            UnityAction[] calls = listeners.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                calls[i]();
            }
        }
    }

    /// <summary>An event with one argument (Toggle, Slider, InputField value events).</summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>Calls the listeners present when Invoke starts; adding or removing during the call is safe.</summary>
        public void Invoke(T0 arg0)
        {
            UnityAction<T0>[] calls = listeners.ToArray();
            for (int i = 0; i < calls.Length; i++)
            {
                calls[i](arg0);
            }
        }
    }
}
