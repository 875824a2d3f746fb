// Stand-in for the game's scene files (stories and the home talk), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> StoryScenes()
		{
			return new Dictionary<string, string[]>
			{
				// The script reader, made at the start and kept across scenes (stories, the home talk, the doll detail's voices).
				{ "common", new[] { "DramaSystem:DramaSystem" } },
				// The characters' story models (blank art, a face with no blend shapes): Bundles/adv/<chara>_adv/<chara>_adv, as LoadCharaAdv asks for them.
				{ "assets", new[] { "ch0001", "ch0002", "ch0003", "ch0004" }.SelectMany(c => new[] { "Bundles/adv/" + c + "_adv/" + c + "_adv:CharaAdvSetting,Animator",
					"Bundles/adv/" + c + "_adv/" + c + "_adv/Face:SkinnedMeshRenderer(sharedMesh=blank)" }).ToArray() },
				// The story player: the characters' slots, cameras and textures, the message window (a tap anywhere on it goes on), the background,
				// the menu (backlog, auto, skip, hide), the backlog (a tap closes it), the skip dialog, the choices, the title card and the effects.
				{ "adv", Join("CommonLoader:CommonLoader",
					"Adventure:Adventure(useBackLog=True;useBackGroundChange=True;_AutoButton=AutoMark)", "Adventure/AutoMark!:Button", "Adventure/CanvasUI", "Adventure/BgCamera:Camera",
					"Adventure/AdvBackGround/BackGroundImage:Image", "Adventure/AdvBackGround/BackGroundImage/BackGroundColor:Image",
					"Adventure/CharaHolder/Left/CharaLeft", "Adventure/CharaHolder/Left/CameraCharaLeft:Camera", "Adventure/CharaHolder/Center/CharaCenter",
					"Adventure/CharaHolder/Center/CameraCharaCenter:Camera", "Adventure/CharaHolder/Right/CharaRight", "Adventure/CharaHolder/Right/CameraCharaRight:Camera",
					"Adventure/AdvCharaTextures/Textures/Left/ImageLeft:RawImage", "Adventure/AdvCharaTextures/Textures/Center/ImageCenter:RawImage",
					"Adventure/AdvCharaTextures/Textures/Right/ImageRight:RawImage", "Adventure/AdvCharaTextures/CharaTextureCamera:Camera,SepiaTone",
					"Adventure/AdvMessage:AdvMessage(_nameSprites=blank+blank+blank;default_window=blank;default_name=blank;window_image=FieldText/TextMessageBG;name_image=FieldText/FieldName/TextNameBG)",
					"Adventure/AdvMessage/FieldText/TextMessageBG:Image", "Adventure/AdvMessage/FieldText/TextMessage:Text",
					"Adventure/AdvMessage/FieldText/FieldName/TextNameBG:Image", "Adventure/AdvMessage/FieldText/FieldName/TextName:Text",
					"Adventure/AdvMessage/FieldText/NextCursor/CursorImage:RawImage", "Adventure/AdvMessage/ButtonAllwindow:Button(onClick=/Adventure>OnClickedAllWindowButton)",
					"Adventure/AdvSelect:AdvSelect(TextSelectA=ButtonSelectA/Text;TextSelectB=ButtonSelectB/Text;TextSelectC=ButtonSelectC/Text;"
						+ "_LeftSelected=ButtonSelectA/LeftSelected+ButtonSelectB/LeftSelected+ButtonSelectC/LeftSelected;"
						+ "_RightSelected=ButtonSelectA/RightSelected+ButtonSelectB/RightSelected+ButtonSelectC/RightSelected)",
					"Adventure/AdvSelect/SelectBG!:Image", new[] { "A", "B", "C" }.SelectMany(s => new[] { "Adventure/AdvSelect/ButtonSelect" + s + "!:Button",
						"Adventure/AdvSelect/ButtonSelect" + s + "/Text:Text", "Adventure/AdvSelect/ButtonSelect" + s + "/LeftSelected!", "Adventure/AdvSelect/ButtonSelect" + s + "/RightSelected!" }).ToArray(),
					"Adventure/AdvMenu:AdvOption(ObjArrow=Arrow;ObjMenuBG=MenuBG;ObjMenus=Menus)", "Adventure/AdvMenu/Arrow:Button(onClick=/Adventure/AdvMenu>ClickAdvMenu)", "Adventure/AdvMenu/MenuBG:Image",
					"Adventure/AdvMenu/Menus/Log:Button(onClick=/Adventure/AdvMenu>ClickOpenMenu)", "Adventure/AdvMenu/Menus/Auto:Button(onClick=/Adventure/AdvMenu>ClickAutoButton)",
					"Adventure/AdvMenu/Menus/Skip:Button(onClick=/Adventure/AdvMenu>ClickSkipButton)", "Adventure/AdvMenu/Menus/Hide:Button(onClick=/Adventure/AdvResume>ResumeButton)",
					"Adventure/BackLogMenu:BackLogMenu(LogPrefab=/Prefabs/BackLogRow;ObjContent=ScrollView/Viewport/Content)", "Adventure/BackLogMenu/ScrollView/Viewport/Content",
					"Adventure/BackLogMenu/Close:Button(onClick=/Adventure/BackLogMenu>closeMenu)", "Prefabs/BackLogRow/Name:Text", "Prefabs/BackLogRow/Message:Text",
					"Adventure/AdvSkipDialog:AdvSkipDialog(_SkipDialog=SkipDialog)", "Adventure/AdvSkipDialog/SkipDialog:GeneralDialog", "Adventure/AdvSkipDialog/SkipDialog/{dialog}",
					"Adventure/AdvTitle:AdvTitle(_TitleSprite=blank+blank+blank+blank+blank+blank+blank)", "Adventure/AdvTitle/title_button!:Button(onClick=/Adventure/AdvTitle>ClickTitle)",
					"Adventure/AdvEffect:AdvEffect", "Adventure/AdvItem:AdvItem", "Adventure/AdvChara:AdvChara", "Adventure/AdvResume:AdvResume") },
				// The home talk: the name plates, a touch on the assistant starts a talk, a tap on the message window goes on; the auto mark starts hidden.
				{ "RootMenu", new[] { "AdvMessage:AdvMessage(_nameSprites=blank+blank+blank)", "AdvMessage/ButtonAllwindow:Button(onClick=/Communication>OnClickedAllWindowButton)",
					"Communication/Canvas/TouchChara:Button(onClick=/Communication>OnTouchChara)", "Communication/_AutoButton!:Button" } },
			};
		}
	}
}
