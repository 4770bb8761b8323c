using System;

namespace CrimeLab.Investigation.Events
{
	/// <summary>
	/// The global "dismiss toasts and monologues" signal: Raise tells every toast and monologue on screen to go away.
	/// </summary>
	public static class DismissToastsAndMonologues
	{
		public static event Action Dismiss;

		public static void Raise()
		{
			if (Dismiss != null)
			{
				Dismiss();
			}
		}
	}
}
