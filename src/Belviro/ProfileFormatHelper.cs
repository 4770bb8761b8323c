/*
 * Formats a byte length as a labelled whole-number size in B, KB, MB or GB, optionally with a
 * count; zero or negative lengths print as 0B.
 */
using UnityEngine;

namespace Belviro
{
	public static class ProfileFormatHelper
	{
		public static readonly string[] ByteSuffix = new string[] { "B", "KB", "MB", "GB" };

		public static string Format(string name, int count, int length)
		{
			if (length > 0)
			{
				// The power of 1024 picks the suffix and the quotient is floored, e.g. 1536 gives
				// log 1 and human 1, so "name(count) = 1KB".
				int log = Mathf.FloorToInt(Mathf.Log(length, 1024));
				int human = Mathf.FloorToInt(length / Mathf.Pow(1024, log));
				return string.Format("{0}({1}) = {2}{3}", name, count, human, ByteSuffix[log]);
			}
			return string.Format("{0}(0) = 0B", name);
		}

		public static string Format(string name, int length)
		{
			if (length > 0)
			{
				int log = Mathf.FloorToInt(Mathf.Log(length, 1024));
				int human = Mathf.FloorToInt(length / Mathf.Pow(1024, log));
				return string.Format("{0} = {1}{2}", name, human, ByteSuffix[log]);
			}
			return string.Format("{0} = 0B", name);
		}
	}
}
