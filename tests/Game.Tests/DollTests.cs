using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	public class DollTests : GameTest
	{
		/// <summary>A returning player on the home screen, with the lists the start loads.</summary>
		void AtHome()
		{
			Registered("ドール");
			StartUntilScene("RootMenu");
			RunUntil(() => !SceneChangeManager.SceneChanging);
			EngineLoop.RunFrames(60); // the home screen's loading overlay fades out
		}

		/// <summary>Changes scene as the program does (the host's scene content) and runs until the screen is ready.</summary>
		static void Open(string scene, Func<bool> ready)
		{
			EngineLoop.Exceptions.Clear();
			SceneChangeManager.Instance.startChangeScene(scene, SceneChangeManager.LoadingType.Image);
			try { RunUntil(() => SceneManager.GetActiveScene().name == scene); }
			catch (Exception e) { throw new Exception(SceneManager.GetActiveScene().name + " " + string.Join(",", Server.Served.TakeLast(8)), e); }
			RunUntil(() => !SceneChangeManager.SceneChanging && ready());
			EngineLoop.RunFrames(5); // the screen's last steps after it
		}

		/// <summary>The player's tap on an object.</summary>
		static void Click(Transform button)
		{
			Assert.True(Host.Player.Tap(PathOf(button)), "nothing to tap at " + PathOf(button));
			EngineLoop.Frame();
		}

		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		static void Tap(string path) { Click(GameObject.Find(path).transform); }

		/// <summary>Exceptions of these screens (the home screen's banner and talk scripts, left running as it closes, are not theirs).</summary>
		static void AssertNoFaults()
		{
			Assert.DoesNotContain(EngineLoop.Exceptions, e => !new[] { "EventBannerList", "ItemEventBanner", "Communication." }.Any(home => e.StackTrace != null && e.StackTrace.Contains(home)));
		}

		/// <summary>The screen has set its list's after-filter action (the last step of its set-up).</summary>
		static bool Filtered(NodeListView list)
		{
			return list != null && typeof(NodeListView).GetField("_afterFilterAction", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(list) != null;
		}

		static int[] Ids(NodeListView list) { return list.SortedNodeList.Select(n => n.UserId).ToArray(); }

		static Text TextAt(string path) { return GameObject.Find(path).GetComponent<Text>(); }

		/// <summary>Clicks a dialog's button ("ButtonBox/YesNo/ButtonYes", "ButtonClose") once its opening has run.</summary>
		static void ClickDialog(DialogBase dialog, string button)
		{
			RunUntil(() => !dialog.IsExecuting);
			Click(dialog.transform.Find("RootDialog/Dialog/" + button));
		}

		static string DialogText(DialogBase dialog) { return dialog.transform.Find("RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text").GetComponent<Text>().text; }

		static T Find<T>() where T : Object { return Object.FindObjectOfType<T>(); }

		/// <summary>The player's dolls as the server now holds them (the program's own request).</summary>
		static UserDataModel.DollParam[] ServerDolls()
		{
			UserDataModel.DollParam[] dolls = null;
			ModelManager.SetCoroutine(APIManager.Instance.GetDollList(r => dolls = r.dolls));
			RunUntil(() => dolls != null);
			return dolls;
		}

		static UserDataModel.PartsParam[] ServerParts()
		{
			UserDataModel.PartsParam[] parts = null;
			ModelManager.SetCoroutine(APIManager.Instance.GetPartsList(r => parts = r.parts));
			RunUntil(() => parts != null);
			return parts;
		}

		static T[] Nodes<T>(NodeListView list) where T : Component
		{
			return list.GetComponentsInChildren<T>().Where(n => n.transform.parent.name != "RectItemBase").ToArray();
		}

		[Fact]
		public void DollListShowsTheDollsSortedFilteredAndLockedInTheDetailWindow()
		{
			AtHome();
			int served = Server.Served.Count;
			Tap("Common/UI/CommonFooter/Buttons/Home/DollList");
			RunUntil(() => SceneManager.GetActiveScene().name == "DollList" && Filtered(Find<DollListView>()));
			EngineLoop.RunFrames(5);
			var list = Find<DollListView>();

			Assert.Contains("get-doll-list", Server.Served.Skip(served));
			Assert.Contains("get-parts-list", Server.Served.Skip(served));
			Assert.Equal(new[] { 3, 4, 6, 1, 2, 5 }, Ids(list)); // by total
			Assert.Equal("クララ", Find<DollParam>().DollName.text);

			// The sort dialog: grade order without the Heat dolls, kept in the user's settings.
			Click(list.transform.Find("Menu/Sort"));
			ClickDialog(list.FilterDialog, "Sorts/Rarity");
			Click(list.FilterDialog.transform.Find("RootDialog/Dialog/Filters/Heat"));
			Click(list.FilterDialog.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes"));
			Assert.Equal(new[] { 2, 5, 3, 4, 6 }, Ids(list));
			var settings = new Dictionary<string, object>();
			APIManager.Instance.LoadData("UserSettings", ref settings);
			Assert.Equal("Heat", settings["DollFilter"]);
			Assert.Equal(Defs.NodeListSortType.Rarity, (Defs.NodeListSortType)(int)settings["DollSortType"]);

			// The detail window of a doll (the third shown): locking it there is sent when it closes; it makes the doll the assistant.
			var node = Nodes<ScrollNodeDoll>(list).First(n => n.DollData != null && n.DollData.id == 3);
			Click(node.transform.Find("Detail"));
			var detail = UIManager.Instance.getDollDetail();
			RunUntil(() => detail.DollDetailWindow.activeSelf && detail._Image2D.gameObject.activeSelf);
			Click(detail.LockButton.transform);
			served = Server.Served.Count;
			System.Threading.Thread.Sleep(600); // the window takes a second tap after half a second
			Click(detail.AssistantButton.transform);
			RunUntil(() => Server.Served.Skip(served).Contains("set-assistant"));
			Click(detail.transform.Find("DollDetailWindow/CloseButton"));
			RunUntil(() => Server.Served.Skip(served).Contains("set-doll-state"));
			Assert.Equal(1, ServerDolls().First(d => d.id == 3).lock_flag);
			Assert.Equal(2, list._currentSelectedIndex);
			Assert.True(node.LockIcon.activeSelf);
			AssertNoFaults();
		}

		[Fact]
		public void PartsListShowsThePartsAndSendsALockOnLeaving()
		{
			AtHome();
			Open("PartsList", () => Filtered(Find<PartsListView>()));
			var list = Find<PartsListView>();
			Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Ids(list)); // by type, then name

			Click(Nodes<ScrollNodeParts>(list).First(n => n.Index == 1).transform);
			Assert.Equal(1, list._currentSelectedIndex);
			Click(GameObject.Find("PartsList/UI/LockButton").transform);
			int served = Server.Served.Count;
			SceneChangeManager.Instance.startChangeScene("RootMenu");
			RunUntil(() => SceneManager.GetActiveScene().name == "RootMenu");

			Assert.Contains("change-parts-state", Server.Served.Skip(served));
			Assert.Equal(1, ServerParts().First(p => p.id == 2).lock_flag);
			Assert.Equal(1, ModelManager.UserDataModel.GetPartsByUserPartsId(2).lock_flag);
			AssertNoFaults();
		}

		[Fact]
		public void SellingDollsPreviewsThePointsWarnsOfThreeStarsAndReloadsTheList()
		{
			AtHome();
			Open("DollSell", () => Find<DollListView>() != null && Find<DollListView>().SortedNodeList.Count == 6);
			var nodes = Nodes<ScrollNodeDoll>(Find<DollListView>()).ToDictionary(n => n.DollData.id);
			// The assistant, the locked doll and the team's dolls cannot be picked.
			Assert.Equal(new[] { 4, 5, 6 }, nodes.Values.Where(n => n.GetComponent<Button>().interactable).Select(n => n.DollData.id).OrderBy(i => i));

			// Points gained (the sum of the doll's four stats, 400 and 430) are shown only up to the cap of 500 over the 100 held, red when cut.
			var speed = TextAt("DollSell/UI/RootUI/SelectedBoard/ExBornus/Param1/ImageBg/TextNum");
			Click(nodes[4].transform);
			Assert.Equal(("＋400", Color.white), (speed.text, speed.color));
			Click(nodes[5].transform);
			Assert.Equal(("＋400", Color.red), (speed.text, speed.color));
			Assert.Equal("2/30", TextAt("DollSell/UI/RootUI/SelectedBoard/SelectedNum/TextSelectedNum").text);

			// A ★3 doll asks a second time before the sale.
			var dialog = GameObject.Find("DollSell/UI/RootUI/DialogConfirm").GetComponent<GeneralDialog>();
			int served = Server.Served.Count;
			Tap("DollSell/UI/RootUI/SelectedBoard/Decide");
			ClickDialog(dialog, "ButtonBox/YesNo/ButtonYes");
			Assert.Contains("★★★以上のドール", DialogText(dialog));
			Assert.DoesNotContain("sell-doll", Server.Served.Skip(served));
			ClickDialog(dialog, "ButtonBox/YesNo/ButtonYes");
			RunUntil(() => DialogText(dialog).Contains("売却しました"));
			Assert.Contains("所持ドール数：4/100", DialogText(dialog));
			Assert.Equal(new[] { "sell-doll", "get-doll-list" }, Server.Served.Skip(served).Where(c => c.StartsWith("sell") || c.StartsWith("get-doll")));

			ClickDialog(dialog, "ButtonClose");
			RunUntil(() => Find<DollListView>().SortedNodeList.Count == 4);
			Assert.Equal(new[] { 1, 2, 3, 6 }, ServerDolls().Select(d => d.id).OrderBy(i => i));
			UserDataModel.UserParam user = null;
			ModelManager.SetCoroutine(APIManager.Instance.GetUserData(false, r => user = r.user_param));
			RunUntil(() => user != null);
			Assert.Equal(new[] { 500, 500, 500, 500 }, new[] { user.ex_speed, user.ex_melee, user.ex_shot, user.ex_defence }); // what was announced: 100 + 400
			Assert.Equal("0/30", TextAt("DollSell/UI/RootUI/SelectedBoard/SelectedNum/TextSelectedNum").text);
			AssertNoFaults();
		}

		[Fact]
		public void SellingPartsPreviewsTheirPointsByTypeAndSendsSellParts()
		{
			AtHome();
			Open("PartsSell", () => Find<PartsListView>() != null && Find<PartsListView>().Initialized && Find<PartsListView>().SortedNodeList.Count == 5);
			var nodes = Nodes<ScrollNodeParts>(Find<PartsListView>()).ToDictionary(n => n.PartsData.id);
			Assert.False(nodes[5].GetComponent<Button>().interactable); // locked

			// Level 1 parts: base value by shape and grade, plus level and a quarter of (base + 2) per level; all of it to the stat of the part's type.
			Click(nodes[1].transform); // battery, square ★1: 10 + 1 + 3 to speed
			Click(nodes[4].transform); // blade, large ★3: 80 + 1 + 20 to melee
			Assert.Equal("＋14", TextAt("PartsSell/UI/RootUI/SelectedBoard/ExBornus/Param1/ImageBg/TextNum").text);
			Assert.Equal("＋101", TextAt("PartsSell/UI/RootUI/SelectedBoard/ExBornus/Param2/ImageBg/TextNum").text);
			Assert.Equal("0", TextAt("PartsSell/UI/RootUI/SelectedBoard/ExBornus/Param3/ImageBg/TextNum").text);

			var dialog = GameObject.Find("PartsSell/UI/RootUI/DialogConfirm").GetComponent<GeneralDialog>();
			Tap("PartsSell/UI/RootUI/SelectedBoard/Decide");
			ClickDialog(dialog, "ButtonBox/YesNo/ButtonYes");
			Assert.Contains("★★★以上のパーツ", DialogText(dialog));
			ClickDialog(dialog, "ButtonBox/YesNo/ButtonYes");
			RunUntil(() => DialogText(dialog).Contains("所持パーツ数：3/200"));
			ClickDialog(dialog, "ButtonClose");
			RunUntil(() => Find<PartsListView>().Initialized && Find<PartsListView>().SortedNodeList.Count == 3);
			Assert.Equal(new[] { 2, 3, 5 }, ServerParts().Select(p => p.id).OrderBy(i => i));
			UserDataModel.UserParam user = null;
			ModelManager.SetCoroutine(APIManager.Instance.GetUserData(false, r => user = r.user_param));
			RunUntil(() => user != null);
			Assert.Equal(new[] { 114, 201, 100, 100 }, new[] { user.ex_speed, user.ex_melee, user.ex_shot, user.ex_defence }); // what was announced, by the parts' types
			AssertNoFaults();
		}

		[Fact]
		public void PowerUpSpendsPointsOnAStatAndSendsSetDollBonus()
		{
			AtHome();
			Action save = () =>
			{
				int served = Server.Served.Count;
				Tap("DollPowerupMenu/Common_Panel01/Button_powerup");
				ClickDialog(GameObject.Find("DollPowerupMenu/m_Dialog").GetComponent<GeneralDialog>(), "ButtonBox/YesNo/ButtonYes");
				RunUntil(() => Server.Served.Skip(served).Contains("set-doll-bonus") && GameObject.Find("DollPowerupMenu/m_Complete") != null && GameObject.Find("DollPowerupMenu/m_Complete").activeSelf);
				RunUntil(() => SceneManager.GetActiveScene().name == "DollList");
			};
			GlobalGameData.ConvertUserDataModel();
			GlobalGameData.setNowSelectDollID(2);
			Open("DollPowerupMenu", () => GameObject.Find("DollPowerupMenu/ParamInput/Param_SH/Text_rest") != null && TextAt("DollPowerupMenu/ParamInput/Param_SH/Text_rest").text != "");
			Assert.Contains("get-board-info", Server.Served);
			Assert.Equal("0140", TextAt("DollPowerupMenu/Graph_Mask/PowerupGraph/pup_SH/Text_Now_SH").text);

			// Each step below 150 costs one point, from 150 two: twelve up and one back leave 88 of 100.
			for (int i = 0; i < 12; i++) Tap("DollPowerupMenu/ParamInput/Param_SH/Button");
			Tap("DollPowerupMenu/ParamInput/Param_SH/Button_minus");
			Assert.Equal("0151", TextAt("DollPowerupMenu/Graph_Mask/PowerupGraph/pup_SH/Text_Now_SH").text);
			Assert.Equal("88", TextAt("DollPowerupMenu/ParamInput/Param_SH/Text_rest").text);
			save();
			Assert.Equal(151, ModelManager.UserDataModel.GetDollByUserDollId(2).shot);
			Assert.Equal(88, ModelManager.UserDataModel.user_param.ex_shot);
			Assert.Equal(151, ServerDolls().First(d => d.id == 2).shot);

			// Reopened from the list after the save, a step still costs two, and the server charges what the screen showed.
			RunUntil(() => Filtered(Find<DollListView>()));
			Click(Nodes<ScrollNodeDoll>(Find<DollListView>()).First(n => n.DollData.id == 2).transform);
			Click(GameObject.Find("DollList/_glow").transform);
			RunUntil(() => SceneManager.GetActiveScene().name == "DollPowerupMenu" && !SceneChangeManager.SceneChanging && TextAt("DollPowerupMenu/ParamInput/Param_SH/Text_rest").text != "");
			EngineLoop.RunFrames(5);
			Tap("DollPowerupMenu/ParamInput/Param_SH/Button");
			Assert.Equal("86", TextAt("DollPowerupMenu/ParamInput/Param_SH/Text_rest").text);
			save();
			Assert.Equal(86, ModelManager.UserDataModel.user_param.ex_shot);
			Assert.Equal(152, ServerDolls().First(d => d.id == 2).shot);
			AssertNoFaults();
		}

		[Fact]
		public void LimitBreakPreviewsTheGaugeAndStatsSendsDollLimitOverAndPlaysTheResult()
		{
			AtHome();
			Open("DollList", () => Filtered(Find<DollListView>()));
			Click(Nodes<ScrollNodeDoll>(Find<DollListView>()).First(n => n.DollData.id == 4).transform); // user doll 4, a ★1 クララ
			Click(GameObject.Find("DollList/_composition").transform);
			RunUntil(() => SceneManager.GetActiveScene().name == "DollComposition");
			var composition = Find<DollComposition>();
			var preview = Find<DollCompositionPreview>();
			RunUntil(() => preview.IsInitialized);
			var list = Find<DollListView>();
			Assert.Equal(new[] { 3, 6 }, Ids(list)); // the others of its kind (basic_num), no other doll
			var nodes = Nodes<ScrollNodeDoll>(list).ToDictionary(n => n.DollData.id);

			// A team doll is refused; a ★1 material fills the ★1 gauge once: one break, +10% of each cap to the stat, +5% to the cap.
			Click(nodes[3].transform);
			Click(nodes[6].transform);
			Assert.Equal(new[] { 6 }, composition.CompositionDollIds);
			RunUntil(() => preview.LimitOverAfterCount == 1); // the gauge runs up to it
			Assert.Equal("114/252", GameObject.Find("DollComposition/_preview/_sp").GetComponent<DollCompositionParam>().PreviewParam);

			var dialog = Find<DollLimitOverDialog>();
			Tap("DollComposition/Submit");
			Assert.Equal(6, dialog.transform.Find("RootDialog/Dialog/Dolls/Doll0").GetComponent<ScrollNodeDoll>().DollData.id);
			int served = Server.Served.Count;
			ClickDialog(dialog, "ButtonBox/YesNo/ButtonYes");
			RunUntil(() => SceneManager.GetActiveScene().name == "DollCompositionAnim");
			RunUntil(() => !Find<DollCompositionAssetLoader>()._AudioListener.enabled); // its assets are loaded
			Assert.Contains("doll-limit-over", Server.Served.Skip(served));
			Assert.DoesNotContain(ModelManager.UserDataModel.doll_params, d => d.id == 6);
			var after = ServerDolls().First(d => d.id == 4);
			Assert.Equal((1, 114), (after.limit_over_count, after.speed));

			// Its clips' events play it through (a tick a material, the whiteout, the end) to the result, and the slide of the count to the level up.
			RunUntil(() => GameObject.Find("DollCompositionAnim/Anim/_LevelUp") != null);
			Assert.Equal("1", GameObject.Find("DollCompositionAnim/Anim/_DollCompositionPreview/_limitOverAfterCount").GetComponent<Text>().text);
			Tap("DollCompositionAnim/Anim/_Buttons/DollList");
			RunUntil(() => SceneManager.GetActiveScene().name == "DollList");
			AssertNoFaults();
		}

		[Fact]
		public void TeamEditTakesADollOutAndPutsOneInThenSavesWithSetTeam()
		{
			AtHome();
			Open("DollTeamEdit", () => GameObject.Find("DollTeamEdit/UI/TeamListView/ScrollTeams/Teams/0/TeamName") != null
				&& TextAt("DollTeamEdit/UI/TeamListView/ScrollTeams/Teams/0/TeamName").text == "1");
			string team = "DollTeamEdit/UI/TeamListView/ScrollTeams/Teams/0/";
			Assert.Equal("4550", TextAt(team + "Total/TeamPower").text); // 1520 + 1450 + 1580

			// Tapping a member takes it out; tapping a doll of the list puts it in the first empty place.
			Assert.Equal("総合1450", TextAt(team + "TeamMember2/_paramTextBase/_paramText").text);
			Click(GameObject.Find(team + "TeamMember2").transform);
			Assert.Equal("3100", TextAt(team + "Total/TeamPower").text);
			Assert.Null(GameObject.Find(team + "TeamMember2/_paramTextBase/_paramText"));
			var nodes = Nodes<ScrollNodeDoll>(Find<DollListView>()).ToDictionary(n => n.DollData.id);
			Click(nodes[5].transform);
			Click(nodes[1].transform); // already in: no change
			var t1 = ModelManager.UserDataModel.team_params[0];
			Assert.Equal((1, 5, 3), (t1.doll_id01, t1.doll_id02, t1.doll_id03));
			Assert.True(nodes[5].UsedIcon.activeSelf);

			// The arrow to the next page: team 2 takes the doll tapped, and is saved as the main team.
			Tap("DollTeamEdit/UI/TeamListView/ScrollTeams/Right");
			EngineLoop.RunFrames(15);
			Click(nodes[4].transform);
			var t2 = ModelManager.UserDataModel.team_params[1];
			Assert.Equal((2, 4, 0), (t2.doll_id01, t2.doll_id02, t2.doll_id03));

			int served = Server.Served.Count;
			SceneChangeManager.Instance.startChangeScene("RootMenu");
			RunUntil(() => SceneManager.GetActiveScene().name == "RootMenu");
			Assert.Contains("set-team", Server.Served.Skip(served));
			UserDataModel.TeamParam[] teams = null;
			ModelManager.SetCoroutine(APIManager.Instance.GetTeamList(r => teams = r.teams));
			RunUntil(() => teams != null);
			Assert.Equal((1, 5, 3, 4550), (teams[0].doll_id01, teams[0].doll_id02, teams[0].doll_id03, teams[0].team_param));
			Assert.Equal((2, 4, 0), (teams[1].doll_id01, teams[1].doll_id02, teams[1].doll_id03));
			Assert.Equal(2, ModelManager.UserDataModel.user_param.main_team_no);
			AssertNoFaults();
		}

		[Fact]
		public void BattlePreparationShowsWhoMayRunChecksApAndStartsTheGame()
		{
			AtHome();
			CacheManager.Instance.SetGroupCache("EventData", new UserDataModel.EventData { stage_id = 10000202, title = "街角レース", ap_cost = 6 }); // as the town passes it
			int served = Server.Served.Count;
			Open("PrepareBattle", () => GameObject.Find("PrepareBattle/UI/BattleInfo/EnemyTeamInfo/Total/TeamPower") != null && TextAt("PrepareBattle/UI/BattleInfo/EnemyTeamInfo/Total/TeamPower").text != "");
			Assert.Contains("get-user-data", Server.Served.Skip(served));
			Assert.Equal(new[] { "get-race-info", "get-team-list" }, Server.Served.Skip(served).Where(c => c == "get-race-info" || c == "get-team-list"));
			string me = "PrepareBattle/UI/BattleInfo/PlayerTeamInfo/";
			Assert.Equal("必要AP 6", TextAt("PrepareBattle/UI/BattleStartButton/Stamina").text);
			AssertNoFaults();
			Assert.Equal("チーム総合力:4550", TextAt(me + "Total/TeamPower").text);
			Assert.Equal("チーム総合力:2480", TextAt("PrepareBattle/UI/BattleInfo/EnemyTeamInfo/Total/TeamPower").text); // two wild dolls of one kind

			// This race takes Heat dolls and ★3 dolls: the ★1 Blow doll may not run.
			Assert.Equal("出走不可", GameObject.Find(me + "TeamMember3").GetComponent<ScrollNodeDoll>().Optional.text);
			Assert.Equal("", GameObject.Find(me + "TeamMember1").GetComponent<ScrollNodeDoll>().Optional.text);

			// Too little AP: the shortage dialog, no start.
			ModelManager.UserDataModel.user_param.ap = 5;
			Click(GameObject.Find("PrepareBattle/UI/BattleStartButton").transform);
			RunUntil(() => UIManager.Instance.dialogPossesionOver.IsOpen && !UIManager.Instance.dialogPossesionOver.IsExecuting);
			Assert.False(Find<PrepareBattle>().transform.Find("_attentionEntryDialog").GetComponent<GeneralDialog>().IsOpen);
			UIManager.Instance.dialogPossesionOver.Close();
			RunUntil(() => !UIManager.Instance.dialogPossesionOver.IsOpen);

			ModelManager.UserDataModel.user_param.ap = 24;
			Click(GameObject.Find("PrepareBattle/UI/BattleStartButton").transform);
			var attention = Find<PrepareBattle>().transform.Find("_attentionEntryDialog").GetComponent<GeneralDialog>();
			RunUntil(() => attention.IsOpen);
			served = Server.Served.Count;
			ClickDialog(attention, "ButtonBox/YesNo/ButtonYes");
			AssertNoFaults();
			RunUntil(() => SceneManager.GetActiveScene().name == "inGame");
			Assert.Contains("start-game", Server.Served.Skip(served));
			Assert.Equal(new List<int> { 3 }, CacheManager.Instance.GetGroupCache("NonEntryDollIds", false));
			Assert.Equal(0, CacheManager.Instance.GetGroupCache("SelectedTeamIndex", false));
			Assert.Equal(10000202, ((UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false)).stage_id); // kept for the race and its result
		}

		[Fact]
		public void StageResultAfterAWinSendsEndGameShowsRewardsAndTheRankUpThenGoesToTown()
		{
			AtHome();
			// What the town, the battle preparation and the race leave for the result.
			var stage = new UserDataModel.EventData { stage_id = 10000202, title = "第1章 街角レース", ap_cost = 6 };
			CacheManager.Instance.SetGroupCache("EventLocaleData", new UserDataModel.EventLocaleData { sub_type = (int)Defs.QuestCategory.Buttle, event_data = new[] { stage } });
			CacheManager.Instance.SetGroupCache("EventData", stage);
			CacheManager.Instance.SetGroupCache("SelectedTeamIndex", 0);
			CacheManager.Instance.SetGroupCache("NonEntryDollIds", new List<int> { 3 });
			CommonManager.StageTitle = "第2章 街へ";
			int served = Server.Served.Count;
			Open("StageResult", () => Find<StageResult>() != null && Find<StageResult>().enabled && Server.Served.Skip(served).Contains("end-game"));
			Assert.Contains("end-game", Server.Served.Skip(served));
			Assert.Equal("第2章 街へ 街角レース", TextAt("StageResult/stageTitle").text); // the story's title, then the stage's after its chapter

			// The rewards (screws and coils) and, on a first clear, the chips.
			Tap("StageResult/SkipButton");
			Assert.Equal(new[] { "20", "20" }, new[] { "Rewards/Item0", "Rewards/Item1" }.Select(i => GameObject.Find("StageResult/" + i).GetComponent<RewardItem>()._status.text));
			Assert.Equal("10", GameObject.Find("StageResult/FirstRewards/Item0").GetComponent<RewardItem>()._status.text);
			Assert.Equal("", GameObject.Find("StageResult/Rewards/Item2").GetComponent<RewardItem>()._status.text); // two rewards, three places

			// The rank page: 40 exp at rank 5, the team's dolls with the one that could not run greyed.
			Tap("StageResult/NextButton");
			RunUntil(() => TextAt("StageResult/NowPlayerLv").text != "");
			Assert.Equal("5", TextAt("StageResult/NowPlayerLv").text);
			Assert.Equal("出走不可", GameObject.Find("StageResult/DollStatus/Doll2/CharaIcon").GetComponent<ScrollNodeDoll>().Optional.text);
			Assert.Equal(6, ModelManager.UserDataModel.user_param.rank);
			RunUntil(() => GameObject.Find("StageResult/NextButton") != null); // the exp bar runs over rank 5 into 6, then Next comes back

			// Rank up, then the next chapter's story opens, then the town.
			Tap("StageResult/NextButton");
			var rankUp = GameObject.Find("StageResult/_rankUpDialog").GetComponent<GeneralDialog>();
			RunUntil(() => rankUp.IsOpen);
			ClickDialog(rankUp, "ButtonBox/Ok/ButtonOk");
			var story = GameObject.Find("StageResult/_questUnlockGeneralDialog").GetComponent<QuestUnlockGeneralDialog>();
			RunUntil(() => story.IsOpen);
			Assert.Contains("メインシナリオ001章 003話", DialogText(story));
			AssertNoFaults();
			ClickDialog(story, "ButtonBox/Ok/ButtonOk");
			RunUntil(() => SceneManager.GetActiveScene().name == "town_map");
		}

		// ---- the rules the screens rest on ----

		[Fact]
		public void ListsReplayTheSavedSortAndFilterAndSortByEachOrder()
		{
			AtHome();
			var settings = new Dictionary<string, object>();
			APIManager.Instance.LoadData("UserSettings", ref settings);
			settings["DollFilter"] = "Blow";
			settings["DollSortType"] = Defs.NodeListSortType.Speed;
			settings["PartsFilter"] = "PartsSize1!";
			settings["PartsSortType"] = Defs.NodeListSortType.Rarity;
			APIManager.Instance.SaveData("UserSettings", ref settings);

			Open("DollList", () => Filtered(Find<DollListView>()));
			var dolls = Find<DollListView>();
			Assert.Equal(new[] { 2, 5, 1 }, Ids(dolls)); // by speed, no Blow dolls
			dolls.ResetCondition(Defs.NodeListSortType.Total);
			var orders = new Dictionary<Defs.NodeListSortType, int[]>
			{
				{ Defs.NodeListSortType.Name, new[] { 1, 3, 4, 6, 2, 5 } },       // アリス, クララ, ベル
				{ Defs.NodeListSortType.Rarity, new[] { 2, 5, 1, 3, 4, 6 } },     // grade, highest first
				{ Defs.NodeListSortType.DollType, new[] { 1, 2, 5, 3, 4, 6 } },   // Heat, Pulse, Blow, strongest first in each
				{ Defs.NodeListSortType.UserIdDESC, new[] { 6, 5, 4, 3, 2, 1 } }, // newest first
				{ Defs.NodeListSortType.Defence, new[] { 3, 4, 6, 1, 2, 5 } },
			};
			foreach (var order in orders)
			{
				dolls.CreateSortedDataList(order.Key);
				Assert.Equal(order.Value, Ids(dolls));
			}

			// Parts: no square parts; grade first, then type.
			Open("PartsList", () => Filtered(Find<PartsListView>()));
			Assert.Equal(new[] { 4, 2, 3, 5 }, Ids(Find<PartsListView>()));
			AssertNoFaults();
		}

		[Fact]
		public void APickedDollHiddenByAFilterStaysAtTheTopOfTheSellList()
		{
			AtHome();
			Open("DollSell", () => Find<DollListView>() != null && Find<DollListView>().SortedNodeList.Count == 6);
			var list = Find<DollListView>();
			Click(Nodes<ScrollNodeDoll>(list).First(n => n.DollData.id == 4).transform);

			Click(list.transform.Find("Menu/Sort"));
			ClickDialog(list.FilterDialog, "Filters/Blow");
			Click(list.FilterDialog.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes"));
			Assert.Equal(new[] { 4, 1, 2, 5 }, Ids(list));
			Assert.Equal(new[] { 1 }, Find<Sell>().CheckedNumbers);
			Assert.True(Nodes<ScrollNodeDoll>(list).First(n => n.DollData.id == 4).CheckIcon.activeSelf);

			// Unpicked, it goes: the points fall back to nothing.
			Click(Nodes<ScrollNodeDoll>(list).First(n => n.DollData.id == 4).transform);
			Assert.Empty(Find<Sell>().CheckedNumbers);
			Assert.Equal("0", TextAt("DollSell/UI/RootUI/SelectedBoard/ExBornus/Param1/ImageBg/TextNum").text);
			AssertNoFaults();
		}

		[Fact]
		public void LimitBreakStopsAtTheGradesLimitAndAsksAgainForThreeStarMaterials()
		{
			AtHome();
			CacheManager.Instance.SetGroupCache("userDoll", ModelManager.UserDataModel.GetDollByUserDollId(3)); // as the doll list hands it over
			Open("DollComposition", () => Find<DollCompositionPreview>() != null && Find<DollCompositionPreview>().IsInitialized);
			var composition = Find<DollComposition>();
			var nodes = Nodes<ScrollNodeDoll>(Find<DollListView>()).ToDictionary(n => n.DollData.id);

			// A ★1 doll breaks its limit twice at most: two ★1 materials reach it.
			Click(nodes[4].transform);
			Click(nodes[6].transform);
			Assert.True(composition.IsLimitOverMax);
			Assert.Equal(new[] { 4, 6 }, composition.CompositionDollIds);
			Click(nodes[6].transform);
			Assert.False(composition.IsLimitOverMax);

			// The server refuses a doll of another kind as material (ベル for クララ): nothing is spent.
			int served = Server.Served.Count;
			bool answered = false;
			ModelManager.SetCoroutine(APIManager.Instance.DollLimitOver(3, new List<int> { 5 }, r => answered = true));
			RunUntil(() => Server.Served.Skip(served).Contains("doll-limit-over"));
			EngineLoop.RunFrames(10);
			Assert.False(answered);
			var dolls = ServerDolls();
			Assert.Contains(dolls, d => d.id == 5);
			Assert.Equal(0, dolls.First(d => d.id == 3).limit_over_count);
			SystemDialog.Instance.Close();

			// A ★3 material (ベル's for ベル) makes the confirmation ask once more.
			CacheManager.Instance.SetGroupCache("userDoll", ModelManager.UserDataModel.GetDollByUserDollId(2));
			Open("DollComposition", () => Find<DollCompositionPreview>() != null && Find<DollCompositionPreview>().IsInitialized);
			Click(Nodes<ScrollNodeDoll>(Find<DollListView>()).First(n => n.DollData.id == 5).transform);
			served = Server.Served.Count;
			Tap("DollComposition/Submit");
			ClickDialog(Find<DollLimitOverDialog>(), "ButtonBox/YesNo/ButtonYes");
			var warning = Find<DollComposition>().transform.Find("_warningDialog").GetComponent<GeneralDialog>();
			RunUntil(() => warning.IsOpen);
			Assert.Contains("★★★以上のドール", DialogText(warning));
			Assert.DoesNotContain("doll-limit-over", Server.Served.Skip(served));

			// No material, or more than ten, is never sent.
			answered = false;
			ModelManager.SetCoroutine(APIManager.Instance.DollLimitOver(3, new List<int>(), r => answered = true));
			ModelManager.SetCoroutine(APIManager.Instance.DollLimitOver(3, Enumerable.Range(10, 11).ToList(), r => answered = true));
			EngineLoop.RunFrames(10);
			Assert.False(answered);
			Assert.DoesNotContain("doll-limit-over", Server.Served.Skip(served));
			AssertNoFaults();
		}

		[Fact]
		public void PowerUpStopsWhenThePointsRunOutAndCostsFollowTheTable()
		{
			AtHome();
			Assert.Equal(new[] { 1, 1, 2, 2, 3, 5 }, new[] { 0, 149, 150, 249, 250, 320 }.Select(p => ModelManager.MasterDataModel.GetDollParamExp(p)));
			GlobalGameData.ConvertUserDataModel();
			GlobalGameData.setNowSelectDollID(3);
			Open("DollPowerupMenu", () => GameObject.Find("DollPowerupMenu/ParamInput/Param_SP/Text_rest") != null && TextAt("DollPowerupMenu/ParamInput/Param_SP/Text_rest").text != "");
			ModelManager.UserDataModel.user_param.ex_speed = 2;
			Find<DollPowerupMenu>().OnclickButton_Reset(); // reads the points again
			Assert.Equal("2", TextAt("DollPowerupMenu/ParamInput/Param_SP/Text_rest").text);
			Tap("DollPowerupMenu/ParamInput/Param_SP/Button");
			Tap("DollPowerupMenu/ParamInput/Param_SP/Button");
			Tap("DollPowerupMenu/ParamInput/Param_SP/Button"); // no points left: the button takes no tap
			Assert.Equal("0092", TextAt("DollPowerupMenu/Graph_Mask/PowerupGraph/pup_SP/Text_Now_SP").text);
			Assert.Equal("0", TextAt("DollPowerupMenu/ParamInput/Param_SP/Text_rest").text);
			Assert.False(GameObject.Find("DollPowerupMenu/ParamInput/Param_SP/Button").GetComponent<Button>().interactable);
			Assert.True(GameObject.Find("DollPowerupMenu/ParamInput/Param_SP/Button_minus").GetComponent<Button>().interactable);
			AssertNoFaults();
		}

		[Fact]
		public void ATeamChangedToOneWithoutARunnerIsSavedButCannotStart()
		{
			AtHome();
			CacheManager.Instance.SetGroupCache("EventData", new UserDataModel.EventData { stage_id = 10000202, title = "街角レース", ap_cost = 6 });
			Open("PrepareBattle", () => GameObject.Find("PrepareBattle/UI/BattleInfo/EnemyTeamInfo/Total/TeamPower") != null && TextAt("PrepareBattle/UI/BattleInfo/EnemyTeamInfo/Total/TeamPower").text != "");
			var prepare = Find<PrepareBattle>();

			// Team 3 (two arrows on) has no doll.
			Click(GameObject.Find("PrepareBattle/UI/BattleInfo/PlayerTeamInfo/ChangeTeamButton").transform);
			var change = prepare.transform.Find("_changeTeamDialog").GetComponent<GeneralDialog>();
			for (int i = 0; i < 2; i++) { Tap("PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Right"); EngineLoop.RunFrames(15); }
			int served = Server.Served.Count;
			ClickDialog(change, "ButtonBox/YesNo/ButtonYes");
			RunUntil(() => ModelManager.UserDataModel.user_param.main_team_no == 3); // set-team answered
			Assert.Contains("set-team", Server.Served.Skip(served));
			Assert.Equal("チーム3", TextAt("PrepareBattle/UI/BattleInfo/PlayerTeamInfo/TeamName").text);

			Click(GameObject.Find("PrepareBattle/UI/BattleStartButton").transform);
			var empty = prepare.transform.Find("_teamMemberEmptyDialog").GetComponent<GeneralDialog>();
			RunUntil(() => empty.IsOpen);
			Assert.Contains("バトルに参加できるドールが", DialogText(empty));
			EngineLoop.RunFrames(10);
			Assert.DoesNotContain("start-game", Server.Served.Skip(served));
			AssertNoFaults();
		}
	}
}
