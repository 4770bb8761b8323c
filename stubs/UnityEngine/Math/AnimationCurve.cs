// Part of the stand-in for Unity's UnityEngine: AnimationCurve.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Clamps outside the keys (Unity's default wrap mode); Hermite between keys.
    public sealed class AnimationCurve
    {
        private readonly List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            SetKeys(keys);
        }

        public int length { get { return m_Keys.Count; } }

        public Keyframe this[int index] { get { return m_Keys[index]; } }

        public float Evaluate(float time)
        {
            int count = m_Keys.Count;
            if (count == 0)
            {
                return 0f;
            }
            Keyframe first = m_Keys[0];
            Keyframe last = m_Keys[count - 1];
            if (count == 1 || time <= first.time)
            {
                return first.value;
            }
            if (time >= last.time)
            {
                return last.value;
            }
            // Segment [i, i + 1] with keys[i].time <= time < keys[i + 1].time.
            int lo = 0;
            int hi = count - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (m_Keys[mid].time <= time)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            Keyframe lhs = m_Keys[lo];
            Keyframe rhs = m_Keys[hi];
            float dx = rhs.time - lhs.time;
            if (dx <= 0f)
            {
                return lhs.value;
            }
            float t = (time - lhs.time) / dx;
            float m0 = lhs.outTangent * dx;
            float m1 = rhs.inTangent * dx;
            // An infinite tangent means a stepped curve: hold the left value.
            if (float.IsInfinity(m0) || float.IsNaN(m0) || float.IsInfinity(m1) || float.IsNaN(m1))
            {
                return lhs.value;
            }
            float t2 = t * t;
            float t3 = t2 * t;
            float a = 2f * t3 - 3f * t2 + 1f;
            float b = t3 - 2f * t2 + t;
            float c = t3 - t2;
            float d = -2f * t3 + 3f * t2;
            return a * lhs.value + b * m0 + c * m1 + d * rhs.value;
        }

        // Returns the new key's index, or -1 if a key already exists at that time.
        // The new key gets smooth tangents, as in Unity.
        public int AddKey(float time, float value)
        {
            int index = 0;
            while (index < m_Keys.Count && m_Keys[index].time < time)
            {
                index++;
            }
            if (index < m_Keys.Count && m_Keys[index].time == time)
            {
                return -1;
            }
            m_Keys.Insert(index, new Keyframe(time, value));
            SmoothTangents(index);
            return index;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, slope),
                new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        private void SetKeys(Keyframe[] keys)
        {
            m_Keys.Clear();
            if (keys != null)
            {
                // OrderBy is stable: keys with equal times keep their order.
                m_Keys.AddRange(keys.OrderBy(k => k.time));
            }
        }

        // Unity's RecalculateSplineSlope with zero bias.
        private void SmoothTangents(int index)
        {
            int count = m_Keys.Count;
            if (count < 2)
            {
                return;
            }
            float slope;
            if (index == 0)
            {
                slope = SafeSlope(m_Keys[0], m_Keys[1]);
            }
            else if (index == count - 1)
            {
                slope = SafeSlope(m_Keys[index - 1], m_Keys[index]);
            }
            else
            {
                slope = 0.5f * SafeSlope(m_Keys[index - 1], m_Keys[index]) + 0.5f * SafeSlope(m_Keys[index], m_Keys[index + 1]);
            }
            Keyframe key = m_Keys[index];
            key.inTangent = slope;
            key.outTangent = slope;
            m_Keys[index] = key;
        }

        private static float SafeSlope(Keyframe a, Keyframe b)
        {
            float dx = b.time - a.time;
            return dx != 0f ? (b.value - a.value) / dx : 0f;
        }
    }
}
