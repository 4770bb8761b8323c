using System;
using System.Collections;
using System.Collections.Generic;
using Belviro.Core;
using CrimeLab;
using UnityEngine;

namespace Belviro.SceneCapture
{
	/// <summary>
	/// One object's saved state: the version its OnCaptureSave returned and its keyed values.
	/// </summary>
	public class ObjectCapture
	{
		public int Version;
		public Dictionary<string, string> Values = new Dictionary<string, string>();
	}

	/// <summary>
	/// Saves every IObjectCapture of the running scene to the current save slot, and restores them after the scene loads.
	/// </summary>
	public static class SceneCapture
	{
		/// <summary>
		/// Open Delay scopes in the current scene; saving waits while this is above zero.
		/// </summary>
		private static int s_delays;
		private static bool s_savePending;
		/// <summary>
		/// Bumped on every scene load, so saves and delays begun in an earlier scene are ignored.
		/// </summary>
		private static int s_scene;
		/// <summary>
		/// True while an end-of-frame save is queued, so several calls in one frame share one save.
		/// </summary>
		private static bool s_saveDue;

		/// <summary>
		/// Raised once a loaded scene has started and its saved state, if any, is restored.
		/// </summary>
		public static event Action SceneLoaded;

		private static GameDataStore CurrentSlot
		{
			get
			{
				var manager = SingletonManager.Get<GameDataStoreManager>();
				return manager != null ? manager.CurrentSlot : null;
			}
		}

		/// <summary>
		/// Saves the scene as it stands at the end of the frame, once what asked for the save has run its course.
		/// </summary>
		public static void SaveScene()
		{
			if (s_delays > 0)
			{
				s_savePending = true;
				return;
			}

			if (CurrentSlot == null)
			{
				Logging.LogWarning("SceneCapture: no save slot, " + Application.loadedLevelName + " is not saved");
				return;
			}
			if (!s_saveDue)
			{
				s_saveDue = true;
				// The scene number goes with the save, so a save queued before a scene change is
				// dropped.
				SingletonManager.Get<GameDataStoreManager>().StartCoroutine(SaveAtEndOfFrame(s_scene));
			}
		}

		private static IEnumerator SaveAtEndOfFrame(int loadedScene)
		{
			yield return new WaitForEndOfFrame();
			// Cleared before the checks, so a later call can queue again even when this save is
			// dropped.
			s_saveDue = false;
			if (loadedScene != s_scene)
			{
				yield break;
			}
			// A Delay opened after the save was queued still holds it off.
			if (s_delays > 0)
			{
				s_savePending = true;
				yield break;
			}

			var slot = CurrentSlot;
			var scene = new Dictionary<string, ObjectCapture>();
			foreach (var pair in Captures())
			{
				var capture = new ObjectCapture();
				capture.Version = pair.Value.OnCaptureSave(new CaptureWriter(capture.Values));
				scene[pair.Key] = capture;
			}
			// Replaces the scene's whole entry, so objects not found now lose their saved state.
			slot.Data.m_sceneCaptures[Application.loadedLevelName] = scene;
			slot.Save();
		}

		/// <summary>
		/// Holds saving off until the result is disposed; a save asked for meanwhile happens then. Disposing twice is harmless.
		/// </summary>
		public static IDisposable Delay()
		{
			return DelaySaving().MakeDisposable();
		}

		private static IEnumerator<bool> DelaySaving()
		{
			int scene = s_scene;
			s_delays++;
			try
			{
				yield return true;
			}
			finally
			{
				// A scope from an earlier scene leaves the counter alone, since RestoreScene has
				// reset it.
				if (scene == s_scene && --s_delays == 0 && s_savePending)
				{
					s_savePending = false;
					SaveScene();
				}
			}
		}

