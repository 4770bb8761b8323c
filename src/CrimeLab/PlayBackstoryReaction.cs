/*
 * Spawns a copy of the backstory sequence under a parent found through a runtime identity. It
 * waits until the copy raises its completed event, then one more frame.
 */
using UnityEngine;
using System.Collections;
using Belviro;
using Belviro.Core;
using Fabric;

namespace CrimeLab
{
	public class PlayBackstoryReaction : Reaction
	{
		
		[SerializeField]
		BackstorySequence m_sequence;
		
		[SerializeField]
		RuntimeIdentity m_sequenceParent;
		Transform m_parent;
		
		void Start()
		{
			base.Start();
			
			// m_parent stays null until the identity resolves, so firing before then spawns the
			// sequence at root level.
			m_sequenceParent.WhenResolved( (GameObject go) => {
				m_parent = go.transform;
			});
		}
		
		protected override IEnumerator _React()
		{
			
			BackstorySequence bStory = Instantiate ( m_sequence ) as BackstorySequence;
			bStory.transform.parent = m_parent;
			bStory.transform.position = Vector3.zero;
			bStory.transform.localPosition = Vector3.zero;
			bStory.transform.localScale = Vector3.one;
			
			bool completed = false;
			
			bStory.BackstoryCompleted += () => {
				completed = true;
			};
			
			while (!completed)
				yield return null;
			
			yield return null;
		}
	}
}
