// SKELETON(investigation): reference-counted disabling of a game object (a widget or button): it stays disabled while any token from Disable is alive and comes back when the last is disposed; Get gets or adds it.
using System;
using UnityEngine;

namespace CrimeLab
{
	public class SharedDisableRequest : MonoBehaviour
	{
		public static SharedDisableRequest Get(GameObject go)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public IDisposable Disable(object requester)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
