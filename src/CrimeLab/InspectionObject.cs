// SKELETON(inspector): a scene object the player can inspect: Start takes the EvidenceInspector from GameSpecificGlobals; HookInteractionTrigger makes its trigger interaction raise EvidencePanelRequested and ask the inspector to show it; it links to its inspector-side EvidenceInspectorObject and the point its info panel hangs at; SwitchLogicTo switches scene/inspection behaviour (overridden by SceneInspectionObject).
using System;
using CrimeLab.Investigation;
using CrimeLab.SceneReaction;
using UnityEngine;

namespace CrimeLab
{
	public abstract class InspectionObject : MonoBehaviour
	{
		protected EvidenceInspector m_evidenceInspector;

		public event Action EvidencePanelRequested;

		public EvidenceInspectorObject EvidenceInspectorObject
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public Transform PanelPoint
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		protected virtual void Start()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected void HookInteractionTrigger()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public virtual void SwitchLogicTo(LogicState state)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
