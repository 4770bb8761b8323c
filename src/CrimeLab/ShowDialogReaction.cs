// SKELETON(labchat): a reaction that shows the dialog set with setDialog (raising its Viewing) until the player dismisses it.
using System.Collections;

namespace CrimeLab
{
	public class ShowDialogReaction : Reaction
	{
		public void setDialog(Dialog.Dialog dialog)
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected override IEnumerator _React()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
