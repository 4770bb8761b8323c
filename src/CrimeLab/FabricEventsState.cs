/*
 * Remembers which FabricEventsReaction fired last and, when this reaction runs, plays the Restore
 * reaction paired with that trigger. Start subscribes TriggerFired to each non-null Trigger in
 * m_StateGroup. The last sender is saved and loaded as a reference under "trigger", so the pairing
 * survives a capture round trip.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Belviro.SceneCapture;


namespace CrimeLab
{
	public sealed class FabricEventsState : Reaction, IObjectCapture
	{
		[SerializeField]
		State[]					m_StateGroup;					// The various state combinations
		[NonSerialized]
		FabricEventsReaction	m_LastTrigger;

		
		#region Serialization

		void IObjectCapture.OnCaptureLoad(CaptureReader loader, int version)
		{
			m_LastTrigger = loader.LoadReference<FabricEventsReaction>("trigger");
		}
		
		int IObjectCapture.OnCaptureSave(CaptureWriter saver)
		{
			saver.SaveReference<FabricEventsReaction>("trigger", m_LastTrigger);
			return 0;
		}
		#endregion
		
		#region Internals
		
		[Serializable]
		struct State
		{
			public FabricEventsReaction		Trigger;
			public FabricEventsReaction		Restore;
		}


		void Start()
		{
			base.Start();
			foreach (State element in m_StateGroup)
			{
				if (element.Trigger)
					element.Trigger.Triggered += TriggerFired;
			}
		}

		protected override IEnumerator _React()
		{
			// If no pair matches, Find returns a default State whose Restore is null, so nothing
			// plays.
			State state = Array.Find(m_StateGroup, i => m_LastTrigger == i.Trigger);

			if (state.Restore)
				yield return state.Restore.React();
		}

		void TriggerFired(FabricEventsReaction sender)
		{
			// Record the trigger for later use.
			m_LastTrigger = sender;
		}
		#endregion
	}
}
