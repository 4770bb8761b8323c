using UnityEngine;

namespace CrimeLab
{
	public class PinchedOutInteraction : Interaction
	{
		private NavigationManager m_navManager;

		private void Start()
		{
			m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
			
			m_navManager.OnTransition += delegate(bool arg1, CameraPointBehaviour arg2) {
				if (arg1)
					Fire();
			};
		}
	}
}
