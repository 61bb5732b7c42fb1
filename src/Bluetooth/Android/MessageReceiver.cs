/*
 * Matches asynchronous replies to the requests that caused them, keyed by sequence number. A
 * caller registers a handler under the sequence number of an outgoing message. When the shared
 * notification center raises a normal or an error reply, the matching handler is removed and then
 * given the payload through HandleOK or HandleError. Replies with no registered handler are
 * dropped. Dispose detaches both event subscriptions, and any entries still registered at that
 * point are only counted in the log.
 */
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using Messaging;

namespace Bluetooth.Android
{
    public class MessageReceiver : System.IDisposable
    {
        private static readonly ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
        /// <summary>
        /// Holds one pending handler per sequence number; an entry leaves when its reply arrives or
        /// when RemoveReceiver is called.
        /// </summary>
        private readonly Dictionary<int, MessageReplyHandler> replyRequests = new Dictionary<int, MessageReplyHandler>();

        public MessageReceiver() {
            logger.Debug("Constructing instance of MessageReceiver - and adding MessageReceiver listener");
            // Subscribes to the shared notification center, so every reply reaches this instance
            // until Dispose unsubscribes.
            NotificationCenter.Instance.MessageReplyReceived += HandleReceivedMessageReply;
            NotificationCenter.Instance.MessageErrorReplyReceived += HandleReceivedMessageErrorReply;
        }
        
        public void Dispose() {
            logger.Debug("Destroying instance of MessageReceiver - and removing MessageReceiver listener - missing replies: " + replyRequests.Count);
            NotificationCenter.Instance.MessageReplyReceived -= HandleReceivedMessageReply;
            NotificationCenter.Instance.MessageErrorReplyReceived -= HandleReceivedMessageErrorReply;
        }

        /// <summary>
        /// A null handler is skipped, so no reply is expected for it. Registering a sequence number
        /// that is still pending makes Dictionary.Add throw ArgumentException.
        /// </summary>
        public void RegisterReceiver(int seqNr, MessageReplyHandler handler) {
            if (handler != null) {
                replyRequests.Add(seqNr, handler);
            }
        }
        
        public void RemoveReceiver(int seqNr) {
            replyRequests.Remove(seqNr);
        }
        
        /// <summary>
        /// TryGetValue leaves handler null for an unknown number, so stray or repeated replies do
        /// nothing. The entry is removed before the handler runs, so it is delivered once and a
        /// throwing handler does not stay registered. The exception is logged with the handler's
        /// type and passed on to whoever raised the event.
        /// </summary>
        private void HandleReceivedMessageReply(object sender, NotificationCenter.MessageReceivedEventArgs e) {
            MessageReplyHandler handler;
            replyRequests.TryGetValue(e.SeqNr, out handler);
            if (handler != null) {
                this.RemoveReceiver (e.SeqNr);
                try {
                    handler.HandleOK (e.SeqNr, e.MessagePayload);
                } catch (System.Exception ex) {
                    logger.Error (
                        "HandleOK on " + handler.GetType ().Name + " threw: " + ex);
                    throw ex;
                }
            }
        }
        
        /// <summary>
        /// Uses the same lookup, removal and logging as the OK path but calls HandleError. Because
        /// the entry is removed first, only the first reply of either kind reaches the handler.
        /// </summary>
        private void HandleReceivedMessageErrorReply(object sender, NotificationCenter.MessageReceivedEventArgs e) {
            MessageReplyHandler handler;
            replyRequests.TryGetValue(e.SeqNr, out handler);
            if (handler != null) {
                this.RemoveReceiver (e.SeqNr);
                try {
                    handler.HandleError (e.SeqNr, e.MessagePayload);
                } catch (System.Exception ex) {
                    logger.Error (
                        "HandleError on " + handler.GetType ().Name + " threw: " + ex);
                    throw ex;
                }
            }
        }
    }
}
