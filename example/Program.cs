using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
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

		// The player runs its frames in real time.
		var clock = Stopwatch.StartNew();
		while (Application.loadedLevelName != Scenes.FrontEnd && Time.time < 60f)
		{
			PlayerLoop.Step();
			Thread.Sleep(Math.Max(0, (int)(Time.time * 1000f - clock.ElapsedMilliseconds)));
		}

		bool started = Application.loadedLevelName == Scenes.FrontEnd;
		Console.WriteLine(started
			? string.Format("Reached {0} after {1:0.0} s of game time.", Scenes.FrontEnd, Time.time)
			: "The front end was not reached.");
		return started ? 0 : 1;
	}
}
