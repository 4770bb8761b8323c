using UnityEngine;


namespace CrimeLab
{
	/// <summary>
	/// This method triggers an interaction when activation of the camera point is requested.
	/// </summary>
	public class CameraPointRequestInteraction : Interaction
	{
		/// <summary>
		/// The camera point to listen to for activation requests.
		/// </summary>
		[SerializeField]
		private CameraPoint m_cameraPoint;

		private System.Action<CameraPoint, bool> m_requested;
	
		/// <summary>
		/// Use this for initialization.
		/// </summary>
		public void Start()
		{
			// Both arguments are ignored, so every activation request fires. The stored delegate
			// lets OnDestroy remove exactly this handler.
			m_requested = (cmp, b) =>
			{
				Fire();
			};
			m_cameraPoint.RequestActivation += m_requested;
		}

		private void OnDestroy()
		{
			if (m_cameraPoint != null)
				m_cameraPoint.RequestActivation -= m_requested;
		}
	}
}
