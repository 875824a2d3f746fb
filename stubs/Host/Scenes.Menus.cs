// Stand-in for the game's scene files (home, options, notices and presents), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> MenuScenes()
		{
			return new Dictionary<string, string[]>
			{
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
			};
		}
	}
}
