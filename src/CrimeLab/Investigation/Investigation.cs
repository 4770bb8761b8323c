/*
 * Collects evidence, evidence-holding items, clues, questions and deductions as components found
 * under configured roots, and republishes each one's own events as events here that carry the
 * sender. Start first validates required references and clue sprites, then wires listeners once,
 * so objects added under the roots later get no listeners. Answering a question marks its clues
 * irrelevant once no unanswered question lists them. A clue made irrelevant is then cleared from
 * the suggestion slots of unanswered questions. IsCompleted flips when every deduction is deduced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Belviro;
using Belviro.Core;

namespace CrimeLab.Investigation
{
    public class Investigation : MonoBehaviour
    {
        #region Fields

        [SerializeField]
        InvestigationGlobals m_globals;

        [SerializeField]
        GameObject m_itemsRoot;

        [SerializeField]
        GameObject m_cluesRoot;

        [SerializeField]
        GameObject m_questionsRoot;

        [SerializeField]
        GameObject m_deductionsRoot;

        [SerializeField]
        GameObject m_deductionMapPrefab;

        [SerializeField]
        Reaction m_crackedItReaction;

        [SerializeField]
        UIAtlas m_evidencePanelAtlas;

        [SerializeField]
        UIAtlas m_clueIconAtlas;

        [SerializeField]
        Reaction m_outroReaction;

        [SerializeField]
        RuntimeIdentity m_megaDeduction;

        #endregion Fields

        public event Action<Evidence>               EvidenceDiscovered;
        public event Action<ItemHoldingEvidence>    ItemHoldingEvidenceDiscovered;
        public event Action<Clue>                   ClueDiscoveryRequested;
        public event Action<Clue>                   ClueDiscovered;
        public event Action<Clue>                   ClueMadeIrrelevant;
        public event Action<Clue>                   ClueToast;
        public event Action<Question>               QuestionRaised;
        public event Action<Question>               QuestionRaiseRequested;
        public event Action<Question>               QuestionAnalysisStarted;
        public event Action<Question>               QuestionAnalysisEndedWithFailure;
        public event Action<Question>               QuestionAnswered;
        public event Action<Question>               QuestionToast;
        public event Action<Deduction>              DeductionMade;
        public event Action                         Completed;

        #region Methods

        public bool IsCompleted
        {
            get;
            private set;
        }

        /// <summary>
        /// These collection properties query the hierarchy again on every access rather than
        /// caching. Each result includes the root itself if it carries the component, and leaves
        /// out inactive children, which is Unity's default for GetComponentsInChildren.
        /// </summary>
        public IEnumerable<ItemHoldingEvidence> ItemHoldingEvidences
        {
            get { return m_itemsRoot.GetComponentsInChildren<ItemHoldingEvidence>(); }
        }

        public IEnumerable<Clue> Clues
        {
            get { return m_cluesRoot.GetComponentsInChildren<Clue>(); }
        }

        public IEnumerable<Question> Questions
        {
            get { return m_questionsRoot.GetComponentsInChildren<Question>(); }
        }

        public IEnumerable<Deduction> Deductions
        {
            get { return m_deductionsRoot.GetComponentsInChildren<Deduction>(); }
        }

        public GameObject DeductionMapPrefab
        {
            get { return m_deductionMapPrefab; }
        }

        public Reaction CrackedItReaction
        {
            get { return m_crackedItReaction; }
        }

        public UIAtlas EvidencePanelAtlas
        {
            get { return m_evidencePanelAtlas; }
        }

        public UIAtlas ClueIconAtlas
        {
            get { return m_clueIconAtlas; }
        }

        public Reaction OutroReaction
        {
            get { return m_outroReaction; }
        }

        public RuntimeIdentity MegaDeduction
        {
            get { return m_megaDeduction; }
        }

        /// <summary>
        /// Reset before Start wires the deduction listener that is the only place this becomes
        /// true.
        /// </summary>
        public void Awake()
        {
            IsCompleted = false;
        }

        public void Start()
        {
            // Runs before any wiring, so a missing prefab or reaction throws out of Start with no
            // listeners attached.
            ChecksAtStartup();
            SetupEvidenceEvents();
            SetupItemEvents();
            SetupClueEvents();
            SetupQuestionEvents();
            SetupDeductionEvents();
        }

        void ChecksAtStartup()
        {
            if (m_deductionMapPrefab == null)
            {
                throw new ApplicationException("Investigation needs a deduction map prefab");
            }

            if (m_crackedItReaction == null)
            {
                throw new ApplicationException("Investigation needs \"I've cracked it\" reaction");
            }

            // A clue whose sprite is missing from the icon atlas is only logged; startup carries
            // on.
            foreach (var clue in this.Clues)
            {
                var spriteExists = (ClueIconAtlas.GetSprite(clue.SpriteName) != null);

                if (!spriteExists)
                {
                    Logging.LogError(
                        String.Format(
                            "Clue's sprite name does not appear on atlas:  Clue \"{0}\" sprite \"{1}\" atlas \"{2}\"",
                            clue.name,
                            clue.SpriteName,
                            ClueIconAtlas.name)
                        );
                }
            }
        }

        void SetupEvidenceEvents()
        {
            // Declared as null first so the lambda can call itself by name. It walks this object
            // and every descendant, not just the evidence roots, and hooks any Evidence it finds.
            Action<GameObject> addListeners = null;
            addListeners = go =>
            {
                var e = go.GetComponent<Evidence>();
                if (e != null)
                {
                    e.Discovered += () =>
                    {
                        if (EvidenceDiscovered != null)
                        {
                            EvidenceDiscovered(e);
                        }
                    };
                }

                // Recursively add listeners for children
                foreach (Transform t in go.transform)
                {
                    addListeners(t.gameObject);
                }
            };

            addListeners(gameObject);
        }

        void SetupItemEvents()
        {
            foreach (var e in ItemHoldingEvidences)
            {
                // The copy gives each closure its own reference whatever scope the compiler gives
                // the foreach variable; the same pattern repeats in the loops below.
                var eCopy = e;
                e.ItemFirstDiscovered += () =>
                {
                    if (ItemHoldingEvidenceDiscovered != null)
                    {
                        ItemHoldingEvidenceDiscovered(eCopy);
                    }
                };
            }
        }

        void SetupClueEvents()
        {
            foreach (var clue in Clues)
            {
                var cCopy = clue;
                cCopy.DiscoveryRequested += () =>
                {
                    if (ClueDiscoveryRequested != null)
                    {
                        ClueDiscoveryRequested(cCopy);
                    }
                };

                cCopy.Discovered += () =>
                {
                    if (ClueDiscovered != null)
                    {
                        ClueDiscovered(cCopy);
                    }
                };

                cCopy.MadeIrrelevant += () =>
                {
                    // Suggestions are cleared before subscribers are told, so ClueMadeIrrelevant
                    // listeners already see unanswered questions without this clue.
                    RemoveIrrelevantClueFromUnansweredQuestions(cCopy);

                    if (ClueMadeIrrelevant != null)
                    {
                        ClueMadeIrrelevant(cCopy);
                    }
                };
            }
        }

        void SetupQuestionEvents()
        {
            foreach (var q in Questions)
            {
                var qCopy = q;
                qCopy.Raised += () =>
                {
                    if (QuestionRaised != null)
                    {
                        QuestionRaised(qCopy);
                    }
                };

                qCopy.RaiseRequested += () =>
                {
                    if (QuestionRaiseRequested != null)
                    {
                        QuestionRaiseRequested(qCopy);
                    }
                };

                qCopy.AnalysisStarted += () =>
                {
                    if (QuestionAnalysisStarted != null)
                    {
                        QuestionAnalysisStarted(qCopy);
                    }
                };

                qCopy.AnalysisCompletedWithFailure += () =>
                {
                    if (QuestionAnalysisEndedWithFailure != null)
                    {
                        QuestionAnalysisEndedWithFailure(qCopy);
                    }
                };

                qCopy.Answered += () =>
                {
                    if (QuestionAnswered != null)
                    {
                        QuestionAnswered(qCopy);
                    }
                };

                // Subscribed after the notification handler, so it runs second, because multicast
                // delegates invoke in subscription order.
                qCopy.Answered += () =>
                {
                    MarkIrrelevantCluesAfterQuestionAnswered(qCopy);
                };

                // The question's raise-notification completion is republished under the toast
                // event name.
                qCopy.RaiseNotificationCompleted += () =>
                {
                    if (QuestionToast != null)
                    {
                        QuestionToast(qCopy);
                    }
                };
            }
        }

        void SetupDeductionEvents()
        {
            foreach (var d in Deductions)
            {
                var dCopy = d;
                dCopy.Deduced += () =>
                {
                    if (DeductionMade != null)
                    {
                        DeductionMade(dCopy);
                    }
                };
            }

            // Added to this component's own event, so it runs after any DeductionMade, including
            // external calls. It rescans all deductions each time. Example: with three deductions
            // and two deduced, nothing happens; when the third is deduced, IsCompleted is set and
            // Completed fires. With zero deductions this handler never runs.
            DeductionMade += deduction =>
            {
                bool anyRemaining = Deductions.Where(d => !d.IsDeduced).Any();
                if (!anyRemaining)
                {
                    IsCompleted = true;
                    if (Completed != null)
                    {
                        Completed();
                    }
                }
            };
        }

        void MarkIrrelevantCluesAfterQuestionAnswered(Question q)
        {
            // A clue counts as irrelevant once no unanswered question lists it. Example: a clue in
            // q1 and q2 stays relevant when q1 is answered and q2 is open, and is marked only
            // after q2 is answered too.
            var irrelevantClues = q.Clues.Where(c => !IsClueStillRelevant(c));
            foreach (var c in irrelevantClues)
            {
                c.MarkIrrelevant();
            }
        }

        void RemoveIrrelevantClueFromUnansweredQuestions(Clue c)
        {
            foreach (var q in this.Questions.Where(x => !x.IsAnswered))
            {
                var suggestionIndex = 0;
                // ToList snapshots the suggestions before SuggestClue changes them. The running
                // index locates the slot, which is set to null rather than removed so other
                // suggestions keep their positions. Example: [A, c, B] becomes [A, null, B].
                foreach (var hint in q.SuggestedClues.ToList())
                {
                    if (hint == c)
                    {
                        q.SuggestClue(suggestionIndex, null);
                    }

                    ++suggestionIndex;
                }
            }
        }

        bool IsClueStillRelevant(Clue c)
        {
            // Answered questions are ignored, so a clue used only by answered questions is not
            // relevant.
            bool stillRelevant = Questions
                .Where(q => !q.IsAnswered)
                .Where(q => q.Clues.Contains(c))
                .Any();

            return stillRelevant;
        }

        /// <summary>
        /// Debug shortcut that marks every unraised question as raised directly.
        /// </summary>
        public void DEBUG_RaiseAllQuestions()
        {
            foreach (var q in this.Questions.Where(q => !q.IsRaised))
            {
                q.MarkRaised();
            }
        }

        public void DEBUG_DiscoverAllClues()
        {
            // Requests discovery instead of marking clues discovered, so each one goes through the
            // DiscoveryRequested path and raises ClueDiscoveryRequested.
            foreach (var c in this.Clues.Where(c => !c.IsDiscovered))
            {
                c.RequestDiscovery();
            }
        }

        #endregion Methods
    }
}
