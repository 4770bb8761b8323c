/*
 * Base for tap-target shapes; its hit test, position and editor drawing do nothing here and are
 * meant to be overridden. Start adds the shape to its own included list when that list exists.
 * When a follow transform is set, Start also runs a coroutine that each frame shifts m_position by
 * however far that transform moved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab
{
	[System.Serializable]
	public abstract class ClickableShape : MonoBehaviour
	{
		[SerializeField]
		protected Transform m_followThisObject;

		[SerializeField]
		protected List<ClickableShape> m_includedShapes;

		[SerializeField]
		protected Transform m_lookAtThisOnExit;

		public Vector3 m_position;
		Vector3 m_followedObjectPreviousPosition;
		
		void Start()
		{
			// A null list stays null and the shape is not added to it.
			if(m_includedShapes != null)
			{
				if(!m_includedShapes.Contains(this))
					m_includedShapes.Add(this);
			}
			
			if(m_followThisObject)
				m_followedObjectPreviousPosition = m_followThisObject.transform.position;

			if(m_followThisObject != null)
				StartCoroutine(UpdatePositionCoroutine());
		}

		public virtual bool IsTapWithinShape(Vector3 tapPoint, ref float shortestDistance)
        {
	        return false;
        }
		
		public virtual void EditorDrawShape()
		{
			
		}

		public virtual Vector3 GetPosition()
		{
			return Vector3.zero;
		}

		IEnumerator UpdatePositionCoroutine()
		{
			while(true)
			{
				yield return null;
				// Unity compares vectors approximately, so very small moves are skipped and add up
				// until one frame's move exceeds the tolerance.
				if(m_followedObjectPreviousPosition != m_followThisObject.transform.position)
				{
					// Direction times distance is the raw displacement: a move from (0,0,0) to
					// (3,4,0) adds (3,4,0).
					Vector3 direction = (m_followThisObject.transform.position - m_followedObjectPreviousPosition).normalized;
					float distance = Vector3.Distance(m_followedObjectPreviousPosition, m_followThisObject.transform.position);
	
					m_position = m_position + direction * distance;
						
					m_followedObjectPreviousPosition = m_followThisObject.transform.position;
				}
			}
		}
	}
}
