/*
 * Base type for points the camera moves between. It holds the access graph (the points that can
 * reach this one, and the points this one cannot reach), the lock state, the easing and timing
 * used by subclasses' iTween transitions, and the camera settings. OnTravel, OnArrive and OnLeave
 * raise matching events. OnArrive first runs the queued movement and rotation callbacks, so a
 * control scheme registered through StartControlOnTransition starts only once the camera has
 * arrived. Subclasses build GetCameraPath on FillPathRecursive. Lock state and the horizontal and
 * vertical limits go through the scene capture save and load methods.
 */
using Belviro.SceneCapture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
	public abstract class CameraPointBehaviour : ClickableAreaBehaviour, Belviro.SceneCapture.IObjectCapture
	{

		/// <summary>
		/// Matches only when UnityEngine.Object's == operator reports the same object, and hashes
		/// with the object's own GetHashCode.
		/// </summary>
		public class EqComparer : IEqualityComparer<CameraPointBehaviour>
		{
			#region IEqualityComparer<CameraPoint> implementation

			public bool Equals (CameraPointBehaviour x, CameraPointBehaviour y)
			{
				return x == y;
			}

			public int GetHashCode (CameraPointBehaviour obj)
			{
				return obj.GetHashCode ();
			}
			#endregion
		}

		public event Action m_OnArrive;
		public event Action m_OnLeave;
		public event Action m_OnTravel;
		public event Action CantAccess;
		public event Action<CameraPointBehaviour, bool> RequestActivation;
		/// <summary>
		/// Raised by the Locked setter with this point and the stored value, but only when canLock
		/// is true.
		/// </summary>
		public event Action<CameraPointBehaviour, bool> LockChanged;


		[SerializeField]
		public bool m_isSubRoot;
		
		// The transformation to child transforms allows for an aggregate nav point to have a camera which is not defined by its own transform
		[SerializeField]
		private Transform m_childTransformsToThisObject;

		[SerializeField]
		public iTween.EaseType m_rotationEasing = iTween.EaseType.easeInOutSine;
		[SerializeField]
		public iTween.EaseType m_positionEasing = iTween.EaseType.easeInOutSine;
		public float m_rotationTransitionTime = .8f;
		public float m_positionTransitionTime = .8f;
		protected Action m_cameraMovementCompleted;
		protected Action m_cameraRotationCompleted;
		public bool canLock = true;
		[HideInInspector]
		public bool m_pointOccupied;
		[SerializeField]
		protected List<CameraPointBehaviour> m_pointsThatCanAccessThis;
		[SerializeField]
		protected List<CameraPointBehaviour> m_pointsThisCantAccess;
		public CameraSettings _cameraSettings;
		protected ControlScheme m_cameraControlScheme;
		[SerializeField]
		protected GameObject m_cameraTransformPoint; // This is the point the camera will go to when it arrives at this point
		[SerializeField]
		protected Vector3 m_navigationTargetPosition;

		protected bool m_cameraTargetOverriden;
		protected Transform m_transitionTransform;
		[SerializeField]
		protected bool m_isLocked;
		protected int m_maxDepth;
		protected CameraPointBehaviour actualTarget;
		protected NavigationManager m_navManager;
		public LayerMask m_excludeLayerIfHit;
		#region Input
		protected List<IInteraction> m_onlyAllowTheseInteractions;
		#endregion
		
		public List<CameraPointBehaviour> AccessPoints
		{
			get
			{
				return m_pointsThatCanAccessThis;
			}
		}
		/// <summary>
		/// Creates the list on first use. In InspectionPointBehaviour.ToggleInteractions, a null
		/// list and an empty list both mean that every interaction is toggled.
		/// </summary>
		public void AddInteractionToAllowedList(IInteraction i)
		{
			if(m_onlyAllowTheseInteractions == null)
			{
				m_onlyAllowTheseInteractions = new List<IInteraction>();
			}
			m_onlyAllowTheseInteractions.Add(i);
		}
		/// <summary>
		/// Empties the list but keeps it, which has the same effect as never having filled it.
		/// </summary>
		public void ClearAllowedList()
		{
			if (m_onlyAllowTheseInteractions != null)
			{
				m_onlyAllowTheseInteractions.Clear();
			}
		}
		#region Properties
		public Transform ActiveCameraTransform
		{
			get { return GameSpecificGlobals.GameGlobals.m_cameraManager.ActiveCamera.transform; }
		}

		public CameraSettings Settings
		{
			get { return _cameraSettings; }
			set { _cameraSettings = value; }
		}
	    /// <summary>
	    /// Reads true only when canLock and m_isLocked are both set. Setting it while canLock is
	    /// false forces m_isLocked to false and raises no event. Otherwise LockChanged fires on
	    /// every set, even when the value does not change.
	    /// </summary>
	    public bool Locked
	    {
	        get { return canLock && m_isLocked; }
	        set
	        {
	            if (canLock)
	            {
	                m_isLocked = value;
	                if (LockChanged != null)
	                {
	                    LockChanged(this, m_isLocked);
	                }
	            }
	            else
	            {
	                m_isLocked = false;
	            }
	        }
	    }
	    public GameObject CameraTransform
		{
			get
			{
				return m_cameraTransformPoint;
			}
		}
		#endregion
		
		public virtual Transform FocusPoint()
		{
			return null;
		}
		
		#region Unity
		void OnDestroy()
		{
			m_navManager = null;
		}
		/// <summary>
		/// When a child-transform target is assigned, the camera point and any focus point are
		/// reparented under it, so they follow that transform rather than this one.
		/// </summary>
		protected override void Start ()
		{
			base.Start();
			m_navManager = GameSpecificGlobals.GameGlobals.m_navigationManager;
			
			if (m_childTransformsToThisObject != null)
			{
				this.CameraTransform.transform.parent = m_childTransformsToThisObject.transform;
				if (FocusPoint())
				{
					this.FocusPoint ().parent = m_childTransformsToThisObject.transform;
				}
			}
		}
		#endregion

		#region Navigation
		public virtual bool ContainsInteraction(InputInteraction i)
		{
			return false;
		}
		public void Reset()
		{
			if (_cameraSettings != null)
			{
				_cameraSettings.Reset ();
			}
		}
		public virtual void OnTravel()
		{
			if (this.m_OnTravel != null)
			{
				m_OnTravel();
			}
		}
		/// <summary>
		/// The completion callbacks run before the point is marked occupied, so a control scheme
		/// queued by StartControlOnTransition starts here.
		/// </summary>
		public virtual void OnArrive()
		{
			CompletedPositionTransition();
			CompletedRotationTransition();
			m_pointOccupied = true;
			if (m_transitionTransform != null)
			{
				Destroy(m_transitionTransform.gameObject);
			}
			if (m_OnArrive != null)
			{
				m_OnArrive();
			}
		}
		
		public virtual void OnLeave()
		{
			m_pointOccupied = false;
			if (m_transitionTransform != null)
			{
				Destroy(m_transitionTransform.gameObject);
			}
			if (m_OnLeave != null)
			{
				m_OnLeave();
			}
		}
		#endregion
		
		#region CameraPath
		/// <summary>
		/// Searches backward from currentTarget toward currentPoint. Among the target's unlocked
		/// access points that are not already in pathList, it picks the one whose tap zone lies
		/// closest to the active camera and appends it. If that point lists currentPoint as an
		/// access point, currentPoint is appended and the search stops. Otherwise the search
		/// recurses with the chosen point as the new target. Depth is decremented first, so a depth
		/// of 8 allows at most 8 levels. Example: target T has access points A (distance 3) and B
		/// (distance 5), and A lists C. The path grows from [T] to [T, A, C].
		/// </summary>
		protected void FillPathRecursive(CameraPointBehaviour currentPoint, CameraPointBehaviour currentTarget, CameraPointBehaviour previous, List<CameraPointBehaviour> pathList, int depth)
		{
			depth--;
			if (depth < 0)
			{
				return;
			}

			// Starting bound: a candidate farther than this from the camera is never chosen.
			float distToNextBest = 99999;
			CameraPointBehaviour nextBest = null;
			var clickablePoints = currentTarget.AccessPoints.Where((x) => !currentPoint.m_pointsThisCantAccess.Contains(x)).ToList();
			foreach( CameraPointBehaviour targetPoint in clickablePoints)
			{
				if (targetPoint.Locked)
				{
					continue;
				}
				float distToClickAreaPos = Vector3.Distance (targetPoint.m_clickArea.m_tapZonePosition, ActiveCameraTransform.position);
				if  (distToClickAreaPos < distToNextBest)// should accept all paths the first time around
				{
					if( !pathList.Contains(targetPoint))
					{
						nextBest = targetPoint;
						distToNextBest = distToClickAreaPos;
					}
				}
			}			
			if( nextBest != null && !pathList.Contains(nextBest))
			{
				pathList.Add (nextBest);
				previous = nextBest;

				if( !nextBest.CanBeAccessedDirectly(currentPoint))
				{
					if( nextBest != currentTarget)
					{
						this.FillPathRecursive(currentPoint, nextBest, previous, pathList, depth); 
					}
				}
				else
				{
					pathList.Add (currentPoint);
					return;
				}
			}
		}
		public virtual List<CameraPointBehaviour> GetCameraPath(CameraPointBehaviour target, ref float shortestDistance)
		{
			return null;
		}
		#endregion
		#region virtual
		public virtual bool CanBeAccessedDirectly(CameraPointBehaviour request)
		{
			return AccessPoints.Contains (request);
		}
		public virtual void ToggleInteractions(bool value)
		{
			
		}
		protected virtual void LockStatusChanged(CameraPoint cmp, bool lockValue)
		{
			
		}
		/// <summary>
		/// Moves Camera.main's field of view toward the settings value by speed × deltaTime each
		/// frame, then snaps to the exact value once it is within 0.05. Example: from 60 to 40 at
		/// speed 20 takes about one second.
		/// </summary>
		protected virtual IEnumerator TweenFOV(float speed)
		{
			Camera cam = Camera.main;
			float currentFOV = cam.fieldOfView;
			while (Mathf.Abs(currentFOV -_cameraSettings.m_fov) > .05f)
			{
				currentFOV = Mathf.MoveTowards(currentFOV, _cameraSettings.m_fov, Time.deltaTime * speed);
				cam.fieldOfView = currentFOV;
				yield return new WaitForEndOfFrame ();
			}
			cam.fieldOfView = _cameraSettings.m_fov;
		}
		protected virtual IEnumerator MoveCamera()
		{
			yield return null;
		}

		protected virtual IEnumerator RotateCamera()
		{
			yield return null;
		}
		#endregion
		
		public virtual void SetTransitionTransform()
		{
		}
	
		public virtual void OverrideCameraTarget(Vector3 lookPoint)
		{
			
		}
		/// <summary>
		/// Registers a one-shot handler that unsubscribes itself after its first run, so the scheme
		/// starts once, on the next CompletedPositionTransition. A null scheme is skipped, but the
		/// handler is still removed.
		/// </summary>
		protected void StartControlOnTransition(CameraControlScheme scheme)
		{
			Action completedMovement = null;
			
			completedMovement = delegate 
									{
										if(scheme != null)
										{
											scheme.StartControl();
										}
										m_cameraMovementCompleted -= completedMovement;
									};
			
			m_cameraMovementCompleted += completedMovement;
		}
		protected void CompletedPositionTransition()
		{
			if (m_cameraMovementCompleted != null)
			{
				m_cameraMovementCompleted();
			}
		}
		protected void CompletedRotationTransition()
		{
			if (m_cameraRotationCompleted != null)
			{
				m_cameraRotationCompleted();
			}
		}
		public virtual void AddControlScheme(bool autoControl)
		{

		}

		#region IObjectCapture
		/// <summary>
		/// Returns 1 as the capture version, which OnCaptureLoad checks before it reads the limits.
		/// </summary>
		public virtual int OnCaptureSave(CaptureWriter saver) 
		{
			saver.SaveNative("locked", m_isLocked);
			saver.SaveStruct("HorizontalLimits", ref _cameraSettings.horizontalLimits);
			saver.SaveStruct("VerticalLimits", ref _cameraSettings.verticalLimits);
			return 1;
		}
		/// <summary>
		/// The lock is written straight to the field, so loading raises no LockChanged event and
		/// ignores canLock. For any version other than 1, the limits are not read.
		/// </summary>
		public virtual void OnCaptureLoad(CaptureReader loader, int version) 
		{
			m_isLocked = loader.LoadNative<bool>("locked");
			if (version == 1)
			{
				loader.LoadStruct("HorizontalLimits", ref _cameraSettings.horizontalLimits);
				loader.LoadStruct("VerticalLimits", ref _cameraSettings.verticalLimits);
			}
		}
		#endregion
	}
	
}
