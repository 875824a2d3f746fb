// Stand-in for the game's scene files, which are not written: each scene gets just the objects its scripts start from and look up by name, and their unset engine references get blank objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static class Scenes
	{
		const string DialogTree = "RootDialog/BackGround/ImageBlackBack:Image|RootDialog/BackGround/ImageClearBack:Image|RootDialog/Dialog/TextBox/ImageTitle:Image"
			+ "|RootDialog/Dialog/TextBox/ImageTitle/TextTitle:Text|RootDialog/Dialog/TextBox/TextScrollView:ScrollRect|RootDialog/Dialog/TextBox/TextScrollView/ScrollbarVertical|RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text:Text"
			+ "|RootDialog/Dialog/ButtonClose:Button|RootDialog/Dialog/ButtonBox/YesNo/ButtonYes:Button|RootDialog/Dialog/ButtonBox/YesNo/ButtonYes/Text:Text"
			+ "|RootDialog/Dialog/ButtonBox/YesNo/ButtonNo:Button|RootDialog/Dialog/ButtonBox/YesNo/ButtonNo/Text:Text|RootDialog/Dialog/ButtonBox/Ok/ButtonOk:Button|RootDialog/Dialog/ButtonBox/Ok/ButtonOk/Text:Text";

		/// <summary>
		/// Each scene's objects: "path[:Script,Script]". A path may hold "{dialog}", the tree every dialog looks up.
		/// Objects are all made first, then the scene's roots are activated, so each script's Awake finds its children.
		/// </summary>
		public static readonly Dictionary<string, string[]> Content = new Dictionary<string, string[]>
		{
			{ "init", new[] { "CommonLoader:CommonLoader", "MainSystem:MainSystem", "StartupSceneLoader:StartupSceneLoaderScript" } },
			{ "common", new[] {
				"Common/SceneChangeManager:SceneChangeManager",
				"Common/UI:UIManager", "Common/UI/CommonHeader:CommonHeader", "Common/UI/CommonFooter:CommonFooter",
				"Common/UI/CommonHeader/Center/Materials/Right/crystal/sozaiNum:Text", "Common/UI/CommonHeader/Center/Materials/Left/sozai01/sozaiNum:Text",
				"Common/UI/CommonHeader/Center/Materials/Left/sozai02/sozaiNum:Text", "Common/UI/CommonHeader/Center/Materials/Left/sozai03/sozaiNum:Text",
				"Common/UI/CommonHeader/Center/Materials/Left/sozai04/sozaiNum:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/rank/gauge:Image",
				"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/rank/gauge/light/frame/Num:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Ap:Text",
				"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Recover:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/UserName:Text",
				"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApGaugeBg/ApGauge:Image", "Common/UI/CommonHeader/Center/Infos/BackGround/SceneTitle:Text",
				"Common/UI/CommonHeader/BackButton:Button", "Common/UI/CommonHeader/HomeButton:Button",
				"Common/UI/CommonFooter/Buttons/Home", "Common/UI/CommonFooter/Buttons/Town", "Common/UI/CommonFooter/Buttons/Shop", "Common/UI/CommonFooter/Buttons/home_ef",
				"Common/UI/HelpWindow:HelpWindow", "Common/UI/GeneralDialog:GeneralDialog", "Common/UI/GeneralDialog/{dialog}",
				"Common/SystemDialog:SystemDialog", "Common/SystemDialog/{dialog}", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/Retry",
				"Common/SystemDialog/RootDialog/Dialog/ButtonBox/AppUpdate", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/Maintenance",
				"Common/SystemDialog/RootDialog/Dialog/ButtonBox/LoginInvalidId", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/UnknownError",
				"Common/SystemDialog/RootDialog/Dialog/ButtonBox/Warning", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/BanUser",
				"Common/SoundManager:SoundManager", "Common/SoundManager/BGMChannelPrimary:BGMChannel", "Common/SoundManager/BGMChannelSecondary:BGMChannel",
				"Common/SoundManager/SEChannel:SEChannel", "Common/SoundManager/VOICEChannel:VOICEChannel",
				"Common/LoadAssetBundleManager:LoadAssetBundleManager", "Common/CacheManager:CacheManager", "Common/CommonManager:CommonManager", "Common/PurchaseManager:PurchaseManager",
				"EventSystem:EventSystem" } },
			{ "Boot", new[] { "CommonLoader:CommonLoader", "Boot:Boot", "Boot/RootUI/Gauge/ExpGaugeBg/ExpGauge:Image", "Boot/RootUI/Gauge/ExpGaugeBg/GaugeText:Text",
				"Boot/RootUI/TermForUseDialog:GeneralDialog", "Boot/RootUI/TermForUseDialog/{dialog}",
				"Boot/RootUI/NameRegisterDialog:NameRegisterDialog", "Boot/RootUI/NameRegisterDialog/{dialog}" } },
			{ "RootMenu", new[] { "CommonLoader:CommonLoader", "RootMenu:RootMenu" } },
		};

		static readonly Assembly game = typeof(MainSystem).Assembly;

		public static void Install() { SceneManager.SceneLoader = (name, mode) => Load(name); }

		/// <summary>Puts a scene's objects in place and activates them; a scene not listed gets its script of the same name.</summary>
		public static void Load(string scene)
		{
			string[] entries;
			if (!Content.TryGetValue(scene, out entries)) entries = new[] { "CommonLoader:CommonLoader", scene + ":" + scene };
			var lines = new List<string>();
			foreach (var e in entries)
				if (e.Contains("{dialog}")) lines.AddRange(DialogTree.Split('|').Select(d => e.Replace("{dialog}", d)));
				else lines.Add(e);

			var roots = new List<GameObject>();
			var added = new List<Component>();
			foreach (var line in lines)
			{
				string[] parts = line.Split(':');
				var go = Place(parts[0], roots);
				if (parts.Length < 2) continue;
				foreach (var typeName in parts[1].Split(','))
				{
					var type = game.GetType(typeName) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
					if (type == null || go.GetComponent(type) != null) continue;
					added.Add(go.AddComponent(type));
				}
			}
			foreach (var c in added) FillReferences(c, added);
			var loader = added.OfType<StartupSceneLoaderScript>().FirstOrDefault();
			if (loader != null) loader.m_next_scene_name = "Boot";
			foreach (var r in roots) r.SetActive(true);
		}

		static GameObject Place(string path, List<GameObject> roots)
		{
			GameObject node = null;
			foreach (var name in path.Split('/'))
			{
				var t = node == null ? null : node.transform.Find(name);
				GameObject next = t == null ? null : t.gameObject;
				if (node == null) next = roots.FirstOrDefault(r => r.name == name);
				if (next == null)
				{
					next = new GameObject(name);
					next.AddComponent<RectTransform>();
					if (node != null) next.transform.SetParent(node.transform, false);
					else { next.SetActive(false); roots.Add(next); }
				}
				node = next;
			}
			return node;
		}

		/// <summary>A script's unset references to the scene's scripts are wired to them; its engine references (GameObject, Transform, Text, Image, …) get blank objects below it.</summary>
		static void FillReferences(Component c, List<Component> scene)
		{
			var type = c.GetType();
			if (type.Assembly != game) return;
			for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.GetValue(c) as UnityEngine.Object != null) continue;
					if (f.FieldType.Assembly == game) { f.SetValue(c, scene.FirstOrDefault(o => f.FieldType.IsInstanceOfType(o))); continue; }
					if (f.FieldType.Assembly != typeof(GameObject).Assembly) continue;
					if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
					else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
					else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) f.SetValue(c, Child(c.gameObject, f.Name).AddComponent(f.FieldType));
				}
		}

		static GameObject Child(GameObject parent, string name)
		{
			var child = new GameObject(name);
			child.AddComponent<RectTransform>();
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
