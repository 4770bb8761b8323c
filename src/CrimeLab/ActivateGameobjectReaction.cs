using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Activates (or deactivates) a game object.
	/// </summary>
	public class ActivateGameobjectReaction : Reaction
	{
		[SerializeField]
		private GameObject m_object;
		[SerializeField]
		private bool m_activate = true;

		protected override IEnumerator _React()
		{
			m_object.SetActive(m_activate);
			yield break;
		}
	}
}
