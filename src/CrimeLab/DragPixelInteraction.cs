using Belviro;
using UnityEngine;


namespace CrimeLab
{
	public class DragPixelInteraction : Interaction
	{
		/// <summary>
		/// Whether to lock the position's x-axis while dragging.
		/// </summary>
		public bool m_lockXAxis = false;
		
		
		/// <summary>
		/// Whether the object is done being dragged. Once done being draggged, will not send any more Interactions.
		/// </summary>
		bool m_completed = false;
		
		
		/// <summary>
		/// What percentage of the screen the object needs to move in order to send an Interaction
		/// </summary>
		public float m_thresholdPercentage = 0.2f;
	
		/// <summary>
		/// -1f means the object is dragged to the right, 1f means it is dragged left.
		/// </summary>
		public float m_dragDirection = 1f;
		
		/// <summary>
		/// Whether to move the object on the Y axis.
		/// </summary>
		public bool m_lockYAxis = true;
		
		
		/// <summary>
		/// Stores how much the object had moved.
		/// </summary>
		Vector2 m_totalMoved = Vector2.zero;
		
		
		
		
		void OnPress(bool pressed)
		{
			if (!pressed) m_totalMoved = Vector2.zero;
		}
		
		
		
		/// <summary>
		/// Accumulates the drag and fires the interaction once the threshold has been passed.
		/// </summary>
		/// <param name="delta"> </param>
		void OnDrag(Vector2 delta)
		{
			if (!enabled) return;
			m_totalMoved += delta; // Update how much this panel has moved
			
			
			// Calculate how much it has moved
			float percentageMoved = 0;
			if(!m_lockXAxis)
				percentageMoved = m_totalMoved.x / Screen.width;
			else if (!m_lockYAxis)
				percentageMoved = m_totalMoved.y / Screen.height;
			

			// Check if the object has been dragged enough to complete an interaction
			if (m_dragDirection == 1f)
			{
				if (percentageMoved > (m_thresholdPercentage * m_dragDirection) && !m_completed)
				{
					m_completed = true;
					this.Fire();
				}
			}	
			else
			{
				if (percentageMoved < (m_thresholdPercentage * m_dragDirection) && !m_completed)
				{
					this.Fire();
					m_completed = true;
				}
			}
				
				
			
		}
		
			
		
	}
}
