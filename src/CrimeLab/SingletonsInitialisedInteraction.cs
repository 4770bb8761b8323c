/*
 * Polls once per frame until the singleton manager reports all services ready, then fires once.
 */
using UnityEngine;
using System.Collections;
using Belviro;
using Belviro.Core;

namespace CrimeLab
{
	public class SingletonsInitialisedInteraction : Interaction
	{
		private IEnumerator Start()
		{
			while (!SingletonManager.AllServicesReady())
			{
				yield return null;
			}
			
			Fire ();
		}
	}
}
