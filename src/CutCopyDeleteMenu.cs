/*
 * Opens the cut/copy/delete popup for a canvas view. It acts only when the UI is in
 * programming-canvas mode and may move to copy-paste mode, and only when View is set. It then
 * pushes a new copy-paste mode, shows the popup and places it next to SpawnOn, and hands the popup
 * the view and that mode. Awake must find the popup controller before Open runs.
 */
using UnityEngine;
using Managers;

public class CutCopyDeleteMenu : MonoBehaviour
{
    public Views.CanvasView View;
    public RectTransform SpawnOn;
    GameObject dialogInst;

    UI.Dialogs.PopupController popupController;
    UI.Dialogs.CopyPastePopup copyPopup;

    void Awake()
    {
        popupController = GameObject.FindObjectOfType<UI.Dialogs.PopupController>();
    }

    public void Open()
    {
        Modi.ProgrammingCanvasModus programmingUIMode;
        if (!AppManager.UIMainModus.IsInProgrammingCanvasMode (out programmingUIMode))
        {
            return;
        }

        if((programmingUIMode.CanTransitionTo(typeof(Modi.CopyPasteModus))) 
           && View != null)
        {
            Modi.CopyPasteModus newMode = new Modi.CopyPasteModus();
            programmingUIMode.EditModus.PushModus(newMode);
            copyPopup = popupController.ActivatePopup(UI.Dialogs.PopupController.PopupType.CopyPasteSelector,false) as UI.Dialogs.CopyPastePopup;
            // Positioning returns the side the popup ended up on; a switch block view's popup
            // placed above is raised a further 50 units.
            UI.Dialogs.PopupController.PopupDirection popupDirection = popupController.PositionPopupAroundTransform(copyPopup,SpawnOn, 0f, false);
            if((View is Views.SwitchInstructionBlockView) 
               && popupDirection == UI.Dialogs.PopupController.PopupDirection.Up)
            {
               var pos = copyPopup.transform.position;
                copyPopup.transform.position = new Vector3(pos.x, 
                    pos.y + 50f, 
                    pos.z);
            }
            copyPopup.Initialize(UI.Dialogs.CopyPastePopup.PopupMode.CutCopy, View, newMode);
        }
    }

    public void Close()
    {
        if(copyPopup != null)
        {
            copyPopup.Close();
        }
    }

    /// <summary>
    /// Works through Unity's null comparison: once the popup's GameObject is destroyed, the field
    /// compares equal to null.
    /// </summary>
    public bool IsOpen()
    {
        return copyPopup != null;
    }
}
