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
	
		/// <summary>
		/// Use this for initialization.
		/// </summary>
		public void Start()
		{
			m_cameraPoint.RequestActivation += (cmp, b) =>
			{
				Fire();
			};
		}
	}
}
