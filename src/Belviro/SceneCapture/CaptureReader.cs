using System.Collections.Generic;

namespace Belviro.SceneCapture
{
	/// <summary>
	/// Reads back the keyed values a CaptureWriter saved for one object.
	/// </summary>
	public class CaptureReader
	{
		private readonly Dictionary<string, string> m_values;

		internal CaptureReader(Dictionary<string, string> values)
		{
			m_values = values;
		}

		/// <summary>
		/// The saved value, or the default when the key was not saved.
		/// </summary>
		public T LoadNative<T>(string key)
		{
			string json;
			return m_values.TryGetValue(key, out json) ? JSONSerialiserAlternative.Parse<T>(json) : default(T);
		}
	}
}
