using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class StoryTests : GameTest
	{
		static readonly Assembly Game = typeof(Adventure).Assembly;

		const string DialogTree = "RootDialog/BackGround/ImageBlackBack:Image|RootDialog/BackGround/ImageClearBack:Image|RootDialog/Dialog/TextBox/ImageTitle:Image"
			+ "|RootDialog/Dialog/TextBox/ImageTitle/TextTitle:Text|RootDialog/Dialog/TextBox/TextScrollView:ScrollRect|RootDialog/Dialog/TextBox/TextScrollView/ScrollbarVertical"
			+ "|RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text:Text|RootDialog/Dialog/ButtonClose:Button|RootDialog/Dialog/ButtonBox/YesNo/ButtonYes:Button"
			+ "|RootDialog/Dialog/ButtonBox/YesNo/ButtonYes/Text:Text|RootDialog/Dialog/ButtonBox/YesNo/ButtonNo:Button|RootDialog/Dialog/ButtonBox/YesNo/ButtonNo/Text:Text"
			+ "|RootDialog/Dialog/ButtonBox/Ok/ButtonOk:Button|RootDialog/Dialog/ButtonBox/Ok/ButtonOk/Text:Text";

		/// <summary>
		/// The "adv" scene: the story player with what it looks up by name (the characters' slots, cameras and textures, the message window, the background),
		/// its menu, backlog, skip dialog, choices, title card and effects, and the script reader.
		/// </summary>
		static IEnumerable<string> AdvScene()
		{
			yield return "DramaSystem:DramaSystem";
			foreach (var o in new[] { ":Adventure", "/CanvasUI", "/BgCamera:Camera",
				"/AdvBackGround/BackGroundImage:Image", "/AdvBackGround/BackGroundImage/BackGroundColor:Image",
				"/CharaHolder/Left/CharaLeft", "/CharaHolder/Left/CameraCharaLeft:Camera", "/CharaHolder/Center/CharaCenter", "/CharaHolder/Center/CameraCharaCenter:Camera",
				"/CharaHolder/Right/CharaRight", "/CharaHolder/Right/CameraCharaRight:Camera",
				"/AdvCharaTextures/Textures/Left/ImageLeft:RawImage", "/AdvCharaTextures/Textures/Center/ImageCenter:RawImage",
				"/AdvCharaTextures/Textures/Right/ImageRight:RawImage", "/AdvCharaTextures/CharaTextureCamera:Camera",
				"/AdvMessage:AdvMessage", "/AdvMessage/FieldText/TextMessageBG:Image", "/AdvMessage/FieldText/TextMessage:Text",
				"/AdvMessage/FieldText/FieldName/TextNameBG:Image", "/AdvMessage/FieldText/FieldName/TextName:Text",
				"/AdvMessage/FieldText/NextCursor/CursorImage:RawImage", "/AdvMessage/ButtonAllwindow:Button",
				"/AdvSelect:AdvSelect", "/AdvMenu:AdvOption", "/AdvMenu/Arrow", "/BackLogMenu:BackLogMenu", "/BackLogMenu/LogPrefab/Name:Text", "/BackLogMenu/LogPrefab/Message:Text",
				"/AdvSkipDialog:AdvSkipDialog", "/AdvSkipDialog/SkipDialog:GeneralDialog",
				"/AdvTitle:AdvTitle", "/AdvEffect:AdvEffect", "/AdvItem:AdvItem", "/AdvChara:AdvChara", "/AdvResume:AdvResume" })
				yield return "Adventure" + o;
			foreach (var d in DialogTree.Split('|')) yield return "Adventure/AdvSkipDialog/SkipDialog/" + d;
		}

		/// <summary>
		/// Makes a scene's objects as its scene file holds them: each line "root/child/…:Script,Script". The scripts' unset references are wired as the
		/// scene wires them (to the scene's script of that type; to the object listed below the script under the field's name, else a blank one), then
		/// <paramref name="inspector"/> sets the other values the scene holds, and the roots wake in order.
		/// </summary>
		static List<Component> MakeScene(IEnumerable<string> lines, Action<List<Component>> inspector)
		{
			var roots = new List<GameObject>();
			var scripts = new List<Component>();
			foreach (var line in lines)
			{
				var parts = line.Split(':');
				GameObject node = null;
				foreach (var name in parts[0].Split('/'))
				{
					var found = node == null ? roots.FirstOrDefault(r => r.name == name) : node.transform.Find(name)?.gameObject;
					if (found == null)
					{
						found = new GameObject(name);
						found.AddComponent<RectTransform>();
						if (node == null) { found.SetActive(false); roots.Add(found); }
						else found.transform.SetParent(node.transform, false);
					}
					node = found;
				}
				if (parts.Length > 1)
					foreach (var type in parts[1].Split(','))
						scripts.Add(node.AddComponent(Game.GetType(type) ?? typeof(GameObject).Assembly.GetTypes().First(t => t.Name == type)));
			}
			foreach (var c in scripts.Where(s => s.GetType().Assembly == Game).ToList())
				for (var t = c.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(c) as UnityEngine.Object != null) continue;
						if (f.FieldType.Assembly == Game) { f.SetValue(c, scripts.FirstOrDefault(f.FieldType.IsInstanceOfType)); continue; }
						if (f.FieldType != typeof(GameObject) && !typeof(Component).IsAssignableFrom(f.FieldType) || f.FieldType.IsAbstract) continue;
						var child = c.transform.Find(f.Name)?.gameObject;
						if (child == null)
						{
							child = new GameObject(f.Name);
							child.AddComponent<RectTransform>();
							child.transform.SetParent(c.transform, false);
						}
						f.SetValue(c, f.FieldType == typeof(GameObject) ? child : child.GetComponent(f.FieldType) ?? child.AddComponent(f.FieldType));
					}
			inspector(scripts);
			foreach (var r in roots) r.SetActive(true);
			return scripts;
		}

		static List<Sprite> Sprites(int n)
		{
			return Enumerable.Range(0, n).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f))).ToList();
		}

		static List<GameObject> Marks(Component under, string name)
		{
			return Enumerable.Range(0, 3).Select(i =>
			{
				var go = new GameObject(name + i);
				go.transform.SetParent(under.transform, false);
				return go;
			}).ToList();
		}

		/// <summary>The story player of the "adv" scene, once the scene is loaded.</summary>
		Adventure story;

		T Part<T>(string path) where T : Component { return story.transform.Find(path).GetComponent<T>(); }

		/// <summary>Puts the "adv" scene in place when the program loads it; other scenes come from the host.</summary>
		void LoadAdvFromTheTest()
		{
			SceneManager.SceneLoader = (name, mode) =>
			{
				if (name != "adv") { Host.Scenes.Load(name); return; }
				// The values the scene sets in the inspector: the backlog and background switched on, the title's and name plate's pictures,
				// the choices' marks, the canvas size, the window's tap; the choices and the auto mark start hidden.
				MakeScene(AdvScene(), scene =>
				{
					var adv = story = scene.OfType<Adventure>().First();
					SetField(adv, "useBackLog", true);
					SetField(adv, "useBackGroundChange", true);
					adv._AdvTitle._TitleSprite = Sprites(7);
					scene.OfType<AdvMessage>().First()._nameSprites = Sprites(3);
					((RectTransform)adv.transform.Find("CanvasUI")).sizeDelta = new Vector2(1280, 720);
					adv.transform.Find("AdvMessage/ButtonAllwindow").GetComponent<Button>().onClick.AddListener(adv.OnClickedAllWindowButton);
					var select = scene.OfType<AdvSelect>().First();
					select._LeftSelected = Marks(select, "LeftSelected");
					select._RightSelected = Marks(select, "RightSelected");
					foreach (var hidden in new Component[] { select.ButtonSelectA, select.ButtonSelectB, select.ButtonSelectC, select.SelectBG.transform, adv._AutoButton })
						hidden.gameObject.SetActive(false);
				});
			};
		}

		/// <summary>A returning player at home (RootMenu), with the scene change done and the home's requests answered.</summary>
		void AtHome(Action beforeStart = null, Action shipped = null)
		{
			StartUntilScene("Boot");
			string guid = null;
			ModelManager.SetCoroutine(APIManager.Instance.Login("テスト", r => guid = r.guid));
			RunUntil(() => guid != null);
			if (beforeStart != null) beforeStart();
			EngineLoop.Reset();
			if (shipped != null) shipped();
			int served = Server.Served.Count;
			StartUntilScene("RootMenu");
			RunUntil(() => !SceneChangeManager.SceneChanging && Server.Served.Skip(served).Contains("get-user-data") && !APIManager.Instance.IsConnect());
		}

		/// <summary>Runs frames until the message window's next cursor shows (the line is out), returning the message text of each frame.</summary>
		static List<string> TypeOut(Text message, GameObject cursor, int maxFrames = 2000)
		{
			var texts = new List<string>();
			for (int i = 0; i < maxFrames && !cursor.activeSelf; i++)
			{
				EngineLoop.Frame();
				texts.Add(message.text);
			}
			Assert.True(cursor.activeSelf, "the line never ended: " + message.text + "\n" + string.Join("\n", EngineLoop.Exceptions));
			return texts;
		}

		/// <summary>No exception was thrown in the story player, the home talk, the tutorials' bookkeeping or the splash (other screens' faults are theirs).</summary>
		static void AssertStoryCodeThrewNothing()
		{
			var story = new System.Text.RegularExpressions.Regex(@"^\s*at (Adventure|Adv\w+|BackLogMenu|DramaSystem|Communication|TutorialManager|AutoSequenceWindow|LogoWindow)[.<]");
			Assert.DoesNotContain(EngineLoop.Exceptions, e => story.IsMatch(e.StackTrace.Split('\n')[0]));
		}

		/// <summary>Each change of the text adds one character to what was there.</summary>
		static void AssertTypedOneByOne(List<string> texts)
		{
			for (int i = 1; i < texts.Count; i++)
				if (texts[i] != texts[i - 1])
				{
					Assert.StartsWith(texts[i - 1], texts[i]);
					Assert.Equal(texts[i - 1].Length + 1, texts[i].Length);
				}
		}

		/// <summary>Story XML in the shipped story's format: every column of the shipped first order, with these values.</summary>
		static string Story(params (int id, int category, string name, string message, string centerModel)[] orders)
		{
			var template = XDocument.Parse(Resources.Load<TextAsset>("xml/AdvScenario1").text).Root.Element("ScriptOrders").Element("Order");
			return new XDocument(new XElement("Dramascript", new XElement("ScriptOrders", orders.Select(o =>
			{
				var order = new XElement(template);
				foreach (var e in order.Elements().Where(e => e.Name.LocalName.StartsWith("s_"))) e.Value = "";
				order.Element("i_id").Value = o.id.ToString();
				order.Element("i_category_id").Value = o.category.ToString();
				order.Element("s_chara_name").Value = o.name;
				order.Element("s_message").Value = o.message;
				order.Element("s_center_model").Value = o.centerModel ?? "";
				return order;
			})))).ToString();
		}

		/// <summary>A story opened as its callers open one: the story cached with its event, then the "adv" scene; returns once its first line is typing.</summary>
		Adventure PlayStory(string xml)
		{
			AssetBundle.Shipped["adv_scenario1/test_story"] = new TextAsset(xml);
			CacheManager.Instance.SetGroupCache("StoryData", new UserDataModel.StoryData { scene_name = "test_story.xml" });
			CacheManager.Instance.SetGroupCache("EventData", new UserDataModel.EventData());
			LoadAdvFromTheTest();
			SceneChangeManager.Instance.startChangeScene("adv");
			RunUntil(() => story != null && Part<Text>("AdvMessage/FieldText/TextMessage").text.Length > 0);
			return story;
		}

		/// <summary>The assistant's story model as its bundle holds it, outside the scene.</summary>
		static void ShipAssistantModel()
		{
			var assets = new GameObject("Assets");
			assets.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(assets);
			var model = new GameObject("ch0001_adv");
			model.transform.SetParent(assets.transform, false);
			model.AddComponent<CharaAdvSetting>();
			AssetBundle.Shipped["adv/ch0001_adv/ch0001_adv"] = model;
		}

		public override void Dispose()
		{
			Adventure.setTutorialData(null);
			TutorialManager.SecondTutorial = false;
			base.Dispose();
		}

		[Fact]
		public void AStoryTypesItsLinesRunsItsTagsWhereTheyStandFollowsTheChoiceFillsTheBacklogThenOpensTheResult()
		{
			AtHome();
			string player = ModelManager.UserDataModel.user_param.name;
			LoadAdvFromTheTest();
			SceneChangeManager.Instance.startChangeScene("adv");
			RunUntil(() => story != null);
			var adv = story;
			Text message = Part<Text>("AdvMessage/FieldText/TextMessage"), name = Part<Text>("AdvMessage/FieldText/FieldName/TextName");
			var cursor = Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject;
			var background = Part<Image>("AdvBackGround/BackGroundImage");

			// The shipped story's first line, typed slower up to its {text_speed_end}, with the player's name in it.
			RunUntil(() => message.text.Length > 0);
			var line1 = TypeOut(message, cursor);
			string first = player + "さん、ようこそ。";
			Assert.Equal(first + "ここが工房です。", message.text);
			Assert.Equal("ナビ", name.text);
			Assert.Equal("BG_01", background.sprite.name);
			AssertTypedOneByOne(line1);
			var grown = Enumerable.Range(1, line1.Count - 1).Where(i => line1[i].Length > line1[i - 1].Length).ToList();
			double slow = (grown[first.Length - 1] - grown[0]) / (double)(first.Length - 1);
			double fast = (grown.Last() - grown[first.Length + 1]) / (double)(grown.Count - first.Length - 2);
			Assert.True(slow > 1.5 * fast, "frames a character: " + slow + " before the speed's end, " + fast + " after");

			// The second line plays its sound where "ベル" starts and waits a second after "鳴りました。".
			adv.OnClickedAllWindowButton();
			string atSound = null;
			int waited = 0;
			for (int i = 0; i < 2000 && !cursor.activeSelf; i++)
			{
				EngineLoop.Frame();
				if (atSound == null && UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.clip != null && s.clip.name == "se001")) atSound = message.text;
				if (message.text == "扉を開けるとベルが鳴りました。") waited++;
			}
			Assert.Equal("扉を開けるとベ", atSound);
			Assert.InRange(waited, 55, 70);
			Assert.Equal("扉を開けるとベルが鳴りました。少し待ってくださいね。", message.text);

			// In auto mode the next line comes two seconds after the line is out, with no tap.
			Thread.Sleep(600);
			adv._AdvOption.ClickAutoButton();
			float shown = Time.time;
			RunUntil(() => !cursor.activeSelf);
			Assert.InRange(Time.time - shown, 1.9f, 2.2f);
			adv._AdvOption.ClickAutoButton();

			// The third line changes the background first, then offers the choice.
			RunUntil(() => background.sprite.name == "BG_02");
			Assert.Equal("さ", message.text);
			var select = Part<AdvSelect>("AdvSelect");
			RunUntil(() => select.ButtonSelectB.gameObject.activeSelf);
			Assert.Equal("さて、どちらへ行きますか？", message.text);
			Assert.Equal(new[] { "工房の奥へ", "町へ出る" }, new[] { select.TextSelectA.text, select.TextSelectB.text });
			Assert.True(select.ButtonSelectA.gameObject.activeSelf);

			// Taking the second choice plays its line, whose jump leads to the last line.
			select.ButtonSelectB.onClick.Invoke();
			TypeOut(message, cursor);
			Assert.Equal("町は今日もにぎやかです。", message.text);
			RunUntil(() => !select.ButtonSelectB.gameObject.activeSelf);
			adv.OnClickedAllWindowButton();
			RunUntil(() => message.text.Length > 0);
			adv.OnClickedAllWindowButton();
			Assert.Equal("今日はここまで。また来てくださいね。", message.text);

			// The backlog lists every line once and the choice taken, in order.
			Thread.Sleep(600);
			adv._AdvOption.ClickOpenMenu();
			var backlog = adv._compBackLogMenu;
			RunUntil(() => backlog.show_backlog);
			var rows = backlog.ObjContent.transform.Cast<Transform>().Select(r => string.Join("|", r.GetComponentsInChildren<Text>().Select(t => t.text))).ToList();
			string chose = "<color=\"#37fffb\">";
			Assert.Equal(new[] {
				"[ナビ]|" + first + "ここが工房です。", "[ナビ]|扉を開けるとベルが鳴りました。少し待ってくださいね。", "[ナビ]|さて、どちらへ行きますか？",
				"[" + chose + player + "</color>]|" + chose + "町へ出る</color>", "[ナビ]|町は今日もにぎやかです。", "[ナビ]|今日はここまで。また来てくださいね。" }, rows);
			backlog.closeMenu();
			AssertStoryCodeThrewNothing();

			// A tap after the last line ends the story; a story with no stage data goes on to the stage result.
			adv.OnClickedAllWindowButton();
			RunUntil(() => SceneManager.GetActiveScene().name == "StageResult");
		}

		[Fact]
		public void AStoryTutorialTakesOverItsSceneAndOnceSkippedIsMarkedPassedWithTheServerToldThenTheSceneOpens()
		{
			// A player who has seen every story tutorial but the assembly screen's, with the second tutorial (its parts) pending.
			AtHome(() =>
			{
				var seen = new TutorialProgress { progressFlg = TutorialADVFlg.MAX & ~TutorialADVFlg.DollPuzzle };
				APIManager.Instance.SaveData("tutorialProgressData", ref seen);
			});
			var user = ModelManager.UserDataModel.user_param;
			user.tutorial_flag = 0;
			user.tutorial_progress &= ~(int)TutorialManager.TutorialFlg.SECOND;
			TutorialManager.SecondTutorial = true;
			AssetBundle.Shipped["adv_scenario0/tuto_dollPuzzle"] = Resources.Load<TextAsset>("xml/AdvScenario1");
			LoadAdvFromTheTest();
			int served = Server.Served.Count;

			SceneChangeManager.Instance.startChangeScene("PuzzleMenu");
			RunUntil(() => story != null && Part<Text>("AdvMessage/FieldText/TextMessage").text.Length > 0);
			Assert.Equal("adv", SceneManager.GetActiveScene().name);
			Assert.Equal("ナビ", Part<Text>("AdvMessage/FieldText/FieldName/TextName").text);

			// Skipped from the story's menu: the skip dialog's yes.
			Thread.Sleep(600);
			story._AdvOption.ClickSkipButton();
			var skip = Part<AdvSkipDialog>("AdvSkipDialog");
			RunUntil(() => skip.show_skip_dialog);
			Part<Button>("AdvSkipDialog/SkipDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").onClick.Invoke();
			RunUntil(() => SceneManager.GetActiveScene().name == "PuzzleMenu");

			Assert.Equal(new[] { "set-tutorial-flag", "set-user-data" }, Server.Served.Skip(served).Where(c => c.StartsWith("set-")).Take(2));
			Assert.Equal(1f, Time.timeScale);
			var saved = new TutorialProgress();
			APIManager.Instance.LoadData("tutorialProgressData", ref saved);
			Assert.Equal(TutorialADVFlg.MAX, saved.progressFlg);
			Assert.True(user.TutorialFlg);
			Assert.True(TutorialManager.checkEndTutorial(TutorialManager.TutorialFlg.SECOND));
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void TouchingTheAssistantAtHomeStartsARandomTalkOfItsOwnAndTheTalkRunsToItsEnd()
		{
			AtHome(shipped: () =>
			{
				new GameObject("DramaSystem").AddComponent<DramaSystem>();
				ShipAssistantModel();
				AssetBundle.Shipped["commu/CommuScenario_ch0001_00"] = new TextAsset(Story(
					(1, 1, "アリス", "おはようございます。", null), (2, 1, "アリス", "今日もよろしくね。{jump=end}", null),
					(3, 2, "アリス", "お茶にしましょうか。{jump=end}", null),
					(4, 3, "アリス", "{player}さん、呼びました？{jump=end}", null)));
			});
			string player = ModelManager.UserDataModel.user_param.name;
			var home = UnityEngine.Object.FindObjectOfType<Communication>();
			UnityEngine.Object.FindObjectOfType<AdvMessage>()._nameSprites = Sprites(3);
			var message = GameObject.Find("AdvMessage/FieldText/TextMessage").GetComponent<Text>();
			var name = GameObject.Find("AdvMessage/FieldText/FieldName/TextName").GetComponent<Text>();
			var cursor = GameObject.Find("AdvMessage/FieldText/NextCursor/CursorImage");
			RunUntil(() => GameObject.Find("CharaHolder/Center/CharaCenter/ch0001_00") != null);

			UnityEngine.Random.InitState(11);
			var openings = new List<string>();
			for (int talk = 0; talk < 6; talk++)
			{
				EngineLoop.RunFrames(40);
				home.OnTouchChara();
				Assert.True(home.IsCharaTouchExclusive);
				RunUntil(() => message.text.Length > 0);
				TypeOut(message, cursor);
				Assert.Equal("アリス", name.text);
				openings.Add(message.text);
				if (message.text == "おはようございます。")
				{
					home.OnClickedAllWindowButton();
					TypeOut(message, cursor);
					Assert.Equal("今日もよろしくね。", message.text);
				}
				home.OnClickedAllWindowButton();
				Assert.False(home.IsCharaTouchExclusive);
				Assert.Equal("", message.text);
			}
			Assert.Subset(new HashSet<string> { "おはようございます。", "お茶にしましょうか。", player + "さん、呼びました？" }, new HashSet<string>(openings));
			Assert.True(openings.Distinct().Count() > 1, string.Join(",", openings));
			AssertStoryCodeThrewNothing();
		}

		/// <summary>A splash screen as its scene holds it: played on start, its next event counted.</summary>
		static LogoWindow Splash(Action next)
		{
			return MakeScene(new[] { "Logo:LogoWindow" }, scene =>
			{
				SetField(scene[0], "PlayOnAwake", true);
				GetField<UnityEngine.Events.UnityEvent>(scene[0], "NextEvent").AddListener(() => next());
			}).OfType<LogoWindow>().First();
		}

		[Fact]
		public void TheLogoShowsASecondFadesOutThenFiresItsNextEventOnceAndATapCutsItShort()
		{
			int fired = 0;
			var logo = Splash(() => fired++);
			var group = GetField<CanvasGroup>(logo, "Group");
			EngineLoop.RunFrames(60);
			Assert.Equal(1f, group.alpha);
			EngineLoop.RunFrames(30);
			Assert.InRange(group.alpha, 0.4f, 0.6f);
			Assert.Equal(0, fired);
			RunUntil(() => fired > 0, 60);
			Assert.Equal(0f, group.alpha);
			Assert.False(logo.gameObject.activeSelf);
			EngineLoop.RunFrames(60);
			Assert.Equal(1, fired);

			int cut = 0;
			var tapped = Splash(() => cut++);
			EngineLoop.RunFrames(20);
			Input.SetMouseButton(0, true);
			EngineLoop.Frame();
			Input.SetMouseButton(0, false);
			EngineLoop.Frame();
			Assert.Equal(1, cut);
			Assert.Equal(0f, GetField<CanvasGroup>(tapped, "Group").alpha);
			Assert.False(tapped.gameObject.activeSelf);
		}

		[Fact]
		public void TagsRunAtTheVisibleCharacterTheyStandAtAFontTagWrapsEachCharacterAndJumpEndEndsTheStory()
		{
			AtHome();
			var adv = PlayStory(Story((1, 1, "ナビ", "{font=#ff0000^40}赤い{font=end}花{se=se001^1}が咲く{wait=1}よ。{jump=end}", null), (2, 1, "ナビ", "ここは見えない。", null)));
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			var cursor = Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject;
			Func<string, string> red = c => "<size=\"40\"><color=\"#ff0000\">" + c + "</color></size>";
			var steps = new[] { red("赤"), red("い"), "花", "が", "咲", "く", "よ", "。" };
			var typed = new List<string> { message.text };
			string atSound = null;
			int waited = 0;
			for (int i = 0; i < 2000 && !cursor.activeSelf; i++)
			{
				EngineLoop.Frame();
				if (message.text != typed.Last()) typed.Add(message.text);
				if (atSound == null && UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.clip != null && s.clip.name == "se001")) atSound = message.text;
				if (message.text == string.Concat(steps.Take(6))) waited++;
			}
			Assert.Equal(Enumerable.Range(1, steps.Length).Select(n => string.Concat(steps.Take(n))), typed);
			Assert.Equal(string.Concat(steps.Take(4)), atSound);
			Assert.InRange(waited, 55, 70);

			adv.OnClickedAllWindowButton();
			RunUntil(() => SceneManager.GetActiveScene().name == "StageResult");
			Assert.DoesNotContain("ここは見えない。", typed);
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void ASecondChoiceAnswersOnlyItsOwnButtonsAndTheBacklogKeepsEachChoiceTakenOnce()
		{
			AtHome();
			var adv = PlayStory(Story(
				(1, 1, "ナビ", "どちらへ？{select_a=右へ^1001}{select_b=左へ^1002}", null), (2, 1, "ナビ", "もう一度。{select_a=上へ^1003}{select_b=下へ^1004}", null),
				(3, 1, "ナビ", "おしまい。", null), (1001, 1, "ナビ", "右です。{jump=scene^2}", null), (1002, 1, "ナビ", "左です。{jump=scene^2}", null),
				(1003, 1, "ナビ", "上です。{jump=scene^3}", null), (1004, 1, "ナビ", "下です。{jump=scene^3}", null)));
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			var cursor = Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject;
			var select = Part<AdvSelect>("AdvSelect");
			Action<Button> choose = button =>
			{
				RunUntil(() => button.gameObject.activeSelf);
				button.onClick.Invoke();
				TypeOut(message, cursor);
				RunUntil(() => !button.gameObject.activeSelf);
			};

			choose(select.ButtonSelectA);
			Assert.Equal("右です。", message.text);
			adv.OnClickedAllWindowButton();
			choose(select.ButtonSelectA);
			Assert.Equal("上です。", message.text);
			adv.OnClickedAllWindowButton();
			TypeOut(message, cursor);
			Assert.Equal("おしまい。", message.text);

			var backlog = adv._compBackLogMenu;
			backlog.openMenu();
			var rows = backlog.ObjContent.transform.Cast<Transform>().Select(r => r.GetComponentsInChildren<Text>()[1].text).ToList();
			backlog.closeMenu();
			Assert.Equal(new[] { "どちらへ？", "<color=\"#37fffb\">右へ</color>", "右です。", "もう一度。", "<color=\"#37fffb\">上へ</color>", "上です。", "おしまい。" }, rows);
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void AModelFadesInADirectModelAppearsAtOnceUnderItsOwnNameAndDeleteDirectEmptiesTheSlot()
		{
			AtHome(shipped: ShipAssistantModel);
			var adv = PlayStory(Story((1, 1, "アリス", "いらっしゃい。", "ch0001_00"), (2, 1, "アリス", "すぐ来ました。", "ch0001_00_direct"),
				(3, 1, "アリス", "またね。", "delete_direct")));
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			var cursor = Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject;
			var slot = Part<Transform>("CharaHolder/Center/CharaCenter");
			var picture = Part<RawImage>("AdvCharaTextures/Textures/Center/ImageCenter");

			Assert.Equal(new[] { "ch0001_00" }, slot.Cast<Transform>().Select(c => c.name));
			Assert.True(picture.color.a < 1f);
			TypeOut(message, cursor);
			RunUntil(() => picture.color.a >= 1f, 60);

			adv.OnClickedAllWindowButton();
			EngineLoop.Frame();
			Assert.Equal(new[] { "ch0001_00_direct" }, slot.Cast<Transform>().Select(c => c.name));
			Assert.True(slot.gameObject.activeSelf);
			Assert.True(picture.color.a >= 1f);
			TypeOut(message, cursor);

			adv.OnClickedAllWindowButton();
			EngineLoop.Frame();
			Assert.False(slot.gameObject.activeSelf);
			Assert.Empty(slot.Cast<Transform>());
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void CancellingTheSkipDialogAtOnceLeavesTimeRunningAndTheStoryTyping()
		{
			AtHome();
			var adv = PlayStory(Story((1, 1, "ナビ", "ゆっくり読んでくださいね。まだまだ続きますよ。", null)));
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			var skip = Part<AdvSkipDialog>("AdvSkipDialog");

			Thread.Sleep(600);
			adv._AdvOption.ClickSkipButton();
			RunUntil(() => skip.show_skip_dialog);
			Part<Button>("AdvSkipDialog/SkipDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonNo").onClick.Invoke();
			Assert.False(skip.show_skip_dialog);
			int shown = message.text.Length;
			EngineLoop.RunFrames(60);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(message.text.Length > shown + 5, message.text);
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void AStoryTutorialIsChosenOnlyForItsMappedSceneWhileUnseenAndTheServerCountsThemUnfinished()
		{
			AtHome();
			var user = ModelManager.UserDataModel.user_param;
			Assert.Null(TutorialManager.checkAdvTutorial("DollList"));

			user.tutorial_flag = 0;
			var dolls = TutorialManager.checkAdvTutorial("DollList");
			Assert.Equal(("tuto_dollList", "DollList", TutorialADVFlg.DollList), (dolls.loadScenario, dolls.nextSceneName, dolls.m_checkFlg));
			Assert.Equal("tuto_prologue", TutorialManager.checkAdvTutorial("RootMenu").loadScenario);
			Assert.Null(TutorialManager.checkAdvTutorial("Gacha"));

			// Passing one leaves the others pending and tells the server nothing while some are unseen.
			int served = Server.Served.Count;
			bool back = false;
			ModelManager.SetCoroutine(TutorialManager.savePassAdvTutorial(TutorialADVFlg.DollList, () => back = true));
			RunUntil(() => back);
			Assert.Null(TutorialManager.checkAdvTutorial("DollList"));
			Assert.Equal("tuto_partsList", TutorialManager.checkAdvTutorial("PartsList").loadScenario);
			Assert.DoesNotContain("set-user-data", Server.Served.Skip(served));

			// With the story tutorials done, only the second tutorial's story remains, at the assembly screen.
			user.tutorial_flag = 1;
			user.tutorial_progress &= ~(int)TutorialManager.TutorialFlg.SECOND;
			TutorialManager.SecondTutorial = true;
			Assert.Null(TutorialManager.checkAdvTutorial("PartsList"));
			Assert.Equal("tuto_ingame05", TutorialManager.checkAdvTutorial("PuzzleMenu").loadScenario);
		}

		/// <summary>A story opened as its callers open one (the story, its event's locale data when it has one, the event cached), played and tapped to its end.</summary>
		void PlayCachedStoryToItsEnd(string bundleAsset, UserDataModel.StoryData storyData, UserDataModel.EventLocaleData locale)
		{
			AssetBundle.Shipped[bundleAsset] = new TextAsset(Story((1, 1, "ナビ", "おしまい。{jump=end}", null)));
			CacheManager.Instance.SetGroupCache("StoryData", storyData);
			if (locale != null) CacheManager.Instance.SetGroupCache("EventLocaleData", locale);
			CacheManager.Instance.SetGroupCache("EventData", new UserDataModel.EventData());
			story = null;
			RunUntil(() => !SceneChangeManager.SceneChanging);
			SceneChangeManager.Instance.startChangeScene("adv");
			RunUntil(() => story != null && Part<Text>("AdvMessage/FieldText/TextMessage").text.Length > 0);
			story.OnClickedAllWindowButton();
			Assert.Equal("おしまい。", Part<Text>("AdvMessage/FieldText/TextMessage").text);
			story.OnClickedAllWindowButton();
		}

		[Fact]
		public void AStoryFromTheArchiveReturnsToTheTownAndAnEventEpisodesStoryGoesOnToItsReward()
		{
			AtHome();
			LoadAdvFromTheTest();
			PlayCachedStoryToItsEnd("adv_scenario1/old_story", new UserDataModel.StoryData { scene_name = "old_story.xml", archive_flag = true }, null);
			RunUntil(() => SceneManager.GetActiveScene().name == "town_map");

			PlayCachedStoryToItsEnd("adv_scenario1/event_story", new UserDataModel.StoryData { scene_name = "event_story.xml" }, new UserDataModel.EventLocaleData { ep_id = 3 });
			RunUntil(() => SceneManager.GetActiveScene().name == "EventReward");
			AssertStoryCodeThrewNothing();
		}

		/// <summary>An in-game tutorial's story: the town opens it with the event of type 7; the story to play follows the tutorial's progress.</summary>
		void PlayInGameTutorialStory(int progress, string scenario)
		{
			ModelManager.UserDataModel.user_param.ingame_tutorial_progress = progress;
			PlayCachedStoryToItsEnd("adv_scenario0/" + scenario, new UserDataModel.StoryData { scene_name = "unused" },
				new UserDataModel.EventLocaleData { event_type = 7, event_data = new[] { new UserDataModel.EventData() } });
		}

		[Fact]
		public void AnInGameTutorialStoryIsPickedByProgressAndItsEndSavesTheNextStepThenOpensItsStageOrAtTheLastStepTheTown()
		{
			AtHome();
			ModelManager.UserDataModel.user_param.ingame_tutorial_flag = 0;
			LoadAdvFromTheTest();
			int served = Server.Served.Count;
			PlayInGameTutorialStory(2, "tuto_ingame01");
			RunUntil(() => SceneManager.GetActiveScene().name == "inGame");
			Assert.Contains("set-user-data", Server.Served.Skip(served));
			Assert.Equal(3, ModelManager.UserDataModel.user_param.ingame_tutorial_progress);
			Assert.Equal(71000002, ((UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false)).stage_id);

			served = Server.Served.Count;
			PlayInGameTutorialStory(6, "tuto_ingame03");
			RunUntil(() => SceneManager.GetActiveScene().name == "town_map");
			Assert.Contains("set-user-data", Server.Served.Skip(served));
			var user = ModelManager.UserDataModel.user_param;
			Assert.Equal((0, 1), (user.ingame_tutorial_progress, user.ingame_tutorial_flag));
			Assert.True(TutorialManager.checkEndTutorial(TutorialManager.TutorialFlg.INGAME));
			AssertStoryCodeThrewNothing();
		}
	}
}
