// Stand-in for iTween 2.0 (Bob Berkebile's tweening plug-in for Unity): Hash, MoveTo, RotateTo and ValueTo, run by the player loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running tween, added as a component to the GameObject it animates. It takes its start pose when it starts
/// (in Start, or once its delay is over), advances by Time.deltaTime in Update, ends exactly at the destination
/// after its time, sends "oncomplete" by name and destroys itself.
/// </summary>
public class iTween : MonoBehaviour
{
    /// <summary>The easing curves, in iTween 2.0's order.</summary>
    public enum EaseType
    {
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInQuint,
        easeOutQuint,
        easeInOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo,
        easeInCirc,
        easeOutCirc,
        easeInOutCirc,
        linear,
        spring,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInElastic,
        easeOutElastic,
        easeInOutElastic,
        punch,
    }

    private enum Kind
    {
        None,
        Move,
        Rotate,
        Value,
    }

    // iTween's Defaults.
    private const float DefaultTime = 1f;
    private const EaseType DefaultEaseType = EaseType.easeOutExpo;

    // Elapsed time this close to the tween's time counts as the end, so float sums of frame times still finish on time.
    private const float EndTolerance = 1e-4f;

    private Kind m_kind;
    private Hashtable m_args;
    private float m_time;
    private float m_delay;
    private float m_elapsed;
    private EaseType m_easeType;
    private bool m_begun;
    private bool m_finished;

    // Move: the destination of a "position" tween, then the points walked once begun (the start pose first).
    private Vector3 m_toPosition;
    private Vector3[] m_points;

    // Rotate.
    private Quaternion m_fromRotation;
    private Quaternion m_toRotation;

    // Value: Color, float or Vector3.
    private object m_fromValue;
    private object m_toValue;
    private object m_currentValue;

    #region Public API

