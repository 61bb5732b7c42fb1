using System.Collections.Generic;

namespace Analytics
{
	public interface FlurryClient
	{
		/**
		 * Log an event to the Flurry client.
		 * 
		 * @param eventId
		 * 		The identifier for the event being logged.
		 * @param parameters
		 * 		Optional parameters to be recorded along with the event.
		 */ 
		void LogEvent(string eventId, Dictionary<string, string> parameters = null);
	}
}
