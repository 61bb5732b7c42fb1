/*
 * Static helpers that treat mouse button 0 or the first touch as one pointer, and hand an ongoing
 * drag to another UI object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputUtil
{

    public static void ForwardDragEvent(PointerEventData eventData, GameObject go)
    {
        // Rewrites the event so go becomes the press, drag and hover target before pointer-down
        // and begin-drag are sent to it.
        eventData.dragging = true;
        eventData.pointerDrag = go;
        eventData.pointerPress = go;
        eventData.pointerEnter = go;
        EventSystem.current.SetSelectedGameObject(go);
        ExecuteEvents.Execute<IPointerDownHandler>(go, eventData, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute<IBeginDragHandler>(go, eventData, ExecuteEvents.beginDragHandler);
    }

    public static bool WasTouchOrMousePressed()
    {
        return Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began);
    }

    public static bool WasTouchOrMouseReleased()
    {
        return Input.GetMouseButtonUp(0) || (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended);
    }

    public static bool IsTouchOrMouseDown()
    {
        return Input.GetMouseButton(0) || (Input.touchCount > 0);
    }

    public static Vector3 GetInputPosition()
	{
		// A present mouse wins over touch; with neither, the result is Vector3.zero.
		if (Input.mousePresent) {
			return Input.mousePosition;
		} else if (Input.touchCount > 0) {
            return Input.GetTouch(0).position;
        } else {
			return Vector3.zero;
		}
	}
}
