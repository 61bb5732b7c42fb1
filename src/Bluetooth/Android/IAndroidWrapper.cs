using UnityEngine;

namespace Bluetooth.Android
{
	public interface IAndroidWrapper
	{
		/// <summary>
		/// Exposes the underlying Java object for Android plugin calls.
		/// </summary>
		AndroidJavaObject JavaObject { get; }
	}
	
	/**
	 * Delegates to be called when data has been received over a channel for which a reply
	 * was requested.
	 */ 
	public delegate void OnMessageReply(int replySeqNr, byte[] generalPayload);
}
