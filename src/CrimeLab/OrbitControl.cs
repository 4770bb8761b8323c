/*
 * Orbits the camera around a focus point. Setup aims the camera at the point's focus and chooses
 * limits and inverse-axis settings. Then a per-frame coroutine turns input into pitch and yaw,
 * clamps them around the starting angles and places the camera at a fixed distance from the
 * target.
 */
using UnityEngine;
using System.Collections;

namespace CrimeLab
{
	public class OrbitControl : CameraControlScheme
	{
		protected override void SetUp (CameraPointBehaviour point)
		{
			if (point.CameraTransform != null)
			{
				point.CameraTransform.transform.LookAt (point.FocusPoint ());
				SetTarget (point.FocusPoint ());
            	
				base.SetUp (point);
			}

			// This must run before the inverse-axis copy below, which reads the m_cameraSettings
			// that this call assigns.
			SetCameraSettings (point.Settings);

			if(!m_cameraSettings.m_inverseSettings.m_overrideGlobalSettings)
			{
				m_cameraSettings.m_inverseSettings._inverseX = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inverseOrbitX;
				m_cameraSettings.m_inverseSettings._inverseY = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inverseOrbitY;
			}
		}

		protected override void SetCameraSettings (CameraSettings _newSettings)
		{
			base.SetCameraSettings (_newSettings);
			if (_newSettings != null && !_newSettings.m_useDefaults)
			{
				m_cameraSettings = _newSettings;
			}
			else
			{
				// Reached for null input or m_useDefaults; the new settings get limits of 10
				// either way.
				m_cameraSettings = new CameraSettings ();
				m_cameraSettings.horizontalLimits.maxLimit = 10;
				m_cameraSettings.horizontalLimits.minLimit = -10;
				m_cameraSettings.verticalLimits.maxLimit = 10;
				m_cameraSettings.verticalLimits.minLimit = -10;
			}
		}
        protected override bool ClampRotations()
		{	
			// Bounds are offsets from the initial angles, so initPitch 20 with pitchLimits (-10,
			// 10) passes 10 and 30.
			Pitch 	= ClampAngle (Pitch, initPitch, initPitch + pitchLimits.x, initPitch + pitchLimits.y);
			Yaw 	= ClampAngle (Yaw, initYaw, initYaw + yawLimits.x, initYaw + yawLimits.y);

            return true;
        }

		protected override IEnumerator Control()
		{
            Pitch = transform.localEulerAngles.x;
			Yaw = transform.localEulerAngles.y;

			while (enabled)
			{
				//UPDATE WITH PLAYER INPUT
				UpdateDragValues ();
				SetAngles ();
				ClampRotations ();

				m_currentRotation = Quaternion.Euler (Pitch, Yaw, 0);
				// With Pitch 0, Yaw 0, distance 5 and the target at the origin, the camera is
				// placed at (0, 0, -5).
				Vector3 position = m_currentRotation * new Vector3 (0.0f, 0.0f, -_distance) + _target.position;

				transform.rotation = SmoothValues (transform.rotation, m_currentRotation);
				transform.position = SmoothValues (transform.position, position);

				yield return null;
			}
		}
	}
}
