using System;
using UnityEngine;
using System.Linq;
using CrimeLab.Investigation.Events;
using Belviro.Localisation;
using Belviro;

namespace CrimeLab.Investigation.ClueMatcher
{
    /// <summary>
    /// This is a component that takes a Question (from Investigation), and displays the UI required for letting
    /// the player know about the state of the question, i.e.:
    ///  - they haven't put all the clues in yet, so they can't solve it, so the UI is static
    ///  - they can solve it, so there's a little dial and reaction sounds and animations
    ///  - they can't solve it, and they've finished analysing it, etc...so animated responses on completion
    /// 
    /// There's a lot of lifting to do here with the delegate subscribing/unsubscribing, which is important
    /// because a lot of these objects persist across changes to investigation selection/shows-and-hides
    /// </summary>
    public class QuestionAnalysisSummary : MonoBehaviour
    {
        public event Action AnalysisStarted;
        public event Action AnalysisCompleted;
        public event Action AnalysisFailed;
        public event Action AnalysisSuccess;

        public event Action Destroyed;

        public event Action<float> ProgressBarFilled;

        public void OnDestroy()
        {
            if (Destroyed != null)
            {
                Destroyed();
            }
        }
        
        /// <summary>
        /// If the question is null, it just destroys every child that isn't the background
        /// 
        /// Otherwise, it sets stuff up with lots of delegates
        /// </summary>
        public void Setup(Question q)
        {
            if (q != null)
            {
                SetupPartSwitch(q);
                SetupLabel(q);
                SetupTick(q);
                SetupProgressBar(q);
                SetupEvents(q);
            }
            else
            {
                foreach (Transform t in transform)
                {
                    if (t.gameObject != m_background.gameObject)
                    {
                        Destroy(t.gameObject);
                    }
                }
            }
        }

        [SerializeField]
        private UIWidget m_staticPart;
        [SerializeField]
        private UIWidget m_analysisPart;

        [SerializeField]
        private UILabel m_label;

        [SerializeField]
        private UISprite m_background;

        /// <summary>
        /// Responds to events on the question to display
        /// - the analysis UI while the question is being analysed
        /// - the static UI when the analysis has completed or the question is answered
        /// - neither when a clue is suggested
        /// It switches between these by enabling and disabling two game objects containing different UI bits and bobs
        /// </summary>
        private void SetupPartSwitch(Question q)
        {
            Action goToAnalysis = () =>
            {
                m_analysisPart.gameObject.SetActive(true);
                m_staticPart.gameObject.SetActive(false);
            };

            Action goToStatic = () =>
            {
                m_analysisPart.gameObject.SetActive(false);
                m_staticPart.gameObject.SetActive(true);
            };

            Action goToNeither = () =>
            {
                m_analysisPart.gameObject.SetActive(false);
                m_staticPart.gameObject.SetActive(false);
            };

            q.AnalysisStarted += goToAnalysis;
            Destroyed += () => q.AnalysisStarted -= goToAnalysis;

            q.AnalysisCompleted += goToStatic;
            Destroyed += () => q.AnalysisCompleted -= goToStatic;

            q.ClueSuggestedNoParams += goToNeither;
            Destroyed += () => q.ClueSuggestedNoParams -= goToNeither;

            if (q.HasFullSuggesions || q.IsAnswered)
            {
                goToStatic();
            }
            else
            {
                goToNeither();
            }
        }

