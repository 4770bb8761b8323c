using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belviro;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace CrimeLab
{
    /// <summary>
    ///     Interesting points attach to nav points to provide deeper interactions once a certain view point has been
    ///     reached. This enables the player to have a closer look at small details which otherwise may go unnoticed.
    /// </summary>
    public class InterestingPointBehaviour : CameraPointBehaviour
    {
        [SerializeField] private List<GameObject> m_objectsWhichContainInteractions;

        private List<IInteraction> m_cameraPointInteractions;

        [SerializeField] protected CameraPointBehaviour[] m_viewPoints;

        protected InputInteraction m_interaction;

        /// <summary>
        ///     The camera view point this is set for.
        /// </summary>
        public CameraPointBehaviour FirstViewPoint
        {
            get
            {
                // Returns null rather than throwing when no view points are configured.
                if (m_viewPoints.Length > 0)
                {
                    return m_viewPoints[0];
                }
                return null;
            }
        }

        /// <summary>
        ///     Checks if the camera point passed in, is one this interesting point belongs to.
        /// </summary>
        /// <param name="beh">Camera to check.</param>
        public bool ContainsViewPoint(CameraPointBehaviour beh)
        {
            // Array.Find returns null both when nothing matches and when the match is a null
            // entry, so a null argument always yields false.
            return Array.Find(m_viewPoints, x => x == beh) != null;
        }

        // Use this for initialization
        protected override void Start()
        {
            base.Start();

            foreach (CameraPointBehaviour viewPoint in m_viewPoints.ToList())
            {
                // Empty slots in the serialized array are skipped here and in OnDestroy, so the
                // subscribe and unsubscribe sets stay the same.
                if (viewPoint == null) continue;
                viewPoint.m_OnArrive += EnableInteraction;
                viewPoint.m_OnLeave += DisableInteraction;
            }

            m_interaction = GetComponent<InputInteraction>();

            if (m_interaction == null)
            {
                Logging.LogWarning("No interaction on Interesting point " + gameObject.name);
            }
            else
            {
                // The input stays disabled until one of the view points raises its arrive event.
                m_interaction.CanInteract = false;
            }

            m_cameraPointInteractions = new List<IInteraction>();

            foreach (GameObject obj in m_objectsWhichContainInteractions)
            {
                IEnumerable interactions = obj.GetInterfacesInChildren<IInteraction>();
                foreach (object inter in interactions)
                {
                    IInteraction interaction = inter as IInteraction;
                    // Interactions gathered from the listed objects start disabled; nothing in
                    // this class re-enables them.
                    interaction.CanInteract = false;
                    m_cameraPointInteractions.Add(interaction);
                }
            }
        }

        private void OnDestroy()
        {
            // Unsubscribes so view points that outlive this object never call back into it.
            foreach (CameraPointBehaviour viewPoint in m_viewPoints)
            {
                if (viewPoint == null) continue;
                viewPoint.m_OnArrive -= EnableInteraction;
                viewPoint.m_OnLeave -= DisableInteraction;
            }
        }

        private void EnableInteraction()
        {
            if (m_interaction != null)
            {
                m_interaction.CanInteract = true;
            }
        }

        private void DisableInteraction()
        {
            if (m_interaction != null)
            {
                m_interaction.CanInteract = false;
            }
        }
    }
}
