using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Runs reactions from code.
	/// </summary>
	public static class ReactionDriver
	{
		/// <summary>
		/// Runs the reaction as a coroutine of the host; a missing reaction is skipped.
		/// </summary>
		public static void Fire(this Reaction reaction, MonoBehaviour host)
		{
			if (reaction != null)
			{
				host.StartCoroutine(reaction.React());
			}
		}
	}
}
