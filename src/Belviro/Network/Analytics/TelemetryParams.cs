/*
 * Collects the named values of one telemetry event; TelemetryManager.LogEvent writes them to the
 * log through ToString.
 */
using System.Collections.Generic;

namespace Belviro.Network.Analytics
{
	/// <summary>
	/// The named values sent with a telemetry event.
	/// </summary>
	public class TelemetryParams
	{
		/// <summary>
		/// A list, not a dictionary: duplicate keys are kept, in the order added.
		/// </summary>
		private readonly List<KeyValuePair<string, string>> m_values = new List<KeyValuePair<string, string>>();

		public TelemetryParams(string key, string value)
		{
			Add(key, value);
		}

		public void Add(string key, string value)
		{
			m_values.Add(new KeyValuePair<string, string>(key, value));
		}

		public override string ToString()
		{
			return string.Join(", ", m_values.ConvertAll(pair => pair.Key + "=" + pair.Value));
		}
	}
}
