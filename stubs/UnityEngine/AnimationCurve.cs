// Stand-in for UnityEngine's AnimationCurve, Keyframe and WrapMode: curves evaluated as Unity does.
using System;

namespace UnityEngine
{
    /// <summary>How a curve continues before its first key and after its last.</summary>
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    /// <summary>One key of a curve: a value at a time, with the slopes into and out of it.</summary>
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] private float m_Time;
        [SerializeField] private float m_Value;
        [SerializeField] private float m_InTangent;
        [SerializeField] private float m_OutTangent;

        /// <summary>A key with flat tangents.</summary>
        public Keyframe(float time, float value)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = 0f;
            m_OutTangent = 0f;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    /// <summary>
    /// A curve through keys: cubic Hermite between neighbouring keys using the left key's out
    /// tangent and the right key's in tangent (an infinite tangent holds the left value);
    /// outside the keys it follows preWrapMode / postWrapMode (clamped by default).
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private Keyframe[] m_Keys = new Keyframe[0];
        [SerializeField] private WrapMode m_PreWrapMode = WrapMode.ClampForever;
        [SerializeField] private WrapMode m_PostWrapMode = WrapMode.ClampForever;

        public AnimationCurve()
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys, in time order; setting copies and sorts them.</summary>
        public Keyframe[] keys
        {
            get => m_Keys == null ? new Keyframe[0] : (Keyframe[])m_Keys.Clone();
            set
            {
                var copy = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(copy, (p, q) => p.time.CompareTo(q.time));
                m_Keys = copy;
            }
        }

        public WrapMode postWrapMode { get => m_PostWrapMode; set => m_PostWrapMode = value; }

        /// <summary>The curve's value at time.</summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = m_Keys;
            if (k == null || k.Length == 0)
            {
                return 0f;
            }
            if (k.Length == 1)
            {
                return k[0].value;
            }
            float first = k[0].time;
            float last = k[k.Length - 1].time;
            float span = last - first;
            if (time < first)
            {
                time = Wrap(time, first, span, m_PreWrapMode);
            }
            else if (time > last)
            {
                time = Wrap(time, first, span, m_PostWrapMode);
            }
            if (time <= first)
            {
                return k[0].value;
            }
            if (time >= last)
            {
                return k[k.Length - 1].value;
            }
            int i = 0;
            while (i < k.Length - 2 && time >= k[i + 1].time)
            {
                i++;
            }
            return Hermite(k[i], k[i + 1], time);
        }

        private static float Wrap(float time, float first, float span, WrapMode mode)
        {
            if (span <= 0f)
            {
                return first;
            }
            switch (mode)
            {
                case WrapMode.Loop:
                    return first + Mathf.Repeat(time - first, span);
                case WrapMode.PingPong:
                    return first + Mathf.PingPong(time - first, span);
                default:
                    return Mathf.Clamp(time, first, first + span);
            }
        }

        private static float Hermite(Keyframe a, Keyframe b, float time)
        {
            float dt = b.time - a.time;
            if (dt <= 0f)
            {
                return b.value;
            }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float t = (time - a.time) / dt;
            float t2 = t * t;
            float t3 = t2 * t;
            float h00 = 2f * t3 - 3f * t2 + 1f;
            float h10 = t3 - 2f * t2 + t;
            float h01 = -2f * t3 + 3f * t2;
            float h11 = t3 - t2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }
    }
}
