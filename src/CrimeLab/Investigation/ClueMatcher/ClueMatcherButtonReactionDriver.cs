/*
 * Fires the touched reaction when the button is pressed down. Fires the closed reaction when a
 * clue matcher created by the sibling ClueMatcherButton is destroyed.
 */
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcherButtonReactionDriver : MonoBehaviour 
	{
		[SerializeField]
		private CompoundReaction m_touched;

		[SerializeField]
		private CompoundReaction m_clueMatcherClosed;

		void Start()
		{
			var button = GetComponent<ClueMatcherButton>();
			var uiButton = UIEventListener.Get(gameObject);

			uiButton.onPress += (go, down) =>
			{
				// Only the press-down edge fires; release is ignored.
				if(down)
					ReactionDriver.Fire(m_touched, this);
			};

			button.ClueMatcherCreated += (ClueMatcher clueMatcher) =>
			{
				clueMatcher.Destroyed += () =>
				{
					ReactionDriver.Fire(m_clueMatcherClosed, this);
				};
			};
		}
	}
}
