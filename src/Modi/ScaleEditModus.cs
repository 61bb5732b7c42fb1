using Managers;
using UI;
using UnityEngine;

namespace Modi
{
	/// <summary>
	/// Two-finger pinch. Dropping below two touches falls back to panning.
	/// </summary>
	public class ScaleEditModus : DragBaseEditModus
	{
		Vector2 dragPoint1;
		Vector2 dragPoint2;


		public ScaleEditModus(CanvasContentSizeManager canvasContentSizeManager, Vector2 dragPoint1, Vector2 dragPoint2) : base(canvasContentSizeManager)
		{
			this.dragPoint1 = dragPoint1;
			this.dragPoint2 = dragPoint2;
		}


		public override int MaxTouchCount
		{
			get
			{
				return 2;
			}
		}


		public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}


		public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			if (touchCount == 0 && !Input.GetMouseButton(0)) {
				return new IdleEditModus();
			}

			if (touchCount < 2) {
				return new PanEditModus(CanvasContentSizeManager, p1);
			}

			// Check if we need to fix the direction the canvas is getting panned/scaled by, because the distance between 2 drag
			// points was to small (else we might get some unwanted translation).
			//
			float dragPointDistance = Vector2.Distance(p1, p2) / Screen.dpi;
			// Moves 65% of the way toward the new point, e.g. old x=0 and new x=100 gives x=65.
			p1 = Vector2.Lerp(dragPoint1, p1, 0.65f);
			if (dragPointDistance < 0.5f) {
				// We aren't able to determine the direction since the 2 drag points are to close to each other. This means we would get random changes
				// in the translation values. Therefore we fix the direction of panning/scaling to the one we had in the last frame.
				//
				p2 = p1 + dragPoint2 - dragPoint1;
			}
			else {
				// If the 2 drag points are far away enough from each other, we use lerp to interpolate between new and old drag point to make the
				// scaling a bit smoother.
				//
				p2 = Vector2.Lerp(dragPoint2, p2, 0.65f);
			}

			CanvasContentSizeManager.ScalingAdjustment(dragPoint1, dragPoint2, p1, p2);

			dragPoint1 = p1;
			dragPoint2 = p2;

			return this;
		}


		public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}

		public override void OnPush()
		{
			ToggleResizeButtons(false);
		}

		public override void OnPop()
		{
			ToggleResizeButtons(true);
		}


		/// <summary>
		/// Toggles the visibility of resize buttons for resizeable blocks under single selection.
		/// Used to prevent resize buttons from also being manipulated when scale modus is enabled.
		/// </summary>
		/// <param name="enable"></param>
		void ToggleResizeButtons(bool enable)
		{
			SelectionManager selectionManager = AppManager.Instance.SelectionManager;
			Views.CanvasView canvasView = selectionManager.first;
			if (canvasView is IResizable) {
				(canvasView as IResizable).EnableResizeButtons(enable && selectionManager.Count == 1);
			}
		}
	}
}
