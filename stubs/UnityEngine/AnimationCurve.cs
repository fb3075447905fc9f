// Stand-in for UnityEngine.AnimationCurve and Keyframe: Hermite evaluation between keys, clamped outside.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) : this(time, value, 0, 0) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		public Keyframe[] keys = new Keyframe[0];
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (p, q) => p.time.CompareTo(q.time)); }

		public float Evaluate(float t)
		{
			int n = keys.Length;
			if (n == 0) return 0;
			if (t <= keys[0].time) return keys[0].value;
			if (t >= keys[n - 1].time) return keys[n - 1].value;
			int i = 1;
			while (keys[i].time < t) i++;
			Keyframe k0 = keys[i - 1], k1 = keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0) return k1.value;
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent)) return k0.value;
			float s = (t - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2 * s3 - 3 * s2 + 1) * k0.value + (s3 - 2 * s2 + s) * k0.outTangent * dt
				+ (s3 - s2) * k1.inTangent * dt + (-2 * s3 + 3 * s2) * k1.value;
		}

		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			// With equal times this stub keeps both keys, so times after them give v1; Unity's
			// Linear keeps only the first key, so it gives v0 there.
			float d = t1 == t0 ? 0 : (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, 0, d), new Keyframe(t1, v1, d, 0));
		}
	}
}
