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

		// SKELETON(framework): saves a struct that captures itself (its own OnCaptureSave keys and version) under the key.
		public void SaveStruct<T>(string key, ref T value) where T : struct, IObjectCapture
		{
			throw new System.NotImplementedException("skeleton");
		}

		// SKELETON(framework): saves an array of values under the key, in the same store as Save/SaveNative.
		public void SaveArray<T>(string key, ref T[] values)
		{
			throw new System.NotImplementedException("skeleton");
		}

		// SKELETON(framework): saves a reference to a scene object (or null) by its scene identity, so LoadReference finds the same object after the scene loads again.
		public void SaveReference<T>(string key, T reference) where T : UnityEngine.Object
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