		/// <summary>
		/// Run when a scene has loaded: after its Start calls, restores the saved state and raises SceneLoaded.
		/// Delays held by the scene that was left are dropped with it.
		/// </summary>
		internal static IEnumerator RestoreScene()
		{
			s_scene++;
			s_delays = 0;
			s_savePending = false;
			s_saveDue = false;
			// Waits one frame so the scene's Start calls have run before saved state is restored
			// over them.
			yield return null;

			var slot = CurrentSlot;
			Dictionary<string, ObjectCapture> scene;
			if (slot != null && slot.Data.m_sceneCaptures.TryGetValue(Application.loadedLevelName, out scene))
			{
				foreach (var pair in Captures())
				{
					ObjectCapture capture;
					if (scene.TryGetValue(pair.Key, out capture))
					{
						pair.Value.OnCaptureLoad(new CaptureReader(capture.Values), capture.Version);
					}
				}
			}

			if (SceneLoaded != null)
			{
				SceneLoaded();
			}
		}

		/// <summary>
		/// Every IObjectCapture in the scene, active or not, under a key that is stable from one load to the next.
		/// </summary>
		private static IEnumerable<KeyValuePair<string, IObjectCapture>> Captures()
		{
			var counts = new Dictionary<string, int>();
			foreach (MonoBehaviour behaviour in Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour)))
			{
				var capture = behaviour as IObjectCapture;
				if (capture != null)
				{
					string key = PathOf(behaviour.transform) + ":" + behaviour.GetType().Name;
					int count;
					counts.TryGetValue(key, out count);
					counts[key] = count + 1;
					// Repeats get a count: a second "Room/Desk:Lock" becomes "Room/Desk:Lock#1".
					yield return new KeyValuePair<string, IObjectCapture>(count == 0 ? key : key + "#" + count, capture);
				}
			}
		}

		private static string PathOf(Transform transform)
		{
			return transform.parent == null ? transform.name : PathOf(transform.parent) + "/" + transform.name;
		}

		/// <summary>
		/// A scene object's place: the path of its GameObject, and for a component its type and index among those on it,
		/// counted on from those of the same type on the objects found before it under the same path.
		/// </summary>
		internal static string IdentityOf(UnityEngine.Object reference)
		{
			var component = reference as Component;
			if (component != null)
			{
				var type = component.GetType();
				var sameType = Array.FindAll(component.GetComponents<Component>(), c => c.GetType() == type);
				int index = Array.IndexOf(sameType, component);
				string path = PathOf(component.transform);
				foreach (GameObject other in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
				{
					if (other == component.gameObject)
					{
						// Only objects found before this one add to the index.
						break;
					}
					if (PathOf(other.transform) == path)
					{
						// E.g. two objects at "A/B" with one Lock each: the second one's Lock gets
						// index 1.
						index += Array.FindAll(other.GetComponents<Component>(), c => c.GetType() == type).Length;
					}
				}
				return path + ":" + type.FullName + "#" + index;
			}
			var go = reference as GameObject;
			return go != null ? PathOf(go.transform) : null;
		}

		internal static UnityEngine.Object Find(string identity)
		{
			if (identity == null)
			{
				return null;
			}
			string[] parts = identity.Split(':');
			int skipped = 0;
			foreach (GameObject go in Resources.FindObjectsOfTypeAll(typeof(GameObject)))
			{
				if (PathOf(go.transform) != parts[0])
				{
					continue;
				}
				// A bare path names the first GameObject found with that path.
				if (parts.Length == 1)
				{
					return go;
				}
				string[] typeAndIndex = parts[1].Split('#');
				var matches = Array.FindAll(go.GetComponents<Component>(), c => c.GetType().FullName == typeAndIndex[0]);
				// Components on earlier objects at the same path are counted off, as IdentityOf
				// counted them on: "#1" after one skipped match picks index 0.
				int index = int.Parse(typeAndIndex[1]) - skipped;
				if (index < matches.Length)
				{
					return matches[index];
				}
				skipped += matches.Length;
			}
			return null;
		}
	}
}
