using UnityEngine;

namespace CrimeLab.SceneReaction
{
	/// <summary>
	/// An object inspected in place: inspecting it turns on its EvidenceInspectorObject and turns off its scene behaviour.
	/// </summary>
	public class SceneInspectionObject : InspectionObject
	{
		[SerializeField]
		private GameObject[] m_sceneLogic;

		protected override void Start()
		{
			base.Start();
			HookInteractionTrigger();
		}

		public override void SwitchLogicTo(LogicState state)
		{
			EvidenceInspectorObject.gameObject.SetActive(state == LogicState.Inspection);
			foreach (GameObject logic in m_sceneLogic)
			{
				logic.SetActive(state == LogicState.Scene);
			}
		}
	}
}
