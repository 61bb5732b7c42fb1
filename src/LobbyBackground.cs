/*
 * Fits the robot button area to the background image's aspect ratio and shows per-robot highlight
 * masks and tutorials on touch. The robot buttons' pointer events store the pressed id and current
 * selection in static fields and swap overlayImage to that robot's mask. A release anywhere clears
 * that state in Update, and a click opens the tutorial for the selected robot. LateUpdate refits
 * the buttons when the RectTransform changes and, in slim program mode, pins the labels above
 * ProgramsBar.
 */
using Managers;
using UI;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Component for dynamically transforming the lobby background to match the screen size.
/// </summary>
public class LobbyBackground : MonoBehaviour
{
    /// <summary>
    /// Singleton class reference.
    /// </summary>
    public static LobbyBackground Instance { get; private set; }

    // Instance variables
    public GameObject inputBlocker;
    public RectTransform roboButtons;
    public RectTransform bgRectTransform;
    public Image overlayImage;
    public Sprite[] RoboMasks;
    public float ButtonPosY;
    public RectTransform ProgramsBar;
    public UI.LobbyProgramContainer ProgramContainer;

    private static int pointerDownId = -1;
    private static int currentSelection = -1;

    private RectTransform rectTransform;
    private Image bgImage;

    // initial values to remember the transform dimensions
    private Sprite defSprite;
    private bool firstframe = true;

    void Awake()
    {
        // Destroys the previous instance's component, so only the newest one is reachable through
        // Instance.
        if (Instance)
        {
            Destroy(Instance);
        }
        Instance = this;

        rectTransform = transform as RectTransform;
        bgImage = bgRectTransform.GetComponent<Image>();
    }

    void Start()
    {
        defSprite = Instance.overlayImage.sprite;
    }

    void Update()
    {
        // A release anywhere ends the press, so the highlight is cleared even if no exit event
        // arrives.
        if (pointerDownId != -1 && InputUtil.WasTouchOrMouseReleased())
        {
            OnPointerExit();
            pointerDownId = -1;
        }
    }

    void LateUpdate()
    {
        // if we change the RectTransform from outside, we need to update our child components
        if (rectTransform.hasChanged || firstframe)
        {
            var bgAspect = bgImage.preferredHeight / bgImage.preferredWidth;
            firstframe = false;

            Vector2 desiredDimensions;
            // bgAspect is the height/width of the image's preferred size. With bgAspect 0.75 and a
            // 1000x500 rect (0.5 < 0.75), the background height 500 is used and the width becomes
            // 500 / 0.75 ≈ 667. Otherwise the width drives the height.
            if (rectTransform.rect.height/rectTransform.rect.width < bgAspect)
            {
                var h = bgRectTransform.rect.height;
                desiredDimensions = new Vector2(h/bgAspect, h);
            }
            else
            {
                var w = bgRectTransform.rect.width;
                desiredDimensions = new Vector2(w, w * bgAspect);
            }
            
            roboButtons.sizeDelta = desiredDimensions;

            if (ProgramContainer.IsSlimMode && !ProgramContainer.IsAnimatingPrograms)
            {
                UpdateRoboButtonsPos();
            }
        }
    }

    public void OnPointerClick(int id)
    {
        ShowTutorial(id);
    }
    
    public void OnPointerClick()
    {
        // Uses the selection set by OnPointerDown or OnPointerEnter; after OnPointerExit it is -1
        // and no tutorial opens.
        ShowTutorial(LobbyBackground.currentSelection);
        overlayImage.sprite = defSprite;
    }

    public void OnPointerDown(int id)
    {
        currentSelection = id;
        overlayImage.sprite = RoboMasks[id];
        pointerDownId = id;
    }

    /// <summary>
    /// Re-highlights only when the pointer returns to the button it was pressed on.
    /// </summary>
    public void OnPointerEnter(int id)
    {
        if (pointerDownId == id)
        {
            currentSelection = id;
            overlayImage.sprite = RoboMasks[id];
        }
    }

    public void OnPointerExit()
    {
        currentSelection = -1;
        overlayImage.sprite = defSprite;
    }

    public static void ShowTutorial(int id)
    {
        if (id != -1)
        {
            // The id is cast to the RobotName enum and the member's name goes to the dialog, so
            // button ids must match RobotName values.
            var robotName = ((RobotName) id).ToString();
            AppManager.Instance.GUIManager.DialogController.DisplayTutorialsWebDialog(robotName);
        }
    }

    private void UpdateRoboButtonsPos()
    {
        var robottButtonsTex = roboButtons.GetComponentsInChildren<RectTransform>();
        foreach (var robotButton in robottButtonsTex)
        {
            // Only children named "Name" move: their world y is set ButtonPosY above ProgramsBar,
            // then their local z is reset to 0.
            if (robotButton.name == "Name")
            {

                robotButton.position = new Vector3(robotButton.position.x,
                    ProgramsBar.position.y + ButtonPosY);
                robotButton.localPosition = new Vector3(robotButton.localPosition.x,robotButton.localPosition.y,0);
            }
        }
    }

    public void ToggleInputBlocker(bool activate)
    {
        inputBlocker.SetActive(activate);
    }

}
