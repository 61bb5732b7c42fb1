/*
 * Handles taps on the triangle where a wire starts. On the programming canvas, a tap opens a
 * confirmation popup, and confirming adds a WireModus built on this triangle to begin wiring. The
 * triangle stays transparent until the popup opens and white while it shows, and either answer
 * resets it. The owning instruction is found from the parent BlockView in Start and is exposed
 * read-only.
 */
using UnityEngine;
using LEGO.WelraLor.Logger;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Modi;
using Managers;
using Model;
using UI.Dialogs;
using Views;

namespace UI
{
    /// <summary>
    /// The wire start triangle. Touching this will initiate creating a wire.
    /// </summary>
    public class WireStart : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
    {
        public Instruction Instruction { get; private set; }

        private static ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private Image image;
        public bool IsInner;

        public GameObject InnerHitArea;
        public GameObject OuterHitArea;
        private bool popupActive = false;

        private void Start()
        {
            Instruction = GetComponentInParent<BlockView>().Instruction;
            image = GetComponent<Image>();
            image.color = new Color(0f, 0f, 0f, 0f);
        }

        /// <summary>
        /// The callback used by the popup to start editing the wire.
        /// </summary>
        private void OnWireButtonClick()
        {
            popupActive = false;
            ProgrammingCanvasModus canvasModus;
            // The result is not checked. The popup opens only after this same check succeeded in
            // OnPointerClick, so canvasModus is expected to be set here.
            AppManager.UIMainModus.IsInProgrammingCanvasMode(out canvasModus);
            image.color = new Color(0f, 0f, 0f, 0f);

            canvasModus.EditModus.AddModusAuto(new WireModus(this));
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
        /// Display the popup to see if the user wants to edit the wire.
        /// </summary>
        public void OnPointerClick(PointerEventData e)
        {
            if (popupActive)
            {
                return;
            }

            ProgrammingCanvasModus modus;
            // The gate is a transition to the popup modus. There is no IsInner check, so inner and
            // outer starts both open the popup.
            if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out modus) || !modus.CanTransitionTo(typeof(SimplePopupModus)))
            {
                logger.Debug("OnWirePointerClick: Rejecting qua modus");
                return;
            }

            e.Use();

            popupActive = true;

            image.color = Color.white;

            // The popup modus is added before the popup itself is activated.
            modus.EditModus.AddModusAuto(new SimplePopupModus());

            StringPopup popup = AppManager.Instance.GUIManager.PopupController.ActivatePopup(PopupController.PopupType.CreateWireConfirmation) as StringPopup;

            popup.onClick += OnWireButtonClick;
            popup.onCancel += OnCancelPopupCallback;
            AppManager.Instance.GUIManager.PopupController.PositionPopupAroundTransform(popup, this.transform as RectTransform, 2);
        }
    }
}
