/*
 * Exposes this component's enabled state and destruction to subscribers through three events,
 * raised from Unity's OnEnable, OnDisable and OnDestroy callbacks. Components can also add
 * themselves to a requester list that is created on first use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace CrimeLab
{
    public class CameraMovementBlocker : MonoBehaviour
    {
        public bool StartDisabled;

        public List<Component> Requesters { get; set; }

        public event Action<CameraMovementBlocker> Destroyed;
        public event Action<CameraMovementBlocker> Enabled;
        public event Action<CameraMovementBlocker> Disabled;

        private void Start()
        {
            // Because OnEnable runs before Start, a blocker with this flag raises Enabled and then
            // raises Disabled when this assignment turns it off.
            if (StartDisabled)
            {
                enabled = false;
            }
        }

        public void Request(Component c)
        {
            if(Requesters == null)
            {
                Requesters = new List<Component>();
            }

            Requesters.Add(c);
        }

        private void OnDestroy()
        {
            if (Destroyed != null)
            {
                Destroyed(this);
            }
        }

        private void OnEnable()
        {
            if(Enabled != null)
            {
                Enabled(this);
            }
        }

        private void OnDisable()
        {
            if(Disabled != null)
            {
                Disabled(this);
            }
        }
    }
}
