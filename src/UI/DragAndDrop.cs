/*
 * Moves a canvas view, together with the rest of the current selection, with the pointer while the
 * programming canvas's top edit mode is a DragBlockModus, and finishes the drop. OnBeginDrag
 * filters out multi-touch and inactive views, switches the edit mode, and calls StartDragging.
 * StartDragging remembers where the dragged strip was attached, splices the selected strips out of
 * their instruction chains through Unsnap, and stores the pointer-to-view offset. OnDrag applies
 * each pointer move to every selected view and shows the deletion image over the palette.
 * OnEndDrag only reacts to the pointer that began the drag; HandleDrop then deletes or places the
 * selection, records a ProgramDiffAction, updates wires and sets the edit mode back to idle.
 */
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using Managers;
using Model;
using Modi;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utils;
using Views;
using Undo;

namespace UI
{
	/// <summary>
	/// This class handles events for a canvas that has been instantiated from a palette
	/// (in other words: not the inventory or the secondary OCs which enclose an instruction)
	/// and moved to the programmingCanvas either via touch or click
	/// </summary>
	public class DragAndDrop : MonoBehaviour, IBeginDragHandler, IPointerUpHandler, IDragHandler, IEndDragHandler
	{
		/// <summary>
		/// Serves as selectedOffset until StartDragging replaces it with the offset measured from
		/// the actual touch.
		/// </summary>
		public Vector3 InitialDragPoint = new Vector3(-1, 1, 0);
		private const float tolerance = 1.5f;
		/// <summary>
		/// Offset layer that Unsnap writes the parent stretchable's shrink offset into and then
		/// accepts.
		/// </summary>
		private const int StretchOffsetLayer = 6;
		/// <summary>
		/// A drop whose snap makes the deepest nesting level reach this value or more switches to
		/// undo-redo mode and shows the nesting error dialog.
		/// </summary>
		private const int MaximumScopeNestingLevelForAlerting = 8;

		public CanvasView CanvasView { get; private set; }
		/// <summary>
		/// World-space offset from the pointer to this view's transform, captured in StartDragging
		/// and added to the pointer position in every OnDrag so the grabbed point stays under the
		/// finger.
		/// </summary>
		private Vector3 selectedOffset;

		private CanvasContentSizeManager canvasContentSizeManager;
		private ViewManager viewManager;
		private Image deletionImage;

		/// <summary>
		/// Ignores whether IsInProgrammingCanvasMode succeeded and only checks that the current top
		/// edit mode is a DragBlockModus.
		/// </summary>
		private bool IsDragging
		{
			get
			{
				ProgrammingCanvasModus _;
				AppManager.UIMainModus.IsInProgrammingCanvasMode(out _);
				return _.EditModus.Modus is DragBlockModus;
			}
		}

		private ProgrammingCanvasModus ProgrammingCanvasModus
		{
			get
			{
				ProgrammingCanvasModus _;
				AppManager.UIMainModus.IsInProgrammingCanvasMode(out _);
				return _;
			}
		}

		private void Awake()
		{
			CanvasView = GetComponent<CanvasView>();
			viewManager = AppManager.Instance.ViewManager;
		}

		private void Start()
		{
			canvasContentSizeManager = AppManager.Instance.CanvasContentSizeManager;
			selectedOffset = InitialDragPoint;
			// Looked up by name once; OnDrag shows it while the pointer is over the palette, and
			// HandleDrop hides it.
			deletionImage = GameObject.Find("DeletionImage").GetComponent<Image>();
		}

		private static ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// A block that is not yet initialized gets OnPlacedOnCanvas on release, whether or not it
		/// was dragged.
		/// </summary>
		public void OnPointerUp(PointerEventData eventData)
		{
			var blockView = CanvasView as BlockView;
			if (blockView != null && !blockView.IsInitialized)
			{
				blockView.OnPlacedOnCanvas();
			}
		}

		/// <summary>
		/// Event handler when the view starts to be dragged
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnBeginDrag(PointerEventData eventData)
		{
			var model = ProgrammingCanvasModus;
			// Exactly two touches while idle belong to the canvas content size manager, not to a
			// block drag.
			if (Input.touchCount == 2 && model.IsIdle)
			{
				canvasContentSizeManager.ReceiveDragEvent(eventData);
				return;
			}
			// Any other multi-touch case, or a view that is not the active one, starts nothing.
			if (Input.touchCount >= 2 || !viewManager.IsActiveView(CanvasView))
			{
				return;
			}
			if (model.CanTransitionTo(typeof(DragBlockModus)))
			{
				// The DragBlockModus keeps this view and pointer id; OnDrag compares the view and
				// OnEndDrag the pointer id.
				model.EditModus.ReplaceTopModus(new DragBlockModus(CanvasView, eventData.pointerId));
				StartDragging(eventData);
			}
		}

