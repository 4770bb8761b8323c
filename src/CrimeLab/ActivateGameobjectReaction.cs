// SKELETON(inventory): a reaction that activates (or deactivates) a game object; only named as a field type by MovableEditorTool.
using System.Collections;

namespace CrimeLab
{
	public class ActivateGameobjectReaction : Reaction
	{
		protected override IEnumerator _React()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
