/*
 * Binds an Evidence on the same object to inspector-set compound reactions: one fires on
 * discovery, then one of two fires depending on whether that discovery completed its set.
 */
using UnityEngine;

namespace CrimeLab.Investigation
{
    /// <summary>
    /// Describes behavior when evidence has been discovered.
    /// </summary>
    public class EvidenceReactionDriver : MonoBehaviour
    {
        [SerializeField]
        private CompoundReaction m_discovered;

        [SerializeField]
        private CompoundReaction m_discoveryComplete;

        [SerializeField]
        private CompoundReaction m_discoveryNonComplete;

        public void Start()
        {
            // Requires an Evidence component on this same GameObject.
            var evidence = GetComponent<Evidence>();

            evidence.Discovered += () => ReactionDriver.Fire(m_discovered, this);
            evidence.DiscoveryComplete += () => ReactionDriver.Fire(m_discoveryComplete, this);
            evidence.DiscoveryNonComplete += () => ReactionDriver.Fire(m_discoveryNonComplete, this);
        }
    }
}
