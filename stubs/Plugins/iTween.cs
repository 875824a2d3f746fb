// Stand-in for the iTween tweening plug-in: a tween is an iTween component on the target that eases a value over frames and calls its callbacks by method name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	/// <summary>True while the tween plays (after its delay); setting it false holds the tween, true lets it go on.</summary>
	public bool isRunning;
	/// <summary>Set by Pause, cleared by Resume.</summary>
	public bool isPaused;

	// Every tween started and not yet stopped, for Stop() and StopByName(name).
	static readonly List<iTween> tweens = new List<iTween>();

	Hashtable args;
	string type, method, tweenName;
	float time, delay, delayLeft, elapsed;
	EaseType easeType;
	LoopType loopType;
	bool local, ignoreTimeScale, started, stopped, reverse;
	float[] from, to;          // the tweened value as components (value, position, scale, euler angles)
	Vector3[] path;            // MoveTo along points (linear between them)
	Vector3 amount, origin;    // shake and punch
	Quaternion originRot;
	object current;                  // the last value a ValueTo sends to onupdate

	// ---- Starting tweens ----

	public static Hashtable Hash(params object[] args)
	{
		if (args.Length % 2 != 0) throw new ArgumentException("iTween.Hash requires an even number of arguments");
		var h = new Hashtable(args.Length / 2);
		for (int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>Tweens "from" to "to" (float, int, double, Vector2, Vector3, Color, Rect) and sends each step to "onupdate".</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = Clean(args);
		if (!args.Contains("onupdate") || !args.Contains("from") || !args.Contains("to"))
		{
			Console.Error.WriteLine("iTween Error: ValueTo() requires an 'onupdate' callback and 'from' and 'to' values.");
			return;
		}
		object f = args["from"];
		if (!(f is float || f is Vector2 || f is Vector3 || f is Color || f is Rect))
		{
			Console.Error.WriteLine("iTween Error: ValueTo() only tweens floats, ints, Vector2, Vector3, Color and Rect.");
			return;
		}
		if (!args.Contains("easetype")) args["easetype"] = EaseType.linear;
		Launch(target, args, "value", f.GetType().Name.ToLowerInvariant());
	}

	/// <summary>Moves to "position" (Vector3 or Transform), to "x"/"y"/"z", or along "path"; "islocal" uses localPosition.</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "move", "to"); }
	/// <summary>Scales localScale to "scale" (Vector3 or Transform) or to "x"/"y"/"z".</summary>
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "scale", "to"); }
	/// <summary>Rotates to "rotation" (Euler Vector3 or Transform) or to "x"/"y"/"z" degrees, by the shortest way.</summary>
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Clean(args), "rotate", "to"); }
	/// <summary>Shakes the position randomly by up to "amount" (or "x"/"y"/"z"), dying away to the start position.</summary>
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Clean(args), "shake", "position"); }
	/// <summary>Punches the rotation by "amount" (or "x"/"y"/"z") degrees with a decaying swing back to the start.</summary>
	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, Clean(args), "punch", "rotation"); }

	// Keys in lower case; ints and doubles as floats (so a ValueTo over ints sends floats).
	static Hashtable Clean(Hashtable args)
	{
		var h = new Hashtable();
		if (args == null) return h;
		foreach (DictionaryEntry e in args)
		{
			object v = e.Value;
			if (v is int i) v = (float)i;
			else if (v is double d) v = (float)d;
			h[e.Key.ToString().ToLowerInvariant()] = v;
		}
		return h;
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null) return;
		var tw = target.AddComponent<iTween>();
		tw.Init(args, type, method);
	}

	void Init(Hashtable a, string type, string method)
	{
		args = a; this.type = type; this.method = method;
		tweenName = a["name"] as string;
		time = a.Contains("time") ? Convert.ToSingle(a["time"]) : 1f;
		delay = delayLeft = a.Contains("delay") ? Convert.ToSingle(a["delay"]) : 0f;
		easeType = ParseEnum(a["easetype"], EaseType.easeOutExpo);
		loopType = ParseEnum(a["looptype"], LoopType.none);
		local = a["islocal"] is bool b && b;
		ignoreTimeScale = a["ignoretimescale"] is bool it && it;
		tweens.Add(this);
	}

	static T ParseEnum<T>(object v, T fallback) where T : struct
	{
		if (v is T t) return t;
		if (v is string s && Enum.TryParse(s, true, out T parsed)) return parsed;
		return fallback;
	}

	// ---- Running ----

	void Update()
	{
		if (stopped || isPaused) return;
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delayLeft > 0f)
		{
			delayLeft -= dt;
			if (delayLeft > 0f) return;
			dt = -delayLeft;
			delayLeft = 0f;
		}
		if (!started)
		{
			started = true;
			isRunning = true;
			try { Begin(); } catch { Kill(); throw; }
			if (stopped) return;
		}
		if (!isRunning) return;
		elapsed += dt;
		if (time > 0f && elapsed < time)
		{
			float t = elapsed / time;
			Apply(reverse ? 1f - t : t, false);
			Call("onupdate");
			return;
		}
		// The end of a run: the exact end value, then onupdate and oncomplete.
		Apply(reverse ? 0f : 1f, true);
		Call("onupdate");
		if (loopType == LoopType.none) Kill();
		else
		{
			if (loopType == LoopType.pingPong) reverse = !reverse;
			elapsed = 0f;
			delayLeft = delay;
		}
		Call("oncomplete");
	}

	// Reads the start values when the delay is over, as iTween does, and stops an older tween of the same kind.
	void Begin()
	{
		foreach (var other in GetComponents<iTween>())
			if (other != this && !other.stopped && other.started && type != "value" && other.type == type && other.method == method)
				other.Kill();
		Call("onstart");
		Transform tr = transform;
		switch (type)
		{
			case "value":
				from = Components(args["from"]);
				to = Components(args["to"]);
				break;
			case "move":
				Vector3 p = local ? tr.localPosition : tr.position;
				from = Components(p);
				if (args["path"] is IList pts && pts.Count > 0)
				{
					var list = new List<Vector3> { p };
					foreach (object o in pts) list.Add(o is Transform t ? (local ? t.localPosition : t.position) : (Vector3)o);
					path = list.ToArray();
					to = Components(path[path.Length - 1]);
				}
				else to = Target(p, "position", t => local ? t.localPosition : t.position);
				break;
			case "scale":
				from = Components(tr.localScale);
				to = Target(tr.localScale, "scale", t => t.localScale);
				break;
			case "rotate":
				Vector3 e = local ? tr.localEulerAngles : tr.eulerAngles;
				from = Components(e);
				to = Target(e, "rotation", t => local ? t.localEulerAngles : t.eulerAngles);
				for (int i = 0; i < 3; i++) to[i] = from[i] + DeltaAngle(from[i], to[i]);
				break;
			case "shake":
			case "punch":
				amount = args["amount"] is Vector3 v ? v : AxisValues(Vector3.zero);
				origin = local ? tr.localPosition : tr.position;
				originRot = tr.localRotation;
				from = Components(Vector3.zero);
				to = Components(amount);
				break;
		}
		if (args.Contains("speed"))
		{
			float speed = Convert.ToSingle(args["speed"]), dist = 0f;
			if (path != null) for (int i = 1; i < path.Length; i++) dist += Vector3.Distance(path[i - 1], path[i]);
			else for (int i = 0; i < from.Length; i++) dist += (to[i] - from[i]) * (to[i] - from[i]);
			if (path == null) dist = (float)Math.Sqrt(dist);
			time = speed > 0f ? dist / speed : 0f;
		}
	}

	// The target: the Vector3 or Transform under key, else the current value with "x"/"y"/"z" replaced.
	float[] Target(Vector3 current, string key, Func<Transform, Vector3> read)
	{
		object v = args[key];
		if (v is Vector3 vec) return Components(vec);
		if (v is Transform t) return Components(read(t));
		return Components(AxisValues(current));
	}

	Vector3 AxisValues(Vector3 v)
	{
		if (args.Contains("x")) v.x = Convert.ToSingle(args["x"]);
		if (args.Contains("y")) v.y = Convert.ToSingle(args["y"]);
		if (args.Contains("z")) v.z = Convert.ToSingle(args["z"]);
		return v;
	}

	void Apply(float p, bool end)
	{
		Transform tr = transform;
		if (type == "shake")
		{
			float k = end ? 0f : 1f - p;
			var off = new Vector3(UnityEngine.Random.Range(-amount.x * k, amount.x * k), UnityEngine.Random.Range(-amount.y * k, amount.y * k), UnityEngine.Random.Range(-amount.z * k, amount.z * k));
			if (local) tr.localPosition = origin + off; else tr.position = origin + off;
			return;
		}
		if (type == "punch")
		{
			float k = end ? 0f : Punch(p);
			tr.localRotation = originRot * Quaternion.Euler(amount * k);
			return;
		}
		float[] v;
		if (end) v = p >= 1f ? to : from;
		else
		{
			float e = Ease(easeType, p);
			v = new float[from.Length];
			for (int i = 0; i < v.Length; i++) v[i] = from[i] + (to[i] - from[i]) * e;
			if (path != null) { Vector3 q = OnPath(e); v = new[] { q.x, q.y, q.z }; }
		}
		var v3 = v.Length >= 3 ? new Vector3(v[0], v[1], v[2]) : Vector3.zero;
		switch (type)
		{
			case "value": current = Build(method, v); break;
			case "move": if (local) tr.localPosition = v3; else tr.position = v3; break;
			case "scale": tr.localScale = v3; break;
			case "rotate": if (local) tr.localEulerAngles = v3; else tr.eulerAngles = v3; break;
		}
	}

	Vector3 OnPath(float f)
	{
		float total = 0f;
		for (int i = 1; i < path.Length; i++) total += Vector3.Distance(path[i - 1], path[i]);
		float d = Mathf.Clamp01(f) * total;
		for (int i = 1; i < path.Length; i++)
		{
			float len = Vector3.Distance(path[i - 1], path[i]);
			if (d <= len && len > 0f) return Vector3.Lerp(path[i - 1], path[i], d / len);
			d -= len;
		}
		return path[path.Length - 1];
	}

	static float[] Components(object v)
	{
		switch (v)
		{
			case float f: return new[] { f };
			case Vector2 a: return new[] { a.x, a.y };
			case Vector3 b: return new[] { b.x, b.y, b.z };
			case Color c: return new[] { c.r, c.g, c.b, c.a };
			case Rect r: return new[] { r.x, r.y, r.width, r.height };
			default: throw new ArgumentException("iTween cannot tween a " + (v == null ? "null" : v.GetType().Name));
		}
	}

	static object Build(string kind, float[] v)
	{
		switch (kind)
		{
			case "vector2": return new Vector2(v[0], v[1]);
			case "vector3": return new Vector3(v[0], v[1], v[2]);
			case "color": return new Color(v[0], v[1], v[2], v[3]);
			case "rect": return new Rect(v[0], v[1], v[2], v[3]);
			default: return v[0];
		}
	}

	// Sends a callback by name on its "...target" GameObject, default this one.
	void Call(string key)
	{
		object fn = args[key];
		if (fn == null) return;
		GameObject target = gameObject;
		object t = args[key + "target"];
		if (t is GameObject g) target = g;
		else if (t is Component c) target = c.gameObject;
		if (target == null) return;
		object arg = key == "onupdate" && type == "value" ? current : args[key + "params"];
		if (fn is string s) target.SendMessage(s, arg, SendMessageOptions.DontRequireReceiver);
	}

	void Kill()
	{
		stopped = true;
		isRunning = false;
		tweens.Remove(this);
		Destroy(this);
	}

	void OnDestroy() { stopped = true; tweens.Remove(this); }

	// ---- Stopping, pausing ----

	/// <summary>Stops every running tween.</summary>
	public static void Stop()
	{
		foreach (var t in tweens.ToArray()) if (t != null) t.Kill();
		tweens.RemoveAll(t => t == null);
	}
	public static void Stop(GameObject target) { Stop(target, false); }
	public static void Stop(GameObject target, bool includechildren) { ForEach(target, includechildren, t => t.Kill()); }
	public static void StopByName(string name)
	{
		foreach (var t in tweens.ToArray()) if (t != null && t.tweenName == name) t.Kill();
		tweens.RemoveAll(t => t == null);
	}
	public static void StopByName(GameObject target, string name, bool includechildren)
	{
		ForEach(target, includechildren, t => { if (t.tweenName == name) t.Kill(); });
	}
	public static void Pause(GameObject target) { Pause(target, false); }
	public static void Pause(GameObject target, bool includechildren) { ForEach(target, includechildren, t => t.isPaused = true); }
	public static void Resume(GameObject target) { Resume(target, false); }
	public static void Resume(GameObject target, bool includechildren) { ForEach(target, includechildren, t => t.isPaused = false); }

	static void ForEach(GameObject target, bool children, Action<iTween> act)
	{
		if (target == null) return;
		foreach (var t in target.GetComponents<iTween>()) if (!t.stopped) act(t);
		if (children) foreach (Transform c in target.transform) ForEach(c.gameObject, true, act);
	}

	// ---- Easing: p in 0..1 to the eased fraction ----

	static float DeltaAngle(float a, float b)
	{
		float d = (b - a) % 360f;
		if (d > 180f) d -= 360f;
		if (d < -180f) d += 360f;
		return d;
	}

	// A decaying swing that starts and ends at 0.
	static float Punch(float p)
	{
		if (p <= 0f || p >= 1f) return 0f;
		return (float)(Math.Pow(2, -10 * p) * Math.Sin(p * 2 * Math.PI / 0.3));
	}

	static float Ease(EaseType e, float p)
	{
		string n = e.ToString();
		if (e == EaseType.linear) return p;
		if (e == EaseType.punch) return Punch(p);
		if (e == EaseType.spring)
			return (float)((Math.Sin(p * Math.PI * (0.2 + 2.5 * p * p * p)) * Math.Pow(1 - p, 2.2) + p) * (1 + 1.2 * (1 - p)));
		Func<double, double> inF = In(n.Substring(n.StartsWith("easeInOut") ? 9 : n.StartsWith("easeOut") ? 7 : 6));
		double t = p;
		if (n.StartsWith("easeInOut")) return (float)(t < 0.5 ? inF(2 * t) / 2 : 1 - inF(2 - 2 * t) / 2);
		if (n.StartsWith("easeOut")) return (float)(1 - inF(1 - t));
		return (float)inF(t);
	}

	// The ease-in curve of each family; ease-out and ease-in-out are mirrored from it.
	static Func<double, double> In(string family)
	{
		switch (family)
		{
			case "Quad": return t => t * t;
			case "Cubic": return t => t * t * t;
			case "Quart": return t => t * t * t * t;
			case "Quint": return t => t * t * t * t * t;
			case "Sine": return t => 1 - Math.Cos(t * Math.PI / 2);
			case "Expo": return t => t <= 0 ? 0 : Math.Pow(2, 10 * (t - 1));
			case "Circ": return t => 1 - Math.Sqrt(Math.Max(0, 1 - t * t));
			case "Back": return t => t * t * (2.70158 * t - 1.70158);
			case "Elastic": return t => t <= 0 || t >= 1 ? t : -Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3);
			case "Bounce": return t => 1 - BounceOut(1 - t);
			default: return t => t;
		}
	}

	static double BounceOut(double t)
	{
		const double k = 7.5625;
		if (t < 1 / 2.75) return k * t * t;
		if (t < 2 / 2.75) { t -= 1.5 / 2.75; return k * t * t + 0.75; }
		if (t < 2.5 / 2.75) { t -= 2.25 / 2.75; return k * t * t + 0.9375; }
		t -= 2.625 / 2.75;
		return k * t * t + 0.984375;
	}
}
