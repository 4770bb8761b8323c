// SKELETON(tutorial): base of the one-time context tutorials: TutorialStarted/TutorialEnded tell the tutorial system a message sequence runs (blocking navigation and saving meanwhile), and m_hasShown should be saved so each shows once per game.
using UnityEngine;

namespace CrimeLab.Tutorial
{
	public abstract class TutorialListener : MonoBehaviour
	{
		protected bool m_hasShown;

		protected void TutorialStarted()
		{
			throw new System.NotImplementedException("skeleton");
		}

		protected void TutorialEnded()
		{
			throw new System.NotImplementedException("skeleton");
		}
	}
}
