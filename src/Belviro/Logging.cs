using UnityEngine;

namespace Belviro
{
	/// <summary>
	/// The game's log: forwards to the engine's log. Safe to call from worker threads.
	/// </summary>
	public static class Logging
	{
		public static void Log(object message)
		{
			Debug.Log(message);
		}

		public static void Log(string message, Object context)
		{
			Debug.Log(message, context);
		}

		public static void LogWarning(string message)
		{
			Debug.LogWarning(message);
		}

		public static void LogWarning(string message, Object context)
		{
			Debug.LogWarning(message, context);
		}

		public static void LogError(string message)
		{
			Debug.LogError(message);
		}

		public static void LogError(string message, Object context)
		{
			Debug.LogError(message, context);
		}

		public static void LogException(System.Exception exception)
		{
			Debug.LogException(exception);
		}
	}
}
