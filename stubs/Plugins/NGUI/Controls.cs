// Stand-in for NGUI (Tasharen Entertainment's UI plug-in for Unity): event delegates, the button and the progress bar.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>A callback held in NGUI's event lists (UIButton.onClick, UITweener.onFinished).</summary>
public class EventDelegate
{
    public delegate void Callback();

    private Callback mCallback;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    /// <summary>Calls the callback; false when there is none.</summary>
    public bool Execute()
    {
        if (mCallback == null)
        {
            return false;
        }
        mCallback();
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
        set
        {
            Collider col = collider;
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
            }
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

    /// <summary>Progress 0..1 (clamped).</summary>
    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}
