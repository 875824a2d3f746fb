// Stand-in for the game's scene files (doll and parts screens, team edit, battle preparation and stage result), which are not written: see Scenes.cs.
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
				{ "DollList", Join("CommonLoader:CommonLoader", "DollList:DollList", DollListView("DollList/UI/DollListView", "DollListData", ",DollListClickActionList"),
					DollParamPanel("DollList/UI/DollParam")) },
				{ "PartsList", Join("CommonLoader:CommonLoader", "PartsList:PartsList", PartsListView("PartsList/UI/ListView", "PartsListData"),
					"PartsList/UI/PartsParam:DollPartsParam", "PartsList/UI/LockButton:Button,Image") },
				{ "DollSell", Join(SellScreen("DollSell", "Sell"), DollListView("DollSell/UI/RootUI/List/ListView", "itemDollSell", "")) },
				{ "PartsSell", Join(SellScreen("PartsSell", "Sell(sellType=Parts)"), PartsListView("PartsSell/UI/RootUI/List/ListView", "itemPartsSell")) },
				{ "DollPowerupMenu", PowerupScreen() },
				{ "StageResult", Join("CommonLoader:CommonLoader", "StageResult:StageResult(currentRewardItem=Rewards/Item0+Rewards/Item1+Rewards/Item2;NewCurrentRewardItem=FirstRewards/Item0+FirstRewards/Item1;"
						+ "DollStatus=DollStatus/Doll0+DollStatus/Doll1+DollStatus/Doll2)",
					new[] { "Rewards/Item0", "Rewards/Item1", "Rewards/Item2", "FirstRewards/Item0", "FirstRewards/Item1" }.SelectMany(i => new[] { "StageResult/" + i + ":RewardItem", "StageResult/" + i + "/_CharaPartsIcon:CharaPartsIcon" }).ToArray(),
					Enumerable.Range(0, 3).SelectMany(i => LevelupItem("StageResult/DollStatus/Doll" + i)).ToArray(),
					Digits("StageResult/_MasterRankExpDigits"), Digits("StageResult/_NextMasterRankDigits"), Digits("StageResult/_PartsExpDigits"),
					"StageResult/_rankUpDialog:GeneralDialog", "StageResult/_rankUpDialog/{dialog}", "StageResult/_questUnlockGeneralDialog:QuestUnlockGeneralDialog", "StageResult/_questUnlockGeneralDialog/{dialog}") },
				{ "PrepareBattle", Join("CommonLoader:CommonLoader", "PrepareBattle:PrepareBattle(_myTeamInfo=UI/BattleInfo/PlayerTeamInfo;_enemyTeamInfo=UI/BattleInfo/EnemyTeamInfo;_stageInfo=UI/StageInfo)",
					"PrepareBattle/UI/StageInfo/Title:Text", TeamInfo("PrepareBattle/UI/BattleInfo/PlayerTeamInfo"), TeamInfo("PrepareBattle/UI/BattleInfo/EnemyTeamInfo"),
					"PrepareBattle/UI/BattleInfo/PlayerTeamInfo/ChangeTeamButton:Button", "PrepareBattle/UI/BattleStartButton:Button", "PrepareBattle/UI/BattleStartButton/Stamina:Text",
					new[] { "_attentionEntryDialog", "_teamMemberEmptyDialog", "_changeTeamDialog", "_attentionTutorialDialog" }.SelectMany(d => new[] { "PrepareBattle/" + d + ":GeneralDialog", "PrepareBattle/" + d + "/{dialog}" }).ToArray(),
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams:DollTeamSelectScroll(_moveTarget=Teams;_moveTargetPosion=Pages;_cacheScene=/PrepareBattle)",
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams:InfiniteScroll", "PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams/TeamData",
					"PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams/RectItemBase:TeamListData", TeamInfo("PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Teams/RectItemBase"),
					Enumerable.Range(1, 5).SelectMany(i => new[] { "Selected", "NonSelected" }.Select(m => "PrepareBattle/_changeTeamDialog/RootDialog/Dialog/ScrollTeams/Pages/" + i + "/" + m)).ToArray()) },
				{ "DollTeamEdit", Join("CommonLoader:CommonLoader", "DollTeamEdit:DollTeamEdit", DollListView("DollTeamEdit/UI/DollListView", "DollListData", ",DollListClickActionTeam"), TeamPages("DollTeamEdit/UI/TeamListView/ScrollTeams")) },
				{ "DollComposition", Join("CommonLoader:CommonLoader", "DollComposition:DollComposition", DollListView("DollComposition/UI/DollListView", "DollCompositionListData", ",DollListClickActionComposition"),
					CompositionPreview("DollComposition/_preview"), "DollComposition/_warningDialog:GeneralDialog", "DollComposition/_warningDialog/{dialog}",
					"DollComposition/_limitOverDialog:DollLimitOverDialog(_dollNodes=" + string.Join("+", Enumerable.Range(0, 10).Select(i => "RootDialog/Dialog/Dolls/Doll" + i)) + ")",
					"DollComposition/_limitOverDialog/{dialog}", Enumerable.Range(0, 10).SelectMany(i => DollNode("DollComposition/_limitOverDialog/RootDialog/Dialog/Dolls/Doll" + i, "")).ToArray()) },
				{ "DollCompositionAnim", Join("CommonLoader:CommonLoader", "DollCompositionAnim:DollCompositionAssetLoader(_Icons=" + string.Join("+", Enumerable.Range(0, 10).Select(i => "Icons/Icon" + i)) + ")",
					Enumerable.Range(0, 10).SelectMany(i => new[] { "DollCompositionAnim/Icons/Icon" + i + ":Image", "DollCompositionAnim/Icons/Icon" + i + "/chara_icon:Image" }).ToArray(),
					"DollCompositionAnim/Anim:DollCompositionAnim", CompositionPreview("DollCompositionAnim/Anim/_DollCompositionPreview")) },
			};
		}

		/// <summary>The doll list the doll screens share, at a path: its menu, sort dialog and scroll with a row script and doll nodes with their click scripts.</summary>
		static string[] DollListView(string path, string row, string nodeScripts)
		{
			string node = path + "/InfinitScroll/ScrollMask/ScrollContent/RectItemBase/Node";
			return Join(path + ":DollListView(_menu=Menu;_scroll=InfinitScroll/ScrollMask/ScrollContent;_filterDialog=FilterDialog)", ListMenu(path),
				path + "/InfinitScroll/ScrollMask/ScrollContent/RectItemBase:" + row, DollNode(node, nodeScripts));
		}

		/// <summary>A doll node (icon, grade, stats text, status icons, limit-break count) with its click scripts.</summary>
		static string[] DollNode(string node, string scripts)
		{
			return new[] { node + ":ScrollNodeDoll(_status=Status;_checkIcon=Status/Check),Button" + scripts, node + "/_paramTextBase/BackGround:Image", node + "/_lockIcon:Image",
				node + "/_usedIcon:Image", node + "/_newIcon:Image", node + "/_limitOverCount:DollLimitOverCount", node + "/Status/Check" };
		}

		/// <summary>The five team pages: a scroll of team rows (three member nodes, their mod marks, name and power) and the page markers.</summary>
		static string[] TeamPages(string path)
		{
			string row = path + "/Teams/RectItemBase/";
			var lines = new List<string> { path + ":DollTeamEditScroll(_moveTarget=Teams;_moveTargetPosion=Pages)", path + "/Teams:InfiniteScroll", path + "/Teams/ExpandTeamData",
				row.TrimEnd('/') + ":TeamListData", row + "TeamName:Text", row + "Total/TeamPower:Text" };
			for (int i = 1; i <= 3; i++) lines.AddRange(DollNode(row + "TeamMember" + i, "").Concat(new[] { row + "PartsMod" + i + ":TeamMemberPartsMod" }));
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
			return Join(path + ":ImageDigits(_DigitImages=D0+D1+D2+D3+D4)", Enumerable.Range(0, 5).Select(i => path + "/D" + i + ":Image").ToArray());
		}

		/// <summary>A doll's row of the stage result: its node, name, power and parts level-up counts.</summary>
		static string[] LevelupItem(string path)
		{
			return Join(path + ":PartsLevelupItem", DollNode(path + "/CharaIcon", ""), Digits(path + "/_TotalPowDigits"), Digits(path + "/_PartsLvUpDigits"), Digits(path + "/_PartsLvMaxDigits"));
		}

		/// <summary>The limit-break preview (name, gauge, four stats) at a path.</summary>
		static string[] CompositionPreview(string path)
		{
			return new[] { path + ":DollCompositionPreview", path + "/_sp:DollCompositionParam", path + "/_at:DollCompositionParam", path + "/_sh:DollCompositionParam", path + "/_df:DollCompositionParam" };
		}

		/// <summary>The parts list the parts screens share, at a path: its menu, sort dialog and scroll with a row script and parts nodes.</summary>
		static string[] PartsListView(string path, string row)
		{
			string node = path + "/InfinitScroll/ScrollMask/ScrollContent/RectItemBase/Node";
			return Join(path + ":PartsListView(_menu=Menu;_scroll=InfinitScroll/ScrollMask/ScrollContent;_filterDialog=FilterDialog)", ListMenu(path),
				path + "/InfinitScroll/ScrollMask/ScrollContent/RectItemBase:" + row, node + ":ScrollNodeParts(_status=Status;_checkIcon=Status/Check),Button",
				node + "/_paramText/Text:Text", node + "/_paramText/BackGround:Image", node + "/_levelText:Text", node + "/_lockIcon:Image", node + "/_usedIcon:Image",
				node + "/_newIcon:Image", node + "/_eventIcon:Image", node + "/Status/Used", node + "/Status/New", node + "/Status/Lock", node + "/Status/Event", node + "/Status/Check");
		}

		static string[] ListMenu(string path)
		{
			return new[] { path + "/Menu/Sort:Button", path + "/Menu/Possession/addSpace:Button", path + "/Menu/Possession/Text:Text", path + "/Menu/ChangeScene:Button", path + "/Menu/ChangeScene/Text:Text",
				path + "/FilterDialog:NodeSortDialog", path + "/FilterDialog/{dialog}", path + "/InfinitScroll/ScrollMask/ScrollContent:InfiniteScroll" };
		}

		/// <summary>The sell screen's board of points gained and its confirmation dialog.</summary>
		static string[] SellScreen(string scene, string script)
		{
			string board = scene + "/UI/RootUI/SelectedBoard/", info = scene + "/UI/RootUI/DialogConfirm/RootDialog/Dialog/SellInfo/";
			return Join("CommonLoader:CommonLoader", scene + ":" + script, scene + "/UI/RootUI/DialogConfirm:GeneralDialog", scene + "/UI/RootUI/DialogConfirm/{dialog}",
				info + "TextTitle:Text", board + "Expla/Text:Text", board + "SelectedNum/ImageTitleBack/TextTitle:Text", board + "SelectedNum/TextSelectedNum:Text",
				Enumerable.Range(1, 4).SelectMany(i => new[] { board + "ExBornus/Param" + i + "/ImageBg/TextNum:Text", info + "Param" + i + "/ImageBg/TextNum:Text" }).ToArray());
		}

		/// <summary>The power-up screen: the doll's name, the stats graph (cap, now, pending meshes), and for each stat its +/- buttons, points left and next cost, with their effects.</summary>
		static string[] PowerupScreen()
		{
			string root = "DollPowerupMenu", graph = root + "/Graph_Mask/PowerupGraph/", rise = ":Image,effect_up_Parts,uTweenPosition,uTweenAlpha";
			var lines = new List<string> { "CommonLoader:CommonLoader", root + ":DollPowerupMenu,DollIconImageList,pzBoardInfo", root + "/m_Dialog:GeneralDialog", root + "/m_Dialog/{dialog}",
				root + "/m_Complete:Button", root + "/m_Complete/complete_plate", root + "/DollVoiceCtrl:DollVoiceCtrl",
				graph + "DollName/Text_DollName:Text", graph + "DollName/Stars:StarParamCtrl", graph + "DollName/iconImage:Image",
				root + "/Common_Panel01/Button_powerup:Button", root + "/Common_Panel01/Button_reset:Button" };
			foreach (var mesh in new[] { "gray", "green", "yellow" })
			{
				lines.Add(graph + "Meshes/MeshGraph_Spr_" + mesh + ":MeshTriangleController" + (mesh == "yellow" ? ",uTweenColor" : ""));
				for (int i = 0; i < 4; i++) lines.Add(graph + "Meshes/MeshGraph_Spr_" + mesh + "/Img_tri_0" + i + ":Image");
			}
			foreach (var stat in new[] { "SP", "SH", "AT", "DF" })
			{
				string input = root + "/ParamInput/Param_" + stat + "/", pup = graph + "pup_" + stat + "/";
				lines.AddRange(new[] { input + "Button:Button,LongPressButton", input + "Button_minus:Button,LongPressButton", input + "Text_rest:Text,effect_col_Parts,uTweenColor",
					input + "Text_next:Text", input + "effect_Arrow" + rise, pup + "Text_Now_" + stat + ":Text,effect_col_Parts,uTweenColor", pup + "Text_Max_" + stat + ":Text",
					pup + "effect_up:effect_up_Ctrl", pup + "effect_up/effect_line" + rise, pup + "effect_up/effect_Arrow" + rise, pup + "effect_up/EffectImage:Image,uTweenColor" });
			}
			return lines.ToArray();
		}

		/// <summary>A doll's stats panel at a path, with its gauges and the prefabs of its mod rows.</summary>
		static string[] DollParamPanel(string path)
		{
			return new[] { path + ":DollParam", path + "/PartsObject:PartsObject,Button", path + "/PartsObjectChild:PartsObject,Button", path + "/LimitOverCount:DollLimitOverCount",
				path + "/DollParamGaugeTotal:DollParamGauge", path + "/DollParamGaugeHP:DollParamGauge", path + "/DollParamGaugeAB:DollParamGauge", path + "/DollParamGaugeSP:DollParamGauge",
				path + "/DollParamGaugeAT:DollParamGauge", path + "/DollParamGaugeSH:DollParamGauge", path + "/DollParamGaugeDF:DollParamGauge" };
		}

	}
}
