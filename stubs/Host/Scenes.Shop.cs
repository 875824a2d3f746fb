// Stand-in for the game's scene files (shop and gacha), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> ShopScenes()
		{
			return new Dictionary<string, string[]>
			{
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
