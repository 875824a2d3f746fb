// Stand-in for the game's scene files (town, events and encyclopedia), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> TownScenes()
		{
			return new Dictionary<string, string[]>
			{
				// The home footer's way to the encyclopedia.
				{ "common", new[] { "Common/UI/CommonFooter/Buttons/Home/Encyclopedia:Button(onClick=/Common/UI/CommonFooter>OnclickButton_ChangeScene'Encyclopedia'),OnClickSound" } },
				{ "town_map", Join("CommonLoader:CommonLoader", "town_map:Town(" + TownArt + ")",
					Enumerable.Range(1, 10).Select(i => "town_map/Icons/Icon" + i).ToArray(),
					"town_map/_LeftButton:Button(onClick=/town_map>OnClickLeftButton)", "town_map/_RightButton:Button(onClick=/town_map>OnClickRightButton)",
					"town_map/_SeasonSelectButton:Button(onClick=/town_map>OnClickSeasonSelectButton)", "town_map/_QuestHistory:Button(onClick=/town_map>OnClickOldQuestButton)",
					TownPrefabs,
					"town_map/_NewTown:NewTown(_TownItem=/Prefabs/NewTownItem)", "town_map/_FragmentSelect/New",
					TownQuestDialog("town_map", "/town_map"),
					TownList("town_map/PastQuestGeneralDialog", "PastQuestGeneralDialog", "_OldQuestItem=/Prefabs/OldQuestItem", "_QuestScrollRect/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
						"_FilterButton:Button(onClick=/town_map/PastQuestGeneralDialog>OnClickQuestFilter)"),
					TownList("town_map/FragmentQuestGeneralDialog", "FragmentQuestGeneralDialog", "_OldQuestItem=/Prefabs/OldQuestItem", "_QuestScrollRect/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
						"_FilterButton:Button(onClick=/town_map/FragmentQuestGeneralDialog>OnClickQuestFilter)", "NothingText:Text", "progressBG", "progressValue:Text", "progressPer:Image",
						"ToggleBattle", "ToggleAdventure"),
					TownToggles("town_map/FragmentQuestGeneralDialog", "changetFilter", "ToggleBattle", "ToggleAdventure"),
					TownList("town_map/OldQuestGeneralDialog", "OldQuestGeneralDialog", "_OldQuestItem=/Prefabs/OldQuestItem", "_QuestScrollRect/_OldQuests:VerticalLayoutGroup,ContentSizeFitter",
						".ToggleBattle", ".ToggleAdventure", ".ProgressBG"),
					TownList("town_map/SeasonSelectGeneralDialog", "SeasonSelectGeneralDialog", "_SeasonListItem=/Prefabs/SeasonListItem", "_QuestScrollRect/_OldQuests:VerticalLayoutGroup,ContentSizeFitter"),
					TownList("town_map/SideStoryGeneralDialog", "SideStoryGeneralDialog", "_OldQuestItem=/Prefabs/OldQuestItem;_SideStoryQuestItem=/Prefabs/SideStoryQuestItem;attlib_List=" + TownBlanks(3)
						+ ";TogglesList=" + string.Join("+", new[] { "Pulse", "Heat", "Blow", "New" }.Select(t => "RootDialog/Dialog/TextBox/ToggleSideStoryFilterStatus/" + t)),
						"_QuestScrollRect/_OldQuests:VerticalLayoutGroup,ContentSizeFitter", "_SideStoryCharaScrollRect/_CharaGridQuests:GridLayoutGroup,ContentSizeFitter", "_SideStoryCharaScrollRect:ScrollRect",
						"_FilterButton:Button(onClick=/town_map/SideStoryGeneralDialog>OnClickQuestFilter)", "NothingText:Text", "progressBG", "progressValue:Text", "progressPer:Image",
						"ToggleBattle", "ToggleAdventure", "ToggleSideStoryFilterStatus", "_TitleCharacter", "_TitleCharacter/_TitleCharaIcon:Image", "_TitleCharacter/_TitleAttlibIcon:Image",
						"._TitleCharacter/ImageTitle/TextTitle:Text", "ReturnDollListButton:Button(onClick=/town_map/SideStoryGeneralDialog>ReturnSideStoryButton)"),
					TownToggles("town_map/SideStoryGeneralDialog", "changetFilterSideStorys", "ToggleBattle", "ToggleAdventure"),
					TownToggles("town_map/SideStoryGeneralDialog/RootDialog/Dialog/TextBox/ToggleSideStoryFilterStatus", "/town_map/SideStoryGeneralDialog>changetFilterCharacter", "Pulse", "Heat", "Blow", "New"),
					TownList("town_map/EventQuestGeneralDialog", "EventQuestGeneralDialog", "", "_QuestScrollRect/_Events:VerticalLayoutGroup,ContentSizeFitter"),
					TownLevels("town_map"),
					"town_map/PastQuestFilterGeneralDialog:PastQuestFilterGeneralDialog", "town_map/PastQuestFilterGeneralDialog/{dialog}",
					// The event widget: a banner an event (its picture, frames, balloon and time left), made from the prefab below it.
					"town_map/_EventTransition:EventTransitionIcon(EventTransition=/Prefabs/EventTransition)", "Prefabs/EventTransition:Image,Button,EventTrigger",
					"Prefabs/EventTransition/EventTransitionIcon:Image", "Prefabs/EventTransition/EventTransitionFlame:Image", "Prefabs/EventTransition/EventTransitionFlameToge:Image",
					"Prefabs/EventTransition/EventTransitionTextFlame:Image", "Prefabs/EventTransition/EventTransitionTextFlame/EventTransitionAnnouncement:Text", "Prefabs/EventTransition/EventIcon:Image") },
				{ "EventReward", Join("CommonLoader:CommonLoader", "EventReward:EventReward(" + TownArt + ";_infiniteScroll=_RewardOBJ/_ScrollRect/_infiniteScroll;_infiniteScroll2=_ExchangeOBJ/_ScrollRect2/_infiniteScroll2"
						+ ";_infiniteScroll3=_RakingOBJ/_ScrolRect3/_infiniteScroll3;_ScrollRect=_RewardOBJ/_ScrollRect;_ScrollRect2=_ExchangeOBJ/_ScrollRect2;_ScrolRect3=_RakingOBJ/_ScrolRect3"
						+ ";_scrollBar=_RewardOBJ/_scrollBar;_scrollBar2=_ExchangeOBJ/_scrollBar2;_scrollBar3=_RakingOBJ/_scrollBar3;_TabNotSelected1=_Tab1/_TabNotSelected1;_TabSelected1=_Tab1/_TabSelected1"
						+ ";_TabNotSelected2=_Tab2/_TabNotSelected2;_TabSelected2=_Tab2/_TabSelected2;_ButtonNextText=_ButtonNext/_ButtonNextText)", TownPrefabs,
					Enumerable.Range(1, 10).Select(i => "EventReward/Icons/Icon" + i).ToArray(),
					"EventReward/_Tab1:Image,Button(onClick=/EventReward>OnClickTab1)", "EventReward/_Tab1/_TabNotSelected1", "EventReward/_Tab1/_TabSelected1",
					"EventReward/_Tab2:Image,Button(onClick=/EventReward>OnClickTab2)", "EventReward/_Tab2/_TabNotSelected2", "EventReward/_Tab2/_TabSelected2",
					"EventReward/_rankingViewButton:Button(onClick=/EventReward>OnClickRankingVew)", "EventReward/_ButtonNext:Image,Button(onClick=/EventReward>OnClickNextButton)",
					"EventReward/_ButtonNext/_ButtonNextText:Text",
					// The milestones, the exchanges and the ranking: each a scroll with its bar, its rows made from the row below it.
					"EventReward/_RewardOBJ/_ScrollRect:FixedScrollRectEx", "EventReward/_RewardOBJ/_scrollBar", "EventReward/_RewardOBJ/_ScrollRect/_infiniteScroll:InfiniteScroll",
					"EventReward/_RewardOBJ/_ScrollRect/_infiniteScroll/RectItemBase:RewardListItem(_iconSprites=" + TownBlanks(12) + ";_rewardIcons=" + TownIcons(4) + ")",
					TownRewardIcons("EventReward/_RewardOBJ/_ScrollRect/_infiniteScroll/RectItemBase", 4),
					"EventReward/_RewardOBJ/_ScrollRect/_infiniteScroll/RectItemBase/_needPtText:Text", "EventReward/_RewardOBJ/_ScrollRect/_infiniteScroll/RectItemBase/_imageGetMask!:Image",
					"EventReward/_ExchangeOBJ!", "EventReward/_ExchangeOBJ/_ScrollRect2:ScrollRect", "EventReward/_ExchangeOBJ/_scrollBar2", "EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2:InfiniteScroll",
					"EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/RectItemBase:RewardExchangeListItem(_iconSprites=" + TownBlanks(12) + ";_rewardIcons=" + TownIcons(4) + ";_changeCountValue=_ChangeLimitBG/_changeCountValue)",
					"EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/RectItemBase/_ChangeLimitBG/_changeCountValue:Text",
					TownRewardIcons("EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/RectItemBase", 4),
					"EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/RectItemBase/_changeButton:Image,Button", "EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/RectItemBase/_imageGetMask!:Image",
					"EventReward/_RakingOBJ!", "EventReward/_RakingOBJ/_ScrolRect3:ScrollRect", "EventReward/_RakingOBJ/_scrollBar3", "EventReward/_RakingOBJ/_ScrolRect3/_infiniteScroll3:InfiniteScroll",
					"EventReward/_RakingOBJ/_ScrolRect3/_infiniteScroll3/RectItemBase:RankingListItem(_dollIconFreams=" + TownBlanks(5) + ";_rankings=" + TownBlanks(4) + ";_rankingNum=" + TownBlanks(10) + ")",
					TownDialog("EventReward/_ChangeGeneralDialog", "ChangeGeneralDialog", "_rewardIcons=" + TownIcons(4).Replace("Icons/", "RootDialog/Dialog/TextBox/Icons/"), "_ChangePtTextBG/_ChangePtText:Text", "_ChangeTitleText:Text",
						"_ChangePtTextBG", "_ChangeNoticeText"),
					TownRewardIcons("EventReward/_ChangeGeneralDialog/RootDialog/Dialog/TextBox", 4),
					TownDialog("EventReward/_ChangeErrorGeneralDialog", "ChangeErrorGeneralDialog", "", "_ErrorText:Text"),
					TownQuestDialog("EventReward", "/EventReward"),
					TownLevels("EventReward")) },
				{ "Encyclopedia", Join("CommonLoader:CommonLoader", "Encyclopedia:Encyclopedia(_RelationMapDefine=DollRelationMap/RelationMapDefine;MainCanvasGroup=EncyclopediaMain;MapCanvasGroup=EncyclopediaMap)",
					// The list of dolls with a rarity button each (its mark shown when chosen), the gacha banners and their page marks.
					"Encyclopedia/EncyclopediaMain:EncyclopediaMain(SortButtons=" + string.Join("+", Enumerable.Range(1, 5).Select(i => "Rarity/Rarity" + i + "/Selected")) + ";RaritySprites=" + TownBlanks(5)
						+ ";EventBannerPage=Banners/Page0+Banners/Page1+Banners/Page2;ListDollTemplete=/Prefabs/ListDoll;EventBannerTemplete=/Prefabs/Banner;ListScrollRect=List;ListScrollContent=List/Content"
						+ ";ListScrollRectCanvasGroup=List;EventScrollContent=Banners/Content),CanvasGroup",
					Enumerable.Range(1, 5).SelectMany(i => new[] { "Encyclopedia/EncyclopediaMain/Rarity/Rarity" + i + ":Image,Button(onClick=/Encyclopedia/EncyclopediaMain>OnClickRarityButton'" + i + "')",
						"Encyclopedia/EncyclopediaMain/Rarity/Rarity" + i + "/Selected" }).ToArray(),
					"Encyclopedia/EncyclopediaMain/List:ScrollRect,CanvasGroup", "Encyclopedia/EncyclopediaMain/List/Content", "Encyclopedia/EncyclopediaMain/Banners/Content",
					"Encyclopedia/EncyclopediaMain/Banners/Page0", "Encyclopedia/EncyclopediaMain/Banners/Page1", "Encyclopedia/EncyclopediaMain/Banners/Page2",
					// A doll's icon: its face, its rest and pressed poses (normal and event), its intro animator (saved off) and its marks.
					"Prefabs/ListDoll:EncyclopediaListDoll(NoneMove=None/Move2+None/Move3+None/Move4+None/Move5;SelectMove=Event/Move2+Event/Move3+Event/Move4+Event/Move5;NoneCharaIcon=None/CharaIcon"
						+ ";SelectCharaIcon=Event/CharaIcon;NoneIcon=None;EventIcon=Event;NoneController=intro 0.5 SetAnimationEnd@0.5;SelectController=intro 0.5 SetAnimationEnd@0.5;FrameAnimationSpeed=2;DotAnimationSpeed=3),Image,Button,OnClickSound",
					"Prefabs/ListDoll/None/Move2", "Prefabs/ListDoll/None/Move3", "Prefabs/ListDoll/None/Move4", "Prefabs/ListDoll/None/Move5!", "Prefabs/ListDoll/None/CharaIcon",
					"Prefabs/ListDoll/Event!", "Prefabs/ListDoll/Event/Move2", "Prefabs/ListDoll/Event/Move3", "Prefabs/ListDoll/Event/Move4", "Prefabs/ListDoll/Event/Move5!", "Prefabs/ListDoll/Event/CharaIcon",
					"Prefabs/ListDoll/ButtonAnimator!:Animator,EncyclopediaListDollAnimation", "Prefabs/ListDoll/NewIcon!", "Prefabs/ListDoll/UsedIcon!",
					"Prefabs/Banner:EncyclopediaBanner,Image,Button(onClick=/Prefabs/Banner>OnClickEventBanner)", "Prefabs/Banner/BannerImage:Image",
					"Prefabs/Banner/GotoGachaButton:Button(onClick=/Prefabs/Banner>OnClickGotoGacha)",
					// The relation map: its dolls' icons, lines and pages, the chosen doll's profile and art, and its buttons.
					"Encyclopedia/EncyclopediaMap!:EncyclopediaMap(MapDollTemplete=/Prefabs/MapDoll;MapRelationTemplete=/Prefabs/MapRelation;RaritySprites=" + TownBlanks(5)
						+ ";MapRelationPages=" + string.Join("+", Enumerable.Range(1, 3).Select(i => "Pages/Page" + i)) + ";MapRelationSelectPages=" + string.Join("+", Enumerable.Range(1, 3).Select(i => "Pages/Page" + i + "/Selected")) + "),CanvasGroup",
					Enumerable.Range(1, 3).SelectMany(i => new[] { "Encyclopedia/EncyclopediaMap/Pages/Page" + i + "!:Button(onClick=/Encyclopedia/EncyclopediaMap>OnClickPageButton'" + i + "')",
						"Encyclopedia/EncyclopediaMap/Pages/Page" + i + "/Selected" }).ToArray(),
					"Encyclopedia/EncyclopediaMap/_DollModelController:DollModelControl", "Encyclopedia/EncyclopediaSoundManager:EncyclopediaSoundManager",
					"Encyclopedia/EncyclopediaMap/CharaProfileScrollRect:ScrollRect", "Encyclopedia/EncyclopediaMap/CharaProfileScrollUp:Button(onClick=/Encyclopedia/EncyclopediaMap>OnClickScrollUpButton)",
					"Encyclopedia/EncyclopediaMap/CharaProfileScrollDown:Button(onClick=/Encyclopedia/EncyclopediaMap>OnClickScrollDownButton)",
					"Encyclopedia/EncyclopediaMap/ModelButton:Button(onClick=/Encyclopedia/EncyclopediaMap>OnClickModelButton)",
					"Encyclopedia/EncyclopediaMap/ZoomButton:Button(onClick=/Encyclopedia/EncyclopediaMap>OnClickZoomButton)",
					"Encyclopedia/EncyclopediaMap/VoiceButton:Button(onClick=/Encyclopedia/EncyclopediaMap>OnClickVoiceButton)",
					"Prefabs/MapDoll:EncyclopediaMapDoll(FrameAnimationSpeed=2;DotAnimationSpeed=3),Image,Button,OnClickSound", "Prefabs/MapDoll/Move2", "Prefabs/MapDoll/Move3", "Prefabs/MapDoll/Move4",
					"Prefabs/MapDoll/CharaIcon", "Prefabs/MapRelation:DollRelationMap.MapRelation") },
			};
		}

		/// <summary>The town's art: the slots of its icons, the sprite sets, and the prefabs of its icon and the event rows.</summary>
		const string TownArt = "icons=Icons/Icon1+Icons/Icon2+Icons/Icon3+Icons/Icon4+Icons/Icon5+Icons/Icon6+Icons/Icon7+Icons/Icon8+Icons/Icon9+Icons/Icon10;types=blank+blank+blank+blank"
			+ ";rares=blank+blank+blank+blank+blank+blank;rewards=blank+blank+blank+blank+blank+blank+blank+blank+blank+blank+blank+blank;quest_rewards=blank+blank+blank+blank+blank+blank+blank+blank+blank+blank+blank+blank"
			+ ";MainStoryIcons=blank+blank+blank;SideStoryIcons=blank+blank;FreeQuestIcons=blank;EventQuestIcons=blank+blank+blank;town_item=/Prefabs/TownItem;_EventQuestItem=/Prefabs/EventQuestItem;_EventEPQuestItem=/Prefabs/EventEPQuestItem";

		/// <summary>The prefabs of the town and the event reward screen.</summary>
		static string[] TownPrefabs { get { return Join(
			// The town's icon: its button, level marks, lock and opening effects; the new town's chapter holder with its line; the dialogs' rows.
			"Prefabs/TownItem:TownItem(town_button=/Prefabs/TownItem;levels=" + string.Join("+", Enumerable.Range(1, 5).Select(i => "Levels/Level" + i)) + "),Button,uTweenAnchoredPosition",
			Enumerable.Range(1, 5).Select(i => "Prefabs/TownItem/Levels/Level" + i + "!").ToArray(), "Prefabs/TownItem/lock_icon!", "Prefabs/TownItem/new_icon!",
			"Prefabs/TownItem/OpenEffect:Image", "Prefabs/TownItem/OpenEffect2:Image",
			"Prefabs/NewTownItem:NewTownItem", "Prefabs/NewTownItem/NewTownItemBase", "Prefabs/NewTownItem/Line:Image", "Prefabs/NewTownItem/LineBG:Image",
			"Prefabs/NewTownItem/SlideArea", "Prefabs/NewTownItem/RotateParent",
			"Prefabs/EnemyItem:EnemyItem", "Prefabs/RewardItem:RewardItem,Button(onClick=/Prefabs/RewardItem>OnClickHelp)", "Prefabs/RewardItem/_CharaPartsIcon:CharaPartsIcon",
			"Prefabs/OldQuestItem:OldQuestItem(quest_button=Button)", "Prefabs/OldQuestItem/Button:Button,Image", "Prefabs/OldQuestItem/Button/type_icon:Image",
			"Prefabs/OldQuestItem/Button/clear_icon!", "Prefabs/OldQuestItem/Button/new_icon!",
			"Prefabs/SeasonListItem:SeasonListItem(imageList=" + TownBlanks(3) + ")", "Prefabs/SeasonListItem/quest_button:Button,Image",
			"Prefabs/EventQuestItem:EventQuestItem", "Prefabs/EventQuestItem/button:Button", "Prefabs/EventQuestItem/locked_icon!:Image",
			"Prefabs/EventEPQuestItem:EventQuestItem", "Prefabs/EventEPQuestItem/button:Button", "Prefabs/EventEPQuestItem/locked_icon!:Image",
			"Prefabs/SideStoryQuestItem:SideStoryQuestItem(quest_button=Button;chara_icon=Button/chara_icon;new_icon=Button/new_icon)", "Prefabs/SideStoryQuestItem/Button:Button,Image",
			"Prefabs/SideStoryQuestItem/Button/type_icon:Image", "Prefabs/SideStoryQuestItem/Button/chara_icon:Image", "Prefabs/SideStoryQuestItem/Button/abrbt_icon:Image",
			"Prefabs/SideStoryQuestItem/Button/new_icon!",
			"Prefabs/LevelSelectItem:Button,Image", "Prefabs/LevelSelectItem/Text:Text", "Prefabs/LevelSelectItem/type_icon:Image"); } }

		/// <summary>Item icons below a row ("Icons/Icon0"…): the frame with the item's image inside.</summary>
		static string[] TownRewardIcons(string path, int n)
		{
			// The six frame sprites and twelve item sprites handed to each icon here are blank
			// placeholders, not the game's art, so the icons find their slots but draw nothing of
			// the game's.
			return Enumerable.Range(0, n).SelectMany(i => new[] { path + "/Icons/Icon" + i + ":CharaPartsIcon(_frame=Frame;_image=Frame/Image;_frames=" + TownBlanks(6) + ";_icons=" + TownBlanks(12) + "),Button",
				path + "/Icons/Icon" + i + "/Frame:Image", path + "/Icons/Icon" + i + "/Frame/Image:Image" }).ToArray();
		}

		static string TownIcons(int n) { return string.Join("+", Enumerable.Range(0, n).Select(i => "Icons/Icon" + i)); }

		/// <summary>A dialog: the dialog with its inspector values and its parts in its box (lists with their layout, texts, buttons, toggles), each set to the field of its name
		/// (".name" one it finds by name).</summary>
		static string[] TownDialog(string path, string script, string values, params string[] parts)
		{
			const string box = "RootDialog/Dialog/TextBox/";
			return Join(path + ":" + script + "(" + string.Join(";", new[] { values }.Where(v => v.Length > 0).Concat(parts.Where(l => l[0] != '.').Select(l => l.Split(':')[0].Split('/').Last() + "=" + box + l.Split(':')[0]))) + ")",
				path + "/{dialog}", parts.Select(l => path + "/" + box + l.TrimStart('.')).ToArray());
		}

		/// <summary>A dialog listing rows, in its scroll with the scroll's bar.</summary>
		static string[] TownList(string path, string script, string values, params string[] parts)
		{
			return TownDialog(path, script, values, parts.Concat(new[] { "_QuestScrollRect:ScrollRect(verticalScrollbar=Scrollbar)", "._QuestScrollRect/Scrollbar:Scrollbar" }).ToArray());
		}

		/// <summary>The dialog choosing a quest's level: a button a level, and the way to the event's stories.</summary>
		static string[] TownLevels(string scene)
		{
			// The four quest type icons given to the level dialog are blank placeholders rather
			// than the game's sprites.
			return TownDialog(scene + "/LevelSelectGeneralDialog", "LevelSelectGeneralDialog", "_LevelSelectItem=/Prefabs/LevelSelectItem;_QuestTypeIcons=" + TownBlanks(4), "_LevelSelects:GridLayoutGroup",
				"_ScenarioArchiveButton:Button(onClick=/" + scene + "/LevelSelectGeneralDialog>OnClickScenarioArchive)");
		}

		/// <summary>Filter toggles in a dialog's box, on, each drawn by its own image and calling the dialog's filter on a change.</summary>
		static string[] TownToggles(string path, string listener, params string[] toggles)
		{
			if (!listener.Contains('>')) { listener = "/" + path + ">" + listener; path += "/RootDialog/Dialog/TextBox"; }
			return toggles.Select(t => path + "/" + t + ":Image,Toggle(isOn=True;targetGraphic=/" + path + "/" + t + ";onValueChanged=" + listener + ")").ToArray();
		}

		/// <summary>A quest's dialog: its enemies and rewards, texts, and its buttons to the levels, the event's page and the rewards' page.</summary>
		static string[] TownQuestDialog(string scene, string town)
		{
			string d = scene + "/QuestGeneralDialog";
			return TownDialog(d, "QuestGeneralDialog", "_EnemyItem=/Prefabs/EnemyItem;_RewardItem=/Prefabs/RewardItem", "_Enemys:GridLayoutGroup", "_RewardScrollRect:ScrollRect",
				"_RewardScrollRect/_Rewards:HorizontalLayoutGroup,ContentSizeFitter", "_APValue:Text", "_Title:Text", "_TeamEnemyPowerValue:Text", "_NoEnemyData", "_ProgressBG",
				"_ProgressBG/_ProgressValue:Text", "_ProgressBG/_ProgressPer:Image", "_OKButtonText:Text", "_RewardTitle:Text", "_ShowLevel", "_ShowLevel/_TextShowLevel:Text",
				"_ButtonLevelSelect:Button(onClick=" + town + ">OnClickLevelSelect)", "_ButtonLevelSelect/_TextLevelSelect:Text", "_ButtonEventPage:Button(onClick=" + town + ">OnClickButtonEventPage)",
				"_RewardWebView:Button(onClick=/" + d + ">OnClickRewardWebView),OnClickSound");
		}

		/// <summary>Blank placeholders for an inspector's array of art.</summary>
		static string TownBlanks(int n) { return string.Join("+", Enumerable.Repeat("blank", n)); }
	}
}
