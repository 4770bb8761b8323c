using System;
using System.Collections.Generic;
using System.Linq;
using Belviro;
using Belviro.Core;
using UnityEngine;
using Belviro.SceneCapture;

namespace CrimeLab.Investigation
{
    /// <summary>
    /// Define a set of evidence that makes up a clue.
    /// </summary>
    [RequireComponent(typeof(Clue))]
    public class EvidenceSet : MonoBehaviour
    {
        #region Fired Events
        /// <summary>
        /// Triggered upon a discovery of evidence.
        /// </summary>
        public event Action<Evidence> EvidenceDiscovered;

        /// <summary>
        /// Triggered when a comparison has been made.
        /// </summary>
        public event Action ComparisonMade;
        #endregion

        #region Properties
        /// <summary>
        /// Get the clue component.
        /// </summary>
        public Clue Clue { get { return GetComponent<Clue>(); } }

        /// <summary>
        /// Get the collection of Evidences that make up a clue in this set.
        /// </summary>
        public IEnumerable<Evidence> Evidences { get { return m_items; } }

        /// <summary>
        /// Returns true if all evidence has been discovered.
        /// </summary>
        public bool AreAllEvidencesDiscovered { get { return ! Evidences.Where(e => ! e.IsDiscovered).Any(); } }
        #endregion

        [SerializeField]
        private bool m_autoAchieve;

        [SerializeField]
        private Reaction m_markCompletedUpon;

        [SerializeField]
        private Reaction.Moment m_markCompletedUponMoment = Reaction.Moment.COMPLETION;

        [SerializeField]
        private List<RuntimeIDReaction> m_completionTriggers = new List<RuntimeIDReaction>();

        // the evidences that make up this clue
        [SerializeField]
        private Evidence[] m_items;

        /// <summary>
        /// Make the comparison
        /// </summary>
        public void MarkComparisonMade()
        {
            Clue.RequestDiscovery();

            if (ComparisonMade != null)
                ComparisonMade();
        }

        /// <summary>
        /// Get components ready for evidence sets.
        /// </summary>
        public void Start()
        {
            if (Evidences.Count() < 1)
                Logging.LogError(string.Format("No Evidences for EvidenceSet \"{0}\"", this.name));

            foreach (var ev in m_items)
            {
                var e = ev;
                e.Discovered += () => OnEvidenceDiscovery(e);
            }

            Reaction.AttachListener(m_markCompletedUpon, m_markCompletedUponMoment, MarkComparisonMade);

            RuntimeIDReaction.AttachListeners(m_completionTriggers, MarkComparisonMade);
        }

        // check all our evidences to see if we've discovered all the ones we need for set-completion
        // if so, then notify the clue itself, due to our effects
        void OnEvidenceDiscovery(Evidence e)
        {
            if (EvidenceDiscovered != null)
                EvidenceDiscovered(e);

            bool completesSet = AreAllEvidencesDiscovered;
            e.MarkDiscoveryCompletesSet(completesSet);

            if (m_autoAchieve)
                if (completesSet)
                    MarkComparisonMade();
        }
    }
}
