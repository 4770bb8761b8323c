using UnityEngine;
using CrimeLab;

namespace CrimeLab.Investigation
{
    /// <summary>
    /// Conrtrols interaction for an evidence set.
    /// </summary>
    public class EvidenceSetInteraction : Interaction
    {
        [SerializeField]
        private EvidenceSet m_evidenceSet;

        public void Start()
        {
            m_evidenceSet.ComparisonMade += Fire;
        }
    }
}
