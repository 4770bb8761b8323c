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

		/// <summary>
		/// Sets the value to the one saved under the key, if there is one.
		/// </summary>
		public void Load<T>(string key, ref T value)
		{
			if (m_values.ContainsKey(key))
			{
				value = LoadNative<T>(key);
			}
		}

		public void LoadStruct<T>(string key, ref T value) where T : struct, IObjectCapture
		{
			var capture = LoadNative<ObjectCapture>(key);
			if (capture != null)
			{
				value.OnCaptureLoad(new CaptureReader(capture.Values), capture.Version);
			}
		}

		public void LoadArray<T>(string key, ref T[] values)
		{
			Load(key, ref values);
		}

		/// <summary>
		/// The scene object saved with SaveReference under the key, or null.
		/// </summary>
		public T LoadReference<T>(string key) where T : UnityEngine.Object
		{
			return SceneCapture.Find(LoadNative<string>(key)) as T;
		}
	}
}
