using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// A lab chat button (pick up, dialling spinner, advance, hang up): shown and hidden with its object, and clicked through
	/// its collider.
	/// </summary>
	public class LabChatButton : MonoBehaviour
	{
		bool m_clicked;

		public IEnumerator Show()
		{
			gameObject.SetActive(true);
			yield break;
		}

		public IEnumerator Hide()
		{
			gameObject.SetActive(false);
			yield break;
		}

		public IEnumerator AwaitClick(bool hideAfter)
		{
			m_clicked = false;
			while (!m_clicked)
			{
				yield return null;
			}
			if (hideAfter)
			{
				yield return Hide();
			}
		}

		void OnClick()
		{
			m_clicked = true;
		}
	}
}
