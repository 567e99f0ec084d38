// Stand-in for the Unity engine (UnityEngine): Animation, AnimationState, AnimationClip. Nothing moves here: an
// animation keeps which clip plays and since when. The art's clips are not here, so a clip asked for by name is
// taken as there, one second long.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AnimationClip : Object
	{
		public float length = 1f;
	}

	public partial class AnimationState
	{
		public AnimationClip clip;
		public float speed = 1f;
		public bool enabled;
		internal float startTime;
	}

	public partial class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		AnimationClip m_Clip;

		public WrapMode wrapMode;
		public bool playAutomatically = true;

		// The default clip, played by Play().
		public AnimationClip clip
		{
			get
			{
				if (m_Clip == null)
					m_Clip = GetClip("Default");
				return m_Clip;
			}
			set { m_Clip = value; }
		}

		AnimationState State(string name)
		{
			foreach (AnimationState s in m_States)
				if (s.clip.name == name)
					return s;
			AnimationClip c = new AnimationClip();
			c.name = name;
			AnimationState state = new AnimationState();
			state.clip = c;
			m_States.Add(state);
			return state;
		}

		public AnimationClip GetClip(string name)
		{
			return State(name).clip;
		}

		public bool Play()
		{
			return Play(clip.name);
		}

		public bool Play(string animation)
		{
			foreach (AnimationState s in m_States)
				s.enabled = false;
			AnimationState state = State(animation);
			state.enabled = true;
			state.startTime = Time.time;
			return true;
		}

		public void Stop()
		{
			foreach (AnimationState s in m_States)
				s.enabled = false;
		}

		public void Rewind()
		{
			foreach (AnimationState s in m_States)
				s.startTime = Time.time;
		}

		// A looping, ping-ponging or clamped-forever clip plays until stopped; another ends after its length.
		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
				{
					if (!s.enabled)
						continue;
					if (wrapMode == WrapMode.Loop || wrapMode == WrapMode.PingPong || wrapMode == WrapMode.ClampForever)
						return true;
					if ((Time.time - s.startTime) * Math.Abs(s.speed) < s.clip.length)
						return true;
				}
				return false;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.GetEnumerator();
		}
	}
}
