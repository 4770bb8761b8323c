/*
 * Turns holding a press interaction into a steady stream of linear input. Touch opens an input
 * period, each pressing frame sends a time-scaled slice toward the target, and release closes the
 * period. The amount sent is summed so that a reset or a forced release can send its negative and
 * undo it.
 */
using UnityEngine;

namespace CrimeLab
{
    public class HoldInterpretation : LinearInput
    {
        [SerializeField]
        private PressInteraction m_pressInteraction;
        [SerializeField]
        private float m_target = 1f;
        [SerializeField]
        private float m_start;
        [SerializeField]
        private float m_time = 1f;
        [SerializeField]
        private bool m_resetOnRelease;

        private float m_totalDelta;

        /// <summary>
        /// The rate is (target - start) / time: with start 0, target 1 and time 2 it is 0.5 per
        /// second, so a 20 ms frame sends 0.01.
        /// </summary>
        private void Start()
        {
            // how much do we need to send per second?
            float increment = (m_target - m_start) / m_time;

            m_pressInteraction.Touched += (canInteract) =>
            {
                // The period check is needed because SendInputPeriodStarted logs an error and does
                // nothing when a period is already open.
                if (canInteract && !IsInInputPeriod)
                {
                    SendInputPeriodStarted();
                }
            };

            m_pressInteraction.Released += (canInteract) =>
            {
                // The reset runs on any release, even when canInteract is false; without a reset,
                // m_totalDelta keeps growing across holds, and a later forced release rolls all of
                // it back.
                if (m_resetOnRelease)
                {
                    SendInput(-m_totalDelta);
                    m_totalDelta = 0f;
                }
                if (canInteract && IsInInputPeriod)
                {
                    SendInputPeriodEnded();
                }
            };

            m_pressInteraction.ForceReleased += () =>
            {
                if (IsInInputPeriod)
                {
                    SendInput(-m_totalDelta);
                    m_totalDelta = 0f;
                    SendInputPeriodEnded();
                }
            };

            m_pressInteraction.Pressing += (canInteract) =>
            {
                if (canInteract)
                {
                    // how much do we send?
                    float toSend = increment * Time.deltaTime;
                    m_totalDelta += toSend;
                    SendInput(toSend);
                }
            };
        }
    }
}
