/*
 * A starting drag mode with no coordinates yet: the first pointer move picks the gesture. Two or
 * more touches give a ScaleEditModus started from both points, and one touch gives a PanEditModus
 * started from p1.
 */
using Managers;
using UnityEngine;

namespace Modi
{
    public class DragNoCoordinatesYetEditModus : DragBaseEditModus
    {
        public DragNoCoordinatesYetEditModus(CanvasContentSizeManager canvasContentSizeManager) : base(canvasContentSizeManager)
        {
        }

        /// <summary>
        /// Raises the EditModus default of 1 to 2 so that a pinch can reach HandlePointerEvent.
        /// </summary>
        public override int MaxTouchCount {
            get {
                return 2;
            }
        }

        public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op
        }

        public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            if(touchCount > 1)
            {
                return new ScaleEditModus(CanvasContentSizeManager, p1, p2);
            }

            return new PanEditModus(CanvasContentSizeManager, p1);
        }

        public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op
        }
    }
}
