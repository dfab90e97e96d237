// Stand-in for Unity's Animation: clips by name, what plays and for how long on simulated time; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AnimationClip : Object
	{
		public float length = 1f;
		public bool loop;
	}

	public class AnimationState : Object
	{
		public float speed = 1f;
		public float weight;
		public int layer;
		public bool enabled;
		public AnimationClip clip;
		internal float startTime;
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationState current;
		public AnimationClip clip;
		public bool playAutomatically = true;
		public bool animatePhysics;

		public AnimationState this[string name]
		{
			get
			{
				AnimationState s;
				return name != null && states.TryGetValue(name, out s) ? s : null;
			}
		}

		public void AddClip(AnimationClip newClip, string newName)
		{
			AnimationState s = new AnimationState { name = newName, clip = newClip ?? new AnimationClip { name = newName } };
			states[newName] = s;
			if (clip == null)
				clip = s.clip;
		}

		/// <summary>The name of the clip playing now, or null.</summary>
		public string playing { get { return isPlaying ? current.name : null; } }

		public bool isPlaying
		{
			get { return current != null && (current.clip.loop || Time.time - current.startTime < current.clip.length / System.Math.Max(current.speed, 0.001f)); }
		}

		public bool Play()
		{
			return clip != null && Play(clip.name);
		}

		public bool Play(string name)
		{
			AnimationState s = this[name];
			if (s == null)
				return false;
			foreach (AnimationState other in states.Values)
				other.enabled = other == s;
			s.enabled = true;
			s.weight = 1f;
			s.startTime = Time.time;
			current = s;
			return true;
		}

		/// <summary>
		/// Ignores fadeLength and mode and switches at once, where Unity fades between the clips
		/// over fadeLength seconds.
		/// </summary>
		public void CrossFade(string name, float fadeLength, PlayMode mode)
		{
			Play(name);
		}

		public void CrossFade(string name)
		{
			Play(name);
		}

		public void Blend(string name)
		{
			AnimationState s = this[name];
			if (s != null)
			{
				s.enabled = true;
				if (current == null)
				{
					s.startTime = Time.time;
					current = s;
				}
			}
		}

		/// <summary>
		/// Forgets only the current state and leaves every enabled flag set, where Unity's Stop
		/// disables and rewinds all states.
		/// </summary>
		public void Stop()
		{
			current = null;
		}
	}
}
