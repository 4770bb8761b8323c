using System;
using System.Collections.Generic;
using System.IO;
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

		protected GameTest()
		{
			PlayerLoop.Reset();
			Application.Scenes.Clear();
			Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "CrimeLab.Tests", Guid.NewGuid().ToString("N"));
			Application.RegisterLogCallback((condition, stackTrace, type) =>
			{
				Logged.Add(condition);
				if (type == LogType.Error || type == LogType.Exception)
				{
					Errors.Add(condition);
				}
			});
		}

		public void Dispose()
		{
			PlayerLoop.Reset();
		}

		/// <summary>
		/// Adds the scene to the player's table, loads it and runs frames until its objects have started.
		/// </summary>
		protected static void Load(string name, Action build)
		{
			Application.Scenes[name] = build;
			Application.LoadLevel(name);
			PlayerLoop.Step();
			PlayerLoop.Step();
		}

		protected static T Add<T>(string name) where T : Component
		{
			return new GameObject(name).AddComponent<T>();
		}
	}
}
