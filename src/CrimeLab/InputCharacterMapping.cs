/*
 * Reports a fixed character whenever the linked linear input starts an input period, logging the
 * character and raising pressed with it.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab
{
    public class InputCharacterMapping : MonoBehaviour
    {
        public string Character
        {
            get
            {
                return m_character;
            }
        }

        [SerializeField]
        private LinearInput m_input;

        [SerializeField]
        private string m_character;

        private System.Action inputStartEvent;

        public event System.Action<string> pressed;

        private void Start()
        {
            // The handler is kept in a field so that OnDestroy can remove the same delegate
            // instance; if Start never ran, removing a null delegate does nothing.
            inputStartEvent = () =>
            {
                Logging.Log(m_character);
                if (pressed != null)
                {
                    pressed(m_character);
                }
            };

            m_input.InputPeriodStarted += inputStartEvent;
        }

        private void OnDestroy()
        {
            m_input.InputPeriodStarted -= inputStartEvent;
        }
    }
}