		/// <summary>
		/// Event handler during the view drag
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void OnDrag(PointerEventData eventData)
		{
			if (!IsDragging)
			{
				return;
			}

			var editModus = ProgrammingCanvasModus.EditModus.Modus as DragBlockModus;
			if (editModus.DraggedView != CanvasView)
			{
				// This function can be called on a view that isn't the one being dragged because we call it on views
				// that are selected, even if they aren't being dragged.
				return;
			}

			// Gives deletion feedback with the same palette test that HandleDrop uses to decide on
			// deletion.
			if (AppManager.Instance.GUIManager.PalettePanel.IsOverPalette(eventData.position))
			{
				if (!deletionImage.enabled)
				{
					deletionImage.enabled = true;
				}
			}
			else
			{
				if (deletionImage.enabled)
				{
					deletionImage.enabled = false;
				}
			}

			var touchCurrent = PositionHelper.GetTouchPosition(0);
			var model = ProgrammingCanvasModus;
			// The current modus judges the touch count and both touch positions; if it returns any
			// other modus, that mode takes over and nothing moves this frame.
			var newModus = model.EditModus.Modus.HandlePointerEvent(Input.touchCount, touchCurrent,
				PositionHelper.GetTouchPosition(1));
			if (!(newModus is DragBlockModus))
			{
				model.EditModus.ReplaceTopModus(newModus);
				return;
			}

			// Update position
			var touchWorldPosition = Camera.main.ScreenToWorldPoint(new Vector3(touchCurrent.x, touchCurrent.y));
			var currentPosition = CanvasView.Position();

			// Example: view at (2,1) and pointer at (1.5,0.5) at drag start give an offset of
			// (0.5,0.5); a pointer now at (4,3) puts the view at (4.5,3.5), with z left unchanged.
			Vector3 newPosition = touchWorldPosition + selectedOffset;
			newPosition.z = transform.position.z;
			// The same delta is applied to every selected view, so their layout relative to each
			// other is kept.
			var positionDelta = newPosition - currentPosition;

			// Offset entire selection with same delta
			foreach (var canvasView in AppManager.Instance.SelectionManager.Selection)
			{
				canvasView.SetPosition(canvasView.Position() + positionDelta);
			}

			UpdateDraggedWires();
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			var model = ProgrammingCanvasModus;
			var dragModus = model.EditModus.Modus as DragBlockModus;
			// End events from other pointers are ignored, and so are ends after OnDrag has
			// replaced the drag mode.
			if (dragModus == null || !dragModus.ForPointerId(eventData.pointerId))
			{
				return;
			}
			HandleDrop(eventData.position);
		}

		/// <summary>
		/// Handle the drag begin.
		/// </summary>
		/// <param name="eventData">Event data.</param>
		public void StartDragging(PointerEventData eventData)
		{
			ProgrammingCanvasModus _;
			if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out _))
			{
				return;
			}

			// Last sibling, so the dragged view renders above its siblings.
			CanvasView.Transform().SetAsLastSibling();

			// Uninitialized blocks fresh from the palette are not selected here.
			var blockView = CanvasView as BlockView;
			if (blockView == null || blockView.IsInitialized)
			{
				CanvasView.SelectView();
			}

			// Before unsnapping, records where the left-most block of the snap group was attached:
			// to the right of its previous instruction, or inside-left of its parent when it is
			// the first inner instruction of the parent's visible scope.
			BlockView snapTargetView = null;
			BlockView leftMostDraggedView = null;
			var targetArea = SnapArea.Right;
			if (blockView != null)
			{
				var snapGroup = blockView.Snap.Group;
				if (snapGroup != null && snapGroup.LeftPivot != null)
				{
					leftMostDraggedView = snapGroup.LeftPivot.BlockView;
					var leftMostDraggedInstruction = leftMostDraggedView.Instruction;
					if (leftMostDraggedInstruction.PreviousInstruction != null)
					{
						snapTargetView = leftMostDraggedInstruction.PreviousInstruction.View;
					}
					else if (leftMostDraggedInstruction.ParentInstruction != null &&
						leftMostDraggedInstruction.ParentInstruction.VisibleScope.FirstInnerInstruction == leftMostDraggedInstruction)
					{
						snapTargetView = leftMostDraggedInstruction.ParentInstruction.View;
						targetArea = SnapArea.InsideLeft;
					}
				}
			}
			// Must run after the lookups above, because it disconnects the predecessor and parent
			// links they read.
			Unsnap();
			if (snapTargetView != null)
			{
				// The recorded spot becomes the current snap target, so a drop that keeps this
				// target snaps back where the strip was.
				leftMostDraggedView.Snap.SetCurrentSnapTarget(snapTargetView, targetArea);
			}

