/*
 * Shows one clue icon and handles dragging it toward slots. A press stores the pressed view in the
 * static m_original. A drag on a different object treats that object as a clone: it dims the
 * original and draws the clone's panel above it, and the end of the drag restores the original.
 * Setup must run before any input or destruction, since those paths read Clue. Setup binds the
 * icon, relevance and slot events, and OnDestroy unbinds them. Irrelevant clues ignore input and
 * selection and switch to the irrelevant sprite.
 */
using Fabric;
using Belviro;
using System;
using System.Collections;
using UnityEngine;

namespace CrimeLab.Investigation.ClueMatcher
{
	public class ClueView : MonoBehaviour
	{
		[SerializeField] UISprite m_background;

        /// <summary>
        /// Shared by every ClueView: the view last pressed, which drags compare against to tell a
        /// clone from the original; any view's OnDestroy clears it.
        /// </summary>
        public static ClueView m_original;
		[SerializeField] Clue m_clue; 
		[SerializeField] Investigation m_investigation;  
		[SerializeField] Color m_colorWhenSelected;
		
		
		[SerializeField] AnimationClip m_pulseAnim;
		[SerializeField] AnimationClip m_dropAnim;

		Animation m_animation;
		
		[SerializeField] AnimationCurve m_scaleCurve;
		/// <summary>
		/// Makes DraggingCloneView and ReleasedCloneView fire once per drag rather than on every
		/// OnDrag frame.
		/// </summary>
		bool m_didHaveClone;

		[SerializeField] UIAtlas m_atlasWhenIrrelevant;
		[SerializeField] string m_spriteWhenIrrelevant;
		[SerializeField] float m_darkenedAlpha = 0.25f;
		
		public event Action MarkedSelected = delegate {};
		public event Action MarkedDeselected = delegate {};
		public event Action MarkedIrrelevant = delegate {};
		public event Action Destroyed = delegate {};
		public static event Action DraggingCloneView = delegate {};
		public static event Action ReleasedCloneView = delegate {};

		public bool GoGreenWhenIrrelevant { get; set; }
		public Clue Clue
		{ 
			get { return m_clue; }
			private set { m_clue = value; }
		}
		public Investigation Investigation
		{ 
			get { return m_investigation; }
			private set { m_investigation = value; }
		}
		public bool IsSelected { get; private set; }
		public bool IsRelevant { get; private set; }
		public bool IsClone { get; private set; }
		/// <summary>
		/// Setting false darkens the view only if its clue sits in a slot and is relevant; setting
		/// true restores full alpha.
		/// </summary>
		public bool IsQuestionSlotView
		{
			get { return false; }
			set
			{
				if (!value)
				{
					if (Clue.IsInSlot && Clue.IsRelevant == true)
                    {
						GetComponent<UIWidget>().alpha = m_darkenedAlpha;
					}
				}
				else
				{
					GetComponent<UIWidget>().alpha = 1.0f;
				}
			}
		}

		public void Start()
		{
			IsSelected = false;
			m_animation = GetComponent<Animation>();
		}

		public void PulseAnim(bool play)
		{
			// Nothing plays until Start has cached an Animation; play true starts the pulse only
			// when nothing is playing, so repeated calls don't restart it.
			if(m_animation == null) return;
			if(play && !animation.isPlaying)
			{
				animation.Play(m_pulseAnim.name);
			}
			else if(!play)
			{
				animation.Play(m_dropAnim.name);
			}
		}

		private void OnPress(bool pressed)
		{
            Logging.Log("ClueView: OnPress", this);

			// Irrelevant clues ignore input; on release, alpha returns to 1 only for clues not in
			// a slot, which keeps slotted clues darkened.
			if(!Clue.IsRelevant) return;
			if(pressed) 
			{
				m_original = this;
				
			}
			else if(m_original)
			{
                if(!Clue.IsInSlot)
				    m_original.GetComponent<UIWidget>().alpha = 1.0f;
			}
			else if(!Clue.IsInSlot)
			{
				GetComponent<UIWidget>().alpha = 1.0f;
			}
		}

		private IEnumerator Scale()
		{
			var cur = GetComponent<UIWidget>();
			var start = cur.cachedTransform.localScale;
			
			// Each curve value is a lerp factor applied on its own frame: 0 keeps the start scale
			// and 1 reaches 1.25 on every axis.
			foreach (var t in m_scaleCurve.Evaluate())
			{
				cur.cachedTransform.localScale = Vector3.Lerp(start, new Vector3(1.25f,1.25f,1.25f), t);
				yield return null;
			}
		}

		private void HaveClone(bool have)
		{
			if (have && !m_didHaveClone)
			{
				
				StartCoroutine(Scale()); 
				DraggingCloneView(); 
				m_didHaveClone = true;
			}
			else if (!have && m_didHaveClone)
			{
				
				ReleasedCloneView(); 
				m_didHaveClone = false;
			}
		}

