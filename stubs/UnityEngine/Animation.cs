// Stand-in for the Unity engine's legacy Animation and audio: clips kept by name (any name plays, one second
// long unless a prefab file gives its length; asking for a clip that was never added or played gives null), states that advance each frame and stop at their end
// unless they loop; audio sources that keep what they play. Nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		internal Animation m_animation;
		internal bool m_playing;
		internal float m_length;
		public string name { get; internal set; }
		public float speed = 1f, time, weight = 1f;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public bool enabled { get { return m_playing; } set { m_playing = value; } }
		public float length { get { return m_length; } }
		public AnimationClip clip { get { return new AnimationClip { name = name, length = m_length, wrapMode = wrapMode }; } }
		public static implicit operator bool(AnimationState s) { return s != null; }
	}

	public class Animation : Behaviour, IEnumerable
	{
		internal Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
		readonly List<string> m_queue = new List<string>();
		public WrapMode wrapMode;
		public AnimationClip clip;

		internal void AddClip(string name, float length) { State(name).m_length = length; }
		public void AddClip(AnimationClip clip, string newName) { AddClip(newName, clip ? clip.length : 1f); }
		AnimationState State(string name)
		{
			AnimationState s;
			if (!m_states.TryGetValue(name, out s)) m_states[name] = s = new AnimationState { m_animation = this, name = name, m_length = 1f };
			return s;
		}
		// a clip the object's file doesn't hold is null, as in Unity; on a placeholder (missing art) any clip is there
		public AnimationState this[string name] { get { AnimationState s; return m_states.TryGetValue(name, out s) || !gameObject.m_placeholder ? s : State(name); } }
		public IEnumerator GetEnumerator() { return m_states.Values.ToList().GetEnumerator(); }

		public bool isPlaying { get { return m_states.Values.Any(s => s.m_playing); } }
		public bool IsPlaying(string name) { AnimationState s; return m_states.TryGetValue(name, out s) && s.m_playing; }

		public bool Play() { return clip ? Play(clip.name) : Play(m_states.Keys.FirstOrDefault() ?? "default"); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = State(name);
			foreach (AnimationState o in m_states.Values)
				if (o != s && (mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_playing = false; o.time = 0f; }
			s.m_playing = true;
			s.time = 0f;
			m_queue.Clear();
			// Play always reports success here, even for a name that was never added, which it
			// creates on the spot; Unity returns false when the named clip does not exist.
			return true;
		}
		/// <summary>
		/// All three CrossFade overloads switch at once and ignore fadeLength; Unity fades the
		/// weights over that time.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name, mode); }
		/// <summary>
		/// The Blend overloads only start the state and ignore targetWeight and fadeLength; Unity
		/// fades the state's weight toward the target.
		/// </summary>
		public void Blend(string name) { State(name).m_playing = true; }
		public void Blend(string name, float targetWeight) { Blend(name); }
		public void Blend(string name, float targetWeight, float fadeLength) { Blend(name); }
		public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string name, QueueMode mode)
		{
			if (mode == QueueMode.PlayNow || !isPlaying) Play(name);
			else m_queue.Add(name);
			return State(name);
		}
		public void Stop() { foreach (AnimationState s in m_states.Values) { s.m_playing = false; s.time = 0f; } m_queue.Clear(); }
		public void Stop(string name) { AnimationState s; if (m_states.TryGetValue(name, out s)) { s.m_playing = false; s.time = 0f; } }

		internal override bool Ticks { get { return true; } }
		internal override void Tick()
		{
			if (!m_enabled) return;
			foreach (AnimationState s in m_states.Values.ToArray())
			{
				if (!s.m_playing) continue;
				s.time += Time.deltaTime * s.speed;
				WrapMode mode = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (s.time >= s.m_length && (mode == WrapMode.Default || mode == WrapMode.Once)) { s.m_playing = false; s.time = 0f; }
				else if (s.time >= s.m_length && mode == WrapMode.ClampForever) s.time = s.m_length;
				else if (s.time >= s.m_length && s.m_length > 0f) s.time %= s.m_length;
			}
			if (m_queue.Count > 0 && !isPlaying) { string next = m_queue[0]; m_queue.RemoveAt(0); State(next).m_playing = true; State(next).time = 0f; }
		}
		internal override void OnCloned()
		{
			Dictionary<string, AnimationState> states = m_states;
			m_states = new Dictionary<string, AnimationState>();
			foreach (AnimationState s in states.Values) State(s.name).m_length = s.m_length;
		}
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool loop;
		internal float m_endTime = -1f;
		/// <summary>Every clip this source was asked to play (nothing is heard).</summary>
		public readonly List<AudioClip> Played = new List<AudioClip>();
		public bool isPlaying { get { return m_endTime >= 0f && (loop || Time.time < m_endTime); } }
		public void Play() { if (clip) { Played.Add(clip); m_endTime = Time.time + clip.length; } }
		public void Stop() { m_endTime = -1f; }
		/// <summary>
		/// Pause forgets the playback position just as Stop does, unlike Unity, which keeps the
		/// position so playback can resume where it left off.
		/// </summary>
		public void Pause() { m_endTime = -1f; }
		public void PlayOneShot(AudioClip c) { if (c) Played.Add(c); }
		public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
	}

	public static class AudioListener
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
