/*
 * A camera control scheme that moves the camera along its right and forward axes. Start copies the
 * global pan inversion flags unless the point overrides them, and then runs the base start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab
{
	public class ZoomPanControl :  CameraControlScheme
	{
		protected override void Start()
		{
			// The pan flags, not separate zoom flags, are used for both axes.
			if(!m_cameraSettings.m_inverseSettings.m_overrideGlobalSettings)
            {
                m_cameraSettings.m_inverseSettings._inverseX = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inversePanX;
                m_cameraSettings.m_inverseSettings._inverseY = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inversePanY;
            }
			base.Start();
		}
		protected override IEnumerator Control()
		{
			// Each frame refreshes the drag values and clamps rotations, then moves by newX along
			// right and by newY along forward.
			while(enabled)
			{
				UpdateDragValues();

				ClampRotations();
				
				float newY = 0;
				float newX = 0;

				transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.right, newX);
				transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.forward, newY);

				yield return null;
			}
		}
	}
}
