// SKELETON(camera): base of the camera drag controls (orbit, pivot, pan, zoom-pan): CreateScheme adds the matching subclass to the camera and sets it up from the point before Start; Control reads drags (not on a CameraMovementBlocker or outside the control mask), applies limits, inversion, speed and inertia, and m_NoMovement freezes it.
using System.Collections;
using UnityEngine;

namespace CrimeLab
{
	public abstract class CameraControlScheme : MonoBehaviour
	{
		public bool m_NoMovement;

		protected CameraSettings m_cameraSettings;
		protected Quaternion m_currentRotation;
		protected Vector3 m_lastRotationDirection;
		protected Vector3 m_dragDelta;
		protected float _distance;
		protected Transform _target;

		protected float initPitch;
		protected float initYaw;

		protected float Pitch { get; set; }

		protected float Yaw { get; set; }

		/// <summary>
		/// x = min, y = max, from the settings' vertical limits.
		/// </summary>
		protected Vector2 pitchLimits
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		/// <summary>
		/// x = min, y = max, from the settings' horizontal limits.
		/// </summary>
		protected Vector2 yawLimits
		{
			get { throw new System.NotImplementedException("skeleton"); }
		}

		public static CameraControlScheme CreateScheme(GameObject camera, ControlScheme scheme, CameraPointBehaviour point)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void Enable()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void Disable()
		{
			throw new System.NotImplementedException("skeleton");
		}

		public void StartControl()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected virtual void Start()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected virtual void Init()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected virtual void SetUp(CameraPointBehaviour point)
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected virtual void SetCameraSettings(CameraSettings settings)
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected virtual bool ClampRotations()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected virtual IEnumerator Control()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected void SetTarget(Transform target)
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected void UpdateDragValues()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected void SetAngles()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected float ClampAngle(float angle, float min, float max)
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected float ClampAngle(float angle, float reference, float min, float max)
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected Quaternion SmoothValues(Quaternion from, Quaternion to)
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected Vector3 SmoothValues(Vector3 from, Vector3 to)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