        void OnDrag(Vector2 delta)
		{
			if (!Clue.IsRelevant) return;
			// Only the object really being dragged reacts. If it isn't the pressed original, it is
			// a clone. For example, an original panel at depth 3 puts the clone at depth 4, so it
			// draws on top.
			if (UICamera.currentTouch.dragged == gameObject)
            {
                var myView = GetComponent<UIWidget>();
                myView.alpha = 1.0f;

                if(m_original != null && m_original.gameObject != gameObject)
				{
					HaveClone(true);  

                    if(!Clue.IsInSlot)
                        m_original.GetComponent<UIWidget>().alpha = m_darkenedAlpha;

					UIPanel currDeductionMap= m_original.GetComponent<UIPanel>();
					UIPanel currCloneView=GetComponent<UIPanel>();
					if (currDeductionMap!=null && currCloneView!=null)
					{
						currCloneView.depth = currDeductionMap.depth + 1;
					}
				} 
			}
		}  

        void OnDragEnd()
		{ 
            Logging.Log("ClueView: OnDragEnd", this);

			if(!Clue.IsRelevant) return;  
			if(m_original != null)
			{       
				HaveClone(false);   
                if(!Clue.IsInSlot)
				    m_original.GetComponent<UIWidget>().alpha = 1f;
			}
		}

		public void Setup(Clue c, Investigation i)
		{
			Clue = c;
			Investigation = i;
			
			name = string.Format("ClueView for \"{0}\"", c.name);
			
			SetupBackground(c, i);
			SetupRelevance(c);

			// Only relevant clues follow slot changes. OnDestroy still removes both handlers, and
			// removing a handler that was never added does nothing.
			if (c.IsRelevant)
			{
				Clue.WasSetInSlot += SetInSlot;
                Clue.WasRemovedFromSlot += RemovedFromSlot;
			} 
		}

        void SetInSlot()
        {
            // Darkens the clue's static view, which may be a different widget from this one, and
            // does so only while the clue is relevant.
            if (Clue.m_staticClueView != null && Clue.IsRelevant)
			{
				Clue.m_staticClueView.alpha = m_darkenedAlpha;
			}
        }

        void RemovedFromSlot()
        {
            GetComponent<UIWidget>().alpha = 1.0f;
        }

		void SetupBackground(Clue c, Investigation i)
		{  
			var atlas = i.ClueIconAtlas; 
			var spriteName = c.SpriteName; 
			if (atlas.GetSprite(spriteName) == null)
			{
				Logging.LogError(string.Format("No clue icon sprite \"{0}\" on atlas \"{1}\"", spriteName, atlas.name));
			} 

			m_background.atlas = i.ClueIconAtlas;
			m_background.spriteName = c.SpriteName;
		}

		void SetupRelevance(Clue c)
		{
			// Starts as relevant so that MarkIrrelevant runs its full switch; the subscription
			// catches later changes until Destroyed removes it.
			GoGreenWhenIrrelevant = true;
			IsRelevant = true;
            if(c.IsRelevant == false)
            {
                MarkIrrelevant();   
            }
			c.MadeIrrelevant += MarkIrrelevant;
			Destroyed += ()=> 
            {
                c.MadeIrrelevant -= MarkIrrelevant;    
            }; 
		}

		public void OnDestroy()
		{
			Destroyed(); 
            m_original = null;
            Clue.WasRemovedFromSlot -= RemovedFromSlot;
            Clue.WasSetInSlot -= SetInSlot;
		}

		public void MarkSelected()
		{
            Logging.Log(string.Format("ClueView \"{0}\" asked to become selected", name));

			if (!IsRelevant)  
			{
                Logging.Log(string.Format("ClueView \"{0}\" early-exit from MarkSelected, because !IsRelevant", name));
				//this guy is irrelevant, I don't want to mark him as selected
				return;  
			}
			
			m_background.color = m_colorWhenSelected;
			IsSelected = true;
			MarkedSelected();
		}

		public void MarkDeselected()
		{
            Logging.Log(string.Format("ClueView \"{0}\" asked to become deselected", name));

			if (!IsRelevant)
			{
                Logging.Log(string.Format("ClueView \"{0}\" early-exit from MarkDeselected, because !IsRelevant", name));
				//this guy is irrelevant, I don't want to mark him as deselected
				return;
			}
			
			// Colour resets only if the view was selected, but MarkedDeselected fires for any
			// relevant view.
			if (IsSelected)
			{  
				m_background.color = Color.white;
				IsSelected = false;
			}

			MarkedDeselected();
		}

		void MarkIrrelevant()
		{
			// Deselects first, because MarkDeselected returns early once IsRelevant is false.
			if (IsSelected)
			{
				MarkDeselected();
			}
				
			IsRelevant = false;
			// SetupRelevance sets this true, so the sprite swaps and alpha returns to 1, undoing
			// any slot darkening.
			if (GoGreenWhenIrrelevant)
			{
				m_background.atlas = m_atlasWhenIrrelevant;
				m_background.spriteName = m_spriteWhenIrrelevant;
				GetComponent<UIWidget>().alpha = 1f; 
			}
			
			MarkedIrrelevant();
		}
	}
}
