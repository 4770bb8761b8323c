using System;
using Belviro.SceneCapture;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A true/false state that designers test and set; a change raises Changed, and the value is saved with the scene.
	/// </summary>
	public abstract class BooleanPropertyBase : MonoBehaviour, IObjectCapture
	{
		private bool m_value;

		public event Action Changed;

		/// <summary>
		/// True once the scene's saved state is loaded: the value restored from a save, or the scene loaded with nothing saved.
		/// </summary>
		protected bool HasLoaded { get; private set; }

		private void OnEnable()
		{
			SceneCapture.SceneLoaded += SceneLoaded;
		}

		private void OnDisable()
		{
			SceneCapture.SceneLoaded -= SceneLoaded;
		}

		private void SceneLoaded()
		{
			HasLoaded = true;
		}

		public bool Value
		{
			get { return m_value; }
			set { SetValue(value, true); }
		}

		/// <summary>
		/// Sets the value; a change is announced only when asked.
		/// </summary>
		protected void SetValue(bool value, bool notify)
		{
			if (m_value == value)
			{
				return;
			}
			m_value = value;
			if (notify)
			{
				OnChanged();
			}
		}

		protected virtual void OnChanged()
		{
			if (Changed != null)
			{
				Changed();
			}
		}

		public int OnCaptureSave(CaptureWriter writer)
		{
			writer.SaveNative("value", m_value);
			return 0;
		}

		public void OnCaptureLoad(CaptureReader reader, int version)
		{
			HasLoaded = true;
			SetValue(reader.LoadNative<bool>("value"), false);
		}
	}
}
