/*
 * Edit mode that swallows pointer input. Down, move and up events all keep the current mode, the
 * mode can be interrupted, and leaving it raises TransitionAway.
 */
using UnityEngine;

using Messaging;
using Managers;
using UI;
using System.Runtime.CompilerServices;


using MonoBehaviour = UnityEngine.MonoBehaviour;

namespace Modi 
{
    public class CopyPasteModus : EditModus
    {

        public delegate void TransitionAwayDelegate();
        public event TransitionAwayDelegate TransitionAway;
        public CopyPasteModus()
        {
        }

        public override void OnLeave()
        {
            // Raised without a null check, so a handler must be subscribed before the mode is
            // left.
            this.TransitionAway();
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
            return this;
        }

        public override bool IsInterruptable()
        {
            return true;
        }
   }
}
