/*
 * Owns the active camera and the single control scheme attached to it. It listens to the
 * navigation manager's transition event, records whether the last transition zoomed out, and runs
 * the matching in or out reaction coroutine. When a camera point asks for a control scheme, the
 * previous scheme is disabled and destroyed, the previous point is linked into the new point's
 * settings, and a new scheme is created on the active camera. Saving writes nothing and returns 1,
 * and loading reads nothing.
 */
using UnityEngine;
using Belviro.SceneCapture;

namespace CrimeLab
{
	public class CameraManager : MonoBehaviour, IObjectCapture
	{
    	public CameraControls m_globalControls;
		public CameraPointTransitionSettings _camPointTransitionSettings;
		
		[SerializeField]
		FabricEventsReaction m_cameraIn;
		
		[SerializeField]
		FabricEventsReaction m_cameraOut;		

		public Camera m_mainCamera;
		public LayerMask CameraControlScreenMask;

		public Camera ActiveCamera { get; private set;}

	    CameraPointBehaviour _activePOIObject;
		
		bool m_zoomedOutFromChild = false;

		void Awake()
		{
		}

		void Start()
		{
			ActiveCamera = m_mainCamera;

			GameSpecificGlobals.GameGlobals.m_navigationManager.OnTransition += CameraTransitioning;
			
			// Unsubscribes when the globals are destroyed, so the navigation manager stops calling
			// into this component.
			GameSpecificGlobals.GameGlobals.Destroyed += () => {
				GameSpecificGlobals.GameGlobals.m_navigationManager.OnTransition -= CameraTransitioning;
			};
		}

		void OnDestroy()
		{
		}

		public void SetActiveCamera(Camera newCamera)
		{
			// Needs ActiveCamera to be set already, as Start does; the old camera is deactivated
			// before the new one is activated.
			ActiveCamera.gameObject.SetActive(false);
			ActiveCamera = newCamera;
			ActiveCamera.gameObject.SetActive(true);
			
			if(ActiveCamera.GetComponent<CameraControlScheme>())
				ActiveCamera.GetComponent<CameraControlScheme>().Enable();
		}
		
		public CameraPointBehaviour GetPreviousCameraPoint()
		{
			return _activePOIObject;
		}
		public void CameraTransitioning(bool transitionOut, CameraPointBehaviour point)
		{
			// Kept for the next AddControlScheme, which copies it into the arriving point's
			// m_pinchedOutFromPrevious.
			m_zoomedOutFromChild = transitionOut;

			if(transitionOut)
				CameraTransitioningOut();
			else
				CameraTransitioningIn();
		}

		void CameraTransitioningIn()
		{
			if(m_cameraIn)
				StartCoroutine(m_cameraIn.React());
		}

		void CameraTransitioningOut()
		{
			if(m_cameraOut)
				StartCoroutine(m_cameraOut.React());
		}
		
		public CameraControlScheme AddControlScheme(ControlScheme scheme, CameraPointBehaviour sender)
		{
			// Falls back to the main camera when this is called before Start has set ActiveCamera.
			if(!ActiveCamera)
                ActiveCamera = m_mainCamera;
			
			RemovePreviousControlScheme();

			// Clears the flag on the point being left and stores it as the new point's previous
			// point; on the first call there is no previous point, so nothing is linked.
			if(_activePOIObject != null)
            {
				_activePOIObject.Settings.m_pinchedOutFromPrevious = false;
                sender.Settings.m_previousCameraPointObject = _activePOIObject.transform;
            }
            _activePOIObject = sender;
			
			_activePOIObject.Settings.m_pinchedOutFromPrevious = m_zoomedOutFromChild;

			camControlScheme = CameraControlScheme.CreateScheme(ActiveCamera.gameObject, scheme, sender);
			return camControlScheme;
		}
		
		CameraControlScheme camControlScheme;

		void RemovePreviousControlScheme()
		{
			if(camControlScheme)
			{
				camControlScheme.Disable();
				Destroy(camControlScheme);
			}
		}

		public int OnCaptureSave(CaptureWriter saver)
		{
			return 1;
		}

		public void OnCaptureLoad(CaptureReader loader, int version)
		{
		}
    }
}
