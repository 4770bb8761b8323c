using UnityEngine;

namespace CrimeLab.FrontEnd
{
	/// <summary>
	/// The reset-game screen: its confirm button empties the current save slot, as the slot's Delete button does, and closes.
	/// </summary>
	public class ResetGameScreen : MenuScreenLogic
	{
		[SerializeField] private UIButton	m_confirmButton;

		protected override void Start()
		{
			base.Start();

			m_confirmButton.onClick.Add(new EventDelegate(() => { m_dataManager.CurrentSlot.Delete(); Close(); }));
		}
	}
}
