/*
 * Pauses the editor through Debug.Break when the LinearInput on the same GameObject starts or ends
 * an input period, as chosen by two flags.
 */
using UnityEngine;

namespace CrimeLab
{
    public class LinearInputDebug : MonoBehaviour
    {
        [SerializeField]
        private bool m_breakOnInputPeriodStart;
        [SerializeField]
        private bool m_breakOnInputPeriodEnd;

        private void Start()
        {
            // If this GameObject has no LinearInput, this returns null and the subscriptions below
            // throw; the flags are read when each event fires.
            var linearInput = GetComponent<LinearInput>();
            linearInput.InputPeriodStarted += () =>
            {
                if (m_breakOnInputPeriodStart)
                {
                    Debug.Break();
                }
            };

            linearInput.InputPeriodEnded += () =>
            {
                if (m_breakOnInputPeriodEnd)
                {
                    Debug.Break();
                }
            };
        }
    }
}
