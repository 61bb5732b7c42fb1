/*
 * Pans the canvas with one finger or the mouse, hands over to ScaleEditModus when a second touch
 * appears and to IdleEditModus once nothing is pressed.
 */
using UI;
using UnityEngine;

namespace Modi
{
	public class PanEditModus : DragBaseEditModus
	{
		Vector2 dragPoint;


		public PanEditModus(CanvasContentSizeManager canvasContentSizeManager, Vector2 dragPoint) : base(canvasContentSizeManager)
		{
			this.dragPoint = dragPoint;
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

			if (touchCount > 1) {
				return new ScaleEditModus(CanvasContentSizeManager, p1, p2);
			}

			// Pans from the stored point to p1 and then stores p1; e.g. from (100,100) to
			// (110,95), the next event measures from (110,95).
			this.CanvasContentSizeManager.PanningAdjustment(dragPoint, p1);
			dragPoint = p1;
			return this;
		}


		public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
		{
			return this;
		}
	}
}
