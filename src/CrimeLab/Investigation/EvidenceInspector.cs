/*
 * Opens an inspection view for one scene or evidence object at a time and closes it again. Around
 * that view it switches camera culling masks, the lights, UV mode and sound reactions.
 * RequestNewEvidenceToShow picks a path by the object's type. Scene objects stay in place under
 * the scene camera. Evidence objects are swapped for a separate inspector model under the object
 * camera, with m_lights turned on. After choosing the path, it saves the camera's masks, wires the
 * UI through HookEvents, and adds unsubscribe handlers to the Closed event. CloseInspector undoes
 * all of this: it raises Closed once, runs the ClosingFunction that matches the path, restores the
 * saved masks and destroys the UI object.
 */
using System;
using UnityEngine;
using CrimeLab;
using Belviro;
using Belviro.Core;
using System.Collections.Generic;
using System.Collections;
using Belviro.Localisation;
using CrimeLab.SceneReaction;

namespace CrimeLab.Investigation
{

    public class EvidenceInspector : MonoBehaviour {

        /// <summary>
        /// Each open calls RequestOpen on this listener and then reads the UI instance it exposes.
        /// </summary>
        [SerializeField] private EvidenceInspectorStateListener m_inspectorStateListener;
        /// <summary>
        /// Set afresh on every open from the listener, and its game object is destroyed at the end
        /// of CloseInspector. Between a close and the next open it refers to the destroyed
        /// instance.
        /// </summary>
        private EvidenceInspectorUI m_evidenceInspectorUI;

        [SerializeField]
        private UISprite m_inspectorControlArea;
        public GameObject[] m_lights;
        public Light m_UVLIght;
        public GameObject m_uvOverlay;

        [SerializeField]
        private FabricEventsReaction m_inspectorOpened, m_inspectorClosed, m_discoveryProgressStarted, m_discoveryProgressCompleted,
            m_discoveryProgressCancelled,m_scanCompleteWithNoEvidence,m_newEvidenceDiscovered,m_uvModeActivated,m_uvModeDeActivated;

        LocalisationBehaviour m_localisation;

        [SerializeField]
        private ScalarProperty m_scanProgress;

        private IDisposable m_inputLock, m_navigationLock, m_sceneBlur;

        [SerializeField] UnityEngine.GameObject m_evidenceViewCamera;
        /// <summary>
        /// Captured once in Start and reapplied by DefaultCameraTransformation each time an
        /// evidence object opens in the inspector.
        /// </summary>
        private Vector3 m_evidenceCameraDefaultPosition;
        private Quaternion m_evidenceCameraDefaultRotation;

        [SerializeField] Camera m_sceneInspectionCamera, m_objectInspectionCamera;
        /// <summary>
        /// Holds the scene camera or the object camera, depending on the open path. It is null
        /// while the inspector is closed, so the UV toggles only work while it is open.
        /// </summary>
        private Camera m_camera;
        [SerializeField] UICamera m_mainUICamera;

        private EvidenceInspectorObject m_currentActiveEvidenceObject;

        private InspectionObject m_currentInspectionObject;

        [SerializeField] LayerMask m_uvOnCullingMask;
        [SerializeField] LayerMask m_EvidenceInspectorCullingMask;
        /// <summary>
        /// Both masks are read from m_camera at open, before the inspector layers are added, and
        /// are written back in CloseInspector.
        /// </summary>
        LayerMask m_defaultCullingMask;
        LayerMask m_defaultEventCullingMask;

        private NavigationManager m_navManager;

        public bool isOpen { get { return m_alreadyOpen; } }
        private bool m_uvModeActive = false;
        private bool m_alreadyOpen;
        /// <summary>
        /// True from the UI's StartedScan event until a cancel or either kind of completion. While
        /// true, Update raises ScanInProgress every frame.
        /// </summary>
        public bool Scanning { get; private set; }

        /// <summary>
        /// Works as a one-shot list for the current session: HookEvents adds unsubscribe handlers
        /// to it, and CloseInspector invokes it and then clears it.
        /// </summary>
        public event Action Closed;
        public event Action InspectorClosed;
        public event Action EvidenceObjectChanged;
        public event Action ScanInitiated;
        public event Action ScanInProgress;

