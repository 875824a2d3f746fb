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
		/// Each scene's objects: "path[:Script,Script(field=value;…)]". A path may hold "{dialog}", the tree every dialog looks up.
		/// Objects are all made first, then the scene's roots are activated, so each script's Awake finds its children.
		/// </summary>
		public static readonly Dictionary<string, string[]> Content = new Dictionary<string, string[]>
		{
			{ "init", new[] { "CommonLoader:CommonLoader", "MainSystem:MainSystem(m_DontDestroyFlag=False)", "StartupSceneLoader:StartupSceneLoaderScript" } },
			{ "common", new[] {
				"Common/SceneChangeManager:SceneChangeManager",
				"Common/UI:UIManager", "Common/UI/CommonHeader:CommonHeader", "Common/UI/CommonFooter:CommonFooter",
				"Common/UI/CommonHeader/Center/Materials/Right/crystal/sozaiNum:Text", "Common/UI/CommonHeader/Center/Materials/Left/sozai01/sozaiNum:Text",
				"Common/UI/CommonHeader/Center/Materials/Left/sozai02/sozaiNum:Text", "Common/UI/CommonHeader/Center/Materials/Left/sozai03/sozaiNum:Text",
				"Common/UI/CommonHeader/Center/Materials/Left/sozai04/sozaiNum:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/rank/gauge:Image",
				"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/rank/gauge/light/frame/Num:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Ap:Text",
				"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Recover:Text", "Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/UserName:Text",
				"Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApGaugeBg/ApGauge:Image", "Common/UI/CommonHeader/Center/Infos/BackGround/SceneTitle:Text",
				"Common/UI/CommonHeader/BackButton:Button,OnClickSceneChange", "Common/UI/CommonHeader/HomeButton:Button",
				"Common/UI/CommonFooter/Buttons/Home", "Common/UI/CommonFooter/Buttons/Town", "Common/UI/CommonFooter/Buttons/Shop", "Common/UI/CommonFooter/Buttons/home_ef",
				"Common/UI/HelpWindow:HelpWindow", "Common/UI/GeneralDialog:GeneralDialog", "Common/UI/GeneralDialog/{dialog}",
				"Common/SystemDialog:SystemDialog", "Common/SystemDialog/{dialog}", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/Retry",
				"Common/SystemDialog/RootDialog/Dialog/ButtonBox/AppUpdate", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/Maintenance",
				"Common/SystemDialog/RootDialog/Dialog/ButtonBox/LoginInvalidId", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/UnknownError",
				"Common/SystemDialog/RootDialog/Dialog/ButtonBox/Warning", "Common/SystemDialog/RootDialog/Dialog/ButtonBox/BanUser",
				"Common/SoundManager:SoundManager", "Common/SoundManager/BGMChannelPrimary:BGMChannel", "Common/SoundManager/BGMChannelSecondary:BGMChannel",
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
				"EventSystem:EventSystem" } },
			{ "Boot", new[] { "CommonLoader:CommonLoader", "Boot:Boot", "Boot/RootUI/Gauge/ExpGaugeBg/ExpGauge:Image", "Boot/RootUI/Gauge/ExpGaugeBg/GaugeText:Text",
				"Boot/RootUI/TermForUseDialog:GeneralDialog", "Boot/RootUI/TermForUseDialog/{dialog}",
				"Boot/RootUI/NameRegisterDialog:NameRegisterDialog", "Boot/RootUI/NameRegisterDialog/{dialog}" } },
			{ "RootMenu", new[] { "CommonLoader:CommonLoader", "RootMenu:RootMenu",
				"CharaHolder/Left/CharaLeft", "CharaHolder/Center/CharaCenter", "CharaHolder/Right/CharaRight",
				"CharaHolder/Left/CameraCharaLeft:Camera", "CharaHolder/Center/CameraCharaCenter:Camera", "CharaHolder/Right/CameraCharaRight:Camera",
				"AdvMessage:AdvMessage", "AdvMessage/FieldText/NextCursor/CursorImage:RawImage", "AdvMessage/FieldText/FieldName/TextName:Text",
				"AdvMessage/FieldText/TextMessage:Text", "AdvMessage/ButtonAllwindow:Button", "AdvMessage/TextNameBG:Image", "AdvMessage/TextMessageBG:Image",
				"AdvBackGround/BackGroundImage:Image", "BgCamera:Camera", "CharaTextureCamera:Camera",
				"EventBanner:EventBannerList", "EventBanner/IndexParent", "EventBanner/_IndexBase/ImageOn", "EventBanner/_IndexBase/ImageOff",
				"EventBanner/ScrollView/Content:InfiniteScroll", "EventBanner/ScrollView/Content/RectItemBase:ItemEventBanner,Image,Button",
				"Communication:Communication", "Communication/Canvas/DialogBackGround", "Communication/_loginBonusDialog:LoginBonusDialog", "Communication/_loginBonusDialog/{dialog}",
				"Communication/AdvCharaTextures/Textures/Left/ImageLeft:RawImage", "Communication/AdvCharaTextures/Textures/Center/ImageCenter:RawImage",
				"Communication/AdvCharaTextures/Textures/Right/ImageRight:RawImage" } },
			{ "Gacha", new[] { "CommonLoader:CommonLoader", "Gacha:Gacha", "Gacha/_gachaList:CanvasGroup", "Gacha/_scrollBar:CanvasGroup",
				"Gacha/_gachaList/ScrollView/Content:InfiniteScroll", "Gacha/_gachaList/ScrollView/Content/RectItemBase:ItemGachaInfo",
				"Gacha/_gachaList/ScrollView/Content/RectItemBase/_banner:Image,Button",
				"Gacha/_gachaList/ScrollView/Content/RectItemBase/Button0:GachaButton,Button", "Gacha/_gachaList/ScrollView/Content/RectItemBase/Button1:GachaButton,Button",
				"Gacha/_gachaConfirmDialog:GachaConfirmDialog", "Gacha/_gachaConfirmDialog/{dialog}",
				"Gacha/_gachaLackOfResourceDialog:GachaLackOfResourceDialog", "Gacha/_gachaLackOfResourceDialog/{dialog}" } },
			{ "ShopPayStone", new[] { "CommonLoader:CommonLoader", "ShopPayStone:ShopPayStone", "ShopPayStone/UI/RootShopTop/Stone/ImageCampaign",
				"ShopPayStone/UI/RootShopTop/Resource/ImageCampaign", "ShopPayStone/UI/RootShopTop/Item/ImageCampaign" } },
			{ "GachaAnimResult", new[] { "CommonLoader:CommonLoader", "GachaAnimResult:GachaAnimResult", "GachaAnimResult/_se:GachaAnimSE" } },
			{ "town_map", new[] { "CommonLoader:CommonLoader", "town_map:Town", "town_map/_NewTown:NewTown", "town_map/_FragmentSelect/New",
				"town_map/QuestGeneralDialog:QuestGeneralDialog", "town_map/QuestGeneralDialog/{dialog}",
				"town_map/QuestGeneralDialog/_Rewards:HorizontalLayoutGroup,ContentSizeFitter",
				"town_map/PastQuestGeneralDialog:PastQuestGeneralDialog", "town_map/PastQuestGeneralDialog/{dialog}",
				"town_map/PastQuestGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
				"town_map/FragmentQuestGeneralDialog:FragmentQuestGeneralDialog", "town_map/FragmentQuestGeneralDialog/{dialog}",
				"town_map/FragmentQuestGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
				"town_map/OldQuestGeneralDialog:OldQuestGeneralDialog", "town_map/OldQuestGeneralDialog/{dialog}",
				"town_map/OldQuestGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter", "town_map/OldQuestGeneralDialog/RootDialog/Dialog/TextBox/ToggleBattle",
				"town_map/OldQuestGeneralDialog/RootDialog/Dialog/TextBox/ToggleAdventure", "town_map/OldQuestGeneralDialog/RootDialog/Dialog/TextBox/ProgressBG",
				"town_map/SeasonSelectGeneralDialog:SeasonSelectGeneralDialog", "town_map/SeasonSelectGeneralDialog/{dialog}",
				"town_map/SeasonSelectGeneralDialog/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
				"town_map/SideStoryGeneralDialog:SideStoryGeneralDialog", "town_map/SideStoryGeneralDialog/{dialog}",
				"town_map/EventQuestGeneralDialog:EventQuestGeneralDialog", "town_map/EventQuestGeneralDialog/{dialog}",
				"town_map/EventQuestGeneralDialog/_Events:VerticalLayoutGroup,ContentSizeFitter",
				"town_map/LevelSelectGeneralDialog:LevelSelectGeneralDialog", "town_map/LevelSelectGeneralDialog/{dialog}",
				"town_map/PastQuestFilterGeneralDialog:PastQuestFilterGeneralDialog", "town_map/PastQuestFilterGeneralDialog/{dialog}" } },
			{ "EventReward", new[] { "CommonLoader:CommonLoader", "EventReward:EventReward",
				"EventReward/_infiniteScroll:InfiniteScroll", "EventReward/_infiniteScroll/RectItemBase:RewardListItem",
				"EventReward/_infiniteScroll2:InfiniteScroll", "EventReward/_infiniteScroll2/RectItemBase:RewardExchangeListItem",
				"EventReward/_infiniteScroll3:InfiniteScroll", "EventReward/_infiniteScroll3/RectItemBase:RankingListItem", "EventReward/_ButtonNext:Button,Image",
				"EventReward/_ChangeGeneralDialog:ChangeGeneralDialog", "EventReward/_ChangeGeneralDialog/{dialog}",
				"EventReward/_ChangeErrorGeneralDialog:ChangeErrorGeneralDialog", "EventReward/_ChangeErrorGeneralDialog/{dialog}",
				"EventReward/QuestGeneralDialog:QuestGeneralDialog", "EventReward/QuestGeneralDialog/{dialog}",
				"EventReward/QuestGeneralDialog/_Rewards:HorizontalLayoutGroup,ContentSizeFitter",
				"EventReward/LevelSelectGeneralDialog:LevelSelectGeneralDialog", "EventReward/LevelSelectGeneralDialog/{dialog}" } },
			{ "Encyclopedia", new[] { "CommonLoader:CommonLoader", "Encyclopedia:Encyclopedia",
				"Encyclopedia/EncyclopediaMain:EncyclopediaMain", "Encyclopedia/EncyclopediaMap:EncyclopediaMap",
				"Encyclopedia/EncyclopediaMap/_DollModelController:DollModelControl", "Encyclopedia/EncyclopediaSoundManager:EncyclopediaSoundManager" } },
			{ "PuzzleMenu", Join(DollParamPanel("PuzzleMenu/DollParam"), "CommonLoader:CommonLoader",
				"PuzzleMenu/SortDialog:pzSortDialog", "PuzzleMenu/SortDialog/{dialog}", "PuzzleMenu/SortDialog/GenFilter:PartsGenFilterButtons",
				"PuzzleMenu:PuzzleMenu,PartsDataLists,PartsAssembly,pzBoardInfo,PuzzleParamControl,PuzzleSortControl,Canvas",
				"PuzzleMenu/m_Dialog:GeneralDialog", "PuzzleMenu/m_Dialog/{dialog}", "PuzzleMenu/AlertDlg/AlertMsg:Text", "PuzzleMenu/_Button_Auto_Test:pzButtonAutoControl,Button",
				"PuzzleMenu/pzAutoSetupDialog:pzAutoSetupDialog(_autoObjectContainer=Styles/Melee+Styles/Shot+Styles/Defence)", "PuzzleMenu/pzAutoSetupDialog/{dialog}", "PuzzleMenu/pzAutoSetupDialog/Styles/Melee:Image,Button",
				"PuzzleMenu/pzAutoSetupDialog/Styles/Shot:Image,Button", "PuzzleMenu/pzAutoSetupDialog/Styles/Defence:Image,Button", "PuzzleMenu/SetIconEffectObject/setIconEffect:Image,uTweenScale,uTweenAlpha",
				"PuzzleMenu/PartsBulletManager:PartsBulletManager(m_DontDestroyFlag=False)", "PuzzleMenu/PartsBulletManager/_BulletPrefab:PartsBullet", "PuzzleMenu/DollParam/DollPartsParamWindow:DollPartsParam(Rares=Rare1+Rare2+Rare3+Rare4)",
				"PuzzleMenu/DollParam/DollPartsParamWindow/Rare1", "PuzzleMenu/DollParam/DollPartsParamWindow/Rare2", "PuzzleMenu/DollParam/DollPartsParamWindow/Rare3", "PuzzleMenu/DollParam/DollPartsParamWindow/Rare4", "PuzzleMenu/DollParam/DollPartsParamWindow/DollPartsParamWindow:Image",
				"PuzzleMenu/partImageConnectorGameObject/pa2_connector_ON_effect:Image,uTweenColor,Animator", "PuzzleMenu/partImageConnectorGameObject/pa2_connector_ON_effect/Light:Image,uTweenColor",
				"PuzzleMenu/MotherBoard:MotherBoardInfo2", "PuzzleMenu/TextPartsInfo:MenuTextInfo", "PuzzleMenu/DollVoiceCtrl:DollVoiceCtrl", "PuzzleMenu/faceIconManager:faceIconManager", "PuzzleMenu/pzIconImageManager:pzIconImageManager",
				"PuzzleMenu/_pzN2_Solo:pzLongTapAxisControl,EventTrigger", "PuzzleMenu/Message:PuzzleDollMessageControl",
				"PuzzleMenu/Message/m_DollMessageDlg/AlertMsg:Text", "PuzzleMenu/Message/m_DollMessageDlg/DollImage:Image",
				"PuzzleMenu/PlateScroll:pzPlateScrollMove,uTweenPosition", "PuzzleMenu/PlateScroll/Button_Move/Image",
				"PuzzleMenu/ButtonComboList:pzButtonComboList", "PuzzleMenu/SkillEffecter:SkillEffecter", "PuzzleMenu/ConnectEffect:PartsConnectEffect",
				"PuzzleMenu/MotherBoard/ImageOrg:Image", "PuzzleMenu/MotherBoard/ImageOrg/Text:Text",
				"PuzzleMenu/AreaBonusIconMB/BonusName/ImageBonus:Image", "PuzzleMenu/AreaBonusIconMB/BonusName/ImageNum:Image", "PuzzleMenu/AreaBonusIconMB/onBonusState:Image",
				"PuzzleMenu/_ScrollContent:InfiniteScroll", "PuzzleMenu/_ScrollContent/RectItemBase:pzInfinitItemMulti(rowNum=2)",
				"PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo:pzN2_SoloController,NodeController,Image,Button",
				"PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/Mask_Text/Name:Text", "PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/Text_Level:Text",
				"PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/PartsImage:Image", "PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/partsicon_color_base:Image",
				"PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/icon_status:Image", "PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/icon_equip:Image",
				"PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/img_pre_combo:Image", "PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/PartsIcons",
				"PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/icon_lock:Image", "PuzzleMenu/_ScrollContent/RectItemBase/Node/pzN2_Solo/icon_karioki:Image",
				"PuzzleMenu/TextPartsInfo/m_DollMeshGraph_org:MeshController,MeshFilter,MeshRenderer", "PuzzleMenu/TextPartsInfo/m_DollMeshGraph_new:MeshController,MeshFilter,MeshRenderer",
				"PuzzleMenu/TextPartsInfo/m_PartsMeshGraph_org:MeshController,MeshFilter,MeshRenderer", "PuzzleMenu/TextPartsInfo/m_PartsMeshGraph_new:MeshController,MeshFilter,MeshRenderer") },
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
			var values = new List<Tuple<Component, string>>();
			foreach (var line in lines)
			{
				string[] parts = line.Split(':');
				var go = Place(parts[0], roots);
				if (parts.Length < 2) continue;
				foreach (var token in parts[1].Split(','))
				{
					// "Script(field=value;…)": a script with serialised values the scene sets (see SetValues).
					string typeName = token.Split('(')[0];
					var type = game.GetType(typeName) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName)
						?? typeof(iTween).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
					if (type == null || go.GetComponent(type) != null) continue;
					var script = go.AddComponent(type);
					added.Add(script);
					if (token.Contains('(')) values.Add(Tuple.Create(script, token.Split('(')[1].TrimEnd(')')));
				}
			}
			foreach (var sv in values) SetValues(sv.Item1, sv.Item2);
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

		/// <summary>Serialised values "field=value;…": an enum member, a number or a string, or for a reference the path of the scene's object below the script,
		/// for an array of references the paths joined by "+"; an engine component's property (a canvas's worldCamera) is set the same way.</summary>
		static void SetValues(Component script, string values)
		{
			foreach (var value in values.Split(';'))
			{
				string name = value.Split('=')[0], v = value.Split('=')[1];
				FieldInfo f = null;
				for (var t = script.GetType(); f == null && t != null; t = t.BaseType) f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				PropertyInfo p = f == null ? script.GetType().GetProperty(name) : null;
				var type = f != null ? f.FieldType : p.PropertyType;
				object set;
				var element = type.IsArray ? type.GetElementType() : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? type.GetGenericArguments()[0] : null;
				if (element != null && typeof(UnityEngine.Object).IsAssignableFrom(element))
				{
					var paths = v.Split('+');
					var array = Array.CreateInstance(element, paths.Length);
					for (int i = 0; i < paths.Length; i++) array.SetValue(Referenced(Path(script, paths[i]), element), i);
					set = type.IsArray ? array : Activator.CreateInstance(type, array);
				}
				else
				{
					var target = typeof(UnityEngine.Object).IsAssignableFrom(type) ? Path(script, v) : null;
					set = target != null ? Referenced(target, type) : type.IsEnum ? Enum.Parse(type, v) : Convert.ChangeType(v, type);
				}
				if (f != null) f.SetValue(script, set); else p.SetValue(script, set);
			}
		}

		/// <summary>An object below the script, or from the scene's root when the path starts with "/" ("/Scene/a/b").</summary>
		static Transform Path(Component script, string path)
		{
			if (!path.StartsWith("/")) return script.transform.Find(path);
			var root = script.transform.root;
			string rest = path.Substring(root.name.Length + 1).TrimStart('/');
			return path.Substring(1).Split('/')[0] != root.name ? null : rest.Length == 0 ? root : root.Find(rest);
		}

		static object Referenced(Transform target, Type type)
		{
			return type == typeof(GameObject) ? target.gameObject : type == typeof(Transform) ? target : (object)target.GetComponent(type);
		}

		/// <summary>A script's unset references to the scene's scripts are wired to them (the one of the field's name below it first); its engine references (GameObject, Transform, Text, Image, …) get blank objects below it.</summary>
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
					if (f.FieldType.Assembly != typeof(GameObject).Assembly) continue;
					if (f.FieldType == typeof(GameObject)) f.SetValue(c, Child(c.gameObject, f.Name));
					else if (f.FieldType == typeof(Transform) || f.FieldType == typeof(RectTransform)) f.SetValue(c, Child(c.gameObject, f.Name).transform);
					else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract) { var g = Child(c.gameObject, f.Name); f.SetValue(c, g.GetComponent(f.FieldType) ?? g.AddComponent(f.FieldType)); }
				}
		}

		static string[] Join(params object[] parts) { return parts.SelectMany(p => p as string[] ?? new[] { (string)p }).ToArray(); }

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
