/*
 * Merges several linear inputs into one: all their input values are forwarded, and a single input
 * period runs from the first child starting to the last child ending.
 */
using UnityEngine;

namespace CrimeLab
{
    public class LinearInputSet : LinearInput
    {
        [SerializeField]
        private LinearInput[] m_inputs;

        /// <summary>
        /// Counts the children that are in a period; for A starts (0 to 1, starts), B starts (1 to
        /// 2), A ends (2 to 1), B ends (1 to 0, ends), exactly one combined period is sent.
        /// </summary>
        int m_periodCount = 0;

        void Start()
        {
            foreach (var input in m_inputs)
            {
                // The per-iteration copy gives each lambda its own input to capture.
                var i = input;
                i.InputPeriodStarted += () =>
                {
                    var val = m_periodCount;
                    m_periodCount++;
                    // 0 is the last valid one.
                    if (val == 0)
                    {
                        SendInputPeriodStarted();
                    }
                };

                i.InputPeriodEnded += () =>
                {
                    m_periodCount--;

                    if (m_periodCount == 0)
                    {
                        SendInputPeriodEnded();
                    }
                };

                i.InputSent += (f) =>
                {
                    SendInput(f);
                };
            }
        }

        public override void Connect()
        {
            foreach (var input in m_inputs)
            {
                input.Connect();
            }
        }

        public override void Disconnect()
        {
            foreach (var input in m_inputs)
            {
                input.Disconnect();
            }
        }
    }
}
