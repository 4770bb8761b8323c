/*
 * Per-camera-point settings: inversion overrides, horizontal and vertical angle limits, speeds and
 * field of view, plus runtime fields that CameraManager fills in. FovLimits saves and loads its
 * two limits through the capture writer and reader under fixed keys.
 */
using UnityEngine;
using Belviro.SceneCapture;
using System;

namespace CrimeLab
{
    [Serializable]
    public class InverseSettings
    {
        public bool m_overrideGlobalSettings = false;
        public bool _inverseX = false;
        public bool _inverseY = false;
    }

	[System.Serializable]
	public struct FovLimits : IObjectCapture
	{
		public float minLimit;
		public float maxLimit;
		
		public FovLimits(float min, float max)
		{
			minLimit = min;
			maxLimit = max;
		}

		/// <summary>
		/// The keys must match the ones OnCaptureSave writes.
		/// </summary>
		public void OnCaptureLoad(CaptureReader loader, int version)
        {
            minLimit = loader.LoadNative<float>("MinLimit");
			maxLimit = loader.LoadNative<float>("MaxLimit");
        }

        public int OnCaptureSave(CaptureWriter saver)
        {
            saver.SaveNative<float>("MinLimit", minLimit);
			saver.SaveNative<float>("MaxLimit", maxLimit);
            return 0;
        }
	}
	
	[System.Serializable]
	public class CameraSettings
	{
		public InverseSettings m_inverseSettings = new InverseSettings();
		/// <summary>
		/// Default range of -30 to 30; PivotControl discards these and uses ±360 when m_useDefaults
		/// is true.
		/// </summary>
		public FovLimits horizontalLimits = new FovLimits(-30, 30);
		public FovLimits verticalLimits = new FovLimits(-30, 30);
		
		[HideInInspector]
		public Vector3 m_hitLookPoint;
		
		[HideInInspector]
		public Transform m_previousCameraPointObject;
		
		[HideInInspector]
		public bool m_pinchedOutFromPrevious;
		
		/// <summary>
		/// When true, PivotControl ignores this object and builds fresh settings with ±360
		/// horizontal and ±70 vertical limits.
		/// </summary>
		public bool m_useDefaults = true;
		public float m_maxHSpeed = 5;
		public float m_maxVSpeed = 5;

		[HideInInspector] //Not to be touched or changeable!
		public float _mass = 1.0f;
		public float m_fov = 60;

		public CameraSettings(){}

		public void Reset()
		{
			// Resets only the field of view, and to 55, not to the initializer's 60.
			m_fov = 55;
		}
	}
}
