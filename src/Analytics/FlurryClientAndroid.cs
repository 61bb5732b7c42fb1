using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
	/// <summary>
	/// Flurry client that hands events to the native FlurryAgent of the Android app, which starts
	/// and ends the analytics session itself. On other platforms events are dropped.
	/// </summary>
	public class FlurryClientAndroid : FlurryClient
	{
		private const string FlurryAgentClassName = "com.flurry.android.FlurryAgent";

		/**
		 * Log an event to the Flurry client; with parameters they are passed as a
		 * java.util.HashMap of strings.
		 */
		public void LogEvent(string eventId, Dictionary<string, string> parameters = null)
		{
			if (Application.platform != RuntimePlatform.Android)
			{
				return;
			}

			using (AndroidJavaClass flurryAgent = new AndroidJavaClass(FlurryAgentClassName))
			{
				if (parameters == null || parameters.Count == 0)
				{
					flurryAgent.CallStatic("logEvent", eventId);
					return;
				}

				using (AndroidJavaObject map = new AndroidJavaObject("java.util.HashMap"))
				{
					foreach (KeyValuePair<string, string> parameter in parameters)
					{
						map.Call<AndroidJavaObject>("put", parameter.Key, parameter.Value);
					}
					flurryAgent.CallStatic("logEvent", eventId, map);
				}
			}
		}
	}
}
