/*
 * A click discovers every clue and raises every question on the given investigation.
 */
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcherDebugUnlockAllButton : MonoBehaviour 
	{
		public void Setup(Investigation i)
		{
			var button = UIEventListener.Get(gameObject);
			button.onClick += (a) => 
			{
				i.DEBUG_DiscoverAllClues();
				i.DEBUG_RaiseAllQuestions();
			};
		}

	}
}
