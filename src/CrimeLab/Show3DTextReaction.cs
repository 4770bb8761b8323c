using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Shows a message as text in the scene for a while.
	/// </summary>
	public class Show3DTextReaction : Reaction
	{
		[SerializeField]
		private UILabel m_label;

		[SerializeField]
		private float m_showTime = 2f;

		private string m_message;

		public void SetMessage(string message)
		{
			m_message = message;
		}

		/// <summary>
		/// Shows the message now, whatever triggers the reaction is wired to.
		/// </summary>
		public void ManualTrigger()
		{
			StartCoroutine(React());
		}

		protected override IEnumerator _React()
		{
			m_label.text = m_message;
			m_label.gameObject.SetActive(true);
			yield return new WaitForSeconds(m_showTime);
			m_label.gameObject.SetActive(false);
		}
	}
}
