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

		/// <summary>The story player of the host's "adv" scene, while that scene is loaded.</summary>
		static Adventure story { get { var go = Host.Player.Find("Adventure"); return go == null || SceneManager.GetActiveScene().name != "adv" ? null : go.GetComponent<Adventure>(); } }

		static T Part<T>(string path) where T : Component { return story.transform.Find(path).GetComponent<T>(); }

		/// <summary>The player's tap on the object at that path, then frames until the program idles a moment.</summary>
		static void Tap(string path)
		{
			Assert.True(Host.Player.Tap(path), "nothing to tap at " + path);
			EngineLoop.RunFrames(5);
		}

		/// <summary>A returning player at home (RootMenu), with the scene change done and the home's requests answered.</summary>
		void AtHome(Action beforeStart = null)
		{
			Registered("テスト", beforeStart);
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
			var story = new System.Text.RegularExpressions.Regex(@"^\s*at (Adventure|Adv\w+|BackLogMenu|DramaSystem|Communication|TutorialManager|AutoSequenceWindow|LogoWindow|NoticeWindow)[.<]");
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
			SceneChangeManager.Instance.startChangeScene("adv");
			RunUntil(() => story != null && Part<Text>("AdvMessage/FieldText/TextMessage").text.Length > 0);
			return story;
		}

		public override void Dispose()
		{
			Adventure.setTutorialData(null);
			TutorialManager.SecondTutorial = false;
			base.Dispose();
		}

		[Fact]
		public void AStoryQuestTypesItsLinesRunsItsTagsWhereTheyStandTakesAChoiceFillsTheBacklogOnThePlayersTapsThenGoesToItsResult()
		{
			AtHome();
			string player = ModelManager.UserDataModel.user_param.name;
			// As the town opens a new story quest: its story, its event and its stage.
			CacheManager.Instance.SetGroupCache("StoryData", new UserDataModel.StoryData { scene_name = "adv_0101" });
			CacheManager.Instance.SetGroupCache("EventLocaleData", new UserDataModel.EventLocaleData { sub_type = 2, event_data = new[] { new UserDataModel.EventData { stage_id = 10000101 } } });
			CacheManager.Instance.SetGroupCache("EventData", new UserDataModel.EventData { stage_id = 10000101 });
			SceneChangeManager.Instance.startChangeScene("adv");
			RunUntil(() => story != null && Part<Text>("AdvMessage/FieldText/TextMessage").text.Length > 0);
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			var cursor = Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject;
			var background = Part<Image>("AdvBackGround/BackGroundImage");
			const string window = "Adventure/AdvMessage/ButtonAllwindow";

			// The first line, typed one character at a time, slower up to its {text_speed_end}, with the player's name in it.
			var line1 = TypeOut(message, cursor);
			string first = player + "さん、";
			Assert.Equal(first + "目が覚めましたか？", message.text);
			Assert.Equal("ナビ", Part<Text>("AdvMessage/FieldText/FieldName/TextName").text);
			Assert.Equal("BG_01", background.sprite.name);
			Assert.NotNull(Part<Transform>("CharaHolder/Center/CharaCenter/ch0001_00"));
			AssertTypedOneByOne(line1);
			var grown = Enumerable.Range(1, line1.Count - 1).Where(i => line1[i].Length > line1[i - 1].Length).ToList();
			double slow = (grown[first.Length - 1] - grown[0]) / (double)(first.Length - 1);
			double fast = (grown.Last() - grown[first.Length + 1]) / (double)(grown.Count - first.Length - 2);
			Assert.True(slow > 1.5 * fast, "frames a character: " + slow + " before the speed's end, " + fast + " after");

			// The second line plays its sound where "人形" starts and waits a second after "人形工房。".
			Assert.True(Host.Player.Tap(window));
			string atSound = null;
			int waited = 0;
			for (int i = 0; i < 2000 && !cursor.activeSelf; i++)
			{
				EngineLoop.Frame();
				if (atSound == null && UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.clip != null && s.clip.name == "se001")) atSound = message.text;
				if (message.text == "ここは人形工房。") waited++;
			}
			Assert.Equal("ここは人", atSound);
			Assert.InRange(waited, 55, 70);
			Assert.Equal("ここは人形工房。あなたの工房ですよ。", message.text);

			// In auto mode the next line comes two seconds after the line is out, with no tap; it changes the background first,
			// then its choices wait for a tap.
			Thread.Sleep(600);
			float shown = Time.time;
			Assert.True(Host.Player.Tap("Adventure/AdvMenu/Menus/Auto"));
			RunUntil(() => !cursor.activeSelf);
			Assert.InRange(Time.time - shown, 1.9f, 2.2f);
			RunUntil(() => background.sprite.name == "BG_02");
			Assert.Equal("ま", message.text);
			var select = Part<AdvSelect>("AdvSelect");
			RunUntil(() => Host.Player.Find("Adventure/AdvSelect/ButtonSelectB") != null);
			Assert.Equal("まずはどうしますか？", message.text);
			Assert.Equal(new[] { "工房を見て回る", "外の空気を吸う" }, new[] { select.TextSelectA.text, select.TextSelectB.text });
			Tap("Adventure/AdvMenu/Menus/Auto");

			// Taking the second choice plays its line, whose jump leads to the last line.
			Tap("Adventure/AdvSelect/ButtonSelectB");
			TypeOut(message, cursor);
			Assert.Equal("窓の外には、朝の街が広がっています。", message.text);
			Tap(window);
			TypeOut(message, cursor);
			Assert.Equal("これから、よろしくお願いしますね。", message.text);

			// The backlog lists every line once and the choice taken, in order; a tap closes it.
			Thread.Sleep(600);
			Tap("Adventure/AdvMenu/Menus/Log");
			var backlog = Part<BackLogMenu>("BackLogMenu");
			RunUntil(() => backlog.show_backlog);
			var rows = backlog.ObjContent.transform.Cast<Transform>().Select(r => string.Join("|", r.GetComponentsInChildren<Text>().Select(t => t.text))).ToList();
			string chose = "<color=\"#37fffb\">";
			Assert.Equal(new[] {
				"[ナビ]|" + first + "目が覚めましたか？", "[ナビ]|ここは人形工房。あなたの工房ですよ。", "[ナビ]|まずはどうしますか？",
				"[" + chose + player + "</color>]|" + chose + "外の空気を吸う</color>", "[ナビ]|窓の外には、朝の街が広がっています。", "[ナビ]|これから、よろしくお願いしますね。" }, rows);
			Tap("Adventure/BackLogMenu/Close");
			Assert.False(backlog.show_backlog);

			// A tap after the last line ends the story, and a new quest's story goes on to its result.
			Thread.Sleep(600);
			Tap(window);
			RunUntil(() => SceneManager.GetActiveScene().name == "StageResult");
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void ANewPlayerWithTheTutorialsAheadPlaysThePrologueToHomeThenEachScenesStoryOnceTheLastTellingTheServer()
		{
			var server = TutorialServer();
			// A first run: the terms, a name, then the prologue instead of home.
			StartUntilScene("Boot");
			RunUntil(() => Host.Player.Find("Boot/RootUI/TermForUseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes") != null);
			Tap("Boot/RootUI/TermForUseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
			RunUntil(() => Host.Player.Find("Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/TextBox/_nameText") != null);
			Assert.True(Host.Player.Type("Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/TextBox/_nameText", "ミナ"));
			Tap("Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/ButtonBox/Ok/ButtonOk");
			ReadTutorialStory("ようこそ、ミナさん。今日からあなたが工房の主です。", "まずはホームから、工房の中を見てみましょう。", "RootMenu");

			// A story is chosen only for its mapped scene: the doll list, opened for the first time, plays its story first.
			Assert.Null(TutorialManager.checkAdvTutorial("Gacha"));
			var dolls = TutorialManager.checkAdvTutorial("DollList");
			Assert.Equal(("tuto_dollList", "DollList", TutorialADVFlg.DollList), (dolls.loadScenario, dolls.nextSceneName, dolls.m_checkFlg));
			int served = server.Served.Count;
			SceneManager.History.Clear();
			SceneChangeManager.Instance.startChangeScene("DollList");
			RunUntil(() => SceneManager.GetActiveScene().name == SceneChangeManager.SceneType.Adv);
			Assert.DoesNotContain("DollList", SceneManager.History);
			Assert.True(TutorialManager.checkAdvTutorial("DollList").isLoadingWait);
			ReadTutorialStory("ここは人形の一覧です。", "持っている人形を選ぶと、詳しい情報が見られます。", "DollList");
			AssertStoryCodeThrewNothing();

			// Passing one leaves the others pending and tells the server nothing while some are unseen.
			Assert.Null(TutorialManager.checkAdvTutorial("DollList"));
			Assert.True(TutorialManager.checkAdvTutorialFin(TutorialADVFlg.DollList));
			Assert.Equal("tuto_partsList", TutorialManager.checkAdvTutorial("PartsList").loadScenario);
			Assert.DoesNotContain("set-user-data", server.Served.Skip(served));

			// The next start reads the saved progress back.
			EngineLoop.Reset();
			StartUntilScene("RootMenu");
			Assert.Null(TutorialManager.checkAdvTutorial("DollList"));
			Assert.Equal("tuto_partsList", TutorialManager.checkAdvTutorial("PartsList").loadScenario);

			// The last story passed reports the finished tutorial to the server, once.
			served = server.Served.Count;
			bool done = false;
			ModelManager.SetCoroutine(TutorialManager.savePassAdvTutorial(TutorialADVFlg.MAX, () => done = true));
			RunUntil(() => done);
			Assert.True(ModelManager.UserDataModel.user_param.TutorialFlg);
			Assert.Null(TutorialManager.checkAdvTutorial("PartsList"));
			done = false;
			ModelManager.SetCoroutine(TutorialManager.savePassAdvTutorial(TutorialADVFlg.Town, () => done = true));
			Assert.True(done);
			EngineLoop.RunFrames(10);
			Assert.Single(server.Served.Skip(served), "set-user-data");

			// With the story tutorials done, only the second tutorial's story remains, at the assembly screen.
			ModelManager.UserDataModel.user_param.tutorial_progress &= ~(int)TutorialManager.TutorialFlg.SECOND;
			TutorialManager.SecondTutorial = true;
			Assert.Equal("tuto_ingame05", TutorialManager.checkAdvTutorial("PuzzleMenu").loadScenario);
		}

		/// <summary>A server of the test's own as GAME_SERVER_TUTORIAL=1 starts it (a new player's tutorial fields at 0), the program pointed at it.</summary>
		StandInServer.GameServer TutorialServer()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_TUTORIAL", "1");
			try { return OwnServer(null); }
			finally { Environment.SetEnvironmentVariable("GAME_SERVER_TUTORIAL", null); }
		}

		[Fact]
		public void TheFootersStepsAreRecordedOnTheRequestsThatCompleteThemAndKeptAcrossGetUserData()
		{
			TutorialServer();
			StartUntilScene("Boot");
			bool done = false;
			ModelManager.SetCoroutine(APIManager.Instance.Login("ミナ", r => done = true));
			RunUntil(() => done);
			Func<TutorialManager.TutorialFlg, bool> afterGetUserData = step =>
			{
				bool got = false;
				ModelManager.SetCoroutine(APIManager.Instance.GetUserData(false, r => got = true));
				RunUntil(() => got);
				return TutorialManager.checkEndTutorial(step);
			};

			// Step1 is the first gacha (game config TUTORIAL_GACHA_ID), not another one
			ModelManager.SetCoroutine(APIManager.Instance.PlayGacha(2, 3, r => done = false));
			RunUntil(() => !done);
			Assert.False(afterGetUserData(TutorialManager.TutorialFlg.GACHA));
			ModelManager.SetCoroutine(APIManager.Instance.PlayGacha(1, 1, r => done = true));
			RunUntil(() => done);
			Assert.True(afterGetUserData(TutorialManager.TutorialFlg.GACHA));

			// Step2: the assembly's save marks it on the client (pzBoardInfo) and sends the board
			TutorialManager.addEndTutorial(TutorialManager.TutorialFlg.PUZZLE);
			ModelManager.SetCoroutine(APIManager.Instance.SetBoardInfo(1, "", () => done = false));
			RunUntil(() => !done);
			Assert.True(afterGetUserData(TutorialManager.TutorialFlg.PUZZLE));

			// Step3: the in-game tutorial's last story sets its flag and the step, then saves the user (Adventure)
			Assert.False(TutorialManager.checkEndTutorial(TutorialManager.TutorialFlg.INGAME));
			var user = ModelManager.UserDataModel.user_param;
			user.ingame_tutorial_flag = 1;
			TutorialManager.addEndTutorial(TutorialManager.TutorialFlg.INGAME);
			ModelManager.SetCoroutine(APIManager.Instance.setUserData(user, r => done = true));
			RunUntil(() => done);
			Assert.True(afterGetUserData(TutorialManager.TutorialFlg.INGAME));
			Assert.True(TutorialManager.checkEndTutorial(TutorialManager.TutorialFlg.GACHA | TutorialManager.TutorialFlg.PUZZLE));
		}

		/// <summary>A story tutorial taking over the scene: its first and last lines read with the player's taps, then the scene it stood for.</summary>
		void ReadTutorialStory(string first, string last, string next)
		{
			RunUntil(() => story != null && Part<Text>("AdvMessage/FieldText/TextMessage").text.Length > 0);
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			TypeOut(message, Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject);
			Assert.Equal(first, message.text);
			RunUntil(() => { if (message.text != last) Tap("Adventure/AdvMessage/ButtonAllwindow"); return message.text == last; });
			RunUntil(() => Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject.activeSelf);
			Tap("Adventure/AdvMessage/ButtonAllwindow");
			RunUntil(() => SceneManager.GetActiveScene().name == next && !SceneChangeManager.SceneChanging);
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
			AtHome();
			string player = ModelManager.UserDataModel.user_param.name;
			var home = UnityEngine.Object.FindObjectOfType<Communication>();
			var message = GameObject.Find("AdvMessage/FieldText/TextMessage").GetComponent<Text>();
			var name = GameObject.Find("AdvMessage/FieldText/FieldName/TextName").GetComponent<Text>();
			var cursor = GameObject.Find("AdvMessage/FieldText/NextCursor/CursorImage");
			RunUntil(() => GameObject.Find("CharaHolder/Center/CharaCenter/ch0001_00") != null);

			UnityEngine.Random.InitState(11);
			var openings = new List<string>();
			for (int talk = 0; talk < 6; talk++)
			{
				EngineLoop.RunFrames(40);
				Tap("Communication/Canvas/TouchChara");
				Assert.True(home.IsCharaTouchExclusive);
				RunUntil(() => message.text.Length > 0);
				TypeOut(message, cursor);
				Assert.Equal("アリス", name.text);
				openings.Add(message.text);
				if (message.text == "おはようございます、" + player + "さん。")
				{
					Tap("AdvMessage/ButtonAllwindow");
					TypeOut(message, cursor);
					Assert.Equal("今日もよろしくお願いしますね。", message.text);
				}
				Tap("AdvMessage/ButtonAllwindow");
				Assert.False(home.IsCharaTouchExclusive);
				Assert.Equal("", message.text);
			}
			Assert.Subset(new HashSet<string> { "おはようございます、" + player + "さん。", "少し休憩しませんか？", player + "さん、呼びましたか？" }, new HashSet<string>(openings));
			Assert.True(openings.Distinct().Count() > 1, string.Join(",", openings));
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void TheSplashShowsTheLogoThenTheNoticeBeforeBootAndATapCutsItShort()
		{
			// The start's first scene: the logo shows a second and fades out, then the notice fades in.
			LoadScene("init");
			var logo = UnityEngine.Object.FindObjectOfType<LogoWindow>();
			var group = GetField<CanvasGroup>(logo, "Group");
			EngineLoop.RunFrames(60);
			Assert.Equal(1f, group.alpha);
			EngineLoop.RunFrames(30);
			Assert.InRange(group.alpha, 0.4f, 0.6f);
			Assert.Null(UnityEngine.Object.FindObjectOfType<NoticeWindow>());
			RunUntil(() => UnityEngine.Object.FindObjectOfType<NoticeWindow>() != null, 60);
			Assert.Equal(0f, group.alpha);
			Assert.False(logo.gameObject.activeSelf);
			var notice = GetField<CanvasGroup>(UnityEngine.Object.FindObjectOfType<NoticeWindow>(), "Group");
			EngineLoop.RunFrames(30);
			Assert.InRange(notice.alpha, 0.4f, 0.6f);

			// The start has loaded, yet Boot waits for the notice's end.
			RunUntil(() => MainSystem.Loaded && notice.alpha == 1f);
			EngineLoop.RunFrames(120);
			Assert.Equal("init", SceneManager.GetActiveScene().name);
			RunUntil(() => SceneManager.GetActiveScene().name == "Boot", 300);

			// Started again, a tap ends the logo at once, and another the notice.
			EngineLoop.Reset();
			Host.Scenes.Install();
			LoadScene("init");
			EngineLoop.RunFrames(20);
			Assert.True(Host.Player.Tap("Logo"));
			RunUntil(() => Host.Player.Find("Notice") != null, 3);
			EngineLoop.RunFrames(20);
			Assert.True(Host.Player.Tap("Notice"));
			RunUntil(() => SceneManager.GetActiveScene().name == "Boot", 150);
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
			AtHome();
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
		public void SkippingAStoryWhileItsFirstLineStillRefusesTapsEndsItAndGoesOnToItsResult()
		{
			AtHome();
			var adv = PlayStory(Story((1, 1, "ナビ", "少しお待ちください。", null), (2, 1, "ナビ", "おしまい。", null))
				.Replace("<f_exclusive_sec>0</f_exclusive_sec>", "<f_exclusive_sec>30</f_exclusive_sec>"));
			var skip = Part<AdvSkipDialog>("AdvSkipDialog");

			Thread.Sleep(600);
			adv._AdvOption.ClickSkipButton();
			RunUntil(() => skip.show_skip_dialog);
			Part<Button>("AdvSkipDialog/SkipDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").onClick.Invoke();
			RunUntil(() => SceneManager.GetActiveScene().name == "StageResult");
			AssertStoryCodeThrewNothing();
		}

		[Fact]
		public void TheDefaultBackgroundEffectLetsTheLineTypeOnToItsEnd()
		{
			AtHome();
			PlayStory(Story((1, 1, "ナビ", "暗いですね。{effect=defaultbg}明るくなりました。", null)));
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			TypeOut(message, Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject);
			Assert.Equal("暗いですね。明るくなりました。", message.text);
			AssertStoryCodeThrewNothing();
		}

		/// <summary>A story opened as its callers open one (the story, its event's locale data when it has one, the event cached), played and tapped to its end.</summary>
		void PlayCachedStoryToItsEnd(UserDataModel.StoryData storyData, UserDataModel.EventLocaleData locale, string lastLine)
		{
			CacheManager.Instance.SetGroupCache("StoryData", storyData);
			if (locale != null) CacheManager.Instance.SetGroupCache("EventLocaleData", locale);
			CacheManager.Instance.SetGroupCache("EventData", new UserDataModel.EventData());
			RunUntil(() => !SceneChangeManager.SceneChanging);
			SceneChangeManager.Instance.startChangeScene("adv");
			RunUntil(() => story != null && Part<Text>("AdvMessage/FieldText/TextMessage").text.Length > 0);
			var message = Part<Text>("AdvMessage/FieldText/TextMessage");
			for (int line = 0; line < 10 && message.text != lastLine; line++)
			{
				TypeOut(message, Part<Transform>("AdvMessage/FieldText/NextCursor/CursorImage").gameObject);
				if (message.text != lastLine) Tap("Adventure/AdvMessage/ButtonAllwindow");
			}
			Assert.Equal(lastLine, message.text);
			Tap("Adventure/AdvMessage/ButtonAllwindow");
		}

		[Fact]
		public void AStoryFromTheArchiveReturnsToTheTownAndAnEventEpisodesStoryGoesOnToItsReward()
		{
			AtHome();
			PlayCachedStoryToItsEnd(new UserDataModel.StoryData { scene_name = "adv_0201.xml", archive_flag = true }, null, "さあ、帰りましょうか。");
			RunUntil(() => SceneManager.GetActiveScene().name == "town_map");

			PlayCachedStoryToItsEnd(new UserDataModel.StoryData { scene_name = "adv_0301.xml" }, new UserDataModel.EventLocaleData { ep_id = 3 }, "大切にしまっておきましょう。");
			RunUntil(() => SceneManager.GetActiveScene().name == "EventReward");
			AssertStoryCodeThrewNothing();
		}

		/// <summary>An in-game tutorial's story: the town opens it with the event of type 7; the story to play follows the tutorial's progress.</summary>
		void PlayInGameTutorialStory(int progress, string lastLine)
		{
			ModelManager.UserDataModel.user_param.ingame_tutorial_progress = progress;
			PlayCachedStoryToItsEnd(new UserDataModel.StoryData { scene_name = "unused" },
				new UserDataModel.EventLocaleData { event_type = 7, event_data = new[] { new UserDataModel.EventData() } }, lastLine);
		}

		[Fact]
		public void AnInGameTutorialStoryIsPickedByProgressAndItsEndSavesTheNextStepThenOpensItsStageOrAtTheLastStepTheTown()
		{
			AtHome();
			ModelManager.UserDataModel.user_param.ingame_tutorial_flag = 0;
			int served = Server.Served.Count;
			PlayInGameTutorialStory(2, "相手に近づいて攻撃です。");
			RunUntil(() => SceneManager.GetActiveScene().name == "inGame");
			Assert.Contains("set-user-data", Server.Served.Skip(served));
			Assert.Equal(3, ModelManager.UserDataModel.user_param.ingame_tutorial_progress);
			Assert.Equal(71000002, ((UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false)).stage_id);

			served = Server.Served.Count;
			PlayInGameTutorialStory(6, "よく頑張りましたね。");
			RunUntil(() => SceneManager.GetActiveScene().name == "town_map");
			Assert.Contains("set-user-data", Server.Served.Skip(served));
			var user = ModelManager.UserDataModel.user_param;
			Assert.Equal((0, 1), (user.ingame_tutorial_progress, user.ingame_tutorial_flag));
			Assert.True(TutorialManager.checkEndTutorial(TutorialManager.TutorialFlg.INGAME));
			AssertStoryCodeThrewNothing();
		}
	}
}
