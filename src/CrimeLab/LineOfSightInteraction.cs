using System.Collections;
using UnityEngine;
using Belviro;
using Belviro.Core;

namespace CrimeLab
{
	/// <summary>
	/// This behaviour fires an interaction once one object has a clear line of sight to another.
	/// </summary>
	public class LineOfSightInteraction : Interaction
	{
		/// <summary>
		/// The identity of the object that has to see the other one.
		/// </summary>
		[SerializeField]
		RuntimeIdentity m_canThis;
    	
		/// <summary>
		/// The identity of the object that has to be seen.
		/// </summary>
		[SerializeField]
		RuntimeIdentity m_seeThis;

		/// <summary>
		/// Whether the interaction has already fired.
		/// </summary>
		private bool m_interacted = false;
		
		/// <summary>
		/// Starts watching the line of sight.
		/// </summary>
		void Start()
		{
			StartCoroutine(WaitForLOS());
		}

		/// <summary>
		/// Waits until both identities are resolved, then checks the line of sight between them
		/// until it is clear.
		/// </summary>
		private IEnumerator WaitForLOS()
		{
			// Waits until both identities have a claimant. The claimants are read once, so a later
			// change of claimant is not followed.
			while (m_canThis.IsResolved == false || m_seeThis.IsResolved == false)
			{
				yield return null;
			}
			
			GameObject source = m_canThis.CurrentClaimant;
			GameObject target = m_seeThis.CurrentClaimant;


			while (m_interacted == false)
			{
				// Yields before each check, so the earliest fire is the frame after both
				// identities resolve.
				yield return null;
				
				// Calculate the direction to the object.
				Vector3 direction = source.transform.position-target.transform.position;
			
				// Setup ray caster.
				Ray ray = new Ray(target.transform.position, direction);
				var hitInfo = new RaycastHit();
				// The ray runs from target toward source and stops at the distance between them.
				// Any collider hit within that distance counts as blocking.
				Physics.Raycast(ray, out hitInfo, direction.magnitude);
				
				/* If there is no hit and the target has no line of sight breaker, then the source can see the target. */
				var hitBreaker = target.GetComponent<DisposableLineOfSightBreaker>();
				// A target carrying DisposableLineOfSightBreaker is never seen while that
				// component remains.
				if (hitInfo.collider == null && hitBreaker == false)
				{
					Fire();
					m_interacted = true;
				}
				else
				{
					bool waitOnlyOneFrame = true;
					float waitTime = 0.5f;

					QualityManager qualityManager = SingletonManager.Get<QualityManager>();
					
					if (qualityManager != null)
					{
						// Lower quality polls less often: quality up to 1 waits a second, up to 3
						// half a second, higher or no QualityManager checks every frame.
						if (qualityManager.Quality <= 1)
						{
							waitTime = 1f;
							waitOnlyOneFrame = false;
						}
						else if (qualityManager.Quality <= 3)
						{
							waitOnlyOneFrame = false;		
						}
					}

					
					if (!waitOnlyOneFrame)
					{
						yield return new WaitForSeconds(waitTime);
					}
				}
			}

			yield return null;
		}
	}
}
