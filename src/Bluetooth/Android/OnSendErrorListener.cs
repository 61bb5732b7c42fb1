/*
 * Bridges the Java server's send-error callback into the Unity scene. The error's enum name, its
 * description and the address of the source brick are placed in a dictionary and sent as JSON to
 * the Bluetooth manager's onSendError handler. The keys are the same as in the connection-error
 * message, so both can be parsed the same way.
 */
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Bluetooth.Android
{
    public class OnSendErrorListener : AndroidJavaProxy
    {
        
        private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

        public OnSendErrorListener () : base ("com.lego.lms.ev3.comm.EV3CommServer$OnSendErrorListener")
        {
        }

        public void onSendError(AndroidJavaObject ev3CommSenderError, string description, string ev3Address)
        {
            string errorName = ev3CommSenderError.Call<string>("name");
            logger.Debug(
                "onSendError - sending onSendError - ev3CommSenderError: " + errorName + ", description: " + description
                + ", Source brick: " + ev3Address);
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("errorName", errorName);
            dictionary.Add("description", description);
            dictionary.Add("ev3Address", ev3Address);
            UnityUtils.UnitySendDictionary("onSendError", dictionary);
        }
    }
}
