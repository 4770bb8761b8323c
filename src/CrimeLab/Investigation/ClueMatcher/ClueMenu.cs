/*
 * Builds a scrolling grid with one slot for each clue in the investigation and fills the slots
 * with clue views as clues are discovered. Setup must run first. It creates the empty slots,
 * places views for the clues already discovered in order of discovery, and hooks each clue's
 * Discovered event so that later discoveries fill the next empty slot. When a slot's view changes,
 * the menu forwards this as ClueViewingChanged and hooks a press listener that raises
 * ClueViewClicked. SelectClue and DeselectClue mark the matching view, track the clue in a set and
 * raise their events.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueMenu : MonoBehaviour
    {
        public Action Destroyed;
        public Action<ClueView> ClueViewClicked;

        [SerializeField]
        ClueView m_viewPrefab;

        [SerializeField]
        UIGrid m_contents;

        [SerializeField]
        ClueSlot m_clueSlotPrefab;

        [SerializeField]
        UIScrollView m_scrollView;

        Investigation m_investigation;

        /// <summary>
        /// There is one slot per clue, created empty. Views go into the first slot that has no
        /// view.
        /// </summary>
        List<ClueSlot> m_slots = new List<ClueSlot>();

        /// <summary>
        /// Being a set, selecting the same clue twice stores it only once.
        /// </summary>
        HashSet<Clue> m_selection = new HashSet<Clue>();

        #region Events
            public event Action<Clue> ClueSelected;
            public event Action<Clue> ClueDeselected;

            public event Action<ClueSlot> ClueViewingChanged;
        #endregion

        public IEnumerable<ClueSlot> Slots { get { return m_slots; } }

        [SerializeField]
        float m_alphaForOthers;

        public UIScrollView ScrollView { get { return m_scrollView; } }

        public float AlphaForOtherClueViews { get { return m_alphaForOthers; } }

        public void Setup(Investigation i)
        {
            m_investigation = i;
            CreateSlots(i);
            AddViews(i);
        }

        void CreateSlots(Investigation investigation)
        {
            // Alphabetic sorting orders the slots by name. The zero-padded index in each name
            // keeps creation order, for example "ClueSlot 002 of 010" sorts before "ClueSlot 010
            // of 010".
            m_contents.sorting = UIGrid.Sorting.Alphabetic;
            int count = investigation.Clues.Count();

            for (int i = 0; i < count; ++i)
            {
                var slot = Instantiate(m_clueSlotPrefab) as ClueSlot;
                slot.transform.parent = m_contents.transform;
                slot.transform.localPosition = Vector3.zero;
                slot.transform.localScale = Vector3.one;

                slot.GetComponent<UIWidget>().ResizeCollider();
                slot.name = string.Format("ClueSlot {0:d3} of {1:d3}", i, count);
                slot.gameObject.AddComponent<UIDragScrollView>();

                //add an event to the view to notify the menu
                Action listen = () =>
                {
                    var view = slot.ClueView;
                    if (view != null)
                    {
                        // The handler reacts only to the press going down, not to the release, so
                        // one click raises ClueViewClicked once.
                        UIEventListener.Get(view.gameObject).onPress += (go, down) =>
                        {
                            if (!down)
                                return;

                            if (ClueViewClicked != null)
                            {
                                ClueViewClicked(view);
                            }
                        };
                    }
                };

                // The press hook is subscribed before the forwarding handler, so the new view can
                // already be clicked when outside listeners hear of the change.
                slot.ClueViewingChanged += listen;

                slot.ClueViewingChanged += () =>
                {
                    if (ClueViewingChanged != null)
                    {
                        ClueViewingChanged(slot);
                    }
                };

                m_slots.Add(slot);
            }
        }

        void AddViews(Investigation i)
        {
            Action<Clue> addView = c =>
            {
                // First throws when every slot already holds a view.
                var slot = m_slots.Where(x => x.ClueView == null).First();
                var view = CreateView(c);
                view.IsQuestionSlotView = false;
                slot.SetClueView(view);
            };

            var clues = i.Clues;

            // Ordering by DiscoveryMoment puts the earliest discovered clue in the first slot, so
            // slot order follows the order of discovery.
            var discovered = clues
                .Where(x => x.IsDiscovered)
                .OrderBy(x => x.DiscoveryMoment);

            //add the discovered ones so they are sorted chronologically
            foreach (var d in discovered)
                addView(d);

            //handle further discoveries
            foreach (var c in clues)
            {
                var clue = c; //make local copy for closure

                Action add = () =>
                {
                    addView(clue);                    
                };

                clue.Discovered += add;

                // Each Discovered subscription is removed when the menu is destroyed, so a later
                // discovery cannot add views to a destroyed menu.
                Belviro.Core.ComponentEvents.Get(gameObject).Destroyed += () =>               
                    clue.Discovered -= add;               
            }

            // Reposition lays out the slots created above, and ResetPosition then scrolls the view
            // back to its start.
            m_contents.Reposition();
            m_scrollView.ResetPosition();
        }

        /// <summary>
        /// Raises Destroyed so that other objects can react when the menu goes away.
        /// </summary>
        public void OnDestroy()
        {
            if (Destroyed != null)
            {
                Destroyed();
            }
        }

        ClueView CreateView(Clue c)
        {
            var view = InstantiateViewFor(c);

            var widget = view.GetComponent<UIWidget>();
            view.gameObject.AddComponent<BoxCollider>();
            widget.ResizeCollider();

            view.gameObject.AddComponent<UIDragScrollView>();
            // Only relevant clues can be dragged. cloneOnDrag drags a copy and leaves the original
            // view in its slot, and the drag is limited to vertical movement.
            if (c.IsRelevant)
            {
                var drag = view.gameObject.AddComponent<UIDragDropItem>();
                drag.cloneOnDrag = true;
                drag.restriction = UIDragDropItem.Restriction.Vertical;
            }

            return view;
        }
        
        public ClueView InstantiateViewFor(Clue c)
        {
            // A null clue gives a null view rather than an instance.
            if (c == null)
                return null;

            var view = Instantiate(m_viewPrefab) as ClueView;
            view.Setup(c, m_investigation);

            return view;
        }

        public void SelectClue(Clue c)
        {
            if (c != null)
            {
                var view = ViewForClue(c);
                if (view != null)
                {
                    view.MarkSelected();
                }

                m_selection.Add(c);
            }

            // The event fires after the view is marked, and it fires even when c is null.
            if (ClueSelected != null)
            {
                ClueSelected(c);
            }
        }

        public void DeselectClue(Clue c)
        {
            if (c != null)
            {
                var view = ViewForClue(c);
                if (view != null)
                {
                    view.MarkDeselected();
                }

                m_selection.Remove(c);
            }

            if (ClueDeselected != null)
            {
                ClueDeselected(c);
            }
        }

        /// <summary>
        /// Returns null when no slot shows the clue, as with an undiscovered clue. In that case
        /// Select and Deselect still update the set and raise their events but mark no view.
        /// </summary>
        ClueSlot SlotForClue(Clue c)
        {
            return m_slots
                .Where(s => s.ClueView != null && s.ClueView.Clue == c)
                .FirstOrDefault();
        }

        ClueView ViewForClue(Clue c)
        {
            var slot = SlotForClue(c);
            return slot != null ? slot.ClueView : null;
        }
    }
}
