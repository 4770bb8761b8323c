using System.Collections.Generic;

namespace Belviro.SceneCapture
{
	/// <summary>
	/// Writes one object's state as keyed values. Every Save form writes the same store, read back by CaptureReader.
	/// </summary>
	public class CaptureWriter
	{
		private readonly Dictionary<string, string> m_values;

		internal CaptureWriter(Dictionary<string, string> values)
		{
			m_values = values;
		}

		public void SaveNative<T>(string key, T value)
		{
			m_values[key] = JSONSerialiserAlternative.AsString(value);
		}

		public void Save<T>(string key, ref T value)
		{
			SaveNative(key, value);
		}
	}
}
