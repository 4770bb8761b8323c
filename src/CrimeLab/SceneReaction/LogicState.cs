// Which behaviour an inspected scene object runs: its scene behaviour or its inspection behaviour.
namespace CrimeLab.SceneReaction
{
	public enum LogicState
	{
		Scene,
		Inspection,
	}
}
