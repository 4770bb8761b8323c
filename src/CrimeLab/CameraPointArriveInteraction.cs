using System;

namespace CrimeLab
{
	/// <summary>
	/// This method triggers an interaction when the camera arrives at the specified camera point.
	/// </summary>
	public class CameraPointArriveInteraction : Interaction
	{

		/// <summary>
		/// The camera point to listen to for camera arrival.
		/// </summary>
		[UnityEngine.SerializeField]
		private CameraPointBehaviour m_cameraPoint;
		
		/// <summary>
		/// Fires the interaction when the camera arrives at the point.
		/// </summary>
		private System.Action travelDelegate;
		
		public void Start()
		{
			if (m_cameraPoint == null)
				return;

			travelDelegate = () => 
			{
				Fire();
			};

			m_cameraPoint.m_OnArrive += travelDelegate;
		}

		protected void OnDestroy()
		{
			if (m_cameraPoint != null)
			{
				m_cameraPoint.m_OnArrive -= travelDelegate;
			}
		}
	}
}
