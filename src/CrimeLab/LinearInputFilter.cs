using UnityEngine;

namespace CrimeLab
{
    /// <summary>
    /// Base for inputs that wrap another LinearInput: Connect and Disconnect pass through to the
    /// wrapped input, and subclasses raise FilterApplied through InputFilterApplied.
    /// </summary>
    public class LinearInputFilter : LinearInput
    {
        [SerializeField]
        public LinearInput m_input;

        public event System.Action FilterApplied;

        /// <summary>
        /// connect me to this LinearInput
        /// </summary>
        public override void Connect()
        {
            // This class does not relay the events of m_input.
            m_input.Connect();
        }
        public override void Disconnect()
        {
            m_input.Disconnect();
        }

        protected void InputFilterApplied()
        {
            if (FilterApplied != null)
            {
                FilterApplied();
            }
        }
    }
}
