using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Reference-counted disabling of a game object: inactive while any token from Disable lives, restored after the last.
	/// </summary>
	public class SharedDisableRequest : MonoBehaviour
	{
		private int m_requests;
		private bool m_wasActive;

		public static SharedDisableRequest Get(GameObject go)
		{
			var request = go.GetComponent<SharedDisableRequest>();
			return request != null ? request : go.AddComponent<SharedDisableRequest>();
		}

		public IDisposable Disable(object requester)
		{
			return DisableInternal().MakeDisposable();
		}

		private IEnumerator<object> DisableInternal()
		{
			if (m_requests++ == 0)
			{
				m_wasActive = gameObject.activeSelf;
				gameObject.SetActive(false);
			}

			try
			{
				yield return null;
			}
			finally
			{
				if (--m_requests == 0 && this)
				{
					gameObject.SetActive(m_wasActive);
				}
			}
		}
	}
}
