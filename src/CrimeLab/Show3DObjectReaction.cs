// SKELETON(inventory): a reaction that shows a 3D object (a monologue) through the _3DObjectManager and completes when it is dismissed.
using System.Collections;

namespace CrimeLab
{
	public class Show3DObjectReaction : Reaction
	{
		protected override IEnumerator _React()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
