/*
 * In Start, fills the label's localised format once with the number of raised questions and then
 * the total. For example, 3 raised out of 8 questions gives replacements {3, 8}.
 */
using UnityEngine;
using System;
using System.Linq;
using Belviro.Localisation;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMatcherQuestionCountLabel : MonoBehaviour
    {
        [SerializeField]
        UILabel m_label;

        void Start()
        {
            var matcher = GetComponent<ClueMatcher>();

            var questions = matcher.Investigation.Questions;
            var totalQuestionsForCase = questions.Count();
            var questionsRaised = questions.Where(q => q.IsRaised).Count();

            var locMan = NGUILocaliser.Get(m_label);
            locMan.SetStringFormatReplacements(new object[] { questionsRaised, totalQuestionsForCase });
        }
    }
}
