// SKELETON(inventory): an input filter that snaps its Movable to one of a number of positions (or always to one), optionally overriding the drag, moving at a speed or over a time in steps.
namespace CrimeLab
{
	public class PositionSnapInputFilter : LinearInputFilter
	{
		public void MutateValues(int numSnapPositions, int alwaysSnapTo, bool overrideDrag, float usingSpeed, float usingTime, float stepAmount)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
