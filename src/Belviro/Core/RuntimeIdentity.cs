using System;
using UnityEngine;

namespace Belviro.Core
{
	/// <summary>
	/// A named identity that a scene object claims at run time (ClaimRuntimeIdentity) and that others resolve to that object.
	/// </summary>
	public class RuntimeIdentity : ScriptableObject
	{
		private GameObject m_claimant;
		private Action<GameObject> m_waiting;

		public bool IsResolved
		{
			get { return m_claimant != null; }
		}

		public GameObject CurrentClaimant
		{
			get { return IsResolved ? m_claimant : null; }
		}

		/// <summary>
		/// The object claims this identity; those waiting for it are called. The identity is freed when the object is destroyed.
		/// </summary>
		public void ReceiveIdentity(GameObject go)
		{
			m_claimant = go;
			ComponentEvents.Get(go).Destroyed += () =>
			{
				if (m_claimant == go)
				{
					m_claimant = null;
				}
			};

			var waiting = m_waiting;
			m_waiting = null;
			if (waiting != null)
			{
				waiting(go);
			}
		}

		/// <summary>
		/// Calls back with the claimant now if there is one, else once it claims the identity.
		/// </summary>
		public void WhenResolved(Action<GameObject> callback)
		{
			if (IsResolved)
			{
				callback(m_claimant);
			}
			else
			{
				m_waiting += callback;
			}
		}

		public static void WhenResolved(RuntimeIdentity identity, Action<GameObject> callback)
		{
			if (identity != null)
			{
				identity.WhenResolved(callback);
			}
		}
	}
}
