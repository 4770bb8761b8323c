using System;
using System.Collections.Generic;
using System.Linq;
using Belviro;
using Belviro.Core;
using Belviro.Localisation;
using UnityEngine;


namespace CrimeLab.Investigation.ClueMatcher
{
    /// <summary>
    /// Shows one QuestionClueSlot per clue of a Question, fills them from the Question's clues, and
    /// follows later suggestions. A null Question gives a "no questions" heading and no slots.
    /// </summary>
    public class QuestionClueSlots : MonoBehaviour
    {
        public QuestionAnalysisSummary AnalysisSummary
        {
            get{
                return m_analysis;
            }
        }

        /// <summary>
        /// Runs on load if the Question is already answered, otherwise from Question.Answered. It
        /// hides the social media button and tints both backgrounds.
        /// </summary>
        private void QuestionSlotGoGreen()
        {
            m_socialMediaButton.gameObject.SetActive(false);
            m_answeredQuestionSlotBg.color = m_answeredQuestionSlotColor;
            m_answeredAnalysisSlotBg.color = m_answeredQuestionSlotColor;
        }

        public Question Question { get; private set; }

        public IEnumerable<QuestionClueSlot> QuestionClueSlotCollection
        {
            get{ return m_questionClueSlots; }
        }

        public event Action Destroyed;

        public event Action<int, Clue, Clue> SlotIndexSet;


        public void Setup(Question q, ClueMenu clueMenu)
        {
            m_clueMenu = clueMenu;

            this.Question = q;
            name = string.Format("QuestionClueSlots for \"{0}\"", this.Question == null ? "(null Question)" : Question.name);

            //Set the heading text
            m_heading.GetComponent<NGUILocaliser>().SetNamedTextKey(this.Question == null ? "FrontEnd_ClueMatcher_NoQuestionsYet" : this.Question.SummaryKey);

            //Generate a slot for every Clue that could ever go in to this Question
            if(this.Question != null) {  // Hack fix for #65005
            // One slot for each entry in Question.Clues, null entries included, so slot indices
            // match clue indices.
            for(int i = 0; i < this.Question.Clues.Count(); i++)
                CreateSlot(this.Question);  }

            //Reposition the grid so that its Transforms reflect the slots we've created
            m_contents.Reposition();

            //Fiddle with the bottom anchor of the background element to reflect the number of slots we instantiated.
            //Alas, it doesn't seem to be possible to set the anchors of NGUI sprites via the inspector, which
            //is ostensibly an NGUI widget, or via parenting.  We have some space at the bottom of the lowest
            //clue slot that can be filled without descending onto the next element; 6px on standard resolution,
            //12px on high.
            UIWidget background = m_contents.GetComponent<UIWidget>();
            // The anchor is measured up from the bottom, so it is negative. For example, with
            // cellHeight 40 and 3 slots it is -120, and the line below makes it -114.
            background.bottomAnchor.absolute = (int)(m_contents.cellHeight * (m_slots.Count) * -1);  // Hack fix for #65005
                                                                                                     //Note the subtraction, because anchor distances are offset from bottom, not top as you'd image
            background.bottomAnchor.absolute -= -6;

            if(this.Question != null)

            {
            if(this.Question.IsAnswered)
            { QuestionSlotGoGreen(); }
            else
            {
                this.Question.Answered += QuestionSlotGoGreen;
                // Unsubscribe on destroy so the Question never calls back into a destroyed object.
                Destroyed += ()=> { this.Question.Answered -= QuestionSlotGoGreen;} ;
             }}


            //Slot in all the ClueViews that should already be present in this QuestionClueSlots
            PopulateGrid(this.Question, clueMenu);


           if(this.Question != null)
            {
                 //Listen for future Clues being suggested for later slots so we can put them in the slots
                 Question.ClueSuggested += SetSlot;
                 Destroyed += ()=> { Question.ClueSuggested -= SetSlot;} ;
                }
            // Called even when q is null.
            m_analysis.Setup(q);

        }

        
		/// <summary>
		/// Runs every unsubscribe handler that Setup added to Destroyed.
		/// </summary>
		public void OnDestroy()
		{
			if (Destroyed != null)
            {
				Destroyed();
            }
		}


		private void PopulateGrid(Question q, ClueMenu clueMenu)
        {
            if(q == null) //   hackfix for 65005
            {
                return;
            }
            // Starts at -1 and is bumped before the null skip, so each index stays matched to its
            // slot.
            int slotIndex = -1;
            //If the Question is already answered.  Probaly because we're restoring the game from a save
            //file, display the Clues already in the Question slot.
            foreach(Clue clue in q.IsAnswered ? q.Clues : q.SuggestedClues)
            {
                slotIndex++;
                if(clue == null) continue; // hack fix for #65005

                // Marking the clue relevant or in-slot may clear its irrelevant flag. The flag is
                // read first so it can be put back after the view is built.
                bool wasIrrelevant = !clue.IsRelevant;
                if(q.IsAnswered)
                {
                    clue.MarkRelevant();
                }else
                {
                    clue.SetInSlot();
                }

                ClueView view = clueMenu.InstantiateViewFor(clue);
                view.IsQuestionSlotView = true;
                view.GoGreenWhenIrrelevant = false;

                // ElementAt throws if the list being shown has more entries than the slots created
                // from Question.Clues.
                ClueSlot slot = m_slots.ElementAt(slotIndex);
                slot.SetClueView(view);
                // Restore clue irrelevant state
                if(wasIrrelevant)
                {
                    clue.MarkIrrelevant();
                }
            }
        }       

