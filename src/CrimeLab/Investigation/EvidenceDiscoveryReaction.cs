/*
 * Discovers its evidence when run. It returns at once if the evidence is already discovered, and
 * otherwise waits frame by frame while DontDiscoverYet is set.
 */
using System.Collections;
using UnityEngine;
using Belviro;
using Belviro.Core;
using CrimeLab;

namespace CrimeLab.Investigation
{

    public class EvidenceDiscoveryReaction : Reaction
    {
        [SerializeField] Evidence m_evidence;

        [HideInInspector]
        public bool DontDiscoverYet;

        public Evidence Evidence { get { return m_evidence; } }

        protected override IEnumerator _React()
        {
            if (Evidence.IsDiscovered)
            {
                yield break;
            }
            // Checked every frame, so clearing the flag later lets a waiting reaction continue.
            while (DontDiscoverYet)
            {
                yield return null;
            }
            Evidence.Discover();
        }
    }
}
