/*
 * Delivers string messages from Java-proxy callbacks into the Unity scene by calling
 * UnityPlayer.UnitySendMessage on the object named by the Bluetooth manager's prefab constant;
 * dictionaries are serialised to JSON first.
 */
using System.Collections.Generic;
using Managers;
using UnityEngine;

namespace Bluetooth.Android
{
    public static class UnityUtils
    {
        public static void UnitySendDictionary(string methodNameToInvoke, Dictionary<string, object> dict) {
            // A null dictionary sends an empty string instead of JSON.
            UnitySendMessage(methodNameToInvoke, dict == null ? string.Empty : LitJson.JsonMapper.ToJson(dict));
        }
        
        public static void UnitySendMessage(string methodNameToInvoke, string message = "") {
            // The using block disposes the Java class reference after each send.
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) {
                jc.CallStatic("UnitySendMessage", BluetoothManager.BT_MANAGER_PREFAB_NAME, methodNameToInvoke, message);
            }
        }
    }
}
