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

		public static void NotNull(object value)
		{
			NotNull(value, "value is null");
		}

		public static void Now(string message)
		{
			Belviro.Logging.LogError("ASSERT: " + message);
			throw new InvalidOperationException(message);
		}
	}
}
