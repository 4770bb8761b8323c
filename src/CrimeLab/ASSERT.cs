using System;

namespace CrimeLab
{
	/// <summary>
	/// Checks that fail loudly: the failure is logged as an error and thrown.
	/// </summary>
	public static class ASSERT
	{
		public static void True(bool condition, string message)
		{
			if (!condition)
			{
				Now(message);
			}
		}

		public static void NotNull(object value, string message)
		{
			if (value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null))
			{
				Now(message);
			}
		}

		// SKELETON(framework): the one-argument form LabChatExchangeView uses: fails (logged and thrown) when the value is null or a destroyed object.
		public static void NotNull(object value)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public static void Now(string message)
		{
			Belviro.Logging.LogError("ASSERT: " + message);
			throw new InvalidOperationException(message);
		}
	}
}
