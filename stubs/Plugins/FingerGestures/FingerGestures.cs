// Stand-in for FingerGestures 3 (a Unity plug-in that recognizes touch gestures). The recognizers read the host's
// touches from UnityEngine.Input (the left mouse button counts as one finger when no finger is down), raise OnGesture,
// and send OnTap/OnDrag/OnPinch by name to their own object and to the object under the fingers (for a drag, the object
// it started on). Objects are picked through NGUI's event cameras first, then the main camera.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ContinuousGesturePhase
{
    None,
    Started,
    Updated,
    Ended,
}

public class Gesture
{
    public Vector2 Position { get; internal set; }
    public Vector2 StartPosition { get; internal set; }
    public GameObject StartSelection { get; internal set; }
    public GameObject Selection { get; internal set; }
}

public class TapGesture : Gesture
{
}

public class DragGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }
    public Vector2 DeltaMove { get; internal set; }
}

public class PinchGesture : Gesture
{
    public ContinuousGesturePhase Phase { get; internal set; }

    /// <summary>How much the gap between the fingers grew since the last report (negative: the fingers closed).</summary>
    public float Delta { get; internal set; }

    public float Gap { get; internal set; }
}

public abstract class GestureRecognizer<T> : MonoBehaviour where T : Gesture, new()
{
    public event Action<T> OnGesture;

    /// <summary>Pixels a finger may move before a tap no longer counts, or a drag starts.</summary>
    public float MoveTolerance = 10f;

    protected abstract string EventMessageName { get; }

    protected T m_gesture;

    protected void Raise(T gesture)
    {
        gesture.Selection = Pick(gesture.Position);
        if (OnGesture != null)
        {
            OnGesture(gesture);
        }
        gameObject.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
        var receiver = Receiver(gesture);
        if (receiver != null && receiver != gameObject)
        {
            receiver.SendMessage(EventMessageName, gesture, SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>The object the gesture's message goes to besides the recognizer's own.</summary>
    protected virtual GameObject Receiver(T gesture)
    {
        return gesture.Selection;
    }

    protected static GameObject Pick(Vector2 position)
    {
        var cam = Camera.main;
        RaycastHit hit;
        Camera ui;
        if (UICamera.Raycast(position, out hit, out ui))
        {
            return hit.collider.gameObject;
        }
        return cam != null && Physics.Raycast(cam.ScreenPointToRay(position), out hit, Mathf.Infinity) ? hit.collider.gameObject : null;
    }

    /// <summary>The positions of the fingers down this frame.</summary>
    protected static List<Vector2> Fingers()
    {
        var fingers = new List<Vector2>();
        for (int i = 0; i < Input.touchCount; i++)
        {
            var touch = Input.GetTouch(i);
            if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
            {
                fingers.Add(touch.position);
            }
        }
        if (Input.touchCount == 0 && Input.GetMouseButton(0))
        {
            fingers.Add(Input.mousePosition);
        }
        return fingers;
    }
}

public class TapRecognizer : GestureRecognizer<TapGesture>
{
    private bool m_cancelled;

    protected override string EventMessageName
    {
        get { return "OnTap"; }
    }

    private void Update()
    {
        var fingers = Fingers();
        if (m_gesture == null)
        {
            if (fingers.Count == 1)
            {
                m_gesture = new TapGesture { StartPosition = fingers[0], Position = fingers[0] };
                m_gesture.StartSelection = Pick(fingers[0]);
                m_cancelled = false;
            }
            return;
        }
        if (fingers.Count == 0)
        {
            var tap = m_gesture;
            m_gesture = null;
            if (!m_cancelled)
            {
                Raise(tap);
            }
            return;
        }
        m_gesture.Position = fingers[0];
        m_cancelled |= fingers.Count > 1 || (fingers[0] - m_gesture.StartPosition).magnitude > MoveTolerance;
    }
}

public class DragRecognizer : GestureRecognizer<DragGesture>
{
    private Vector2 m_start;
    private bool m_down;

    protected override string EventMessageName
    {
        get { return "OnDrag"; }
    }

    protected override GameObject Receiver(DragGesture gesture)
    {
        return gesture.StartSelection;
    }

    private void Update()
    {
        var fingers = Fingers();
        if (fingers.Count != 1)
        {
            if (m_gesture != null)
            {
                m_gesture.Phase = ContinuousGesturePhase.Ended;
                m_gesture.DeltaMove = Vector2.zero;
                Raise(m_gesture);
                m_gesture = null;
            }
            m_down = false;
            return;
        }
        if (!m_down)
        {
            m_down = true;
            m_start = fingers[0];
            return;
        }
        if (m_gesture == null)
        {
            if ((fingers[0] - m_start).magnitude > MoveTolerance)
            {
                m_gesture = new DragGesture { StartPosition = m_start, Position = fingers[0], StartSelection = Pick(m_start) };
                m_gesture.Phase = ContinuousGesturePhase.Started;
                m_gesture.DeltaMove = fingers[0] - m_start;
                Raise(m_gesture);
            }
            return;
        }
        var delta = fingers[0] - m_gesture.Position;
        if (delta != Vector2.zero)
        {
            m_gesture.Phase = ContinuousGesturePhase.Updated;
            m_gesture.DeltaMove = delta;
            m_gesture.Position = fingers[0];
            Raise(m_gesture);
        }
    }
}

public class PinchRecognizer : GestureRecognizer<PinchGesture>
{
    private float m_startGap = -1f;

    /// <summary>How far the gap between the fingers must change before a pinch starts.</summary>
    public float MinDistance { get; set; } = 5f;

    protected override string EventMessageName
    {
        get { return "OnPinch"; }
    }

    private void Update()
    {
        var fingers = Fingers();
        if (fingers.Count != 2)
        {
            if (m_gesture != null)
            {
                m_gesture.Phase = ContinuousGesturePhase.Ended;
                m_gesture.Delta = 0f;
                Raise(m_gesture);
                m_gesture = null;
            }
            m_startGap = -1f;
            return;
        }
        float gap = (fingers[0] - fingers[1]).magnitude;
        var centre = (fingers[0] + fingers[1]) * 0.5f;
        if (m_startGap < 0f)
        {
            m_startGap = gap;
            return;
        }
        if (m_gesture == null)
        {
            if (Mathf.Abs(gap - m_startGap) >= MinDistance)
            {
                m_gesture = new PinchGesture { StartPosition = centre, Position = centre, StartSelection = Pick(centre) };
                m_gesture.Phase = ContinuousGesturePhase.Started;
                m_gesture.Delta = gap - m_startGap;
                m_gesture.Gap = gap;
                Raise(m_gesture);
            }
            return;
        }
        if (gap != m_gesture.Gap)
        {
            m_gesture.Phase = ContinuousGesturePhase.Updated;
            m_gesture.Delta = gap - m_gesture.Gap;
            m_gesture.Gap = gap;
            m_gesture.Position = centre;
            Raise(m_gesture);
        }
    }
}
