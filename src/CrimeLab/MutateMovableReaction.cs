/*
 * Reconfigures a movable when fired: it can swap the input, always sets a new maximum, then either
 * moves the value toward a target over time or sets it at once.
 */
using UnityEngine;
using System.Collections;


namespace CrimeLab
{
    public class MutateMovableReaction : Reaction
    {

        [SerializeField]
        Movable m_movable;

        [SerializeField]
        float m_newMax;

        [SerializeField]
        LinearInput m_newInput;

        [SerializeField]
        private float m_setValueTo = -1;

        [SerializeField]
        private float m_timeToReachSetValue = 1;

        [SerializeField]
        private bool m_smoothTo = false;

        protected override IEnumerator _React()
        {
            if (m_newInput != null)
            {
                // Clears the input first, so the new one is set on a movable with no input
                // attached.
                m_movable.SetInput( null );
                m_movable.SetInput( m_newInput );
            }

            m_movable.Max = m_newMax;
            if (m_smoothTo)
            {
                // Constant speed covers the gap in m_timeToReachSetValue seconds. For example,
                // going from 2 to 6 over 1 second gives 4 per second, and the clamp below stops
                // overshoot so the loop can end within 0.01.
                float difference = m_setValueTo - m_movable.Value;
                float speed = difference / m_timeToReachSetValue;
                float tempValue = m_movable.Value;
                while (Mathf.Abs(m_setValueTo - m_movable.Value) > 0.01f)
                {
                    tempValue += speed * Time.deltaTime;
                    if ((speed > 0 && tempValue > m_setValueTo) || (speed < 0 && tempValue < m_setValueTo))
                    {
                        tempValue = m_setValueTo;
                    }
                    m_movable.OverwriteValue(tempValue);
                    yield return null;
                }

            }
            else if (m_setValueTo != -1)
            {
                m_movable.OverwriteValue(m_setValueTo);
            }
            yield return null;
        }
    }
}
