/*
 * Runs as a reaction: it raises Triggered with itself, then posts each configured audio event
 * against its own game object.
 */
using System;
using System.Collections;
using Fabric;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Posts its audio events to Fabric.
	/// </summary>
	public class FabricEventsReaction : Reaction
	{
		[SerializeField]
		private string[] m_events;

		public event Action<FabricEventsReaction> Triggered;

		protected override IEnumerator _React()
		{
			if (Triggered != null)
			{
				Triggered(this);
			}

			var manager = EventManager.Instance;
			// Without a Fabric manager the events are skipped, though Triggered has already fired.
			if (manager != null)
			{
				foreach (string audioEvent in m_events)
				{
					manager.PostEvent(audioEvent, gameObject);
				}
			}
			yield break;
		}
	}
}
