/*
 * After the base setup, reactivates the linked scene object whenever the evidence inspector
 * closes, hooks the interaction trigger, and removes its inspector subscription when this object
 * is destroyed.
 */
using System;
using UnityEngine;

namespace CrimeLab
{


    public class EvidenceInspectionObject : InspectionObject
    {
        [SerializeField]
        private GameObject m_objectToDisableFromScene;
        public GameObject ObjectInScene { get { return m_objectToDisableFromScene; } }

        protected override void Start()
        {
            base.Start();

            // Kept in a variable so the destroy handler can remove this exact delegate.
            Action inspectorClosed = () =>
            {
                if (m_objectToDisableFromScene)
                {
                    m_objectToDisableFromScene.SetActive(true);
                }
            };
            m_evidenceInspector.InspectorClosed += inspectorClosed;

            HookInteractionTrigger();

            Belviro.Core.ComponentEvents.Get(gameObject).Destroyed += () =>
            {
                m_evidenceInspector.InspectorClosed -= inspectorClosed;
            };
        }

    }
}
