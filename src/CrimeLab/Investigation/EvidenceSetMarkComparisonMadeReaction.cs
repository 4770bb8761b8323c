using System.Collections;
using UnityEngine;

namespace CrimeLab.Investigation
{
    /// <summary>
    /// Allows for evidence to be compared in the world.
    /// </summary>
    public class EvidenceSetMarkComparisonMadeReaction : Reaction
    {
        [SerializeField]
        private EvidenceSet m_evidenceSet;

        protected override IEnumerator _React()
        {
            m_evidenceSet.MarkComparisonMade();
            yield break;
        }
    }
}
