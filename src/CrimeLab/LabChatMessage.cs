/*
 * One chat line's data: speaker, an optional runtime identity for an event reaction, and a
 * localisation key.
 */
using System;
using UnityEngine;
using Belviro;
using Belviro.Core;

namespace CrimeLab
{
    [Serializable]
    public class LabChatMessage
    {
        [SerializeField]
        public Dialog.Participant Participant;
        [SerializeField]
        public RuntimeIdentity EventRID;

        [SerializeField]
        public string LocalisationName = string.Empty;
    }
}
