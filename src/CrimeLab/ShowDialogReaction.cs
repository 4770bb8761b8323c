using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Shows its dialog in the scene's dialog view until the player has clicked through its lines.
	/// </summary>
	public class ShowDialogReaction : Reaction
	{
		[SerializeField]
		Dialog.Dialog m_dialog;

		public void setDialog(Dialog.Dialog dialog)
		{
			m_dialog = dialog;
		}

		protected override IEnumerator _React()
		{
			return FindObjectOfType<Dialog.DialogView>().Show(m_dialog);
		}
	}
}
