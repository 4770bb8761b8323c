// SKELETON(investigation): plays a deduction's flashback (its cutscene and screenshot) with its summary, optionally listing its questions and clues, and the investigation's epilogue; the Async form runs it and then calls onDone.
using System;
using System.Collections;
using CrimeLab.Investigation;
using UnityEngine;

namespace CrimeLab
{
	public class FlashbackViewer : MonoBehaviour
	{
		public void ShowDeductionSummaryAsync(Deduction deduction, Action onDone, bool populateClues)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public IEnumerator ShowDeductionSummary(Deduction deduction, Action onDone, bool populateClues)
		{
			throw new System.NotImplementedException("skeleton");
		}

		public IEnumerator ShowInvestigationEpilogue(Investigation.Investigation investigation)
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
