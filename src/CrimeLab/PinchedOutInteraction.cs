/*
 * Fires this interaction on every navigation transition whose pinchedOut flag is true.
 */
using UnityEngine;

namespace CrimeLab
{
	public class PinchedOutInteraction : Interaction
	{
		private NavigationManager m_navManager;

		private void Start()
		{
			m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
			
			// The target camera point is ignored.
			m_navManager.OnTransition += delegate(bool pinchedOut, CameraPointBehaviour point) {
				if (pinchedOut)
					Fire();
			};
		}
	}
}
