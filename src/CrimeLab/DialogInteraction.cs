using System;
using System.Linq;

using Belviro;

namespace CrimeLab
{
	/// <summary>
	/// This class provides methods to trigger a response from an interaction behaviour when a dialog is trigger
	/// </summary>
	public class DialogInteraction : Interaction
	{
		[UnityEngine.SerializeField]
		private CrimeLab.Dialog.Dialog m_dialog;
		
		private System.Action m_action;

		/// <summary>
		/// Initialize
		/// </summary>
		private void Start()
		{
			m_action = () => { Fire(); };
			m_dialog.Viewing += m_action;
		}

		/// <summary>
		/// Disposal of method stuff
		/// </summary>
		public void OnDestroy()
		{
			m_dialog.Viewing -= m_action;
		}
		
	}
}
