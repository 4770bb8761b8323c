/*
 * Opens and closes an evidence inspector UI built from a prefab, and passes its lifecycle and
 * UV-light events on to serialized reactions and C# events. RequestOpen creates the inspector
 * under a root transform and wires up its close and UV events. The inspector's close request leads
 * to RequestClose, which undoes that wiring and destroys the inspector. A pinch-hint flag, toggled
 * by runtime-ID reactions hooked up in Start, is pushed to whichever inspector is open at the
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using Belviro.Localisation;
using CrimeLab.Investigation;

namespace CrimeLab
{
    public class EvidenceInspectorStateListener : MonoBehaviour
    {
        [SerializeField]
        private Transform m_inspectorUIRoot = null;

        [SerializeField]
        private Reaction m_evidenceInspectorCreated = null;

        [SerializeField]
        private Reaction m_evidenceInspectorDestroyed = null;

        [SerializeField]
        private Reaction m_UVTurnedOn = null;

        [SerializeField]
        private Reaction m_UVTurnedOff = null;

        public EvidenceInspectorUI m_evidenceInspectorUIPrefab = null;

        [HideInInspector]
        public EvidenceInspectorUI InspectorUI = null;

        /// <summary>
        /// Starts true, so the pinch hint stays disallowed until an allow reaction fires.
        /// </summary>
        bool m_dontAllowPinchHint = true;

        [SerializeField]
        List<RuntimeIDReaction> m_stopAutoPinchHintReactions = null;

        [SerializeField]
        List<RuntimeIDReaction> m_allowAutoPinchHintReactions = null;

        public event System.Action<EvidenceInspectorUI> InspectorCreated;
        public event System.Action<EvidenceInspectorUI> InspectorDestroyed;

        void Start()
        {
            // When a reaction in either list fires, it calls the matching handler.
            RuntimeIDReaction.AttachListeners(m_stopAutoPinchHintReactions, DisAllowPinchHint);
            RuntimeIDReaction.AttachListeners(m_allowAutoPinchHintReactions, AllowPinchHint);
        }

        /// <summary>
        /// Runs when the inspector raises UIRequestedClose. It dereferences InspectorUI, so
        /// RequestOpen must have run first.
        /// </summary>
        void RequestClose()
        {
            if(m_evidenceInspectorDestroyed!=null)
            {
                ReactionDriver.Fire(m_evidenceInspectorDestroyed, this);
            }

            InspectorUI.UVTurnedOn -= UVTurnedOn;
            InspectorUI.UVTurnedOff -= UVTurnedOff;

            // Subscribers are told before Destroy, so they still receive a live inspector object.
            if(InspectorDestroyed != null) 
            {
                InspectorDestroyed(InspectorUI);
            }

            if(InspectorUI != null)
            {
                Destroy(InspectorUI.gameObject);
            }
        }

        void DisAllowPinchHint()
        {
            m_dontAllowPinchHint = true;
            if (InspectorUI != null) 
            {
                InspectorUI.DontAllowPinchHint = m_dontAllowPinchHint;
            }
        }

        void AllowPinchHint()
        {
            m_dontAllowPinchHint = false;

            if (InspectorUI != null) 
            {
                InspectorUI.DontAllowPinchHint = m_dontAllowPinchHint;
                // Allowing the hint also starts it right away, while disallowing only sets the
                // flag.
                InspectorUI.StartPinchHint();
            }
        }

        void UVTurnedOn()
        {
            if(m_UVTurnedOn!=null)
            {
                ReactionDriver.Fire(m_UVTurnedOn, this);
            }
        }

        void UVTurnedOff()
        {
            if(m_UVTurnedOff!=null)
            {
                ReactionDriver.Fire(m_UVTurnedOff, this);
            }
        }

        public void RequestOpen()
        {
            InspectorUI = Instantiate(m_evidenceInspectorUIPrefab) as EvidenceInspectorUI;
            // The inspector is parented to the root and given a zero local position, so it sits at
            // the root's origin.
            InspectorUI.transform.parent = m_inspectorUIRoot;
            InspectorUI.transform.localPosition = Vector3.zero;
            InspectorUI.UIRequestedClose += () => {RequestClose();};

            if(InspectorCreated!=null)
            {
                InspectorCreated(InspectorUI);
            }

            // UV events are subscribed after the InspectorCreated listeners have run, and
            // RequestClose removes these two handlers.
            InspectorUI.UVTurnedOn += UVTurnedOn;
            InspectorUI.UVTurnedOff += UVTurnedOff;

            if(m_evidenceInspectorCreated!=null)
            {
                ReactionDriver.Fire(m_evidenceInspectorCreated, this);
            }
        }
    }
}
