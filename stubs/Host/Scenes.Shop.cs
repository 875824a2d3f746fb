// Stand-in for the game's scene files (shop and gacha), which are not written: see Scenes.cs.
using System.Collections.Generic;
using System.Linq;

namespace Host
{
	public static partial class Scenes
	{
		static Dictionary<string, string[]> ShopScenes()
		{
			const string shopButtons = "ShopTop/UI/RootShop/ImageShop/ShopButtons/";
			return new Dictionary<string, string[]>
			{
				// The shop: a button to the gacha and one to the chip shop, each with its campaign mark.
				{ "ShopTop", new[] { "CommonLoader:CommonLoader", "ShopTop:ShopTop", "ShopTop/UI/RootShop/FacilityInfos",
					shopButtons + "ButtonGacha:Button(onClick=/ShopTop>ChangeScene'Gacha')", shopButtons + "ButtonGacha/CampaignIcon",
					shopButtons + "ButtonShop:Button(onClick=/ShopTop>ChangeScene'ShopPayStone')", shopButtons + "ButtonShop/CampaignIcon" } },
				{ "ShopPayStone", new[] { "CommonLoader:CommonLoader", "ShopPayStone:ShopPayStone",
					"ShopPayStone/UI/RootShopTop/Stone:Button(onClick=/ShopPayStone>OpenPurchase)", "ShopPayStone/UI/RootShopTop/Stone/ImageCampaign",
					"ShopPayStone/UI/RootShopTop/Resource:Button(onClick=/ShopPayStone>OpenResource)", "ShopPayStone/UI/RootShopTop/Resource/ImageCampaign",
					"ShopPayStone/UI/RootShopTop/Item:Button(onClick=/ShopPayStone>OpenItem)", "ShopPayStone/UI/RootShopTop/Item/ImageCampaign" } },
				{ "Gacha", GachaList("Gacha") },
				// After a draw: the draw buttons again (the same list), with the header's back button.
				{ "GachaResult", GachaList("GachaResult") },
				// The crane: a touch anywhere plays it, then goes on to the reveal; skip goes to the results.
				{ "GachaAnim", new[] { "CommonLoader:CommonLoader", "GachaAnim:GachaAnim(_craneImages=blank+blank;_craneArmImages=blank+blank;_gachaStageBgs=" + Blanks(6)
						+ ";_dollItems=Stage/DollItem;_partsItems=Stage/PartsItem)", "GachaAnim/Stage/DollItem", "GachaAnim/Stage/PartsItem",
					// The crane's animator: a touch plays its clip; its end state's behaviour goes on to the reveal.
					"GachaAnim/_animator:Animator(runtimeAnimatorController=idle 1+gacha_anim 3 >end+end 1 GachaAnimEnd)",
					"GachaAnim/ScreenTouch:Button(onClick=/GachaAnim>OnScreenTouch)", "GachaAnim/ButtonSkip:Button(onClick=/GachaAnim>OnSkipTouch)" } },
				// The reveal: a box by rarity (doll boxes, then parts boxes), the prize drawn twice, seven stars.
				{ "GachaAnimResult", new[] { "CommonLoader:CommonLoader", "GachaAnimResult:GachaAnimResult(_boxes=" + Blanks(6) + ";_separateMaterial=blank;_images=Images/Image0+Images/Image1;_stars="
						+ string.Join("+", Enumerable.Range(0, 7).Select(i => "Stars/Star" + i)) + ")", "GachaAnimResult/_se:GachaAnimSE", "GachaAnimResult/Images/Image0:Image", "GachaAnimResult/Images/Image1:Image",
					"GachaAnimResult/ScreenTouch:Button(onClick=/GachaAnimResult>OnScreenTouch)", "GachaAnimResult/ButtonSkip:Button(onClick=/GachaAnimResult>OnSkipTouch)" }
					.Concat(Enumerable.Range(0, 7).Select(i => "GachaAnimResult/Stars/Star" + i)).ToArray() },
				{ "common", PurchasePrefabs() },
			};
		}


