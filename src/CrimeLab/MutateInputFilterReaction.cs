/*
 * Pushes a fixed set of snap values into a position-snap input filter when fired, completing after
 * one frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
namespace CrimeLab
{
    public class MutateInputFilterReaction : Reaction
    {
        [SerializeField]
        PositionSnapInputFilter m_positionSnapFilter;

        [SerializeField]
        int m_numSnapPositions;

        [SerializeField]
        bool m_overrideDrag;

        /// <summary>
        /// The -1 defaults here and on m_stepAmount are passed unchanged to MutateValues, which
        /// decides what they mean.
        /// </summary>
        [SerializeField]
        int m_alwaysSnapTo = -1;
        [SerializeField]
        float m_usingSpeed = 5.0f;
        [SerializeField]
        float m_usingTime = 1.0f;
        [SerializeField]
        float m_stepAmount = -1.0f;

        void Start()
        {
            base.Start();
        }

        protected override IEnumerator _React()
        {
            m_positionSnapFilter.MutateValues(
			    m_numSnapPositions
			,	m_alwaysSnapTo
			,	m_overrideDrag
			,	m_usingSpeed
			,	m_usingTime
			,	m_stepAmount
			);
            yield return null;
        }
    }

}
