/*
 * A clickable camera destination that holds the settings, control scheme, camera transform object
 * and focus point for one place the camera can go. OnTravel, OnArrive and OnLeave each invoke
 * their delegate only when one is assigned. Setting Locked raises LockChanged with the new value.
 * AccessPoints and CanAccessMe return null here and are virtual, as are ToggleInteractions, Awake
 * and Start, so subclasses can supply real behaviour.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CrimeLab
{
	public class CameraPoint : ClickableArea
	{
        [HideInInspector]
        public float m_cameraPointHeight;
        [HideInInspector]
        public float m_cameraPointPositionRadius;
        [HideInInspector]
        public bool m_visualiseAccessibleCameraPoints = false;

		public enum CameraBehaviours
        {
            Navigation,
            Interaction
        };

		/// <summary>
		/// Selects whether this point is used for moving around or for interacting.
		/// </summary>
		[SerializeField]
		public CameraBehaviours m_cameraPointBehaviour = CameraBehaviours.Navigation; 
		
        CameraPointBehaviour m_clickPointBehaviour;
		public CameraSettings _cameraSettings;

		protected ControlScheme m_cameraControlScheme;
		
		[SerializeField]
		protected GameObject m_cameraTransformPoint;

		[SerializeField]
		Transform m_focusPoint;

		[SerializeField]
		protected bool m_isLocked = false;


		public Action<CameraPoint, bool> RequestActivation;

		public System.Action m_OnArrive;
		public System.Action m_OnLeave;
		public System.Action m_OnTravel;

		public System.Action CantAccess;

		public event Action<CameraPoint, bool> LockChanged;

		public Transform ActiveCameraTransform{
			// Reads ActiveCamera, so it needs the camera manager's Start, where ActiveCamera is
			// set, to have run first.
			get {return GameSpecificGlobals.GameGlobals.m_cameraManager.ActiveCamera.transform;}
		}

        public CameraSettings Settings
        {
            get
            {
                return _cameraSettings;
            }
            set
            {
                _cameraSettings = value;
            }
        }

		public virtual List<CameraPoint> AccessPoints()
		{
			return null;
		}

		public GameObject CameraTransform { get {return m_cameraTransformPoint;}}
		
		public ControlScheme Scheme{ 
			get { return m_cameraControlScheme; }
            set { m_cameraControlScheme = value; }
		}

		public bool Locked
		{
			get { return m_isLocked; }
			set {
				// Stores the value before raising LockChanged, so handlers that read Locked see
				// the new state; the event fires even when the value has not changed.
				m_isLocked = value;
				if(LockChanged != null)
					LockChanged(this, m_isLocked);
			}
		}
				
		/// <summary>
		/// Virtual, so subclasses can report a focus other than the serialized transform.
		/// </summary>
		public virtual Transform FocusPoint()
        {
			return m_focusPoint;
        }

		void OnDestroy()
		{
		}

		protected virtual void Awake(){}
		protected virtual void Start(){}
		
		protected virtual CameraPoint CanAccessMe(CameraPoint currentPoint){return null;}
		
		public void OnTravel()
		{
			if(m_OnTravel != null)
				m_OnTravel();
		}

		public void OnArrive()
		{
			if(m_OnArrive != null)
				m_OnArrive();
		}

		public void OnLeave()
		{
			if(m_OnLeave != null)
				m_OnLeave();
		}
		
		public virtual void ToggleInteractions(bool value){}
    }
}
