/*
 * Fires the created reaction when the sibling factory reports a new clue matcher, and the
 * destroyed reaction when that matcher's game object is destroyed. Matchers made before Start
 * subscribes are not seen.
 */
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMatcherFactoryReactionDriver : MonoBehaviour
    {
        [SerializeField]
        CompoundReaction m_clueMatcherCreated;

        [SerializeField]
        CompoundReaction m_clueMatcherDestroyed;

        void Start()
        {
            var cmf = GetComponent<ClueMatcherFactory>();

            cmf.ClueMatcherCreated += cm =>
            {
                ReactionDriver.Fire(m_clueMatcherCreated, this);

                Belviro.Core.ComponentEvents.Get(cm.gameObject).Destroyed += () =>
                {
                    ReactionDriver.Fire(m_clueMatcherDestroyed, this);
                };


            };
        }
    }
}
