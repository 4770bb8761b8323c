/*
 * Attaches a hold interaction when the object starts and relays its events to the evidence. Start,
 * progress and cancel reach the evidence, progress also goes to the scalar property, and
 * completion fires this interaction. Every handler first checks IsDiscovered, so holding has no
 * effect once the evidence is discovered.
 */
using CrimeLab;
using UnityEngine;

namespace CrimeLab
{
    public class EvidenceDiscoveryInteraction : InputInteraction
    {
        [SerializeField] private CrimeLab.Investigation.Evidence m_evidence;
        public ScalarProperty m_scalarProperty;
        [SerializeField]
        private float m_start;
        [SerializeField]
        private float m_target = 1f;

        HoldInteraction m_holdInteraction;

        void Start()
        {
            // The hold component is added at runtime, so it need not exist on the object
            // beforehand; m_start and m_target are passed as its first two values.
            m_holdInteraction = gameObject.AddComponent<HoldInteraction>();
            m_holdInteraction.SetValues(new float[] { m_start, m_target, 2.5f });

            m_holdInteraction.Interacted += () =>
            {
                if (!m_evidence.IsDiscovered)
                {
                    Fire();
                }
            };

            m_holdInteraction.Interacting += (currentValue) =>
            {
                if (!m_evidence.IsDiscovered)
                {
                    m_scalarProperty.NotifyChanged(currentValue);
                    m_evidence.DiscoveryInProgress(currentValue);
                }
            };

            m_holdInteraction.StartedInteracting += () =>
            {
                if (!m_evidence.IsDiscovered)
                {
                    m_evidence.DiscoveryProgressStarted();
                }
            };

            m_holdInteraction.CancelledInteracting += () =>
            {
                if(!m_evidence.IsDiscovered)
                m_evidence.DiscoveryProgressCancelled();
            };
        }
    }
}
