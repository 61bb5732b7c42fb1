using LEGO.WelraLor.Logger;
using Messaging;
using Managers;
using UnityEngine;

namespace Modi
{
     /// <summary>
     /// A hardwarepage InputType, will only handle events for the HardwarePage. 
     /// </summary>
    public class HardwarePageModus : EditModus
    {
        public HardwarePageModus () { }

        private static ILog logger = LogManager.GetLogger (System.Reflection.MethodInfo.GetCurrentMethod ().DeclaringType);

        /// <summary>
        /// Logs the opening and notifies listeners; the page itself is shown by
        /// HardwarePageAnimationModus.
        /// </summary>
        public override void OnPush ()
        {
            logger.Debug ("HardwarePageModus::OnPush");
            AppManager.Instance.Flurry.LogEvent("Hardware Page Opened");

            // Send notifications that user has opened the hardware page. 
            NotificationCenter.Instance.OnModusEnter(new NotificationCenter.ModusEventArgs(this));
        }

        /// <summary>
        /// Restores the canvas top bar, since the hardware page replaced it.
        /// </summary>
        public override void OnPop ()
        {
            logger.Debug ("HardwarePageModus::OnPop");
            AppManager.Instance.Flurry.LogEvent("Hardware Page Closed");

            // Send notifications that user has closed the hardware page. 
            NotificationCenter.Instance.OnModusLeave(new NotificationCenter.ModusEventArgs(this));

            // Update topbar
            AppManager.Instance.GUIManager.UpdateTopBarToCanvasMode();
        }

        public override EditModus HandlePointerDownEvent (int touchCount, Vector2 p1, Vector2 p2)
        {
            return this;
        }

        public override EditModus HandlePointerEvent (int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op
        }

        public override EditModus HandlePointerUpEvent (int touchCount, Vector2 p1, Vector2 p2)
        {
            return this; // no-op
        }

        public override bool AcceptsModusChildren
        {
            get
            {
                // Likely a hardware page is opened from a block in the programming canvas
                return true;
            }
        }
    }
}
