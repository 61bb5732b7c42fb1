using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Bluetooth.Android
{
    /// <summary>
    /// Java proxy for incoming brick messages; it hands each message payload on to Unity as a hex
    /// string.
    /// </summary>
    public class ReceiverCallbackImpl : AndroidJavaProxy
    {
        private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);
        public ReceiverCallbackImpl() : base ("com.lego.lms.ev3.comm.EV3CommServer$ReceiveCallback") { }
        
        /**
         * Implements ReceiveCallback interface in Java returning object with interface ReceiveCallback as byte[] and as string.
         */
        public void messageReceived(AndroidJavaObject ev3CommMessage)
        {
            byte[] data = ev3CommMessage.Get<byte[]>("data"); // AndroidJavaObject.Get returns c# object in the correct .Net type
            
            // Converting to hex-string to enable Unity CPU to convert it to byte[] more efficient.
            string dataAsHex = new AndroidJavaClass ("com.lego.lms.ev3.comm.EV3CommUtils").CallStatic<string> ("bytesToHexString", new object[] { data, 0, data.Length });

            // Sends data to Unity
            UnityUtils.UnitySendMessage("messageReceived", dataAsHex);
        }

        // NOTE: We never receive this callback, since we use one client pr. connection, and use the client listener
        //       instead, and we cannot create messages that triggers an invocation of this from the java device code.
        public void connectionError(AndroidJavaObject ev3CommReceiverError, string description, string ev3Address)
        {
            string errorName = ev3CommReceiverError.Call<string>("name");
            logger.Debug(
                "connectionError - sending onConnectionError - ev3CommReceiverError: " + errorName + ", description: "
                + description + ", source: '" + ev3Address + "'");
            // Same keys and message name as OnConnectionErrorListener, so Unity handles both the
            // same way.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("errorName", errorName);
            dictionary.Add("description", description);
            dictionary.Add("ev3Address", ev3Address);
            UnityUtils.UnitySendDictionary("onConnectionError", dictionary);
        }
        
        // see: https://developer.android.com/reference/android/animation/ValueAnimator.AnimatorUpdateListener.html#hashCode%28%29
        // Unity sometimes calls this when java code is reponding
        public int hashCode() 
        {
            // A constant value keeps the proxy answering when Java asks for its hash code.
            return 42;
        }
    }
}
