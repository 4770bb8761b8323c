using System;
using Belviro.Localisation;
using UnityEngine;

namespace CrimeLab.Tutorial
{
	/// <summary>
	/// The tutorial message box: shows a message's text and its NEXT or DONE button, and goes when that is pressed.
	/// </summary>
	public class TutorialMessage : MonoBehaviour
	{
		[SerializeField]
		private UILabel m_text;
		[SerializeField]
		private UIButton m_button;
		[SerializeField]
		private UILabel m_buttonText;

		public void Show(ScriptedMessage message, Action dismissed)
		{
			NGUILocaliser.Get(m_text).SetNamedTextKey(message.Text);
			m_buttonText.text = message.ContinuationMode.ToString();
			m_button.onClick.Add(new EventDelegate(() =>
			{
				Destroy(gameObject);
				dismissed();
			}));
		}
	}
}
