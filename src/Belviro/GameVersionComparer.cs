using System;
using System.Globalization;

namespace Belviro
{
	/// <summary>
	/// Compares game versions ("1.06", "1.0.2") part by part as numbers; a missing part counts as 0.
	/// </summary>
	public static class GameVersionComparer
	{
		/// <summary>
		/// True if the first version is newer than the second.
		/// </summary>
		public static bool IsCurrentVersionNewer(string first, string second)
		{
			string[] firstParts = first.Split('.');
			string[] secondParts = second.Split('.');
			for (int i = 0; i < Math.Max(firstParts.Length, secondParts.Length); i++)
			{
				int difference = Part(firstParts, i) - Part(secondParts, i);
				if (difference != 0)
				{
					return difference > 0;
				}
			}
			return false;
		}

		private static int Part(string[] parts, int index)
		{
			int value;
			return index < parts.Length && int.TryParse(parts[index], NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
		}
	}
}
