/*
 * Inspection point bound to an evidence object. When one is assigned, the point starts locked and
 * unlocks after the object first requests its evidence panel. Paths and direct access are offered
 * only while a raycast from the camera to the panel point hits nothing. Arrival asks the evidence
 * inspector to show the evidence. When the inspector closes while this is the current point, the
 * navigation manager is sent on toward the unlocked access points.
 */
using Belviro.SceneCapture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
	public class EvidenceInspectionPointBehaviour : InspectionPointBehaviour
	{
		[SerializeField]
		bool m_needMainCameraControl = false;
		
		[SerializeField]		
		InspectionObject m_evidenceObject;		// the associated inspection object, this object will communicate with our evidence inspector
		private CrimeLab.Investigation.EvidenceInspector m_evidenceInspector;
		private Transform m_mainCamera;
		private CrimeLab.Investigation.EvidencePanel.EvidenceInfoListener m_evidenceInfoListener;
		// used to check whether the info panel is visible from the main camera

		protected override void Start ()
		{
			base.Start ();
			m_evidenceInspector = GameSpecificGlobals.GameGlobals.m_evidenceInspector;
			m_mainCamera = GameSpecificGlobals.GameGlobals.m_cameraManager.ActiveCamera.transform;
			m_evidenceInfoListener = FindObjectOfType<CrimeLab.Investigation.EvidencePanel.EvidenceInfoListener>();
			// Set up our object stuff
			
			Action closed = delegate { 
				// Acts only when this is the current camera point. AutoMoveTo is called for each
				// unlocked access point in turn, not just the first.
				if (m_navManager.CurrentCameraPoint == this)
				{
					foreach(var accessPoints in m_pointsThatCanAccessThis)
					{
						if (!accessPoints.Locked)
						{
							m_navManager.AutoMoveTo(accessPoints, false);
						}
					}
				}
			};
			m_evidenceInspector.InspectorClosed += closed;
			// Removes the handler when this object is destroyed, so the inspector's event does not
			// keep calling into a destroyed point.
			Belviro.Core.ComponentEvents.Get(gameObject).Destroyed += () => m_evidenceInspector.InspectorClosed -= closed;

			// Locked = true has effect only if canLock is set. The handler below removes itself,
			// so the deferred unlock happens once, at the end of the frame of the first panel
			// request.
			if(m_evidenceObject){
				Locked = true;
				Action requested = null;
				requested = delegate {
					StartCoroutine(ChangeLockStateNextFrame(false));
					m_evidenceObject.EvidencePanelRequested -= requested;
				};			
				
				m_evidenceObject.EvidencePanelRequested += requested;
			}

		}
		
		/// <summary>
		/// Same search as the inspection base class, but it returns null while the evidence panel
		/// is hidden from the camera.
		/// </summary>
		public override List<CameraPointBehaviour> GetCameraPath(CameraPointBehaviour currentPoint, ref float shortestDistance)
		{
			if (AccessPoints.Count == 0)
			{
				return null;
			}
			
			if(!EvidencePanelVisible()) {
				return null;
			}

			List<CameraPointBehaviour>path = new List<CameraPointBehaviour>();
			path.Add(this);

			this.FillPathRecursive(currentPoint, this, null, path, 8);
			if (path.Contains(currentPoint))
			{
				path.Remove(currentPoint);
				return path;
			}
			return null;
		}

		public override bool CanBeAccessedDirectly (CameraPointBehaviour request)
		{
			bool accessible = base.CanBeAccessedDirectly(request);
			bool panelVisible = EvidencePanelVisible();
			return accessible && panelVisible;
			
		}

		/// <summary>
		/// Overrides InspectionPointBehaviour's version, so ApplyBehaviour reaches it. Unless main
		/// camera control is needed, the orbit scheme is marked m_NoMovement.
		/// </summary>
		public override void AddControlScheme(bool autoControl)
		{
			CameraManager cameraMgr = GameSpecificGlobals.GameGlobals.m_cameraManager;
			CameraControlScheme controlScheme = cameraMgr.AddControlScheme(ControlScheme.OrbitControl, this);

			// Delay the camera auto-control until we are at the end of the transition.
			if (!autoControl)
				StartControlOnTransition(controlScheme);
			else
				controlScheme.StartControl();
			if (!m_needMainCameraControl)
					controlScheme.m_NoMovement = true;
		}
		
		private IEnumerator ChangeLockStateNextFrame(bool newValue)
		{
			yield return new WaitForEndOfFrame();
			Locked = newValue;
		}
		
		public override void OnArrive()
		{
			if (m_evidenceObject)
			{
				m_evidenceInspector.RequestNewEvidenceToShow(m_evidenceObject);
			}
			
			base.OnArrive();
		}

		public override void OnTravel ()
		{
			base.OnTravel ();
		}

		/// <summary>
		/// With no evidence object, the panel counts as visible. Otherwise a ray runs from the
		/// camera position captured in Start to PanelPoint, limited to that exact distance and to
		/// the listener's layer mask. Any hit counts as hidden.
		/// </summary>
		private bool EvidencePanelVisible() {
			if (!m_evidenceObject)
				return true;
			Vector3 dir = m_evidenceObject.PanelPoint.position - m_mainCamera.position; 					// this can provide the direction
			Ray ray = new Ray(m_mainCamera.position, dir);													// make a ray
			RaycastHit hit;																					// make a RayCastHit
			Physics.Raycast(ray, out hit, dir.magnitude, (int)m_evidenceInfoListener.m_ignoreLayerInVisibilityTest);								// sends the ray out
			return hit.collider == null;
		}
	}
}