        /// <summary>
        /// Sets the label to either say something about how many clues were CORRECT if the question is still active, or sets a
        /// label that says the question is solved
        /// </summary>
        private void SetupLabel(Question q)
        {
            NGUILocaliser localiser = m_label.GetComponent<NGUILocaliser>();

            Action setNumCorrect = () =>
            {
                string key;

                bool justOneClue = q.Clues.Count() == 1;

                if (justOneClue)
                {
                    key = "FrontEnd_ClueMatcher_ClueIncorrect";
                }
                else
                {
                    int c = q.NumSuggestedCorrect;
                    if (c == 0)
                    {
                        key = "FrontEnd_ClueMatcher_ZeroCluesCorrect";
                    }
                    else if (c == 1)
                    {
                        key = "FrontEnd_ClueMatcher_OneClueCorrect";
                    }
                    else
                    {
                        key = "FrontEnd_ClueMatcher_CluesCorrect";
                        localiser.SetStringFormatReplacements(new object[] { c });
                    }
                }

                localiser.SetNamedTextKey(key);
            };

            q.AnalysisCompletedWithFailure += setNumCorrect;
            Destroyed += () => q.AnalysisCompletedWithFailure -= setNumCorrect;

            Action setCorrect = () =>
            {
                var key = "FrontEnd_ClueMatcher_QuestionSolved";
                localiser.SetNamedTextKey(key);
            };

            q.Answered += setCorrect;
            Destroyed += () => q.Answered -= setCorrect;

            if (q.IsAnswered)
            {
                setCorrect();
            }
            else
            {
                setNumCorrect();
            }
        }


        [SerializeField]
        private UISprite m_tick;
        [SerializeField]
        private string m_tickWhenUnanswered;
        [SerializeField]
        private string m_tickWhenAnswered;

        /// <summary>
        /// Sets the little tick with (on the case of an unanswered question):
        /// - the unanswered sprite when the question has been analysed but can't be solved
        /// ...and sets it to the answered sprite when the question has been answered
        /// </summary>
        private void SetupTick(Question q)
        {
            Action exclaimationOnFailure = () =>
            {
                m_tick.spriteName = m_tickWhenUnanswered;
            };

            Action tickOnSuccess = () =>
            {
                m_tick.spriteName = m_tickWhenAnswered;
            };

            q.AnalysisCompletedWithFailure += exclaimationOnFailure;
            Destroyed += () => q.AnalysisCompletedWithFailure -= exclaimationOnFailure;

            q.Answered += tickOnSuccess;
            Destroyed += () => q.Answered -= tickOnSuccess;

            if (q.IsAnswered)
            {
                tickOnSuccess();
            }
            else
            {
                bool isIrrelevantClueInChainAndNoMoreCluesCanBeIn =
                    q.SuggestedClues.Where(x => x == null).Any();

                if (!isIrrelevantClueInChainAndNoMoreCluesCanBeIn)
                {
                    exclaimationOnFailure();
                }
            }
        }

        [SerializeField]
        private UIProgressBar m_progressBar;

        /// <summary>
        /// Handles the progress bar (the little dial to the left of the label)
        /// </summary>
        private void SetupProgressBar(Question q)
        {
            Action<float> setBar = (float f) =>
            {
                m_progressBar.value = f;

                if (ProgressBarFilled != null)
                {
                    ProgressBarFilled(m_progressBar.value);
                }
            };

            q.AnalysisProgression += setBar;
            Destroyed += () => q.AnalysisProgression -= setBar;

            setBar(0);
        }

        /// <summary>
        /// Just forwards events on the question to events in this class
        /// </summary>
        private void SetupEvents(Question q)
        {
            Action emitAnalysisStarted = () =>
            {
                if(AnalysisStarted != null)
                {
                    AnalysisStarted();
                }
            };

            q.AnalysisStarted += emitAnalysisStarted;
            Destroyed += () => q.AnalysisStarted -= emitAnalysisStarted;

            Action emitFailure = () =>
            {
                if (AnalysisFailed != null)
                {
                    AnalysisFailed();
                }
            };

            q.AnalysisCompletedWithFailure += emitFailure;
            Destroyed += () => q.AnalysisCompletedWithFailure -= emitFailure;

            Action<bool> emitSuccess = (bool success) =>
            {
                if(success && AnalysisSuccess != null)
                {
                    AnalysisSuccess();
                }
            };

            q.AnalysisCompletedWithResult += emitSuccess;
            Destroyed += () => q.AnalysisCompletedWithResult -= emitSuccess;

            Action emitCompleted = () =>
            {
                if (AnalysisCompleted != null)
                {
                    AnalysisCompleted();
                }
            };

            q.AnalysisCompleted += emitCompleted;
            Destroyed += () => q.AnalysisCompleted -= emitCompleted;
        }
    }
}