    /// <summary>A Hashtable from key, value pairs; string keys are lower-cased.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length - 1; i += 2)
        {
            table[CleanKey(args[i])] = args[i + 1];
        }
        return table;
    }

    /// <summary>Moves the target's world position to "position" (Transform or Vector3), or through "path" (Transform[] or Vector3[]).</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!CheckTarget(target, args, "MoveTo"))
        {
            return;
        }
        var tween = target.AddComponent<iTween>();
        tween.Setup(Kind.Move, args);
        // Unlike iTween, which also takes separate "x", "y" and "z" keys and a "speed" in place of
        // "time", only "position" or "path" sets the destination here; "islocal", "orienttopath"
        // and "looptype" are not read, so every move is in world space and runs once.
        if (!args.Contains("path"))
        {
            object position = args["position"];
            if (position is Transform)
            {
                tween.m_toPosition = ((Transform)position).position;
            }
            else if (position is Vector3)
            {
                tween.m_toPosition = (Vector3)position;
            }
            else
            {
                Debug.LogError("iTween Error: MoveTo() requires a 'position' (Transform or Vector3) or a 'path'.");
                tween.Dispose();
            }
        }
    }

    /// <summary>Rotates the target's world rotation to "rotation" (Transform, Vector3 euler angles or Quaternion) with Quaternion.Slerp.</summary>
    public static void RotateTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!CheckTarget(target, args, "RotateTo"))
        {
            return;
        }
        var tween = target.AddComponent<iTween>();
        tween.Setup(Kind.Rotate, args);
        object rotation = args["rotation"];
        if (rotation is Transform)
        {
            tween.m_toRotation = ((Transform)rotation).rotation;
        }
        else if (rotation is Vector3)
        {
            // iTween itself eases each Euler angle separately, the short way round; here the
            // angles become a Quaternion that is slerped, so in-between poses can differ even
            // though the end pose is the same.
            tween.m_toRotation = Quaternion.Euler((Vector3)rotation);
        }
        else if (rotation is Quaternion)
        {
            tween.m_toRotation = (Quaternion)rotation;
        }
        else
        {
            Debug.LogError("iTween Error: RotateTo() requires a 'rotation' (Transform or Vector3).");
            tween.Dispose();
        }
    }

    /// <summary>Eases a Color, float or Vector3 from "from" to "to", sending each frame's value to the "onupdate" method.</summary>
    public static void ValueTo(GameObject target, Hashtable args)
    {
        args = CleanArgs(args);
        if (!CheckTarget(target, args, "ValueTo"))
        {
            return;
        }
        object from = args["from"];
        object to = args["to"];
        if (!args.Contains("onupdate") || from == null || to == null)
        {
            Debug.LogError("iTween Error: ValueTo() requires an 'onupdate' callback function and a 'from' and 'to' property.");
            return;
        }
        // iTween's ValueTo also eases Vector2 and Rect values; here they are refused with an error
        // like any other type.
        if (from.GetType() != to.GetType() || !(from is Color || from is float || from is Vector3))
        {
            Debug.LogError("iTween Error: ValueTo() 'from' and 'to' must both be a Color, a float or a Vector3.");
            return;
        }
        var tween = target.AddComponent<iTween>();
        tween.Setup(Kind.Value, args);
        tween.m_fromValue = from;
        tween.m_toValue = to;
    }

    #endregion

    #region Arguments

    private static object CleanKey(object key)
    {
        var text = key as string;
        return text != null ? text.ToLowerInvariant() : key;
    }

    /// <summary>A copy with lower-cased keys and whole or double numbers made floats, as iTween's CleanArgs does.</summary>
    private static Hashtable CleanArgs(Hashtable args)
    {
        if (args == null)
        {
            return null;
        }
        var clean = new Hashtable(args.Count);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int || value is double || value is long || value is short || value is decimal)
            {
                value = Convert.ToSingle(value);
            }
            clean[CleanKey(entry.Key)] = value;
        }
        return clean;
    }

    private static bool CheckTarget(GameObject target, Hashtable args, string method)
    {
        if (target == null)
        {
            Debug.LogError("iTween Error: " + method + "() was given no target GameObject.");
            return false;
        }
        if (args == null)
        {
            Debug.LogError("iTween Error: " + method + "() was given no arguments.");
            return false;
        }
        return true;
    }

    private void Setup(Kind kind, Hashtable args)
    {
        m_kind = kind;
        m_args = args;
        // iTween also reads "speed" and "ignoretimescale"; neither is read here, so the length
        // always comes from "time" and each frame advances by Time.deltaTime.
        m_time = args.Contains("time") ? Convert.ToSingle(args["time"]) : DefaultTime;
        m_delay = args.Contains("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        m_easeType = DefaultEaseType;
        object ease = args["easetype"];
        if (ease is EaseType)
        {
            m_easeType = (EaseType)ease;
        }
        else if (ease is string)
        {
            EaseType parsed;
            if (Enum.TryParse((string)ease, true, out parsed))
            {
                m_easeType = parsed;
            }
            else
            {
                Debug.LogError("iTween Error: unknown easetype '" + ease + "'.");
            }
        }
    }

    #endregion

    #region Running

    private void Start()
    {
        if (m_kind == Kind.None)
        {
            // Not made by MoveTo/RotateTo/ValueTo (for instance a copy made by Instantiate): nothing to run.
            Dispose();
            return;
        }
        if (!m_finished && m_delay <= 0f)
        {
            Begin();
        }
    }

    private void Update()
    {
        if (m_finished || m_kind == Kind.None)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        if (!m_begun)
        {
            m_delay -= deltaTime;
            if (m_delay > 0f)
            {
                return;
            }
            deltaTime = -m_delay;
            Begin();
        }
        m_elapsed += deltaTime;
        if (m_time <= 0f || m_elapsed >= m_time - EndTolerance)
        {
            Complete();
            return;
        }
        Apply(Ease(m_easeType, m_elapsed / m_time));
        Callback("onupdate", CurrentValue);
    }

    /// <summary>Takes the start pose now; a running tween of the same kind (move, rotate) on the object is replaced.</summary>
    private void Begin()
    {
        m_begun = true;
        if (m_kind != Kind.Value)
        {
            foreach (var other in GetComponents<iTween>())
            {
                if (other != this && other.m_kind == m_kind && other.m_begun && !other.m_finished)
                {
                    other.Dispose();
                }
            }
        }
        switch (m_kind)
        {
            case Kind.Move:
                BeginMove();
                break;
            case Kind.Rotate:
                m_fromRotation = transform.rotation;
                break;
        }
    }

    private void BeginMove()
    {
        var points = new List<Vector3>();
        object path = m_args["path"];
        if (path is Transform[])
        {
            foreach (var t in (Transform[])path)
            {
                if (t != null)
                {
                    points.Add(t.position);
                }
            }
        }
        else if (path is Vector3[])
        {
            points.AddRange((Vector3[])path);
        }
        else if (path != null)
        {
            Debug.LogError("iTween Error: MoveTo() 'path' must be a Transform[] or a Vector3[].");
        }
        else
        {
            points.Add(m_toPosition);
        }
        var start = transform.position;
        // Like iTween's "movetopath" (default true): walk from where the object is to the path's first point.
        if (points.Count == 0 || points[0] != start)
        {
            points.Insert(0, start);
        }
        m_points = points.ToArray();
    }

    private void Complete()
    {
        m_finished = true;
        Apply(Ease(m_easeType, 1f));
        Callback("onupdate", CurrentValue);
        Destroy(this);
        Callback("oncomplete", null);
    }

    private void Dispose()
    {
        m_finished = true;
        Destroy(this);
    }

    /// <summary>Poses the object (move, rotate) or sets the current value (value) at an eased fraction.</summary>
    private void Apply(float eased)
    {
        switch (m_kind)
        {
            case Kind.Move:
                transform.position = PathPoint(eased);
                break;
            case Kind.Rotate:
                transform.rotation = eased == 1f ? m_toRotation : Quaternion.Slerp(m_fromRotation, m_toRotation, eased);
                break;
            case Kind.Value:
                m_currentValue = ValueAt(eased);
                break;
        }
    }

    private object CurrentValue
    {
        get { return m_kind == Kind.Value ? m_currentValue : null; }
    }

    /// <summary>The point at an eased fraction of a segment-by-segment walk, each segment taking an equal share of the time.</summary>
    private Vector3 PathPoint(float eased)
    {
        int segments = m_points.Length - 1;
        if (segments <= 0)
        {
            return m_points[0];
        }
        float along = eased * segments;
        int index = Mathf.Clamp(Mathf.FloorToInt(along), 0, segments - 1);
        // iTween runs a path through a Catmull-Rom spline that curves through the points; this
        // stub goes along straight segments, so only the points themselves are shared.
        return LerpUnclamped(m_points[index], m_points[index + 1], along - index);
    }

    private object ValueAt(float eased)
    {
        if (m_fromValue is Color)
        {
            return LerpUnclamped((Color)m_fromValue, (Color)m_toValue, eased);
        }
        if (m_fromValue is Vector3)
        {
            return LerpUnclamped((Vector3)m_fromValue, (Vector3)m_toValue, eased);
        }
        float from = (float)m_fromValue;
        float to = (float)m_toValue;
        return eased == 1f ? to : from + (to - from) * eased;
    }

    /// <summary>Sends the "onupdate"/"oncomplete" method named in the arguments to its "...target" (default this tween's object).</summary>
    private void Callback(string callbackType, object value)
    {
        var method = m_args[callbackType] as string;
        if (method == null)
        {
            if (m_args.Contains(callbackType))
            {
                Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            }
            return;
        }
        var target = m_args[callbackType + "target"] as GameObject;
        if ((object)target == null)
        {
            target = gameObject;
        }
        if (target != null)
        {
            // The value sent is the current value for "onupdate" and null for "oncomplete";
            // iTween's "onupdateparams", "oncompleteparams" and "onstart" callback are not read
            // here.
            target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    private static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t)
    {
        return t == 1f ? b : a + (b - a) * t;
    }

    private static Color LerpUnclamped(Color a, Color b, float t)
    {
        if (t == 1f)
        {
            return b;
        }
        return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    #endregion

    #region Easing

    /// <summary>
    /// The eased fraction for a linear fraction in 0..1 (Robert Penner's equations, as iTween uses them).
    /// Every curve gives exactly 0 at 0 and 1 at 1, except punch, which goes out and comes back to 0.
    /// </summary>
    private static float Ease(EaseType type, float t)
    {
        if (type == EaseType.punch)
        {
            return t <= 0f || t >= 1f ? 0f : Punch(t);
        }
        if (t <= 0f)
        {
            return 0f;
        }
        if (t >= 1f)
        {
            return 1f;
        }
        const float halfPi = Mathf.PI * 0.5f;
        const float back = 1.70158f;
        switch (type)
        {
            case EaseType.easeInQuad:
                return t * t;
            case EaseType.easeOutQuad:
                return -t * (t - 2f);
            case EaseType.easeInOutQuad:
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * t * t;
                }
                t -= 1f;
                return -0.5f * (t * (t - 2f) - 1f);
            case EaseType.easeInCubic:
                return t * t * t;
            case EaseType.easeOutCubic:
                t -= 1f;
                return t * t * t + 1f;
            case EaseType.easeInOutCubic:
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * t * t * t;
                }
                t -= 2f;
                return 0.5f * (t * t * t + 2f);
            case EaseType.easeInQuart:
                return t * t * t * t;
            case EaseType.easeOutQuart:
                t -= 1f;
                return -(t * t * t * t - 1f);
            case EaseType.easeInOutQuart:
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * t * t * t * t;
                }
                t -= 2f;
                return -0.5f * (t * t * t * t - 2f);
            case EaseType.easeInQuint:
                return t * t * t * t * t;
            case EaseType.easeOutQuint:
                t -= 1f;
                return t * t * t * t * t + 1f;
            case EaseType.easeInOutQuint:
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * t * t * t * t * t;
                }
                t -= 2f;
                return 0.5f * (t * t * t * t * t + 2f);
            case EaseType.easeInSine:
                return 1f - Mathf.Cos(t * halfPi);
            case EaseType.easeOutSine:
                return Mathf.Sin(t * halfPi);
            case EaseType.easeInOutSine:
                return -0.5f * (Mathf.Cos(Mathf.PI * t) - 1f);
            case EaseType.easeInExpo:
                return Mathf.Pow(2f, 10f * (t - 1f));
            case EaseType.easeOutExpo:
                return 1f - Mathf.Pow(2f, -10f * t);
            case EaseType.easeInOutExpo:
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * Mathf.Pow(2f, 10f * (t - 1f));
                }
                t -= 1f;
                return 0.5f * (2f - Mathf.Pow(2f, -10f * t));
            case EaseType.easeInCirc:
                return 1f - Mathf.Sqrt(1f - t * t);
            case EaseType.easeOutCirc:
                t -= 1f;
                return Mathf.Sqrt(1f - t * t);
            case EaseType.easeInOutCirc:
                t *= 2f;
                if (t < 1f)
                {
                    return -0.5f * (Mathf.Sqrt(1f - t * t) - 1f);
                }
                t -= 2f;
                return 0.5f * (Mathf.Sqrt(1f - t * t) + 1f);
            case EaseType.linear:
                return t;
            case EaseType.spring:
                return (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
            case EaseType.easeInBounce:
                return 1f - BounceOut(1f - t);
            case EaseType.easeOutBounce:
                return BounceOut(t);
            case EaseType.easeInOutBounce:
                return t < 0.5f ? (1f - BounceOut(1f - t * 2f)) * 0.5f : BounceOut(t * 2f - 1f) * 0.5f + 0.5f;
            case EaseType.easeInBack:
                return t * t * ((back + 1f) * t - back);
            case EaseType.easeOutBack:
                t -= 1f;
                return t * t * ((back + 1f) * t + back) + 1f;
            case EaseType.easeInOutBack:
            {
                const float s = back * 1.525f;
                t *= 2f;
                if (t < 1f)
                {
                    return 0.5f * (t * t * ((s + 1f) * t - s));
                }
                t -= 2f;
                return 0.5f * (t * t * ((s + 1f) * t + s) + 2f);
            }
            case EaseType.easeInElastic:
            {
                const float p = 0.3f;
                const float s = p / 4f;
                t -= 1f;
                return -(Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p));
            }
            case EaseType.easeOutElastic:
            {
                const float p = 0.3f;
                const float s = p / 4f;
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p) + 1f;
            }
            case EaseType.easeInOutElastic:
            {
                const float p = 0.3f * 1.5f;
                const float s = p / 4f;
                t = t * 2f - 1f;
                if (t < 0f)
                {
                    return -0.5f * (Mathf.Pow(2f, 10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p));
                }
                return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - s) * (2f * Mathf.PI) / p) * 0.5f + 1f;
            }
            default:
                return t;
        }
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    /// <summary>iTween's punch with amplitude 1: a decaying shake that starts and ends at 0.</summary>
    private static float Punch(float t)
    {
        const float period = 0.3f;
        return Mathf.Pow(2f, -10f * t) * Mathf.Sin(t * (2f * Mathf.PI) / period);
    }

    #endregion
}
