/*
 * Connects an item drop interaction to configurable reactions. Each of its seven events fires its
 * own Reaction through ReactionDriver, with this component passed along. Which events occur on a
 * given drop is decided by the interaction.
 */
using UnityEngine;

namespace CrimeLab
{
    public class ItemDropReactionDriver : MonoBehaviour
    {
        [SerializeField]
        private ItemDropInteraction m_itemDropInteraction;

        /// <summary>
        /// The Reaction fields are read when an event fires, not when it is subscribed, so
        /// reassigning one after Start changes what that event triggers.
        /// </summary>
        [SerializeField]
        private Reaction m_reactionsWhenCorrectItem;

        [SerializeField]
        private Reaction m_reactionsWhenIncorrectItem;

        [SerializeField]
        private Reaction m_DropConditionTrueAndCorrectItem;

        [SerializeField]
        private Reaction m_DropConditionTrueAndIncorrectItem;

        [SerializeField]
        private Reaction m_DropConditionFalseAndCorrectItem;

        [SerializeField]
        private Reaction m_DropConditionFalseAndIncorrectItem;

        [SerializeField]
        private Reaction m_isKeyAndDroppedWrongKey;

        private void Start()
        {
            // Because subscribing happens in Start, events raised before then are not seen; the
            // handlers stay attached for as long as the interaction holds them.
            m_itemDropInteraction.CorrectItem += () =>
            {
                ReactionDriver.Fire(m_reactionsWhenCorrectItem, this);
            };

            m_itemDropInteraction.IncorrectItem += () =>
            {
                ReactionDriver.Fire(m_reactionsWhenIncorrectItem, this);
            };

            m_itemDropInteraction.ConditionTrueAndCorrectItem += () =>
            {
                ReactionDriver.Fire(m_DropConditionTrueAndCorrectItem, this);
            };

            m_itemDropInteraction.ConditionTrueAndIncorrectItem += () =>
            {
                ReactionDriver.Fire(m_DropConditionTrueAndIncorrectItem, this);
            };

            m_itemDropInteraction.ConditionFalseAndIncorrectItem += () =>
            {
                ReactionDriver.Fire(m_DropConditionFalseAndIncorrectItem, this);
            };

            m_itemDropInteraction.ConditionFalseAndCorrectItem += () =>
            {
                ReactionDriver.Fire(m_DropConditionFalseAndCorrectItem, this);
            };

            m_itemDropInteraction.IsKeyAndDroppedWrongKey += () =>
            {
                ReactionDriver.Fire(m_isKeyAndDroppedWrongKey, this);
            };
        }
    }
}
