/*
 * Fills a GeneralToast with a fixed heading key and the clue's summary key, and marks the clue's
 * discovery notification completed when the toast object is destroyed.
 */
using Belviro.Localisation;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueToast : MonoBehaviour 
	{
		public void Setup(Clue c)
		{
			var gt = GetComponent<GeneralToast>();
			NGUILocaliser.Get(gt.BodyLabel).SetNamedTextKey(c.SummaryKey);
			var hk = "FrontEnd_ClueMatcher_ClueDiscoveredToastHeading";
			NGUILocaliser.Get(gt.HeadingLabel).SetNamedTextKey(hk);
            Belviro.Core.ComponentEvents.Get(gameObject).Destroyed += () =>
            {
                c.MarkDiscoveryNotificationCompleted();
            };
		}
	}
}
