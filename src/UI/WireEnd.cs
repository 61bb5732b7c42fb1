/*
 * Handles taps on the triangle at the end of a wire. A tap on an outer end first forwards the
 * click to the previous instruction's terminal, or to the parent's inner start terminal when the
 * previous instruction is the parent. Then, if a wire leads in, it asks for deletion through a
 * confirmation popup. The triangle stays transparent until the popup opens and turns white while
 * it shows. Confirming removes the previous wire and records a program diff for undo. Either
 * answer clears the popup flag.
 */
using UnityEngine;
using LEGO.WelraLor.Logger;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Modi;
using Managers;
using Model;
using Undo;
using UI.Dialogs;
using Views;

namespace UI
{
    /// <summary>
    /// The triangle displayed at the end of a wire.
    /// </summary>
    public class WireEnd : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        /// <summary>
        /// Taken from the parent BlockView in Start.
        /// </summary>
        private Instruction instruction;

        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private Image image;
        public bool IsInner;

        public GameObject InnerHitArea;
        public GameObject OuterHitArea;

        /// <summary>
        /// Blocks a second popup while one is open. Both popup callbacks reset it.
        /// </summary>
        private bool popupActive = false; 

        private void Start()
        {
            instruction = GetComponentInParent<BlockView>().Instruction;
            image = GetComponent<Image>();
            image.color = new Color(0f, 0f, 0f, 0f);
        }

        /// <summary>
        /// The callback used by the popup to delete the wire.
        /// </summary>
        private void OnWireButtonClick()
        {
            popupActive = false;
            if (IsInner)
            {
                return;
            }

            instruction.RemovePrevWire();
            image.color = new Color(0f, 0f, 0f, 0f);
            // Recorded after the removal, so the undo history includes the change.
            ActionManager.Instance.RecordAction(ProgramDiffAction.Get());

        }

        private void OnCancelPopupCallback()
        {
            popupActive = false;
            image.color = new Color(0f, 0f, 0f, 0f);
        }

        public void OnPointerDown(PointerEventData e)
        {
        }

        /// <summary>
        /// Display the popup to see if the user wants to delete the wire.
        /// </summary>
        public void OnPointerClick(PointerEventData e)
        {
            if (popupActive)
            {
                return;
            }
            // Inner ends never forward the click or open a popup.
            if (IsInner)
            {
				return;
			}

            if(instruction.PreviousInstruction != null)
            {
                // This is a hack to compensate for the fact that the outer hit area is triggered in before the next instruction.
                if(instruction.PreviousInstruction == instruction.ParentInstruction)
                {
                    instruction.ParentInstruction.StretchableView.InnerStartWireTerminal.OnPointerClick(e);
                }
                else
                {
                    instruction.PreviousInstruction.View.RightWireTerminal.OnPointerClick(e);
                }
            }

            // With no incoming wire there is nothing to delete, so only the forwarded click has
            // any effect.
            if (instruction.PreviousWire == null)
            {
                return;
            }

            ProgrammingCanvasModus modus;
            // The popup is allowed only when the canvas can move to wire modus.
            if(!AppManager.UIMainModus.IsInProgrammingCanvasMode(out modus) || !modus.CanTransitionTo(typeof(WireModus)))
            {
                logger.Debug("OnWireButtonClick: Rejecting qua modus");
                return;
            }

            // Marks the event as consumed before the popup opens.
            e.Use();

            popupActive = true;

            image.color = Color.white;

            StringPopup popup = AppManager.Instance.GUIManager.PopupController.ActivatePopup(PopupController.PopupType.DeleteWireConfirmation) as StringPopup;
            modus.EditModus.AddModusAuto(new SimplePopupModus());
            popup.onClick += OnWireButtonClick;
            popup.onCancel += OnCancelPopupCallback;
            AppManager.Instance.GUIManager.PopupController.PositionPopupAroundTransform(popup, this.transform as RectTransform, 2);
        }
    }
}
