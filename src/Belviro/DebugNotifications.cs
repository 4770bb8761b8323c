using System;

namespace Belviro
{
	/// <summary>
	/// Short notices for the developers, shown for a while (here written to the log). Safe to call from worker threads.
	/// </summary>
	public static class DebugNotifications
	{
		public static void AddNotification(string text, TimeSpan duration)
		{
			Logging.Log("DebugNotifications: " + text + " (" + duration.TotalSeconds + " s)");
		}
	}
}
