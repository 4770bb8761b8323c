/*
 * Plays a deduction's cutscene, then shows the summary panel with its screenshot and, if asked, a
 * label for each question and clue; it waits for the continue button, destroys those labels and
 * calls onDone. A cutscene is the Reaction on the current claimant of a resolved RuntimeIdentity.
 * PlayCutscene starts that reaction as a separate coroutine and polls a flag that RunThen sets
 * when the reaction ends. The epilogue takes the same path for the investigation's MegaDeduction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Belviro.Core;
using Belviro.Localisation;
using CrimeLab.Investigation;
using UnityEngine;

namespace CrimeLab
{
	/// <summary>
	/// Plays a deduction's flashback (its cutscene, then its screenshot and, if asked, its questions and clues) and the epilogue.
	/// </summary>
	public class FlashbackViewer : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_summaryPanel;

		[SerializeField]
		private UISprite m_screenshot;

		[SerializeField]
		private UIGrid m_lines;

		[SerializeField]
		private UILabel m_linePrefab;

		[SerializeField]
		private Collider m_continueButton;

		public void ShowDeductionSummaryAsync(Deduction deduction, Action onDone, bool populateClues)
		{
			StartCoroutine(ShowDeductionSummary(deduction, onDone, populateClues));
		}

		public IEnumerator ShowDeductionSummary(Deduction deduction, Action onDone, bool populateClues)
		{
			var cutscene = PlayCutscene(deduction.Cutscene);
			// Stepping the cutscene by hand here is enough, because PlayCutscene itself only
			// yields null each frame while it waits on its flag.
			while (cutscene.MoveNext())
			{
				yield return null;
			}

			m_screenshot.spriteName = deduction.ScreenshotSpriteName;
			var lines = new List<UILabel>();
			// Each question's label comes before its clues' labels; for example, two questions
			// with one clue each give four labels in that order.
			if (populateClues)
			{
				foreach (var q in deduction.Questions)
				{
					lines.Add(AddLine(q.SummaryKey));
					foreach (var c in q.Clues)
					{
						lines.Add(AddLine(c.SummaryKey));
					}
				}
				m_lines.Reposition();
			}
			m_summaryPanel.SetActive(true);

			bool continued = false;
			var listener = UIEventListener.Get(m_continueButton.gameObject);
			// The delegate is kept in a local so the same instance can be removed after the click,
			// and the button's listener gains no extra handler for each summary shown.
			UIEventListener.VoidDelegate onContinue = go => continued = true;
			listener.onClick += onContinue;
			while (!continued)
			{
				yield return null;
			}
			listener.onClick -= onContinue;

			m_summaryPanel.SetActive(false);
			foreach (var line in lines)
			{
				Destroy(line.gameObject);
			}

			if (onDone != null)
			{
				onDone();
			}
		}

		public IEnumerator ShowInvestigationEpilogue(Investigation.Investigation investigation)
		{
			return PlayCutscene(investigation.MegaDeduction);
		}

		private UILabel AddLine(string key)
		{
			var line = Instantiate(m_linePrefab) as UILabel;
			line.transform.parent = m_lines.transform;
			line.transform.localPosition = Vector3.zero;
			line.transform.localScale = Vector3.one;
			NGUILocaliser.Get(line).SetNamedTextKey(key);
			return line;
		}

		// Runs the claimant's reaction as a coroutine of its own, so that its waits count however this one is driven.
		private IEnumerator PlayCutscene(RuntimeIdentity cutscene)
		{
			if (cutscene == null || !cutscene.IsResolved)
			{
				yield break;
			}

			bool done = false;
			StartCoroutine(RunThen(cutscene.CurrentClaimant.GetComponent<Reaction>().React(), () => done = true));
			while (!done)
			{
				yield return null;
			}
		}

		private IEnumerator RunThen(IEnumerator routine, Action then)
		{
			yield return StartCoroutine(routine);
			then();
		}
	}
}
