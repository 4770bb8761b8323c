/*
 * Relays another interaction: whenever the assigned remote raises Interacted, this one fires too,
 * until destroyed.
 */
using UnityEngine;

namespace CrimeLab
{
	public class ProxyInteraction : Interaction
	{
		[SerializeField]
		private Interaction m_remoteInteraction;
		
		private void Start()
		{
			if (m_remoteInteraction != null)
				m_remoteInteraction.Interacted += Fire;
		}

		private void OnDestroy()
		{
			if (m_remoteInteraction != null)
				m_remoteInteraction.Interacted -= Fire;
		}
	}
}
