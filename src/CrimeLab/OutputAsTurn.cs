// SKELETON(inventory): turns its object about an axis by the Movable's delta times the multiplier (optionally only while the relied-on input is sending).
namespace CrimeLab
{
	public class OutputAsTurn : LinearOutput
	{
		protected override void DoOutput(Movable m, float delta)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
