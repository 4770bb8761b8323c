/*
 * A camera control scheme that moves the camera sideways and up along its own axes. Init copies
 * the global pan inversion flags unless the point's settings override them, then runs the base
 * setup. Control then loops once per frame while the component is enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab
{
	public class PanControl : CameraControlScheme
	{
		protected override void Start()
		{
			base.Start();
		}
		protected override void Init()
		{
			if(!m_cameraSettings.m_inverseSettings.m_overrideGlobalSettings)
            {
                m_cameraSettings.m_inverseSettings._inverseX = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inversePanX;
                m_cameraSettings.m_inverseSettings._inverseY = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inversePanY;
            }

			base.Init();
		}
		
		protected override IEnumerator Control()
		{
			// Each frame refreshes the drag values and clamps rotations before moving.
			while(enabled)
			{
				UpdateDragValues();
				ClampRotations();
				
				float newX = 0;
				float newY = 0;

				UICamera.currentCamera.ScreenToWorldPoint(m_dragDelta);
				
				// Flips the sign of each axis's step when that axis is inverted.
				newX *= (m_cameraSettings.m_inverseSettings._inverseX) ? -1:1;
				newY *= (m_cameraSettings.m_inverseSettings._inverseY) ? -1:1;

				transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.right, newX);
				transform.position = Vector3.MoveTowards(transform.position, transform.position + transform.up, newY);
				
				yield return null;
			}
		}
	}
}
