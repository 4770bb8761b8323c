using System;
using System.Collections.Generic;
using System.Linq;
using Belviro;
using Belviro.Core;
using Belviro.SceneCapture;
using UnityEngine;

namespace CrimeLab.Investigation
{
    // A top-level deduction: containing many questions with many possible answers
    public class Deduction : MonoBehaviour, IObjectCapture
    {
        [SerializeField]
        private List<Question> m_questions;

        [SerializeField]
        private string m_screenshotName;

        [SerializeField]
        private RuntimeIdentity m_cutscene;

        #region Fired Events
        /// <summary>
        /// Fired when a question has been answered.
        /// </summary>
        public event Action<Question> QuestionAnswered;

        /// <summary>
        /// Triggered when the Deduction has been deduced.
        /// </summary>
        public event Action Deduced;
        #endregion

        #region Properties
        /// <summary>
        /// Get the collection of all Questions in this Deduction.
        /// </summary>
        public IEnumerable<Question> Questions { get { return m_questions; } }

        /// <summary>
        /// Get the name of the Sprite used to represent the Deduction in the UI.
        /// </summary>
        public string ScreenshotSpriteName { get { return m_screenshotName; } }

        /// <summary>
        /// Get the cutscene name that is associated with this Deduction.
        /// </summary>
        public RuntimeIdentity Cutscene { get { return m_cutscene; } }

        /// <summary>
        /// Found out if this deduction has been found.
        /// </summary>
        public bool IsDeduced { get; private set; }
        #endregion

        #region IObjectCapture
        public int OnCaptureSave(CaptureWriter saver)
        {
            // Only the deduced flag is stored here; question answers are not part of this save.
            saver.SaveNative<bool>("deduced", IsDeduced);

            return (0); // version 0
        }

        public void OnCaptureLoad(CaptureReader loader, int version)
        {
            // The version is not checked, because only version 0 is written.
            IsDeduced = loader.LoadNative<bool>("deduced");
        }
        #endregion

        public void Start()
        {
            // With no questions, MaybeDeduce never runs, so the deduction is only marked deduced
            // through a load.
            if (Questions.Count() < 1)
                Logging.LogError(string.Format("No Questions for Deduction \"{0}\"", this.name));

            foreach (var q in Questions)
            {
                // Each handler captures its own copy, so it reports its own question and not the
                // loop variable.
                var qCopy = q;
                q.Answered += () => { if (QuestionAnswered != null) QuestionAnswered(qCopy); };
                // This is added after the QuestionAnswered forwarder, so listeners see the
                // answered question before Deduced fires.
                q.Answered += MaybeDeduce;
            }
        }

        // was the last question we answered, our last question?  we are done!
        private void MaybeDeduce()
        {
            var thisQuestionWasTheLastOne = ! Questions.Where(q => ! q.IsAnswered).Any();
            // Deduced is not fired again while IsDeduced is true, including when a load has
            // restored it.
            if (thisQuestionWasTheLastOne && !IsDeduced)
                Deduce();
        }

        // we're done.  let other components in the system know that we're done
        private void Deduce()
        {
            IsDeduced = true;

            if (Deduced != null)
                Deduced();
        }
    }
}
