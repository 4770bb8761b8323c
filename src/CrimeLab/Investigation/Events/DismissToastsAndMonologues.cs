// SKELETON(investigation): the global "dismiss toasts and monologues" signal; still needs the static method that raises Dismiss (nothing in src raises it yet).
using System;

namespace CrimeLab.Investigation.Events
{
	public static class DismissToastsAndMonologues
	{
		public static event Action Dismiss;
	}
}
