// Stand-in for Unity's AnimationCurve and Keyframe (UnityEngine): a curve of keys evaluated by cubic Hermite segments.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public AnimationCurve() { }

        public Keyframe[] keys
        {
            get { return m_Curve.ToArray(); }
            set { m_Curve = new List<Keyframe>(value ?? new Keyframe[0]); m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); }
        }
        public int length => m_Curve.Count;
        public Keyframe this[int index] => m_Curve[index];

        /// <summary>Adds a key and returns its index, or -1 when a key already sits at that time.</summary>
        public int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Count && m_Curve[i].time < key.time) i++;
            if (i < m_Curve.Count && m_Curve[i].time == key.time) return -1;
            m_Curve.Insert(i, key);
            return i;
        }
        /// <summary>
        /// In this stub the new key keeps zero in and out tangents, so the curve is flat at that
        /// key; Unity's AddKey(time, value) computes smooth tangents for the key it adds.
        /// </summary>
        public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));

        /// <summary>Value at time; clamped to the end keys outside the curve.</summary>
        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0) return 0f;
            // Outside the keys this stub always holds the first or last value; Unity instead
            // follows the curve's preWrapMode and postWrapMode, which can loop or ping-pong, so
            // curves that set those evaluate differently here.
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            if (time >= m_Curve[n - 1].time) return m_Curve[n - 1].value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe k0 = m_Curve[i - 1], k1 = m_Curve[i];
            float dt = k1.time - k0.time;
            if (dt <= 0f || float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
            float t = (time - k0.time) / dt, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * k0.outTangent * dt
                 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * k1.inTangent * dt;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            // When timeStart equals timeEnd this stub still builds two keys with zero slope, while
            // Unity returns a curve holding only the start key in that case.
            float s = timeEnd == timeStart ? 0f : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, s), new Keyframe(timeEnd, valueEnd, s, 0f));
        }
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve Constant(float timeStart, float timeEnd, float value) =>
            new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
    }
}
