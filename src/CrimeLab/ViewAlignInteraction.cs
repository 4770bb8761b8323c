/*
 * Checks once per frame whether a target's forward vector points the same way as a camera's, or
 * the opposite way, within a threshold. When it does, it logs and fires once.
 */
using UnityEngine;
using System.Collections;

namespace CrimeLab
{
	public class ViewAlignInteraction : Interaction
	{
		public enum alignType
		{
			SameDirection = 1,
			OppositeDirection = -1
		}
		
		[SerializeField]
		private Camera m_view;
		[SerializeField]
		private alignType m_alignmentType;
		[Range(0.0001f, 0.5f)][SerializeField]
		private float m_angleThreshold;
		[SerializeField]
		private Transform m_object;
		
		private float dot;
		float m_targetAmount;
		
		
		IEnumerator Start()
		{
			// The camera transform is read once, so swapping m_view after Start has no effect.
			Transform activeTransform = m_view.transform;
					    
			dot = Vector3.Dot(m_object.forward, activeTransform.forward);
			// With SameDirection and a threshold of 0.1 the target is 1 - 0.1 = 0.9. With
			// OppositeDirection it is -1 + 0.1 = -0.9.
			m_targetAmount = (int)m_alignmentType - (m_angleThreshold * (int)m_alignmentType);
			
			bool notAligned = true;
			while (notAligned)
			{
				dot = Vector3.Dot(m_object.forward, activeTransform.forward);
				
				// For the opposite case the target is negative, so alignment means dot falls below
				// it.
				if (m_alignmentType == alignType.OppositeDirection)
					notAligned = (dot >= m_targetAmount);
				else
					notAligned = (dot <= m_targetAmount);
				yield return null;
			}
			Belviro.Logging.Log(string.Format("{0} aligned with {1}", m_object.name, activeTransform.name));
			Fire();
			yield return null;
		}
	}
}
