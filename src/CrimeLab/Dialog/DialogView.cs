using System.Collections;
using Belviro.Localisation;
using UnityEngine;

namespace CrimeLab.Dialog
{
	/// <summary>
	/// Where dialogs are shown: a panel with the speaker's name and the line, one line per click on the panel.
	/// </summary>
	public class DialogView : MonoBehaviour
	{
		[SerializeField]
		GameObject m_panel;

		[SerializeField]
		UILabel m_name;

		[SerializeField]
		UILabel m_line;

		bool m_clicked;

		void Awake()
		{
			UIEventListener.Get(m_panel).onClick += go => m_clicked = true;
		}

		public IEnumerator Show(Dialog dialog)
		{
			m_panel.SetActive(true);
			dialog.NotifyViewing();
			foreach (var line in dialog.Lines)
			{
				NGUILocaliser.Get(m_name).SetNamedTextKey(line.m_participant.m_name);
				NGUILocaliser.Get(m_line).SetNamedTextKey(line.m_text);
				m_clicked = false;
				while (!m_clicked)
				{
					yield return null;
				}
			}
			m_panel.SetActive(false);
		}
	}
}
