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

		/// <summary>
		/// Saves a struct that captures itself: its own keys and version, under the key.
		/// </summary>
		public void SaveStruct<T>(string key, ref T value) where T : struct, IObjectCapture
		{
			var capture = new ObjectCapture();
			capture.Version = value.OnCaptureSave(new CaptureWriter(capture.Values));
			SaveNative(key, capture);
		}

		public void SaveArray<T>(string key, ref T[] values)
		{
			SaveNative(key, values);
		}

		/// <summary>
		/// Saves which scene object (or null) the reference points to, by its place in the scene.
		/// </summary>
		public void SaveReference<T>(string key, T reference) where T : UnityEngine.Object
		{
			SaveNative(key, SceneCapture.IdentityOf(reference));
		}
	}
}
