using System.Collections.Generic;

namespace Belviro.Network.Analytics
{
	/// <summary>
	/// The analytics service as the social code finds it (SingletonManager.GetFromInterface): events with their values.
	/// </summary>
	public interface ITelemetryManager
	{
		void LogEvent(string name, Dictionary<string, string> parameters);
	}
}
