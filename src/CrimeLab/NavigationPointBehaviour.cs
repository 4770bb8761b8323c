/*
 * Defines a navigation camera point that gathers interactions from the objects it references,
 * keeps them switched off while the camera is elsewhere, and switches them on when the camera
 * arrives. Start collects the interactions; OnArrive and OnLeave toggle them through
 * ToggleInteractions. Clicking the point adds a pivot control scheme and tweens the active
 * camera's rotation, and iTween calls OnArrive on this GameObject when the tween completes. The
 * point can also move its camera transform to whichever of two entrances best matches the current
 * view, and it builds travel paths through its access points.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belviro;
using Belviro.Core;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace CrimeLab
{
    public class NavigationPointBehaviour : CameraPointBehaviour
    {
        [SerializeField] private List<GameObject> m_objectsWhichContainInteractions;
        [SerializeField] protected List<RuntimeIdentity> m_objectRIDwithInteractions;

        [Serializable]
        public class PinchOutSettings
        {
            public List<CameraPointBehaviour> m_pinchOutPath = null;
            public CameraPointBehaviour m_pinchOutTarget = null;
        }

        [SerializeField] public PinchOutSettings m_pinchSettings;

        [SerializeField] private bool m_switchEntranceState;

        [SerializeField] private Transform m_entranceOne;
        [SerializeField] private Transform m_entranceTwo;

        /// <summary>
        /// A value of -1 means unset. Any other value may seed the shared static height below.
        /// </summary>
        [SerializeField] private float m_navigationPointGlobalHeight = -1;

        /// <summary>
        /// Shared by all instances. The first point to start with a height other than -1 sets it,
        /// and later points never overwrite it.
        /// </summary>
        private static float NavigationGlobalHeight = -1;

        private List<IInteraction> m_cameraPointInteractions;
        private bool m_forwardEntrance = true;

        public List<CameraPointBehaviour> PinchOutPath { get { return m_pinchSettings.m_pinchOutPath; } }
        public CameraPointBehaviour PinchTarget { get { return m_pinchSettings.m_pinchOutTarget; } }

        protected override void Start()
        {
            base.Start();

            if (m_navigationPointGlobalHeight != -1 && NavigationGlobalHeight == -1)
                NavigationGlobalHeight = m_navigationPointGlobalHeight;

            m_cameraPointInteractions = new List<IInteraction>();

            // Identities that are not resolved have no claimant yet and are skipped, so their
            // interactions are never collected.
            foreach (RuntimeIdentity comp in m_objectRIDwithInteractions)
            {
                if (comp.IsResolved == false) continue;
                var interactions = comp.CurrentClaimant.GetInterfacesInChildren<IInteraction>();
                foreach (object inter in interactions)
                {
                    var interaction = inter as IInteraction;
                    if(interaction != null)
                    {
                        // Every collected interaction starts disabled and is enabled only by
                        // OnArrive.
                        interaction.CanInteract = false;
                        m_cameraPointInteractions.Add(interaction);
                    }
                }
            }

            foreach( GameObject obj in m_objectsWhichContainInteractions)
            {
                if (obj == null)
                    continue;

                var interactions = obj.GetInterfacesInChildren<IInteraction>();
                foreach (object inter in interactions)
                {
                    var interaction = inter as IInteraction;
                    if(interaction != null)
                    {
                        interaction.CanInteract = false;
                        // An interaction reachable both through an identity and through a listed
                        // GameObject is added once.
                        if (!m_cameraPointInteractions.Contains(interaction))
                        {
                            m_cameraPointInteractions.Add(interaction);
                        }
                    }
                }
            }
        }

        public override bool ContainsInteraction(InputInteraction i)
        {
            return m_cameraPointInteractions.Contains(i);
        }

        public void SwitchEntranceState()
        {
            Transform selectedEntrance = null;

            // These are dot products of forward vectors, not angles. A larger value means the
            // entrance faces more like the active camera. For example, 1 for an aligned entrance
            // beats -1 for an opposite one.
            float oneAngle = Vector3.Dot(m_entranceOne.forward, ActiveCameraTransform.transform.forward);
            float twoAngle = Vector3.Dot(m_entranceTwo.forward, ActiveCameraTransform.transform.forward);

            // Entrance two is the default, so a tie also selects it.
            selectedEntrance = m_entranceTwo;

            if (oneAngle > twoAngle)
                selectedEntrance = m_entranceOne;

            CameraTransform.transform.position = selectedEntrance.position;
            CameraTransform.transform.rotation = selectedEntrance.rotation;
        }

        public override void OnTravel()
        {
            base.OnTravel();
        }

        public override void OnLeave()
        {
            base.OnLeave();
            // The base leave logic runs before interactions are switched off.
            ToggleInteractions(false);
        }

        public override void OnArrive()
        {
            base.OnArrive();
            ToggleInteractions(true);
        }

        public override void ToggleInteractions(bool value)
        {
            if (m_cameraPointInteractions == null)
                return;
            foreach (IInteraction interaction in m_cameraPointInteractions)
            {
                bool shouldToggleInteraction = true;

                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so destroyed interactions are skipped rather than written to.
                Component interactionObject = (Component)interaction;
                if(interactionObject == null)
                {
                    shouldToggleInteraction = false;
                }

                if(shouldToggleInteraction == true)
                    interaction.CanInteract = value;
            }
        }

        public override bool ApplyBehaviour(Vector3 clickPoint)
        {
            // A locked point refuses the click, and the caller gets false.
            if (m_isLocked == true)
                return false;

            // Control is deferred until the transition rather than started at once, and then the
            // rotation tween begins.
            AddControlScheme(false);
            StartCoroutine(RotateCamera());
            return true;
        }

        public override void AddControlScheme(bool autoControl)
        {
            var cameraManager = GameSpecificGlobals.GameGlobals.m_cameraManager;
            CameraControlScheme script = cameraManager.AddControlScheme(ControlScheme.PivotControl, this);

            // With autoControl the pivot scheme starts immediately. Otherwise it is handed to
            // StartControlOnTransition.
            if (!autoControl)
            {
                StartControlOnTransition(script);
            }
            else
            {
                script.StartControl();
            }
        }

        public override Transform FocusPoint()
        {
            return null;
        }

        public override void OverrideCameraTarget(Vector3 lookPoint)
        {
            // This is read once by the next RotateCamera call, which then clears the flag.
            m_navigationTargetPosition = lookPoint;
            m_cameraTargetOverriden = true;
        }

        public override List<CameraPointBehaviour> GetCameraPath(CameraPointBehaviour currentPoint, ref float shortestDistance)
        {
            // A point without access points cannot be reached, so no path is built.
            if (AccessPoints.Count == 0)
                return null;

            List<CameraPointBehaviour> path = new List<CameraPointBehaviour>();
            path.Add(this);

            // The path is seeded with this point and extended by FillPathRecursive, searching from
            // this point back toward currentPoint.
            FillPathRecursive(currentPoint, this, null, path, 8);

            // The path is usable only if the search reached the current point. That point is
            // removed because the camera is already there.
            if (path.Contains(currentPoint))
            {
                path.Remove(currentPoint);
                return path;
            }

            return null;
        }

        public override void SetTransitionTransform()
        {
            // The camera transform is only relocated to an entrance when the serialized switch is
            // set.
            if (m_switchEntranceState)
            {
                SwitchEntranceState();
            }
        }

        protected override IEnumerator TweenFOV(float speed)
        {
            yield return StartCoroutine(base.TweenFOV(speed));
        }

        protected override IEnumerator RotateCamera()
        {
            if (!m_cameraTargetOverriden)
            {
                iTween.RotateTo(ActiveCameraTransform.gameObject, iTween.Hash("rotation",
                    CameraTransform.transform, "time", m_rotationTransitionTime, "easetype", m_rotationEasing,
                    "oncompletetarget", gameObject,
                    "oncomplete", "OnArrive"));
            }
            else if (m_cameraTargetOverriden)
            {
                // A copy of the camera transform is rotated to look from the camera position
                // toward the overridden target. This leaves the point's own transform unchanged.
                m_transitionTransform = Instantiate(CameraTransform.transform) as Transform;
                m_transitionTransform.rotation = Quaternion.LookRotation((m_navigationTargetPosition - CameraTransform.transform.position).normalized);

                iTween.RotateTo(ActiveCameraTransform.gameObject, iTween.Hash("rotation",
                    m_transitionTransform, "time", m_rotationTransitionTime, "easetype", m_rotationEasing,
                    "oncompletetarget", gameObject,
                    "oncomplete", "OnArrive"));
            }

            // Clearing the flag makes the next rotation use the point's own orientation unless a
            // new override is set.
            m_cameraTargetOverriden = false;

            yield return null;
        }

        protected override IEnumerator MoveCamera()
        {
            // The move tween targets the camera transform's position and also fires OnArrive on
            // completion.
            iTween.MoveTo(ActiveCameraTransform.gameObject, iTween.Hash("position",
                    CameraTransform.transform, "time", m_positionTransitionTime, "easetype", m_positionEasing, "oncompletetarget", gameObject,
                    "oncomplete", "OnArrive"));
            yield return null;
        }
    }
}
