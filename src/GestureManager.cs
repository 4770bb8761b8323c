/*
 * Singleton that caches the tap, drag and pinch recognizers found on its own object. It does this
 * in OnAwake, before the base OnAwake logic runs, and keeps the fields hidden from the inspector.
 */
using Belviro.Core;
using UnityEngine;

public class GestureManager : SingletonBehaviour
{
    [HideInInspector] public TapRecognizer _tapRecognizer;
    [HideInInspector] public DragRecognizer _dragRecognizer;
    [HideInInspector] public PinchRecognizer _pinchRecognizer;

    protected override void OnAwake()
    {
        _tapRecognizer = GetComponent<TapRecognizer>();
        _dragRecognizer = GetComponent<DragRecognizer>();
        _pinchRecognizer = GetComponent<PinchRecognizer>();

        base.OnAwake();
    }
}
