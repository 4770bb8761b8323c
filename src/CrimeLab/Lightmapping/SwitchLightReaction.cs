/*
 * Switches a room's lighting when the reaction fires; Start takes the room from the serialized
 * light when none is assigned, and throws if neither gives one.
 */
using System;
using System.Collections;
using UnityEngine;

namespace CrimeLab.Lightmapping
{
    public class SwitchLightReaction : Reaction
    {
        [SerializeField, HideInInspector]
        private SwitchableLight m_light;

        [SerializeField]
        private Room m_room;

        public void Start()
        {
            base.Start();

            // Falls back to the light's room only when no room was set directly.
            if (m_room == null)
            {
                m_room = m_light == null ? null : m_light.Room;
            }
            if ( m_room == null )
            {
                throw new ApplicationException(string.Format("SwitchLightReaction \"{0}\" has no room set.", m_light != null ? m_light.name : name));
            }
        }

        protected override IEnumerator _React()
        {
            m_room.Switch();
            yield break;
        }
    }
}
