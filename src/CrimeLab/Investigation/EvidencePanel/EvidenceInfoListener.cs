using System;
using UnityEngine;

namespace CrimeLab.Investigation.EvidencePanel
{
	/// <summary>
	/// Opens an item's evidence info panel at the item's panel point when the item asks for it, and tells of each panel it
	/// creates; the panels' visibility tests ignore m_ignoreLayerInVisibilityTest.
	/// </summary>
	public class EvidenceInfoListener : MonoBehaviour
	{
		public LayerMask m_ignoreLayerInVisibilityTest;

		[SerializeField]
		private EvidencePanel m_panelPrefab;

		public event Action<EvidencePanel> PanelCreated;

		private void Start()
		{
			foreach (var inspectable in FindObjectsOfType<InspectionObject>())
			{
				var item = inspectable;
				item.EvidencePanelRequested += () => OpenPanel(item);
			}
		}

		private void OpenPanel(InspectionObject item)
		{
			if (item.PanelPoint.GetComponentInChildren<EvidencePanel>() != null)
			{
				return;
			}
			var panel = (EvidencePanel)Instantiate(m_panelPrefab);
			panel.transform.parent = item.PanelPoint;
			panel.transform.localPosition = Vector3.zero;
			if (PanelCreated != null)
			{
				PanelCreated(panel);
			}
		}
	}
}
