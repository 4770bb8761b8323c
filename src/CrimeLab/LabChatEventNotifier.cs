// SKELETON(labchat): on the lab chat anchor: fires, through ReactionDriver, the reactions set up for the chat opening and for it closing.
using UnityEngine;

namespace CrimeLab
{
	public class LabChatEventNotifier : MonoBehaviour
	{
		public void FireOpenReactions()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void FireCloseReactions()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
