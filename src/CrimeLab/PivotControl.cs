/*
 * A camera control scheme that rotates the camera in place from drag input. SetUp applies the
 * point's settings, or wide default limits, and takes the global pivot inversion flags unless the
 * point overrides them. Control records the starting yaw, then each frame updates the drag values
 * and angles, clamps pitch to the vertical limits and yaw to a range around the starting yaw, and
 * eases the rotation toward the target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace CrimeLab
{
	public class PivotControl : CameraControlScheme 
	{
	    /// <summary>
	    /// Yaw when Control starts; the yaw limits are applied as offsets from it.
	    /// </summary>
	    float m_inYaw;
		
		protected override void SetUp(CameraPointBehaviour point)
		{
            // Base setup runs only when the point has a camera transform; settings are applied
            // either way.
            if (point.CameraTransform != null)
            {
                base.SetUp(point);
            }
            SetCameraSettings(point.Settings);
			
			if(!m_cameraSettings.m_inverseSettings.m_overrideGlobalSettings)
            {
                m_cameraSettings.m_inverseSettings._inverseX = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inversePivotX;
                m_cameraSettings.m_inverseSettings._inverseY = GameSpecificGlobals.GameGlobals.m_cameraManager.m_globalControls.inversePivotY;
            }
		}
	    protected override void SetCameraSettings(CameraSettings _newSettings)
		{
			base.SetCameraSettings(_newSettings);
	        // Custom settings are used only when m_useDefaults is false; otherwise fresh settings
	        // with ±70 vertical limits apply, so a pitch of 80 clamps to 70.
	        if (_newSettings != null && !_newSettings.m_useDefaults)
	            m_cameraSettings = _newSettings;
	        else
	        {
	            m_cameraSettings = new CameraSettings();
	            m_cameraSettings.horizontalLimits.maxLimit = 360;
	            m_cameraSettings.horizontalLimits.minLimit = -360;
	            m_cameraSettings.verticalLimits.maxLimit = 70;
	            m_cameraSettings.verticalLimits.minLimit = -70;
	        }
	    }

		protected override bool ClampRotations()
		{
			Pitch = ClampAngle(Pitch, m_cameraSettings.verticalLimits.minLimit, m_cameraSettings.verticalLimits.maxLimit);
			Yaw = ClampAngle(Yaw, m_inYaw, yawLimits.x + m_inYaw, yawLimits.y + m_inYaw);
			return true;
		}
		
		protected override IEnumerator Control()
		{
			Pitch = ClampAngle(transform.localEulerAngles.x, m_cameraSettings.verticalLimits.minLimit, 
				m_cameraSettings.verticalLimits.maxLimit);
			Yaw = transform.localEulerAngles.y;

			m_inYaw = Yaw;
			Yaw = ClampAngle(Yaw, m_inYaw, yawLimits.x + m_inYaw, yawLimits.y + m_inYaw);

			while(enabled)
			{
				UpdateDragValues();
				SetAngles();
				
				ClampRotations();
				
				m_currentRotation = Quaternion.Euler(Pitch, Yaw, 0);

				Vector3 previousDirection = transform.forward;

				transform.rotation = SmoothValues(transform.rotation, m_currentRotation);

				// Records how far the forward vector moved this frame.
				m_lastRotationDirection = transform.forward - previousDirection;

				yield return null;
			}
		}
	}
}
