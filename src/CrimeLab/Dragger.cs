/*
 * Turns press and drag events from the colliders under this object into world-space movement along
 * a plane, and raises events for listeners. Connect hooks handlers onto each child collider's
 * UIEventListener and, when m_blockCameraIfCan is set, requests a CameraMovementBlocker there;
 * Disconnect undoes both. Presses add a DragInfo per touch and releases remove it, with Touched
 * firing on the first add and Released on the last removal. Each drag casts the touch ray onto a
 * plane through that touch's last world point, and only for the earliest listed touch raises
 * Dragged with the step since the previous point. Update clears leftover records once no touches
 * remain.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Belviro;

namespace CrimeLab
{
    public class Dragger : MonoBehaviour
    {
        /// <summary>
        /// One drag step: from is the previous world point and to is the new one, both on plane,
        /// and ray is the touch ray that produced to.
        /// </summary>
        public struct Drag
        {
            public Vector3 from;
            public Vector3 to;
            public Plane plane;
            public Ray ray;
            /// <summary>
            /// For example, from (0,0,0) and to (1,2,0) give a delta of (1,2,0).
            /// </summary>
            public Vector3 delta
            {
                get
                {
                    return to - from;
                }
            }

            public PlaneChoice planeChoice;

            public Drag(Vector3 _from, Vector3 _to, Plane _plane, Ray _ray, PlaneChoice _planeChoice)
            {
                from = _from;
                to = _to;
                plane = _plane;
                ray = _ray;
                planeChoice = _planeChoice;
            }
        }

        /// <summary>
        /// CAMERA_SPACE drags on a plane facing the camera; FROM_TRANSFORM uses the forward axis of
        /// m_dragPlaneOrientation as the plane normal.
        /// </summary>
        public enum PlaneChoice
        {
            CAMERA_SPACE,
            FROM_TRANSFORM
        }

        [SerializeField]
        protected bool m_blockCameraIfCan = true;

        /// <summary>
        /// Where the plane that is being dragged along lives.
        /// </summary>
        [SerializeField]
        private PlaneChoice m_planeChoice = PlaneChoice.FROM_TRANSFORM;

        /// <summary>
        /// If the plane is one you pick, where it starts.
        /// </summary>
        [SerializeField]
        private Transform m_dragPlaneOrientation;

        public System.Action Touched;
        public System.Action Released;
        public System.Action DragEnded;

        /// <summary>
        /// Per-touch record; m_lastFrameWorldPos starts at the press hit point and advances on each
        /// successful drag, anchoring the drag plane for that touch.
        /// </summary>
        class DragInfo
        {
            public UICamera.MouseOrTouch m_touch;
            public Vector3 m_lastFrameWorldPos;

            public DragInfo(UICamera.MouseOrTouch touch, Vector3 lastFrameWorldPos)
            {
                m_touch = touch;
                m_lastFrameWorldPos = lastFrameWorldPos;
            }
        }

        /// <summary>
        /// Order matters: the record at index 0 is the only one whose drags raise Dragged.
        /// </summary>
        private List<DragInfo> m_dragInfos = new List<DragInfo>();

        public bool IsDragInProgress { get; private set; }

        private Vector3 m_lastFrameWorldPos = new Vector3();

        /// <summary>
        /// Without this check a FROM_TRANSFORM dragger would dereference a null transform in
        /// GetDragPlaneNormal on its first drag.
        /// </summary>
        public void Start()
        {
            if (m_planeChoice == PlaneChoice.FROM_TRANSFORM && m_dragPlaneOrientation == null)
            {
                throw new System.ApplicationException(string.Format("Dragger on \"{0}\" needs a drag plane orientation.", gameObject.name));
            }
        }

        private void onDragEnded(GameObject owner)
        {
            if (DragEnded != null)
            {
                DragEnded();
            }
        }

        /// <summary>
        /// UICamera.currentTouch identifies which pointer caused the event; down is true on press
        /// and false on release.
        /// </summary>
        private void ColliderPressed(GameObject pressee, bool down)
        {
            UICamera.MouseOrTouch touch = UICamera.currentTouch;
            if (down)
            {
                OnPressDown(touch);
            }
            else
            {
                OnReleaseUp(touch);
            }
        }

        public static event System.Action UserInteracted;

        private void OnPressDown(UICamera.MouseOrTouch touch)
        {
            if (UserInteracted != null)
            {
                UserInteracted();
            }

            // A repeated press on a tracked touch discards the old record without RemoveDragInfo,
            // so Released is not raised, and a fresh record with a new start point replaces it.
            DragInfo info = m_dragInfos.Find((x) => x.m_touch == touch);
            bool infoExists = info != null;

            if (infoExists)
            {
                Logging.LogError(
                    string.Format("Press on existing touch on \"{0}\"", gameObject.name)
                    );

                m_dragInfos.Remove(info);
                info = null;
            }

            CreateDragInfo(touch);
        }

        private void CreateDragInfo(UICamera.MouseOrTouch touch)
        {
            // Checked before adding so Touched fires only when going from zero touches to one.
            bool wasNoDragging = m_dragInfos.Count == 0;

            // UICamera.lastHit.point is the world point the press hit, which becomes the first
            // anchor of the drag plane.
            DragInfo info = new DragInfo(touch, UICamera.lastHit.point);
            m_dragInfos.Add(info);

            if (wasNoDragging && Touched != null)
            {
                Touched();
            }
        }

        private void OnReleaseUp(UICamera.MouseOrTouch touch)
        {
            DragInfo info = m_dragInfos.Find((x) => x.m_touch == touch);

            // An unknown release is logged but still passed on; Remove then finds nothing, so
            // Released is not raised.
            if (info == null)
            {
                string error_message = string.Format("Release when no drag in progress on \"{0}\"", gameObject.name);
                Logging.LogError(error_message);
            }

            RemoveDragInfo(info);
        }

        private void RemoveDragInfo(DragInfo info)
        {
            bool wasInfoRemoved = m_dragInfos.Remove(info);
            // Released needs both an actual removal and an empty list, so it fires once, for the
            // last touch to leave.
            bool noMoreDragInfos = wasInfoRemoved && m_dragInfos.Count == 0;

            if (noMoreDragInfos && Released != null)
            {
                Released();
            }
        }

        public void Update()
        {
            AutoRemoveWhenNoFingers();
        }

        private void AutoRemoveWhenNoFingers()
        {
            // While any touch is reported the records are kept; at zero touches every record is
            // removed, and Released fires on the last one.
            bool hasTouches = UICamera.touchCount > 0;

            if (hasTouches)
            {
                return;
            }

            while (m_dragInfos.Count > 0)
            {
                DragInfo info = m_dragInfos[0];
                Logging.LogWarning(string.Format("Dragger \"{0}\" auto-removing DragInfo {1}", name, info.m_touch.ToString()));
                RemoveDragInfo(info);
            }
        }

        public event System.Action<Drag> Dragged;

        private void ColliderDragged(GameObject go, Vector2 delta)
        {
            UICamera.MouseOrTouch touch = UICamera.currentTouch;
            // Drags from touches that never registered a press are ignored.
            DragInfo info = m_dragInfos.Find((x) => x.m_touch == touch);
            if (info == null)
            {
                Logging.LogWarning(string.Format("Drag on unknown touch on \"{0}\"", gameObject.name));
                return;
            }

            var cam = UICamera.currentCamera;

            Vector2 scale = Vector2.one;
            Vector2 scaleInv = Vector2.one;
            // Scales the touch position by the ResolutionManager's xyScale before building the
            // ray; without a manager the scale stays one.
            var resMan = Belviro.Core.SingletonManager.Get<ResolutionManager>();
            if (resMan != null)
            {
                scale = resMan.xyScale;
                scaleInv = resMan.xyScaleInv;
            }
            var toucher = touch.pos;

            toucher.Scale(scale);

            Ray ray = cam.ScreenPointToRay(toucher);

            Vector3 planeNormal = GetDragPlaneNormal(cam.transform);
            // The plane passes through the touch's last world point, so successive points stay on
            // the same plane.
            Plane plane = new Plane(planeNormal, info.m_lastFrameWorldPos);
            float dist = 0f;
            bool rayintersected = true;

            // Raycast returns false when the ray is parallel to the plane or the plane lies behind
            // the ray origin; the record is then not advanced and no event is raised.
            rayintersected &= plane.Raycast(ray, out dist);

            if (!rayintersected)
            {
                Logging.LogWarning(string.Format("\"{0}\" failed to cast rays onto plane.  Early exit from Dragger", gameObject.name));
                return;
            }

            var world = ray.GetPoint(dist);
            var lastWorld = info.m_lastFrameWorldPos;
            // Stored before the first-touch check so secondary touches keep tracking and do not
            // jump if they later become first.
            info.m_lastFrameWorldPos = world;

            // With two fingers down, only the one pressed first drives Dragged; the other only
            // updates its own anchor.
            var isFirstTouchDown = m_dragInfos.Count > 0 && info == m_dragInfos[0];

            if (!isFirstTouchDown)
            {
                return;
            }

            Drag drag = new Drag(lastWorld, world, plane, ray, m_planeChoice);

            if (Dragged != null)
            {
                Dragged(drag);
            }
        }

        private Vector3 GetDragPlaneNormal(Transform cam)
        {
            Vector3 normal;
            switch (m_planeChoice)
            {
                case PlaneChoice.CAMERA_SPACE:
                    // Negating the camera forward makes the plane normal face the camera.
                    normal = cam.forward * -1;
                    break;
                case PlaneChoice.FROM_TRANSFORM:
                    normal = m_dragPlaneOrientation.forward;
                    break;
                default:
                    var message = string.Format
                    (
                        "Unhandled PlaneChoice value \"{0}\" in Dragger \"{0}\"",
                        m_planeChoice.ToString(),
                        this.gameObject.name
                    );
                    throw new System.ApplicationException(message);
            }
            return normal;
        }

        /// <summary>
        /// Enables or disables blockers that have exactly one requester; returns false at the first
        /// blocker with several requesters, leaving later colliders unvisited, and true otherwise,
        /// including when there are no blockers.
        /// </summary>
        public bool BlockCamera(bool should)
        {
            var allCols = gameObject.GetComponentsInChildren<Collider>(true);

            foreach (var col in allCols)
            {
                var blocker = col.gameObject.GetComponent<CameraMovementBlocker>();

                if (blocker != null && blocker.Requesters.Count == 1)
                {
                    if (should)
                    {
                        blocker.enabled = true;
                    }
                    else
                    {
                        blocker.enabled = false;
                    }
                }
                else if (blocker != null && blocker.Requesters.Count > 1)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// UIEventListener.Get returns the collider object's listener, adding one if absent; each
        /// call adds another subscription and another blocker request.
        /// </summary>
        public void Connect()
        {
            var allCols = gameObject.GetComponentsInChildren<Collider>(true);

            foreach (var col in allCols)
            {
                var listener = UIEventListener.Get(col.gameObject);
                listener.onDrag += ColliderDragged;
                listener.onPress += ColliderPressed;
                listener.onDragEnd += onDragEnded;

                if (m_blockCameraIfCan)
                {
                    var blocker = col.gameObject.GetComponent<CameraMovementBlocker>();
                    if (blocker == null)
                    {
                        blocker = col.gameObject.AddComponent<CameraMovementBlocker>();
                    }
                    blocker.Request(this);
                }
            }
        }

        /// <summary>
        /// Destroys the whole listener, which also drops any other handlers on it; a blocker is
        /// destroyed only when this Dragger was among its requesters and none remain.
        /// </summary>
        public void Disconnect()
        {
            var allCols = gameObject.GetComponentsInChildren<Collider>(true);

            foreach (var col in allCols)
            {
                var listener = col.GetComponent<UIEventListener>();
                if (listener != null)
                {
                    listener.onDrag -= ColliderDragged;
                    listener.onPress -= ColliderPressed;
                    listener.onDragEnd -= onDragEnded;
                    Destroy(listener);
                }

                if (m_blockCameraIfCan)
                {
                    var blocker = col.gameObject.GetComponent<CameraMovementBlocker>();
                    if (blocker != null && blocker.Requesters.Remove(this) && blocker.Requesters.Count == 0)
                    {
                        Destroy(blocker);
                    }
                }
            }
        }
    }
}
