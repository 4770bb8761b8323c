using System;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// This method triggers an interaction when the camera begins to travel to a specified camera point.
	/// </summary>
	public class CameraPointInteraction : Interaction
	{
	
		/// <summary>
		/// The camera point to listen to for camera travel.
		/// </summary>
		[SerializeField]
		private CameraPointBehaviour m_cameraPoint;
		
		/// <summary>
		/// Fires the interaction when the camera begins to travel, but not necessarily arrives.
		/// </summary>
		private System.Action travelDelegate;
		
		public void Start()
		{
			if (m_cameraPoint == null)
			{
				Belviro.Logging.LogWarning("No Camera point behaviour specified " + name);
				return;
			}
			
			travelDelegate = () => 
			{
				Fire();
			};

			m_cameraPoint.m_OnTravel += travelDelegate;
		}

		protected void OnDestroy()
		{
			if (m_cameraPoint != null)
			{
				m_cameraPoint.m_OnTravel -= travelDelegate;
			}
		}
	}
}
