/*
 * Builds an investigation's deduction map from a prefab, placing a deduction icon at each
 * deduction point and a question icon, joined by a line, at each question point beneath it.
 * Deductions being deduced start a one-second unveil on their icon, and icon events are re-raised
 * as map events. Clicks on raised question icons drive a single current selection, reported
 * through QuestionSelectionChanged with the old and new question. Setup should run once, as it
 * adds icons without clearing earlier ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belviro;

namespace CrimeLab.Investigation.ClueMatcher   
{
	public class DeductionMap : MonoBehaviour 
	{
		[SerializeField] DeductionMapQuestionIcon m_questionIconPrefab;
		[SerializeField] DeductionMapDeductionIcon m_deductionIconPrefab;
		DeductionMapQuestionIcon m_currentSelection;
		[SerializeField] DeductionMapConnectingLine m_questionConnectingLinePrefab; 
		[SerializeField] AnimationCurve m_questionIconCurve;

		List<DeductionMapQuestionIcon> m_questionIcons = new List<DeductionMapQuestionIcon>();
		List<DeductionMapDeductionIcon> m_deductionIcons = new List<DeductionMapDeductionIcon>();
		
		/// <summary>
		/// Events start with an empty delegate so they can be invoked without null checks.
		/// </summary>
		public event Action Destroyed = delegate {};
		public event Action<Question, Question> QuestionSelectionChanged = delegate {};
		public event Action<DeductionMapDeductionIcon> DeductionUnveilStarted = delegate {};
		public event Action<DeductionMapDeductionIcon> DeductionUnveiled = delegate {};
		public event Action<DeductionMapDeductionIcon> DeductionClicked = delegate {};

		public IEnumerable<DeductionMapQuestionIcon> QuestionIcons { get { return m_questionIcons; } }
		public IEnumerable<DeductionMapDeductionIcon> DeductionIcons { get { return m_deductionIcons; } }

		public void OnDestroy()  
		{
			Destroyed(); 
		}
		 
		public void Setup(Investigation i)
		{
			// The map prefab is placed as a child at zero local position and unit scale, and every
			// deduction point inside it is turned into an icon.
			var deductionMapPrefab = i.DeductionMapPrefab;
			var go = Instantiate(deductionMapPrefab) as GameObject;
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			
			var points = go.GetComponentsInChildren<DeductionMapDeductionPoint>(); 
			foreach (var p in points)
			{
				SetupDeduction(p);
			}

			CheckComplete(i);
		}

		/// <summary>
		/// Only logs: each deduction or question of the investigation with no icon on this map gets
		/// an error, and setup carries on.
		/// </summary>
		void CheckComplete(Investigation i)
		{
			var unCoveredDeductions = from d in i.Deductions
							where !DeductionIcons.Where(x => x.Deduction == d).Any()    
							select d;
			var unCoveredQuestions = from q in i.Questions
							 where !QuestionIcons.Where(x => x.Question == q).Any()    
							 select q;

			foreach(var d in unCoveredDeductions)
			{
				Logging.LogError(string.Format("No icon for deduction \"{0}\"", d.name));
			}

			foreach(var q in unCoveredQuestions)
			{
				Logging.LogError(string.Format("No icon for question \"{0}\"", q.name));
			}
		}

		DeductionMapDeductionIcon SetupDeduction(DeductionMapDeductionPoint point)
		{
			var icon = (Instantiate(m_deductionIconPrefab)) as DeductionMapDeductionIcon;
			icon.Setup(point);  
			m_deductionIcons.Add(icon);   

			System.Action startUnveiling = () =>
				{
					StartCoroutine(UnveilDeduction(icon));
				};

			Deduction d = icon.Deduction;
			
			d.Deduced += startUnveiling;
			// The Deduction is not owned by the map, so its handler is removed when the map is
			// destroyed, stopping a later Deduced from starting a coroutine here.
			Destroyed += () =>
			{
				d.Deduced -= startUnveiling;
			}; 

			icon.UnveilStarted += () => DeductionUnveilStarted(icon);
			icon.Unveiled += () => DeductionUnveiled(icon); 
			icon.Clicked += () => 
			{
                // Locked deduction icons swallow clicks instead of raising DeductionClicked.
                if(icon.IsLocked == false)
                {  
                    DeductionClicked(icon);   
                } 
            };

			var questionPoints = point.GetComponentsInChildren<DeductionMapQuestionPoint>();
			foreach (var p in questionPoints)
			{
				var i = SetupQuestion(p, icon);
                Connect (icon.gameObject, i.gameObject, m_questionConnectingLinePrefab);
			}

			return icon;
		}

		DeductionMapQuestionIcon SetupQuestion(DeductionMapQuestionPoint p, DeductionMapDeductionIcon deductionIcon)
		{
			var icon = Instantiate(m_questionIconPrefab) as DeductionMapQuestionIcon;
			icon.Setup(p); 
			m_questionIcons.Add(icon);
			// The point object is destroyed once its icon has been set up from it; Unity defers
			// this to the end of the frame.
			Destroy(p.gameObject);

			icon.Clicked += () =>
			{
				OnIconClick(icon);
			};
			
			return icon;
		}

		/// <summary>
		/// Unveiling marks the start, switches the icon to its screenshot, waits one second plus
		/// one frame and then marks it complete.
		/// </summary>
		IEnumerator UnveilDeduction(DeductionMapDeductionIcon dIcon)
		{
			var questions = dIcon.Deduction.Questions;
			dIcon.MarkUnveilStarted();
            dIcon.ChangeToScrenShot();
			yield return new WaitForSeconds(1.0f);
			
			yield return null;

			dIcon.MarkUnveilComplete();
		}

		void OnIconClick(DeductionMapQuestionIcon icon)
		{
			// A question icon whose question is not yet raised ignores clicks; a null icon clears
			// the selection.
			var q = icon != null ? icon.Question : null;
			var notRaised = q != null && !q.IsRaised;
			if (notRaised) return;
			
			// Clicking the already selected icon changes nothing, while a null icon with nothing
			// selected still raises the event with two nulls.
			if (icon == null || icon != m_currentSelection)
			{
				var d = m_currentSelection;
				m_currentSelection = icon;
				
				Logging.Log(string.Format("DeductionMap selection goes from \"{0}\" to \"{1}\"", d != null ? d.name : "(null)", q != null ? q.name : "(null)"));

				if (d != null)
				{
					d.MarkSelected(false);
				}

				if (icon != null)
				{
					icon.MarkSelected(true);
				}
				
				// The old icon is tested with Unity's object truth check, so a destroyed previous
				// selection reports a null question.
				QuestionSelectionChanged(d ? d.Question : null, q);
			}
		}

		public void EmulateClickFor(Question q)
		{
			Logging.Log(string.Format("Emulating click on Question \"{0}\"", q != null ? q.name : "(null)"));

			// First throws when no question icon holds q, so q must be one of this map's questions
			// or null.
			var i = q != null ? m_questionIcons.Where(x=>x.Question == q).First() : null;
			OnIconClick(i);
		}

        void Connect(GameObject a, GameObject b, DeductionMapConnectingLine prefab)
        {
            // Either end being null skips the line without error.
            if (a == null || b == null)
            {
                return;
            }

            var line = Instantiate(prefab) as DeductionMapConnectingLine; 
            line.transform.parent = transform; 
            line.transform.localScale = Vector3.one; 
            line.Setup(a.transform, b.transform);
        }
	}
}