        /// <summary>
        /// Instantiate a new QuestionClueSlot and add it to the grid
        /// </summary>
        private void CreateSlot(Question q)
        {
            QuestionClueSlot questionSlot = Instantiate(m_questionClueSlotPrefab) as QuestionClueSlot;
            questionSlot.Setup(q);
            m_questionClueSlots.Add(questionSlot);

            UIWidget widget = questionSlot.GetComponent<UIWidget>();
            widget.SetDimensions(this.GetComponent<UIWidget>().width, widget.height);

            //Make the slot a child of the content panel, which will parent it to the scroll view
            Transform trans = questionSlot.transform;
            trans.parent = m_contents.transform;
            trans.localScale = Vector3.one;
            trans.localPosition = Vector3.zero;

            //Listen for the ClueView being dropped onto it
            ClueSlot slot = questionSlot.ClueSlot;
            // Each handler captures its own slot, so the drop is reported with the right slot.
            slot.ClueDropped += (Clue c) => OnSlotReceiveClue(slot, c);
            m_slots.Add(slot);
        }
        

        /// <summary>
        /// Receive a notification that a ClueView has been dropped onto a ClueSlot
        /// </summary>
        private void OnSlotReceiveClue(ClueSlot slot, Clue clue)
        {
            Logging.Log(string.Format("QuestionClueSlots handling Clue \"{0}\" dropped on \"{1}\"", clue == null ? "(null)" : clue.name, slot.name));

            //Figure out which slot this is
            int index = m_slots.IndexOf(slot);
            // A slot that is not in m_slots is treated as an error, not ignored.
            if(index < 0)
                throw new ApplicationException(string.Format("Failed to find ClueSlot \"{0}\" in m_slots", slot.name));
            Logging.Log(string.Format("Slot index is {0}", index));

            //Only clues can be dropped into ClueSlots.  However, there are some cases where its better for both
            //the player and the developer if we disallow this.
            bool isSlotFinalised = this.Question.IsAnswered;
            // The same clue may not sit in two slots. A null clue never counts as a duplicate, so
            // it reaches SuggestClue.
            bool isClueAlreadyInCollection = clue != null && m_slots.Where(x => x.Clue == clue).Any();
            bool cantAllowClueDrop = isSlotFinalised || isClueAlreadyInCollection;
            if(cantAllowClueDrop)
            {
                Logging.Log("QuestionClueSlots rejecting ClueView");
                return;
            }

            // The slot is not set here. The Question raises ClueSuggested, which calls SetSlot, so
            // the display always follows the Question's state.
            this.Question.SuggestClue(index, clue);
        }

        
        /// <summary>
        /// Handler for Question.ClueSuggested. prev must be what the slot shows now, or
        /// CheckSlotCurrentlyShowing throws.
        /// </summary>
        private void SetSlot(int index, Clue prev, Clue clue)
        {
            Logging.Log(string.Format("QuestionClueSlots setting slot {0} to Clue \"{1}\"", index, clue == null ? "(null)" : clue.name));

            ClueSlot slot = m_slots.ElementAt(index);

            CheckSlotCurrentlyShowing(slot, prev);

            ClueView newView = m_clueMenu.InstantiateViewFor(clue);
            // The clue may be null. The view is still made, but only a real clue is marked as in a
            // slot.
            if(clue)
                clue.SetInSlot();
            
            slot.SetClueView(newView);

            // Raised only after the new view is in place.
            if(SlotIndexSet != null)
                SlotIndexSet(index, prev, clue);
        }


        private static void CheckSlotCurrentlyShowing(ClueSlot slot, Clue clue)
        {
            Clue foundClue = slot.Clue;
            if(foundClue != clue)
                throw new ApplicationException(string.Format("Expected ClueSlot \"{0}\" to hold clue \"{1}\", but it holds \"{2}\"", slot.name, clue == null ? "(null)" : clue.name, foundClue == null ? "(null)" : foundClue.name));
        }


        [SerializeField]
        private UILabel                 m_heading                       = null;
        [SerializeField]
        private QuestionClueSlot        m_questionClueSlotPrefab        = null;
        [SerializeField]
        private UIGrid                  m_contents                      = null;
        [SerializeField]
        private UISprite                m_socialMediaButton             = null;
        [SerializeField]
        private UISprite                m_answeredQuestionSlotBg        = null;
        [SerializeField]
        private UISprite                m_answeredAnalysisSlotBg        = null;
        [SerializeField]
        private Color                   m_answeredQuestionSlotColor     = default(Color);
        [SerializeField]
        private QuestionAnalysisSummary m_analysis                      = null;

        private ClueMenu                m_clueMenu                      = null;


        private List<ClueSlot>          m_slots                         = new List<ClueSlot>();
        private List<QuestionClueSlot>  m_questionClueSlots             = new List<QuestionClueSlot>();
    }
}
