using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class PuzzleTests : GameTest
	{
		/// <summary>The auto setup style a new start has (it is static, and a test may leave another).</summary>
		public PuzzleTests() { GlobalGameData.AutoType = GlobalGameData.NodeListAutoType.Melee; }

		/// <summary>A returning player at RootMenu (as BootTests).</summary>
		void Login()
		{
			Registered("パズル");
			StartUntilScene("RootMenu");
			RunUntil(() => !SceneChangeManager.SceneChanging);
		}

		/// <summary>Opens the assembly screen for a doll (user doll id) as DollList does, and waits until its board and list are up.</summary>
		static PuzzleMenu Open(int dollId)
		{
			GlobalGameData.ConvertUserDataModel();
			GlobalGameData.setNowSelectDollID(dollId);
			EngineLoop.Exceptions.Clear(); // what the screen before left behind is its own
			SceneChangeManager.Instance.startChangeScene("PuzzleMenu", SceneChangeManager.LoadingType.Image);
			RunUntil(() => SceneManager.GetActiveScene().name == "PuzzleMenu" && !SceneChangeManager.SceneChanging);
			var menu = GameObject.Find("PuzzleMenu").GetComponent<PuzzleMenu>();
			RunUntil(() => menu.isInitial());
			EngineLoop.Frame();
			return menu;
		}

		/// <summary>No exception on this screen; what the home screen's loads left running throw after it is left is their own.</summary>
		static void AssertNoFaults()
		{
			string[] home = { "Communication", "Adventure", "LoginBonusDialog", "EventBannerList", "ItemEventBanner", "RootMenu" };
			Assert.Empty(EngineLoop.Exceptions.Where(e => !home.Any(h => e.ToString().Contains("at " + h + "."))));
		}

		/// <summary>Taps the list row of a user part, as the player does; the part goes on the board's centre.</summary>
		static GameObject TapRow(PuzzleMenu menu, int userPartsId)
		{
			Tap(menu.GetComponentsInChildren<pzN2_SoloController>().First(r => r.so_partsParam != null && r.so_partsParam.id == userPartsId).transform);
			return Placed(menu, userPartsId);
		}

		static GameObject Placed(PuzzleMenu menu, int userPartsId)
		{
			return menu.GetComponentsInChildren<PartsStatusInfo>().Select(p => p.gameObject).FirstOrDefault(p => p.GetComponent<PartsStatusInfo>().so_PartsParam.id == userPartsId);
		}

		/// <summary>Drags a part on the board to a cell (49-index) and drops it there.</summary>
		static void Drag(GameObject part, int cell)
		{
			Drag(part, new Vector3((cell % 7 - 3) * 64, (3 - cell / 7) * 64, 0));
		}

		/// <summary>The pointer goes down on the part, moves to the point (the screen is the board's plane, centred on it) and lets go.</summary>
		static void Drag(GameObject part, Vector3 to)
		{
			var ev = new PointerEventData(EventSystem.current) { position = part.transform.position };
			ExecuteEvents.Execute(part, ev, ExecuteEvents.beginDragHandler);
			ev.position = to;
			ExecuteEvents.Execute(part, ev, ExecuteEvents.dragHandler);
			ExecuteEvents.Execute(part, ev, ExecuteEvents.endDragHandler);
			EngineLoop.Frame();
		}

		static Dictionary<int, int> Board()
		{
			return GlobalGameData.getNowSelectDoll().PartsOnBoard.ToDictionary(p => p.i_PartsID, p => p.i_SetID);
		}

		/// <summary>All parts off the board, confirmed in the dialog.</summary>
		static void AllOut()
		{
			Tap("PuzzleMenu/Buttons/AllOut");
			Tap("PuzzleMenu/m_Dialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
		}

		/// <summary>Auto setup in a style (Melee, Shot, Defence) from its dialog.</summary>
		static void AutoSetup(string style)
		{
			Tap("PuzzleMenu/_Button_Auto_Test");
			Tap("PuzzleMenu/pzAutoSetupDialog/RootDialog/Dialog/Styles/" + style);
			Tap("PuzzleMenu/pzAutoSetupDialog/RootDialog/Dialog/ButtonBox/Ok/ButtonOk");
		}

		/// <summary>The player's tap on an object of the screen (by its path), then a frame, or a second of frames for a dialog it opens or closes.</summary>
		static void Tap(Transform t)
		{
			string path = t.name;
			for (var p = t.parent; p != null; p = p.parent) path = p.name + "/" + path;
			Tap(path, 1);
		}

		static void Tap(string path, int frames = 60)
		{
			Assert.True(Host.Player.Tap(path), path);
			for (int i = 0; i < frames; i++) EngineLoop.Frame();
		}

		[Fact]
		public void AssemblingADollPlacesLinksAndSavesPartsAndUpdatesTheDoll()
		{
			Login();
			var menu = Open(2);
			var before = ModelManager.UserDataModel.GetDollByUserDollId(2);
			int melee = before.melee, shot = before.shot;

			var rifle = TapRow(menu, 5);                  // ライフルM: M vertical, connector to the left of its centre
			Assert.Equal(24, rifle.GetComponent<PartsStatusInfo>().setMBID);
			Drag(rifle, 25);
			var blade = TapRow(menu, 4);                  // ブレードL: L, connector to the right of its centre, over the melee bonus cell 16
			var assembly = menu.GetPartsAssembly();

			Assert.Equal(new Dictionary<int, int> { { 5, 25 }, { 4, 24 } }, Board());
			Assert.Equal(2, assembly.iLinkCountMax);
			Assert.Equal(1.1f, rifle.GetComponent<PartsStatusInfo>().linkRate, 3);
			Assert.Equal(1.1f, blade.GetComponent<PartsStatusInfo>().linkRate, 3);
			Assert.Equal(2, blade.GetComponent<PartsStatusInfo>().addLv);
			Assert.Equal(2, GlobalGameData.SearchNowListParts(4).i_usedID);

			int served = Server.Served.Count;
			Tap("PuzzleMenu/Buttons/Save");
			RunUntil(() => Server.Served.Skip(served).Contains("set-board-info"));
			var doll = ModelManager.UserDataModel.GetDollByUserDollId(2);
			// blade: (30 + (60 - 30) * 2 / 19) * 1.1 = 36, rifle: 25 * 1.1 = 27
			Assert.Equal(new[] { melee + 36, shot + 27 }, new[] { doll.melee, doll.shot });
			Assert.Equal(2, ModelManager.UserDataModel.GetPartsByUserPartsId(5).used_id);

			string board = null;
			ModelManager.SetCoroutine(APIManager.Instance.GetBoardInfo(2, r => board = r.board_info));
			RunUntil(() => board != null);
			var saved = LitJson.JsonMapper.ToObject<BoardInfo>(board);
			Assert.Equal(new[] { 12, 13 }, saved.partsList.Select(p => p.i_SetID).OrderBy(i => i));
			AssertNoFaults();
		}

		[Fact]
		public void ADropOnATakenOrBlockedCellIsRefusedOneOffTheBoardRemovesThePartAndDollRestrictionsApply()
		{
			Login();
			var menu = Open(2);
			var rifle = TapRow(menu, 5);
			Drag(rifle, 25);
			var blade = TapRow(menu, 4);
			var alert = menu.GetComponentInChildren<PuzzleDollMessageControl>().m_DollMessageDlg.transform.Find("AlertMsg").GetComponent<Text>();

			Drag(blade, 25);                              // onto the rifle
			Assert.Same(menu.folder_temp.transform, blade.transform.parent);
			Assert.Equal(PartsStatusInfo.ptState.error, blade.GetComponent<PartsStatusInfo>().getPartsStatus());
			Assert.Equal("パーツを配置出来ません", alert.text);
			Drag(blade, 0);                               // the blocked corner; the nearest board cell 8 leaves the L's top row off the board
			Assert.Same(menu.folder_temp.transform, blade.transform.parent);
			Assert.Equal(new[] { 5 }, menu.folder_comp.GetComponentsInChildren<PartsStatusInfo>().Select(p => p.so_PartsParam.id));

			Drag(blade, new Vector3(0, 400, 0));          // past the board: into the bin
			Assert.Null(Placed(menu, 4));
			Assert.Equal(new Dictionary<int, int> { { 5, 25 } }, Board());
			Assert.False(menu.getNode(4, menu.searchNodeIndex(4)).isCreated);
			Assert.Equal(0, GlobalGameData.SearchNowListParts(4).i_usedID);

			// Parts limited to a doll (series, id, least rarity, type; -1 is none), against the doll ベル: series 2, id 1002, rarity 3, type 2.
			Assert.True(PartsAssembly.CheckParts(-1, -1, -1, -1));
			Assert.True(PartsAssembly.CheckParts(2, 1002, 3, 2));
			Assert.True(PartsAssembly.CheckParts(-1, -1, 2, -1));
			Assert.False(PartsAssembly.CheckParts(5, -1, -1, -1));
			Assert.False(PartsAssembly.CheckParts(-1, 1001, -1, -1));
			Assert.False(PartsAssembly.CheckParts(-1, -1, 4, -1));
			Assert.False(PartsAssembly.CheckParts(-1, -1, -1, 1));
			AssertNoFaults();
		}

		[Fact]
		public void LeavingWithoutSavingPutsBackThePartsTheDollHadAndFreesTheNewOnes()
		{
			Login();
			var menu = Open(2);
			TapRow(menu, 4);
			int served = Server.Served.Count;
			Tap("PuzzleMenu/Buttons/Save");
			RunUntil(() => Server.Served.Skip(served).Contains("set-board-info"));

			menu = Open(2);
			AllOut();                                     // the blade off
			TapRow(menu, 5);                              // the rifle on
			Assert.Equal(new[] { 0, 2 }, new[] { 4, 5 }.Select(id => ModelManager.UserDataModel.GetPartsByUserPartsId(id).used_id));

			served = Server.Served.Count;
			Tap("PuzzleMenu/Buttons/Back");
			Assert.Equal("組み立てを保存します。\n現在の状態を保存します。よろしいですか？", Host.Player.Find("PuzzleMenu/m_Dialog/RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text").GetComponent<Text>().text);
			Tap("PuzzleMenu/m_Dialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonNo", 1);

			Assert.Equal(new[] { 2, 0 }, new[] { 4, 5 }.Select(id => ModelManager.UserDataModel.GetPartsByUserPartsId(id).used_id));
			Assert.Equal(new[] { 1, 0 }, new[] { 4, 5 }.Select(id => ModelManager.UserDataModel.GetPartsByUserPartsId(id).equip_flag));
			Assert.Equal(new[] { 2, 0 }, new[] { 4, 5 }.Select(id => GlobalGameData.SearchNowListParts(id).i_usedID));
			AssertNoFaults();
			RunUntil(() => SceneManager.GetActiveScene().name == "DollList");
			Assert.DoesNotContain("set-board-info", Server.Served.Skip(served));
		}

		[Fact]
		public void ASavedBoardLoadsBackAndAutoSetupFillsAnotherDollByStyleWithFreeParts()
		{
			Login();
			var menu = Open(1);
			Drag(TapRow(menu, 1), 10);                    // バッテリーS to cell 10 (server cell 2)
			int served = Server.Served.Count;
			Tap("PuzzleMenu/Buttons/Save");
			RunUntil(() => Server.Served.Skip(served).Contains("set-board-info"));

			menu = Open(1);
			Assert.Equal(new Dictionary<int, int> { { 1, 10 } }, Board());
			Assert.Equal(10, Placed(menu, 1).GetComponent<PartsStatusInfo>().setMBID);

			menu = Open(2);
			Assert.Equal(1, GlobalGameData.SearchNowListParts(1).i_usedID);
			AutoSetup("Shot");
			Assert.Equal(GlobalGameData.NodeListAutoType.Shot, GlobalGameData.AutoType);
			// The blade goes first on the melee bonus cell 16; then the style places its types in its own order, each part at the first
			// cell it fits (parts: 2 CPU, 3 memory, 4 blade, 5 rifle); the battery on doll 1 is left out. The blade links with the rifle beside it.
			Assert.Equal(new Dictionary<int, int> { { 4, 16 }, { 5, 17 }, { 2, 18 }, { 3, 22 } }, Board());
			Assert.Equal(2, menu.GetPartsAssembly().iLinkCountMax);
			Assert.Equal(2, Placed(menu, 4).GetComponent<PartsStatusInfo>().addLv);
			AssertNoFaults();
		}

		[Fact]
		public void AutoSetupWithoutAStyleFillsOnlyTheBonusCells()
		{
			Login();
			var menu = Open(2);
			GlobalGameData.AutoType = GlobalGameData.NodeListAutoType.None;
			menu.pushTestAutoSetup();
			// Doll 2's bonus cells: 16 for a melee part (the blade), 32 for a battery.
			Assert.Equal(new Dictionary<int, int> { { 4, 16 }, { 1, 32 } }, Board());
			AssertNoFaults();
		}

		[Fact]
		public void TheBoardShapeAndBonusAreasComeFromTheMasterAndBonusesRaiseThePartByLevels()
		{
			string[] board = { "0000000", "0111110", "0111110", "0111110", "0111110", "0111110", "0000000" };
			Assert.Equal(board, GlobalUtility.ConvStringToMBLayout(string.Join(",", board)));
			Assert.Empty(GlobalUtility.ConvStringToMBLayout(""));
			Assert.Equal(new[] { (6, 13), (18, 2) }, GlobalUtility.ConvStringToBonusArea("6:13,18:2").Select(b => (b.layoutID, b.typeID)));
			Assert.Empty(GlobalUtility.ConvStringToBonusArea(""));

			// Bonus types come in fours per part type (battery, CPU, memory, melee, shot, defence), adding levels 1 to 4 (icons 2 to 5).
			Assert.Equal(new[] { 1, 1, 2, 4, 6, -1, -1 }, new[] { 1, 4, 5, 13, 24, 0, 25 }.Select(GlobalUtility.ConvBonusTypeIDtoIconIndexID));
			Assert.Equal(new[] { 2, 5, 2, 2, 5, -1, -1 }, new[] { 1, 4, 5, 13, 24, 0, 25 }.Select(GlobalUtility.ConvBonusPlusIDtoIconIndexID));
			// A cell holds 1 when free, else the code of the part type on it (battery 4, melee 7, shot 8).
			Assert.True(GlobalUtility.isAreaBonus(7, 13));
			Assert.True(GlobalUtility.isAreaBonus(4, 2));
			Assert.False(GlobalUtility.isAreaBonus(8, 13));
			Assert.False(GlobalUtility.isAreaBonus(1, 13));
			Assert.False(GlobalUtility.isAreaBonus(7, 0));

			Login();
			GlobalGameData.ConvertUserDataModel();
			var doll = GlobalGameData.SearchBaseDollParam(2);
			Assert.Equal(board, doll.MBLayout);
			Assert.Equal(new[] { (16, 13), (32, 2) }, doll.MBBonusList.Select(b => (b.layoutID, b.typeID)));

			// ブレードL, level 1 of 20: melee 30 to 60, so a level adds 30 / 19.
			var blade = GlobalGameData.SearchNowListParts(4);
			GlobalUtility.updateAreaBonusParts(ref blade, 13);
			Assert.Equal(33, blade.melee);
			GlobalUtility.updateComboBonusParts(ref blade, 1.25f, 4);
			Assert.Equal(new[] { 45, 45 }, new[] { blade.melee, blade.total });
			GlobalUtility.updateAreaBonusParts(ref blade, -1);
			Assert.Equal(new[] { 30, 30 }, new[] { blade.melee, blade.total });
		}

		[Fact]
		public void CombosTakeTheirRaisesInPercentFromTheGameConfigAndTheDialogShowsThem()
		{
			float large = GlobalUtility.skillcombo_up_tbl[24];
			GlobalUtility.setComboOffset(GlobalUtility.ConvStringToComboDict("DUAL_COMBO_RATE,12\n22,7.5\nLARGE_COMBO_RATE,x\n"));
			Assert.All(Enumerable.Range(0, 12), i => Assert.Equal(12f, GlobalUtility.skillcombo_up_tbl[i]));
			Assert.Equal(7.5f, GlobalUtility.skillcombo_up_tbl[22]);
			Assert.Equal(large, GlobalUtility.skillcombo_up_tbl[24]);
			Assert.Equal("トリプルコンボ", GlobalUtility.getSkillString(12));
			Assert.Equal("ラージコンボ", GlobalUtility.getSkillString(24));

			Login();
			GlobalUtility.setComboOffsetFromGameConfig();
			Assert.Equal(new[] { 10f, 10f, 25f, 25f, 5f, 10f, 20f, 30f, 5f, 10f, 20f },
				new[] { 0, 11, 12, 17, 18, 19, 20, 21, 22, 23, 24 }.Select(i => GlobalUtility.skillcombo_up_tbl[i]));

			// The combo list on the assembly screen: a row a combo, three a line.
			Open(2);
			Tap("PuzzleMenu/ButtonComboList");
			string rows = "PuzzleMenu/pzComboGeneralDialog/RootDialog/Dialog/TextBox/ComboScrollView/Viewport/ComboLists/";
			Assert.Equal("トリプルコンボ", Host.Player.Find(rows + "ComboImage_03/ComboText").GetComponent<Text>().text);
			Assert.Equal("同種Ｓ,Ｍ,Ｌパーツ装備で\n能力値25.0%アップ", Host.Player.Find(rows + "ComboImage_03/DetailText").GetComponent<Text>().text);
			Assert.Equal(Host.Player.Find(rows + "ComboImage_01").transform.localPosition + new Vector3(298, -92, 0), Host.Player.Find(rows + "ComboImage_05").transform.localPosition);
			Assert.Null(Host.Player.Find(rows + "ComboImage_11"));
			Tap("PuzzleMenu/pzComboGeneralDialog/RootDialog/Dialog/ButtonClose");
			Assert.Null(Host.Player.Find("PuzzleMenu/pzComboGeneralDialog/RootDialog"));
			AssertNoFaults();
		}

		[Fact]
		public void TheSortDialogFiltersAndSortsThePartsListAndKeepsTheChoice()
		{
			Login();
			Open(2);
			string dialog = "PuzzleMenu/SortDialog/RootDialog/Dialog/";
			Tap("PuzzleMenu/_Button_Sort_Test");
			Tap(dialog + "Filters/PartsModBattery", 1);  // batteries off
			Tap(dialog + "Sorts/Rarity", 1);
			Tap(dialog + "ButtonBox/YesNo/ButtonYes");   // the plate slides out, the list is rebuilt, the plate slides back
			Assert.Equal(new[] { 4, 2, 3, 5 }, Rows());           // grade 3, then grade 2 by id; the battery left out
			Assert.Equal("グレード順", GameObject.Find("PuzzleMenu/_sortConditonText").GetComponent<Text>().text);

			var settings = new Dictionary<string, object>();
			APIManager.Instance.LoadData("UserSettings", ref settings);
			Assert.DoesNotContain("PartsModBattery", (string)settings[pzSortDialog.SavedPuzzleFilterKey]);
			Open(2);
			Tap("PuzzleMenu/_Button_Sort_Test");
			Assert.False(Host.Player.Find(dialog + "Filters/PartsModBattery").GetComponent<PuzzleSortFilterButton>().Highlighted);
			Assert.True(Host.Player.Find(dialog + "Sorts/Rarity").GetComponent<PuzzleSortFilterButton>().Highlighted);
			AssertNoFaults();
		}

		/// <summary>The user parts in the list as shown, row by row.</summary>
		static int[] Rows()
		{
			var content = GameObject.Find("PuzzleMenu/_ScrollContent").transform;
			return content.Cast<Transform>().Where(r => r.gameObject.activeSelf && r.name.All(char.IsDigit)).OrderBy(r => int.Parse(r.name))
				.SelectMany(r => new[] { "Node0", "Node1" }.Select(n => r.Find(n)).Where(n => n.gameObject.activeSelf))
				.Select(n => n.GetComponentInChildren<pzN2_SoloController>().so_partsParam.id).ToArray();
		}
	}
}