using System;
using System.Collections.Generic;
using Belviro;
using Belviro.Core;
using Belviro.SceneCapture;
using UnityEngine;


namespace CrimeLab.Investigation
{
    /// <summary>
    /// Describes Clue behavior.
    /// </summary>
    public class Clue : MonoBehaviour, IObjectCapture
    {
        private System.DateTime m_discoveryMoment;

        [SerializeField]
        private Reaction m_discoveredUpon;

        [SerializeField]
        private Reaction.Moment m_discoveredUponMoment = Reaction.Moment.COMPLETION;

        [SerializeField]
        private List<RuntimeIDReaction> m_runtimeTriggers;

        #region Fired Events
        /// <summary>
        /// Request that the clue be discovered.
        /// </summary>
        public event Action DiscoveryRequested;

        /// <summary>
        /// Called upon discovery.
        /// </summary>
        public event Action Discovered;

        /// <summary>
        /// Informs that a new notification for the clue has been completed.
        /// </summary>
        public event Action DiscoveryNotificationCompleted;

        /// <summary>
        /// Fired when a clue has become irrelevant.
        /// </summary>
        public event Action MadeIrrelevant;

        /// <summary>
        /// Fired when a clue has become relevant.
        /// </summary>
        public event Action MadeRelevant;

        /// <summary>
        /// Fired when a clue has been placed in a slot.
        /// </summary>
        public event Action WasSetInSlot;

        /// <summary>
        /// Fired when a clue has been removed from a slot.
        /// </summary>
        public event Action WasRemovedFromSlot;
        #endregion

        #region Properties
        /// <summary>
        /// Get information about whether the clue has been discovered or not.
        /// </summary>
        public bool IsDiscovered { get; private set; }

        /// <summary>
        /// Returns true if the clue has already been requested in the past
        /// </summary>
        public bool DiscoveryAlreadyRequested { get; private set; }

        /// <summary>
        /// Get info about when the clue was discovered.
        /// If the clue has not been discovered -- throws an exception.
        /// </summary>
        public DateTime DiscoveryMoment
        {
            get
            {
                if (!IsDiscovered)
                    throw new ApplicationException(string.Format("Clue \"{0}\" asked for discovery moment, but not discovered yet", name));

                return m_discoveryMoment;
            }
        }
        #endregion

        /// <summary>
        /// Request the discovery of a clue.
        /// </summary>
        public void RequestDiscovery()
        {
            if (IsDiscovered 
                || DiscoveryAlreadyRequested )
            {
                Logging.LogWarning(string.Format("Ignoring RequestDiscovery on discovered Clue \"{0}\"", name));
                return;
            }

            DiscoveryAlreadyRequested = true;

            if (DiscoveryRequested != null)
                DiscoveryRequested();
        }

        /// <summary>
        /// Mark a clue as having been discovered.
        /// </summary>
        public void MarkDiscovered()
        {
            if (IsDiscovered)
            {
                Logging.LogWarning(string.Format("Ignoring MarkDiscovered on discovered Clue \"{0}\"", name));
                return;
            }

            IsDiscovered = true;
            m_discoveryMoment = System.DateTime.Now;

            if (Discovered != null)
                Discovered();
        }

        /// <summary>
        /// Mark the completion of a notification -- for on-screen 
        /// interaction only (Compendium reactions do not use this function).
        /// </summary>
        public void MarkDiscoveryNotificationCompleted()
        {
            if (DiscoveryNotificationCompleted != null)
                DiscoveryNotificationCompleted();
        }

        /// <summary>
        /// Returns true if the clue is in a slot.
        /// </summary>
        public bool IsInSlot { get; private set; }

        /// <summary>
        /// Returns true if the clue is relevant.
        /// </summary>
        public bool IsRelevant { get; private set; }

        /// <summary>
        /// Set a clue in a slot.
        /// </summary>
        public void SetInSlot()
        {
            IsInSlot = true;

            if (WasSetInSlot != null)
                WasSetInSlot();
        }

        /// <summary>
        /// Remove a clue from a slot.
        /// </summary>
        public void RemoveFromSlot()
        {
            IsInSlot = false;

            if (WasRemovedFromSlot != null)
                WasRemovedFromSlot();
        }

        /// <summary>
        /// Mark the clue as being irrelevant
        /// </summary>
        public void MarkIrrelevant()
        {
            IsRelevant = false;

            if (MadeIrrelevant != null)
                MadeIrrelevant();
        }
        
        /// <summary>
        /// Mark the clue as being relevant.
        /// </summary>
        public void MarkRelevant()
        {
            IsRelevant = true;

            if (MadeRelevant != null)
                MadeRelevant();
        }

        #region IObjectCapture
        public int OnCaptureSave(CaptureWriter saver)
        {
            saver.SaveNative<bool>("discovered", IsDiscovered);
            saver.SaveNative<bool>("relevant", IsRelevant);

            if (IsDiscovered)
                saver.SaveNative<DateTime>("moment", DiscoveryMoment);

            return (0); // version 0
        }

        public void OnCaptureLoad(CaptureReader loader, int version)
        {
            if (version != 0)
                throw new ApplicationException("Bad version.");

            IsDiscovered = loader.LoadNative<bool>("discovered");
            IsRelevant = loader.LoadNative<bool>("relevant");

            if (IsDiscovered)
                m_discoveryMoment = loader.LoadNative<DateTime>("moment");
        }
        #endregion

        #region Clue Info
        /// <summary>
        /// Determine what category a clue is in.
        /// </summary>
        public enum Category
        {
            Microscopic,
            DNA,
            Chemical,
            Intelligence
        }

        [SerializeField]
        Category m_category = Category.Chemical;

        /// <summary>
        /// Get the localization key for a Pointer Menu Summary.
        /// </summary>
        public string SummaryKey { get { return m_summaryStringKey; } }
        /// <summary>
        /// Get the category of the clue.
        /// </summary>
        public Category ClueCategory { get { return m_category; } }

        /// <summary>
        /// Get the a sprite name associated with the Pointer Menu.
        /// </summary>
        public string SpriteName { get { return m_spriteName; } }

        [SerializeField]
        private string m_summaryStringKey;

        [SerializeField]
        private string m_spriteName;

        /// <summary>
        /// The clue screen-space UI presentation -- may be null, if not used.
        /// </summary>
        public UIWidget m_staticClueView;
        #endregion

        public void Start()
        {
            IsDiscovered = false;
            IsRelevant = true;

            if (string.IsNullOrEmpty(SpriteName))
                throw new ApplicationException(string.Format("Missing SpriteName on Clue \"{0}\"", name));

            Reaction.AttachListener(m_discoveredUpon, m_discoveredUponMoment, RequestDiscovery);

            RuntimeIDReaction.AttachListeners(m_runtimeTriggers, RequestDiscovery);
        }
    }
}
