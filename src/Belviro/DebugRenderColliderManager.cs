/*
 * Turning ShouldRenderColliders on starts a coroutine that, every three seconds, gives each active
 * collider's GameObject a DebugRenderCollider and calls Init on it. Turning it off stops the
 * coroutine and destroys every DebugRenderCollider found, inactive ones included. Initialisation
 * waits one frame, then marks the singleton ready.
 */
using Belviro.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belviro
{
	public class DebugRenderColliderManager : SingletonBehaviour
	{
		public Color LineColor = new Color(0.0f, 1.0f, 0.4f, 0.74f);

		private bool m_shouldRenderColliders;
		public bool ShouldRenderColliders
		{
			get
			{
				return m_shouldRenderColliders;
			}
			set
			{
				m_shouldRenderColliders = value;
				if (m_shouldRenderColliders)
				{
					// Started by name because StopCoroutine with a string only stops coroutines
					// that were started with the same string.
					StartCoroutine("CheckSceneCoroutine");
				}
				else
				{
					StopCoroutine("CheckSceneCoroutine");
					foreach (DebugRenderCollider drc in Resources.FindObjectsOfTypeAll(typeof(DebugRenderCollider)))
					{
						Destroy(drc);
					}
				}
			}
		}

		public override System.Collections.IEnumerator CoroutineInitialise()
		{
			yield return null;
			IsReady = true;
        }

		private IEnumerator CheckSceneCoroutine()
		{
			while ( true )
			{
				yield return new WaitForSeconds( 3 );
				CheckScene();
			}
		}
		private void CheckScene()
		{
			if(!m_shouldRenderColliders)
			{
				return;
			}

			Collider[] colliders = UnityEngine.Object.FindObjectsOfType<Collider>();
			foreach(Collider collider in colliders)
			{
				if(collider == null)
				{
					continue;
				}

				DebugRenderCollider drc = collider.gameObject.GetComponent< DebugRenderCollider>();
				if(drc == null)
				{
					drc = collider.gameObject.AddComponent<DebugRenderCollider>();
				}
				// Init runs on every pass, for new and existing components alike.
				drc.Init();
			}
		}
	}
}
