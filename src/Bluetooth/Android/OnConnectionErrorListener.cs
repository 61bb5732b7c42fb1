/*
 * Receives connection-error callbacks from the Java communication server through a Unity Java
 * proxy and forwards them to the Bluetooth manager object in the Unity scene. The Java enum's
 * name, the description and the brick address are packed into a dictionary and sent as JSON under
 * the method name onConnectionError. An overload that takes a device object instead of an address
 * turns that object into a string with toString and delegates, so both forms produce the same
 * message.
 */
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Bluetooth.Android
{
    public class OnConnectionErrorListener : AndroidJavaProxy
    {
        private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

        public OnConnectionErrorListener () : base ("com.lego.lms.ev3.comm.EV3CommServer$OnConnectionErrorListener")
        {
        }

        public void onConnectionError(AndroidJavaObject ev3CommReceiverError, string description, string ev3Address)
        {
            // Calls the Java enum's name(), so the Unity side receives the constant's identifier.
            string errorName = ev3CommReceiverError.Call<string>("name");
            logger.Debug(
                "onConnectionError - sending onConnectionError - ev3CommReceiverError: " + errorName + ", description: "
                + description + ", pBrick: " + ev3Address);

            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("errorName", errorName);
            dictionary.Add("description", description);
            dictionary.Add("ev3Address", ev3Address);
            UnityUtils.UnitySendDictionary("onConnectionError", dictionary);
        }

        /// <summary>
        /// A null ev3 gives an empty address string instead of a call on a null object.
        /// </summary>
        public void onConnectionError(AndroidJavaObject ev3CommReceiverError, string description, AndroidJavaObject ev3) // legacy signature
        {
            logger.Error (
                "This method should no longer be invoked: ev3: " + ev3 + " - "
                + (ev3 == null ? string.Empty : ev3.Call<string> ("toString"))
                + " delegating to new signature");
            this.onConnectionError(ev3CommReceiverError, description, ev3 == null ? string.Empty : ev3.Call<string>("toString"));
        }
    }
}