		/// <summary>The gacha list: rows of a banner and two draw buttons, the confirmation and the not-enough dialogs, and the prefab of a draw's result data.</summary>
		static string[] GachaList(string root)
		{
			string row = root + "/_gachaList/ScrollView/Content/RectItemBase";
			var lines = new List<string> { "CommonLoader:CommonLoader", root + ":Gacha(_resourceIcons=" + Blanks(7) + ";playGachaResultDataPrefab=/Prefabs/PlayGachaResultData)",
				"Prefabs/PlayGachaResultData:PlayGachaResultData", root + "/_gachaList:CanvasGroup", root + "/_scrollBar:CanvasGroup",
				root + "/_gachaList/ScrollView/Content:InfiniteScroll", row + ":ItemGachaInfo(_gachaButtons=Button0+Button1)", row + "/_banner:Image,Button(onClick=/" + row + ">OnClickBanner)",
				root + "/_gachaConfirmDialog:GachaConfirmDialog", root + "/_gachaConfirmDialog/{dialog}", root + "/_gachaConfirmDialog/RootDialog/Dialog/ButtonBox/Ok!",
				root + "/_gachaLackOfResourceDialog:GachaLackOfResourceDialog", root + "/_gachaLackOfResourceDialog/{dialog}", root + "/_gachaLackOfResourceDialog/RootDialog/Dialog/ButtonBox/YesNo!" };
			foreach (var b in new[] { "/Button0", "/Button1" }) lines.Add(row + b + ":GachaButton,Button(onClick=/" + row + b + ">OnClick)");
			const string yesNo = "/_gachaConfirmDialog/RootDialog/Dialog/";
			lines.AddRange(new[] { root + yesNo + "ButtonBox/YesNo/ButtonYes:Button(onClick=/" + root + "/_gachaConfirmDialog>OnClick_ButtonYes)",
				root + yesNo + "ButtonBox/YesNo/ButtonNo:Button(onClick=/" + root + "/_gachaConfirmDialog>OnClick_ButtonNo)",
				root + yesNo + "ButtonClose:Button(onClick=/" + root + "/_gachaConfirmDialog>OnClick_ButtonClose)",
				root + "/_gachaLackOfResourceDialog/RootDialog/Dialog/ButtonBox/Ok/ButtonOk:Button(onClick=/" + root + "/_gachaLackOfResourceDialog>OnClick_ButtonOk)",
				root + "/_gachaLackOfResourceDialog/RootDialog/Dialog/ButtonClose:Button(onClick=/" + root + "/_gachaLackOfResourceDialog>OnClick_ButtonClose)" });
			return lines.ToArray();
		}

		/// <summary>The header's AP recovery button and chip button beside the chip count, the system warning's OK; the chip shop's purchase dialog: its purchase button and the prefabs of its item list (a sideways scroll of chip items) and confirmation panel.</summary>
		static string[] PurchasePrefabs()
		{
			const string list = "Common/Prefabs/PurchaseItemList/DialogItemList/RootDialog/Dialog/List/", row = list + "InfinitScrollHorizontal/ScrollMask/Scroll Content/RectItemBase";
			const string panel = "Common/Prefabs/PurchaseConfirmPanel";
			return Join("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApRecoveryButton:Button(onClick=/Common/UI/CommonHeader>OnClickRecoveryApButton)",
				"Common/UI/CommonHeader/Center/Materials/Right/crystal/ButtonPurchase:Button(onClick=/Common/UI/DialogPurchase>OpenPurchase)",
				"Common/SystemDialog/RootDialog/Dialog/ButtonBox/Warning/ButtonOk:Button(onClick=/Common/SystemDialog>OnWarning)",
				"Common/UI/DialogPurchase:PurchaseDialog(_purchaseItemListPrefab=/Common/Prefabs/PurchaseItemList;_purchaseConfirmPrefab=/Common/Prefabs/PurchaseConfirmPanel)",
				"Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Confirm!", "Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Confirm/Purchase:Button(onClick=/Common/UI/DialogPurchase>OnClickedPurchaseButton)",
				"Common/Prefabs!", list + "ButtonClose:Button", list + "ButtonNotation", list + "ButtonSettlement", list + "NoPurchaseMessage", list + "InfinitScrollHorizontal/Scrollbar",
				list + "InfinitScrollHorizontal/ScrollMask/Scroll Content:InfiniteScroll(direction=Horizontal)", row + ":ItemPurchaseInfo(_stoneImageList=" + Blanks(6) + "),Button",
				row + "/ImageBackGround/TextItemTitle:Text", row + "/ImageBackGround/ImageBanner:Image", row + "/ImageBackGround/PriceInfo/Num/TextNum:Text",
				row + "/ImageBackGround/PriceInfo/Price/TextPrice:Text", row + "/ImageBackGround/MaskDisable",
				panel + ":PurchaseConfirmPanel(ProductIcons=" + Blanks(16) + ";PayIcons=" + Blanks(8) + ")",
				Enumerable.Range(0, 5).SelectMany(i => new[] { "ImageIcon:Image", "TextItemName:Text", "ImageItemNumBg/TextItemNum:Text" }.Select(n => panel + "/ItemInfo/Item/Item" + i + "/" + n)).ToArray(),
				new[] { "Now", "Pay" }.SelectMany(s => new[] { panel + "/PriceInfo/" + s + "/ImageItemNumBg/ImageIcon:Image", panel + "/PriceInfo/" + s + "/ImageItemNumBg/TextNum:Text" }).ToArray());
		}
	}
}
