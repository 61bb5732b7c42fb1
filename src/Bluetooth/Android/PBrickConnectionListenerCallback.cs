/*
 * Implements the Java connection-listener interface as a proxy and turns each callback into a
 * message for the Bluetooth manager object in the Unity scene. A successful connection sends the
 * brick's address, fetched from the connection's brick object. A failure sends the address and the
 * Java enum name as JSON, while cancel and disconnect send only the address. The Unity-side names
 * differ from the Java ones; for example, onConnected is sent as onPBrickConnected.
 */
using System.Collections.Generic;
using System.Reflection;
using LEGO.WelraLor.Logger;
using UnityEngine;

namespace Bluetooth.Android
{
    public class PBrickConnectionListenerCallback : AndroidJavaProxy // see: PBrickConnectionListener.java
    {
        private static ILog logger = LogManager.GetLogger (MethodBase.GetCurrentMethod ().DeclaringType);

        public PBrickConnectionListenerCallback() : base ("com.lego.lms.ev3.comm.android.PBrickConnectionListener") { }

        /**
         * The following callback method are declares but not used within this project, but
         * we need to declare them to make app not crash with:
         *   MethodNotImplementedException: PBrickConnectionListenerCallback does not
         *   implement the requested interface method: onConnected
         */

        private void onConnected(AndroidJavaObject ev3Connection)
        {
            // The connection is asked for its brick, and the brick for its name and address; only
            // the address is sent on, and the name is only logged.
            AndroidJavaObject pBrick = ev3Connection.Call<AndroidJavaObject>("getPBrick");
            string name = pBrick.Call<string>("getName");
            string address = pBrick.Call<string>("getAddress");
            logger.Debug("onConnected '" + name + " " + address + "'");
            UnityUtils.UnitySendMessage("onPBrickConnected", address);
        }

        /// <summary>
        /// The failure code arrives as a Java enum object and is reduced to its name() string, so
        /// the JSON carries two string keys: code and ev3Address.
        /// </summary>
        private void onFailure(string ev3Addr, AndroidJavaObject codeEnum)
        {
            string code = codeEnum.Call<string>("name");
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            dictionary.Add("code", code);
            dictionary.Add("ev3Address", ev3Addr);
            logger.Debug("onFailure '" + ev3Addr + "', code: " + code);
            UnityUtils.UnitySendDictionary("onPBrickConnectFailure", dictionary);
        }

        private void onCanceled(string ev3Addr)
        {
            logger.Debug("onCanceled '" + ev3Addr + "'");
            UnityUtils.UnitySendMessage("onPBrickConnectCancelled", ev3Addr);
        }

        private void onDisconnected(string ev3Addr)
        {
            logger.Debug("onDisconnected '" + ev3Addr + "'");
            UnityUtils.UnitySendMessage("onPBrickDisconnected", ev3Addr);
        }
    }
}
