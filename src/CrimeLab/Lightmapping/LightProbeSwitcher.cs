/*
 * Picks the scene's light probe set from the on/off state of the Rooms found at Start. Start
 * subscribes to each room's switch and sorts the rooms by name, so their order, and with it the
 * index, does not depend on the order in which they were found. Captures save and restore the
 * probe set's position in m_probes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab.Lightmapping
{
	public class LightProbeSwitcher : MonoBehaviour, IObjectCapture {
		
		[SerializeField]
		public LightProbes[] m_probes;
		
		public List<Room> m_rooms = new List<Room>();
		
		public void Start() {
			var rooms = UnityEngine.Object.FindObjectsOfType<Room>();
			foreach (var r in rooms) {
				r.Switched += () => {
					MatchRooms();
				};
				
				m_rooms.Add(r);
			}
			
			m_rooms.Sort((a, b) => {
				return a.name.CompareTo(b.name);
			});
			
			LightmapSettings.lightProbes = m_probes[0];
		}
		
		public void MatchRooms() {
			var index = CurrentIndex;
			Belviro.Logging.Log("Switching to light probe Index = " + index);
			LightmapSettings.lightProbes = m_probes[index];
		}
		
		public int CurrentIndex { get { return IndexForRooms(m_rooms, r => Belviro.Logging.Log(string.Format("Room {0} has default {1}", r.name, r.IsOnDefaultNow))); } }
		
		public static int IndexForRooms(IEnumerable<Room> rooms) {
			return IndexForRooms(rooms, r => { });
		}
		
		/// <summary>
		/// Each room adds one bit, first room highest: with A on default and B and C not, index
		/// goes 0, then 1, then 3, so m_probes needs one entry per combination.
		/// </summary>
		public static int IndexForRooms(IEnumerable<Room> rooms, Action<Room> onEachRoom) {
			var index = 0;
			foreach (var r in rooms) {
				onEachRoom(r);
				index <<= 1;
				index += r.IsOnDefaultNow ? 0 : 1;
			}
			
			return index;
		}
		
		public void OnCaptureLoad(CaptureReader loader, int version) {
			int index = loader.LoadNative<int>("lightprobes");
			LightmapSettings.lightProbes = m_probes[index];
		}
		
		public int OnCaptureSave(CaptureWriter saver) {
			int index = Array.IndexOf(m_probes, LightmapSettings.lightProbes);
			
			saver.SaveNative("lightprobes", index);
			return 0;
		}
	}
}
