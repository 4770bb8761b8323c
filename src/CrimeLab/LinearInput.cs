/*
 * Base class for one-dimensional inputs. Subclasses call the protected Send methods to open and
 * close an input period and to push float deltas, and listeners subscribe to the matching events.
 * IsInInputPeriod makes starts and ends alternate. Connect and Disconnect are empty hooks for
 * subclasses to override.
 */
using UnityEngine;
using Belviro;
using Belviro.SceneCapture;

namespace CrimeLab
{
    public class LinearInput : MonoBehaviour, IObjectCapture
    {
        public bool IsInInputPeriod { get; private set; }
        public event System.Action InputPeriodStarted;
        public event System.Action InputPeriodEnded;
        public event System.Action DragInputEnded;
        public event System.Action<float> InputSent;

        public void Start()
        {
            IsInInputPeriod = false;
        }

        protected void SendInput(float input)
        {
            // The null checks stop raising an event from throwing when nothing has subscribed.
            if (InputSent != null)
            {
                InputSent(input);
            }
        }

        public virtual void Connect()
        {
        }

        public virtual void Disconnect()
        {
        }

        protected void SendInputPeriodStarted()
        {
            // A start while a period is already open is logged and dropped without raising
            // InputPeriodStarted; SendInputPeriodEnded does the same for an end when no period is
            // open.
            if (IsInInputPeriod)
            {
                Logging.LogError(
                    string.Format("LinearInput \"{0}\" starting an input period, but it is already within one.", name));
                return;
            }

            IsInInputPeriod = true;

            if (InputPeriodStarted != null)
            {
                InputPeriodStarted();
            }
        }

        protected void SendInputPeriodEnded()
        {
            if (!IsInInputPeriod)
            {
                Logging.LogError(
                    string.Format("LinearInput \"{0}\" ending an input period, but it is not within one.", name));
                return;
            }

            IsInInputPeriod = false;

            if (InputPeriodEnded != null)
            {
                InputPeriodEnded();
            }
        }

        protected void SendDragInputEnded()
        {
            if (DragInputEnded != null)
            {
                DragInputEnded();
            }
        }

        /// <summary>
        /// Nothing is written and loading does nothing, so IsInInputPeriod is not restored from a
        /// capture.
        /// </summary>
        public int OnCaptureSave(Belviro.SceneCapture.CaptureWriter saver)
        {
            return 0;
        }

        public void OnCaptureLoad(Belviro.SceneCapture.CaptureReader loader, int version)
        {
            // NOOP
        }
    }
}
