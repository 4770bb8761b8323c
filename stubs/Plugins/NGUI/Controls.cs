// Stand-in for NGUI (Tasharen Entertainment's UI plug-in for Unity): event delegates, the button, the progress bar and the slider.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>A callback held in NGUI's event lists (UIButton.onClick, UITweener.onFinished): a delegate set by code, or a
/// component's method set by a scene or prefab (kept, and pointed at the copy, by Instantiate).</summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;
    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    /// <summary>Calls the callback or the method; false when there is none.</summary>
    public bool Execute()
    {
        if (mCallback != null)
        {
            mCallback();
            return true;
        }
        if (mTarget == null)
        {
            return false;
        }
        mTarget.GetType().GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(mTarget, null);
        return true;
    }

    /// <summary>Runs every delegate of the list; the list may change while it runs. Errors are logged, as NGUI does.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count;)
        {
            EventDelegate del = list[i];
            if (del != null)
            {
                try
                {
                    del.Execute();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (i >= list.Count)
                {
                    break;
                }
                if (list[i] != del)
                {
                    continue;
                }
            }
            ++i;
        }
    }
}

/// <summary>A clickable button: UICamera sends it "OnClick", which runs onClick while it is enabled.</summary>
public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>Enabled and its collider (if any) enabled; setting it switches the collider (or, without one, the button).</summary>
    public bool isEnabled
    {
        get
        {
            Collider col = collider;
            return enabled && (col == null || col.enabled);
        }
    }

    private void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

public class UIProgressBar : MonoBehaviour
{
    [SerializeField] protected float mValue = 1f;

    /// <summary>Run when the value changes.</summary>
    public List<EventDelegate> onChange = new List<EventDelegate>();

    /// <summary>Progress 0..1 (clamped).</summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (v != mValue)
            {
                mValue = v;
                EventDelegate.Execute(onChange);
            }
        }
    }
}

/// <summary>A press or drag on the slider's BoxCollider sets the value to the pointer's place along the collider's width.</summary>
public class UISlider : UIProgressBar
{
    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            SetFromPointer();
        }
    }

    private void OnDrag(Vector2 delta)
    {
        SetFromPointer();
    }

    private void SetFromPointer()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        Vector3 local = transform.InverseTransformPoint(UICamera.lastHit.point) - box.center;
        value = local.x / box.size.x + 0.5f;
    }
}