        /// <summary>
        /// Must run before the first open, because the inspector path uses the default camera pose
        /// and both paths use m_navManager. The scene camera falls back to the camera manager's
        /// active camera only when none is assigned.
        /// </summary>
        void Start()
        {
            if (m_localisation == null)
            {
                m_localisation = SingletonManager.GetFromInterface<LocalisationBehaviour>();
            }
            m_evidenceCameraDefaultPosition = m_evidenceViewCamera.transform.position;
            m_evidenceCameraDefaultRotation = m_evidenceViewCamera.transform.rotation;

            m_navManager = FindObjectOfType<NavigationManager>();

            if (m_sceneInspectionCamera == null)
            {
                m_sceneInspectionCamera = GameSpecificGlobals.GameGlobals.m_cameraManager.ActiveCamera;
            }
        }

        /// <summary>
        /// Dropping the subscriber lists stops handlers from other objects being held by this
        /// destroyed component.
        /// </summary>
        void OnDestroy()
        {
            Closed = null;
            InspectorClosed = null;
            EvidenceObjectChanged = null;
            ScanInitiated = null;
        }

        /// <summary>
        /// Does nothing when UV is already on. UI events are limited to the UV layers, and those
        /// layers are added on top of the current culling mask, so the inspector layers stay
        /// visible.
        /// </summary>
        public void TurnUVOn()
        {
            if (m_uvModeActive)
            {
                return;
            }

            m_uvOverlay.SetActive(true);
            m_uvModeActive = true;
            UICamera cam = m_camera.GetComponent<UICamera>();
            cam.eventReceiverMask = m_uvOnCullingMask.value;

            m_camera.cullingMask |= m_uvOnCullingMask.value;

            if (m_uvModeActivated != null)
            {
                StartCoroutine(m_uvModeActivated.React());
            }

            if (m_UVLIght != null)
            {
                m_UVLIght.gameObject.SetActive(true);
            }
        }

        public void TurnUVOff()
        {
            if (!m_uvModeActive)
            {
                return;
            }

            m_uvOverlay.SetActive(false);
            m_uvModeActive = false;
            // Rebuilds the mask rather than removing the UV bits. For example, with a saved
            // default of 0b0001, inspector layers 0b0100 and UV layers 0b1000, turning UV on gives
            // 0b1101 and turning it off gives 0b0101.
            m_camera.cullingMask = m_EvidenceInspectorCullingMask.value | m_defaultCullingMask.value;
            UICamera cam = m_camera.GetComponent<UICamera>();
            cam.eventReceiverMask = m_EvidenceInspectorCullingMask.value;

            if (m_UVLIght != null)
            {
                m_UVLIght.gameObject.SetActive(false);
            }


            if (m_uvModeDeActivated != null)
            {
                StartCoroutine(m_uvModeDeActivated.React());
            }
        }

        /// <summary>
        /// The order of steps matters. Closed runs first, while m_currentActiveEvidenceObject is
        /// still set, so the unsubscribe handlers in EvidenceGivenDirectly reach the right object.
        /// ClosingFunction runs before m_currentInspectionObject and m_camera are cleared, because
        /// both close paths use them.
        /// </summary>
        public void CloseInspector()
        {
            if (m_inspectorClosed != null)
            {
                StartCoroutine(m_inspectorClosed.React());
            }
            m_inspectorControlArea.gameObject.SetActive(false);

            if (EvidenceObjectChanged != null)
            {
                EvidenceObjectChanged();
            }

            if (m_inputLock != null)
            {
                m_inputLock.Dispose();
            }
            if (m_navigationLock != null)
            {
                m_navigationLock.Dispose();
                m_navigationLock = null;
            }
            if (m_sceneBlur != null)
            {
                m_sceneBlur.Dispose();
            }

            // Clearing Closed after invoking it means each session's unsubscribe handlers run
            // exactly once and are not carried into the next open.
            if (Closed != null)
            {
                Closed();
                Closed = null;
            }

            if (InspectorClosed != null)
            {
                InspectorClosed();
            }

            if (ClosingFunction != null)
            {
                ClosingFunction();
            }

            // Restores the masks saved in RequestNewEvidenceToShow. This must come before m_camera
            // is nulled just below.
            m_camera.cullingMask = m_defaultCullingMask.value;
            UICamera cam = m_camera.GetComponent<UICamera>();
            cam.eventReceiverMask = m_defaultEventCullingMask.value;

            m_currentInspectionObject = null;
            m_camera = null;

            m_alreadyOpen = false;
            Scanning = false;

            if (m_evidenceInspectorUI.gameObject)
            {
                Destroy(m_evidenceInspectorUI.gameObject);
            }
        }

