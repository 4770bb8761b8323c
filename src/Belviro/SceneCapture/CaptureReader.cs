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

		// SKELETON(framework): reads back a value written with Save<T>(key, ref value) into value.
		public void Load<T>(string key, ref T value)
		{
			throw new System.NotImplementedException("skeleton");
		}

		// SKELETON(framework): reads back a struct written with SaveStruct through its own OnCaptureLoad.
		public void LoadStruct<T>(string key, ref T value) where T : struct, IObjectCapture
		{
			throw new System.NotImplementedException("skeleton");
		}

		// SKELETON(framework): reads back an array written with SaveArray into values.
		public void LoadArray<T>(string key, ref T[] values)
		{
			throw new System.NotImplementedException("skeleton");
		}

		// SKELETON(framework): finds the scene object a SaveReference under the key named (null if none).
		public T LoadReference<T>(string key) where T : UnityEngine.Object
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
