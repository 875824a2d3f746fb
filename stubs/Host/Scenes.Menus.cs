// Stand-in for the game's scene files (home, gacha and shop), which are not written: see Scenes.cs.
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
				{ "Gacha", new[] { "CommonLoader:CommonLoader", "Gacha:Gacha", "Gacha/_gachaList:CanvasGroup", "Gacha/_scrollBar:CanvasGroup",
					"Gacha/_gachaList/ScrollView/Content:InfiniteScroll", "Gacha/_gachaList/ScrollView/Content/RectItemBase:ItemGachaInfo",
					"Gacha/_gachaList/ScrollView/Content/RectItemBase/_banner:Image,Button",
					"Gacha/_gachaList/ScrollView/Content/RectItemBase/Button0:GachaButton,Button", "Gacha/_gachaList/ScrollView/Content/RectItemBase/Button1:GachaButton,Button",
					"Gacha/_gachaConfirmDialog:GachaConfirmDialog", "Gacha/_gachaConfirmDialog/{dialog}",
					"Gacha/_gachaLackOfResourceDialog:GachaLackOfResourceDialog", "Gacha/_gachaLackOfResourceDialog/{dialog}" } },
				{ "ShopPayStone", new[] { "CommonLoader:CommonLoader", "ShopPayStone:ShopPayStone", "ShopPayStone/UI/RootShopTop/Stone/ImageCampaign",
					"ShopPayStone/UI/RootShopTop/Resource/ImageCampaign", "ShopPayStone/UI/RootShopTop/Item/ImageCampaign" } },
				{ "GachaAnimResult", new[] { "CommonLoader:CommonLoader", "GachaAnimResult:GachaAnimResult", "GachaAnimResult/_se:GachaAnimSE" } },
			};
		}
	}
}