        /// <summary>
        /// The params array lets callers pass either one object or a whole array such as m_lights.
        /// </summary>
        void ToggleUIGameObjects(bool value,params GameObject[] values)
        {
            foreach (var obj in values)
            {
                obj.SetActive(value);
            }
        }

        private delegate void ClosingFunctionalityDelegate();

        /// <summary>
        /// Sets CanInteract on every IInteraction found under root, which enables or blocks
        /// interaction with the inspector model.
        /// </summary>
        void ToggleUserInteractions(bool value, GameObject root)
        {
            foreach (var inter in root.GetInterfacesInChildren<IInteraction>())
            {
                inter.CanInteract = value;
            }
        }

        public void DefaultCameraTransformation()
        {
            m_evidenceViewCamera.transform.rotation = m_evidenceCameraDefaultRotation;
            m_evidenceViewCamera.transform.position = m_evidenceCameraDefaultPosition;
        }

        /// <summary>
        /// Returns the object's logic to the Scene state. Clearing the active object also ends the
        /// FollowMainCamera loop on its next frame. The Pinched handler removed here is the one
        /// added in OpenObjectInScene.
        /// </summary>
        private void CloseFromScene()
        {
            m_currentInspectionObject.SwitchLogicTo(LogicState.Scene);
            m_currentActiveEvidenceObject = null;

            m_navManager.Pinched -= m_evidenceInspectorUI.PinchedToExit;
        }

        /// <summary>
        /// Reverses OpenObjectInInspector: it shows the scene object, turns the lights off,
        /// disables interactions and hides the model. It removes the PinchGesture handler, which is
        /// a different event from the scene path's Pinched.
        /// </summary>
        private void CloseFromInspector()
        {
            EvidenceInspectionObject evidenceInspectionObject = m_currentInspectionObject as EvidenceInspectionObject;

            ToggleUIGameObjects(true, evidenceInspectionObject.ObjectInScene);
            ToggleUIGameObjects(false, m_lights);
            ToggleUserInteractions(false, evidenceInspectionObject.EvidenceInspectorObject.gameObject);
            m_currentActiveEvidenceObject.gameObject.SetActive(false);
            m_currentActiveEvidenceObject = null;

            m_navManager.PinchGesture -= m_evidenceInspectorUI.PinchedToExit;
            m_navManager.RefreshCurrentCameraPointBehaviour();
        }

        /// <summary>
        /// Assigned on each open to the close routine that matches the open path, and invoked from
        /// CloseInspector.
        /// </summary>
        private ClosingFunctionalityDelegate ClosingFunction;

        /// <summary>
        /// m_camera is assigned before the coroutine starts, because StartCoroutine runs the first
        /// loop step at once and that step reads m_camera.
        /// </summary>
        private void OpenObjectInScene()
        {
            m_currentInspectionObject.SwitchLogicTo(LogicState.Inspection);
            m_navManager.Pinched += m_evidenceInspectorUI.PinchedToExit;
            m_camera = m_sceneInspectionCamera;
            StartCoroutine(FollowMainCamera());
        }

        /// <summary>
        /// Relies on the object being an EvidenceInspectionObject, since RequestNewEvidenceToShow
        /// sends every non-scene object here.
        /// </summary>
        private void OpenObjectInInspector()
        {
            EvidenceInspectionObject evidenceInspectionObject = m_currentInspectionObject as EvidenceInspectionObject;

            ToggleUIGameObjects(true, m_lights);
            DefaultCameraTransformation();
            ToggleUIGameObjects(false, evidenceInspectionObject.ObjectInScene);
            evidenceInspectionObject.EvidenceInspectorObject.gameObject.SetActive(true);
            ToggleUserInteractions(true, evidenceInspectionObject.EvidenceInspectorObject.gameObject);
            m_navManager.PinchGesture += m_evidenceInspectorUI.PinchedToExit;
            m_camera = m_objectInspectionCamera;

            // The handle returned here is disposed in CloseInspector, which ends the scene blur.
            m_sceneBlur = SceneFadeDirector.Request();
        }

