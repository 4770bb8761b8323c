using System;
using UnityEngine;

namespace CrimeLab.Investigation.EvidencePanel
{
	/// <summary>
	/// The source of the items' evidence info panels: PanelCreated tells of each; their visibility tests ignore m_ignoreLayerInVisibilityTest.
	/// </summary>
	public class EvidenceInfoListener : MonoBehaviour
	{
		public LayerMask m_ignoreLayerInVisibilityTest;

		public event Action<EvidencePanel> PanelCreated;
	}
}
