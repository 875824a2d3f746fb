// Stand-in for the game's scene files (parts assembly), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> PuzzleScenes()
		{
			return new Dictionary<string, string[]>
			{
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
			};
		}
	}
}
