/*
 * Runs while a palette tab is held or dragged. The constructor instantiates a hidden copy of the
 * item the tab stands for at a far-off position: a comment view for a CommentPaletteView and a
 * block view otherwise. Code that places the item claims it with TakeInstantiation or
 * TakeCommentInstantiation, and OnLeave destroys whatever is left unclaimed. Setting
 * PaletteDragIcon locks the tab and the other UI groups, and OnLeave restores them.
 */
using Managers;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;

namespace Modi
{
	/// <summary>
	/// Modus for when a tab in the palette menu is pressed.
	/// </summary>
	public class PaletteSelectionEditModus : EditModus
	{
		public PaletteSelectionEditModus(Views.PaletteView selectedPaletteView, int pointerID)
		{
			// Stays true until the first pointer-up reaches this modus.
			IsPressed = true;

			SelectedPaletteView = selectedPaletteView;
			var commentPaletteView = selectedPaletteView as Views.CommentPaletteView;
			if (commentPaletteView != null) {
				// Builds a new comment model from the palette comment's position, size, colour and
				// text for the hidden view.
				var commentModel = new Persistence.Comment(commentPaletteView.Comment.x, commentPaletteView.Comment.y, commentPaletteView.Comment.width, commentPaletteView.Comment.height, commentPaletteView.Comment.color, commentPaletteView.Comment.text, null);
				hiddenInstantiateCommentView = AppManager.Instance.ViewManager.InstantiateComment(new Vector3(-10000, -10000, -10000), commentModel);
			}
			else {
				hiddenInstantiateBlockView = AppManager.Instance.ViewManager.InstantiateBlock(new Vector3(-10000, -10000, -10000), selectedPaletteView.BlockDefinition, null);
				hiddenInstantiateBlockView.BlockViewContainer.EnableDraggingCollider(true);
			}
			PointerID = pointerID;
		}


		/// <summary>
		/// Null before instantiate wire is dragged out of menu.
		/// </summary>
		PaletteDragIcon paletteDragIcon;
		Views.BlockView hiddenInstantiateBlockView;
		Views.CommentView hiddenInstantiateCommentView;

		public bool IsPressed { get; private set; }

		public readonly Views.PaletteView SelectedPaletteView;
		public readonly int PointerID;


		public PaletteDragIcon PaletteDragIcon {
			get {
				return paletteDragIcon;
			}
			set {
				// Assigning the current icon again is a no-op, so a live icon is not destroyed and
				// the tab is not disabled a second time.
				if (value == paletteDragIcon) {
					return;
				}
				// The previous icon is destroyed before it is replaced, so at most one icon exists
				// at a time.
				if (paletteDragIcon != null) {
					paletteDragIcon.DestroySelf();
				}
				paletteDragIcon = value;
				if (paletteDragIcon != null) {
					SelectedPaletteView.SetEnabled(false);
					SelectedPaletteView.ShowHighlight(false);
					ToggleOtherInteraction(false);
				}
				else {
					// Clearing the icon re-enables the other groups, but the palette tab itself
					// stays disabled until OnLeave.
					ToggleOtherInteraction(true);
				}
			}
		}


		/// <summary>
		/// Hands the hidden block to the caller and clears the field, so OnLeave no longer destroys
		/// it; a second call returns null.
		/// </summary>
		public Views.BlockView TakeInstantiation()
		{
			Views.BlockView blockView = hiddenInstantiateBlockView;
			hiddenInstantiateBlockView = null;
			return blockView;
		}

		/// <summary>
		/// Same hand-over for the hidden comment view.
		/// </summary>
		public Views.CommentView TakeCommentInstantiation()
		{
			Views.CommentView blockView = hiddenInstantiateCommentView;
			hiddenInstantiateCommentView = null;
			return blockView;
		}

		public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}


		public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}


		public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			// Only marks the press as ended; the modus stays active until something replaces it.
			IsPressed = false;
			return this;
		}


		public override void OnEnter()
		{
			SelectedPaletteView.ShowHighlight(true);
			// Canvas content stops catching raycasts while a palette tab is active; OnLeave
			// switches this back.
			AppManager.Instance.GUIManager.ProgrammingCanvasContentGroup.blocksRaycasts = false;
		}


		/// <summary>
		/// Destroys the hidden view only if nobody took it. A block goes with its container; a
		/// comment view sits directly on the canvas content, so only its own object goes.
		/// </summary>
		public override void OnLeave()
		{
			SelectedPaletteView.ShowHighlight(false);
			SelectedPaletteView.SetEnabled(true);
			AppManager.Instance.GUIManager.ProgrammingCanvasContentGroup.blocksRaycasts = true;
			AppManager.Instance.GUIManager.HidePalettePopover();
			ToggleOtherInteraction(true);
			if (hiddenInstantiateBlockView != null) {
				Object.DestroyImmediate(hiddenInstantiateBlockView.BlockViewContainer.gameObject);
			}
			else if (hiddenInstantiateCommentView != null) {
				Object.DestroyImmediate(hiddenInstantiateCommentView.gameObject);
			}
			if (paletteDragIcon != null) {
				paletteDragIcon.DestroySelf();
			}
		}


		public override bool IsInterruptable()
		{
			return true;
		}


		/// <summary>
		/// Sets the interactable state of the palette tabs, port view, palette top and canvas
		/// content together.
		/// </summary>
		void ToggleOtherInteraction(bool interactable)
		{
			AppManager.Instance.GUIManager.PaletteTabs.ToggleInteraction(interactable);
			AppManager.Instance.GUIManager.PortViewCanvasGroup.interactable = interactable;
			AppManager.Instance.GUIManager.PaletteTopCanvasGroup.interactable = interactable;
			AppManager.Instance.GUIManager.ProgrammingCanvasContentGroup.interactable = interactable;
		}
	}
}
