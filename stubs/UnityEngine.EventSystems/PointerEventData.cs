// Stand-in for UnityEngine.EventSystems.PointerEventData (Unity engine): plain pointer state set by whoever raises the event.
namespace UnityEngine.EventSystems
{
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        /// <summary>Screen position of the pointer.</summary>
        public Vector2 position { get; set; }

        public int pointerId { get; set; }

        public bool dragging { get; set; }

        public GameObject pointerDrag { get; set; }

        public GameObject pointerPress { get; set; }

        public GameObject pointerEnter { get; set; }

        /// <summary>
        /// Whether releasing this press should still count as a click. Nothing here raises
        /// clicks by itself: whoever sends the click checks this.
        /// </summary>
        public bool eligibleForClick { get; set; }
    }
}
