/*
 * Serializable inspector settings: global per-axis inversion flags for the orbit, pivot and pan
 * camera controls, and the duration plus the position and rotation iTween easing for camera point
 * transitions.
 */
using UnityEngine;

namespace CrimeLab
{
    [System.Serializable]
    public class CameraControls
    {
        public bool inverseOrbitX = true;
        public bool inverseOrbitY = false;
        public bool inversePivotX = true;
        public bool inversePivotY = false;
        public bool inversePanX = false;
        public bool inversePanY = false;
    }

    [System.Serializable]
    public class CameraPointTransitionSettings
    {
        public float time = 0.5f;
        public iTween.EaseType _posEasingType = iTween.EaseType.easeInOutSine;
    	public iTween.EaseType _rotEasingType = iTween.EaseType.easeInOutSine;
    }
}
