// SKELETON(investigation): creates the evidence info panel for an item and raises PanelCreated with it; m_ignoreLayerInVisibilityTest is the layer the panel visibility raycasts ignore.
using System;
using UnityEngine;

namespace CrimeLab.Investigation.EvidencePanel
{
	public class EvidenceInfoListener : MonoBehaviour
	{
		public LayerMask m_ignoreLayerInVisibilityTest;

		public event Action<EvidencePanel> PanelCreated;
	}
}
