// Stand-in for Unity's ParticleSystem: it holds its settings and whether it plays; no particle is emitted or drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Playing starts at Play (or when the object becomes active, with playOnAwake) and ends at Stop or Pause, or once duration
	/// has passed (Time.time) for a system that does not loop. Simulate advances the time and leaves the system paused, as in Unity.
	/// </summary>
	public class ParticleSystem : Component
	{
		enum State { Stopped, Playing, Paused }
		State state;
		float baseTime, startStamp;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public Color startColor { get; set; } = Color.white;

		float Elapsed { get { return baseTime + (state == State.Playing ? Time.time - startStamp : 0f); } }
		void Settle()
		{
			if (state == State.Playing && !loop && Elapsed >= duration) { state = State.Stopped; baseTime = 0f; }
		}

		public bool isPlaying { get { Settle(); return state == State.Playing; } }

		ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren && gameObject != null ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (var p in Targets(withChildren)) p.PlaySelf(); }
		void PlaySelf()
		{
			Settle();
			if (state == State.Playing) return;
			if (state == State.Stopped) baseTime = 0f;
			startStamp = Time.time;
			state = State.Playing;
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var p in Targets(withChildren)) { p.state = State.Stopped; p.baseTime = 0f; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (var p in Targets(withChildren))
			{
				p.Settle();
				if (p.state != State.Playing) continue;
				p.baseTime = p.Elapsed;
				p.state = State.Paused;
			}
		}
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (var p in Targets(withChildren))
			{
				p.Settle();
				float from = restart ? 0f : p.Elapsed;
				p.baseTime = from + t;
				p.state = State.Paused;
				if (!p.loop && p.baseTime >= p.duration) { p.baseTime = 0f; p.state = State.Stopped; }
			}
		}

		internal override void OnActivated() { if (playOnAwake) PlaySelf(); }
		internal override void OnDeactivated() { state = State.Stopped; baseTime = 0f; }
	}
}
