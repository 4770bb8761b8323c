using System.Collections.Generic;
using Belviro.Core;

namespace Belviro.Network.Analytics
{
	/// <summary>
	/// The analytics service: the game reports named events, with values, as the player plays. There is no analytics
	/// server to send them to here, so they go to the log.
	/// </summary>
	public class TelemetryManager : SingletonBehaviour, ITelemetryManager
	{
		public void LogEvent(string name)
		{
			Logging.Log("Telemetry: " + name);
		}

		public void LogEvent(string name, TelemetryParams parameters)
		{
			Logging.Log("Telemetry: " + name + " (" + parameters + ")");
		}

		public void LogEvent(string name, Dictionary<string, string> parameters)
		{
			Logging.Log("Telemetry: " + name + " (" + string.Join(", ", parameters) + ")");
		}
	}
}
