// SKELETON(inventory): moves its object along an axis by the Movable's delta times the multiplier (optionally only while the relied-on input is sending).
namespace CrimeLab
{
	public class OutputAsSlide : LinearOutput
	{
		protected override void DoOutput(Movable m, float delta)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
