// Stand-in for Unity (UnityEngine): Animator and legacy Animation; they keep parameters and states, and states advance with Time (a blank clip lasts 1 s).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public struct AnimatorStateInfo
	{
		internal int hash; internal float time;
		public int fullPathHash => hash;
		public float normalizedTime => time;
	}

	public class AnimationClip : Object
	{
		public float length { get; internal set; } = 1f;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		readonly Dictionary<int, AnimatorStateInfo> layers = new Dictionary<int, AnimatorStateInfo>();
		int lastHash;
		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }

		void Enter(string state, int layer, float t = 0f)
		{
			// The hash here is string.GetHashCode of the bare state name, unlike Unity's
			// Animator.StringToHash, so it never matches hashes made with StringToHash.
			var s = new AnimatorStateInfo { hash = lastHash = state.GetHashCode(), time = float.IsInfinity(t) ? 0f : t };
			if (layer >= 0) { layers[layer] = s; return; }
			foreach (var k in layers.Keys.ToList()) layers[k] = s;
		}
		void Set(string name, object v)
		{
			if (parameters.TryGetValue(name, out var old) && Equals(old, v)) return;
			parameters[name] = v;
			Enter(name + "=" + v, -1);
		}
		T Get<T>(string name) => parameters.TryGetValue(name, out var v) ? (T)v : default(T);

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateName, layer, normalizedTime); }
		/// <summary>
		/// transitionDuration is ignored and the state switches at once, where Unity blends over
		/// that time.
		/// </summary>
		public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Enter(stateName, layer, normalizedTime); }
		public void SetTrigger(string name) { parameters[name] = true; Enter(name, -1); }
		public void SetBool(string name, bool value) { Set(name, value); }
		public bool GetBool(string name) => Get<bool>(name);
		public void SetInteger(string name, int value) { Set(name, value); }
		public int GetInteger(string name) => Get<int>(name);
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) => Get<float>(name);
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			if (!layers.TryGetValue(layerIndex, out var s)) layers[layerIndex] = s = new AnimatorStateInfo { hash = lastHash };
			return s;
		}

		void Update()
		{
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			foreach (var k in layers.Keys.ToList()) { var s = layers[k]; s.time += dt; layers[k] = s; }
		}
	}

	public sealed class AnimationState
	{
		internal bool playing;
		public AnimationClip clip { get; internal set; }
		public string name { get; internal set; }
		public float speed { get; set; } = 1f;
		public float time { get; set; }
		public float length => clip != null ? clip.length : 0f;
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip { get; set; }
		public bool animatePhysics { get; set; }
		public AnimationState this[string name] => states.FirstOrDefault(s => s.name == name);
		public bool isPlaying => states.Any(s => s.playing);
		public bool IsPlaying(string name) => this[name]?.playing ?? false;
		public int GetClipCount() => states.Count;
		public AnimationClip GetClip(string name) => this[name]?.clip;
		public void AddClip(AnimationClip clip, string newName)
		{
			var s = this[newName];
			if (s == null) states.Add(s = new AnimationState { name = newName });
			s.clip = clip;
		}
		public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }
		public void RemoveClip(AnimationClip clip) { states.RemoveAll(s => s.clip == clip); }
		public bool Play() => clip != null && Play(clip.name);
		public bool Play(string animation)
		{
			var s = this[animation];
			if (s == null && clip != null && clip.name == animation) AddClip(clip, animation);
			s = this[animation];
			if (s == null) return false;
			foreach (var o in states) o.playing = false;
			s.playing = true; s.time = 0f;
			return true;
		}
		/// <summary>
		/// This switches at once like Play, where Unity fades over time.
		/// </summary>
		public void CrossFade(string animation) { Play(animation); }
		public void Stop() { foreach (var s in states) { s.playing = false; s.time = 0f; } }
		public IEnumerator GetEnumerator() => states.ToList().GetEnumerator();

		void Update()
		{
			foreach (var s in states.Where(s => s.playing))
			{
				s.time += Time.deltaTime * s.speed;
				if (s.time >= s.length && s.speed > 0f) { s.playing = false; s.time = s.length; }
			}
		}
	}
}
