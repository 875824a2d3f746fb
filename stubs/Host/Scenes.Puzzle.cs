// Stand-in for the game's scene files (parts assembly), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		/// <summary>
		/// Builds the puzzle screen's scene table, mapping each key (the menu scene, "common" and
		/// "assets") to a list of entries. Each entry is an object path, optionally followed by a
		/// colon and its components, with field values in parentheses, button targets written as
		/// path&gt;method and an optional quoted argument. A trailing ! marks an object saved
		/// inactive. ListNode, PartPrefab and SortDialog generate the repeated entries for list
		/// rows, board parts and the sort dialog's buttons. The sort dialog's button entries come
		/// from the same name arrays as the dialog's _FilterButtons and _SortButtons fields, so the
		/// two stay in step.
		/// </summary>
		static Dictionary<string, string[]> PuzzleScenes()
		{
			return new Dictionary<string, string[]>
			{
				{ "PuzzleMenu", Join(DollParamPanel("PuzzleMenu/DollParam"), "CommonLoader:CommonLoader",
					"PuzzleMenu:PuzzleMenu(_pzN2_Solo=_ScrollContent/RectItemBase/Node/pzN2_Solo),PartsDataLists(m_ComboDialogIconImageList=" + Blanks(10) + ";m_PartsIconsRarelitySpriteList=" + Blanks(4) + ";m_ComboNameImageList=" + Blanks(9) + ";AreaBonusIconMB=/Prefabs/Puzzle/AreaBonusIconMB;partImageConnectorGameObject=/Prefabs/Puzzle/partImageConnectorGameObject;AreaBonusTypeList=" + Blanks(6) + ";AreaBonusPlusList=" + Blanks(5) + "),PartsAssembly,pzBoardInfo,PuzzleParamControl,PuzzleSortControl,Canvas",
					"PuzzleMenu/m_Dialog:GeneralDialog", "PuzzleMenu/m_Dialog/{dialog}", "PuzzleMenu/AlertDlg/AlertMsg:Text",
					// The screen's own buttons: save, back to the doll list (asking to save), all parts off, the selected part off, auto setup, sort, the combo list.
					"PuzzleMenu/Buttons/Save:Button(onClick=/PuzzleMenu>pushFinishButton)", "PuzzleMenu/Buttons/Back:Button(onClick=/PuzzleMenu>pushBackButton'True')",
					"PuzzleMenu/Buttons/AllOut:Button(onClick=/PuzzleMenu>pushAllOutButton)", "PuzzleMenu/Buttons/Delete:Button(onClick=/PuzzleMenu>setDeleteButton)",
					"PuzzleMenu/_Button_Auto_Test:pzButtonAutoControl(rootMenu=/PuzzleMenu),Button(onClick=/PuzzleMenu/_Button_Auto_Test>openAutoSetupDialog)",
					"PuzzleMenu/_Button_Sort_Test:pzButtonSortControl,Button(onClick=/PuzzleMenu/_Button_Sort_Test>openSortDialog)", "PuzzleMenu/_Button_Sort_Test/Text:Text",
					"PuzzleMenu/ButtonComboList:pzButtonComboList(_NumDigitSprites=" + Blanks(10) + "),Button(onClick=/PuzzleMenu/pzComboGeneralDialog/RootDialog>SetActive'True')",
					"PuzzleMenu/pzComboGeneralDialog:pzComboGeneralDialog", "PuzzleMenu/pzComboGeneralDialog/{dialog}", "PuzzleMenu/pzComboGeneralDialog/RootDialog/Dialog/ButtonBox!",
					"PuzzleMenu/pzComboGeneralDialog/RootDialog/Dialog/ButtonClose:Button(onClick=/PuzzleMenu/pzComboGeneralDialog>Close)",
					"PuzzleMenu/pzComboGeneralDialog/RootDialog/Dialog/TextBox/ComboScrollView/Viewport/ComboLists/ComboImage/iconImage:Image",
					"PuzzleMenu/pzComboGeneralDialog/RootDialog/Dialog/TextBox/ComboScrollView/Viewport/ComboLists/ComboImage/ComboText:Text",
					"PuzzleMenu/pzComboGeneralDialog/RootDialog/Dialog/TextBox/ComboScrollView/Viewport/ComboLists/ComboImage/DetailText:Text",
					"PuzzleMenu/pzAutoSetupDialog:pzAutoSetupDialog(rootMenu=/PuzzleMenu;_autoObjectContainer=RootDialog/Dialog/Styles/Melee+RootDialog/Dialog/Styles/Shot+RootDialog/Dialog/Styles/Defence)", "PuzzleMenu/pzAutoSetupDialog/{dialog}",
					new[] { "Melee", "Shot", "Defence" }.Select(a => "PuzzleMenu/pzAutoSetupDialog/RootDialog/Dialog/Styles/" + a + ":Image,Button(onClick=/PuzzleMenu/pzAutoSetupDialog>OnClickAutoSetup'/PuzzleMenu/pzAutoSetupDialog/RootDialog/Dialog/Styles/" + a + "')").ToArray(),
					SortDialog("PuzzleMenu/SortDialog"), "PuzzleMenu/SetIconEffectObject/setIconEffect:Image,uTweenScale,uTweenAlpha",
					"PuzzleMenu/PartsBulletManager:PartsBulletManager(m_DontDestroyFlag=False;_BulletPrefab=/Prefabs/Puzzle/PartsBullet)", "Prefabs/Puzzle/PartsBullet:PartsBullet", "PuzzleMenu/DollParam/DollPartsParamWindow:DollPartsParam(Rares=Rare1+Rare2+Rare3+Rare4;SkillCategorys=" + Blanks(5) + ";SkillName=Skill/SkillName)", "PuzzleMenu/DollParam/DollPartsParamWindow/Skill/SkillName:Text",
					"PuzzleMenu/DollParam:DollParam(types=" + Blanks(4) + ")", "PuzzleMenu/DollParam/LimitOverCount:DollLimitOverCount(_numbers=" + Blanks(10) + ")",
					new[] { "Total", "HP", "AB", "SP", "AT", "SH", "DF" }.Select(g => "PuzzleMenu/DollParam/DollParamGauge" + g + ":DollParamGauge(UpDowns=blank+blank)").ToArray(),
					"PuzzleMenu/DollParam/DollPartsParamWindow/Rare1", "PuzzleMenu/DollParam/DollPartsParamWindow/Rare2", "PuzzleMenu/DollParam/DollPartsParamWindow/Rare3", "PuzzleMenu/DollParam/DollPartsParamWindow/Rare4", "PuzzleMenu/DollParam/DollPartsParamWindow/DollPartsParamWindow:Image",
					"Prefabs/Puzzle/partImageConnectorGameObject/pa2_connector_ON_effect:Image,uTweenColor,Animator", "Prefabs/Puzzle/partImageConnectorGameObject/pa2_connector_ON_effect/Light:Image,uTweenColor",
					"PuzzleMenu/MotherBoard:MotherBoardInfo2(RootObj=/PuzzleMenu)", "PuzzleMenu/TextPartsInfo:MenuTextInfo", "PuzzleMenu/DollVoiceCtrl:DollVoiceCtrl", "PuzzleMenu/faceIconManager:faceIconManager", "PuzzleMenu/pzIconImageManager:pzIconImageManager",
					"PuzzleMenu/Message:PuzzleDollMessageControl", "PuzzleMenu/Message/m_DollMessageDlg/AlertMsg:Text", "PuzzleMenu/Message/m_DollMessageDlg/DollImage:Image",
					// The parts list's plate slides out and back on each sort; its tween's end rebuilds the list.
					"PuzzleMenu/PlateScroll:pzPlateScrollMove,uTweenPosition(onFinished=/PuzzleMenu/PlateScroll>onFinishUTweenMove'0')", "PuzzleMenu/PlateScroll/Button_Move:Button(onClick=/PuzzleMenu/PlateScroll>onClickMoveButton'0')",
					"PuzzleMenu/PlateScroll/Button_Move/Image", "PuzzleMenu/SkillEffecter:SkillEffecter(rootMenu=/PuzzleMenu)", "PuzzleMenu/ConnectEffect:PartsConnectEffect",
					"PuzzleMenu/MotherBoard/ImageOrg:Image", "PuzzleMenu/MotherBoard/ImageOrg/Text:Text",
					"Prefabs/Puzzle/AreaBonusIconMB/BonusName/ImageBonus:Image", "Prefabs/Puzzle/AreaBonusIconMB/BonusName/ImageNum:Image", "Prefabs/Puzzle/AreaBonusIconMB/onBonusState:Image",
					"PuzzleMenu/_ScrollContent:InfiniteScroll", "PuzzleMenu/_ScrollContent/RectItemBase:pzInfinitItemMulti(rowNum=2;rootMenu=/PuzzleMenu)",
					// A row of the parts list holds two parts (after the node it is copied from, saved inactive).
					ListNode("PuzzleMenu/_ScrollContent/RectItemBase/Node!"), ListNode("PuzzleMenu/_ScrollContent/RectItemBase/Node0"), ListNode("PuzzleMenu/_ScrollContent/RectItemBase/Node1"),
					"PuzzleMenu/TextPartsInfo/m_DollMeshGraph_org:MeshController,MeshFilter,MeshRenderer", "PuzzleMenu/TextPartsInfo/m_DollMeshGraph_new:MeshController,MeshFilter,MeshRenderer",
					"PuzzleMenu/TextPartsInfo/m_PartsMeshGraph_org:MeshController,MeshFilter,MeshRenderer", "PuzzleMenu/TextPartsInfo/m_PartsMeshGraph_new:MeshController,MeshFilter,MeshRenderer") },
				// The parts list's icons by shape (S, M vertical, M horizontal, L).
				{ "common", new[] { "Common/CommonManager:CommonManager(m_cmn_partsicon_List=blank+blank+blank+blank)" } },
				// The part prefabs the board loads from Resources (a part with its images, tweens and connector holder; the link effect it spawns).
				{ "assets", Join(PartPrefab("Resources/Prefabs/Puzzle/pzParts"), PartPrefab("Resources/Prefabs/Puzzle/pzPartsConnect"),
					"Resources/Prefabs/Puzzle/pzConnectEffect:PartsConnectEffectResource(_PartsConnectSpriteTarget=Target;_PartsConnectSpriteTarget2=Target2)",
					"Resources/Prefabs/Puzzle/pzConnectEffect/Target:Image", "Resources/Prefabs/Puzzle/pzConnectEffect/Target2:Image") },
			};
		}

		/// <summary>A part in the parts list: a tap puts it on the board.</summary>
		static string[] ListNode(string node)
		{
			string path = node.TrimEnd('!') + "/pzN2_Solo";
			return new[] { node, path + ":pzN2_SoloController,NodeController,Image,Button(onClick=/" + path + ">OnClickItemButton),pzLongTapAxisControl,EventTrigger",
				path + "/Mask_Text/Name:Text", path + "/Text_Level:Text", path + "/PartsImage:Image", path + "/partsicon_color_base:Image", path + "/icon_status:Image", path + "/icon_equip:Image",
				path + "/img_pre_combo:Image", path + "/PartsIcons", path + "/icon_lock:Image", path + "/icon_karioki:Image" };
		}

		/// <summary>A part on the board: a tap selects it, a drag moves it (DragParts), a link plays the connect effect.</summary>
		static string[] PartPrefab(string path)
		{
			string effect = "/Resources/Prefabs/Puzzle/pzConnectEffect";
			return new[] { path + ":Image,Button(onClick=/" + path + ">EventParts.OnClickPointer),PartsStatusInfo(Connecting=Connecting;ConnectingEffectS=" + effect + ";ConnectingEffectM1=" + effect
				+ ";ConnectingEffectM2=" + effect + ";ConnectingEffectL=" + effect + "),DragParts,EventParts", path + "/parts:uTweenColor", path + "/parts/Image00:Image", path + "/parts/ImageEvent:Image",
				path + "/floating/Image_a00:Image", path + "/electric:uTweenColor", path + "/electric/Image_a00:Image", path + "/selecting:uTweenColor", path + "/selecting/Image_a00:Image",
				path + "/partsRare/ImageRare:Image", path + "/Connecting" };
		}

		/// <summary>The parts sort dialog: filter buttons by size, type and equip state, the connector generation buttons, and one button a sort order.</summary>
		static string[] SortDialog(string path)
		{
			string[] filters = { "PartsSize1", "PartsSize2", "PartsSize3", "PartsSize4", "PartsModMelee", "PartsModShot", "PartsModBarrier", "PartsModBattery", "PartsModMemory", "PartsModCpu", "PartsEquipped", "PartsCantEquip" };
			string[] sorts = { "Name", "Rarity", "Total", "Hp", "Ability", "Melee", "Shot", "Speed", "Defence", "MasterId", "UserIdASC", "UserIdDESC", "PartsLevel" };
			string dialog = path + "/RootDialog/Dialog/", gen = dialog + "GenFilter";
			return Join(path + ":pzSortDialog(rootMenu=/PuzzleMenu;_FilterButtons=" + string.Join("+", filters.Select(f => "RootDialog/Dialog/Filters/" + f))
					+ ";_SortButtons=" + string.Join("+", sorts.Select(f => "RootDialog/Dialog/Sorts/" + f)) + ")", path + "/{dialog}",
				filters.Select(f => dialog + "Filters/" + f + ":PuzzleSortFilterButton(_ButtonType=Filter;_FilterType=" + f + "),Image,Button(onClick=/" + path + ">OnClickFilter'/" + dialog + "Filters/" + f + "')").ToArray(),
				sorts.Select(f => dialog + "Sorts/" + f + ":PuzzleSortFilterButton(_ButtonType=Sort;_SortType=" + f + "),Image,Button(onClick=/" + path + ">OnClickSort'/" + dialog + "Sorts/" + f + "')").ToArray(),
				gen + ":PartsGenFilterButtons(_ActiveButtonSprite=blank;_InactiveButtonSprite=blank)", gen + "/_AllButtonImage:Image,Button(onClick=/" + gen + ">ONPressedAllorGenFilterButton'False')",
				gen + "/_ConnectorBaseButtonImage:Image,Button(onClick=/" + gen + ">ONPressedAllorGenFilterButton'True')", gen + "/_ConnectorGenSwitchButton:Button(onClick=/" + gen + ">OnPressedGenFilterButton)");
		}
	}
}
