using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the Unity player's part. It fills the scene table, loads the boot scene
/// and runs frames until the game has reached the front end.
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "CrimeLab", "example");
		using var services = new Services.GameServer();
		Scenes.Register();
		Application.LoadLevel(Scenes.LoadSystem);

		bool started = PlayerLoop.RunUntil(() => Application.loadedLevelName == Scenes.FrontEnd, 600f);
		Console.WriteLine(started
			? string.Format("Reached {0} after {1:0.0} s of game time.", Scenes.FrontEnd, Time.time)
			: "The front end was not reached.");
		return started ? 0 : 1;
	}
}
