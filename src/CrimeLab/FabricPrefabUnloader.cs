/*
 * Holds queued unload actions until no pooled audio source has a clip, then runs them once and
 * clears the queue.
 */
using System;
using Fabric;
using UnityEngine;

namespace CrimeLab
{
	public class FabricPrefabUnloader : MonoBehaviour
	{
		public Action UnloadActions;

		void Update()
		{
			if (UnloadActions != null && !AnySourcesActive())
			{
				UnloadActions();
				UnloadActions = null;
			}
		}

		bool AnySourcesActive()
		{
			foreach (AudioSource source in AudioSourcePool.Instance.AllocatedList)
			{
				if (source.clip != null)
					return true;
			}
			return false;
		}
	}
}
