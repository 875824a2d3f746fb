// Stand-in for the game's scene files, which are not written: each scene gets just the objects its scripts start from and look up by name, and their unset engine references get blank objects.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
	public static partial class Scenes
	{
		const string DialogTree = "RootDialog/BackGround/ImageBlackBack:Image|RootDialog/BackGround/ImageClearBack:Image|RootDialog/Dialog/TextBox/ImageTitle:Image"
			+ "|RootDialog/Dialog/TextBox/ImageTitle/TextTitle:Text|RootDialog/Dialog/TextBox/TextScrollView:ScrollRect|RootDialog/Dialog/TextBox/TextScrollView/ScrollbarVertical|RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text:Text"
			+ "|RootDialog/Dialog/ButtonClose:Button,OnClickSound|RootDialog/Dialog/ButtonBox/YesNo/ButtonYes:Button,OnClickSound|RootDialog/Dialog/ButtonBox/YesNo/ButtonYes/Text:Text"
			+ "|RootDialog/Dialog/ButtonBox/YesNo/ButtonNo:Button,OnClickSound|RootDialog/Dialog/ButtonBox/YesNo/ButtonNo/Text:Text|RootDialog/Dialog/ButtonBox/Ok/ButtonOk:Button,OnClickSound|RootDialog/Dialog/ButtonBox/Ok/ButtonOk/Text:Text";

		/// <summary>
		/// Each scene's objects: "path[:Script,Script(field=value;…)]". A path may hold "{dialog}", the tree every dialog looks up.
		/// Objects are all made first, then the scene's roots are activated, so each script's Awake finds its children.
		/// A scene named in several of the parts (Scenes.*.cs) gets the lines of each.
		/// </summary>
		public static readonly Dictionary<string, string[]> Content = new[] { StartScenes(), MenuScenes(), ShopScenes(), TownScenes(), DollScenes(), PuzzleScenes(), StoryScenes(), RaceScenes() }
			.SelectMany(d => d).GroupBy(e => e.Key).ToDictionary(g => g.Key, g => g.SelectMany(e => e.Value).ToArray());

		static Dictionary<string, string[]> StartScenes()
		{
			return new Dictionary<string, string[]>
			{
				// The splash canvases, the logo then the notice, before the loader (saved off) goes on to Boot.
				{ "init", new[] { "CommonLoader:CommonLoader", "MainSystem:MainSystem(m_DontDestroyFlag=False)", "StartupSceneLoader!:StartupSceneLoaderScript",
					"Logo:Canvas,CanvasGroup,LogoWindow(PlayOnAwake=True;Group=/Logo;NextEvent=/Notice>StartSequence)",
					"Notice!:Canvas,CanvasGroup,NoticeWindow(Group=/Notice;NextEvent=/StartupSceneLoader>SetActive'True')" } },
				{ "common", new[] {
					"Common/SceneChangeManager:SceneChangeManager",
					"Common/UI:UIManager", "Common/UI/CommonHeader:CommonHeader", "Common/UI/CommonFooter:CommonFooter",
					"Common/UI/CommonHeader/Center/Materials/Right/crystal/sozaiNum:Text", "Common/UI/CommonHeader/Center/Materials/Left/sozai01/sozaiNum:Text",
					"Common/UI/CommonHeader/Center/Materials/Left/sozai02/sozaiNum:Text", "Common/UI/CommonHeader/Center/Materials/Left/sozai03/sozaiNum:Text",
					"Common/UI/CommonHeader/Center/Materials/Left/sozai04/sozaiNum:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/rank/gauge:Image",
					"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/rank/gauge/light/frame/Num:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Ap:Text",
					"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Recover:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/UserName:Text",
					"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApGaugeBg/ApGauge:Image", "Common/UI/CommonHeader/Center/Infos/BackGround/SceneTitle:Text",
					"Common/UI/CommonHeader/BackButton:Button,OnClickSceneChange,OnClickSound", "Common/UI/CommonHeader/HomeButton:Button,OnClickSound",
					"Common/UI/CommonFooter/Buttons/home_ef",
					// The footer's button groups, one shown per screen (home, town, shop); each button changes to its screen.
					"Common/UI/CommonFooter/Buttons/Home/Town:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'town_map'),OnClickSound",
					"Common/UI/CommonFooter/Buttons/Home/Shop:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'ShopTop'),OnClickSound",
					"Common/UI/CommonFooter/Buttons/Town/Home:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'RootMenu'),OnClickSound",
					"Common/UI/CommonFooter/Buttons/Town/Shop:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'ShopTop'),OnClickSound",
					"Common/UI/CommonFooter/Buttons/Shop/Home:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'RootMenu'),OnClickSound",
					"Common/UI/CommonFooter/Buttons/Shop/Town:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'town_map'),OnClickSound",
					"Common/UI/HelpWindow:HelpWindow", "Common/UI/GeneralDialog:GeneralDialog", "Common/UI/GeneralDialog/{dialog}",
					// The system dialog shows one button group a type: retry or back to the title, the app's update, and one button for each other type.
					"Common/SystemDialog:SystemDialog", "Common/SystemDialog/{dialog}", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/Retry/ButtonRetry:Button(onClick=/Common/SystemDialog>OnRetry),OnClickSound",
					"Common/SystemDialog/RootDialog/Dialog/ButtonBox/Retry/ButtonTitle:Button(onClick=/Common/SystemDialog>OnTitle),OnClickSound",
					"Common/SystemDialog/RootDialog/Dialog/ButtonBox/AppUpdate/ButtonAppUpdate:Button(onClick=/Common/SystemDialog>OnAppUpdate),OnClickSound",
					"Common/SystemDialog/RootDialog/Dialog/ButtonBox/Maintenance/ButtonOk:Button(onClick=/Common/SystemDialog>OnMaintenance),OnClickSound",
					"Common/SystemDialog/RootDialog/Dialog/ButtonBox/LoginInvalidId/ButtonOk:Button(onClick=/Common/SystemDialog>OnLoginInvalidId),OnClickSound",
					"Common/SystemDialog/RootDialog/Dialog/ButtonBox/UnknownError/ButtonOk:Button(onClick=/Common/SystemDialog>OnUnknownError),OnClickSound",
					"Common/SystemDialog/RootDialog/Dialog/ButtonBox/Warning/ButtonOk:Button(onClick=/Common/SystemDialog>OnWarning),OnClickSound",
					"Common/SystemDialog/RootDialog/Dialog/ButtonBox/BanUser/ButtonOk:Button(onClick=/Common/SystemDialog>OnBanUser),OnClickSound",
					"Common/SoundManager:SoundManager(InitLoadSE=blank se001+blank se002)", "Common/SoundManager/BGMChannelPrimary:BGMChannel", "Common/SoundManager/BGMChannelSecondary:BGMChannel",
					"Common/SoundManager/SEChannel:SEChannel", "Common/SoundManager/VOICEChannel:VOICEChannel",
					"Common/LoadAssetBundleManager:LoadAssetBundleManager", "Common/CacheManager:CacheManager", "Common/CommonManager:CommonManager", "Common/PurchaseManager:PurchaseManager",
					"Common/UI/CommonOption:OptionManager",
					"Common/UI/CommonWebView:CommonWebView(webViewParents=Frame0+Frame1;parentCanvas=Canvas;webViewPanel=WebViewPanel)", "Common/UI/CommonWebView/{dialog}",
					"Common/UI/CommonWebView/Frame0:Image", "Common/UI/CommonWebView/Frame1:Image", "Common/UI/CommonWebView/WebViewPanel:WebViewPanel",
					"Common/UI/CommonWebView/Canvas:Canvas(worldCamera=Camera)", "Common/UI/CommonWebView/Canvas/Camera:Camera",
					"Common/UI/DialogPurchase:PurchaseDialog", "Common/UI/DialogPurchase/{dialog}", "Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Confirm/Purchase:Button",
					"Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Age/ButtonAge0:Button", "Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Age/ButtonAge0/Text:Text",
					"Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Age/ButtonAge1:Button", "Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Age/ButtonAge1/Text:Text",
					"Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Age/ButtonAge2:Button", "Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Age/ButtonAge2/Text:Text",
					"Common/UI/DialogPayStone:PayStoneDialog", "Common/UI/DialogPayStone/{dialog}",
					"Common/UI/DialogPossesionOver:PossesionOverDialog", "Common/UI/DialogPossesionOver/{dialog}",
					"Common/UI/DialogPossesionOver/RootDialog/Dialog/ButtonBox/CharaOver", "Common/UI/DialogPossesionOver/RootDialog/Dialog/ButtonBox/PartsOver",
					"Common/EventSystem:EventSystem" } },
				{ "Boot", new[] { "CommonLoader:CommonLoader", "Boot:Boot", "Boot/RootUI/Gauge/ExpGaugeBg/ExpGauge:Image", "Boot/RootUI/Gauge/ExpGaugeBg/GaugeText:Text",
					"Boot/RootUI/TermForUseDialog:GeneralDialog", "Boot/RootUI/TermForUseDialog/{dialog}",
					"Boot/RootUI/TermForUseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes:Button(onClick=/Boot>OnTermForUseButton)",
					"Boot/RootUI/TermForUseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonNo:Button(onClick=/Boot>OnTermForUseOpen)",
					"Boot/RootUI/NameRegisterDialog:NameRegisterDialog(_nameText=RootDialog/Dialog/TextBox/_nameText)", "Boot/RootUI/NameRegisterDialog/{dialog}",
					"Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/ButtonBox/Ok/ButtonOk:Button(onClick=/Boot/RootUI/NameRegisterDialog>OnClick_ButtonOk)",
					"Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/TextBox/_nameText:InputField(m_TextComponent=Text;onValueChanged=/Boot/RootUI/NameRegisterDialog>OnTextChanged)",
					"Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/TextBox/_nameText/Text:Text(font=blank)" } },
				// The title: a tap starts the game again from Boot.
				{ "TitleMenu", new[] { "CommonLoader:CommonLoader", "TitleMenu:Image,Button,OnClickSceneChange(sceneName=Boot),OnClickSound" } },
			};
		}

		static readonly Assembly game = typeof(MainSystem).Assembly;

		/// <summary>Lets scene loads build the scenes' content, and ships the project's assets (the "assets" lines) for Resources and the asset bundles.</summary>
		public static void Install() { SceneManager.SceneLoader = (name, mode) => Load(name); Load("assets"); }

		/// <summary>
		/// Puts a scene's objects in place and activates them; a scene not listed gets its script of the same name.
		/// A path ending in "!" is an object saved inactive. Roots named Prefabs, Resources and Bundles hold assets, not scene objects: they stay inactive,
		/// a scene's script refers to a prefab by "/Prefabs/…", and what is below Resources (a path for Resources.Load) and Bundles ("bundle name/asset name")
		/// is shipped for the program to load, kept across scenes.
		/// </summary>
		public static void Load(string scene)
		{
			string[] entries;
			if (!Content.TryGetValue(scene, out entries)) entries = scene == "assets" ? new string[0] : new[] { "CommonLoader:CommonLoader", scene + ":" + scene };
			var lines = new List<string>();
			foreach (var e in entries)
				if (e.Contains("{dialog}")) lines.AddRange(DialogTree.Split('|').Select(d => e.Replace("{dialog}", d)));
				else lines.Add(e);

			var roots = loading = new List<GameObject>();
			var added = new List<Component>();
			var values = new List<Tuple<Component, string>>();
			var placed = new List<Tuple<string, GameObject>>();
			foreach (var line in lines)
			{
				string[] parts = line.Split(':');
				var go = Place(parts[0].TrimEnd('!'), roots);
				placed.Add(Tuple.Create(parts[0], go));
				if (parts.Length < 2) continue;
				foreach (var token in parts[1].Split(','))
				{
					// "Script(field=value;…)": a script with serialised values the scene sets (see SetValues).
					string typeName = token.Split('(')[0];
					var type = game.GetType(typeName) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName)
						?? typeof(iTween).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
					if (type == null) continue;
					var script = go.GetComponent(type);
					if (script == null) added.Add(script = go.AddComponent(type));
					if (token.Contains('(')) values.Add(Tuple.Create(script, token.Split('(')[1].TrimEnd(')')));
				}
			}
			foreach (var sv in values) SetValues(sv.Item1, sv.Item2);
			foreach (var c in added) FillReferences(c, added);
			var loader = added.OfType<StartupSceneLoaderScript>().FirstOrDefault();
			if (loader != null) loader.m_next_scene_name = "Boot";
			// A dialog's RootDialog is saved closed; Open shows it.
			foreach (var d in added.OfType<DialogBase>()) { var r = d.transform.Find("RootDialog"); if (r != null) r.gameObject.SetActive(false); }
			foreach (var p in placed) if (p.Item1.EndsWith("!")) p.Item2.SetActive(false);
			foreach (var p in placed)
			{
				if (p.Item1.StartsWith("Resources/")) Resources.Shipped[p.Item1.Substring(10)] = p.Item2;
				if (p.Item1.StartsWith("Bundles/")) AssetBundle.Shipped[p.Item1.Substring(8)] = p.Item2;
			}
			foreach (var r in roots)
				if (r.name == "Resources" || r.name == "Bundles") UnityEngine.Object.DontDestroyOnLoad(r);
				else if (r.name != "Prefabs" && !placed.Any(p => p.Item2 == r && p.Item1.EndsWith("!"))) r.SetActive(true);
		}

		/// <summary>The roots of the scene being loaded, where a reference "/Root/…" to another of its roots is found.</summary>
		static List<GameObject> loading = new List<GameObject>();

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

		/// <summary>Serialised values "field=value;…": an enum member, a number or a string (numbers joined by "+" for an array, "x y z" or "x y" for a vector), or for a reference the path of the scene's object below the script,
		/// for an array of references the paths joined by "+", for an animator controller its states (see Controller); an engine component's property (a canvas's worldCamera) is set the same way.</summary>
		static void SetValues(Component script, string values)
		{
			foreach (var value in values.Split(';'))
			{
				string name = value.Split('=')[0], v = value.Split('=')[1];
				FieldInfo f = null;
				for (var t = script.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				PropertyInfo p = f == null ? script.GetType().GetProperty(name) : null;
				if (f == null && p == null && script is UnityEngine.EventSystems.EventTrigger trigger)
				{
					// An event trigger's entry: "PointerDown=path>Method", joined by "+".
					var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = (UnityEngine.EventSystems.EventTriggerType)Enum.Parse(typeof(UnityEngine.EventSystems.EventTriggerType), name) };
					trigger.triggers.Add(entry);
					foreach (var call in v.Split('+')) Listen(entry.callback, Path(script, call.Split('>')[0]), call.Split('>')[1]);
					continue;
				}
				var type = f != null ? f.FieldType : p.PropertyType;
				object set;
				var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
				if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(type))
				{
					// A listener set in the inspector: "path>Method" (or "path>Script.Method", "path>Method'argument'", an object's argument by its path), joined by "+".
					var ev = f != null ? f.GetValue(script) : p.GetValue(script);
					foreach (var call in v.Split('+')) Listen(ev, Path(script, call.Split('>')[0]), call.Split('>')[1]);
					continue;
				}
				if (element != null && (typeof(UnityEngine.Object).IsAssignableFrom(element) || v.Split('+').All(x => x == "blank")))
				{
					var paths = v.Split('+');
					var array = Array.CreateInstance(element, paths.Length);
					for (int i = 0; i < paths.Length; i++) array.SetValue(paths[i].StartsWith("blank") ? Blank(element, paths[i].Length > 5 ? paths[i].Substring(6) : "blank") : Referenced(Path(script, paths[i]), element), i);
					set = type.IsArray ? array : Activator.CreateInstance(type, array);
				}
				else if (element != null && v.Contains('&'))
				{
					// settings whose fields are references: each one's paths joined by "&", in the fields' order, the settings joined by "+"
					var refs = element.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(x => typeof(UnityEngine.Object).IsAssignableFrom(x.FieldType)).ToArray();
					var array = Array.CreateInstance(element, v.Split('+').Length);
					for (int i = 0; i < array.Length; i++)
					{
						var item = Activator.CreateInstance(element, true);
						var paths = v.Split('+')[i].Split('&');
						for (int j = 0; j < paths.Length; j++) refs[j].SetValue(item, Referenced(Path(script, paths[j]), refs[j].FieldType));
						array.SetValue(item, i);
					}
					set = type.IsArray ? array : Activator.CreateInstance(type, array);
				}
				else if (type.IsArray || type == typeof(Vector3) || type == typeof(Vector2))
				{
					// numbers joined by "+" for an array, "x y z" (or "x y") for a vector
					var items = v.Split(type.IsArray ? '+' : ' ').Select(i => Convert.ChangeType(i, element ?? typeof(float), System.Globalization.CultureInfo.InvariantCulture)).ToArray();
					var array = Array.CreateInstance(element ?? typeof(float), items.Length);
					Array.Copy(items, array, items.Length);
					set = type.IsArray ? array : type == typeof(Vector2) ? (object)new Vector2((float)items[0], (float)items[1]) : new Vector3((float)items[0], (float)items[1], (float)items[2]);
				}
				else
				{
					var target = typeof(UnityEngine.Object).IsAssignableFrom(type) && v != "blank" ? Path(script, v) : null;
					set = v == "blank" ? Blank(type) : type == typeof(RuntimeAnimatorController) ? Controller(v) : target != null ? Referenced(target, type) : typeof(ScriptableObject).IsAssignableFrom(type) ? Resources.Load(v, type) : type.IsEnum ? Enum.Parse(type, v) : Convert.ChangeType(v, type);
				}
				if (f != null) f.SetValue(script, set); else p.SetValue(script, set);
			}
		}

		/// <summary>Adds a persistent call to an event (kept on Instantiate): the named method of the target's script (or GameObject), taking the event's argument, a fixed argument (an object by its path) or none.</summary>
		static void Listen(object ev, Transform target, string call)
		{
			string argument = call.Contains('\'') ? call.Split('\'')[1] : null, name = call.Split('\'')[0], script = name.Contains('.') ? name.Split('.')[0] : null;
			name = name.Split('.').Last();
			var delegateType = ev.GetType().GetMethod("AddListener").GetParameters()[0].ParameterType;
			var args = delegateType.GetMethod("Invoke").GetParameters().Select(a => Expression.Parameter(a.ParameterType)).ToArray();
			foreach (var c in target.GetComponents<Component>().Cast<UnityEngine.Object>().Append(target.gameObject))
			{
				if (script != null && c.GetType().Name != script) continue;
				var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).Where(x => x.Name == name)
					.OrderByDescending(x => argument != null ? (x.GetParameters().Length == 1 ? 1 : 0) : x.GetParameters().Length == args.Length ? 1 : 0).FirstOrDefault();
				if (m == null) continue;
				var ps = m.GetParameters();
				var at = ps.Length == 0 ? null : ps[0].ParameterType;
				Expression[] given = ps.Length == 0 ? new Expression[0] : argument != null ? new Expression[] { Expression.Constant(typeof(UnityEngine.Object).IsAssignableFrom(at) ? Referenced(Path(target, argument), at)
					: at.IsEnum ? Enum.Parse(at, argument) : Convert.ChangeType(argument, at), at) } : args;
				// A persistent call: a clone of the object calls its own copy of the target.
				var target0 = Expression.Parameter(typeof(UnityEngine.Object));
				var call0 = Expression.Lambda(delegateType, Expression.Call(Expression.Convert(target0, c.GetType()), m, given), args);
				((UnityEngine.Events.UnityEventBase)ev).AddPersistentListener(c, Expression.Lambda<Func<UnityEngine.Object, Delegate>>(call0, target0).Compile());
				return;
			}
			throw new ArgumentException("no method " + call + " on " + target.name);
		}

		/// <summary>An object below the script, or from the scene's root when the path starts with "/" ("/Scene/a/b").</summary>
		static Transform Path(Component script, string path)
		{
			if (!path.StartsWith("/")) return script.transform.Find(path);
			var root = script.transform.root;
			if (path.Substring(1).Split('/')[0] != root.name) root = loading.Select(r => r.transform).FirstOrDefault(r => r.name == path.Substring(1).Split('/')[0]) ?? root;
			string rest = path.Substring(root.name.Length + 1).TrimStart('/');
			return path.Substring(1).Split('/')[0] != root.name ? null : rest.Length == 0 ? root : root.Find(rest);
		}

		/// <summary>"blank": a blank placeholder for art the project does not hold (a sprite, font, texture, material, sound; "blank se001" one named se001), or a setting that holds only such art.</summary>
		static object Blank(Type type, string name = "blank")
		{
			if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return Placeholder.Make(type, name) ?? Activator.CreateInstance(type, true);
			var o = Activator.CreateInstance(type, true);
			foreach (var f in type.GetFields().Where(f => typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))) f.SetValue(o, Blank(f.FieldType));
			return o;
		}

		/// <summary>An animator's controller as its asset holds it: its states joined by "+", the default first, each "name length" followed by its clip's events "Function@time",
		/// its behaviours (by script name) and "&gt;next" for the state it moves on to once played.</summary>
		static RuntimeAnimatorController Controller(string states)
		{
			var controller = new RuntimeAnimatorController();
			foreach (var words in states.Split('+').Select(s => s.Split(' ')))
			{
				var state = new RuntimeAnimatorController.State { clip = new AnimationClip { name = words[0], length = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) } };
				foreach (var w in words.Skip(2))
					if (w.StartsWith(">")) state.next = w.Substring(1);
					else if (!w.Contains('@')) state.behaviours.Add((StateMachineBehaviour)ScriptableObject.CreateInstance(game.GetType(w)));
				state.clip.events = words.Where(w => w.Contains('@')).Select(w => new AnimationEvent { functionName = w.Split('@')[0], time = float.Parse(w.Split('@')[1], System.Globalization.CultureInfo.InvariantCulture) }).ToArray();
				controller.states.Add(state);
			}
			return controller;
		}

		static object Referenced(Transform target, Type type)
		{
			return type == typeof(GameObject) ? target.gameObject : type == typeof(Transform) ? target : (object)target.GetComponent(type);
		}

		/// <summary>A script's unset references to the scene's scripts are wired to them (the one of the field's name below it first); its engine and plug-in references (GameObject, Transform, Text, Image, a tween, …) get blank objects below it.</summary>
		static void FillReferences(Component c, List<Component> scene)
		{
			var type = c.GetType();
			if (type.Assembly != game) return;
			for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.GetValue(c) as UnityEngine.Object != null) continue;
					if (f.FieldType.Assembly == game && typeof(Component).IsAssignableFrom(f.FieldType)) { var own = c.transform.Find(f.Name); f.SetValue(c, (own == null ? null : own.GetComponent(f.FieldType)) ?? scene.FirstOrDefault(o => f.FieldType.IsInstanceOfType(o))); continue; }
					if (f.FieldType.Assembly != typeof(GameObject).Assembly && f.FieldType.Assembly != typeof(iTween).Assembly) continue;
					if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
					else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
					else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) { var g = Child(c.gameObject, f.Name); f.SetValue(c, g.GetComponent(f.FieldType) ?? g.AddComponent(f.FieldType)); }
				}
		}

		/// <summary>n blank placeholders, as an array value.</summary>
		static string Blanks(int n) { return string.Join("+", Enumerable.Repeat("blank", n)); }

		static string[] Join(params object[] parts) { return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray(); }

		/// <summary>The scene's object of that name below the script when listed, else a blank one.</summary>
		static GameObject Child(GameObject parent, string name)
		{
			var listed = parent.transform.Find(name);
			if (listed != null) return listed.gameObject;
			var child = new GameObject(name);
			child.AddComponent<RectTransform>();
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
