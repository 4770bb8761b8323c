using System;
using Belviro;
using Belviro.Core;
using Belviro.SceneCapture;
using UnityEngine;
using System.Collections.Generic;

namespace CrimeLab.Investigation
{
    /// <summary>
    /// Evidence that can be discovered
    /// </summary>
    public class Evidence : MonoBehaviour, IObjectCapture
    {
        #region Fired Events

        /// <summary>
        /// A discovery has been canceled.
        /// </summary>
        public event Action CancelledDiscovery;

        /// <summary>
        /// Triggered when evidence has started to be researched.
        /// </summary>
        public event Action StartedDiscovery;

        /// <summary>
        /// Triggered when evidence is being discovered.
        /// </summary>
        public event Action<float> Discovering;

        /// <summary>
        /// Triggered upon evidence discovery.
        /// </summary>
        public event Action Discovered;

        /// <summary>
        /// Triggered when evidence discovery completion does not make up a set.
        /// </summary>
        public event Action DiscoveryNonComplete;

        /// <summary>
        /// Triggered when evidence discovery completion makes up a set.
        /// </summary>
        public event Action DiscoveryComplete;
        #endregion

        #region Properties
        /// <summary>
        /// Get the key for the evidence name.
        /// </summary>
        public string NameKey
        {
            get
            {
                return m_nameKey;
            }
        }

        /// <summary>
        /// Get the key for evidence found.
        /// </summary>
        public string FoundKey
        {
            get
            {
                return m_foundKey;
            }
        }

        /// <summary>
        /// Returns whether or not evidence has been discovered
        /// </summary>
        public bool IsDiscovered { get; private set; }

        /// <summary>
        /// Returns whether or not evidence is in discovery period
        /// </summary>
        public bool IsInDiscoveryPeriod { get; private set; }
        #endregion

        public void Start() 
        {   
            RuntimeIDReaction.AttachListeners(m_discoveryTriggers, Discover);
        }

        /// <summary>
        /// Used to define whether or not evidence should be saved once discovered.
        /// </summary>
        public bool m_saveOnDiscovery = true;

        /// <summary>
        /// To be seen when looking at the DDB after discovery.
        /// </summary>
        [SerializeField]
        private string m_nameKey;

        /// <summary>
        /// To be seen when selecting an item to be examined.
        /// </summary>
        [SerializeField]
        private string m_foundKey;

        /// <summary>
        /// Function to be called when the DPad is hit and progress bar is cancelled.
        /// </summary>
        public void DiscoveryProgressCancelled()
        {
            if(CancelledDiscovery != null)
                CancelledDiscovery();
            IsInDiscoveryPeriod = false;
        }

        /// <summary>
        /// Function to be called when the Use button is hit and the progress bar starts.
        /// </summary>
        public void DiscoveryProgressStarted()
        {
            if ( StartedDiscovery != null)
                StartedDiscovery();
            IsInDiscoveryPeriod = true;
        }

        /// <summary>
        /// Sets the evidence as being in discovery (used for using or DPad inputs).
        /// </summary>
        public void DiscoveryInProgress(float progress)
        {
            // if we didn't start through DiscoveryProgressStarted, then start now
            if (!IsInDiscoveryPeriod)
            {
                Logging.LogWarning(string.Format("Evidence \"{0}\" has DiscoveryInProgress called while not in \"IsInDiscoveryPeriod\"", this.name));
                IsInDiscoveryPeriod = true;
            }

            if (Discovering != null)
                Discovering(progress);
        }

        [SerializeField]
        private List<RuntimeIDReaction> m_discoveryTriggers;

        /// <summary>
        /// Makes evidence no longer in discovery and notifies details about it.
        /// </summary>
        public void Discover()
        {
            if (IsDiscovered)
            {
                Logging.LogWarning(string.Format("Duplicate Discover() call on Evidence \"{0}\"", this.name));
                return;
            }

            // mark that we've discovered something, and fire the appropriate event
            IsDiscovered = true;
            if (Discovered != null)
                Discovered();
            IsInDiscoveryPeriod = false;
        }

        /// <summary>
        /// Mark the discovery of some evidence as completing (or not) an evidence set.
        /// Called by a Clue's EvidenceSet Component (if any) after discovery
        /// </summary>
        public void MarkDiscoveryCompletesSet( Boolean completesSet )
        {
            if (!IsDiscovered)
                throw new System.ApplicationException(string.Format("Premature call to MarkDiscoveryComplete on \"{0}\"", this.name));

            if (completesSet)
            {
                if (DiscoveryComplete != null)
                    DiscoveryComplete();
            }
            else
            {
                // we know by this point that it was not our last point
                if (DiscoveryNonComplete != null)
                    DiscoveryNonComplete();
            }
        }

        #region IObjectCapture
        public int OnCaptureSave(CaptureWriter saver)
        {
            saver.SaveNative<bool>("discovered", IsDiscovered);

            return (0); // version 0
        }

        public void OnCaptureLoad(CaptureReader loader, int version)
        {
            IsDiscovered = loader.LoadNative<bool>("discovered");
        }
        #endregion
    }
}
