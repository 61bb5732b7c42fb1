/*
 * The base for input-handling edit modes. Each handler receives the touch count and up to two
 * pointer positions and returns the mode to use next, or this to stay.
 */
using UnityEngine;

namespace Modi
{
    public abstract class EditModus : Modus
    {
        /// <summary>
        /// Defaults to a single touch. DragNoCoordinatesYetEditModus raises it to 2.
        /// </summary>
        public virtual int MaxTouchCount
        {
            get
            {
                return 1;
            }
        }
        public abstract EditModus HandlePointerDownEvent(int touchCount, Vector2 p1, Vector2 p2);

        public abstract EditModus HandlePointerEvent(int touchCount, Vector2 p1, Vector2 p2);

        public abstract EditModus HandlePointerUpEvent(int touchCount, Vector2 p1, Vector2 p2);

        /// <summary>
        /// Defaults to false. IdleEditModus overrides it to return true.
        /// </summary>
        public virtual bool IsInterruptable()
        {
            return false;
        }
    }
}
