/*
 * Subscribes to every ClueMatcherFactory found at Start and plays flashback content for each clue
 * matcher those factories create. Clicking a deduction shows its summary while the matcher is
 * disabled and the scene fade is suppressed. Both requests are released through the callback
 * handed to the viewer. Unveiling a deduction hides the matcher and plays the summary. Once every
 * deduction is unveiled, it then plays the cracked-it reaction, the epilogue and the optional
 * outro, and finally destroys the matcher.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueMatcherCutsceneListener : MonoBehaviour 
	{
		[SerializeField]
        private FlashbackViewer m_flashbackViewer;

		void Start()
		{
			// Only factories that exist at Start are subscribed.
			foreach (var factory in FindObjectsOfType<ClueMatcherFactory>())
				factory.ClueMatcherCreated += SetupClueMatcher;
		}

		private void SetupClueMatcher (ClueMatcher cm)
		{
			var deductionMap = cm.DeductionMap;
			deductionMap.DeductionUnveiled += (icon) => 
			{
				StartCoroutine(DeductionUnveiledFlow (cm, deductionMap, icon));
			};

			deductionMap.DeductionClicked += (icon) =>
			{
				var deduction = icon.Deduction;
				
                var disable = SharedDisableRequest.Get (cm.gameObject).Disable (this);
                var noFadePlease = SceneFadeDirector.RequestOpposite ();

                // Handed to the viewer as its callback, so the disable and fade requests are held
                // until the viewer invokes it.
                Action removeDisables = () =>
                {
                    if (disable != null) disable.Dispose ();
                    if (noFadePlease != null) noFadePlease.Dispose ();
                };

				m_flashbackViewer.ShowDeductionSummaryAsync (deduction, removeDisables, 
                                                             populateClues : true);
			};
        }

        private IEnumerator DeductionUnveiledFlow(ClueMatcher cm, DeductionMap deductionMap, 
                                                  DeductionMapDeductionIcon icon)
        {
            var i = cm.Investigation;
            var d = icon.Deduction;

            cm.gameObject.SetActive(false);

            // The fade request is held across the whole sequence and disposed when the using block
            // ends.
            using(SceneFadeDirector.RequestOpposite())
            {
                var deduct = m_flashbackViewer.ShowDeductionSummary(d, null, false);
                while(deduct.MoveNext()) yield return null;

                // True only when no icon remains unveiled.
                bool allUnveiled = deductionMap.DeductionIcons
                    .Where(x => !x.IsUnveiled)
                    .Any()
                        == false;
                
                if(allUnveiled)
                {
                    Reaction crackedIt = i.CrackedItReaction;

                    deduct = crackedIt.React();
                    while(deduct.MoveNext()) yield return null;
                    
                    deduct = m_flashbackViewer.ShowInvestigationEpilogue(i);
                    while(deduct.MoveNext()) yield return null;
                    
                    Reaction outro = i.OutroReaction;
                    if(outro != null)
                    {
                        deduct = outro.React();
                        while(deduct.MoveNext()) yield return null;
                    }
                }
            }

            // The matcher is destroyed after the content ends, whether or not the final sequence
            // ran.
            Destroy(cm.gameObject);
        }
    }
}
