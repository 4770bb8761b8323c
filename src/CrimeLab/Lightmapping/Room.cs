/*
 * Tracks whether a room is on its default or its alternate lightmap and exposes the matching map
 * index. Switch and NonUserSwitch both flip the flag and raise Switched, and only Switch also
 * raises SwitchedByUser. GetToggler returns a disposable built from an iterator whose finally
 * block can flip the room back. The flag is saved to and restored from scene captures.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab.Lightmapping {
	
	public class Room : MonoBehaviour, IObjectCapture {
		public enum TextureSize {
			SIZE_128 = 128,
			SIZE_256 = 256,
			SIZE_512 = 512,
			SIZE_1024 = 1024,
		}

		public int m_defaultMapIndex = 0;
		public int m_otherMapIndex = 0;

		public event Action Switched;
		public event Action SwitchedByUser;

		[SerializeField]
		TextureSize m_textureSize = TextureSize.SIZE_512;
		[SerializeField]
		public int m_texelsPerUnit = 20;

		public TextureSize Size {
			get { return m_textureSize; }
			set { m_textureSize = value; }
		}

		public int TexelsPerUnit {
			get { return m_texelsPerUnit; }
		}

		public bool IsOnDefaultNow { get; private set; }
		
		/// <summary>
		/// With m_defaultMapIndex 0 and m_otherMapIndex 2, this returns 0 at first and 2 after one
		/// switch.
		/// </summary>
		public int CurrentMapIndex { get { return IsOnDefaultNow ? m_defaultMapIndex : m_otherMapIndex; } }
		
		public Room() {
			IsOnDefaultNow = true;
		}
		
		public void Start() {
			IsOnDefaultNow = true;
		}
		
		public void Switch() {
			SharedSwitch();
			if (SwitchedByUser != null)
				SwitchedByUser();
		}
		
		public void NonUserSwitch() {
			SharedSwitch();
		}
		
		/// <summary>
		/// The flag flips before logging and raising Switched, so handlers read the new state. In
		/// Switch, Switched fires before SwitchedByUser.
		/// </summary>
		void SharedSwitch() {
			IsOnDefaultNow = !IsOnDefaultNow;
			Belviro.Logging.Log(string.Format("Room \"{0}\" switched to {1}", name, IsOnDefaultNow));
			if (Switched != null)
				Switched();
		}
		
		public IDisposable GetToggler(bool to_default) {
			return GetTogglerInternal(to_default).MakeDisposable();
		}
		
		IEnumerator<object> GetTogglerInternal(bool to_default) {
			try {
				yield return to_default;
			}
			finally {
				// The room is toggled, not set, and only when to_default was requested.
				if (to_default) {
					NonUserSwitch();
				}
			}
		}
		
		public void OnCaptureLoad(CaptureReader loader, int version) {
			// The version is ignored, so any saved version is read the same way.
			IsOnDefaultNow = loader.LoadNative<bool>("is-default");
		}
		public int OnCaptureSave(CaptureWriter saver) {
			saver.SaveNative("is-default", IsOnDefaultNow);
			return 0;
		}
	}
}
