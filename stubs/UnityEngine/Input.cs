// Stand-in for Unity's Input, UnityEngine.Events and Resources: pointer state that a test or the host sets, events that call their listeners, and shipped resources or blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>The pointer is whatever the host or a test last set; nothing reads a real device.</summary>
	public static class Input
	{
		static readonly bool[] held = new bool[3];
		static readonly int[] downFrame = { -1, -1, -1 };
		static readonly int[] upFrame = { -1, -1, -1 };
		public static Vector3 mousePosition { get; set; }
		public static Vector2 mouseScrollDelta { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }

		/// <summary>Presses or releases a mouse button; the Down/Up queries answer true during the next frame.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (held[button] == down) return;
			held[button] = down;
			if (down) downFrame[button] = Time.frameCount + 1; else upFrame[button] = Time.frameCount + 1;
		}
		public static bool GetMouseButton(int button) { return held[button]; }
		public static bool GetMouseButtonDown(int button) { return downFrame[button] == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return upFrame[button] == Time.frameCount; }
		public static bool GetButton(string name) { return name == "Fire1" && GetMouseButton(0); }
		public static bool GetButtonUp(string name) { return name == "Fire1" && GetMouseButtonUp(0); }
	}

	public static class Resources
	{
		/// <summary>Folders searched for shipped resources (a file named as the path with any extension); the program's Resources folder by default.</summary>
		public static readonly List<string> Roots = new List<string> { Path.Combine(AppContext.BaseDirectory, "Resources") };
		/// <summary>Assets shipped as objects rather than files (a prefab the host or a test builds), by path; Load returns them uninstantiated, as Unity returns a prefab.</summary>
		public static readonly Dictionary<string, Object> Shipped = new Dictionary<string, Object>();

		internal static string FindFile(string path)
		{
			foreach (var root in Roots)
			{
				var dir = Path.GetDirectoryName(Path.Combine(root, path));
				if (!Directory.Exists(dir)) continue;
				foreach (var f in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
					if (!f.EndsWith(".meta")) return f;
			}
			return null;
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type type)
		{
			Object shipped;
			if (Shipped.TryGetValue(path, out shipped) && shipped && type.IsInstanceOfType(shipped)) return shipped;
			var file = FindFile(path);
			var name = Path.GetFileName(path);
			if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
			{
				var so = (Object)Serialization.ReadJson(File.ReadAllText(file), type, Load);
				so.name = name;
				return so;
			}
			if (file != null && (type == typeof(TextAsset) || type == typeof(Object) && !file.EndsWith(".png")))
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			return Placeholder.Make(type, name);
		}
		public static ResourceRequest LoadAsync<T>(string path) where T : Object
		{
			return new ResourceRequest { asset = Load(path, typeof(T)), done = true };
		}
		public static void UnloadAsset(Object asset) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public class ResourceRequest : AsyncOperation
	{
		public Object asset { get; internal set; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset() : this(new byte[0]) { }
		public TextAsset(string text) : this(System.Text.Encoding.UTF8.GetBytes(text)) { }
		internal TextAsset(byte[] data) { this.data = data; }
		public string text { get { return System.Text.Encoding.UTF8.GetString(data); } }
		public byte[] bytes { get { return data; } }
	}

	/// <summary>Missing art is a blank placeholder; a ScriptableObject type gets a new instance with blank art; a prefab is not shipped, so none.</summary>
	public static class Placeholder
	{
		public static Object Make(Type type, string name)
		{
			Object o = null;
			if (type == typeof(Sprite) || type == typeof(Object)) o = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
			else if (type == typeof(Texture2D) || type == typeof(Texture)) o = new Texture2D(4, 4);
			else if (type == typeof(AudioClip)) o = AudioClip.Create(name, 1, 1, 44100, false);
			else if (type == typeof(Material)) o = new Material((Shader)null);
			else if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
			// A ScriptableObject's own art is blank placeholders too.
			if (o is ScriptableObject)
				foreach (var f in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
					if (new[] { typeof(Sprite), typeof(Texture), typeof(Texture2D), typeof(AudioClip), typeof(Material) }.Contains(f.FieldType) && f.GetValue(o) as Object == null) f.SetValue(o, Make(f.FieldType, f.Name));
			if (o != null) o.name = name;
			return o;
		}
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	public abstract class UnityEventBase
	{
		// Calls set in the inspector (persistent): they run before the runtime listeners, stay through RemoveAllListeners and go into a clone with their target remapped.
		internal readonly List<KeyValuePair<Object, Func<Object, Delegate>>> persistent = new List<KeyValuePair<Object, Func<Object, Delegate>>>();
		public void AddPersistentListener(Object target, Func<Object, Delegate> call) { persistent.Add(new KeyValuePair<Object, Func<Object, Delegate>>(target, call)); }
		protected List<T> Calls<T>(List<T> runtime) where T : Delegate { var all = persistent.Select(p => (T)p.Value(p.Key)).ToList(); all.AddRange(runtime); return all; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) { calls.Add(call); }
		public void RemoveListener(UnityAction call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke() { foreach (var c in Calls(calls)) c(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { calls.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
		public void RemoveAllListeners() { calls.Clear(); }
		public void Invoke(T0 arg0) { foreach (var c in Calls(calls)) c(arg0); }
	}
}
