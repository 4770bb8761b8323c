/*
 * Disables the close button on every slot of the sibling QuestionClueSlots while its Question is
 * being analysed, and re-enables them only when that analysis fails. Each DisableCloseButton call
 * returns a handle kept in a shared set, and disposing the handles restores the buttons. Both
 * Question subscriptions are removed when the GameObject is destroyed.
 */
using System.Collections.Generic;
using System;

using UnityEngine;

using Belviro;
using Belviro.Core;



namespace CrimeLab.Investigation.ClueMatcher
{
	public class QuestionClueSlotsDisableSlotsForAnalysis : MonoBehaviour
	{
		private void Start()
		{
			var questionClueSlots = GetComponent<QuestionClueSlots>();

			var disposables = new HashSet<IDisposable>();
			Question question = questionClueSlots.Question;
			if(question == null) {return;}// HACKFIX for 65005;
			Action disableCloseButtons = () =>
			{
				foreach(QuestionClueSlot qcs in questionClueSlots.QuestionClueSlotCollection)
				{
					IDisposable disposable = qcs.DisableCloseButton();
					disposables.Add(disposable);
				}
			};
			Action enableCloseButtons = () =>
			{
				foreach(IDisposable disposable in disposables)
				{
					disposable.Dispose();
				}
				// Clearing after disposal means the next analysis start collects fresh handles and
				// old ones are not disposed again.
				disposables.Clear();
			};
			ComponentEvents events = Belviro.Core.ComponentEvents.Get(gameObject);
			question.AnalysisStarted += disableCloseButtons;
			events.Destroyed += () => {question.AnalysisStarted -= disableCloseButtons;};
			question.AnalysisCompletedWithFailure += enableCloseButtons;
			events.Destroyed += () => {question.AnalysisCompletedWithFailure -= enableCloseButtons;};
		}
	}
}
