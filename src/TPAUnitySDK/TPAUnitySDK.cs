/*
 * Forwards log lines and feedback requests to an Android Java wrapper class through
 * AndroidJavaClass. Setting CaptureUnityLog routes Unity's threaded log messages into the same
 * log, tagged with their log type.
 */
using UnityEngine;

namespace TPAUnitySDK
{
	public static class NativeSDK
	{
		internal static void TPA_logMessage (string message)
		{
			// A new Java class handle is made on each call.
			AndroidJavaClass tpaWrapper = new AndroidJavaClass("com.trifork.tpa.unity.TPAWrapper");
			tpaWrapper.CallStatic("logMessage", message);
		}
	
		internal static void TPA_invokeFeedback ()
		{	
			AndroidJavaClass tpaWrapper = new AndroidJavaClass("com.trifork.tpa.unity.TPAWrapper");
			tpaWrapper.CallStatic("invokeFeedback");
		}
	}
	
	public static class TPA
	{
		private static bool captureUnityLog;
		
		public static void Log(string format, params object[] args)
		{
			NativeSDK.TPA_logMessage(string.Format(format,args));
		}
	
		public static void InvokeFeedback() {
			NativeSDK.TPA_invokeFeedback();
		}
		
		public static bool CaptureUnityLog {
			get {
				return captureUnityLog;
			}
			set {
            	captureUnityLog = value;
				// Removing the handler before adding it keeps at most one subscription, so setting
				// true twice does not log each message twice.
				Application.logMessageReceivedThreaded -= HandleUnityLog;
				if(captureUnityLog) {
					Application.logMessageReceivedThreaded += HandleUnityLog;
				}
			}
		}
	
		static private void HandleUnityLog (string message, string stackTrace, LogType logType)
		{
			// Output looks like "[Warning] message"; the stack trace is dropped.
			Log("[{0}] {1}",logType,message);
		}
	}
}
