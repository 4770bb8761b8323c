/*
 * Checks once per frame whether two transforms' forward vectors point the same way, or opposite
 * ways, within a threshold. When they do, it logs and fires once.
 */
using UnityEngine;
using System.Collections;

namespace CrimeLab
{
	
	public class ObjectAlignInteraction : Interaction
	{
		public enum alignType
		{
			SameDirection = 1,
			OppositeDirection = -1
		}
		
		[SerializeField]
		private alignType m_alignmentType;
		[Range(0.0001f, 0.5f)][SerializeField]
		private float m_angleThreshold;
		[SerializeField]
		private Transform m_object1;
		[SerializeField]
		private Transform m_object2;
		
		private float dot;
		float m_targetAmount;
		
		
		IEnumerator Start()
		{
			dot = Vector3.Dot(m_object1.forward, m_object2.forward);
			// The threshold moves the target toward zero: SameDirection with 0.1 gives 1 - 0.1 =
			// 0.9, and OppositeDirection gives -1 + 0.1 = -0.9.
			m_targetAmount = (int)m_alignmentType - (m_angleThreshold * (int)m_alignmentType);
			
			bool notAligned = true;
			while (notAligned)
			{
				dot = Vector3.Dot(m_object1.forward, m_object2.forward);
				
				// The opposite target is negative, so alignment there means dot drops below it
				// rather than rising above it.
				if (m_alignmentType == alignType.OppositeDirection)
					notAligned = (dot >= m_targetAmount);
				else
					notAligned = (dot <= m_targetAmount);
				yield return null;
			}
			Belviro.Logging.Log(string.Format("{0} aligned with {1}", m_object1.name, m_object2.name));
			Fire();
			yield return null;
		}
	}
}
