/*
 * Swaps a robot name label between two sprites on press and hover, and opens the tutorial for the
 * robot found on this object or a parent when the label is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LobbyRobotNameButton : MonoBehaviour
    , IPointerDownHandler
    , IPointerUpHandler
    , IPointerEnterHandler
    , IPointerExitHandler
    , IPointerClickHandler
{
    /// <summary>
    /// Set by a press or release and never cleared here, so hover sprite swaps stay active after
    /// the first press.
    /// </summary>
    private bool selected;

    public Sprite normalSprite;
    public Sprite highlightedSprite;
    private Image image;
    private LobbyRobot lobbyRobot;

    private void Awake()
    {
        image = GetComponent<Image>();
        // GetComponentInParent also checks this object itself before its parents.
        lobbyRobot = GetComponentInParent<LobbyRobot>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (selected)
        {
            image.sprite = highlightedSprite;
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (selected)
        {
            image.sprite = normalSprite;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        selected = true;
        image.sprite = highlightedSprite;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        selected = true;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (selected)
        {
            image.sprite = normalSprite;
            // The tutorial index is the enclosing robot's enum value cast to int.
            LobbyBackground.ShowTutorial((int) lobbyRobot.robotName);
        }
    }
}
