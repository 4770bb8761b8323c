// SKELETON(inspector): the inspect-in-place variant of InspectionObject: SwitchLogicTo switches the real scene object between its scene behaviour and its inspection behaviour.
namespace CrimeLab.SceneReaction
{
	public class SceneInspectionObject : InspectionObject
	{
		public override void SwitchLogicTo(LogicState state)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
