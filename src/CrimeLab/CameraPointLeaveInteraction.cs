using System;
using System.Linq;

namespace CrimeLab
{
	/// <summary>
	/// This method triggers an interaction when the camera leaves the specified camera point.
	/// </summary>
	public class CameraPointLeaveInteraction : Interaction
	{

		/// <summary>
		/// The camera point to listen to for camera departure.
		/// </summary>
		[UnityEngine.SerializeField]
		private CameraPointBehaviour m_cameraPoint;
		
		/// <summary>
		/// Fires the interaction when the camera leaves away from the point.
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

			m_cameraPoint.m_OnLeave += travelDelegate;
		}

		protected void OnDestroy()
		{
			if (m_cameraPoint != null)
			{
				m_cameraPoint.m_OnLeave -= travelDelegate;
			}
		}
	
	}
}
