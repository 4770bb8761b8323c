/*
 * Waits a set number of seconds by adding each frame's delta time until the total reaches the
 * period. A period of zero or less finishes at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab
{   
	
	public class TimeoutReaction : Reaction
	{
		[SerializeField]
		public float m_time = 2; // seconds
		
		protected override IEnumerator _React()
		{
			return Wait(m_time);
		}

		public static IEnumerator Wait( float period )
		{
			for ( float t = 0; t < period; t += Time.deltaTime )
			{
				yield return null;
			}
		}
	}
}
