// SKELETON(inventory): a LinearInput fed by a Dragger: connecting hooks the dragger (touched/released start and end the input period, drag end, each drag sent as Interpret(drag)); BlockCamera asks the dragger to block camera drags.
namespace CrimeLab
{
	public abstract class DragInterpretation : LinearInput
	{
		protected abstract float Interpret(Dragger.Drag drag);

		protected bool BlockCamera(bool should)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
