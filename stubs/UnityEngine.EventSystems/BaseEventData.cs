// Stand-in for UnityEngine.EventSystems.BaseEventData (Unity engine): event data that a handler can mark as used.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }

        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }
    }
}
