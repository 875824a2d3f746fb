// Stand-in for Unity's Animator and legacy Animation: they hold the state played, its parameters and the time spent in it, and raise the clip events and state behaviours a controller declares; no curve is evaluated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	/// <summary>
	/// A controller. Controller assets are not shipped, so the scene content declares what one holds: its states, the first the default, each with its clip
	/// (named as the state), the behaviours on it and the state an exit-time transition leads to once its clip has played.
	/// </summary>
	public class RuntimeAnimatorController : Object
	{
		public class State { public AnimationClip clip; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); public string next; }
		public readonly List<State> states = new List<State>();
	}

	public class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
	}

	public class AnimationClip : Object
	{
		/// <summary>Settable here, since clip data is not shipped.</summary>
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		internal float time;
		internal float stateLength;
		/// <summary>Matches the state's name, or a path ending in it ("Layer.State").</summary>
		public bool IsName(string name)
		{
			if (stateName == null || name == null) return false;
			return name == stateName || name.EndsWith("." + stateName);
		}
		public float normalizedTime { get { return stateLength > 0f ? time / stateLength : 0f; } }
		public float length { get { return stateLength; } }
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	/// <summary>
	/// The state is what Play or CrossFade last named (per layer), else the controller's default; its time runs each frame while the component is enabled and active,
	/// by Time.deltaTime (or unscaled time) times speed. A state the controller declares lasts its clip's length, sends each of the clip's events to the object
	/// as its time passes, calls its behaviours' OnStateEnter when entered and moves on to its next state at the end; any other state lasts DefaultStateLength seconds.
	/// Parameters are stored and read back. Deactivating the object restarts the state (a declared controller from its default) and clears the parameters, as in Unity.
	/// </summary>
	public class Animator : Behaviour
	{
		/// <summary>How long a state lasts, in seconds, since the controller's clips are not here.</summary>
		public static float DefaultStateLength = 1f;

		class Layer { public string state; public float time; public bool entered; }
		Dictionary<int, Layer> layers = new Dictionary<int, Layer>();
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		bool stopped;

		public float speed { get; set; } = 1f;
		public AnimatorUpdateMode updateMode { get; set; }
		RuntimeAnimatorController controller;
		/// <summary>A new controller starts again from its default state.</summary>
		public RuntimeAnimatorController runtimeAnimatorController { get { return controller; } set { if (controller != value) layers.Clear(); controller = value; } }

		RuntimeAnimatorController.State Declared(string state) { return controller == null ? null : controller.states.FirstOrDefault(s => s.clip.name == state); }
		float Length(string state) { var s = Declared(state); return s != null ? s.clip.length : DefaultStateLength; }

		Layer GetLayer(int index)
		{
			if (index < 0) index = 0;
			if (!layers.TryGetValue(index, out var l)) layers[index] = l = new Layer();
			return l;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (stateName == null) return;
			var l = GetLayer(layer);
			string shortName = stateName.Substring(stateName.LastIndexOf('.') + 1);
			if (float.IsNegativeInfinity(normalizedTime)) { if (l.state != shortName) { l.time = 0f; l.entered = false; } }
			else { l.time = normalizedTime * Length(shortName); l.entered = false; }
			l.state = shortName;
			stopped = false;
		}
		/// <summary>States are known here by name only, so a hash names the layer's current state (Unity's meaning of hash 0), whose time is set.</summary>
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			var l = GetLayer(layer);
			if (!float.IsNegativeInfinity(normalizedTime)) l.time = normalizedTime * Length(l.state);
			stopped = false;
		}
		public void CrossFade(string stateName, float transitionDuration) { CrossFade(stateName, transitionDuration, -1, float.NegativeInfinity); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { CrossFade(stateName, transitionDuration, layer, float.NegativeInfinity); }
		public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime)
		{
			Play(stateName, layer, normalizedTime);
		}
		public void Stop() { stopped = true; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			var l = GetLayer(layerIndex);
			return new AnimatorStateInfo { stateName = l.state, time = l.time, stateLength = Length(l.state) };
		}

		T GetParam<T>(string name) { return parameters.TryGetValue(name, out var v) && v is T t ? t : default(T); }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { return GetParam<float>(name); }

		// Called by the frame loop while the component is enabled and active.
		void Update()
		{
			if (stopped) return;
			float dt = (updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * speed;
			if (controller != null && controller.states.Count > 0 && GetLayer(0).state == null) GetLayer(0).state = controller.states[0].clip.name;
			foreach (var p in layers.ToList())
			{
				var l = p.Value;
				if (l.state == null) continue;
				var s = Declared(l.state);
				if (!l.entered)
				{
					l.entered = true;
					if (s != null) foreach (var b in s.behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(p.Key), p.Key);
				}
				float from = l.time;
				l.time += dt;
				if (s == null) continue;
				foreach (var e in s.clip.events) if (from <= e.time && e.time < l.time) gameObject.SendMessage(e.functionName);
				if (s.next != null && l.time >= s.clip.length) { l.state = s.next; l.time -= s.clip.length; l.entered = false; }
			}
		}

		internal override void OnDisabled()
		{
			if (gameObject.activeInHierarchy) return;
			foreach (var l in layers.Values) { l.time = 0f; l.entered = false; if (controller != null && controller.states.Count > 0) l.state = null; }
			parameters.Clear();
		}

		internal override Component CloneComponent()
		{
			var c = (Animator)base.CloneComponent();
			c.layers = layers.ToDictionary(p => p.Key, p => new Layer { state = p.Value.state, time = p.Value.time, entered = p.Value.entered });
			c.parameters = new Dictionary<string, object>(parameters);
			return c;
		}
	}

	public class AnimationState
	{
		internal bool playing;
		internal AnimationState() { }
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public float weight { get; set; }
		public bool enabled { get { return playing; } set { playing = value; } }
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : Animator.DefaultStateLength; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}
	}

	/// <summary>Legacy animation: clips are states that play for their length (or loop) as the frame loop runs; nothing is evaluated.</summary>
	public class Animation : Behaviour
	{
		List<AnimationState> states = new List<AnimationState>();
		List<string> queue = new List<string>();

		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		/// <summary>The state of the clip of that name; made on demand, since clips set in a prefab are not shipped.</summary>
		public AnimationState this[string name]
		{
			get
			{
				if (name == null) return null;
				var s = states.FirstOrDefault(x => x.name == name);
				if (s == null) states.Add(s = new AnimationState { name = name, wrapMode = wrapMode });
				return s;
			}
		}

		public bool isPlaying { get { return states.Any(s => s.playing); } }
		public bool IsPlaying(string name) { return states.Any(s => s.name == name && s.playing); }

		public bool Play()
		{
			if (clip == null) return false;
			var s = this[clip.name];
			if (s.clip == null) s.clip = clip;
			return Play(clip.name);
		}
		public bool Play(string animation)
		{
			var s = this[animation];
			foreach (var o in states) if (o != s) { o.playing = false; o.time = 0f; }
			s.playing = true;
			s.weight = 1f;
			queue.Clear();
			return true;
		}
		/// <summary>Plays once what plays now has ended.</summary>
		public AnimationState PlayQueued(string animation)
		{
			var s = this[animation];
			if (!isPlaying) { Play(animation); return s; }
			queue.Add(animation);
			return s;
		}
		public void Stop() { foreach (var s in states) { s.playing = false; s.time = 0f; } queue.Clear(); }

		// Called by the frame loop: the default clip plays when the component comes on, as in Unity.
		void OnEnable() { if (playAutomatically) Play(); }

		// Called by the frame loop while the component is enabled and active.
		void Update()
		{
			bool ended = false;
			foreach (var s in states.ToList())
			{
				if (!s.playing) continue;
				s.time += Time.deltaTime * s.speed;
				var wrap = s.wrapMode == WrapMode.Default ? wrapMode : s.wrapMode;
				if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong || wrap == WrapMode.ClampForever) continue;
				if (s.time >= s.length) { s.playing = false; s.time = 0f; ended = true; }
			}
			if (ended && !isPlaying && queue.Count > 0)
			{
				var next = queue[0];
				queue.RemoveAt(0);
				var rest = queue.ToList();
				Play(next);
				queue.AddRange(rest);
			}
		}

		internal override Component CloneComponent()
		{
			var c = (Animation)base.CloneComponent();
			c.states = states.Select(s => new AnimationState { name = s.name, clip = s.clip, speed = s.speed, wrapMode = s.wrapMode }).ToList();
			c.queue = new List<string>();
			return c;
		}
	}
}
