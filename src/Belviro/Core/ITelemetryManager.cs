using System.Collections.Generic;

namespace Belviro.Core
{
	/// <summary>
	/// The analytics service as the providers that send plain key/value events see it.
	/// </summary>
	public interface ITelemetryManager
	{
		void LogEvent(string name, Dictionary<string, string> parameters);
	}
}
