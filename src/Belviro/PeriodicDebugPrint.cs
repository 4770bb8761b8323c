/*
 * Declares an empty class with only a parameterless constructor.
 */
using UnityEngine;

namespace Belviro
{
	public class PeriodicDebugPrint
	{
		public PeriodicDebugPrint()
		{
		}
	}
}
