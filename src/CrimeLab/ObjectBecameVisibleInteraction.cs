/*
 * Runs an endless coroutine that casts a ray forward from this object each cycle. The ray is
 * filtered by an inspector layer mask, and the coroutine then paces the next cycle according to
 * the current quality setting from the QualityManager singleton.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belviro;
using Belviro.Core;

namespace CrimeLab
{
	public class ObjectBecameVisibleInteraction : Interaction
	{
		[SerializeField]
		private LayerMask m_mask;

		private void Start()
		{
			StartCoroutine(CheckVisibilityCoroutine());
		}

		private IEnumerator CheckVisibilityCoroutine()
		{
			while (true)
			{
				// The yield sits at the top of the loop, so the first raycast happens a frame
				// after Start and every cycle waits at least one frame.
				yield return null;
				
				Ray ray = new Ray(this.transform.position, this.transform.forward);
				RaycastHit hitInfo;
				
				// Raycast in the direction of the view and ignore anything else!
				if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, m_mask.value))
				{
					if (hitInfo.collider.gameObject.layer == 25)
					{

					}
				}
				
				// Only a quality of 2 or 3 turns on the timed wait, which lasts 0.5 s. Higher
				// values, or a missing QualityManager, leave just the one-frame yield.
				bool waitOnlyOneFrame = true;
				float waitTime = 0.5f;
				
				QualityManager qualityManager = SingletonManager.Get<QualityManager>();
				if (qualityManager != null)
				{
					if (qualityManager.Quality <= 1)
					{
						waitTime = 1.0f;
					}
					else if (qualityManager.Quality <= 3)
					{
						waitOnlyOneFrame = false;
					}
				}
				
				if (!waitOnlyOneFrame)
				{
					yield return new WaitForSeconds (waitTime);
				}
			}
		}
	}
}
