using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// On the lab chat anchor: runs the reactions set up for the chat opening and for it closing.
	/// </summary>
	public class LabChatEventNotifier : MonoBehaviour
	{
		[SerializeField]
		Reaction[] m_openReactions;

		[SerializeField]
		Reaction[] m_closeReactions;

		public void FireOpenReactions()
		{
			Fire(m_openReactions);
		}

		public void FireCloseReactions()
		{
			Fire(m_closeReactions);
		}

		void Fire(Reaction[] reactions)
		{
			foreach (var reaction in reactions)
			{
				ReactionDriver.Fire(reaction, this);
			}
		}
	}
}
