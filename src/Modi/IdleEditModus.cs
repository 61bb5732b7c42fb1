/*
 * A resting edit mode that returns itself for every pointer event. It is the only mode in these
 * files that reports itself interruptable.
 */
using UnityEngine;

namespace Modi
{
    public class IdleEditModus : EditModus
    {
        public IdleEditModus()
        {
        }

        public override EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during idle
        }

        public override EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during idle
        }

        public override EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during idle
        }

        /// <summary>
        /// Overrides the EditModus default of false. Its handlers always return this, so the mode
        /// stays until it is replaced from outside.
        /// </summary>
        public override bool IsInterruptable()
        {
            return true;
        }
    }
}
