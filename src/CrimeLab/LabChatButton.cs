// SKELETON(labchat): a lab chat button (pick up, dialling spinner, advance, hang up): Show and Hide animate it in and out, AwaitClick ends when it is clicked (hiding it after if asked).
using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	public class LabChatButton : MonoBehaviour
	{
		public IEnumerator Show()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public IEnumerator Hide()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public IEnumerator AwaitClick(bool hideAfter)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
