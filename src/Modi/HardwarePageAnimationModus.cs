/*
 * An edit mode held while the hardware page animates, ignoring all pointer input. invert picks the
 * direction. When it is true, the programming canvas is shown before the animation and multi-touch
 * is on after leaving. When it is false, leaving shows the hardware page, hides the programming
 * canvas and turns multi-touch off.
 */
using LEGO.WelraLor.Logger;
using Managers;
using UnityEngine;

namespace Modi
{
    public class HardwarePageAnimationModus : EditModus
    {
        readonly PortViewAnimator portViewAnimator;
        /// <summary>
        /// The same flag is passed to AnimateTransition and decides both the enter and leave steps.
        /// </summary>
        readonly bool invert;

        public HardwarePageAnimationModus(PortViewAnimator portViewAnimator, bool invert)
        {
            this.portViewAnimator = portViewAnimator;
            this.invert = invert;
        }

        private static ILog logger = LogManager.GetLogger (System.Reflection.MethodInfo.GetCurrentMethod ().DeclaringType);

        public override void OnEnter ()
        {
            logger.Debug ("HardwarePageAnimationModus::OnEnter");
            AppManager.Instance.GUIManager.HideOverlay ();
            if (invert)
            {
                // The canvas is made visible before the animation starts, so it is present while
                // the page animates.
                AppManager.Instance.GUIManager.ToggleProgrammingCanvasVisible(true);
            }
            portViewAnimator.AnimateTransition (invert);
        }

        public override void OnLeave ()
        {
            logger.Debug ("HardwarePageAnimationModus::OnLeave");
            // Multi-touch follows the direction: on after an inverted transition, off after a
            // forward one.
            Input.multiTouchEnabled = invert;
            if (!invert)
            {
                AppManager.Instance.GUIManager.ShowHideHardwarePage (true);
                AppManager.Instance.GUIManager.ToggleProgrammingCanvasVisible(false);
            }
        }

        public override EditModus HandlePointerDownEvent (int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during animation
        }

        public override EditModus HandlePointerEvent (int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during animation
        }

        public override EditModus HandlePointerUpEvent (int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op during animation
        }
    }
}
