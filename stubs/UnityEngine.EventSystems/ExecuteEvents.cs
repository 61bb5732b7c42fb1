// Stand-in for UnityEngine.EventSystems.ExecuteEvents (Unity engine): sends an event to the handler components of one GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        /// <summary>
        /// Wrong event data makes this cast throw InvalidCastException; Unity checks the type and
        /// throws ArgumentException. Execute logs either.
        /// </summary>
        private static readonly EventFunction<IPointerDownHandler> s_PointerDownHandler =
            (handler, eventData) => handler.OnPointerDown((PointerEventData)eventData);

        private static readonly EventFunction<IBeginDragHandler> s_BeginDragHandler =
            (handler, eventData) => handler.OnBeginDrag((PointerEventData)eventData);

        private static readonly EventFunction<ISelectHandler> s_SelectHandler =
            (handler, eventData) => handler.OnSelect(eventData);

        private static readonly EventFunction<IDeselectHandler> s_DeselectHandler =
            (handler, eventData) => handler.OnDeselect(eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler
        {
            get { return s_PointerDownHandler; }
        }

        public static EventFunction<IBeginDragHandler> beginDragHandler
        {
            get { return s_BeginDragHandler; }
        }

        /// <summary>
        /// Internal in this stub, whereas Unity makes the select and deselect functors public, so
        /// only this assembly can pass them to Execute.
        /// </summary>
        internal static EventFunction<ISelectHandler> selectHandler
        {
            get { return s_SelectHandler; }
        }

        internal static EventFunction<IDeselectHandler> deselectHandler
        {
            get { return s_DeselectHandler; }
        }

        /// <summary>
        /// Calls functor on every component of target that implements T (behaviours only while
        /// active and enabled). A handler that throws is logged and the others still run.
        /// Returns true if at least one handler was found.
        /// </summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
            where T : IEventSystemHandler
        {
            if (target == null)
            {
                return false;
            }

            List<T> handlers = new List<T>();
            foreach (Component component in target.GetComponents<Component>())
            {
                if (!(component is T))
                {
                    continue;
                }

                Behaviour behaviour = component as Behaviour;
                if (behaviour != null && !behaviour.isActiveAndEnabled)
                {
                    continue;
                }

                handlers.Add((T)(object)component);
            }

            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }

            return handlers.Count > 0;
        }
    }
}
