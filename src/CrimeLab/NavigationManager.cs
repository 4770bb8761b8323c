/*
 * Moves the main camera between the CameraPointBehaviour children of this object. Clicks and
 * pinches are turned into a target point, a route to it is built, and iTween moves the camera
 * either straight there or along the route. CPRequestActivation applies each point, updates the
 * current, previous, sub-root and previous-navigation tracking, sends OnLeave and OnTravel, raises
 * OnTransition and then opens a short disable window. While that window is open, further
 * activations and direct moves are ignored. Captures store camera pose and tracking references
 * under version 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Belviro.Core;
using Belviro.SceneCapture;

namespace CrimeLab
{
	public class NavigationManager : MonoBehaviour, IObjectCapture
	{
		public bool m_unlockAll;
		public ClickMode m_clickMode;
		public GameObject m_hitPointSphere;	// This is used to debug the hit point.
		/// <summary>
		/// Length of the disable window that Navigating holds after each successful activation.
		/// </summary>
		public float m_timeBeforeNewTransitionAllowed = 0.5f;
		public LayerMask m_blockNavigationLayers;			// Layers that we will want to block navigation completely

		public CameraPointBehaviour m_startNavigationPoint;
		/// <summary>
		/// The setter destroys the current start point's GameObject before it parents the new one
		/// under this transform, so a start point must already be assigned.
		/// </summary>
		public CameraPointBehaviour NavRoot {
			get {
				return m_startNavigationPoint;
			}
			set {
				Destroy(m_startNavigationPoint.gameObject);
				m_startNavigationPoint = value;
				m_startNavigationPoint.transform.parent = transform;
			}
		}

		CameraPointBehaviour m_currentCameraPoint;
		CameraPointBehaviour m_previousCameraPoint;
		/// <summary>
		/// The last navigation point that was left. Pinch-out returns here when no sub-root
		/// applies.
		/// </summary>
		CameraPointBehaviour m_previousNavPoint;
		/// <summary>
		/// Cleared when a navigation point is entered and set when a sub-root point is entered.
		/// Inspection points inside a sub-root keep it.
		/// </summary>
		CameraPointBehaviour m_currentSubRootPoint;

		/// <summary>
		/// Filled once in Awake, so points added later are never clickable targets.
		/// </summary>
		CameraPointBehaviour[] m_cameraPoints;

		public CameraPointBehaviour[] Points { get { return m_cameraPoints; } }

		public CameraPointBehaviour PreviousCameraPoint { get { return m_previousCameraPoint; } }
		public CameraPointBehaviour CurrentCameraPoint { get { return m_currentCameraPoint; } }

		/// <summary>
		/// Set in Awake, consumed by the first Update that finds a NavRoot, and stored in captures.
		/// </summary>
		private bool _activateStartPoint;

		public event System.Action AtNavigationPoint;
		public event System.Action AtInspectionPoint;
		public event System.Action<List<CameraPointBehaviour>> PathCreated;
		/// <summary>
		/// Veto hook. NavigateToPoint and OnClick stop when it returns false for the proposed
		/// point.
		/// </summary>
		public System.Func<CameraPointBehaviour,bool> CanITransitionHere;
		public event System.Action Pinched;
		public event System.Action PinchGesture;
		public event System.Action<bool,CameraPointBehaviour> OnTransition;

		/// <summary>
		/// Delta recorded when a pinch starts. Its sign at the end chooses out (negative) or in
		/// (zero or positive).
		/// </summary>
		float m_pinchDirection;
		bool m_pinchGestureEnded = true;
		public bool PinchGesturedEnded {
			get {
				return m_pinchGestureEnded;
			}
		}

		/// <summary>
		/// Destination of the route being travelled, which is setPath[0]. Intermediate points
		/// differ from it, so they have their camera target overridden.
		/// </summary>
		private CameraPointBehaviour m_finalTarget;
		private Camera m_activeCamera;

		public bool CanPinch = true;
		/// <summary>
		/// Tap position handed to ApplyBehaviour. It is reset to zero when ExecutePath finishes.
		/// </summary>
		Vector3 m_navigationHitPoint = Vector3.zero;

		InterestingPoint m_tappedOnThis;
		/// <summary>
		/// Last route from SetOnPath. It is null when GetCameraPath refused and empty when a locked
		/// point cut it short; OnClick only treats null as unreachable.
		/// </summary>
		List<CameraPointBehaviour> setPath =  null;

		private int m_disableRequests = 0;
		/// <summary>
		/// Runs the iterator to its first yield, which increments the counter. The iterator is
		/// never resumed, only disposed, and disposal runs the finally block. So the disable lasts
		/// until Dispose, and overlapping requests nest: counts 1 and 2, then 1, then 0, when
		/// enabled is set true.
		/// </summary>
		public System.IDisposable RequestDisable()
		{
			var e = RequestDisableInternal();
			e.MoveNext();
			return e;
		}

		IEnumerator<object> RequestDisableInternal()
		{
			m_disableRequests++;
			try {
				yield return new WaitForSeconds(0.1f);
			} finally {
				// Unity's destroyed-object check, so disposal after destruction touches nothing.
				if (this) {
					if (--m_disableRequests == 0) { enabled = true; }
				}
			}
		}

		void Awake() 
		{
			// GetComponentsInChildren skips inactive children by default. Only one click event is
			// subscribed, chosen by m_clickMode, and OnDestroy mirrors this choice.
			m_cameraPoints = gameObject.transform.GetComponentsInChildren<CameraPointBehaviour>();
			_activateStartPoint = true;

			if (m_clickMode == ClickMode.Single)
				GenericEventHandler.onClick += OnClick;
			else if (m_clickMode == ClickMode.Double)
				GenericEventHandler.onDoubleClick += OnDoubleClick;
		}
		
		void Start()
		{
			SingletonManager.Get<GestureManager>()._pinchRecognizer.MinDistance = 1;
			SingletonManager.Get<GestureManager>()._pinchRecognizer.OnGesture += OnPinch;
			
			if(m_unlockAll)
				foreach(CameraPointBehaviour cmp in m_cameraPoints)
					cmp.canLock = false;
				
			m_activeCamera = GameSpecificGlobals.GameGlobals.m_cameraManager.m_mainCamera;

			// The start point is unlocked before its first activation. The camera is then snapped
			// to its CameraTransform without tweening.
			m_startNavigationPoint.Locked = false;
			CPRequestActivation(m_startNavigationPoint, false);
			
			m_activeCamera.transform.position = m_startNavigationPoint.CameraTransform.transform.position;
			m_activeCamera.transform.rotation = m_startNavigationPoint.CameraTransform.transform.rotation;
		}

		void Update()
		{
			// Runs once. The flag is cleared even if CPRequestActivation returns early because the
			// window opened by Start's activation is still in effect.
			if (_activateStartPoint && NavRoot) {
				m_currentCameraPoint = NavRoot;
				m_previousCameraPoint = m_currentCameraPoint;
				CPRequestActivation(NavRoot, false);
				_activateStartPoint = false;
			}
		}

		// This allows us to forcibly move the camera to a point in the scene. This could be used to return to an inspection point or navigation point
		// from an AR scene, opening a puzzle, etc
		public void AutoMoveTo( CameraPointBehaviour cmp, bool createPath, bool pinchedOut = false, System.Action Callback=null)
		{
			if (Callback != null)
			{
				// Added to the point's arrival delegate and not removed here, so repeated calls
				// add it again.
				cmp.m_OnArrive += Callback;
			}
			if(pinchedOut)
			{
				if(Pinched != null)
					Pinched();

				if(PinchGesture != null)
					PinchGesture();
			}

			// Cleared so a direct move skips the intermediate-point override; SetOnPath sets a
			// fresh value for routed moves.
			m_finalTarget = null;
			if (!createPath )
			{
				NavigateToPoint(cmp, pinchedOut);
			}
			else
			{
				// A routed move uses the point's own ClickArea and tap zone as if it had been
				// tapped.
				SetOnPath(cmp.ClickArea, cmp.ClickArea.m_tapZonePosition);
			}
		}

		// ``````````````````````````````````````````````````````````````````````````````````````````````
		
		ClickableArea IsClickNearOrAtCameraPoint( Vector3 hitPoint, bool hitPointContainsInteraction ) 
		{
			if(m_activeCamera == null)
				m_activeCamera = GameSpecificGlobals.GameGlobals.m_cameraManager.ActiveCamera;

			// Only unlocked points other than the current one are candidates. When the hit belongs
			// to an interaction, only evidence inspection points qualify. This dereferences
			// m_currentCameraPoint, so a current point is required.
			ClickableArea closestTarget = null;
			float clsestTargetDist = 99999.0f;

			foreach ( CameraPointBehaviour cmp in m_cameraPoints  )
			{	
				ClickableArea target = cmp.ClickArea;
				if (target == null || m_currentCameraPoint.ClickArea == target)
					continue;

				if (cmp.Locked)
					continue;
		
				if (hitPointContainsInteraction) 
				{
					if (!(cmp is EvidenceInspectionPointBehaviour))
						continue;
				}

				// A pending remote click wins at once, in array order, and is acknowledged before
				// returning.
				if ( target.m_remoteClicked ) 
				{
					target.RemoteClickReceivedByNavigation();
					return target;
				}

				// The running distance is passed by ref across all points. The last point for
				// which isTapInside returns true becomes the answer.
				if ( target.isTapInside( hitPoint, ref clsestTargetDist ) )
				{
					closestTarget = target;
				}
			}

			if(closestTarget == m_currentCameraPoint.ClickArea)
				closestTarget = null;

			if ( closestTarget != null )
				return closestTarget;

			return null;
		}

		// ``````````````````````````````````````````````````````````````````````````````````````````````
		// Here we setup the path we're going to navigate from our current position to the target position

		List<CameraPointBehaviour> GetCameraPath( ClickableArea target, Vector3 hitPoint, int maxDepth) 
		{
			// Decremented before the check, so the 5 passed by SetOnPath allows depth 4, and an
			// initial 1 always returns null.
			maxDepth--;
			if ( target == m_currentCameraPoint || maxDepth <= 0 ) 
				return null;
	
			// Get the camera point from the selected object or objects parent
			CameraPointBehaviour targetCameraPoint = target.GetComponent<CameraPointBehaviour>();
			if(targetCameraPoint.Locked)
				return null;

			// Side effect: the target's tap zone becomes the hit point used by later activations.
			m_navigationHitPoint = target.m_tapZonePosition;

			if (targetCameraPoint == null )
				return null;
	
			// From one inspection point to another, the move is allowed only if the target, or its
			// first access point, is directly reachable from here.
			if (m_currentCameraPoint is InspectionPointBehaviour && targetCameraPoint is InspectionPointBehaviour) 
			{
				if (!(targetCameraPoint as InspectionPointBehaviour).CanBeAccessedDirectly(CurrentCameraPoint) && !(targetCameraPoint as InspectionPointBehaviour).AccessPoints[0].CanBeAccessedDirectly(CurrentCameraPoint)) 
				{
					return null;
				}
			} 
			else if (m_currentCameraPoint is InspectionPointBehaviour && !(m_currentCameraPoint as InspectionPointBehaviour).CanTapToOtherPoint && targetCameraPoint is NavigationPointBehaviour) 
			{
				return null;
			}
			
			// Trace backwards from the ClickableAreaBehaviours attached cameraPoint, to the
			// current cameraPoint, storing thoose which will make up our camera path
			float closestTargetDist = 99999.0f;
			List<CameraPointBehaviour> path = null;
			// Index 0 is always the destination. Any later entries come from the point's own route
			// search and are walked from the end toward index 0.
			if (targetCameraPoint.CanBeAccessedDirectly(m_currentCameraPoint))
			{
				path = new List<CameraPointBehaviour>();
				path.Add(targetCameraPoint);
			} else {
			    path = targetCameraPoint.GetCameraPath(m_currentCameraPoint, ref closestTargetDist);
			}
	
			return path;
		}

		void CameraPointSpecificEvents(CameraPointBehaviour reached)
		{
			System.Action cpSpecificEvent = null;
			// Navigation points are tested first, and other point types raise nothing.
			if(reached is NavigationPointBehaviour)
				cpSpecificEvent = AtNavigationPoint;
			else if(reached is InspectionPointBehaviour)
				cpSpecificEvent = AtInspectionPoint;
			
			if(cpSpecificEvent != null)
				cpSpecificEvent();
		}
		
		// Now this will transition us to the new camera point using iTween
		void NavigateToPoint( CameraPointBehaviour newPoint, bool wasPinchOut ) 
		{
			if(m_disableRequests > 0) return;

			if(CanITransitionHere != null && !CanITransitionHere(newPoint))
					return;

			CPRequestActivation( newPoint, wasPinchOut );
			// If activation was refused or skipped, the current point is unchanged and no tween
			// starts.
			if (m_currentCameraPoint != newPoint)
				return;
			iTween.MoveTo( m_activeCamera.transform.gameObject, iTween.Hash( "position", newPoint.CameraTransform.transform, "time", newPoint.m_positionTransitionTime, "easetype", newPoint.m_positionEasing ) );

			// Raised as the tween starts, not when it ends.
			CameraPointSpecificEvents(newPoint);
		}
		
		IEnumerator ExecutePath(List<CameraPointBehaviour> path) 
		{
			// With the default 0.5 s disable window, each 0.8 s step activates after the previous
			// window closes. A window longer than 0.8 s makes later steps return early.
			for ( int j = path.Count - 1; j >= 0; j-- ) {
				CPRequestActivation(path[j], false);
				yield return new WaitForSeconds(0.8f);
			}

			m_navigationHitPoint = Vector3.zero;
			CameraPointSpecificEvents(path[0]);
		}

		// Here we calculate the path to our current target point
		// Then construct the positions using the CameraFramingBehaviour transform information
		void NavigatePath(List<CameraPointBehaviour> path) 
		{
			List<Transform> transforms = new List<Transform>();
			// Transforms are collected in travel order, from the last index down to the
			// destination.
			for ( int j = path.Count - 1; j >= 0; j-- ) 
			{
				path[j].SetTransitionTransform();
				transforms.Add( path[j].CameraTransform.transform );
			}

			// The first activation happens here, before the tween is created.
			StartCoroutine(ExecutePath(path));

			// Total time is the destination's transition time times the point count: for example,
			// 3 points at 1.2 s take 3.6 s.
			iTween.MoveTo( m_activeCamera.transform.gameObject, iTween.Hash( "path", transforms.ToArray(), "time", path[0].m_positionTransitionTime * path.Count, "easetype", path[0].m_positionEasing) );
		}
		
		// Finally we call the methods to setup our navigation path
		// and then do the appropriate iTweening
		void SetOnPath(ClickableArea targetPoint, Vector3 touchPoint) 
		{
			int maxPathLen = 5;
			setPath = GetCameraPath(targetPoint, touchPoint, maxPathLen);

			if ( setPath != null ) 
			{
				// A single locked point empties the route and aborts, leaving setPath empty but
				// not null.
				foreach ( CameraPointBehaviour point in setPath )
				{
					if (point.Locked)
					{
						setPath.Clear();
						return;
					}

					point.SetTransitionTransform();
				}
				
				if ( PathCreated != null ) 
				{
					// Listeners get the full route before the destination may be trimmed.
					PathCreated( setPath /* created path */ );
				}

				m_finalTarget = setPath[0];
				InspectionPointBehaviour inspectionTarget = null;

				if (m_finalTarget is InspectionPointBehaviour && !(m_finalTarget is EvidenceInspectionPointBehaviour))
					inspectionTarget = m_finalTarget as InspectionPointBehaviour;

				// A plain inspection destination without auto-zoom is removed from a multi-point
				// route, so the camera stops one point short. For example, [Insp, NavB, NavA]
				// becomes [NavB, NavA]. m_finalTarget still refers to the removed point.
				if(setPath.Count > 1 && inspectionTarget)
					if(!(m_finalTarget as InspectionPointBehaviour).m_autoZoomIfOnPath)
						if(m_finalTarget is InspectionPointBehaviour)
							if(!(m_finalTarget as InspectionPointBehaviour).m_autoZoomIfOnPath)
								setPath.Remove(m_finalTarget);

				// After trimming, a single remaining point is reached by a direct move.
				if(setPath.Count > 1)
					NavigatePath(setPath);
				else
					NavigateToPoint(setPath[0], false);
			}
		}
		
		void OnDoubleClick() 
		{
			OnClick();
		}

		void OnClick() 
		{
			bool bContainsInteraction = true;

			// Ignored while this component or the main camera's UICamera is disabled.
			if (!enabled || !GameSpecificGlobals.GameGlobals.m_cameraManager.m_mainCamera.GetComponent<UICamera>().enabled)
				return;

			RaycastHit lastHit = UICamera.lastHit;

			if ( lastHit.collider != null ) 
			{
				// Layer bit tested against m_blockNavigationLayers: layer 8 gives 256, and any
				// overlap blocks the click.
				int cLayer = (1 << lastHit.collider.gameObject.layer);

				var interactionComponent = lastHit.collider.gameObject.GetInterfaceInChildren<IInteraction>();
					bool hitPointContainsInteraction = (interactionComponent != null) && (interactionComponent.CanInteract == bContainsInteraction);

					if ( (m_blockNavigationLayers.value & cLayer) > 0 )
					{
						return;
					}

					m_tappedOnThis = lastHit.collider.gameObject.GetComponent<InterestingPoint>();
					
					if ( m_hitPointSphere != null )
						m_hitPointSphere.transform.position = lastHit.point;

					// No navigation is attempted until a current point exists.
					if (m_currentCameraPoint) 
					{
						ClickableArea cmp = null;
						cmp = IsClickNearOrAtCameraPoint( lastHit.point, hitPointContainsInteraction);
				
					if(cmp == null)
							return;
					
						if (interactionComponent!=null)
							m_navigationHitPoint = lastHit.point;
					
						if(CanITransitionHere != null && !CanITransitionHere(cmp.ClickBehaviour as CameraPointBehaviour))
							return;
					
						SetOnPath(cmp, lastHit.point);

						CameraPoint unreachable = cmp.GetComponent<CameraPoint>();
						// The unreachable callback fires only when GetCameraPath returned null.
						if (setPath == null && unreachable && unreachable.CantAccess != null)
							unreachable.CantAccess();
					}
				}
		}

		void OnDestroy()
		{
			if (m_clickMode == ClickMode.Single)
				GenericEventHandler.onClick -= OnClick;
			else if (m_clickMode == ClickMode.Double)
				GenericEventHandler.onDoubleClick -= OnDoubleClick;

			SingletonManager.Get<GestureManager>()._pinchRecognizer.OnGesture -= OnPinch;
		}
		
		// Let some time pass before another transition can activate
		IEnumerator Navigating()
		{
			// Disposal at the end of the using block releases the token taken by RequestDisable.
			using (RequestDisable()) {
				yield return new WaitForSeconds(m_timeBeforeNewTransitionAllowed);
			}
		}
		
		public enum ClickMode {
			Single,
			Double
		}

		public void CPRequestActivation( CameraPointBehaviour cmp, bool pinchOut )
		{
			if(m_disableRequests > 0) return;

			CameraPoint requested = cmp.GetComponent<CameraPoint>();
			// The activation callback runs before ApplyBehaviour, even when the activation then
			// fails.
			if (requested && requested.RequestActivation != null)
				requested.RequestActivation(requested, pinchOut);

			// if we are not pinching out 
			if(!pinchOut )
			{
				if(m_finalTarget != null)
				{
					// if the destination is not the same as the point we are requesting to go to
					if(m_finalTarget != cmp)
					{
						// Intermediate points of a route aim their camera at the final tap
						// position.
						cmp.OverrideCameraTarget( m_navigationHitPoint );
					}
				}
			}
			else
			{
				if(m_previousNavPoint)
					if(m_previousNavPoint._cameraSettings.m_useDefaults)
						cmp.OverrideCameraTarget( m_currentCameraPoint.ClickArea.m_tapZonePosition);
			}

			// On failure nothing is updated: there is no tracking change, no messages and no
			// disable window.
			if ( !cmp.ApplyBehaviour( m_navigationHitPoint ) ) 
			{
				Belviro.Logging.Log("NavigationManager: Camera point behaviour is locked", this );
				return;
			}
		
			// set the new current and previous.
			SetCurrentCameraPoint(cmp, pinchOut);

			// SetCurrentCameraPoint has just moved the old current point into previous, so this
			// compares the point being left.
			if ( m_previousCameraPoint && m_previousCameraPoint != cmp ) 
				m_previousCameraPoint.SendMessage("OnLeave");

			// SendMessage requires a receiver by default, so points are expected to handle
			// OnTravel and OnLeave.
			cmp.SendMessage("OnTravel");

			if(OnTransition != null)
				OnTransition(pinchOut, cmp);

			StartCoroutine(Navigating());
		}
		
		public void SetCurrentCameraPoint( CameraPointBehaviour zCameraPoint, bool UpwardTraversal ) 
		{
			// Shifted even when zCameraPoint is null, though the current point then stays
			// unchanged.
			m_previousCameraPoint = m_currentCameraPoint;

			if (m_currentCameraPoint is NavigationPointBehaviour) 
				m_previousNavPoint = m_currentCameraPoint;

			if ( zCameraPoint ) 
			{
				if ( zCameraPoint is NavigationPointBehaviour) 
				{
					m_currentSubRootPoint = null;
				}

				else if ( zCameraPoint.m_isSubRoot )
				{
					m_currentSubRootPoint = zCameraPoint;
				} 

				m_currentCameraPoint = zCameraPoint;
				// if not subroot nor navigation point we are inspecting / an individual item
			}
		}

		// Move us back to a previous point
		public void PinchOut(bool wasSimulated)
		{
			if(Pinched != null)
				Pinched();

			// A real pinch raises PinchGesture in OnPinch before calling this with false, so it is
			// raised once either way.
			if(wasSimulated && PinchGesture != null)
				PinchGesture();
				
			if ( m_currentCameraPoint is NavigationPointBehaviour) 
			{
				NavigationPointBehaviour navPoint = m_currentCameraPoint as NavigationPointBehaviour;
				if ( navPoint.PinchOutPath != null ) {	
					// PinchTarget takes priority for the destination and hit point. Otherwise the
					// first route entry and its camera position are used.
					if (navPoint.PinchTarget != null) {
						m_finalTarget = navPoint.PinchTarget;
						m_navigationHitPoint = navPoint.PinchTarget.ClickArea.m_tapZonePosition;
					}
					else if (navPoint.PinchOutPath.Count > 0) {
						m_finalTarget = navPoint.PinchOutPath[0];
						m_navigationHitPoint = navPoint.PinchOutPath[0].CameraTransform.transform.position;
					}

					int cnt = navPoint.PinchOutPath.Count;
					// An empty route does nothing.
					if (cnt > 1) {
						NavigatePath( navPoint.PinchOutPath );
					} else if (cnt == 1) {
						NavigateToPoint( navPoint.PinchOutPath[0], false );
					}
				}
			} 
			else 
			{
				// If we're in a subroot and we're in an inspecion point we're in a subroot mode, so don't use
				// multi pathing / not allow traversal up the chain.
				if (m_currentSubRootPoint && m_currentCameraPoint != m_currentSubRootPoint) 
				{
					// Passing true makes CPRequestActivation take its pinch-out branch.
					NavigateToPoint( m_currentSubRootPoint, true );
				} 
				else if ( m_previousNavPoint ) 
				{
					NavigateToPoint( m_previousNavPoint, true );
				}
			}
		}
		
		// pinch in / out information
		void OnPinch( PinchGesture gesture ) 
		{
			// Pinches are ignored while disabled, while another camera is active, or when CanPinch
			// is false.
			if (!enabled || GameSpecificGlobals.GameGlobals.m_cameraManager.ActiveCamera != GameSpecificGlobals.GameGlobals.m_cameraManager.m_mainCamera || !CanPinch)
				return;

			// Finish pinch
			if ( gesture.Phase == ContinuousGesturePhase.Started )
			{
				m_pinchGestureEnded = false;
				m_pinchDirection = gesture.Delta;
			}
			else if ( gesture.Phase == ContinuousGesturePhase.Ended )
			{
				m_pinchGestureEnded = true;
				// Out
				if ( m_pinchDirection < 0 ) 
				{
					if(PinchGesture != null)
						PinchGesture();

					PinchOut(false);
				}
				// In
				else if(gesture.StartSelection)
				{
					CameraPointBehaviour navPoint = gesture.StartSelection.GetComponentInChildren<CameraPointBehaviour>();
					if ( navPoint ) 
					{
						if(Pinched != null)
							Pinched();
						// A pinch-in also passes true, so it takes the same pinch-out branch in
						// CPRequestActivation.
						NavigateToPoint( navPoint, true );
					}
				}
			}
		}
		
		public void RefreshCurrentCameraPointBehaviour()
		{
			// Re-raises OnTransition for the current point without moving the camera.
			if(m_currentCameraPoint)
				if(OnTransition != null)
					OnTransition(false, m_currentCameraPoint);
		}
		
		public int OnCaptureSave( CaptureWriter saver )
		{
			Vector3 pos = m_activeCamera.transform.position;
			Vector3 forward = m_activeCamera.transform.forward;

			saver.Save<Vector3>("Position", ref pos);
			// The forward vector is stored under the key "Rotation".
			saver.Save<Vector3>("Rotation", ref forward);

			saver.SaveReference("CurrentCameraPoint", CurrentCameraPoint);
			saver.SaveReference("PreviousCameraPoint", m_previousCameraPoint);
			saver.SaveReference("CurrentSubRootPoint", m_currentSubRootPoint);
			saver.SaveReference("PreviousNavPoint", m_previousNavPoint);
			saver.SaveNative("StartPointActivated", _activateStartPoint);
			

			// Version number checked by OnCaptureLoad.
			return 1;
		}

		public void OnCaptureLoad(CaptureReader loader, int version)
		{
			// Any version other than 1 throws.
			if (version != 1)
				throw new System.ApplicationException("agggggh");
			
			var cp = loader.LoadReference<CameraPointBehaviour>("CurrentCameraPoint");
			var prev = loader.LoadReference<CameraPointBehaviour>("PreviousCameraPoint");
			m_currentSubRootPoint = loader.LoadReference<CameraPointBehaviour>("CurrentSubRootPoint");
			m_previousNavPoint = loader.LoadReference<CameraPointBehaviour>("PreviousNavPoint");

			Vector3 pos = Vector3.zero;
			Vector3 forward = Vector3.zero;

			loader.Load<Vector3>("Rotation", ref forward);
			loader.Load<Vector3>("Position", ref pos);

			// The camera rotation is restored from the point's CameraTransform, not from the
			// stored vector.
			LoadCurrentCameraPoint( cp, prev, pos, forward );
			_activateStartPoint = loader.LoadNative<bool>("StartPointActivated");
			if(OnTransition != null)
				OnTransition( false, cp );
		}
		
		void LoadCurrentCameraPoint( CameraPointBehaviour cmp, CameraPointBehaviour prev, Vector3 position, Vector3 forward ) 
		{
			// Restores tracking directly, with no OnLeave or OnTravel, no disable window and no
			// sub-root update. The current point must not be null.
			m_previousCameraPoint = prev;
			m_currentCameraPoint = cmp;
			m_currentCameraPoint.Locked = false;
			m_activeCamera.transform.position = position;
			m_activeCamera.transform.rotation = m_currentCameraPoint.CameraTransform.transform.rotation;
			// The behaviour is applied with a zero hit point.
			m_currentCameraPoint.ApplyBehaviour(Vector3.zero);
		}
	}
}
