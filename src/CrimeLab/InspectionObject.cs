using System;
using CrimeLab.Investigation;
using CrimeLab.SceneReaction;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A scene object the player can inspect, with its inspector-side object and info panel point; its trigger requests the panel.
	/// </summary>
	public abstract class InspectionObject : MonoBehaviour
	{
		[SerializeField]
		private EvidenceInspectorObject m_evidenceInspectorObject;

		[SerializeField]
		private Transform m_panelPoint;

		[SerializeField]
		private Interaction m_trigger;

		protected EvidenceInspector m_evidenceInspector;

		public event Action EvidencePanelRequested;

		public EvidenceInspectorObject EvidenceInspectorObject
		{
			get { return m_evidenceInspectorObject; }
		}

		public Transform PanelPoint
		{
			get { return m_panelPoint; }
		}

		protected virtual void Start()
		{
			m_evidenceInspector = GameSpecificGlobals.GameGlobals.m_evidenceInspector;
		}

		protected void HookInteractionTrigger()
		{
			m_trigger.Interacted += () =>
			{
				if (EvidencePanelRequested != null)
				{
					EvidencePanelRequested();
				}
			};
		}

		/// <summary>
		/// Switches the object between its scene behaviour and its inspection behaviour; only an object inspected in place has both.
		/// </summary>
		public virtual void SwitchLogicTo(LogicState state)
		{
		}
	}
}
