/*
 * Connects QuestionClueSlots and its AnalysisSummary to configured reactions. Receiving a clue
 * into a slot, analysis start, success and failure each fire their own CompoundReaction, and
 * progress-bar fill values are pushed into a ScalarProperty.
 */
using Belviro;
using UnityEngine;


namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionClueSlotsReactionDriver : MonoBehaviour
	{
        public void Start()
        {
            QuestionClueSlots qcs = GetComponent<QuestionClueSlots>();
            // The three slot arguments are ignored, so any slot assignment fires the same
            // reaction.
            qcs.SlotIndexSet += (a,b,c)=>ReactionDriver.Fire(m_clueReceived, this);

            QuestionAnalysisSummary summary = qcs.AnalysisSummary;
            summary.AnalysisSuccess += ()=>ReactionDriver.Fire(m_analysisSuccess, this);
            summary.AnalysisStarted += ()=>ReactionDriver.Fire(m_analysisStarted, this);
            // The fill value is forwarded as a changed scalar, not fired as a reaction.
            summary.ProgressBarFilled += (f)=>m_progressBarFill.NotifyChanged(f);
            summary.AnalysisFailed += ()=>ReactionDriver.Fire(m_analysisFailed, this);
        }


        [SerializeField]
        private CompoundReaction    m_clueReceived      = null;
        [SerializeField]
        private CompoundReaction    m_analysisStarted   = null;
        [SerializeField]
        private CompoundReaction    m_analysisSuccess   = null;
        [SerializeField]
        private CompoundReaction    m_analysisFailed    = null;
        [SerializeField]
        private ScalarProperty      m_progressBarFill   = null;
	}
}
