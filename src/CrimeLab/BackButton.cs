// SKELETON(labchat): the hardware Back key: a stack of handlers where the top one handles a press; PushHandler pushes one and disposing the result pops it.
using System;
using UnityEngine;

namespace CrimeLab
{
	public class BackButton : MonoBehaviour
	{
		public static IDisposable PushHandler(Action onBack)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