        /// <summary>
        /// Requests are ignored while a session is open. An evidence object with no scene object is
        /// rejected before any state changes.
        /// </summary>
        public void RequestNewEvidenceToShow(InspectionObject inspectionObject)
        {
            if (m_alreadyOpen)
            {
                return;
            }

            if (inspectionObject is EvidenceInspectionObject)
            {
                if ((inspectionObject as EvidenceInspectionObject).ObjectInScene == null)
                {
                    return;
                }
            }

            // Set before any other work so that a second request made during opening is dropped.
            m_alreadyOpen = true;

            if (m_inspectorOpened != null)
            {
                StartCoroutine(m_inspectorOpened.React());
            }

            m_currentInspectionObject = inspectionObject;

            m_currentActiveEvidenceObject = inspectionObject.EvidenceInspectorObject;

            // The UI must exist before the path methods run, because they subscribe its handlers
            // to navigation gestures.
            m_inspectorStateListener.RequestOpen();
            m_evidenceInspectorUI = m_inspectorStateListener.InspectorUI;

            if (inspectionObject is SceneInspectionObject)
            {
                ClosingFunction = CloseFromScene;
                OpenObjectInScene();
            }
            else
            {
                ClosingFunction = CloseFromInspector;
                OpenObjectInInspector();
                // The handler is declared as null first so the lambda can refer to itself. On its
                // first DisableObject event it restores the scene object and unsubscribes, so it
                // runs at most once.
                Action disableObject = null;
                disableObject = () =>
                {
                    EvidenceInspectionObject eio = inspectionObject as EvidenceInspectionObject;
                    eio.EvidenceInspectorObject.gameObject.SetActive(false);
                    eio.ObjectInScene.SetActive(true);
                    m_evidenceInspectorUI.DisableObject -= disableObject;
                };

                m_evidenceInspectorUI.DisableObject += disableObject;
            }

            // Saves the camera's masks before the inspector layers are added. For example, a
            // culling mask of 0b0011 with inspector layers 0b0100 becomes 0b0111 while open and
            // goes back to 0b0011 on close.
            m_defaultCullingMask = m_camera.cullingMask;

            m_camera.cullingMask |= m_EvidenceInspectorCullingMask.value;

            UICamera cam = m_camera.GetComponent<UICamera>();
            m_defaultEventCullingMask = cam.eventReceiverMask;
            // While the inspector is open, UI events reach only the inspector layers.
            cam.eventReceiverMask = m_EvidenceInspectorCullingMask.value;

            HookEvents();
        }

        /// <summary>
        /// The drag area is shown and bound only when the active object has an EvidenceModelView.
        /// Each scan helper adds its own handler and a matching removal to Closed. SetUp runs only
        /// after all of these handlers are attached.
        /// </summary>
        private void HookEvents()
        {
            EvidenceModelView evView = m_currentActiveEvidenceObject.GetComponentInChildren<EvidenceModelView>();
            if (evView != null)
            {
                m_inspectorControlArea.gameObject.SetActive(true);
                evView.m_dragPlane = m_inspectorControlArea;
                evView.m_camera = m_evidenceViewCamera.GetComponent<Camera>();

                m_camera.cullingMask |= m_EvidenceInspectorCullingMask.value;
            }

            m_evidenceInspectorUI.UVTurnedOn += () =>
            {
                TurnUVOn();
            };

            m_evidenceInspectorUI.UVTurnedOff += () =>
            {
                TurnUVOff();
            };

            m_evidenceInspectorUI.UIRequestedClose += () =>
            {
                CloseInspector();
            };

            StartScan();

            ScanCancelled();

            CompletedScanNoEvidence();

            CompletedScanWithEvidence();

            EvidenceGivenDirectly();

            m_evidenceInspectorUI.SetUp(m_currentActiveEvidenceObject, m_localisation, m_mainUICamera);

            // Forwards the UI's scan progress value to the shared scalar property on every change.
            m_evidenceInspectorUI.ScanProgress += x =>
            {
                m_scanProgress.NotifyChanged(x);
            };
        }

        /// <summary>
        /// Besides unsubscribing, the Closed handler clears all ScanInitiated listeners, so outside
        /// listeners must subscribe again for each session.
        /// </summary>
        void StartScan()
        {
            Action ScanStarted = () =>
            {
                if (m_discoveryProgressStarted != null)
                {
                    StartCoroutine(m_discoveryProgressStarted.React());
                }
                Scanning = true;
                if (ScanInitiated != null)
                {
                    ScanInitiated();
                }
            };
            m_evidenceInspectorUI.StartedScan += ScanStarted;
            Closed += () =>
            {
                m_evidenceInspectorUI.StartedScan -= ScanStarted;
                ScanInitiated = null;
            };
        }

