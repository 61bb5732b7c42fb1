/*
 * Turns execution trace callbacks into notifications. Each time a step starts or stops executing,
 * its id is logged at debug level and posted through the shared NotificationCenter as a did-start
 * or did-stop event.
 */
using LEGO.WelraLor.Logger;

namespace ExecutionHighlight {

    public class NotifyingTraceObserver : TraceObserver {

        private static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public NotifyingTraceObserver() : base() { }

        /// <summary>
        /// Both methods are explicit interface implementations, so they can only be called through
        /// a TraceObserver reference.
        /// </summary>
        void TraceObserver.Highlight(string stepID) {
            logger.Debug("Highlight stepID: " + stepID + 
                " - firing DidStartExecutingInstructionNotification(" + stepID + ") event");
            Messaging.NotificationCenter.Instance.OnDidStartExecutingInstructionNotification
                (new Messaging.NotificationCenter.ExecutingInstructionNotificationEventArgs(stepID));
        }
        void TraceObserver.UnHighlight(string stepID) {
            logger.Debug("UnHighlight stepID: " + stepID +
                " - firing DidStopExecutingInstructionNotification(" + stepID + ") event");
            Messaging.NotificationCenter.Instance.OnDidStopExecutingInstructionNotification
                (new Messaging.NotificationCenter.ExecutingInstructionNotificationEventArgs(stepID));
        }
    }
}
