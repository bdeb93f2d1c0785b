// Engine stand-in: AnimationCurve evaluated as a cubic Hermite spline over its keys, clamped at the ends.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }

        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

        /// <summary>
        /// Gives back the stored array itself, so edits to its elements change the curve; Unity's
        /// getter returns a copy that must be assigned back.
        /// </summary>
        public Keyframe[] keys { get; set; }

        public float Evaluate(float time)
        {
            var k = keys ?? new Keyframe[0];
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            for (int i = 1; i < k.Length; i++)
            {
                if (time > k[i].time) continue;
                Keyframe a = k[i - 1], b = k[i];
                var dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                var u = (time - a.time) / dt;
                float u2 = u * u, u3 = u2 * u;
                return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * a.outTangent * dt
                    + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * b.inTangent * dt;
            }
            return k[k.Length - 1].value;
        }
    }
}
