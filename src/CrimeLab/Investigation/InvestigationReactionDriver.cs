/*
 * Turns an Investigation's clue and question events into compound reactions assigned in the
 * inspector: Start subscribes one handler per event, and each handler fires its reaction through
 * ReactionDriver with this component as the source.
 */
using Belviro;
using UnityEngine;

namespace CrimeLab.Investigation
{
    public class InvestigationReactionDriver : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        CompoundReaction m_clueDiscovered;

        [SerializeField]
        CompoundReaction m_questionRaised;

        [SerializeField]
        CompoundReaction m_questionAnalysisStarted;

        [SerializeField]
        CompoundReaction m_questionAnalysisEndedWithFailure;

        [SerializeField]
        CompoundReaction m_questionAnswered;

        #endregion Fields

        #region Methods

        void Start()
        {
            // Needs an Investigation on the same GameObject; if there is none, inv is null and the
            // first subscription throws.
            var inv = GetComponent<Investigation>();

            // The clue or question argument is ignored, so every occurrence of an event fires the
            // same reaction.
            inv.ClueDiscovered += clue =>
            {
                ReactionDriver.Fire(m_clueDiscovered, this);
            };

            inv.QuestionRaised += question =>
            {
                ReactionDriver.Fire(m_questionRaised, this);
            };

            inv.QuestionAnalysisStarted += question =>
            {
                ReactionDriver.Fire(m_questionAnalysisStarted, this);
            };

            inv.QuestionAnalysisEndedWithFailure += question =>
            {
                ReactionDriver.Fire(m_questionAnalysisEndedWithFailure, this);
            };

            inv.QuestionAnswered += question =>
            {
                ReactionDriver.Fire(m_questionAnswered, this);
            };
        }

        #endregion Methods
    }
}
