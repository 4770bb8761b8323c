/*
 * Makes a button that empties its clue slot on click, and shows it only while the slot holds a
 * clue and the question is unanswered.
 */
using Fabric;
using Belviro;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueSlotCloseButton : MonoBehaviour
	{
		public void Setup(ClueSlot slot, Question q)
		{
            UIEventListener.Get(gameObject).onClick += _ =>
            {
                if (slot.Clue != null)
				{
                    slot.Clue.RemoveFromSlot();
				}
				slot.EmulateDrop(null);
            };

			var setCloseButtonForClue = new System.Action(() =>
			{
				var show = slot.Clue != null && !q.IsAnswered;
				gameObject.SetActive(show);
            });

			slot.ClueViewingChanged += setCloseButtonForClue;
            Belviro.Core.ComponentEvents.Get(gameObject).Destroyed += () =>
			{
				slot.ClueViewingChanged -= setCloseButtonForClue;
			};

			// Runs the visibility rule once now, so the button starts in the right state before
			// any ClueViewingChanged event.
			setCloseButtonForClue();
		}
    }
}
