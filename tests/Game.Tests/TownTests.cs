using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>The town map, its quest dialogs, the event reward screen and the encyclopedia.</summary>
	public class TownTests : GameTest
	{
		public TownTests()
		{
			// A fresh player has taken no tap yet (the shared tap guard keeps the time of the last one, on the engine clock that restarts here).
			typeof(EventSystemUtil).GetField("_lastTapTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, float.MinValue);
		}

		// ---- jobs ----

		[Fact]
		public void TheTownIsBuiltFromTownInfoAndStageProgressWithChaptersLockedUntilReached()
		{
			int served = GoHome();
			var town = OpenTown();

			var calls = Server.Served.Skip(served).ToList();
			foreach (var m in new[] { "get-doll-list", "get-parts-list", "get-user-data", "get-town-info", "get-stage-progress" }) Assert.Contains(m, calls);
			Assert.True(calls.IndexOf("get-town-info") < calls.IndexOf("get-stage-progress"));
			Assert.Equal("ストーリーレイヤー", HeaderTitle());

			// The story layer: one fragment a chapter of the current season, titled from the story master.
			var chapters = town.Fragments[0].local_data_list;
			Assert.Equal(new[] { "Fragment 1 目覚め", "Fragment 2 街へ", "Fragment 3 工房の秘密" }, chapters.Select(c => c.title));
			Assert.Equal(new[] { true, false, false }, chapters.Select(c => c.clear_flag));
			var icons = town._NewTown._TownItems.GetComponentsInChildren<TownItem>();
			Assert.Equal(3, icons.Length);
			Assert.True(icons[0].town_button.interactable && icons[0].clear_icon.gameObject.activeSelf);
			Assert.False(icons[2].town_button.interactable);
			Assert.True(icons[2].lock_icon.activeSelf);
			// The chapter just opened (its first stage new) plays the opening effect, then takes taps and shows "New".
			Assert.False(icons[1].town_button.interactable);
			EngineLoop.RunFrames(300);
			Assert.True(icons[1].town_button.interactable && !icons[1].lock_icon.activeSelf && icons[1].new_icon.activeSelf);
			Assert.False(icons[2].town_button.interactable);

			// The side story reached is on the map (slot 5), the event layer has its one icon (slot 3).
			Assert.Single(town.icons[4].GetComponentsInChildren<TownItem>());
			Assert.Single(town.icons[2].GetComponentsInChildren<TownItem>());

			// The free-quest layer holds the free quests of get-town-info at their locale.
			Tap("town_map/_RightButton");
			Assert.Equal("<size=24>フリークエストレイヤー</size>", HeaderTitle()); // ten characters or more are set smaller
			var free = town._TownItems[3][0];
			Assert.Equal(30000001, free._EventLocaleData.event_data[0].stage_id);
			Assert.True(town._QuestHistory.activeSelf);
			AssertNoFaultsHere();
		}

		[Fact]
		public void AStoryQuestOfAReachedChapterIsStartedAndItsStoryPlayed()
		{
			GoHome();
			var town = OpenTown();
			var chapter2 = town._NewTown._TownItems.GetComponentsInChildren<TownItem>()[1];
			RunUntil(() => chapter2.town_button.interactable);

			// The chapter lists the quests reached in it: only its first story, new.
			Click(chapter2.gameObject);
			var fragment = town._FragmentQuestGeneralDialog;
			RunUntil(() => fragment.IsOpen);
			var rows = fragment._OldQuests.GetComponentsInChildren<OldQuestItem>();
			Assert.Equal(new[] { "第2章 1話" }, rows.Select(r => r.quest_text.text));
			Assert.True(rows[0].transform.Find("Button/new_icon").gameObject.activeSelf);

			Click(rows[0].quest_button.gameObject);
			var quest = town._QuestGeneralDialog;
			RunUntil(() => quest.IsOpen);
			Assert.Equal("第2章 1話", quest._Title.text);
			Assert.Equal("ストーリー(AP0)", quest._OKButtonText.text);

			int served = Server.Served.Count;
			WaitOutTheTownsTapGuard();
			Click(quest.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").gameObject);
			RunUntil(() => CacheManager.Instance.GetGroupCache("StoryData", false) != null);
			Assert.Equal("start-quest", Server.Served.Skip(served).First());
			Assert.Equal("adv_0201", ((UserDataModel.StoryData)CacheManager.Instance.GetGroupCache("StoryData", false)).scene_name);
			Assert.Equal(10000201, ((UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false)).stage_id);
			RunUntil(() => SceneManager.GetActiveScene().name == "adv");
			AssertNoFaultsHere();
		}

		[Fact]
		public void ABattleQuestOpensItsDialogWithEnemiesAndRewardsThenLeadsToTheBattlePreparation()
		{
			GoHome();
			var town = OpenTown();
			Tap("town_map/_RightButton");
			var free = town._TownItems[3][0];

			Click(free.gameObject);
			var quest = town._QuestGeneralDialog;
			RunUntil(() => quest.IsOpen);
			Assert.Equal("港のフリーレース", quest._Title.text);
			Assert.Equal("バトル(AP4)", quest._OKButtonText.text);
			Assert.Equal("チーム総合力:900", quest._TeamEnemyPowerValue.text);
			Assert.Equal("総合900", quest._Enemys.GetComponentInChildren<EnemyItem>()._Power.text);
			Assert.Equal(new[] { "20" }, quest._Rewards.GetComponentsInChildren<RewardItem>().Select(r => r._status.text));

			int served = Server.Served.Count;
			WaitOutTheTownsTapGuard();
			Click(quest.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").gameObject);
			RunUntil(() => SceneManager.GetActiveScene().name == "PrepareBattle");
			Assert.DoesNotContain("start-quest", Server.Served.Skip(served));
			Assert.Equal(30000001, ((UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false)).stage_id);
			AssertNoFaultsHere();
		}

		[Fact]
		public void PastFreeQuestsArePagedByTwentyAndEachPageFetchesItsLevels()
		{
			GoHome();
			var town = OpenTown();
			Tap("town_map/_RightButton");
			Tap("town_map/_QuestHistory");
			var past = town._OldQuestGeneralDialog;
			RunUntil(() => past.IsOpen);

			// 45 levels reached: three pages, the last one labelled up to the levels there are (config 109).
			Func<string[]> rows = () => past._OldQuests.GetComponentsInChildren<OldQuestItem>().Select(r => r.quest_text.text).ToArray();
			Assert.Equal(new[] { "クエストLv 1～20", "クエストLv 21～40", "クエストLv 41～60" }, rows());

			int served = Server.Served.Count;
			Click(past._OldQuests.GetComponentsInChildren<OldQuestItem>()[1].quest_button.gameObject);
			RunUntil(() => rows().Length == 20);
			Assert.Equal("get-quest-list", Server.Served.Skip(served).Single());
			Assert.Equal("クエストLv 21", rows().First());
			Assert.Equal("クエストLv 40", rows().Last());

			Tap("town_map/_QuestHistory");
			EngineLoop.Frame();
			Click(past._OldQuests.GetComponentsInChildren<OldQuestItem>()[2].quest_button.gameObject);
			RunUntil(() => rows().Length == 5 && rows()[0] == "クエストLv 41");
			AssertNoFaultsHere();
		}

		[Fact]
		public void TheEventRewardScreenShowsMilestonesAndExchangesPointsForItems()
		{
			GoHome();
			var town = OpenTown();

			// The event layer's icon opens the list of events; a point event shows the points to its next reward and leads to its rewards.
			Click(town.icons[2].GetComponentInChildren<TownItem>().gameObject);
			var events = town._EventQuestGeneralDialog;
			RunUntil(() => events.IsOpen);
			var item = events._Events.GetComponentInChildren<EventQuestItem>();
			Assert.Equal("次報酬まで", item.PointTitle.text);
			Assert.Equal("200", item.PointValue.text);
			int served = Server.Served.Count;
			Click(item.button.gameObject);
			RunUntil(() => SceneManager.GetActiveScene().name == "EventReward" && Text("_textTotalPtValue") == "300pt");
			Assert.Contains("get-eventpoint-reward", Server.Served.Skip(served));

			// Milestones first (loop rewards left out), the one reached marked as received.
			Assert.Equal("次の報酬まで…", Text("_textColumnTitle"));
			Assert.Equal("200pt", Text("_textColumnValue"));
			Assert.Equal(new[] { "100pt", "500pt" }, Rows("_infiniteScroll").Select(r => r.Find("_needPtText").GetComponent<Text>().text));
			Assert.True(Rows("_infiniteScroll")[0].Find("_imageGetMask").gameObject.activeSelf);
			Assert.False(Rows("_infiniteScroll")[1].Find("_imageGetMask").gameObject.activeSelf);

			// The exchange tab: 300 pt to spend; 100 pt buys five stones twice.
			var reward = UnityEngine.Object.FindObjectOfType<EventReward>();
			Tap("EventReward/_Tab2");
			Assert.Equal("300pt", Text("_textColumnValue"));
			Assert.Equal("残り2回", Text("_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/0/_ChangeLimitBG/_changeCountValue"));
			Assert.Null(Text("_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/1/_ChangeLimitBG/_changeCountValue")); // no limit, no count
			Tap("EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/0/_changeButton");
			var change = reward.GetChangeGeneralDialog();
			RunUntil(() => change.IsOpen);
			Assert.Equal("ポイントと報酬を交換しますか？", Text("_ChangeGeneralDialog/RootDialog/Dialog/TextBox/_ChangeTitleText"));
			Assert.Equal("      300pt　 →　       200pt", Text("_ChangeGeneralDialog/RootDialog/Dialog/TextBox/_ChangePtTextBG/_ChangePtText"));

			// The result shows what was received, its points no more (they are counted already).
			served = Server.Served.Count;
			Tap("EventReward/_ChangeGeneralDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
			RunUntil(() => Text("_ChangeGeneralDialog/RootDialog/Dialog/TextBox/_ChangeTitleText") == "ポイントと交換しました。");
			Assert.Equal("change-eventpoint", Server.Served.Skip(served).Single());
			Assert.Null(Text("_ChangeGeneralDialog/RootDialog/Dialog/TextBox/_ChangePtTextBG/_ChangePtText"));
			Assert.Equal("200pt", Text("_textColumnValue"));
			Assert.Equal("残り1回", Text("_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/0/_ChangeLimitBG/_changeCountValue"));
			AssertNoFaultsHere();
		}

		[Fact]
		public void AnExchangeBeyondThePointsHeldShowsTheErrorDialogAndSendsNothing()
		{
			GoHome();
			var town = OpenTown();
			Click(town.icons[2].GetComponentInChildren<TownItem>().gameObject);
			RunUntil(() => town._EventQuestGeneralDialog.IsOpen);
			Click(town._EventQuestGeneralDialog._Events.GetComponentInChildren<EventQuestItem>().button.gameObject);
			RunUntil(() => SceneManager.GetActiveScene().name == "EventReward" && Text("_textTotalPtValue") == "300pt");
			var reward = UnityEngine.Object.FindObjectOfType<EventReward>();
			Tap("EventReward/_Tab2");

			int served = Server.Served.Count;
			Click(Rows("_infiniteScroll2")[1].Find("_changeButton").gameObject); // a doll for 1000 pt
			RunUntil(() => reward.GetChangeErrorGeneralDialog().IsOpen);
			Assert.Equal("ポイントが不足しています。", Text("_ChangeErrorGeneralDialog/RootDialog/Dialog/TextBox/_ErrorText"));
			Assert.False(reward.GetChangeGeneralDialog().IsOpen);
			EngineLoop.RunFrames(10);
			Assert.Equal(served, Server.Served.Count);
			AssertNoFaultsHere();
		}

		[Fact]
		public void TheEncyclopediaListsEveryDollByRarityWithTheOnesEverOwnedCounted()
		{
			GoHome();
			int served = Server.Served.Count;
			SceneChangeManager.Instance.startChangeScene("Encyclopedia", SceneChangeManager.LoadingType.Image);
			Encyclopedia book = null;
			RunUntil(() => (book = UnityEngine.Object.FindObjectOfType<Encyclopedia>()) != null && book.CurrentState == Encyclopedia.DisplayStates.Main);
			Assert.Contains("get-dictionary", Server.Served.Skip(served));

			// One icon a master doll; the rarity shown is the saved one, 1 at first: クララ, owned.
			var main = UnityEngine.Object.FindObjectOfType<EncyclopediaMain>();
			EngineLoop.RunFrames(30); // the icons of the rarity shown come in one by one
			Assert.Equal(new[] { 1001, 1002, 1003, 1004 }, main.EncyclopediaListDoll.Select(d => d.DollData.doll_id));
			Assert.Equal(new[] { 1003 }, main.EncyclopediaListDoll.Where(d => d.gameObject.activeSelf).Select(d => d.DollData.doll_id));
			Assert.Equal("1/1", EncyclopediaText("CollectHaveText") + "/" + EncyclopediaText("CollectMaxText"));
			// A banner a gacha, with its picture; the second one is current.
			RunUntil(() => main.eventIndexMax == 2);
			Assert.Equal(1, main.eventIndex);
			Assert.All(GetField<IList<EncyclopediaBanner>>(main, "EncyclopediaBanner"), b => Assert.NotNull(GetField<Image>(b, "BannerImage").sprite));

			// Rarity 4: one doll, never owned.
			Tap("Encyclopedia/EncyclopediaMain/Rarity/Rarity4");
			Assert.Equal("0/1", EncyclopediaText("CollectHaveText") + "/" + EncyclopediaText("CollectMaxText"));
			Assert.Equal(0f, GameObject.Find("Encyclopedia/EncyclopediaMain/CollectGauge").GetComponent<Image>().fillAmount);
			Assert.Equal(new[] { false, true, true, true }, main.EncyclopediaListDoll.Select(d => d.IsHave).Reverse());
			AssertNoFaultsHere();
		}

		[Fact]
		public void TheEncyclopediaOpensWithASingleGachaItsBannerCurrent()
		{
			// The stand-in server offering the first shipped gacha alone: one banner, the current one.
			string shipped = System.IO.File.ReadAllText(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(StandInServer.GameServer).Assembly.Location), "data", "gacha.json"));
			OwnServer(null, "gacha.json", "[" + System.Text.Json.Nodes.JsonNode.Parse(shipped)[0].ToJsonString() + "]");
			GoHome();
			SceneChangeManager.Instance.startChangeScene("Encyclopedia", SceneChangeManager.LoadingType.Image);
			Encyclopedia book = null;
			RunUntil(() => (book = UnityEngine.Object.FindObjectOfType<Encyclopedia>()) != null && book.CurrentState == Encyclopedia.DisplayStates.Main);
			var main = UnityEngine.Object.FindObjectOfType<EncyclopediaMain>();
			Assert.Equal(1, main.eventIndexMax);
			Assert.Equal(0, main.eventIndex);
			AssertNoFaultsHere();
		}

		[Fact]
		public void ADollOfTheEncyclopediaOpensItsRelationMapWithItsProfileDimmedWhenNeverOwned()
		{
			// A first run, as the host's example starts, to home with its assistant's talk (the map reads the talk lists as it is built); then the footer's way in.
			StartUntilScene("Boot");
			RunUntil(() => Host.Player.Find("Boot/RootUI/TermForUseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes") != null);
			Assert.False(Host.Player.Type("Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/TextBox/_nameText", "ミナ")); // not while the terms are up
			Host.Player.Tap("Boot/RootUI/TermForUseDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
			RunUntil(() => Host.Player.Find("Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/TextBox/_nameText") != null);
			Host.Player.Type("Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/TextBox/_nameText", "ミナ");
			Host.Player.Tap("Boot/RootUI/NameRegisterDialog/RootDialog/Dialog/ButtonBox/Ok/ButtonOk");
			RunUntil(() => DramaSystem.Instance != null && DramaSystem.GetScriptOrdersIndexList() != null, 5000);
			Assert.True(Host.Player.Tap("Common/UI/CommonFooter/Buttons/Home/Encyclopedia"));
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.isPlaying && s.clip.name == "se001"); // the tap's sound
			Encyclopedia book = null;
			RunUntil(() => (book = UnityEngine.Object.FindObjectOfType<Encyclopedia>()) != null && book.CurrentState == Encyclopedia.DisplayStates.Main);
			var map = book.transform.Find("EncyclopediaMap").GetComponent<EncyclopediaMap>();
			Func<string, GameObject> part = name => map.transform.Find(name).gameObject;
			Action<string> tap = path => { WaitOutTheTownsTapGuard(); Assert.True(Host.Player.Tap("Encyclopedia/EncyclopediaMain/" + path)); };
			Assert.False(map.gameObject.activeSelf); // the list alone

			// クララ, owned: her map, centred on her, with the profile of her definition. The icons' intro plays as they come in;
			// its clip's end lets the icon take taps, and the first opens her map.
			var klara = UnityEngine.Object.FindObjectOfType<EncyclopediaMain>().EncyclopediaListDoll.Single(d => d.DollData.doll_id == 1003);
			RunUntil(() => !GetField<Animator>(klara, "ButtonAnimator").gameObject.activeSelf);
			tap("List/Content/1003");
			RunUntil(() => book.CurrentState == Encyclopedia.DisplayStates.RelationMap && map.DollMapGroup.gameObject.activeSelf);
			Assert.Equal("クララ", part("CharaNameText").GetComponent<Text>().text);
			Assert.Equal(Color.white, part("CharaImage").GetComponent<Image>().color);
			Assert.Equal("工房で目覚めた守りのドール。", part("CharaProfileText").GetComponent<Text>().text);
			Assert.Equal(new[] { 3 }, map.EncyclopediaMapDolls.Select(d => d.BasicId));
			Assert.False(part("ZoomViewFalse").activeSelf);

			// Back to the list, then a doll never owned (its icon not played in yet): drawn dimmed, its zoom and model marked unavailable.
			WaitOutTheTownsTapGuard();
			Host.Player.Tap("Common/UI/CommonHeader/BackButton");
			Assert.Equal(Encyclopedia.DisplayStates.Main, book.CurrentState);
			Assert.False(map.gameObject.activeSelf);
			Assert.True(Host.Player.Find("Encyclopedia/EncyclopediaMain/List") != null);
			EngineLoop.RunFrames(30); // the list comes back in one by one; the rarity is changed after that
			tap("Rarity/Rarity4");
			tap("List/Content/1004");
			RunUntil(() => book.CurrentState == Encyclopedia.DisplayStates.RelationMap && part("CharaNameText").GetComponent<Text>().text == "紅蓮ドロシー");
			Assert.Equal(new Color(0.4f, 0.4f, 0.4f, 1f), part("CharaImage").GetComponent<Image>().color);
			Assert.True(part("ZoomViewFalse").activeSelf && part("ModelViewFalse").activeSelf);
			AssertNoFaultsHere();
		}

		[Fact]
		public void TheSideStoriesAreFilteredByTheDollsTypeAndADollsQuestsByKind()
		{
			GoHome();
			var town = OpenTown();
			var side = town._SideStoryQuestGeneralDialog;
			string box = "town_map/SideStoryGeneralDialog/RootDialog/Dialog/TextBox/";
			Func<string[]> dolls = () => side._CharaGridQuests.GetComponentsInChildren<SideStoryQuestItem>().Select(r => r.quest_text.text).ToArray();
			Func<string[]> quests = () => side._OldQuests.GetComponentsInChildren<OldQuestItem>().Select(r => r.quest_text.text).ToArray();
			Action<string> tap = path => { Tap(box + path); EngineLoop.Frame(); };

			// The dolls with side stories, by type: ベル's is a Pulse doll's.
			Tap("town_map/Icons/Icon5/TownItem(Clone)");
			RunUntil(() => side.IsOpen && dolls().Length == 1);
			Assert.Equal(new[] { "ベルの休日" }, dolls());
			tap("ToggleSideStoryFilterStatus/Pulse");
			Assert.Empty(dolls());
			tap("ToggleSideStoryFilterStatus/Pulse");
			Assert.Equal(new[] { "ベルの休日" }, dolls());

			// Her quests, by kind: one battle.
			tap("_SideStoryCharaScrollRect/_CharaGridQuests/SideStoryQuestItem(Clone)/Button");
			Assert.Equal(new[] { "第1章 バトル1" }, quests());
			tap("ToggleBattle");
			Assert.Empty(quests());
			tap("ToggleBattle");
			Assert.Equal(new[] { "第1章 バトル1" }, quests());
			AssertNoFaultsHere();
		}

		[Fact]
		public void TheTownsEventWidgetShowsItsBannerMovingAndATapOpensTheEvent()
		{
			GoHome();
			OpenTown();
			string banner = "town_map/_EventTransition/EventTransition(Clone)";
			RunUntil(() => Host.Player.Find(banner) != null);
			var moving = new HashSet<float>();
			for (int i = 0; i < 30; i++) { EngineLoop.Frame(); moving.Add(Host.Player.Find(banner).transform.localPosition.y); }
			Assert.True(moving.Count > 1); // it bobs up and down

			Tap(banner);
			RunUntil(() => SceneManager.GetActiveScene().name == "EventReward" && Text("_titleValue") == "お祭りレース");
			AssertNoFaultsHere();
		}

		// ---- rules ----

		[Fact]
		public void QuestListsAreNumberedPerChapterNewestFirstAndFilteredByProgress()
		{
			GoHome();
			var quests = OpenTown().PrevQuest;
			var chapters = new[] { 1000001, 1000002 };

			// Stories and battles are counted apart within each chapter; the newest comes first. With more than one story listed,
			// a story's title gets its chapter a second time (as TownInfoCreater means it to).
			Assert.Equal(new[] { "第2章 バトル1", "第2章 第2章 1話", "第1章 バトル1", "第1章 第1章 1話" }, quests.GetFragmentDetails(chapters).Select(q => q.title));
			Assert.Equal(new[] { 10000102, 10000101 }, quests.GetFragmentDetails(chapters, Defs.QuestCategory.UNKNOWN, isClear: true).Select(q => q.stage_id));
			Assert.Equal(new[] { 10000201 }, quests.GetFragmentDetails(chapters, Defs.QuestCategory.UNKNOWN, isNew: true, isCurrent: true).Select(q => q.stage_id));
			Assert.Equal(new[] { 10000202, 10000102 }, quests.GetFragmentDetails(chapters, Defs.QuestCategory.Buttle).Select(q => q.stage_id));
			Assert.Equal(new[] { "第1章 バトル1", "第1章 1話" }, quests.GetSeasonFragments(TownInfoCreater.StoryType.Main, 1, 1).Select(q => q.title));
			Assert.Empty(quests.GetSeasonFragments(TownInfoCreater.StoryType.Main, 2));

			// A quest's detail: the chapter title, the share of its chapter cleared up to it, the race's enemies, the rewards in order.
			var cleared = quests.GetQuesstDetail(10000102);
			Assert.Equal("第1章 目覚め", cleared.title);
			Assert.Equal(100, cleared.story_progress);
			Assert.Equal(0, quests.GetQuesstDetail(10000202).story_progress);
			Assert.Equal(new[] { "ch0003_00" }, cleared.opponent_list.Select(o => o.doll_prefab));
			Assert.Equal(new[] { 10, 20, 20 }, cleared.reward_list.Select(r => r.reward_num));
			Assert.True(cleared.reward_list[0].first_flag);
			Assert.Null(quests.GetQuesstDetail(12345678));

			// The classic town puts at most five chapters at spots 1, 2, 4, 6, 8 and one side story at spot 3; the new town numbers them in order.
			Assert.Equal(new[] { 1, 2, 4 }, quests.GetStoryLayerInfo(1, 1, false).local_data_list.Select(l => l.icon_locale));
			Assert.Equal(new[] { 3 }, quests.GetStoryLayerInfo(1, 2, false).local_data_list.Select(l => l.icon_locale));
			Assert.Equal(new[] { 1, 2, 3 }, quests.GetStoryLayerInfo(1, 1, true).local_data_list.Select(l => l.icon_locale));
			Assert.Equal(1, quests.GetCurrentSeasonInfo());
		}

		[Fact]
		public void AStoryNeedsTheApItCostsHalvedOnlyForStoriesAndFreeQuestsInACampaign()
		{
			GoHome();
			var town = OpenTown();
			var quest = town._QuestGeneralDialog;
			ModelManager.UserDataModel.user_param.ap = 4;
			Func<int, UserDataModel.EventLocaleData> story = type => new UserDataModel.EventLocaleData
			{
				event_type = type, sub_type = 2, locale = 4,
				event_data = new[] { new UserDataModel.EventData { title = "街へ", ap_cost = 6, stage_id = 10000201 } },
			};

			// No campaign: 6 AP shown in red against 4 held; the start is refused with the AP dialog and nothing is sent.
			ModelManager.UserDataModel.campaign_title = null;
			town.GetQuestEvent(story(1))();
			Assert.Equal("<color=#ef0000>6</color>/4", quest._APValue.text);
			int served = Server.Served.Count;
			WaitOutTheTownsTapGuard();
			Click(quest.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").gameObject);
			RunUntil(() => UIManager.Instance.dialogPossesionOver.IsOpen);
			Assert.Equal("AP不足", UIManager.Instance.dialogPossesionOver.transform.Find("RootDialog/Dialog/TextBox/ImageTitle/TextTitle").GetComponent<Text>().text);
			Assert.Equal(served, Server.Served.Count);

			// In a campaign a side story still costs 6, a main story 3: that one starts.
			ModelManager.UserDataModel.campaign_title = "AP半減キャンペーン";
			town.GetQuestEvent(story(2))();
			Assert.Equal("<color=#ef0000>6</color>/4", quest._APValue.text);
			town.GetQuestEvent(story(1))();
			Assert.Equal("3/4", quest._APValue.text);
			WaitOutTheTownsTapGuard();
			Click(quest.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").gameObject);
			RunUntil(() => Server.Served.Skip(served).Contains("start-quest"));
			AssertNoFaultsHere();
		}

		[Fact]
		public void EventBannersAreOpenInTheirPeriodLockedBeforeAndShownAfterOnlyInTheirShowingPeriod()
		{
			GoHome();
			var town = OpenTown();
			var live = ModelManager.UserDataModel.towninfo_params[2].event_list[0];
			Func<double, double, double, UserDataModel.EventLocaleData> at = (start, end, showEnd) => new UserDataModel.EventLocaleData
			{
				event_type = live.event_type, sub_type = live.sub_type, locale = live.locale, ep_id = live.ep_id, ep_type = live.ep_type,
				doll_prefab = live.doll_prefab, event_data = live.event_data, start_date = DateTime.Now.AddHours(start), end_date = DateTime.Now.AddHours(end),
				show_start_date = DateTime.Now.AddHours(start), show_end_date = DateTime.Now.AddHours(showEnd),
			};
			ModelManager.UserDataModel.towninfo_params[2].event_list = new[]
			{
				at(-1, 30, 40),     // running: open, counting down to its end
				at(2.5, 30, 40),    // not begun: locked, counting down to its start
				at(-30, -1, 5.5),   // ended, exchange still open: shown until its showing ends
				at(-30, -2, -1),    // over: not shown
			};

			town.SetEventDialog();
			var banners = town._EventQuestGeneralDialog._Events.GetComponentsInChildren<EventQuestItem>(true);
			Assert.Equal(4, banners.Length);
			Assert.True(banners[0].gameObject.activeSelf && banners[0].button.interactable);
			Assert.Equal("残り1日", banners[0].limit.text);
			Assert.False(banners[1].button.interactable);
			Assert.Equal("あと2時間", banners[1].limit.text);
			Assert.True(banners[2].gameObject.activeSelf);
			Assert.StartsWith("残り5時間", banners[2].limit.text);
			Assert.False(banners[3].gameObject.activeSelf);
			Assert.Equal("45分10秒", town.GetLimitText(new TimeSpan(0, 45, 10)));
			AssertNoFaultsHere();
		}

		[Fact]
		public void AnEventOutOfItsPeriodRefusesItsQuestsWhileInItsPeriodTheLevelsLeadToTheBattle()
		{
			GoHome();
			OpenTown();
			var live = ModelManager.UserDataModel.towninfo_params[2].event_list[0];
			var ended = new UserDataModel.EventLocaleData
			{
				event_type = live.event_type, sub_type = live.sub_type, locale = live.locale, ep_id = live.ep_id, ep_type = live.ep_type, doll_prefab = live.doll_prefab,
				event_data = live.event_data, start_date = DateTime.Now.AddDays(-7), end_date = DateTime.Now.AddHours(-1),
				show_start_date = live.show_start_date, show_end_date = live.show_end_date,
			};
			Func<UserDataModel.EventLocaleData, EventReward> enter = e =>
			{
				CacheManager.Instance.SetGroupCache("EventLocaleData", e);
				CacheManager.Instance.SetGroupCache("EventData", e.event_data[0]);
				SceneChangeManager.Instance.startChangeScene("EventReward", SceneChangeManager.LoadingType.Image, false);
				RunUntil(() => SceneManager.GetActiveScene().name == "EventReward" && Text("_textTotalPtValue") == "300pt");
				return UnityEngine.Object.FindObjectOfType<EventReward>();
			};

			var reward = enter(ended);
			Tap("EventReward/_ButtonNext");
			RunUntil(() => reward.GetChangeErrorGeneralDialog().IsOpen);
			Assert.Equal("開催期間ではありません。", Text("_ChangeErrorGeneralDialog/RootDialog/Dialog/TextBox/_ErrorText"));
			Assert.False(reward._LevelSelectGeneralDialog.IsOpen);

			reward.OnPressedBackButton();
			RunUntil(() => SceneManager.GetActiveScene().name == "town_map" && UnityEngine.Object.FindObjectOfType<Town>()._TownItems != null);
			reward = enter(live);
			Tap("EventReward/_ButtonNext");
			var levels = reward._LevelSelectGeneralDialog;
			RunUntil(() => levels.IsOpen);
			var level = levels._LevelSelects.GetComponentInChildren<Button>();
			Assert.Equal("ふつう (6)", level.transform.Find("Text").GetComponent<Text>().text);
			Click(level.gameObject);
			var quest = reward._QuestGeneralDialog;
			RunUntil(() => quest.IsOpen);
			Assert.Equal("バトル(AP6)", quest._OKButtonText.text);
			WaitOutTheTownsTapGuard();
			Click(quest.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").gameObject);
			RunUntil(() => SceneManager.GetActiveScene().name == "PrepareBattle");
			Assert.Equal(50000001, ((UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false)).stage_id);
			AssertNoFaultsHere();
		}

		[Fact]
		public void AChapterListsItsQuestsByKindAndAClearedStoryIsReplayedWithoutItsDialog()
		{
			GoHome();
			var town = OpenTown();
			var fragment = town._FragmentQuestGeneralDialog;
			Click(town._NewTown._TownItems.GetComponentsInChildren<TownItem>()[0].gameObject);
			RunUntil(() => fragment.IsOpen);
			Func<OldQuestItem[]> rows = () => fragment._OldQuests.GetComponentsInChildren<OldQuestItem>();
			Assert.Equal(new[] { "第1章 バトル1", "第1章 1話" }, rows().Select(r => r.quest_text.text));
			Assert.True(rows().All(r => r.transform.Find("Button/clear_icon").gameObject.activeSelf));
			Assert.Equal("進捗:100%", fragment.progressValue.text);

			Tap("town_map/FragmentQuestGeneralDialog/RootDialog/Dialog/TextBox/ToggleBattle");
			EngineLoop.Frame();
			Assert.Equal(new[] { "第1章 1話" }, rows().Select(r => r.quest_text.text));

			int served = Server.Served.Count;
			WaitOutTheTownsTapGuard();
			Click(rows()[0].quest_button.gameObject);
			RunUntil(() => CacheManager.Instance.GetGroupCache("StoryData", false) != null);
			Assert.False(town._QuestGeneralDialog.IsOpen);
			Assert.Equal("start-quest", Server.Served.Skip(served).First());
			Assert.Equal("adv_0101", ((UserDataModel.StoryData)CacheManager.Instance.GetGroupCache("StoryData", false)).scene_name);
			RunUntil(() => SceneManager.GetActiveScene().name == "adv");
			AssertNoFaultsHere();
		}

		[Fact]
		public void TappingOneOfSeveralNewEventsPlaysTheOpeningOfThatEvent()
		{
			GoHome();
			var town = OpenTown();
			var live = ModelManager.UserDataModel.towninfo_params[2].event_list[0];
			Func<int, UserDataModel.EventLocaleData> fresh = script => new UserDataModel.EventLocaleData
			{
				event_type = live.event_type, sub_type = live.sub_type, locale = live.locale, event_new_flag = true, event_script = script,
				doll_prefab = live.doll_prefab, event_data = live.event_data, start_date = DateTime.Now.AddHours(-1), end_date = DateTime.Now.AddDays(1),
			};
			ModelManager.UserDataModel.towninfo_params[2].event_list = new[] { fresh(10000101), fresh(10000201) };

			town.SetEventDialog();
			var banners = town._EventQuestGeneralDialog._Events.GetComponentsInChildren<EventQuestItem>();
			int served = Server.Served.Count;
			Click(banners[0].button.gameObject);
			Assert.Equal(10000101, ((UserDataModel.EventLocaleData)CacheManager.Instance.GetGroupCache("EventLocaleData", false)).event_script);
			RunUntil(() => CacheManager.Instance.GetGroupCache("StoryData", false) != null);
			Assert.Equal("start-quest", Server.Served.Skip(served).First());
			Assert.Equal("adv_0101", ((UserDataModel.StoryData)CacheManager.Instance.GetGroupCache("StoryData", false)).scene_name);
			AssertNoFaultsHere();
		}

		[Fact]
		public void TheSeasonListOffersEachSeasonReachedAndTheFreeQuestsAndMovesTheTownThere()
		{
			GoHome();
			var town = OpenTown();
			Tap("town_map/_SeasonSelectButton");
			var seasons = town._SeasonSelectGeneralDialog;
			RunUntil(() => seasons.IsOpen);
			var rows = seasons._OldQuests.GetComponentsInChildren<SeasonListItem>();
			Assert.Equal(2, rows.Length); // season 1, then the free quests

			Click(rows[1].quest_button.gameObject);
			Assert.Equal(1, town.TownLayer);
			Assert.Equal(1, ModelManager.UserDataModel.townStageId);
			Assert.Equal("<size=24>フリークエストレイヤー</size>", HeaderTitle());

			Tap("town_map/_SeasonSelectButton");
			EngineLoop.Frame();
			Click(seasons._OldQuests.GetComponentsInChildren<SeasonListItem>()[0].quest_button.gameObject);
			RunUntil(() => town.TownLayer == 0 && HeaderTitle() == "ストーリーレイヤー");
			Assert.Equal(1, town.NowSeason);
			AssertNoFaultsHere();
		}

		[Fact]
		public void TheUnlockListNamesNewChaptersAndSideStoriesOnly()
		{
			var go = new GameObject("QuestUnlockGeneralDialog");
			go.SetActive(false);
			var dialog = go.AddComponent<QuestUnlockGeneralDialog>();
			var opened = new[]
			{
				new UserDataModel.OpenStory { event_type = 1, chapter = 1, episode = 3 },
				new UserDataModel.OpenStory { event_type = 5, chapter = 1, episode = 1, title = "お祭り" },
				new UserDataModel.OpenStory { event_type = 2, chapter = 1, episode = 12, title = "ベルの休日" },
			};
			Assert.Equal("・メインシナリオ001章 003話\r\n・EP.012 ベルの休日", dialog.getFormattedOpenStoryString(opened));
			Assert.Equal("", dialog.getFormattedOpenStoryString(new UserDataModel.OpenStory[0]));
		}

		// ---- the way in ----

		static string EncyclopediaText(string name)
		{
			return GameObject.Find("Encyclopedia/EncyclopediaMain/" + name).GetComponent<Text>().text;
		}

		/// <summary>The text of an object of the event reward screen, by its path below the screen.</summary>
		static string Text(string path)
		{
			var go = GameObject.Find("EventReward/" + path);
			return go == null ? null : go.GetComponent<Text>().text;
		}

		/// <summary>The shown rows of one of the event reward screen's lists, in data order (each row is named by its data index).</summary>
		static Transform[] Rows(string list)
		{
			return GetField<InfiniteScroll>(UnityEngine.Object.FindObjectOfType<EventReward>(), list).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && t.name != "RectItemBase")
				.OrderBy(t => int.Parse(t.name)).ToArray();
		}

		/// <summary>The town takes a quest's start a second (real time) after it was made, or after the last start.</summary>
		static void WaitOutTheTownsTapGuard()
		{
			var until = DateTime.Now.AddSeconds(1.05);
			while (DateTime.Now <= until)
			{
				EngineLoop.Frame();
				System.Threading.Thread.Sleep(10);
			}
		}

		/// <summary>The player's tap on the object at that path (it must be on the screen).</summary>
		static void Tap(string path) { Assert.True(Host.Player.Tap(path), path); }

		static void Click(GameObject go)
		{
			UnityEngine.EventSystems.ExecuteEvents.Execute(go, new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current), UnityEngine.EventSystems.ExecuteEvents.pointerClickHandler);
		}

		static readonly string[] Here = { "Town", "NewTown", "QuestGeneralDialog", "PastQuestGeneralDialog", "OldQuestGeneralDialog", "SeasonSelectGeneralDialog",
			"LevelSelectGeneralDialog", "EventQuestGeneralDialog", "SideStoryGeneralDialog", "EventReward", "RewardListItem", "RewardExchangeListItem",
			"RankingListItem", "ChangeGeneralDialog", "Encyclopedia", "EncyclopediaMain", "EncyclopediaMap", "CharaIconLoader", "TownInfoCreater" };

		/// <summary>No exception was thrown in the screens of this area (the home screen behind them is another's).</summary>
		static void AssertNoFaultsHere()
		{
			Assert.DoesNotContain(EngineLoop.Exceptions, e => Here.Any(h => e.ToString().Contains("at " + h + ".") || e.ToString().Contains("at " + h + "Item.")));
		}

		/// <summary>A returning player at home; returns the count of requests served before the home screen.</summary>
		int GoHome()
		{
			Registered("町の住人");
			StartUntilScene("RootMenu");
			RunUntil(() => !SceneChangeManager.SceneChanging);
			return Server.Served.Count;
		}

		Town OpenTown()
		{
			SceneChangeManager.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image, false, true);
			Town town = null;
			RunUntil(() => (town = UnityEngine.Object.FindObjectOfType<Town>()) != null && town._TownItems != null);
			return town;
		}

		static string HeaderTitle()
		{
			return GameObject.Find("Common/UI/CommonHeader/Center/Infos/BackGround/SceneTitle").GetComponent<Text>().text;
		}
	}
}
