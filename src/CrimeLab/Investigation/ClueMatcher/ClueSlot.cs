/*
 * A drop target for dragged clue views. Drops and drag-enters first offer the object to
 * GameObjectDropped or GameObjectEntered listeners, which can refuse it by throwing
 * BadDropException. Only objects carrying both a ClueView and a UIDragDropItem go on to raise the
 * clue-level events. SetClueView parents a view under the catch transform, destroys any view it
 * replaces and toggles the empty-slot background. Clue is read through the current view.
 */
using UnityEngine;
using System;
using Belviro;

namespace CrimeLab.Investigation.ClueMatcher
{
    public class ClueSlot : MonoBehaviour
    {
        [SerializeField]
        UISprite m_background;

        [SerializeField]
        Transform m_transformForCaughtClues;

        [SerializeField]
        AnimationClip m_dragEnterPulseAnim, m_dragDropAnim;

        [SerializeField]
        UIWidget m_closeButtonLocator;

        #region Properties
            /// <summary>
            /// Null when the slot is empty. Only SetClueView changes it.
            /// </summary>
            public ClueView ClueView { get; private set; }

            public UIWidget CloseButtonLocator { get { return m_closeButtonLocator; } }

            public Clue Clue
            {
                get
                {
                    return ClueView != null ? ClueView.Clue : null; 
                }
            }
        #endregion

        #region Events
            public event Action<GameObject> GameObjectDropped;
            public event Action<GameObject> GameObjectEntered;
            public event Action<Clue> ClueDropped;
            public event Action<Clue> ClueDragEntered;

            public event Action<Clue> ClueDragExited;
            public event Action ClueViewingChanged;

        #endregion

        #region Help classes
            /// <summary>
            /// A GameObjectDropped or GameObjectEntered listener throws this to refuse an object.
            /// The slot catches it, logs the reason with the protester's name, and returns before
            /// any clue event is raised.
            /// </summary>
            public class BadDropException : ApplicationException
            {
                public BadDropException(MonoBehaviour protestor, string reason) : base (reason)
                {
                    Protestor = protestor;
                }

                public MonoBehaviour Protestor { get; private set; }
            }
        #endregion

        public void Start()
        {
            var listener = UIEventListener.Get(gameObject);
            listener.onDrop += (go, dropped) =>
            {
                OnClueDrop(dropped);
            };
        }

        /// <summary>
        /// With play true, starts the drag-enter pulse only if nothing is playing, so repeated
        /// calls do not restart it. With play false, plays the drop clip. Does nothing when there
        /// is no Animation component.
        /// </summary>
        public void PulseAnim(bool play)
        {
            if (animation == null)
                return;

            if (play)
            {
                if (!animation.isPlaying)
                {
                    animation.Play(m_dragEnterPulseAnim.name);
                }
            }

            //go to normal state
            else
            {
                animation.Play(m_dragDropAnim.name);
            }            
        }

        public void StopPulseAnim()
        {

        }

        /// <summary>
        /// NGUI's drag-over message is handled as a drag enter.
        /// </summary>
        void OnDragOver(GameObject draggedObject)
        {
            OnDragEnter(draggedObject);
        }

        void OnDragOut(GameObject draggedObject)
        {
            onDragOut(draggedObject);
        }

        /// <summary>
        /// Used by instantiator to make the slot look as if its had a clue dragged in then dropped.
        /// </summary>
        public void EmulateDrop(Clue clue)
        {       
            // Skips the veto, the ClueView checks and the slot bookkeeping that a real drop goes
            // through; only ClueDropped is raised.
            if (ClueDropped != null)
            {
                ClueDropped(clue);
            }
        }

