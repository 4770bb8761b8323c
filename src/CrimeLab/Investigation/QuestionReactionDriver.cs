/*
 * Plays the configured compound reactions when the Question on the same GameObject is raised, when
 * its raise notification completes, and when it is answered and its GUI is dismissed; Start fails
 * if that component is absent.
 */
using CrimeLab;
using CrimeLab.Investigation;
using UnityEngine;

namespace CrimeLab.Investigation
{
	public class QuestionReactionDriver : MonoBehaviour
	{
		
		[SerializeField] private CompoundReaction m_raised = null;
		[SerializeField] private CompoundReaction m_raiseNotificationCompleted = null;
		[SerializeField] private CompoundReaction m_answeredAndGuiDismissed = null;
		
		void Start()
		{
			Question q = GetComponent<Question>();
			q.Raised += () => ReactionDriver.Fire(m_raised, this);
			q.RaiseNotificationCompleted += () => ReactionDriver.Fire(m_raiseNotificationCompleted, this);
			q.AnsweredAndGuiDismissed += () => ReactionDriver.Fire(m_answeredAndGuiDismissed, this);
		}
	}
}
