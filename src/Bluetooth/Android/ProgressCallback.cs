/*
 * Relays file-transfer progress from the Java server to the app through the shared notification
 * center. Each bytesTransferred call becomes a download-progress event carrying the path, total,
 * bytes transferred and payload size. transferComplete becomes a completion event with the byte
 * count and the elapsed milliseconds. aboutToTransfer is accepted and ignored.
 */
using System.Reflection;
using LEGO.WelraLor.Logger;
using Messaging;
using UnityEngine;

namespace Bluetooth.Android
{
    public class ProgressCallback : AndroidJavaProxy
    {
        private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

        public ProgressCallback() : base ("com.lego.lms.ev3.comm.EV3CommServer$ProgressCallback") { }
        public void aboutToTransfer(string path, int aboutToTransfer, int total) { }
        
        public void bytesTransferred(string path, int payloadSize, int transferred, int total) {
            logger.Info("#### bytesTransferred ('" +  path + "', " + payloadSize + ", " + transferred + ", " + total + ")");
            // The event arguments take total before transferred, the reverse of this callback's
            // parameter order.
            NotificationCenter.Instance.OnDownloadProgressUpdate(new NotificationCenter.DownloadProgressArgs(path, total, transferred, payloadSize));
        }
        
        public void transferComplete(string path, int transferred, long transferredInMillis) {
            logger.Info("#### transferComplete ('" +  path + "', " + transferred + ", " + transferredInMillis + ")");
            NotificationCenter.Instance.OnDownloadProgressCompleted(new NotificationCenter.DownloadProgressCompletedArgs(path, transferred, transferredInMillis));
        }
    }
}
