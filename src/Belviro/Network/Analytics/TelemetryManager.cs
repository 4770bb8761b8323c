using System;
using System.Collections.Generic;
using Belviro.Core;
using Belviro.Network.Security;

namespace Belviro.Network.Analytics
{
	/// <summary>
	/// The analytics service: the game reports named events, with values, as the player plays. There is no analytics
	/// server to send them to here, so they go to the log.
	/// </summary>
	public class TelemetryManager : SingletonBehaviour, ITelemetryManager
	{
		private static readonly string s_sessionId = Guid.NewGuid().ToString();

		/// <summary>
		/// This run of the game.
		/// </summary>
		public static string SessionId
		{
			get { return s_sessionId; }
		}

		public static string DeviceId
		{
			get { return DeviceIdManager.DeviceId; }
		}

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

		public void LogError(string source, string error)
		{
			Logging.Log("Telemetry: error " + error + " from " + source);
		}
	}
}
