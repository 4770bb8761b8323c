/*
 * Keeps a renderer's lightmap index matched to its assigned Room. The index is applied on Start
 * and again on each Room switch, the subscription is removed on destroy, and scene captures store
 * the index under lightmap-index.
 */
using System;
using UnityEngine;
using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab.Lightmapping
{
	public class AffectedByLight : MonoBehaviour, IObjectCapture {
		[SerializeField]
		Room m_room;
		Action m_matchRoomLightmap;
		
		public Room Room { get { return m_room; } }

		public void Start() {
			if (m_room != null) {
				// Kept in a field so OnDestroy can remove the same delegate.
				m_matchRoomLightmap = () => {
					renderer.lightmapIndex = m_room.CurrentMapIndex;
				};

				m_matchRoomLightmap();
				m_room.Switched += m_matchRoomLightmap;
			} else {
				Belviro.Logging.LogError("Room not set on AffectedByLight renderer \"" + name + "\"");
			}
		}

		public void OnDestroy() {
			if (m_room != null) {
				if (m_matchRoomLightmap != null)
					m_room.Switched -= m_matchRoomLightmap;
				m_matchRoomLightmap = null;
			}
		}

		public void OnCaptureLoad(CaptureReader loader, int version) {
			if (m_room != null) {
				int index = loader.LoadNative<int>("lightmap-index");
                
				if (renderer != null) {
					renderer.lightmapIndex = index;
				}
			}
		}

		public int OnCaptureSave(CaptureWriter saver) {
			// Saves 0 when there is no renderer or no room, so a value is always written.
			int index = renderer != null ? renderer.lightmapIndex : 0;

			if (m_room == null) index = 0;

			saver.SaveNative("lightmap-index", index);
			
			return 0;
		}
	}
}
