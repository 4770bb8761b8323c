/*
 * On Start, hands this game object to the serialized RuntimeIdentity so it resolves to it, unless
 * that identity is unset or already resolved.
 */
using UnityEngine;

namespace Belviro.Core
{
	public class ClaimRuntimeIdentity : MonoBehaviour
	{
		[SerializeField]
		RuntimeIdentity m_runtimeResolved;

		public RuntimeIdentity RuntimeResolved
		{
            get
            {
                return m_runtimeResolved;
            }
		}
		
		public void Start()
		{
			if(m_runtimeResolved != null &&  !m_runtimeResolved.IsResolved)
			{
				m_runtimeResolved.ReceiveIdentity(gameObject);
			}
		}
	}
}
