// Stand-in for Unity's Object, GameObject, Component, Behaviour, MonoBehaviour and ScriptableObject: the object model with Unity's null, destroy, clone and lifecycle semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		int id = ++nextId;
		internal bool destroyed;
		internal void NewId() { id = ++nextId; }
		internal bool destroyPending;
		string objName = "";

		public string name { get { return GetName(); } set { SetName(value ?? ""); } }
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o)
		{
			if (o == null) return IsNull(this);
			var other = o as Object;
			return !ReferenceEquals(other, null) && this == other;
		}
		public override int GetHashCode() { return id; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			if (t > 0f) { EngineLoop.AddDelayedDestroy(obj, t); return; }
			EngineLoop.QueueDestroy(obj);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { if (!IsNull(obj)) obj.DestroyNow(); }

		internal virtual void DestroyNow() { destroyed = true; }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			// Any GameObject or component here marks its root's whole hierarchy as kept across
			// loads. Unity does this only for root GameObjects (or components on them) and logs a
			// warning, doing nothing, for a child object.
			if (go != null) go.transform.root.gameObject.sceneName = SceneManagement.SceneManager.DontDestroySceneName;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Instantiate((Object)original, parent, worldPositionStays); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)Instantiate((Object)original, position, rotation, parent); }
		public static Object Instantiate(Object original) { return Instantiate(original, null, false); }
		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, false); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Instantiate(original, position, rotation, null);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent)
		{
			return Clone(original, parent, false, t => { t.position = position; t.rotation = rotation; });
		}
		public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
		{
			return Clone(original, parent, worldPositionStays, null);
		}

		static Object Clone(Object original, Transform parent, bool worldPositionStays, Action<Transform> place)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null)
			{
				var copy = (Object)original.MemberwiseClone();
				copy.id = ++nextId;
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = srcGo.CloneTree(map);
			clone.name = srcGo.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform)) GameObject.RemapFields(pair.Value, map);
			clone.transform.SetParent(parent, worldPositionStays);
			if (place != null) place(clone.transform);
			clone.RunAwakeTree();
			if (original is GameObject) return clone;
			return map[original];
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in GameObject.All.ToList())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsAssignableFrom(typeof(GameObject))) list.Add(go);
				foreach (var c in go.components)
					if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			}
			return list.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> All = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();
		internal string sceneName;
		bool active = true;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		public GameObject(string name, params Type[] types) : this(name, false)
		{
			foreach (var t in types) AddComponent(t);
		}
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			sceneName = SceneManagement.SceneManager.GetActiveScene().name;
			tr = rect ? new RectTransform() : new Transform();
			tr.Attach(this);
			components.Add(tr);
			All.Add(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return tr; } }
		/// <summary>
		/// Any int is stored here. Unity's setter accepts only layers 0 to 31 and logs an error
		/// otherwise.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and CompareTag just compares strings. Unity throws
		/// when an undefined tag is assigned, and logs an error when CompareTag is given one.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool CompareTag(string t) { return tag == t; }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy
		{
			get { return active && !destroyed && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); }
		}
		public SceneManagement.Scene scene { get { return new SceneManagement.Scene(tr.root.gameObject.sceneName); } }

		public void SetActive(bool value)
		{
			if (destroyed || active == value) return;
			bool was = activeInHierarchy;
			active = value;
			bool now = activeInHierarchy;
			if (!was && now) RunAwakeTree();
			else if (was && !now) DisableTree();
		}

		internal void RunAwakeTree()
		{
			if (!activeInHierarchy) return;
			foreach (var c in components.ToList()) c.OnActivated();
			foreach (Transform child in tr.children.ToList())
				if (child.gameObject.active) child.gameObject.RunAwakeTree();
		}
		void DisableTree()
		{
			foreach (var c in components.ToList()) c.OnDeactivated();
			foreach (Transform child in tr.children.ToList())
				if (child.gameObject.active) child.gameObject.DisableTree();
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == typeof(Transform)) return tr;
			if (type == typeof(RectTransform))
			{
				if (!(tr is RectTransform))
				{
					var rt = new RectTransform();
					rt.CopyFrom(tr);
					components[components.IndexOf(tr)] = rt;
					rt.Attach(this);
					rt.TakeOver(tr);
					tr = rt;
				}
				return tr;
			}
			// A UI graphic requires a RectTransform, which Unity adds with it.
			if (typeof(UI.Graphic).IsAssignableFrom(type)) AddComponent(typeof(RectTransform));
			// The RectTransform added for a UI graphic is the only required component created
			// here. Unity also adds every component named in the type's [RequireComponent]
			// attributes.
			var c = (Component)Activator.CreateInstance(type, true);
			Serialization.FillDefaults(c);
			c.Attach(this);
			components.Add(c);
			if (activeInHierarchy) c.OnActivated();
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in components)
				if (!c.destroyed && c.GetType().Name == type) return c;
			return null;
		}
		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }
		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform child in tr.children)
			{
				var r = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (r != null) return r;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var list = new List<Component>();
			CollectInChildren(type, includeInactive, list);
			return list.ToArray();
		}
		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			list.AddRange(GetComponents(type));
			foreach (Transform child in tr.children) child.gameObject.CollectInChildren(type, includeInactive, list);
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
		/// <summary>
		/// Components on inactive ancestors are returned here too. Unity's GetComponentInParent
		/// without includeInactive searches only active GameObjects.
		/// </summary>
		public Component GetComponentInParent(Type type)
		{
			for (var t = tr; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		/// <summary>
		/// includeInactive is ignored, so components on inactive ancestors are always collected.
		/// Unity leaves those out when the argument is false.
		/// </summary>
		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			var list = new List<T>();
			for (var t = tr; t != null; t = t.parent) list.AddRange(t.gameObject.GetComponents<T>());
			return list.ToArray();
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		/// <summary>
		/// options is ignored. The message goes to every live component whether or not the object
		/// is active, and nothing is reported when no component has the method. Unity sends no
		/// messages to inactive objects and, with RequireReceiver, logs an error when nothing
		/// receives it.
		/// </summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			foreach (var c in components.ToList())
				if (!c.destroyed) EngineLoop.CallByName(c, methodName, value);
		}

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			string path = name.TrimStart('/');
			string first = path.Split('/')[0];
			string rest = path.Length > first.Length ? path.Substring(first.Length + 1) : null;
			foreach (var go in All)
			{
				if (go.destroyed || go.tr.parent != null && name.StartsWith("/")) continue;
				if (go.name != first) continue;
				if (rest == null) { if (go.activeInHierarchy) return go; continue; }
				var t = go.tr.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (destroyed) return;
			if (activeInHierarchy) DisableTree();
			foreach (Transform child in tr.children.ToList()) child.gameObject.DestroyNow();
			// As in Unity, each script's OnDestroy runs while the object's other components are still there.
			foreach (var b in components.OfType<Behaviour>().ToList()) if (!b.destroyed) b.CallOnDestroy();
			foreach (var c in components.ToList()) c.DestroyComponent();
			destroyed = true;
			if (tr.parent != null) tr.parent.children.Remove(tr);
			All.Remove(this);
		}

		internal GameObject CloneTree(Dictionary<Object, Object> map)
		{
			var go = new GameObject(name, tr is RectTransform);
			map[this] = go;
			go.active = active;
			go.layer = layer;
			go.tag = tag;
			go.tr.CopyFrom(tr);
			map[tr] = go.tr;
			foreach (var c in components)
			{
				if (c is Transform || c.destroyed) continue;
				var copy = c.CloneComponent();
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in tr.children)
			{
				var cc = child.gameObject.CloneTree(map);
				cc.tr.SetParent(go.tr, false);
			}
			return go;
		}

		internal static void RemapFields(Object target, Dictionary<Object, Object> map)
		{
			for (var t = target.GetType(); t != null && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(target, CopySerialized(f.GetValue(target), map, 0));
		}

		// Unity copies serialised data into a clone: references inside the cloned tree point at the clones, persistent listeners are copied with their targets remapped, runtime listeners are not.
		static object CopySerialized(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null || v is string || depth > 6) return v;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			var type = v.GetType();
			if (v is Events.UnityEventBase ev)
			{
				var copy = (Events.UnityEventBase)Activator.CreateInstance(type);
				foreach (var p in ev.persistent) copy.AddPersistentListener(map.TryGetValue(p.Key, out var t) ? t : p.Key, p.Value);
				return copy;
			}
			if (v is Array arr)
			{
				var copy = (Array)arr.Clone();
				if (!type.GetElementType().IsPrimitive)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(CopySerialized(copy.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(type);
				foreach (var e in (IList)v) copy.Add(CopySerialized(e, map, depth + 1));
				return copy;
			}
			if (type.IsClass && type.IsSerializable && !(v is Delegate) && type.Namespace != "System" && !type.IsGenericType)
			{
				var copy = Activator.CreateInstance(type, true);
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (!f.IsInitOnly) f.SetValue(copy, CopySerialized(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}
	}

	public class Component : Object
	{
		GameObject go;
		internal void Attach(GameObject owner) { go = owner; }
		// A component's name is its GameObject's.
		internal override string GetName() { return go == null ? base.GetName() : go.name; }
		internal override void SetName(string value) { if (go == null) base.SetName(value); else go.name = value; }
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string t) { return go.tag == t; }

		internal virtual void OnActivated() { }
		internal virtual void OnDeactivated() { }
		internal virtual void DestroyComponent() { destroyed = true; }
		// An engine component keeps all its state; a script gets a new instance with its serialised fields copied.
		internal virtual Component CloneComponent()
		{
			Component c;
			if (GetType().Assembly == typeof(Component).Assembly) c = (Component)MemberwiseClone();
			else
			{
				c = (Component)Activator.CreateInstance(GetType(), true);
				for (var t = GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)) f.SetValue(c, f.GetValue(this));
			}
			c.ResetClone();
			return c;
		}
		internal virtual void ResetClone() { destroyed = false; destroyPending = false; NewId(); }
		internal override void DestroyNow()
		{
			if (destroyed) return;
			// Destroying a Transform destroys its whole GameObject here. Unity refuses to destroy
			// a Transform component and logs an error asking for the GameObject to be destroyed
			// instead.
			if (this is Transform) { go.DestroyNow(); return; }
			if (go.activeInHierarchy) OnDeactivated();
			DestroyComponent();
			go.components.Remove(this);
		}

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public Component GetComponent(string type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive = false) { return go.GetComponentInChildren(type, includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return go.GetComponentsInChildren(type, includeInactive); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive = false) { return go.GetComponentsInParent<T>(includeInactive); }
		public void SendMessage(string methodName) { go.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { go.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { go.SendMessage(methodName, value, options); }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		internal bool awakeCalled, startCalled, enableCalled;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (destroyed || gameObject == null || !gameObject.activeInHierarchy) return;
				if (value) Enable(); else Disable();
			}
		}
		public bool isActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; } }

		internal override void OnActivated()
		{
			if (!awakeCalled)
			{
				awakeCalled = true;
				EngineLoop.Register(this);
				EngineLoop.CallLifecycle(this, "Awake");
				if (destroyed || !gameObject.activeInHierarchy) return;
			}
			if (isEnabled) Enable();
		}
		internal override void OnDeactivated() { if (isEnabled) Disable(); }
		void Enable()
		{
			if (enableCalled) return;
			enableCalled = true;
			EngineLoop.CallLifecycle(this, "OnEnable");
		}
		void Disable()
		{
			if (!enableCalled) return;
			enableCalled = false;
			EngineLoop.CallLifecycle(this, "OnDisable");
			OnDisabled();
		}
		internal virtual void OnDisabled() { }
		bool destroyCalled;
		/// <summary>OnDestroy, once, for a script that woke.</summary>
		internal void CallOnDestroy()
		{
			if (!awakeCalled || destroyCalled) return;
			destroyCalled = true;
			EngineLoop.CallLifecycle(this, "OnDestroy");
		}
		internal override void DestroyComponent()
		{
			if (destroyed) return;
			destroyed = true;
			CallOnDestroy();
		}
		internal override void ResetClone()
		{
			base.ResetClone();
			awakeCalled = startCalled = enableCalled = false;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			var routine = EngineLoop.CallByName(this, methodName, value) as IEnumerator;
			if (routine == null) return null;
			var co = EngineLoop.StartCoroutine(this, routine);
			co.methodName = methodName;
			return co;
		}
		public void StopCoroutine(Coroutine routine) { EngineLoop.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(IEnumerator routine) { EngineLoop.StopCoroutines(this, c => c.root == routine); }
		public void StopCoroutine(string methodName) { EngineLoop.StopCoroutines(this, c => c.methodName == methodName); }
		public void StopAllCoroutines() { EngineLoop.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineLoop.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { EngineLoop.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { EngineLoop.CancelInvoke(this, methodName); }
		public bool IsInvoking() { return EngineLoop.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return EngineLoop.IsInvoking(this, methodName); }

		internal override void OnDisabled() { if (!gameObject.activeInHierarchy) StopAllCoroutines(); }
		internal override void DestroyComponent()
		{
			base.DestroyComponent();
			EngineLoop.StopCoroutines(this, c => true);
			EngineLoop.CancelInvoke(this, null);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			var so = (ScriptableObject)Activator.CreateInstance(type, true);
			Serialization.FillDefaults(so);
			so.name = "";
			EngineLoop.CallLifecycle(so, "Awake");
			EngineLoop.CallLifecycle(so, "OnEnable");
			return so;
		}
	}

	// Unity fills the serialised fields of a new component or asset: strings "", arrays and lists empty, [Serializable] classes new.
	internal static class Serialization
	{
		/// <summary>
		/// A ScriptableObject ships as a file of its serialised fields in JSON, as the editor's text form holds them: numbers, strings, enum members by name,
		/// arrays, nested classes and embedded ScriptableObjects as objects, and a reference to another asset as its name where the file was found (its bundle, or Resources; "blank" for missing art).
		/// </summary>
		internal static object ReadJson(string json, Type type, Func<string, Type, Object> asset) { return ReadJson(JsonDocument.Parse(json).RootElement, type, null, asset); }
		static object ReadJson(JsonElement e, Type type, object into, Func<string, Type, Object> asset)
		{
			if (typeof(Object).IsAssignableFrom(type) && e.ValueKind == JsonValueKind.String) return asset(e.GetString(), type);
			if (type == typeof(string)) return e.GetString();
			if (type.IsEnum) return Enum.Parse(type, e.GetString());
			if (type == typeof(bool)) return e.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type);
			var element = type.IsArray ? type.GetElementType() : type.IsGenericType ? type.GetGenericArguments()[0] : null;
			if (element != null)
			{
				var items = e.EnumerateArray().Select(i => ReadJson(i, element, null, asset)).ToArray();
				var array = Array.CreateInstance(element, items.Length);
				Array.Copy(items, array, items.Length);
				return type.IsArray ? array : Activator.CreateInstance(type, array);
			}
			var v = into ?? (typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type)
				: type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(type, true)
				: System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
			if (into == null && !type.IsValueType && !(v is Object)) FillDefaults(v);
			foreach (var p in e.EnumerateObject())
			{
				FieldInfo f = null;
				for (var t = type; f == null && t != null; t = t.BaseType) f = t.GetField(p.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				f.SetValue(v, ReadJson(p.Value, f.FieldType, f.GetValue(v), asset));
			}
			return v;
		}

		public static void FillDefaults(object target) { Fill(target, 0); }

		static void Fill(object target, int depth)
		{
			if (depth > 7) return;
			for (var t = target.GetType(); t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
			{
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.GetValue(target) != null) continue;
					var v = DefaultFor(f.FieldType, depth);
					if (v != null) f.SetValue(target, v);
				}
			}
		}

		static object DefaultFor(Type ft, int depth)
		{
			if (ft == typeof(string)) return "";
			if (ft.IsArray && ft.GetArrayRank() == 1) return Array.CreateInstance(ft.GetElementType(), 0);
			if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
			if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && ft.IsSerializable
				&& !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null && !ft.IsGenericType)
			{
				var o = Activator.CreateInstance(ft);
				Fill(o, depth + 1);
				return o;
			}
			if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null)
				return Activator.CreateInstance(ft);
			return null;
		}
	}
}
