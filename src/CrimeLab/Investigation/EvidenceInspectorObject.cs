/*
 * Wraps an ItemHoldingEvidence together with the object's name, description and scan areas. It
 * re-raises the item's discovery events as its own and exposes the item's counts. Start fills the
 * scan areas from child components when none are set, and it attaches the forwarding handlers only
 * when an item is assigned. All count and status queries read straight through to the item.
 */
using System;
using CrimeLab.Investigation;
using CrimeLab;
using UnityEngine;
using Belviro;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CrimeLab.Investigation
{

    public class EvidenceInspectorObject : MonoBehaviour
    {
        [SerializeField] private string m_objectName, m_objectDescription;
        /// <summary>
        /// If this list is empty at Start, it is replaced with every ScannableArea found on this
        /// object and its active children.
        /// </summary>
        [SerializeField] private List<ScannableArea> m_scannableAreasOnObject;

        [SerializeField]
        ItemHoldingEvidence m_itemWithEvidence;

        public ScalarProperty m_undiscoveredEvidenceProgression;

        public event Action<Evidence> newEvidenceDiscovered;
        public event Action<Evidence> DiscoveryStarted;
        public event Action<Evidence> DiscoveryCancelled;
        public event Action<float,Evidence> EvidenceBeingDiscovered;

        StringBuilder m_evidenceProgressionString;

        public List<ScannableArea> ScanAreas { get { return m_scannableAreasOnObject; } }
        public ItemHoldingEvidence ItemHoldingEvidence { get { return m_itemWithEvidence; } }

        /// <summary>
        /// The builder is created on first access and the same instance is reused afterwards.
        /// </summary>
        StringBuilder EvidenceProgression
        {
            get
            {
                if(m_evidenceProgressionString == null)
                {
                    m_evidenceProgressionString = new StringBuilder();
                }
                return m_evidenceProgressionString;
            }
        }

        /// <summary>
        /// Each forwarding lambda checks for subscribers when the event is raised, not when it is
        /// subscribed. As a result, listeners added after Start still receive events, such as the
        /// inspector's subscription on each open.
        /// </summary>
        void Start()
        {
            if (m_scannableAreasOnObject.Count == 0)
            {
                m_scannableAreasOnObject = gameObject.GetComponentsInChildren<ScannableArea>().ToList();
            }
            if (m_itemWithEvidence != null)
            {
                m_itemWithEvidence.EvidenceDiscovered += obj =>
                 {
                     if (newEvidenceDiscovered != null)
                     {
                         newEvidenceDiscovered(obj);
                     }
                 };

                m_itemWithEvidence.EvidenceBeingDiscovered += (progress, e) =>
                {
                    if (EvidenceBeingDiscovered != null)
                    {
                        EvidenceBeingDiscovered(progress, e);
                    }
                };

                m_itemWithEvidence.StartedEvidenceDiscovery += e =>
                {
                    if(DiscoveryStarted != null)
                    {
                        DiscoveryStarted(e);
                    }
                };

                m_itemWithEvidence.CancelledEvidenceDiscovery += e => 
                {
                    if(DiscoveryCancelled != null)
                    {
                        DiscoveryCancelled(e);
                    }
                };
            }
            else
            {
                // When no item is assigned, no discovery events are ever forwarded, and only this
                // warning is logged.
                Logging.LogWarning("Item with evidence null on" + name);
            }
        }

        public string ObjectName { get { return m_objectName; } }
        public string ObjectDescription { get { return m_objectDescription; } }
        public IEnumerable<Evidence> Evidences { get { return m_itemWithEvidence.Evidences; } }

        public int NumEvidences()
        {
            return m_itemWithEvidence.NumEvidences;
        }

        public int HowManyCurrentlyDiscovered()
        {
            return m_itemWithEvidence.HowManyCurrentlyDiscovered;
        }
        public int HowManyLeftToDiscover()
        {
            return m_itemWithEvidence.HowManyLeftToDiscover;
        }

        /// <summary>
        /// Returns true once the item reports zero items left to discover.
        /// </summary>
        public bool FoundAllEvidences()
        {
            return m_itemWithEvidence.HowManyLeftToDiscover == 0;
        }

        public bool NeedsFurtherExamining()
        {
            return m_itemWithEvidence.RequiresFurtherInvestigation;
        }

        public bool WasAnyEvidenceDiscovered()
        {
            return m_itemWithEvidence.HasBeenInvestigated;
        }

        /// <summary>
        /// Searches this object and its active children on every read, and nothing is cached.
        /// </summary>
        public IEnumerable<HoldInteraction> EvidenceRevealProgression
        {
            get
            {
                return GetComponentsInChildren<HoldInteraction>();
            }
        }
    }
}
