// Stand-in for Unity (UnityEngine): ParticleSystem (particles emitted, moved by velocity and aged on the frame loop; nothing drawn) and AudioSource (plays for its clip's length; no sound).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		List<Particle> particles = new List<Particle>();
		static readonly HashSet<ParticleSystem> live = new HashSet<ParticleSystem>();
		static bool subscribed;
		bool playing;
		float elapsed;
		public bool loop { get; set; }
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public int maxParticles { get; set; } = 1000;
		public int particleCount => particles.Count;
		public bool isPlaying { get { Hook(); return playing; } }
		public bool IsAlive() { Hook(); return playing || particles.Count > 0; }

		public void Play() { playing = true; elapsed = 0f; Hook(); }
		public void Stop() { playing = false; }
		/// <summary>
		/// This does the same as Stop, so existing particles keep aging and moving on each tick,
		/// where Unity's Pause freezes them.
		/// </summary>
		public void Pause() { playing = false; }
		public void Clear() { particles = new List<Particle>(); }
		public void Emit(int count)
		{
			for (int i = 0; i < count && particles.Count < maxParticles; i++)
				particles.Add(new Particle { position = transform.position, lifetime = startLifetime, startLifetime = startLifetime });
			Hook();
		}
		public int GetParticles(Particle[] buffer)
		{
			int n = Math.Min(buffer.Length, particles.Count);
			particles.CopyTo(0, buffer, 0, n);
			return n;
		}
		public void SetParticles(Particle[] buffer, int size)
		{
			particles = new List<Particle>();
			for (int i = 0; i < Math.Min(size, Math.Min(buffer.Length, maxParticles)); i++) if (buffer[i].lifetime > 0f) particles.Add(buffer[i]);
		}
		public void Simulate(float t, bool withChildren, bool restart)
		{
			if (restart) { Clear(); elapsed = 0f; }
			Advance(t);
		}

		void Hook()
		{
			if (!subscribed) { subscribed = true; Host.Updated += Tick; }
			if (playing || particles.Count > 0) live.Add(this);
		}
		static void Tick()
		{
			foreach (var ps in new List<ParticleSystem>(live))
			{
				if (ps == null || !ps.playing && ps.particles.Count == 0) live.Remove(ps);
				else if (ps.gameObject.activeInHierarchy) ps.Advance(Time.deltaTime);
			}
		}
		void Advance(float dt)
		{
			if (playing && !loop && (elapsed += dt) >= duration) playing = false;
			for (int i = particles.Count - 1; i >= 0; i--)
			{
				var p = particles[i];
				p.lifetime -= dt;
				if (p.lifetime <= 0f) { particles.RemoveAt(i); continue; }
				p.position += p.velocity * dt;
				particles[i] = p;
			}
		}
	}

	public sealed class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public float time { get; set; }
		public bool isPlaying => playing;
		public void Play() { playing = clip != null; time = 0f; }
		public void Stop() { playing = false; time = 0f; }
		void Update()
		{
			if (!playing) return;
			time += Time.deltaTime;
			if (time >= clip.length) { if (loop) time = 0f; else { playing = false; time = 0f; } }
		}
	}
}
