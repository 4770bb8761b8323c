// Part of the .NET stand-in for Unity's UnityEngine: legacy Animation timing (states advance with game time) and clips whose curves pose transforms.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unity's WrapMode also has Clamp, with the same value as Once; this stub does not have it.
    /// </summary>
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public abstract class TrackedReference
    {
    }

    /// <summary>A call a clip makes, by name, to the scripts on the animated object when its playback passes the time.</summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> m_curves = new List<(string, Type, string, AnimationCurve)>();
        private readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

        public void AddEvent(AnimationEvent evt)
        {
            m_events.Add(evt);
        }

        /// <summary>Sends the events whose time the playback passed, from (exclusive) to (inclusive).</summary>
        internal void SendEvents(GameObject go, float from, float to)
        {
            foreach (AnimationEvent evt in m_events.ToArray())
            {
                if (evt.time > from && evt.time <= to)
                {
                    // Unity passes the event's parameter, or the event itself, to the function,
                    // and its AnimationEvent carries string, float, int and object parameters;
                    // here the call always gets null.
                    go.SendMessage(evt.functionName, null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        /// <summary>Animates a Transform property ("localPosition.x" ... "localScale.z") or a float field of a component of that type, on the object at the path.</summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_curves.Add((relativePath, type, propertyName, curve));
        }

        /// <summary>Poses the object's transforms and sets the animated fields as the clip has them at that time.</summary>
        internal void Sample(GameObject go, float time)
        {
            foreach (var binding in m_curves)
            {
                var target = go.transform;
                foreach (string name in binding.path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    target = target == null ? null : target.FindChild(name);
                }
                if (target == null)
                {
                    continue;
                }
                float value = binding.curve.Evaluate(time);
                if (binding.type != typeof(Transform))
                {
                    Component component = target.gameObject.m_components.Find(c => binding.type.IsInstanceOfType(c) && !c.m_destroyed);
                    if (component != null)
                    {
                        component.SetField(binding.property, value);
                    }
                    continue;
                }
                bool position = binding.property.StartsWith("localPosition.");
                var vector = position ? target.localPosition : target.localScale;
                switch (binding.property[binding.property.Length - 1])
                {
                    case 'x': vector.x = value; break;
                    case 'y': vector.y = value; break;
                    case 'z': vector.z = value; break;
                }
                if (position)
                {
                    target.localPosition = vector;
                }
                else
                {
                    target.localScale = vector;
                }
            }
        }

        // Host data: Unity reads the length from the clip asset; the scene builder sets it here.
        public float length { get; set; }

        /// <summary>
        /// This is read-only and always Default here, whereas Unity's AnimationClip.wrapMode can be
        /// set; as a result, states fall back to Once unless they are given their own wrap mode.
        /// </summary>
        public WrapMode wrapMode { get; }
    }

    public sealed class AnimationState : TrackedReference
    {
        private readonly string m_name;
        private readonly AnimationClip m_clip;
        private float m_speed = 1f;

        internal AnimationState(string name, AnimationClip clip, WrapMode wrapMode)
        {
            m_name = name;
            m_clip = clip;
            this.wrapMode = wrapMode;
        }

        public string name
        {
            get { return m_name; }
        }

        public AnimationClip clip
        {
            get { return m_clip; }
        }

        public float time { get; set; }

        public float length
        {
            get { return m_clip != null ? m_clip.length : 0f; }
        }

        public float normalizedTime
        {
            get
            {
                float len = length;
                return len > 0f ? time / len : 0f;
            }
            set { time = value * length; }
        }

        public float speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public int layer { get; set; }

        public bool enabled { get; set; }

        public float weight { get; set; }

        // Default defers to the clip's wrap mode, and Default there means Once.
        public WrapMode wrapMode { get; set; }

        internal WrapMode EffectiveWrapMode
        {
            get
            {
                if (wrapMode != WrapMode.Default)
                {
                    return wrapMode;
                }
                if (m_clip != null && m_clip.wrapMode != WrapMode.Default)
                {
                    return m_clip.wrapMode;
                }
                return WrapMode.Once;
            }
        }

        internal void StopAndRewind()
        {
            enabled = false;
            weight = 0f;
            time = 0f;
        }

        internal void Advance(float deltaTime)
        {
            if (!enabled || m_speed == 0f)
            {
                return;
            }
            time += deltaTime * m_speed;
            float len = length;
            switch (EffectiveWrapMode)
            {
                case WrapMode.Loop:
                case WrapMode.PingPong:
                    break;
                case WrapMode.ClampForever:
                    if (time > len)
                    {
                        time = len;
                    }
                    else if (time < 0f)
                    {
                        time = 0f;
                    }
                    break;
                default:
                    bool ended = time > len || time < 0f
                        || (m_speed > 0f && time >= len)
                        || (m_speed < 0f && time <= 0f);
                    if (ended)
                    {
                        StopAndRewind();
                    }
                    break;
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_states = new List<AnimationState>();
        private bool m_playAutomatically = true;

        // The default clip, played by Play() and on Start when playAutomatically is set.
        public AnimationClip clip { get; set; }

        public bool playAutomatically
        {
            get { return m_playAutomatically; }
            set { m_playAutomatically = value; }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in m_states)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public AnimationState this[string name]
        {
            get { return FindState(name); }
        }

        // How the host hands over the serialized clip list.
        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null || newName == null)
            {
                return;
            }
            AnimationState existing = FindState(newName);
            if (existing != null)
            {
                m_states.Remove(existing);
            }
            m_states.Add(new AnimationState(newName, clip, WrapMode.Default));
        }

        public bool Play()
        {
            AnimationState state = DefaultState();
            return state != null && Play(state.name);
        }

        // Stops the other states on the same layer and enables this one without rewinding it.
        public bool Play(string animation)
        {
            AnimationState state = FindState(animation);
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState other in m_states)
            {
                if (other != state && other.layer == state.layer && other.enabled)
                {
                    other.StopAndRewind();
                }
            }
            state.enabled = true;
            state.weight = 1f;
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState state in m_states)
            {
                state.StopAndRewind();
            }
        }

        public void Stop(string name)
        {
            AnimationState state = FindState(name);
            if (state != null)
            {
                state.StopAndRewind();
            }
        }

        /// <summary>
        /// The weight jumps to targetWeight at once and fadeLength is ignored; Unity fades the
        /// weight over fadeLength seconds.
        /// </summary>
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f)
        {
            AnimationState state = FindState(animation);
            if (state != null)
            {
                state.enabled = true;
                state.weight = targetWeight;
            }
        }

        /// <summary>
        /// The body is empty here; Unity's Sample poses the object at once from the current state
        /// of the enabled animations.
        /// </summary>
        public void Sample()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(m_states).GetEnumerator();
        }

        private void Start()
        {
            if (m_playAutomatically && clip != null)
            {
                Play();
            }
        }

        /// <summary>
        /// Unity advances and applies animations once per frame, after the scripts' Update and
        /// before LateUpdate; here this happens in this component's own Update, among the other
        /// scripts' Update calls.
        /// </summary>
        private void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (AnimationState state in m_states.ToArray())
            {
                bool playing = state.enabled;
                float before = state.time;
                state.Advance(deltaTime);
                if (playing && state.clip != null)
                {
                    // A clip that has just run out leaves its end pose.
                    float now = state.enabled ? state.time : (state.speed < 0f ? 0f : state.length);
                    state.clip.Sample(gameObject, now);
                    state.clip.SendEvents(gameObject, before, now);
                }
            }
        }

        private AnimationState FindState(string name)
        {
            if (name == null)
            {
                return null;
            }
            foreach (AnimationState state in m_states)
            {
                if (state.name == name)
                {
                    return state;
                }
            }
            return null;
        }

        // The state of the default clip, added on demand if the host set clip without AddClip.
        private AnimationState DefaultState()
        {
            if (clip == null)
            {
                return null;
            }
            AnimationState state = FindState(clip.name);
            if (state != null && state.clip == clip)
            {
                return state;
            }
            foreach (AnimationState candidate in m_states)
            {
                if (candidate.clip == clip)
                {
                    return candidate;
                }
            }
            if (state != null)
            {
                return state;
            }
            AddClip(clip, clip.name ?? string.Empty);
            return FindState(clip.name ?? string.Empty);
        }
    }
}
