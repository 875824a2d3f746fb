// Stand-in for the game's scene files, which are not written: each scene gets just the objects whose scripts start it, and their unset engine references get blank objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Scenes
	{
		/// <summary>The scripts at the root of each scene ("Parent/Child" places one under another).</summary>
		static readonly Dictionary<string, string[]> roots = new Dictionary<string, string[]>
		{
			{ "init", new[] { "CommonLoader", "MainSystem", "StartupSceneLoaderScript" } },
			{ "common", new[] { "Common/SceneChangeManager", "Common/UI:UIManager", "Common/SystemDialog", "Common/SoundManager",
				"Common/LoadAssetBundleManager", "Common/CacheManager", "Common/CommonManager" } },
			{ "Boot", new[] { "CommonLoader", "Boot" } },
			{ "RootMenu", new[] { "CommonLoader", "RootMenu", "Communication" } },
		};

		static readonly Assembly game = typeof(MainSystem).Assembly;

		public static void Install() { SceneManager.SceneLoader = (name, mode) => Load(name); }

		public static void Load(string scene)
		{
			string[] scripts;
			if (!roots.TryGetValue(scene, out scripts)) scripts = new[] { "CommonLoader", scene };
			foreach (var entry in scripts)
			{
				string path = entry, typeName = entry;
				int colon = entry.IndexOf(':');
				if (colon >= 0) { path = entry.Substring(0, colon); typeName = entry.Substring(colon + 1); }
				else typeName = entry.Substring(entry.LastIndexOf('/') + 1);
				var type = game.GetType(typeName);
				if (type == null) continue;
				var go = Place(path);
				if (scene == "init" && type.Name == "StartupSceneLoaderScript") Fill(go, type, "Boot");
				else Fill(go, type, null);
			}
		}

		static GameObject Place(string path)
		{
			GameObject parent = null;
			foreach (var part in path.Split('/'))
			{
				var t = parent == null ? null : parent.transform.Find(part);
				var existing = parent == null ? GameObject.Find(part) : (t == null ? null : t.gameObject);
				if (existing == null)
				{
					existing = new GameObject(part);
					if (parent != null) existing.transform.SetParent(parent.transform, false);
				}
				parent = existing;
			}
			return parent;
		}

		/// <summary>Adds the script inactive, gives its unset engine references blank objects, then activates it as a loaded scene does.</summary>
		static void Fill(GameObject go, Type type, string nextScene)
		{
			go.SetActive(false);
			var c = go.AddComponent(type);
			if (nextScene != null) type.GetField("m_next_scene_name").SetValue(c, nextScene);
			for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.FieldType.Assembly != typeof(GameObject).Assembly || f.GetValue(c) as UnityEngine.Object != null) continue;
					if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(go, f.Name));
					else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
						f.SetValue(c, f.FieldType == typeof(Transform) ? Child(go, f.Name).transform : Child(go, f.Name).AddComponent(f.FieldType));
				}
			go.SetActive(true);
		}

		static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
