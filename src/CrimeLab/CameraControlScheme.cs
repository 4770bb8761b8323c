/*
 * Gathers the gesture manager's drags into a pending delta, which the subclass's Control coroutine
 * takes each step through UpdateDragValues, turns into Yaw and Pitch with SetAngles, then limits
 * with ClampAngle and eases with SmoothValues. CreateScheme adds the subclass and runs SetUp from
 * the camera point, which stores the settings that SetAngles and the easing read, so SetUp must
 * run before Control does. Start subscribes to the drag recogniser and OnDestroy unsubscribes.
 * Drags keep gathering while the component is disabled, and StartControl throws them away when
 * control resumes.
 */
using System.Collections;
using System.Linq;
using Belviro.Core;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// The camera's drag control at a camera point: turns the drags of the gesture manager (not those that start on an
	/// enabled CameraMovementBlocker or on a layer outside the camera manager's control mask) into pitch and yaw, within
	/// the point's limits and inversion, limited in speed and eased by the settings' mass.
	/// </summary>
	public abstract class CameraControlScheme : MonoBehaviour
	{
		const float c_degreesPerScreenWidth = 180.0f;
		const float c_followRate = 10.0f;

		public bool m_NoMovement;

		protected CameraSettings m_cameraSettings;
		protected Quaternion m_currentRotation;
		protected Vector3 m_lastRotationDirection;
		protected Vector3 m_dragDelta;
		protected float _distance;
		protected Transform _target;

		protected float initPitch;
		protected float initYaw;

		DragRecognizer m_dragRecognizer;
		bool m_dragging;
		Vector2 m_pendingDrag;

		protected float Pitch { get; set; }

		protected float Yaw { get; set; }

		protected Vector2 pitchLimits
		{
			get { return new Vector2(m_cameraSettings.verticalLimits.minLimit, m_cameraSettings.verticalLimits.maxLimit); }
		}

		protected Vector2 yawLimits
		{
			get { return new Vector2(m_cameraSettings.horizontalLimits.minLimit, m_cameraSettings.horizontalLimits.maxLimit); }
		}

		/// <summary>
		/// Each of the four ControlScheme values maps to its subclass. SetUp runs right after
		/// AddComponent, before the new component's Start, so its settings are in place when Init
		/// subscribes to drags.
		/// </summary>
		public static CameraControlScheme CreateScheme(GameObject camera, ControlScheme scheme, CameraPointBehaviour point)
		{
			CameraControlScheme control = null;
			switch (scheme)
			{
				case ControlScheme.PivotControl: control = camera.AddComponent<PivotControl>(); break;
				case ControlScheme.OrbitControl: control = camera.AddComponent<OrbitControl>(); break;
				case ControlScheme.PanControl: control = camera.AddComponent<PanControl>(); break;
				case ControlScheme.ZoomPanControl: control = camera.AddComponent<ZoomPanControl>(); break;
			}
			control.SetUp(point);
			return control;
		}

		public void Enable()
		{
			enabled = true;
			StartControl();
		}

		public void Disable()
		{
			enabled = false;
		}

		/// <summary>
		/// The coroutine is restarted by name, and the drag gathered while control was off is
		/// cleared so that it can't jump the camera on the first step.
		/// </summary>
		public void StartControl()
		{
			StopCoroutine("Control");
			m_pendingDrag = Vector2.zero;
			StartCoroutine("Control");
		}

		protected virtual void Start()
		{
			Init();
		}

		protected virtual void Init()
		{
			m_dragRecognizer = SingletonManager.Get<GestureManager>()._dragRecognizer;
			m_dragRecognizer.OnGesture += OnDrag;
		}

		void OnDestroy()
		{
			if (m_dragRecognizer)
				m_dragRecognizer.OnGesture -= OnDrag;
		}

		void OnDrag(DragGesture gesture)
		{
			if (gesture.Phase == ContinuousGesturePhase.Started)
			{
				GameObject pressed = gesture.StartSelection;
				int mask = GameSpecificGlobals.GameGlobals.m_cameraManager.CameraControlScreenMask.value;
				// This is decided once per drag, at its start. A drag that pressed nothing is
				// allowed; otherwise the object's layer bit must be in the mask (layer 8 tests bit
				// 256) and none of its blockers may be enabled. && binds tighter than ||, so the
				// null check guards both tests.
				m_dragging = pressed == null || ((1 << pressed.layer) & mask) != 0
					&& !pressed.GetComponents<CameraMovementBlocker>().Any(blocker => blocker.enabled);
			}

			// Deltas add up across frames until UpdateDragValues takes them, and the Ended phase's
			// delta is dropped.
			if (m_dragging && gesture.Phase != ContinuousGesturePhase.Ended)
				m_pendingDrag += gesture.DeltaMove;
		}

		protected virtual void SetUp(CameraPointBehaviour point)
		{
			Vector3 angles = point.CameraTransform.transform.eulerAngles;
			initPitch = angles.x;
			initYaw = angles.y;
			// The distance is taken only if a target was set before SetUp; setting a target later
			// leaves it unchanged.
			if (_target != null)
				_distance = Vector3.Distance(point.CameraTransform.transform.position, _target.position);

			SetCameraSettings(point.Settings);
		}

		protected virtual void SetCameraSettings(CameraSettings settings)
		{
			m_cameraSettings = settings;
		}

		protected virtual bool ClampRotations()
		{
			return false;
		}

		protected abstract IEnumerator Control();

		protected void SetTarget(Transform target)
		{
			_target = target;
		}

		protected void UpdateDragValues()
		{
			// With m_NoMovement the drag is discarded but still cleared, so nothing builds up to
			// apply later.
			m_dragDelta = m_NoMovement ? Vector3.zero : new Vector3(m_pendingDrag.x, m_pendingDrag.y, 0.0f);
			m_pendingDrag = Vector2.zero;
		}

		protected void SetAngles()
		{
			// A drag across the full screen width is 180 degrees: on an 800-pixel screen a
			// 40-pixel drag gives 9 degrees, before inversion and the per-step speed clamp.
			float degreesPerPixel = c_degreesPerScreenWidth / Screen.width;
			float x = m_dragDelta.x * degreesPerPixel * (m_cameraSettings.m_inverseSettings._inverseX ? -1 : 1);
			float y = m_dragDelta.y * degreesPerPixel * (m_cameraSettings.m_inverseSettings._inverseY ? -1 : 1);

			Yaw += Mathf.Clamp(x, -m_cameraSettings.m_maxHSpeed, m_cameraSettings.m_maxHSpeed);
			// Pitch is subtracted, so a positive y drag lowers Pitch unless _inverseY is set.
			Pitch -= Mathf.Clamp(y, -m_cameraSettings.m_maxVSpeed, m_cameraSettings.m_maxVSpeed);
		}

		protected float ClampAngle(float angle, float min, float max)
		{
			return ClampAngle(angle, 0.0f, min, max);
		}

		/// <summary>
		/// The angle, taken the way round nearest the reference, clamped to min..max.
		/// </summary>
		protected float ClampAngle(float angle, float reference, float min, float max)
		{
			// DeltaAngle gives the signed shortest difference, so 350 with reference 0 becomes
			// -10. With limits -30..30 it stays -10, where a plain clamp would give 30.
			return Mathf.Clamp(reference + Mathf.DeltaAngle(reference, angle), min, max);
		}

		protected Quaternion SmoothValues(Quaternion from, Quaternion to)
		{
			return Quaternion.Slerp(from, to, FollowFraction());
		}

		protected Vector3 SmoothValues(Vector3 from, Vector3 to)
		{
			return Vector3.Lerp(from, to, FollowFraction());
		}

		float FollowFraction()
		{
			// This is the share of the remaining gap closed each frame: at 60 fps and mass 1 it is
			// 10/60, about 0.17. A larger mass slows the easing, and Clamp01 stops a long frame
			// from overshooting.
			return Mathf.Clamp01(Time.deltaTime * c_followRate / m_cameraSettings._mass);
		}
	}
}
