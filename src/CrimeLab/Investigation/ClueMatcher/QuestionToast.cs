/*
 * Fills a GeneralToast that announces a raised Question, using a fixed localised heading key and
 * the question's summary key as body. It renames the GameObject after the question and tells the
 * Question its raise notification is complete when the toast is destroyed.
 */
using UnityEngine;

using Belviro;
using Belviro.Core;
using Belviro.Localisation;



namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionToast : MonoBehaviour
	{
		public void Setup(Question q)
		{
			GeneralToast generalToast = GetComponent<GeneralToast>();

			string heading = "FrontEnd_ClueMatcher_QuestionDiscoveredToastHeading";
			NGUILocaliser.Get(generalToast.HeadingLabel).SetNamedTextKey(heading);

			NGUILocaliser.Get(generalToast.BodyLabel).SetNamedTextKey(q.SummaryKey);

			this.name = string.Format("Toast for Question: \"{0}\"", q.name);

			ComponentEvents events = ComponentEvents.Get(gameObject);
			events.Destroyed += () => {q.MarkRaiseNotificationCompleted();};
		}
	}
}
