using UnityEngine;

namespace CrimeLab.Investigation
{
    /// <summary>
    /// Describes behavior when a Clue has been discovered, or after the notification.
    /// </summary>
    public class ClueReactionDriver : MonoBehaviour
    {
        [SerializeField]
        private CompoundReaction m_discovered;

        [SerializeField]
        private CompoundReaction m_discoveryNotificationCompleted;

        void Start() 
        {
            var clue = GetComponent<Clue>();

            clue.Discovered += () => ReactionDriver.Fire(m_discovered, this);

            clue.DiscoveryNotificationCompleted += () => ReactionDriver.Fire(m_discoveryNotificationCompleted, this);
        }
    }
}
