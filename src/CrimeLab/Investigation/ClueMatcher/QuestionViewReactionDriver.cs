/*
 * Fires the configured CompoundReaction each time the sibling QuestionView raises MarkedSelected.
 */
using Belviro;
using UnityEngine;


namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionViewReactionDriver : MonoBehaviour
	{
        private void Start()
        {
            QuestionView qv = GetComponent<QuestionView>();
            qv.MarkedSelected += ()=>ReactionDriver.Fire(m_selected, this);
        }


        [SerializeField]
        private CompoundReaction    m_selected  = null;
	}
}
