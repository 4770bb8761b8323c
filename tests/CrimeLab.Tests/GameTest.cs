using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Belviro.Core;
using Belviro.Network.Security;
using Belviro.PlayerPrefs;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CrimeLab.Tests
{
	/// <summary>
	/// Each test starts the player afresh, with its own save folder, and records the errors the game logs.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly List<string> Logged = new List<string>();
		protected readonly List<string> Errors = new List<string>();

		/// <summary>
		/// Application, Input and PlayerLoop are shared statics, which is why the assembly turns
		/// off parallel tests. Each test resets them here and gets a fresh save folder.
		/// </summary>
		protected GameTest()
		{
			PlayerLoop.Reset();
			Application.Scenes.Clear();
			// A new folder per test keeps one test's save slots and preferences from being read by
			// the next.
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "CrimeLab.Tests", Guid.NewGuid().ToString("N"));
			Application.RegisterLogCallback((condition, stackTrace, type) =>
			{
				Logged.Add(condition);
				// Every message goes to Logged, but only errors and exceptions go to Errors. Tests
				// that assert Errors is empty still tolerate warnings.
				if (type == LogType.Error || type == LogType.Exception)
				{
					Errors.Add(condition);
				}
			});
		}

		public void Dispose()
		{
			// Clears the loop after the test as well, so nothing it scheduled runs while the next
			// test sets up.
			PlayerLoop.Reset();
		}

		/// <summary>
		/// Adds the scene to the player's table, loads it and runs frames until its objects have started.
		/// </summary>
		protected static void Load(string name, Action build)
		{
			Application.Scenes[name] = build;
			Application.LoadLevel(name);
			// Always exactly two frames, whatever the scene holds. Anything slower must be waited
			// for afterwards with Run or Until.
			PlayerLoop.Step();
			PlayerLoop.Step();
		}

		/// <summary>
		/// Loads a boot scene with the save slots and the services they are kept by (the device id, the preferences with no stores
		/// here), and what else the builder adds; runs frames until the slots are read, and leaves the boot's messages out of the log.
		/// </summary>
		protected void BootSaveSlots(Action build = null)
		{
			Load("Boot", () =>
			{
				Add<DeviceIdManager>("DeviceId");
				Add<PlayerPrefsManager>("PlayerPrefs");
				Add<GameDataStoreManager>("GameDataStore");
				build?.Invoke();
			});
			// Waits at most one loop second for the store. Clearing Logged afterwards means
			// assertions on the log see only the test's own messages.
			PlayerLoop.RunUntil(SingletonManager.IsReady<GameDataStoreManager>, 1f);
			Logged.Clear();
		}

		/// <summary>
		/// Runs frames, a little real time apart so that calls to servers can finish, until the condition holds (twenty seconds
		/// at most).
		/// </summary>
		protected static bool Until(Func<bool> condition)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				// This limit is wall-clock time, not frames. A timeout returns false instead of
				// throwing, so callers must check the result.
				if (clock.Elapsed.TotalSeconds > 20)
				{
					return false;
				}
				// Real time has to pass between frames for work off the player loop to complete.
				Thread.Sleep(1);
				PlayerLoop.Step();
			}
			return true;
		}

		/// <summary>
		/// The boot scene's gesture recognizers and their manager.
		/// </summary>
		protected static GameObject AddGestures()
		{
			var gestures = new GameObject("Gestures");
			gestures.AddComponent<TapRecognizer>();
			gestures.AddComponent<DragRecognizer>();
			gestures.AddComponent<PinchRecognizer>();
			gestures.AddComponent<GestureManager>();
			return gestures;
		}

		protected static T Add<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}

		/// <summary>
		/// The scene camera, 10 units in front of the origin, with NGUI's event system on it.
		/// </summary>
		protected static Camera AddCamera()
		{
			var camera = Add<Camera>("Main Camera");
			camera.tag = "MainCamera";
			// Looks along +z at the z = 0 plane where AddTarget places its objects.
			camera.transform.position = new Vector3(0f, 0f, -10f);
			camera.gameObject.AddComponent<UICamera>();
			return camera;
		}

		/// <summary>
		/// An object the pointer can hit, at that place in the scene.
		/// </summary>
		protected static GameObject AddTarget(string name, float x, float y)
		{
			var target = Add<BoxCollider>(name).gameObject;
			target.transform.position = new Vector3(x, y, 0f);
			return target;
		}

		/// <summary>
		/// A camera point with its tap zone round the spot and its camera view a little in front of it.
		/// </summary>
		protected static T AddPoint<T>(string name, Transform parent, Vector3 zone, float viewOffset) where T : CameraPointBehaviour
		{
			var go = AddTarget(name, zone.x, zone.y);
			// AddTarget only set x and y; this also gives the point its z.
			go.transform.position = zone;
			go.transform.parent = parent;
			var view = new GameObject(name + " view");
			view.transform.position = zone + new Vector3(0f, 0f, viewOffset);
			view.transform.parent = go.transform;
			var shape = go.AddComponent<ClickableCircleShape>();
			shape.m_position = zone;
			shape.m_radius = 2f;
			shape.m_lowerY = -1f;
			shape.m_upperY = 1f;
			go.AddComponent<ClickableArea>();
			go.AddComponent<CameraPoint>();
			// The view is a child of the point, so moving the point moves the camera spot with it.
			return go.AddComponent<T>().SetField("m_cameraTransformPoint", view);
		}

		protected static Vector2 ScreenPointOf(GameObject go)
		{
			return Camera.main.WorldToScreenPoint(go.transform.position);
		}

		/// <summary>
		/// The host's mouse: moves to the point with the left button down or up, for one frame.
		/// </summary>
		protected static void Mouse(Vector2 position, bool down)
		{
			Input.mousePosition = position;
			Input.SetMouseButton(0, down);
			PlayerLoop.Step();
		}

		protected static void Click(GameObject go)
		{
			// Press and release at the same spot take one frame each, so a click is two frames.
			Mouse(ScreenPointOf(go), true);
			Mouse(ScreenPointOf(go), false);
		}
	}
}