        /// <summary>
        /// Logs the drop and runs the veto. For draggable clue views not already in a slot, it
        /// removes this slot's current clue and records the static view from ClueView.m_original,
        /// or null. It then raises ClueDropped.
        /// </summary>
        void OnClueDrop(GameObject dropped)
        {
            Logging.Log(string.Format("ClueSlot: \"{0}\" receives dropped object \"{1}\"", name, dropped.name), this);

            // The veto runs before the ClueView check, so listeners see every dropped object,
            // including non-clue ones.
            try
            {
                if (GameObjectDropped != null)
                {
                    GameObjectDropped(dropped);
                }
            }
            catch (BadDropException ex)
            {
                Logging.Log(string.Format("ClueSlot: Drop of GameObject \"{0}\" protested by \"{1}\": \"{2}\"", dropped.name, ex.Protestor.name, ex.Message));
                return;
            }

            var isClueView = DraggedObjectIsClueView(dropped);
            if (!isClueView)
                return;

            var clue = dropped.GetComponent<ClueView>().Clue;

            // A clue that is already in a slot skips this bookkeeping but still raises ClueDropped
            // below.
            if (!clue.IsInSlot)
            {
                if (Clue != null)
                {
                    Clue.RemoveFromSlot();
                }

                if (CrimeLab.Investigation.ClueMatcher.ClueView.m_original != null)
                {
                    clue.m_staticClueView = CrimeLab.Investigation.ClueMatcher.ClueView.m_original.GetComponent<UIWidget>();
                }
                else
                {
                    clue.m_staticClueView = null;
                }
            }

            if (ClueDropped != null)
            {
                ClueDropped(clue);
            }
        }
                
        /// <summary>
        /// Unlike drops, non-clue objects are filtered out here before GameObjectEntered listeners
        /// can veto.
        /// </summary>
        void OnDragEnter(GameObject dragged) //moving draggeditem into slot
        {
            Logging.Log("ClueSlot: OnDragEnter");

            var isClueView = DraggedObjectIsClueView(dragged);
            if (!isClueView)
                return;

            try
            {
                if (GameObjectEntered != null)
                {
                    GameObjectEntered(dragged);
                }
            }
            catch (BadDropException ex)
            {
                Logging.Log(string.Format("ClueSlot: Drop of GameObject \"{0}\" protested by \"{1}\": \"{2}\"", dragged.name, ex.Protestor.name, ex.Message));
                return;
            }

            var clue = dragged.GetComponent<ClueView>().Clue;
            
            if (ClueDragEntered != null)
            {
                ClueDragEntered(clue);
            }
        }

        /// <summary>
        /// Passing the current view again does nothing. Replacing a view destroys the old one.
        /// Going from empty to filled hides the background, and going from filled to empty shows
        /// it. ClueViewingChanged fires on every real change.
        /// </summary>
        public void SetClueView(ClueView view)
        {  
            if (view == ClueView)
                return;

            var old = ClueView;
            ClueView = view;

            if (old != null)
            {
                Destroy(old.gameObject);
            }
            else
            {
                m_background.enabled = false;
            }

            if (view != null)
            {
                // Reset to the catch transform's origin at unit scale so the view sits at that
                // point.
                view.transform.parent = m_transformForCaughtClues;
                view.transform.localPosition = Vector3.zero;
                view.transform.localScale = Vector3.one;
            }
            else
            {
                m_background.enabled = true;
            }

            if (ClueViewingChanged != null)
            {
                ClueViewingChanged();
            }
        }

        /// <summary>
        /// True only when the object has a ClueView and the same object also has a UIDragDropItem.
        /// </summary>
        bool DraggedObjectIsClueView(GameObject obj)
        {
            var view = obj.GetComponent<ClueView>();
            if (view == null)
                return false;

            var drag = view.GetComponent<UIDragDropItem>();
            if (drag == null)
                return false;

            return true;
        }
        

        /// <summary>
        /// Called from OnDragOut. Raises ClueDragExited for draggable clue views, with no veto
        /// step.
        /// </summary>
        void onDragOut(GameObject dragged) //dragging object out of slot
        {
            Logging.Log("ClueSlot: onDragOut");

            var isClueView = DraggedObjectIsClueView(dragged);
            if (!isClueView)
                return;
            
            var clue = dragged.GetComponent<ClueView>().Clue;

            if (ClueDragExited != null)
            {
                ClueDragExited(clue);
            }
        }
    }
}
