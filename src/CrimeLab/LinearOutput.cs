/*
 * Base for components that react to a Movable. On every MovedByDelta it calls the subclass's
 * DoOutput with that movable and delta. It also offers a configurable multiplier and a flag that
 * shows whether the relied-on input has sent values in its current period.
 */
using UnityEngine;
using Belviro;

namespace CrimeLab
{
    public abstract class LinearOutput : MonoBehaviour
    {
        [SerializeField]
        private Movable m_movable;

        public void SetMovable(Movable movable)
        {
            m_movable = movable;
        }

        [SerializeField]
        private Movable.MultiplierPair m_multiplier = new Movable.MultiplierPair();

        protected float Multiplier
        {
            get
            {
                return m_multiplier.Value;
            }
        }

        public void ModifyMultiplierPair(float thisMuchInput, float thisMuchOutput)
        {
            m_multiplier.m_thisMuchInput = thisMuchInput;
            m_multiplier.m_thisMuchOutput = thisMuchOutput;
        }

        [SerializeField]
        protected LinearInput m_reliesOn;

        protected bool m_reliedInputSent;

        /// <summary>
        /// A missing movable is logged and then thrown, which stops setup; a subclass that
        /// overrides Start has to call this to get the subscriptions.
        /// </summary>
        public virtual void Start()
        {
            if (m_movable == null)
            {
                string error = string.Format("Movable not set on LinearOutput on \"{0}\"", gameObject.name);
                Logging.LogError(error, this);
                throw new System.AccessViolationException(error);
            }
            m_movable.MovedByDelta += (delta) =>
            {
                // The field is read at call time, so calling SetMovable after Start changes the
                // movable passed here but not the one whose moves trigger it.
                DoOutput(m_movable, delta);
            };

            if (m_reliesOn != null)
            {
                m_reliesOn.InputSent += (x) =>
                {
                    m_reliedInputSent = true;
                };
                m_reliesOn.InputPeriodEnded += () =>
                {
                    m_reliedInputSent = false;
                };
            }
        }

        protected abstract void DoOutput(Movable m, float delta);
    }
}
