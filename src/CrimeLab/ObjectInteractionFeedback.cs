/*
 * Shows a random line of text feedback when either of two interactions occurs. The correct
 * interaction draws from the correct list and the incorrect one from the incorrect list. Both go
 * to the same optional 3D text reaction, which is given the message and then triggered by hand;
 * with no text reaction set, nothing is shown.
 */
using Belviro.Core;
using UnityEngine;
namespace CrimeLab
{
    public class ObjectInteractionFeedback : MonoBehaviour
    {

        [SerializeField]
        private Interaction m_correctInteraction;

        [SerializeField]
        private Interaction m_incorrectInteraction;

        [System.Serializable]
        public class TextFeedback
        {
            public string[] m_correctFeedback;
            public string[] m_incorrectFeedback;
            public Show3DTextReaction m_3dTextFeedback; // optional
        }

        [SerializeField]
        TextFeedback m_feedback;

        void Start()
        {
            if (m_correctInteraction != null)
            {
                m_correctInteraction.Interacted += () =>
                    {
                        if (m_feedback.m_3dTextFeedback)
                        {
                            // Random.Range with int arguments excludes the upper bound, so the
                            // index runs from 0 to Length-1; for example, three lines give 0, 1 or
                            // 2.
                            m_feedback.m_3dTextFeedback.SetMessage(m_feedback.m_correctFeedback[Random.Range(0, m_feedback.m_correctFeedback.Length)]);
                            m_feedback.m_3dTextFeedback.ManualTrigger();
                        }
                    };
            }

            if (m_incorrectInteraction != null)
            {
                m_incorrectInteraction.Interacted += () =>
                {
                    if (m_feedback.m_3dTextFeedback)
                    {
                        m_feedback.m_3dTextFeedback.SetMessage(m_feedback.m_incorrectFeedback[Random.Range(0, m_feedback.m_incorrectFeedback.Length)]);
                        m_feedback.m_3dTextFeedback.ManualTrigger();
                    }
                };
            }
        }
    }
}
