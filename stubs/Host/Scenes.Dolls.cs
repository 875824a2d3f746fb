// Stand-in for the game's scene files (doll and parts screens, team edit, battle preparation and stage result), which are not written: see Scenes.cs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> DollScenes()
		{
			return new Dictionary<string, string[]>
			{
				// The home footer's buttons to the doll, parts and team screens.
				{ "common", new[] { "Common/UI/CommonFooter/Buttons/Home/DollList:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'DollList'),OnClickSound",
					"Common/UI/CommonFooter/Buttons/Home/PartsList:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'PartsList'),OnClickSound",
					"Common/UI/CommonFooter/Buttons/Home/DollTeamEdit:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'DollTeamEdit'),OnClickSound",
					// The doll detail prefab UIManager opens (kept in the common scene, under an inactive holder): its buttons, its 2D image and model.
					"Common/UI:UIManager(_dollDetailPrefab=/Common/Prefabs/DollDetail)", "Common/Prefabs!", "Common/Prefabs/DollDetail:DollDetail(locks=blank+blank;LockButton=DollDetailWindow/LockButton;AssistantButton=DollDetailWindow/AssistantButton)",
					"Common/Prefabs/DollDetail/_Image2D:Image", "Common/Prefabs/DollDetail/ModelCotroller:DollModelControl", "Common/Prefabs/DollDetail/DollDetailCharacter",
					"Common/Prefabs/DollDetail/DollDetailWindow/LockButton:Image,Button(onClick=/Common/Prefabs/DollDetail>ClickLockButton)" }
					.Concat(new[] { "Assistant", "Strength", "Develop", "Library" }.Select(b => "Common/Prefabs/DollDetail/DollDetailWindow/" + b + "Button:Button(onClick=/Common/Prefabs/DollDetail>Click" + b + "Button)"))
					.Concat(new[] { "Common/Prefabs/DollDetail/DollDetailWindow/CloseButton:Button(onClick=/Common/Prefabs/DollDetail>CloseDollWindow)" }).ToArray() },
				// The dolls' story models (the doll detail shows them).
				{ "assets", Enumerable.Range(1, 4).Select(i => "Bundles/adv/ch000" + i + "_adv/ch000" + i + "_adv:CharaAdvSetting").ToArray() },
				{ "DollList", Join("CommonLoader:CommonLoader", "DollList:DollList", DollListView("DollList/UI/DollListView", "DollListData", ",DollListClickActionList,OnClickSound"),
					DollParamPanel("DollList/UI/DollParam")) },
				{ "PartsList", Join("CommonLoader:CommonLoader", "PartsList:PartsList", PartsListView("PartsList/UI/ListView", "PartsListData"),
					"PartsList/UI/PartsParam:DollPartsParam(Rares=Rare1+Rare2+Rare3+Rare4;SkillCategorys=blank+blank+blank+blank+blank;SkillName=Skill/SkillName)", "PartsList/UI/LockButton:Button,Image", Rares("PartsList/UI/PartsParam"), "PartsList/UI/PartsParam/Skill/SkillName:Text") },
				{ "DollSell", Join(SellScreen("DollSell", "Sell"), DollListView("DollSell/UI/RootUI/List/ListView", "itemDollSell", "")) },
				{ "PartsSell", Join(SellScreen("PartsSell", "Sell(sellType=Parts)"), PartsListView("PartsSell/UI/RootUI/List/ListView", "itemPartsSell")) },
				{ "DollPowerupMenu", PowerupScreen() },
				{ "StageResult", Join("CommonLoader:CommonLoader", "StageResult:StageResult(currentRewardItem=Rewards/Item0+Rewards/Item1+Rewards/Item2;NewCurrentRewardItem=FirstRewards/Item0+FirstRewards/Item1;"
						+ "DollStatus=DollStatus/Doll0+DollStatus/Doll1+DollStatus/Doll2;ResultAnimation=blank+blank+blank;cutinCharacter=Cutin0+Cutin1;SpriteCount=" + Blanks(10) + ")",
					"StageResult/Cutin0:Image", "StageResult/Cutin1:Image", "StageResult/NextButton:Button(onClick=/StageResult>OnClickNextButton)", "StageResult/SkipButton:Button(onClick=/StageResult>OnClickSkipButton)",
					new[] { "Rewards/Item0", "Rewards/Item1", "Rewards/Item2", "FirstRewards/Item0", "FirstRewards/Item1" }.SelectMany(i => new[] { "StageResult/" + i + ":RewardItem(animations=blank+blank),Button(onClick=/StageResult/" + i + ">OnClickHelp)",
						"StageResult/" + i + "/_CharaPartsIcon:CharaPartsIcon(_icons=" + Blanks(11) + ")" }).ToArray(),
					Enumerable.Range(0, 3).SelectMany(i => LevelupItem("StageResult/DollStatus/Doll" + i)).ToArray(),
					Digits("StageResult/_MasterRankExpDigits"), Digits("StageResult/_NextMasterRankDigits"), Digits("StageResult/_PartsExpDigits"),
					"StageResult/_rankUpDialog:GeneralDialog", "StageResult/_rankUpDialog/{dialog}", "StageResult/_questUnlockGeneralDialog:QuestUnlockGeneralDialog", "StageResult/_questUnlockGeneralDialog/{dialog}") },
				{ "PrepareBattle", Join("CommonLoader:CommonLoader", "PrepareBattle:PrepareBattle(_myTeamInfo=UI/BattleInfo/PlayerTeamInfo;_enemyTeamInfo=UI/BattleInfo/EnemyTeamInfo;_stageInfo=UI/StageInfo)",
					"PrepareBattle/UI/StageInfo/Title:Text", TeamInfo("PrepareBattle/UI/BattleInfo/PlayerTeamInfo"), TeamInfo("PrepareBattle/UI/BattleInfo/EnemyTeamInfo"),
					"PrepareBattle/UI/BattleInfo/PlayerTeamInfo/ChangeTeamButton:Button", "PrepareBattle/UI/BattleStartButton:Button", "PrepareBattle/UI/BattleStartButton/Stamina:Text",
					new[] { "_attentionEntryDialog", "_teamMemberEmptyDialog", "_changeTeamDialog", "_attentionTutorialDialog" }.SelectMany(d => new[] { "PrepareBattle/" + d + ":GeneralDialog", "PrepareBattle/" + d + "/{dialog}" }).ToArray(),
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams:DollTeamSelectScroll(_moveTarget=Teams;_moveTargetPosion=Pages;_cacheScene=/PrepareBattle)",
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams:InfiniteScroll", "PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams/TeamData:RectTransform(sizeDelta=800 400)",
					// The arrows to the team before and after.
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Left:Button(onClick=/PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams>MoveLeft)",
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Right:Button(onClick=/PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams>MoveRight)",
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams/RectItemBase:TeamListData", TeamInfo("PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams/RectItemBase"),
					Enumerable.Range(1, 5).SelectMany(i => new[] { "Selected", "NonSelected" }.Select(m => "PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Pages/" + i + "/" + m)).ToArray()) },
				{ "DollTeamEdit", Join("CommonLoader:CommonLoader", "DollTeamEdit:DollTeamEdit", DollListView("DollTeamEdit/UI/DollListView", "DollListData", ",DollListClickActionTeam,OnClickSound"), TeamPages("DollTeamEdit/UI/TeamListView/ScrollTeams")) },
				{ "DollComposition", Join("CommonLoader:CommonLoader", "DollComposition:DollComposition", DollListView("DollComposition/UI/DollListView", "DollCompositionListData", ",DollListClickActionComposition,OnClickSound"),
					CompositionPreview("DollComposition/_preview"), "DollComposition/Submit:Button(onClick=/DollComposition>OnClickSubmit)", "DollComposition/Cancel:Button(onClick=/DollComposition>OnClickCancel)", "DollComposition/_warningDialog:GeneralDialog", "DollComposition/_warningDialog/{dialog}",
					"DollComposition/_limitOverDialog:DollLimitOverDialog(_dollNodes=" + string.Join("+", Enumerable.Range(0, 10).Select(i => "RootDialog/Dialog/Dolls/Doll" + i)) + ")",
					"DollComposition/_limitOverDialog/{dialog}", Enumerable.Range(0, 10).SelectMany(i => DollNode("DollComposition/_limitOverDialog/RootDialog/Dialog/Dolls/Doll" + i, "")).ToArray()) },
				{ "DollCompositionAnim", Join("CommonLoader:CommonLoader", "DollCompositionAnim:DollCompositionAssetLoader(rares=blank+blank+blank+blank;_Icons=" + string.Join("+", Enumerable.Range(0, 10).Select(i => "Icons/Icon" + i)) + ")",
					Enumerable.Range(0, 10).SelectMany(i => new[] { "DollCompositionAnim/Icons/Icon" + i + ":Image", "DollCompositionAnim/Icons/Icon" + i + "/chara_icon:Image" }).ToArray(),
					"DollCompositionAnim/Anim!:DollCompositionAnim(_animator=/DollCompositionAnim/Anim),Animator(runtimeAnimatorController=Synthesis_1 2 PlaySE02@1+Synthesis_2 1 OnCompositionAnimEnd@1+Synthesis_result 1 OnSlideEnd@0.5)",
					"DollCompositionAnim/Anim/_LevelUp!", "DollCompositionAnim/Anim/Skip:Button(onClick=/DollCompositionAnim/Anim>OnSkipTouch)", "DollCompositionAnim/Anim/_Buttons!",
					"DollCompositionAnim/Anim/_Buttons/DollList:Button(onClick=/DollCompositionAnim/Anim>ClickDollListButton)",
					"DollCompositionAnim/Anim/_Buttons/Powerup:Button(onClick=/DollCompositionAnim/Anim>ClickDollPowerupButton)", CompositionPreview("DollCompositionAnim/Anim/_DollCompositionPreview")) },
			};
		}

		/// <summary>The doll list the doll screens share, at a path: its menu, sort dialog and scroll with a row script and doll nodes with their click scripts.
		/// In the doll list a node's "Detail" button opens the doll's detail (the player's taps take no long press).</summary>
		static string[] DollListView(string path, string row, string nodeScripts)
		{
			string item = path + "/InfinitScroll/ScrollMask/ScrollContent/RectItemBase";
			return Join(path + ":DollListView(_menu=Menu;_scroll=InfinitScroll/ScrollMask/ScrollContent;_filterDialog=FilterDialog)", ListMenu(path, "Total Rarity Name DollType Hp Ability Melee Shot Speed Defence UserIdDESC", "Heat Pulse Blow"),
				item + ":" + row, Row(item, n => Join(DollNode(n, nodeScripts), nodeScripts.Contains("ActionList") ? new[] { n + "/Detail:Button(onClick=/" + n + ">ShowDollDetail'True')" } : new string[0])));
		}

		/// <summary>A doll node (icon, grade, stats text, status icons, limit-break count) with its click scripts.</summary>
		static string[] DollNode(string node, string scripts)
		{
			return new[] { node + ":ScrollNodeDoll(_status=Status;_checkIcon=Status/Check;_paramText=_paramTextBase/_paramText),Button" + scripts, node + "/_paramTextBase/BackGround:Image", node + "/_paramTextBase/_paramText:Text", node + "/_lockIcon:Image",
				node + "/_usedIcon:Image", node + "/_newIcon:Image", LimitOverCount(node + "/_limitOverCount"), node + "/Status/Check!" };
		}

		/// <summary>The five team pages: a scroll of team rows (three member nodes, their mod marks, name and power), the arrows to the next and previous and the page markers.</summary>
		static string[] TeamPages(string path)
		{
			string row = path + "/Teams/RectItemBase/";
			var lines = new List<string> { path + ":DollTeamEditScroll(_moveTarget=Teams;_moveTargetPosion=Pages)", path + "/Teams:InfiniteScroll", path + "/Teams/ExpandTeamData:RectTransform(sizeDelta=600 400)",
				path + "/Left:Button(onClick=/" + path + ">MoveLeft)", path + "/Right:Button(onClick=/" + path + ">MoveRight)",
				row.TrimEnd('/') + ":TeamListData", row + "TeamName:Text", row + "Total/TeamPower:Text" };
			for (int i = 1; i <= 3; i++) lines.AddRange(DollNode(row + "TeamMember" + i, ",OnClickSound").Concat(new[] { row + "PartsMod" + i + ":TeamMemberPartsMod" }));
			for (int i = 1; i <= 5; i++) lines.AddRange(new[] { path + "/Pages/" + i + "/Selected", path + "/Pages/" + i + "/NonSelected" });
			return lines.ToArray();
		}

		/// <summary>A team's panel: player and team names, pair buff, total power and three member nodes.</summary>
		static string[] TeamInfo(string path)
		{
			return Join(path + "/PairName:Text", path + "/PlayerName:Text", path + "/TeamName:Text", path + "/Total/TeamPower:Text",
				DollNode(path + "/TeamMember1", ""), DollNode(path + "/TeamMember2", ""), DollNode(path + "/TeamMember3", ""));
		}

		/// <summary>A number drawn in digit images (ones first).</summary>
		static string[] Digits(string path)
		{
			return Join(path + ":ImageDigits(_DigitSprites=" + Blanks(10) + ";_DigitImages=D0+D1+D2+D3+D4)", Enumerable.Range(0, 5).Select(i => path + "/D" + i + ":Image").ToArray());
		}

		/// <summary>A doll's row of the stage result: its node, name, power and parts level-up counts.</summary>
		static string[] LevelupItem(string path)
		{
			return Join(path + ":PartsLevelupItem(TypeSprite=blank+blank+blank)", DollNode(path + "/CharaIcon", ""), Digits(path + "/_TotalPowDigits"), Digits(path + "/_PartsLvUpDigits"), Digits(path + "/_PartsLvMaxDigits"));
		}

		/// <summary>The limit-break preview (name, gauge, four stats) at a path.</summary>
		static string[] CompositionPreview(string path)
		{
			return new[] { path + ":DollCompositionPreview", path + "/_sp:DollCompositionParam", path + "/_at:DollCompositionParam", path + "/_sh:DollCompositionParam", path + "/_df:DollCompositionParam" };
		}

		/// <summary>The parts list the parts screens share, at a path: its menu, sort dialog and scroll with a row script and parts nodes.</summary>
		static string[] PartsListView(string path, string row)
		{
			string item = path + "/InfinitScroll/ScrollMask/ScrollContent/RectItemBase";
			return Join(path + ":PartsListView(LockImage=blank+blank;_menu=Menu;_scroll=InfinitScroll/ScrollMask/ScrollContent;_filterDialog=FilterDialog)", ListMenu(path, "Name Rarity PartsType PartsSize PartsLevel Total",
				"PartsSize1 PartsSize2 PartsSize3 PartsSize4 PartsModMelee PartsModShot PartsModBarrier PartsModBattery PartsModMemory PartsModCpu PartsEquipped PartsCantEquip"), item + ":" + row, Row(item, node => new[] {
				node + ":ScrollNodeParts(_status=Status;_checkIcon=Status/Check),Button", node + "/_paramText/Text:Text", node + "/_paramText/BackGround:Image", node + "/_levelText:Text",
				node + "/_lockIcon:Image", node + "/_usedIcon:Image", node + "/_newIcon:Image", node + "/_eventIcon:Image", node + "/Status/Used", node + "/Status/New", node + "/Status/Lock",
				node + "/Status/Event", node + "/Status/Check!" }));
		}

		/// <summary>A list's menu, scroll and sort dialog, whose sort and filter buttons (named by their sort and filter types) hand themselves to the dialog.</summary>
		static string[] ListMenu(string path, string sorts, string filters)
		{
			string dialog = path + "/FilterDialog", box = dialog + "/RootDialog/Dialog/";
			Func<string, string, string, string[]> buttons = (group, names, method) => names.Split(' ').Select(n => box + group + "/" + n + ":Image,Button(onClick=/" + dialog + ">" + method + "'/" + box + group + "/" + n + "')").ToArray();
			return Join(path + "/Menu/Sort:Button", path + "/Menu/Possession/addSpace:Button", path + "/Menu/Possession/Text:Text", path + "/Menu/ChangeScene:Button", path + "/Menu/ChangeScene/Text:Text",
				dialog + ":NodeSortDialog(_sortObjectContainer=" + string.Join("+", sorts.Split(' ').Select(n => "RootDialog/Dialog/Sorts/" + n)) + ";_filterObjectContainer="
					+ string.Join("+", filters.Split(' ').Select(n => "RootDialog/Dialog/Filters/" + n)) + ")", dialog + "/{dialog}",
				buttons("Sorts", sorts, "OnClickSort"), buttons("Filters", filters, "OnClickFilter"), path + "/InfinitScroll/ScrollMask/ScrollContent:InfiniteScroll");
		}

		/// <summary>The sell screen's board of points gained and its confirmation dialog.</summary>
		static string[] SellScreen(string scene, string script)
		{
			string board = scene + "/UI/RootUI/SelectedBoard/", info = scene + "/UI/RootUI/DialogConfirm/RootDialog/Dialog/SellInfo/";
			return Join("CommonLoader:CommonLoader", scene + ":" + script, scene + "/UI/RootUI/DialogConfirm:GeneralDialog", scene + "/UI/RootUI/DialogConfirm/{dialog}",
				info + "TextTitle:Text", board + "Expla/Text:Text", board + "Decide:Button(onClick=/" + scene + ">OnDecide)", board + "Cancel:Button(onClick=/" + scene + ">OnCancel)", board + "SelectedNum/ImageTitleBack/TextTitle:Text", board + "SelectedNum/TextSelectedNum:Text",
				Enumerable.Range(1, 4).SelectMany(i => new[] { board + "ExBornus/Param" + i + "/ImageBg/TextNum:Text", info + "Param" + i + "/ImageBg/TextNum:Text" }).ToArray());
		}

		/// <summary>The power-up screen: the doll's name, the stats graph (cap, now, pending meshes), and for each stat its +/- buttons, points left and next cost, with their effects.</summary>
		static string[] PowerupScreen()
		{
			string root = "DollPowerupMenu", graph = root + "/Graph_Mask/PowerupGraph/", rise = ":Image,effect_up_Parts,uTweenPosition,uTweenAlpha";
			var lines = new List<string> { "CommonLoader:CommonLoader", root + ":DollPowerupMenu,DollIconImageList(m_FaceImage=blank+blank+blank+blank;m_LogoImage=blank+blank+blank;m_TypeImage=blank+blank+blank+blank),pzBoardInfo",
				root + "/m_Dialog:GeneralDialog", root + "/m_Dialog/{dialog}", root + "/m_Complete:Button", root + "/m_Complete/complete_plate", root + "/DollVoiceCtrl:DollVoiceCtrl",
				graph + "DollName/Text_DollName:Text", graph + "DollName/Stars:StarParamCtrl", graph + "DollName/iconImage:Image",
				root + "/Common_Panel01/Button_powerup:Button(onClick=/" + root + ">OnclickButton_Powerup)", root + "/Common_Panel01/Button_reset:Button(onClick=/" + root + ">OnclickButton_Reset)",
				root + "/Common_Panel01/Button_back:Button(onClick=/" + root + ">pushBackButton)", root + "/Common_Panel01/Button_home:Button(onClick=/" + root + ">pushHomeButton)" };
			lines.AddRange(Enumerable.Range(0, 4).Select(i => graph + "DollName/Stars/Star" + i));
			foreach (var mesh in new[] { "gray", "green", "yellow" })
			{
				lines.Add(graph + "Meshes/MeshGraph_Spr_" + mesh + ":MeshTriangleController" + (mesh == "yellow" ? ",uTweenColor(onFinished=/" + graph + "Meshes/MeshGraph_Spr_yellow>effectEndMesh)" : ""));
				for (int i = 0; i < 4; i++) lines.Add(graph + "Meshes/MeshGraph_Spr_" + mesh + "/Img_tri_0" + i + ":Image");
			}
			foreach (var stat in new[] { "SP", "SH", "AT", "DF" })
			{
				string input = root + "/ParamInput/Param_" + stat + "/", pup = graph + "pup_" + stat + "/";
				lines.AddRange(new[] { input + "Button:Button(onClick=/" + root + ">OnclickButton_Use" + stat + "),LongPressButton(onLongPress=/" + root + ">OnLongTap_ParamUp'" + stat + "')",
					input + "Button_minus:Button(onClick=/" + root + ">OnclickButton_Out" + stat + "),LongPressButton(onLongPress=/" + root + ">OnLongTap_ParamDn'" + stat + "')", input + "Text_rest:Text,effect_col_Parts,uTweenColor",
					input + "Text_next:Text", input + "effect_Arrow" + rise, pup + "Text_Now_" + stat + ":Text,effect_col_Parts,uTweenColor", pup + "Text_Max_" + stat + ":Text",
					pup + "effect_up:effect_up_Ctrl", pup + "effect_up/effect_line" + rise, pup + "effect_up/effect_Arrow" + rise, pup + "effect_up/EffectImage:Image,uTweenColor" });
			}
			return lines.ToArray();
		}

		/// <summary>A row of the lists: a node saved hidden (the template), then the four shown.</summary>
		static string[] Row(string item, Func<string, string[]> node) { return Join(item + "/Node!", node(item + "/Node"), Enumerable.Range(1, 4).SelectMany(i => node(item + "/Node" + i)).ToArray()); }

		/// <summary>A doll's stats panel at a path, with its gauges and the prefabs of its mod rows.</summary>
		static string[] DollParamPanel(string path)
		{
			return Join(path + ":DollParam(types=blank+blank+blank+blank;Rares=Rare1+Rare2+Rare3+Rare4)", path + "/PartsObject:PartsObject,Button", path + "/PartsObjectChild:PartsObject,Button",
				LimitOverCount(path + "/LimitOverCount"), Rares(path), new[] { "Total", "HP", "AB", "SP", "AT", "SH", "DF" }.Select(g => path + "/DollParamGauge" + g + ":DollParamGauge(UpDowns=blank+blank)").ToArray());
		}


		static string[] Rares(string path) { return Enumerable.Range(1, 4).Select(i => path + "/Rare" + i).ToArray(); }

		/// <summary>A limit-break count drawn in two digit images.</summary>
		static string LimitOverCount(string path)
		{
			return path + ":DollLimitOverCount(_numbers=" + Blanks(10) + ")";
		}

	}
}
