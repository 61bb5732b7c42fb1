/*
 * An edit mode for a wire drag. It ignores pointer down, switches to a new ScaleEditModus once a
 * move reports more than one touch, and on release pops itself from the programming canvas edit
 * stack and hands the release to the mode now on top.
 */
using Managers;
using UnityEngine;

namespace Modi
{
    public class DragCreateWireModus : EditModus
    {
        public DragCreateWireModus()
        {
        }

        public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op
        }

        public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            if (touchCount > 1)
            {
                return new ScaleEditModus(AppManager.Instance.CanvasContentSizeManager, p1, p2);
            }
            return this;
        }

        public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            ProgrammingCanvasModus programmingCanvasModus;
            AppManager.UIMainModus.IsInProgrammingCanvasMode(out programmingCanvasModus);
            // The pop comes first, so the up event goes to the mode beneath this one, and that
            // mode's result becomes the return value.
            programmingCanvasModus.EditModus.PopModus();
            return programmingCanvasModus.EditModus.Modus.HandlePointerUpEvent(touchCount, p1, p2);
        }
    }
}
