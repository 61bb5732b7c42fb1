/*
 * Lets callers deselect the field through InputField's protected OnDeselect handler.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI
{
    public class CustomInputField : InputField
    {
        public void Deselect()
        {
            OnDeselect(new BaseEventData(EventSystem.current));
        }
    }
}
