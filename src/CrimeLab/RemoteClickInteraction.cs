/*
 * Passes an inspector-assigned collider to the base click setup at Start.
 */
using UnityEngine;

namespace CrimeLab
{
	public class RemoteClickInteraction : ClickInteractionBase
	{
		[SerializeField]
		private Collider m_target;
		
		private void Start()
		{
			SetupCollider(m_target);
		}
	}
}
