/*
 * Camera point for close inspection. Start collects the IInteraction components under the listed
 * objects, and under runtime identities as they resolve, and disables each of them. They are
 * enabled on travel or on arrival depending on m_enableInteractionsOnArrive, and disabled on
 * leave. A click on an unlocked point adds an orbit control scheme, which starts once the movement
 * completes, and tweens the camera's rotation with iTween, which calls OnArrive when done.
 */
using Belviro.SceneCapture;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CrimeLab
{
	public class InspectionPointBehaviour : CameraPointBehaviour
	{
		[SerializeField]
		private bool m_enableInteractionsOnArrive;
		[SerializeField]
		protected Transform m_focusPoint;
		[SerializeField]
		protected bool m_canTapToOther = false;
		[SerializeField]
		protected List<GameObject> m_objectsWhichContainInteractions;
		[SerializeField]
		protected List<Belviro.Core.RuntimeIdentity> m_objectRIDwithInteractions;
		[SerializeField]
		protected List<IInteraction> m_cameraPointInteractions;

		[SerializeField]
		protected NavigationPointBehaviour m_accessPoint;
		protected IDisposable m_blur;
		[SerializeField]
		public bool m_autoZoomIfOnPath = true;
		public bool CanTapToOtherPoint
		{
			get { 
				return m_canTapToOther; 
			}
		}
		#region Unity
		protected override void Start ()
		{
			base.Start ();
			m_cameraPointInteractions = new List<IInteraction>();
			foreach (var rid in m_objectRIDwithInteractions)
			{
				var identity = rid;
				// Interactions from an identity are gathered inside its WhenResolved callback, and
				// this path adds them without the duplicate check used below.
				identity.WhenResolved((go) =>
				{
					IEnumerable objects = go.GetInterfacesInChildren<IInteraction>();
					foreach(var obj in objects)
					{
						IInteraction i = obj as IInteraction;
						i.CanInteract = false;
						m_cameraPointInteractions.Add(i);
					}
				});
			}
			foreach(GameObject go in m_objectsWhichContainInteractions)
			{
				IEnumerable objects = go.GetInterfacesInChildren<IInteraction>();
				foreach(var obj in objects)
				{
					IInteraction i = obj as IInteraction;
					i.CanInteract = false;
					if (!m_cameraPointInteractions.Contains(i))
					{
						m_cameraPointInteractions.Add (i);
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// Seeds the path with this point and searches 8 levels deep. The search has succeeded only
		/// if currentPoint was reached. Removing it leaves the list ordered from this destination
		/// back to the point next to the current one, such as [T, A] from [T, A, C].
		/// shortestDistance is left untouched.
		/// </summary>
		public override List<CameraPointBehaviour> GetCameraPath(CameraPointBehaviour currentPoint, ref float shortestDistance)
		{
			if (AccessPoints.Count == 0)
			{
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
		/// <summary>
		/// Reads the raw m_isLocked field, not the Locked property, so canLock is not consulted
		/// here.
		/// </summary>
		public override bool ApplyBehaviour (Vector3 clickPoint)
		{
			if( m_isLocked)
			{
				return false;
			}
			else
			{
				AddControlScheme(false);

				StartCoroutine(RotateCamera());
				return true;
			}
		}

		/// <summary>
		/// Declared virtual rather than override, so it hides
		/// CameraPointBehaviour.AddControlScheme. A call made through a CameraPointBehaviour
		/// reference runs the empty base method instead.
		/// </summary>
		public virtual void AddControlScheme(bool autoControl)
		{
			CameraManager cameraMgr = GameSpecificGlobals.GameGlobals.m_cameraManager;
            CameraControlScheme controlScheme = cameraMgr.AddControlScheme(ControlScheme.OrbitControl, this);
			// Delay the camera auto-control until we are at the end of the transition.
			if (!autoControl)
			{
				StartControlOnTransition(controlScheme);
			}
			else
			{
				controlScheme.StartControl();
			}
		}
		public override bool ContainsInteraction (InputInteraction i)
		{
			return m_cameraPointInteractions.Contains(i);
		}
		public override Transform FocusPoint ()
		{
			return m_focusPoint;
		}
		#region Transitions		
		public override void SetTransitionTransform()
		{
		}		
	
		protected override IEnumerator TweenFOV(float speed)
		{
			yield return StartCoroutine(base.TweenFOV(speed));
		}
		
		/// <summary>
		/// After a 0.01 s wait, rotates the active camera to the camera transform point's rotation,
		/// then sends OnArrive to this object when the tween ends.
		/// </summary>
		protected override IEnumerator RotateCamera()
		{
			yield return new WaitForSeconds(.01f);
	
			iTween.RotateTo(this.ActiveCameraTransform.gameObject, iTween.Hash("name","Rotate","rotation", CameraTransform.transform, "time",m_rotationTransitionTime,"easetype", m_rotationEasing, "oncompletetarget",gameObject,"oncomplete", "OnArrive"));
		}
		protected override IEnumerator MoveCamera()
		{
			yield return new WaitForSeconds (.01f);

			iTween.MoveTo(this.ActiveCameraTransform.gameObject, iTween.Hash("name","Translate","position", CameraTransform.transform, "time", m_positionTransitionTime,"easetype", m_positionEasing, "oncompletetarget",gameObject,"oncomplete", "OnArrive"));
		}
		#endregion
		public override bool CanBeAccessedDirectly (CameraPointBehaviour request)
		{
			return base.CanBeAccessedDirectly(request);
		}
		public override void OnArrive()
		{
			base.OnArrive();
			if (m_enableInteractionsOnArrive)
			{
				this.ToggleInteractions(true);
			}
		}
		/// <summary>
		/// Interactions are enabled here when the flag is off, and in OnArrive when it is on, so
		/// they are switched on exactly once per visit.
		/// </summary>
		public override void OnTravel ()
		{
			base.OnTravel ();
			if(!m_enableInteractionsOnArrive)
			{
				this.ToggleInteractions(true);
			}
		}
		public override void OnLeave()
		{
			base.OnLeave();
			ToggleInteractions(false);
		}
		#region Input
		/// <summary>
		/// Interactions outside a non-empty allowed list keep their current CanInteract value.
		/// </summary>
		public override void ToggleInteractions(bool value)
		{
			if(m_cameraPointInteractions == null)
			{
				return;
			}
			foreach(var i in m_cameraPointInteractions)
			{
				if (m_onlyAllowTheseInteractions == null)
				{
					i.CanInteract = value;
				}
				else if (m_onlyAllowTheseInteractions.Count == 0 || m_onlyAllowTheseInteractions.Contains(i))
				{
					i.CanInteract = value;
				}
			}
		}
		#endregion
	}
}
