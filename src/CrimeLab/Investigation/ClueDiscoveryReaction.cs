using System.Collections;
using UnityEngine;

using Belviro.Core;

namespace CrimeLab.Investigation
{
    /// <summary>
    /// Request the disovery of a Clue.
    /// </summary>
    public class ClueDiscoveryReaction : Reaction
    {
        [SerializeField]
        private Clue m_clue;

        protected override IEnumerator _React()
        {
            m_clue.RequestDiscovery();
            yield break;
        }
    }
}
