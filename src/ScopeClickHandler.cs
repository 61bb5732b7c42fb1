/*
 * Handles taps and drag starts on the scope area of a stretchable instruction block in the
 * programming canvas, and does nothing in any other mode. A tap on the parent block makes it the
 * only selection and toggles its cut/copy/delete menu. A tap elsewhere may clear the selection,
 * select a block found under the point, or open or leave paste mode. Starting a drag adds a drag
 * edit mode unless a palette drag icon already handles the drag.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public class ScopeClickHandler : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IPointerClickHandler
{

	private UI.Dialogs.PopupController popupController;
	private Managers.SelectionManager selectManager;

	public Views.StretchableInstructionBlockView parentView;

	private void Awake()
	{
		// Looked up once by the "PopupCanvas" tag; CheckPaste uses it to show the paste popup.
		popupController = GameObject.FindGameObjectWithTag ("PopupCanvas").GetComponent<UI.Dialogs.PopupController> ();
		selectManager = Managers.AppManager.Instance.SelectionManager;
	}


	#region IPointerDownHandler implementation
	/// <summary>
	/// Empty, but because this object handles pointer-down, Unity's event system stops looking here
	/// and does not pass the press on to a parent's handler.
	/// </summary>
	public void OnPointerDown (UnityEngine.EventSystems.PointerEventData e)
	{
		// nichts
	}
	#endregion

	#region IPointerClickHandler implementation
	public void OnPointerClick (UnityEngine.EventSystems.PointerEventData e)
	{
		// The event data is ignored; the overload below reads the position from touch index 0
		// through PositionHelper.
		OnPointerClick();
	}
	public void OnPointerClick()
	{
		Vector3 position = Utils.PositionHelper.GetTouchPosition (0);

		Modi.ProgrammingCanvasModus ui;
		// The mode object is also needed below for the edit mode checks and the paste check.
		if(!Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ui)) {
			return;
		}

		// The tap hits the owning block, so it becomes the single selection; each tap on it flips
		// the menu between open and closed.
		if (this.parentView != null && this.parentView.HitCorrect ((Vector2)position)) {
			this.selectManager.AddAsSingleItem (this.parentView);

			if (this.parentView.CutCopyDelete != null) {
				if(this.parentView.CutCopyDelete.IsOpen()) {
					this.parentView.CutCopyDelete.Close();
				} else {
					this.parentView.CutCopyDelete.Open();
				}
			}

		} else {

			// being able to deselect the selected block when pen is active
			bool penActive = ui.EditModus.Modus is Modi.PanEditModus || ui.EditModus.Modus is Modi.ScaleEditModus;

			// something is selected:
			// user clicked on selection or outside?
			if (this.selectManager.Count == 1) {

				// With exactly one selected block, a tap outside it clears the selection, but in
				// pan or scale mode the selection is kept.
				if (!penActive && !this.selectManager.Selection [0].HitCorrect ((Vector2)position)) {
					this.selectManager.RemoveAll ();
				}

			} else if (this.selectManager.Count > 1) {
				// With several selected blocks, the selection is cleared only if the point misses
				// all of them; |= tests every view instead of stopping at the first hit.
				bool hit = false;
				foreach (Views.CanvasView view in this.selectManager.Selection) {
					hit |= view.HitCorrect ((Vector2)position);
				}
				if (!hit  && !penActive) {
					this.selectManager.RemoveAll ();
				}
				
			} else if (!penActive) {
				// Nothing is selected: collect colliders on the InstructionShape layer within 40
				// world units of the tap point.
				var hits = Physics2D.OverlapCircleAll (Camera.main.ScreenToWorldPoint (position), 40f, 1 << LayerMask.NameToLayer("InstructionShape"));
				
				//workaround for two collision layers Programming and InstructionShape from instruction and script blocks
				foreach (var hit in hits.Reverse())
				{
					// Each collider's parent must carry a BlockViewContainer, and that block's own
					// HitCorrect must accept the point; the first match, in reverse hit order,
					// becomes the single selection.
					var psv = hit.transform.parent.GetComponent<Views.BlockViewContainer>();
					if(psv != null && psv.BlockView.HitCorrect((Vector2)position)) {
						this.selectManager.AddAsSingleItem(psv.BlockView);

						// first block in order suffices
						return;
					}
				}

				// No block lies under the point, so the tap may open or leave paste mode.
				this.CheckPaste(ui);
			}
		}
	}
	#endregion

	/// <summary>
	/// Opens the paste popup only when the selection is empty, the edit mode is idle,
	/// CopyPasteModus is reachable and the clipboard holds something; otherwise, if paste mode is
	/// already on top, the tap pops it.
	/// </summary>
	private void CheckPaste(Modi.ProgrammingCanvasModus pcModus) {

		Vector3 position = Utils.PositionHelper.GetTouchPosition (0);

		// when nothing is selected and nothing was hit and paste is allowed: create Paste UI
		if (Managers.AppManager.Instance.SelectionManager.isEmpty
		    && pcModus.EditModus.Modus is Modi.IdleEditModus
		    && pcModus.CanTransitionTo (typeof(Modi.CopyPasteModus))
		    && !Managers.AppManager.Instance.ClipboardManager.IsEmpty ()) {

			// go into the paste mode
			Modi.CopyPasteModus copyModus = new Modi.CopyPasteModus();
			// The mode is pushed first so the popup can be initialized with this same instance.
			pcModus.EditModus.PushModus(copyModus);

			//spawn copy popup on drag point
			Vector3 worldp = Camera.main.ScreenToWorldPoint(position);
			// z is reset so the popup sits in the z = 0 plane, whatever depth ScreenToWorldPoint
			// returned.
			worldp.z = 0f;
			UI.Dialogs.CopyPastePopup popup = this.popupController.ActivatePopup (UI.Dialogs.PopupController.PopupType.CopyPasteSelector) as UI.Dialogs.CopyPastePopup;
			popup.transform.position = worldp;
			popup.Initialize (UI.Dialogs.CopyPastePopup.PopupMode.Paste, null, copyModus);
			
			// The nearest enclosing loop or switch is the paste target.
			Views.StretchableInstructionBlockView owner = GetComponentInParent<Views.StretchableInstructionBlockView> ();
			// With no StretchableInstructionBlockView above this object, CallingScopeView is left
			// unset.
			if (owner != null) {
				popup.CallingScopeView = owner.ActiveScopeView;
			}
		} 
		// if clicked with paste modus active, revert
		else if (pcModus.EditModus.Modus is Modi.CopyPasteModus) {
			pcModus.EditModus.PopModus();
		}
	}

	#region IDragHandler implementation

	/// <summary>
	/// Does nothing outside programming canvas mode or when the current mode cannot change to
	/// DragNoCoordinatesYetEditModus.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData)
	{
		Modi.ProgrammingCanvasModus ui;
		if (!Managers.AppManager.UIMainModus.IsInProgrammingCanvasMode(out ui))
		{
			return;
		}
		if(ui.CanTransitionTo(typeof(Modi.DragNoCoordinatesYetEditModus)))
		{

			// A palette selection that already has a drag icon handles the drag itself, so no drag
			// mode is added here.
			if(ui.EditModus.Modus is Modi.PaletteSelectionEditModus
				&& (ui.EditModus.Modus as Modi.PaletteSelectionEditModus).PaletteDragIcon != null) {

				// DragIcon is created from PaletteSelectionEditMode Drag function
				return;

			}

			ui.EditModus.AddModusAuto (new Modi.DragNoCoordinatesYetEditModus (Managers.AppManager.Instance.CanvasContentSizeManager));
		}  
	}

	/// <summary>
	/// Empty, but Unity sends begin-drag events only to an object that implements IDragHandler.
	/// </summary>
	public void OnDrag (PointerEventData eventData)
	{

	}
	#endregion
}
