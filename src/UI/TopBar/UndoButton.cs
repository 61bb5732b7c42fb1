/*
 * Top-bar undo button that keeps its enabled look in step with the action manager's undo
 * availability. When pressed on the programming canvas, it replaces the top edit modus with an
 * undo modus, if the canvas allows that transition.
 */
using LEGO.WelraLor.Logger;
using Managers;
using Modi;
using UnityEngine;
using UnityEngine.UI;
using Undo;

namespace UI.TopBar
{
    public class UndoButton : TopBarButton
    {
        public Sprite onImage;
        public Sprite offImage;

        private void FixedUpdate()
        {
            // Toggles only when interactable disagrees with CanUndo, so the sprite and colour are
            // not rewritten on every fixed step.
            if (Button.IsInteractable() && !ActionManager.Instance.CanUndo)
            {
                ToggleButton(false);
            }
            else if (!Button.IsInteractable() && ActionManager.Instance.CanUndo)
            {
                ToggleButton(true);
            }
        }

        private void ToggleButton(bool enable)
        {
            Button.interactable = enable;
            Image.sprite = enable == false ? offImage : onImage;
            Image.color = (enable == false) ? Consts.LightGrayColor : Color.white;
        }

        protected override void Initialize()
        {
            SpriteName = "Menu_Undo_Active";
            base.Initialize();
            // The loaded active sprite becomes the on image, replacing any inspector value. The
            // button starts disabled until polling sees CanUndo.
            onImage = Image.sprite;
            ToggleButton(false);
        }

        public override void OnClickCallback()
        {
            Logger.Debug("UndoOnClick CanUndo: " + ActionManager.Instance.CanUndo);
            ProgrammingCanvasModus canvasModus;
            if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out canvasModus))
            {
                return;
            }

            if (canvasModus.CanTransitionTo(typeof(UndoRedoModus)))
            {
                canvasModus.EditModus.ReplaceTopModus(new UndoRedoModus(true));
            }
        }
    }
}
