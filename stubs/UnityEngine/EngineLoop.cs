// Stand-in for Unity's player loop: the frame loop that the host and the tests drive (Start, Update, LateUpdate, coroutines, Invoke, deferred Destroy, scene loads, contacts of overlapping colliders) and calls by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Static lists hold the registered behaviours, running coroutines, pending invokes, timed and
	/// queued destroys and end-of-frame actions. Each Frame advances Time, then runs Start once for
	/// each live behaviour, then FixedUpdate, overlap contacts, Update, due invokes, coroutines,
	/// LateUpdate, coroutines waiting on WaitForEndOfFrame, due destroys and the queued actions, in
	/// that order. A Coroutine keeps a stack of nested enumerators, and Step drives that stack
	/// until something is yielded to wait on. Reset empties every list and destroys all objects, so
	/// each test starts fresh.
	/// </summary>
	public class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object waitingOn;
		internal float waitUntil;
		internal bool realtime;
		internal bool done;
		internal string methodName;
		internal Coroutine() { }
	}

	public static class EngineLoop
	{
		public const float DefaultDeltaTime = 1f / 60f;
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> delayedDestroys = new List<KeyValuePair<Object, float>>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<Action> endOfFrame = new List<Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Exceptions thrown by the program's own code during a frame (Unity logs them and goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();
		/// <summary>Lines the engine reports (scene loads, exceptions); the host prints them.</summary>
		public static event Action<string> Log;

		class InvokeEntry { public MonoBehaviour target; public string method; public float at; public float rate; }

		internal static void Report(string line) { Log?.Invoke(line); }
		internal static void ReportException(Exception e, string where)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Exceptions.Add(e);
			string frame = (e.StackTrace ?? "").Split('\n')[0].Trim();
			Report("exception in " + where + ": " + e.GetType().FullName + ": " + e.Message + (frame.Length > 0 ? " " + frame : ""));
		}

		internal static void Register(Behaviour b) { behaviours.Add(b); }

		static MethodInfo FindMethod(Type type, string name, int maxArgs)
		{
			var key = (type, name + "/" + maxArgs);
			if (methodCache.TryGetValue(key, out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= maxArgs && !mi.IsGenericMethodDefinition)
					{
						if (m == null || mi.GetParameters().Length > m.GetParameters().Length) m = mi;
					}
			methodCache[key] = m;
			return m;
		}

		internal static void CallLifecycle(Object target, string name)
		{
			var m = FindMethod(target.GetType(), name, 0);
			if (m == null) return;
			try
			{
				var r = m.Invoke(target, null);
				if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
			}
			catch (Exception e) { ReportException(e, target.GetType().Name + "." + name); }
		}

		/// <summary>Calls a method by name with no or one argument, as SendMessage, Invoke and StartCoroutine(string) do.</summary>
		internal static object CallByName(object target, string name, object arg)
		{
			var m = FindMethod(target.GetType(), name, 1);
			if (m == null) return null;
			var ps = m.GetParameters();
			try { return m.Invoke(target, ps.Length == 0 ? null : new[] { arg }); }
			catch (Exception e) { ReportException(e, target.GetType().Name + "." + name); return null; }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var co = new Coroutine { owner = owner, root = routine };
			if (routine == null) { co.done = true; return co; }
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(c => c.owner == (object)owner && which(c)).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static bool Waiting(Coroutine co)
		{
			var w = co.waitingOn;
			if (w == null) return false;
			if (w is WaitForSeconds || w is WaitForSecondsRealtime)
				return (co.realtime ? Time.unscaledTime : Time.time) < co.waitUntil;
			if (w is Coroutine c) return !c.done;
			if (w is AsyncOperation op) return !op.isDone;
			return false;
		}

		static void Step(Coroutine co)
		{
			while (!co.done)
			{
				if (ReferenceEquals(co.owner, null) == false && co.owner.destroyed) { co.done = true; break; }
				var top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e)
				{
					ReportException(e, "coroutine of " + co.owner?.GetType().Name);
					co.done = true;
					break;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; break; }
					continue;
				}
				var y = top.Current;
				co.waitingOn = y;
				if (y is WaitForSeconds ws) { co.realtime = false; co.waitUntil = Time.time + ws.seconds; }
				else if (y is WaitForSecondsRealtime wr) { co.realtime = true; co.waitUntil = Time.unscaledTime + wr.seconds; }
				else if (y is IEnumerator inner && !(y is CustomYieldInstruction))
				{
					co.stack.Push(inner);
					co.waitingOn = null;
					continue;
				}
				else if (y is CustomYieldInstruction cy)
				{
					if (!cy.keepWaiting) continue;
					co.stack.Push(cy);
					co.waitingOn = null;
				}
				return;
			}
			coroutines.Remove(co);
		}

		internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + Math.Max(0f, time), rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method)
		{
			invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
		}
		internal static bool IsInvoking(MonoBehaviour target, string method)
		{
			return invokes.Any(i => i.target == (object)target && (method == null || i.method == method));
		}

		internal static void QueueDestroy(Object o)
		{
			if (o.destroyPending) return;
			o.destroyPending = true;
			destroyQueue.Add(o);
		}
		internal static void AddDelayedDestroy(Object o, float t) { delayedDestroys.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }
		internal static void AtEndOfFrame(Action a) { endOfFrame.Add(a); }

		static bool Live(Behaviour b)
		{
			return !b.destroyed && b.gameObject != null && !b.gameObject.destroyed && b.isActiveAndEnabled;
		}

		/// <summary>Runs one frame: time advances by deltaTime (scaled by Time.timeScale).</summary>
		public static void Frame(float deltaTime = DefaultDeltaTime)
		{
			Time.Advance(deltaTime);
			behaviours.RemoveAll(b => b.destroyed);
			var list = behaviours.ToList();
			foreach (var b in list)
			{
				if (!Live(b) || b.startCalled) continue;
				b.startCalled = true;
				CallLifecycle(b, "Start");
			}
			// FixedUpdate runs exactly once per Frame here, even when Time.timeScale is 0. Unity
			// runs it on its own fixed step, zero or more times per frame, and not at all while
			// time is stopped.
			foreach (var b in list) if (Live(b) && b.startCalled) CallLifecycle(b, "FixedUpdate");
			if (Time.timeScale > 0f) Contacts();
			foreach (var b in list) if (Live(b) && b.startCalled) CallLifecycle(b, "Update");
			foreach (var inv in invokes.ToList())
			{
				if (inv.at > Time.time || !invokes.Contains(inv)) continue;
				if (inv.target.destroyed) { invokes.Remove(inv); continue; }
				if (inv.rate > 0f) inv.at += inv.rate; else invokes.Remove(inv);
				if (inv.target.gameObject.activeInHierarchy || inv.rate <= 0f) CallByName(inv.target, inv.method, null);
			}
			foreach (var co in coroutines.ToList())
			{
				if (co.done || !coroutines.Contains(co) || co.waitingOn is WaitForEndOfFrame) continue;
				// A coroutine whose owner's object is inactive is only skipped here, and it
				// resumes once the object is active again. In Unity, deactivating the object stops
				// its coroutines for good.
				if (co.owner != null && !co.owner.gameObject.activeInHierarchy) continue;
				if (Waiting(co)) continue;
				Step(co);
			}
			foreach (var b in list) if (Live(b) && b.startCalled) CallLifecycle(b, "LateUpdate");
			foreach (var co in coroutines.ToList())
				if (!co.done && co.waitingOn is WaitForEndOfFrame) Step(co);
			foreach (var d in delayedDestroys.ToList())
				if (d.Value <= Time.time) { delayedDestroys.Remove(d); QueueDestroy(d.Key); }
			FlushDestroys();
			var actions = endOfFrame.ToList();
			endOfFrame.Clear();
			foreach (var a in actions) a();
		}

		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		/// <summary>
		/// As the physics step after FixedUpdate reports contacts: each pair of enabled colliders whose shapes overlap, one of them on a Rigidbody
		/// (not the same one), gets OnTriggerEnter/Stay/Exit(other collider) when either is a trigger, else OnCollisionEnter/Stay/Exit(collision),
		/// sent to the collider's object and its body's. Nothing is moved.
		/// </summary>
		static void Contacts()
		{
			var colliders = GameObject.All.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>()).Where(c => !c.destroyed && c.enabled).ToList();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == rb) continue;
					// The nearest points of the two convex cores, by projecting from one onto the other in turn.
					Vector3 pb = b.Core(a.transform.position), pa = a.Core(pb);
					for (int k = 0; k < 12; k++) { pb = b.Core(pa); pa = a.Core(pb); }
					if ((pa - pb).magnitude > a.Radius + b.Radius + 1e-4f) continue;
					var pair = touching.Contains((b, a)) ? (b, a) : (a, b);
					now.Add(pair);
					Contact(a, b, pa, pb, touching.Contains(pair) ? "Stay" : "Enter");
				}
			foreach (var p in touching)
				if (!now.Contains(p) && !p.Item1.destroyed && !p.Item2.destroyed) Contact(p.Item1, p.Item2, p.Item1.transform.position, p.Item2.transform.position, "Exit");
			touching = now;
		}

		static void Contact(Collider a, Collider b, Vector3 pa, Vector3 pb, string phase)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			var normal = (pa - pb).sqrMagnitude > 1e-8f ? (pa - pb).normalized : Vector3.up;
			var point = pb + normal * b.Radius;
			foreach (var (self, other, n) in new[] { (a, b, normal), (b, a, -normal) })
			{
				object arg = trigger ? (object)other : new Collision(other, new ContactPoint(point, n, self, other));
				string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
				self.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
				var body = self.attachedRigidbody;
				if (body != null && body.gameObject != self.gameObject) body.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			}
		}

		internal static void FlushDestroys()
		{
			while (destroyQueue.Count > 0)
			{
				var q = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (var o in q) if (!o.destroyed) o.DestroyNow();
			}
		}

		public static void RunFrames(int count, float deltaTime = DefaultDeltaTime)
		{
			for (int i = 0; i < count; i++) Frame(deltaTime);
		}

		/// <summary>Runs frames until the condition holds; false when maxFrames ran out first.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000, float deltaTime = DefaultDeltaTime)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Frame(deltaTime);
			}
			return condition();
		}

		/// <summary>Destroys every object and forgets all state: a fresh player, for the next test.</summary>
		public static void Reset()
		{
			foreach (var go in GameObject.All.ToList()) if (go.transform.parent == null) go.DestroyNow();
			GameObject.All.Clear();
			behaviours.Clear(); coroutines.Clear(); invokes.Clear(); delayedDestroys.Clear(); destroyQueue.Clear(); endOfFrame.Clear(); touching.Clear();
			Exceptions.Clear();
			Resources.Shipped.Clear();
			AssetBundle.Shipped.Clear();
			Time.Reset();
			SceneManagement.SceneManager.ResetScenes();
		}
	}
}
