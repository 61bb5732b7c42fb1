/*
 * Forwards pointer events on a lobby robot to the LobbyBackground singleton. Down and enter pass
 * this robot's enum value as an int, while exit and click pass no robot at all.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class LobbyRobot : MonoBehaviour
    , IPointerExitHandler
    , IPointerEnterHandler
    , IPointerClickHandler
    , IPointerDownHandler
{
    public RobotName robotName;

    public void OnPointerDown(PointerEventData eventData)
    {
        LobbyBackground.Instance.OnPointerDown((int) robotName);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        LobbyBackground.Instance.OnPointerEnter((int) robotName);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        LobbyBackground.Instance.OnPointerExit();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        LobbyBackground.Instance.OnPointerClick();
    }
}
