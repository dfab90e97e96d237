// Stand-in for Unity's AnimationCurve and Keyframe: linear between keys.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time;
		public float value;

		public Keyframe(float time, float value)
		{
			this.time = time;
			this.value = value;
		}
	}

	public class AnimationCurve
	{
		readonly List<Keyframe> list = new List<Keyframe>();

		public Keyframe[] keys { get { return list.ToArray(); } }
		public int length { get { return list.Count; } }

		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < list.Count && list[i].time < time)
				i++;
			list.Insert(i, new Keyframe(time, value));
			return i;
		}

		/// <summary>
		/// Linear between neighbouring keys, where Unity's curve follows the keys' tangents, so
		/// values between keys can differ.
		/// </summary>
		public float Evaluate(float time)
		{
			if (list.Count == 0)
				return 0f;
			if (time <= list[0].time)
				return list[0].value;
			for (int i = 1; i < list.Count; i++)
				if (time <= list[i].time)
				{
					float span = list[i].time - list[i - 1].time;
					float t = span <= 0f ? 1f : (time - list[i - 1].time) / span;
					return list[i - 1].value + (list[i].value - list[i - 1].value) * t;
				}
			return list[list.Count - 1].value;
		}
	}
}
