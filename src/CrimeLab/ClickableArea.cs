/*
 * A tappable region in the scene, backed by a ClickableShape on the same object. In play mode,
 * unless the area is marked dumb, Start gets a behaviour of the configured type, registers this
 * area with it, and hooks clicks on an optional remote collider. A remote click flags the area and
 * adds a CameraMovementBlocker to the clicked object; RemoteClickReceivedByNavigation removes that
 * blocker and clears the flag. Hit tests go through the shape, and ApplyBehaviour defers to an
 * assignable delegate.
 */
using UnityEngine;
using System;

namespace CrimeLab
{
	/// <summary>
	/// Runs in the editor too, which is why Start checks Application.isPlaying before creating
	/// behaviours.
	/// </summary>
	[ExecuteInEditMode]
	public class ClickableArea : MonoBehaviour 
	{	
		public static int test;
		
		protected ClickableShape m_clickArea;
		
		[SerializeField]
		bool m_isDumb = false;
	
		[SerializeField]
		Transform m_lookHereIfCantReach;

		[HideInInspector]
		public float m_tapDiscLowerY = 0;
		
		[HideInInspector]
		public float m_tapDiscUpperY = 1;
		
		[HideInInspector]
		public float m_tapRadius = 1;
		
		protected ClickableAreaBehaviour m_behaviour;
	
		[SerializeField]
		protected Collider m_remoteCollider;
		
		GameObject m_clickedCollider;

		public ClickableAreaBehaviour ClickBehaviour
		{
			get { return m_behaviour; }
		}

		void OnDrawGizmos()
		{
			// Looked up on every gizmo draw, so the icon shows whenever a shape is present.
			m_clickArea = GetComponent<ClickableShape>();
			if(m_clickArea)
				Gizmos.DrawIcon(m_clickArea.GetPosition(), "cameraPointIcon.png", false);
		}
		
		[HideInInspector]
		public Vector3 m_tapZonePosition 
		{
	        get 
			{
				// Prefers the explicit look-here transform, then the shape's position, and falls
				// back to the world origin.
				if(m_lookHereIfCantReach != null)
					return m_lookHereIfCantReach.position;
				
				if(m_clickArea)
					return m_clickArea.GetPosition();
				
				return Vector3.zero;
			}
		}
		
		public 	Func<Vector3, bool> m_ApplyBehaviour;
		
		protected virtual void Start()
		{
			test = 0;
			
			m_clickArea = GetComponent<ClickableShape>();
			
			if(!m_isDumb && Application.isPlaying)
			{
				m_behaviour = ClickableAreaBehaviours.GetBehaviour(m_behaveAs, gameObject);
				m_behaviour.RegisterArea(this);
				
				if(m_remoteCollider != null)
					UIEventListener.Get(m_remoteCollider.gameObject).onClick += RemoteClick;
			}
        }
		
		public void AddBehaviourEditor()
		{
			// Removes any existing behaviour first, so the object keeps only the one matching
			// m_behaveAs.
			if(gameObject.GetComponent<ClickableAreaBehaviour>() != null)
				DestroyImmediate(gameObject.GetComponent<ClickableAreaBehaviour>());
			
			m_behaviour = ClickableAreaBehaviours.GetBehaviour(m_behaveAs, gameObject);
		}
		
		public virtual bool isTapInside(Vector3 tapPoint, ref float shortestDistance)
		{
			if(m_clickArea == null)
				return false;
			
			return m_clickArea.IsTapWithinShape(tapPoint, ref shortestDistance);
        }
		
		public void RemoteClickReceivedByNavigation()
		{
			if(m_clickedCollider != null)
			{
				var blocker = m_clickedCollider.GetComponentInChildren<CameraMovementBlocker>();
				// The flag and stored object are cleared only when a blocker is found and
				// destroyed.
				if(blocker)
				{
					Destroy(blocker);
					m_remoteClicked = false;
					m_clickedCollider = null;
				}
			}
		}
		
		protected void RemoteClick(GameObject go)
		{
			// Only the first click adds a blocker; while one exists on the object or its children,
			// further clicks are ignored.
			if(go.GetComponentInChildren<CameraMovementBlocker>() == null)
			{
				go.AddComponent<CameraMovementBlocker>();
				m_remoteClicked = true;
				m_clickedCollider = go;
			}
		}
		
		[HideInInspector]
		public bool m_remoteClicked = false;
		
		[HideInInspector]
		public ClickableAreaBehaviours.EClickableAreaBehaviours m_behaveAs;
		
		public bool ApplyBehaviour(Vector3 tapPoint)
		{
			if(m_ApplyBehaviour != null)
				return m_ApplyBehaviour(tapPoint);
			
			return false;
		}
    }
}