			// Make offset between view and touch preserved
			var touchPosition = Vector3.zero;
			// With no event data, the screen origin is used as the touch point.
			if (eventData != null)
			{
				var pos = eventData.position;
				touchPosition = new Vector3(pos.x, eventData.position.y);
			}
			var point = Camera.main.ScreenToWorldPoint(touchPosition);
			point.z = transform.position.z;

			selectedOffset = transform.position - point;
		}

		public void Unsnap()
		{
			var selectionManager = AppManager.Instance.SelectionManager;
			var selection = selectionManager.Selection;

			// Holds the left-most selected block of each strip; each one is inserted after the
			// last entry lying to its right, so for strips A left of B the list ends as [B, A].
			var leftMostDraggedViews = new List<BlockView>();

			Scope scopeLeftMostDraggedViewsAreVisibleIn = null;

			if (selectionManager.Count > 0)
			{
				// The scope of the first selected view is used as the reference scope for every
				// strip.
				scopeLeftMostDraggedViewsAreVisibleIn = selectionManager.Selection[0].GetContainingScope();
			}


			foreach (var canvasView in selection)
			{
				var blockView = canvasView as BlockView;
				if (blockView == null)
				{
					continue;
				}

				if (blockView != selectionManager.LeftMostSelectedViewInStrip(blockView))
				{
					continue;
				}

				var index = 0;
				for (var i = 0; i < leftMostDraggedViews.Count; i++)
				{
					if (leftMostDraggedViews[i].Instruction.IsSomewhereToTheRightOf(
						blockView.Instruction))
					{
						index = i + 1;
					}
				}
				leftMostDraggedViews.Insert(index, blockView);
			}

			foreach (var movedHorizontallyBlock in leftMostDraggedViews)
			{
				var rightMostDraggedInStrip = selectionManager.RightMostSelectedViewInStrip(movedHorizontallyBlock);
				// Width of the dragged part of the strip; stretchables after the gap are pulled
				// back by this amount.
				var visualOffset = new Vector3(
					BlockView.GetVisualWidthForInstructionsInStrip(movedHorizontallyBlock, rightMostDraggedInStrip), 0, 0);

				// When the strip is the first inner instruction of the scope, the instruction
				// after it becomes the new first inner instruction. If nothing follows and the
				// block sits directly on the scope exit, the parent stretchable shrinks instead.
				if (scopeLeftMostDraggedViewsAreVisibleIn != null &&
					scopeLeftMostDraggedViewsAreVisibleIn.FirstInnerInstruction == movedHorizontallyBlock.Instruction)
				{
					var parentStretchable = !movedHorizontallyBlock.IsDirectlySnappedToExitOfScope(Vector3.zero) ? null :
						movedHorizontallyBlock.Instruction.ParentInstruction.View as StretchableInstructionBlockView;

					movedHorizontallyBlock.Instruction.DisconnectFromPredecessors();
					if (rightMostDraggedInStrip.Instruction.NextInstruction != null)
					{
						var nextView = rightMostDraggedInStrip.Instruction.NextInstruction.View;
						if (nextView != null)
						{
							nextView.Instruction.DisconnectFromPredecessors();
							nextView.Instruction.SetToFirstInnerOf(scopeLeftMostDraggedViewsAreVisibleIn);

							nextView.Instruction.RightMostInstruction.View.PullStretchablesAtStartOfDrag(visualOffset);
						}
					}
					else if (parentStretchable != null)
					{
						float width = parentStretchable.VisualWidth;
						parentStretchable.ShrinkAtStartOfDrag(visualOffset.x);
						// The offset is the width actually lost, not the width requested; for
						// example, VisualWidth 10 before and 7 after gives an offset of 3.
						float shrinkage = width - parentStretchable.VisualWidth;
						var finalOffset = new Vector3(shrinkage, 0, 0);
						parentStretchable.SetLocalOffset(StretchOffsetLayer, -finalOffset);
						parentStretchable.AcceptVisualPosition(StretchOffsetLayer);

						parentStretchable.Instruction.RightMostInstruction.View.PullStretchablesAtStartOfDrag(finalOffset);
					}
					continue;
				}

				{
					// The predecessor is read before disconnecting; the instruction after the
					// strip is reattached to it to close the gap, or is left unattached when there
					// is no predecessor.
					var leftPredecessor = movedHorizontallyBlock.Instruction.PreviousInstruction;
					movedHorizontallyBlock.Instruction.DisconnectFromPredecessors();

					if (rightMostDraggedInStrip.Instruction.NextInstruction != null)
					{
						var nextView = rightMostDraggedInStrip.Instruction.NextInstruction.View;
						if (nextView != null)
						{
							nextView.Instruction.DisconnectFromPredecessors();
							if (leftPredecessor != null)
							{
								nextView.Instruction.SetToNextOf(leftPredecessor);
							}
						}
					}

					if (leftPredecessor != null)
					{
						leftPredecessor.RightMostInstruction.View.PullStretchablesAtStartOfDrag(visualOffset);
					}
				}
			}
		}

		/// <summary>
		/// Handles the drop.
		/// </summary>
		/// <param name="screenPosition">Screen position.</param>
		void HandleDrop(Vector2 screenPosition)
		{
			ProgrammingCanvasModus _;
			if (!AppManager.UIMainModus.IsInProgrammingCanvasMode(out _))
			{
				return;
			}
			// Only the snapping branch below can set this.
			var overScopeLimit = false;
			var touchCurrent = PositionHelper.GetTouchPosition(0);
			// The current modus handles the pointer-up before any drop logic runs.
			_.EditModus.Modus.HandlePointerUpEvent(Input.touchCount, touchCurrent,
				PositionHelper.GetTouchPosition(1));

			if (deletionImage.enabled)
			{
				deletionImage.enabled = false;
			}

			var isOverPalette = AppManager.Instance.GUIManager.PalettePanel.IsOverPalette(screenPosition);
			var blockView = CanvasView as BlockView;
			if (isOverPalette)
			{
				logger.Debug("Removing view " + CanvasView.name);

				PlayPoofEffect(screenPosition);
				deletionImage.enabled = false;

				// The whole selection is destroyed, not just this view.
				foreach (var canvasView in AppManager.Instance.SelectionManager.Selection)
				{
					canvasView.DestroySelf();
				}

				if (blockView != null)
				{
					// nulifying this so the wires aren't destroyed yet
					// this will be done in UpdateWires when it detects that the blockView doesn't have a snap anymore
					blockView.Snap = null;
				}

				// Recording is deferred to the next frame here, while the placement branch records
				// at once.
				AppManager.Instance.DoNextFrame(() =>
				{
					ActionManager.Instance.RecordAction(ProgramDiffAction.Get());
				});
			}
			else
			{
				CanvasView.WasDropped = true;
				// After the drop, the view is highlighted only if it is still in the selection.
				CanvasView.SetHighlight(AppManager.Instance.SelectionManager.HasItem(CanvasView));
				if (blockView != null)
				{
					if (blockView.Snap.HasTarget)
					{
						logger.Debug("HandleDrop, snap to target");
						blockView.Snap.SnapToCurrentSnapTarget();
						// The nesting depth is checked only after snapping, since only a snap can
						// nest instructions more deeply.
						overScopeLimit = AppManager.Instance.InstructionManager.GetDeepestNestingLevel() >=
							MaximumScopeNestingLevelForAlerting;
					}
					else
					{
						logger.Debug("HandleDrop, handle non snapping");
						HandleNonSnappingDragEnd(blockView, screenPosition);
					}

					// Runs for both outcomes, snapped or not, once the block is in place.
					blockView.Instruction.AccommodateInParent();
					if (blockView.isFirstBlockInProgram)
					{
						blockView.PostFirstPlacement();
					}
					blockView.MarkAsDirtyForWiring(true);
				}
				else
				{
					logger.Debug("HandleDrop, handle non snapping");
					HandleNonSnappingDragEnd(CanvasView, screenPosition);

					var comment = CanvasView as CommentView;
					if (comment != null)
					{
						comment.Comment.AccommodateInParent();
					}
				}

				// Records a single undo step for the whole drop.
				ActionManager.Instance.RecordAction(ProgramDiffAction.Get());
			}

			// Update wires after dragging
			AppManager.Instance.WireManager.UpdateWires();

			// go back to idle
			_.EditModus.ReplaceTopModus(new IdleEditModus());

			// Replaces the idle mode set just above with undo-redo mode, clears redo history and
			// shows the nesting error dialog.
			if (overScopeLimit)
			{
				_.EditModus.ReplaceTopModus(new UndoRedoModus(true));
				ActionManager.Instance.ClearRedoStack();

				AppManager.Instance.GUIManager.DialogController.DisplayNestingLevelErrorDialog(true);
			}
		}

		/// <summary>
		/// Places the poof prefab on the popup canvas's first child at the drop point, with its y
		/// clamped; for example, a canvas 800 high and a poof 100 high allow y from -450 to 350.
		/// </summary>
		private void PlayPoofEffect(Vector2 screenPosition)
		{
			var guiManager = AppManager.Instance.GUIManager;
			var poofTransform = Instantiate(guiManager.PalettePanel.poofEffectPrefab);
			var popupCanvas = guiManager.PopupCanvas.transform.GetChild(0) as RectTransform;
			poofTransform.SetParent(popupCanvas);
			Vector2 localPosition;
			RectTransformUtility.ScreenPointToLocalPointInRectangle(popupCanvas, screenPosition,
				Camera.main, out localPosition);
			var halfPoofHeight = poofTransform.rect.height * 0.5f;
			var halfCanvasHeight = popupCanvas.rect.height * 0.5f;
			poofTransform.anchoredPosition = new Vector2(localPosition.x,
				Mathf.Clamp(localPosition.y, -(halfCanvasHeight + halfPoofHeight), halfCanvasHeight - halfPoofHeight));
			poofTransform.localScale = Vector3.one;
		}

		/// <summary>
		/// Over an inner canvas whose stretchable block is not the dragged view, the selection
		/// moves into that block's visible scope. Over the dragged view's own inner canvas nothing
		/// moves; anywhere else the selection is moved to a null scope.
		/// </summary>
		private void HandleNonSnappingDragEnd(CanvasView draggedView, Vector2 screenPosition)
		{
			var blockView = draggedView as BlockView;
			var instruction = blockView == null ? null : blockView.Instruction;
			var underlyingCanvas = AppManager.Instance.GUIManager.GetCanvasAtPosition(screenPosition, instruction);

			var isOverInnerCanvas = underlyingCanvas != null && underlyingCanvas.tag.Equals(TagManager.InnerCanvas);
			if (isOverInnerCanvas)
			{
				var stretchableInstructionBlockView = underlyingCanvas.GetComponentInParent<StretchableInstructionBlockView>();
				if (stretchableInstructionBlockView != null &&
					stretchableInstructionBlockView != draggedView)
				{
					AppManager.Instance.SelectionManager.MoveSelectionToScope(
						stretchableInstructionBlockView.ScopeOwningInstruction.VisibleScope);
				}
			}
			else
			{
				AppManager.Instance.SelectionManager.MoveSelectionToScope(null);
			}
		}

		/// <summary>
		/// Schedules updates for the incoming and outgoing wires of each selected block, then
		/// refreshes the exit-wire UI of the scope that holds the selection's first item.
		/// </summary>
		private void UpdateDraggedWires()
		{
			var selectionManager = AppManager.Instance.SelectionManager;

			// Update wires of blocks that could have been moved
			foreach (var canvasView in selectionManager.Selection)
			{
				var blockView = canvasView as BlockView;
				if (blockView == null)
				{
					continue;
				}
				var instruction = blockView.Instruction;

				if (instruction.PreviousWire != null)
				{
					instruction.PreviousWire.ScheduleUpdate();
				}
				foreach (var wire in instruction.NextWires)
				{
					wire.ScheduleUpdate();
				}
			}

			if (selectionManager.first != null)
			{
				var scopeLeftMostDraggedViewsAreVisibleIn = selectionManager.first.GetContainingScope();
				if (scopeLeftMostDraggedViewsAreVisibleIn != null)
				{
					scopeLeftMostDraggedViewsAreVisibleIn.UpdateExitWireUI();
				}
			}
		}
	}
}