        /// <summary>
        /// ScanInProgress fires once per frame for as long as a scan is running.
        /// </summary>
        void Update()
        {
            if (Scanning)
            {
                if (ScanInProgress != null)
                {
                    ScanInProgress();
                }
            }
        }

        /// <summary>
        /// A cancel stops the per-frame ScanInProgress events and plays the cancel reaction.
        /// </summary>
        void ScanCancelled()
        {
            Action CancelledScan = () =>
            {
                if (m_discoveryProgressCancelled != null)
                {
                    StartCoroutine(m_discoveryProgressCancelled.React());
                }
                Scanning = false;
            };
            m_evidenceInspectorUI.CancelledScan += CancelledScan;

            Closed += () =>
            {
                m_evidenceInspectorUI.CancelledScan -= CancelledScan;
            };
        }

        /// <summary>
        /// A completion with nothing found also clears Scanning, which ends the per-frame events.
        /// </summary>
        void CompletedScanNoEvidence()
        {
            Action CompletedScanWithNoEvidence = () =>
            {
                Logging.Log("COMPLETED AND GOT NO EVIDENCE!!");

                if (m_scanCompleteWithNoEvidence != null)
                {
                    StartCoroutine(m_scanCompleteWithNoEvidence.React());
                }
                Scanning = false;
            };
            m_evidenceInspectorUI.CompletedScanNoEvidence += CompletedScanWithNoEvidence;

            Closed += () =>
            {
                m_evidenceInspectorUI.CompletedScanNoEvidence -= CompletedScanWithNoEvidence;
            };
        }

        /// <summary>
        /// A completion that found evidence plays its own reaction and clears Scanning.
        /// </summary>
        void CompletedScanWithEvidence()
        {
            Action CompletedScanWithEvidence = () =>
            {

                Logging.Log("COMPLETED AND GOT EVIDENCE!!");
                if (m_discoveryProgressCompleted != null)
                {
                    StartCoroutine(m_discoveryProgressCompleted.React());
                }
                Scanning = false;

            };
            m_evidenceInspectorUI.CompletedScanWithEvidence += CompletedScanWithEvidence;

            Closed += () =>
            {
                m_evidenceInspectorUI.CompletedScanWithEvidence -= CompletedScanWithEvidence;
            };
        }

        /// <summary>
        /// Subscribes to the object itself rather than the UI, so the discovery sound plays
        /// whenever the object reports new evidence during the session.
        /// </summary>
        void EvidenceGivenDirectly()
        {
            Action<Evidence> EvidenceDiscovered = e =>
            {
                if (m_newEvidenceDiscovered != null)
                {
                    StartCoroutine(m_newEvidenceDiscovered.React());
                }
            };
            m_currentActiveEvidenceObject.newEvidenceDiscovered += EvidenceDiscovered;

            Closed += () =>
            {
                m_currentActiveEvidenceObject.newEvidenceDiscovered -= EvidenceDiscovered;
            };
        }

        /// <summary>
        /// Copies the current camera's pose once, unlike FollowMainCamera, which repeats the copy
        /// every frame.
        /// </summary>
        private void SnapToMainCamera()
        {
            m_evidenceViewCamera.transform.position = m_camera.transform.position;
            m_evidenceViewCamera.transform.rotation = m_camera.transform.rotation;
        }

        /// <summary>
        /// Keeps the evidence view camera matched to m_camera every frame until CloseFromScene
        /// clears the active object.
        /// </summary>
        private IEnumerator FollowMainCamera()
        {
            while (m_currentActiveEvidenceObject != null)
            {
                m_evidenceViewCamera.transform.position = m_camera.transform.position;
                m_evidenceViewCamera.transform.rotation = m_camera.transform.rotation;
                yield return null;
            }
        }

        /// <summary>
        /// An empty or null key returns a fixed message and never reaches the localisation lookup.
        /// </summary>
        private string LocaliseText(string namedTextString)
        {
            if (!String.IsNullOrEmpty(namedTextString))
            {
                return m_localisation.GetText(namedTextString);
            }

            // return if no string
            return "Named text string not set";
        }
    }
}
