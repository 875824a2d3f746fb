using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	/// <summary>Home, notices, presents, options, shop and purchase, stone spending and gacha, driven as the program joins them.</summary>
	public class MenuTests : GameTest
	{
		readonly string resourceUrl = MainSystem.RESOURCE_URL, webviewUrl = MainSystem.WEBVIEW_URL;

		public MenuTests()
		{
			// Banners and web pages come from the same stand-in server as the API.
			MainSystem.RESOURCE_URL = Server.BaseUrl + "resource/";
			MainSystem.WEBVIEW_URL = Server.BaseUrl + "webview/";
			// A fresh player (a new process): no tap yet (the clock starts again at 0 with each test), no login bonus asked this session.
			typeof(EventSystemUtil).GetField("_lastTapTime", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, float.MinValue);
			typeof(Communication).GetField("_checkLoginBonus", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		}

		public override void Dispose()
		{
			MainSystem.RESOURCE_URL = resourceUrl;
			MainSystem.WEBVIEW_URL = webviewUrl;
			base.Dispose();
		}

		// ---------------------------------------------------------------- jobs

		[Fact]
		public void HomeAsksItsServerMethodsAndShowsHeaderFooterBannersAndLoginBonus()
		{
			int served = GoHome();
			var comm = UnityEngine.Object.FindObjectOfType<Communication>();
			var banners = UnityEngine.Object.FindObjectOfType<EventBannerList>();
			RunUntil(() => banners.bannerInfo.Count == 2);

			Assert.Superset(new HashSet<string>(HomeCalls), new HashSet<string>(Calls(served)));
			Assert.Equal(P.name, Find<Text>("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/UserName").text);
			Assert.Equal("AP:" + P.ap.ToString("D2") + "/" + P.max_ap.ToString("D2"), Find<Text>("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Ap").text);
			Assert.Equal(P.magic_stone.ToString(), Find<Text>("Common/UI/CommonHeader/Center/Materials/Right/crystal/sozaiNum").text);
			Assert.True(UIManager.Instance.isNeedHeaderScene && UIManager.Instance.isNeedFooterScene && UIManager.Instance.isNeedOptionScene);
			var footer = UIManager.Instance.commonFooter.transform;
			Assert.True(footer.Find("Buttons/Home").gameObject.activeSelf);
			Assert.False(footer.Find("Buttons/Shop").gameObject.activeSelf);
			// A new player has unread notices and presents.
			Assert.True(((GameObject)GetField<object>(UIManager.Instance.optionManager, "_messageBadge")).activeSelf);
			Assert.True(((GameObject)GetField<object>(UIManager.Instance.optionManager, "_presentBadge")).activeSelf);
			// Today's bonus (the first of the list for a new player: 100 screws) is shown with the screws' icon.
			Assert.True(Opened(comm.GetComponentInChildren<LoginBonusDialog>()));
			var icon = comm.GetComponentInChildren<LoginBonusDialog>().GetComponentInChildren<CharaPartsIcon>();
			Assert.Same(GetField<Sprite[]>(icon, "_icons")[1], GetField<Image>(icon, "_frame").sprite);
			Assert.Equal(1, Calls(served).Count(c => c == "get-login-bonus"));

			// Two banners of locale 1: rows "0" and "1" in a looping scroll, the first one's link opens in the web view;
			// after five seconds the carousel moves on to the second and lights its index.
			var rows = Rows<ItemEventBanner>(banners.transform);
			Assert.Contains(rows, r => r.name == "0");
			Assert.Contains(rows, r => r.name == "1");
			Assert.True(Host.Player.Tap("EventBanner/ScrollView/Content/0"));
			Assert.StartsWith(MainSystem.WEBVIEW_URL + "news_event_01.html?", WebViewUrl());
			var index = (List<GameObject>)GetField<object>(banners, "IndexList");
			Assert.True(index[0].activeSelf && !index[1].activeSelf);
			Frames(6 * 60);
			Assert.True(!index[0].activeSelf && index[1].activeSelf);

			// Coming home again the same day asks no second bonus.
			served = Server.Served.Count;
			SceneChangeManager.Instance.startChangeScene("RootMenu");
			RunUntil(() => !SceneChangeManager.SceneChanging && Calls(served).Contains("get-user-data"));
			Frames(30);
			Assert.DoesNotContain("get-login-bonus", Calls(served));
			Assert.False(Opened(UnityEngine.Object.FindObjectOfType<Communication>().GetComponentInChildren<LoginBonusDialog>()));
		}

		[Fact]
		public void NoticesListTheNewsAndKeepWhatWasRead()
		{
			GoHome();
			var menu = MakeNoticeMenu();
			Frames(2);

			var rows = Rows<NoticeInfoListItem>(menu.transform);
			Assert.Equal(new[] { "0", "1" }, rows.Select(r => r.name));
			Assert.Equal("サービス開始のお知らせ", Child<Text>(rows[0], "_titleText").text);
			Assert.Equal("2024/4/1", Child<Text>(rows[0], "_dateText").text);
			Assert.True(Child<Image>(rows[1], "_unreadIcon").gameObject.activeSelf);

			Assert.True(Host.Player.Tap("NoticeMenu/Scroll/Content/1"));
			Assert.StartsWith(MainSystem.WEBVIEW_URL + "news_002.html?", WebViewUrl());
			Assert.False(Child<Image>(rows[1], "_unreadIcon").gameObject.activeSelf);

			// The read mark is kept on the device: a new run reads it back and only notice 1 stays unread.
			EngineLoop.Reset();
			StartUntilScene("RootMenu");
			Assert.True(ModelManager.UserDataModel.IsNewsBrowsed(2));
			Assert.False(ModelManager.UserDataModel.IsNewsBrowsed(1));
		}

		[Fact]
		public void PresentsAreListedByPagesAndReceivedOneAndAll()
		{
			GoHome();
			int served = Server.Served.Count;
			var menu = MakePresentMenu();
			RunUntil(() => Presents(menu) == 10);
			Assert.Equal("ようこそ！", Child<Text>(Rows<PresentInfoListItem>(menu.transform)[0], "_titleText").text);

			// One present: 10 chips. The list now fits the screen, so its last row asks for the next page,
			// which starts one earlier now that one present is gone.
			int stones = ModelManager.UserDataModel.user_param.magic_stone;
			Tap(); Host.Player.Tap("PresentMenu/Scroll/Content/0");
			var detail = menu.GetComponentInChildren<PresentDetailDialog>(true);
			Assert.True(Opened(detail));
			Assert.Equal("チップ×10個", Child<Text>(detail, "RootDialog/Dialog/_presentText").text);
			Tap(); Host.Player.Tap("PresentMenu/_presentDetailDialog/RootDialog/Dialog/ButtonBox/Ok/ButtonOk");
			RunUntil(() => Presents(menu) == 11);
			Assert.True(Opened(menu.GetComponentInChildren<PresentResultDialog>(true)));
			Assert.Equal(new[] { "get-present-list", "get-present", "get-present-list" }, Calls(served).Where(c => c.StartsWith("get-present")));
			Assert.Equal(stones + 10, ModelManager.UserDataModel.user_param.magic_stone);
			Assert.Equal(Enumerable.Range(2, 11), ((UserDataModel.PresentParam[])GetField<object>(menu, "_presentData")).Select(x => x.present_id));
			Tap(); Host.Player.Tap("PresentMenu/_presentResultDialog/RootDialog/Dialog/ButtonBox/Ok/ButtonOk");

			// All the rest: the parts among them join the user's parts, the screws the user's materials; the list empties.
			int parts = ModelManager.UserDataModel.parts_params.Length;
			int material = ModelManager.UserDataModel.user_param.material01;
			Tap(); Host.Player.Tap("PresentMenu/_acceptButton");
			Tap(); Host.Player.Tap("PresentMenu/_presentAcceptAllDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
			RunUntil(() => ModelManager.UserDataModel.parts_params.Length == parts + 1 && ModelManager.UserDataModel.user_param.material01 == material + 100 + 9 * 10);
			Assert.Contains("get-present-all", Calls(served));
			Assert.Equal(0, ModelManager.UserDataModel.present_count);
			Assert.Empty(Rows<PresentInfoListItem>(menu.transform));
			Assert.True(((GameObject)GetField<object>(menu, "_noPresentsText")).activeSelf);
			Assert.True(Opened(menu.GetComponentInChildren<PresentResultDialog>(true)));
		}

		[Fact]
		public void APresentThatDoesNotFitTheSlotsIsRefusedAndKeptWithAWarning()
		{
			GoHome();
			// The player's parts fill the parts slots (the server's record of the player, which no API lowers).
			var users = (System.Collections.IDictionary)typeof(StandInServer.GameServer).GetField("users", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Server);
			var user = users[APIManager.Instance.Guid];
			((System.Text.Json.Nodes.JsonObject)user.GetType().GetField("P").GetValue(user))["parts_slot"] = ModelManager.UserDataModel.parts_params.Length;
			var menu = MakePresentMenu();
			RunUntil(() => Presents(menu) == 10);

			// One: the parts present (the third) is refused with the client's warning.
			Rows<PresentInfoListItem>(menu.transform)[2].OnClick();
			menu.GetComponentInChildren<PresentDetailDialog>(true).OnClick_ButtonOk();
			RunUntil(() => SystemDialogTitle() == "<color=#ef0000>CAUTION!</color>");

			// All: the rest are taken, the parts present stays listed and the warning opens.
			Tap(); menu.OnClick_AcceptButton();
			Tap(); menu.GetComponentInChildren<PresentAcceptAllDialog>(true).OnClick_ButtonYes();
			RunUntil(() => Opened(menu.GetComponentInChildren<PresentWarningDialog>(true)));
			Assert.Equal(new[] { 3 }, ((UserDataModel.PresentParam[])GetField<object>(menu, "_presentData")).Select(x => x.present_id));
		}

		[Fact]
		public void ASettingIsSavedAndReadBack()
		{
			GoHome();
			var setting = MakeSettingMenu();
			Frames(2);
			// The page opens on the volumes the sound uses, and leaves them so.
			Assert.Equal((1f, 1f, 1f), (setting.SliderBGM.value, setting.SliderEffect.value, setting.SliderVoice.value));
			Assert.Equal((1f, 1f, 1f), (SoundManager.MasterBGMVolume, SoundManager.MasterSEVolume, SoundManager.MasterVoiceVolume));
			setting.SliderBGM.value = 0.3f;
			setting.ChangedBGM();
			setting.ChangedPush(setting.Toggle.Find("Off").gameObject);
			// The volume is the music's master volume at once, and again at the next start (a new run starts from 1).
			Assert.Equal(0.3f, SoundManager.MasterBGMVolume);
			SoundManager.MasterBGMVolume = 1f;

			EngineLoop.Reset();
			PlayerPrefsReload();
			StartUntilScene("RootMenu");
			Assert.Equal(0.3f, SoundManager.MasterBGMVolume);
			setting = MakeSettingMenu();
			Frames(2);
			Assert.Equal(0.3f, setting.SliderBGM.value);
			SoundManager.MasterBGMVolume = 1f;
			Assert.Equal("<color=white>OFF</color>", setting.Toggle.Find("Off/OffText").GetComponent<Text>().text);
		}

		[Fact]
		public void APushSettingIsSavedAndReadBackAtTheNextStart()
		{
			GoHome();
			MakeSettingMenu();
			Assert.True(Host.Player.Tap("Option/Setting/Push/Ap/ButtonOn"));
			Assert.Equal(0, CommonManager.PushApVal);

			// A new run starts from the defaults and reads the setting back.
			CommonManager.PushApVal = 1;
			EngineLoop.Reset();
			StartUntilScene("RootMenu");
			Assert.Equal(0, CommonManager.PushApVal);
			Assert.Equal(1, CommonManager.PushNoticeVal);
			CommonManager.PushApVal = 1;
		}

		[Fact]
		public void TheOptionMenuOpensEachPage()
		{
			GoHome();
			// Settings: a tap on a slider sets the volume where the finger is; the switch turns push off; the push page switches news notices off and on.
			var setting = MakeSettingMenu();
			Assert.True(Host.Player.Tap("Option/Setting/SliderBGM"));
			Assert.Equal(0.5f, setting.SliderBGM.value);
			Assert.Equal(0.5f, PlayerPrefs.GetFloat("BGM_VOL"));
			Assert.True(Host.Player.Tap("Option/Setting/Toggle/Off"));
			Assert.Equal(0, PlayerPrefs.GetInt("PUSH"));
			Assert.True(Host.Player.Tap("Option/Setting/Push/Notice/ButtonOn"));
			Assert.Equal(0, CommonManager.PushNoticeVal);
			Assert.True(Host.Player.Tap("Option/Setting/Push/Notice/ButtonOff"));
			Assert.Equal(1, CommonManager.PushNoticeVal);

			// Back home, the option menu (still open) opens each other page as it names it; help and the terms are web pages.
			OptionPage<ProfileMenu>("ProfileButton");
			OptionPage<TermChangeMenu>("TermChangeButton");
			OptionPage<PaymentLogMenu>("PaymentLogButton");
			Assert.Equal("987654321", OptionPage<OptionSNS>("InviteButton").UserId);
			OptionPage<OptionPages>("HelpButton");
			RunUntil(() => WebViewUrl() != null && WebViewUrl().Contains("/help.html?"));
			Assert.True(Host.Player.Tap("Common/UI/CommonWebView/RootDialog/Dialog/ButtonClose"));
			OptionPage<OptionPages>("TermForUseButton");
			RunUntil(() => WebViewUrl() != null && WebViewUrl().Contains("/kiyaku.html?"));
			Assert.True(Host.Player.Tap("Common/UI/CommonWebView/RootDialog/Dialog/ButtonClose"));

			// The title: a tap on it starts again from Boot and comes home.
			Tap(); Assert.True(Host.Player.Tap("Common/UI/CommonHeader/BackButton"));
			RunUntil(() => SceneManager.GetActiveScene().name == "RootMenu" && !SceneChangeManager.SceneChanging);
			Press("Common/UI/CommonOption/_optionDialog/TitleButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "TitleMenu" && !SceneChangeManager.SceneChanging);
			SceneManager.History.Clear();
			Press("TitleMenu");
			RunUntil(() => SceneManager.GetActiveScene().name == "RootMenu" && !SceneChangeManager.SceneChanging);
			Assert.Equal(new[] { "empty", "Boot", "empty", "RootMenu" }, SceneManager.History);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void TheHelpWindowShowsADollOrAPart()
		{
			GoHome();
			var help = UIManager.Instance.HelpWindow;
			// An event's rewards (town → the events → the event): the 500 pt milestone's second item.
			Press("Common/UI/CommonFooter/Buttons/Home/Town");
			RunUntil(() => !SceneChangeManager.SceneChanging && Host.Player.Find("town_map/Icons/Icon3/TownItem(Clone)") != null);
			Press("town_map/Icons/Icon3/TownItem(Clone)");
			Press("town_map/EventQuestGeneralDialog/RootDialog/Dialog/TextBox/_QuestScrollRect/_Events/EventEPQuestItem(Clone)/button");
			RunUntil(() => !SceneChangeManager.SceneChanging && Host.Player.Find("EventReward/_RewardOBJ/_ScrollRect/_infiniteScroll/1/Icons/Icon1") != null);

			// バッテリーS: rarity 1, the first shape's icon; the close button closes it.
			Press("EventReward/_RewardOBJ/_ScrollRect/_infiniteScroll/1/Icons/Icon1");
			Assert.True(help.HelpWindowDialog.gameObject.activeSelf && help.Parts.activeSelf && !help.Doll.activeSelf && help.PartsRares[0].activeSelf);
			Assert.Equal("バッテリーS", help._PartsName.text);
			Assert.Same(SingletonMonoBehaviour<CommonManager>.Instance.m_cmn_partsicon_List[0], help._PartsImage.sprite);
			Press("Common/UI/HelpWindow/Dialog/ButtonClose");
			Assert.False(help.HelpWindowDialog.gameObject.activeSelf);

			// The exchange of クララ: rarity 1, type 3.
			Press("EventReward/_Tab2");
			Press("EventReward/_ExchangeOBJ/_ScrollRect2/_infiniteScroll2/1/Icons/Icon0");
			Assert.True(help.HelpWindowDialog.gameObject.activeSelf && help.Doll.activeSelf && !help.Parts.activeSelf && help.DollRares[0].activeSelf && !help.PartsRares[0].activeSelf);
			Assert.Equal("クララ", help._DollName.text);
			Assert.Same(help.types[3], help._DOLL_TYPE.sprite);
			Assert.Equal("  1100", help._HP.text);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AnUnderAgePlayerNeedsConsentAndIsRefusedOverTheMonthlyLimit()
		{
			GoHome();
			var dialog = OpenPurchase();
			Assert.Equal("0さい～15さい\n(1ヶ月5000円まで)", AgeText(dialog, 0));
			Assert.Equal("16歳～19歳\n(1ヶ月10000円まで)", AgeText(dialog, 1));
			Assert.Equal("20歳以上\n(上限無し)", AgeText(dialog, 2));

			// A limited tier asks for parental consent; without it nothing is listed.
			AgeButton(dialog, 0).onClick.Invoke();
			Assert.Equal("保護者の承認確認", Title(dialog));
			No(dialog);
			Assert.Equal("購入できません", Title(dialog));
			Assert.Empty(Rows<ItemPurchaseInfo>(dialog.transform));
			Ok(dialog);
			Assert.False(Opened(dialog));

			// With consent, 9800 yen is over the 5000 yen a month of under 16: the item is disabled and buying it is refused.
			Press("ShopPayStone/UI/RootShopTop/Stone");
			RunUntil(() => Title(dialog) == "年齢確認");
			Assert.True(Opened(dialog));
			AgeButton(dialog, 0).onClick.Invoke();
			Yes(dialog);
			var items = RunUntilRows(dialog);
			var expensive = items.First(i => i.itemData.price == 9800);
			Assert.False(expensive.GetComponent<Button>().interactable);
			Assert.True(items.First(i => i.itemData.price == 120).GetComponent<Button>().interactable);
			dialog.OnClickedItem(expensive.gameObject);
			dialog.OnClickedPurchaseButton();
			Frames(5);
			Assert.Equal("購入できません", Title(dialog));
			Assert.StartsWith("今月の課金できる上限を超えています", Text(dialog));
			Assert.Empty(Prime31.GoogleIAB.purchaseRequests.Skip(requests));
		}

		[Fact]
		public void BillingLeavesAPurchaseUnpaidAndAddsNoStones()
		{
			int served = GoHome();
			int stones = ModelManager.UserDataModel.user_param.magic_stone;
			var dialog = OpenPurchase();
			Assert.Contains("get-payment-shop-info", Calls(served));
			AgeButton(dialog, 2).onClick.Invoke();
			var items = RunUntilRows(dialog);
			Assert.All(items, i => Assert.True(i.GetComponent<Button>().interactable));
			Press(items.First(i => i.itemData.price == 120));
			Assert.Equal("チップ10個", Title(dialog));
			Press("Common/UI/DialogPurchase/RootDialog/Dialog/ButtonBox/Confirm/Purchase");
			RunUntil(() => SystemDialogTitle() == "購入キャンセル");
			Press("Common/SystemDialog/RootDialog/Dialog/ButtonBox/Warning/ButtonOk");
			Assert.False(Opened(UnityEngine.Object.FindObjectOfType<SystemDialog>()));

			Assert.Equal(new[] { "chip_010" }, Prime31.GoogleIAB.purchaseRequests.Skip(requests));
			Assert.DoesNotContain("payment", Calls(served));
			Assert.Equal(stones, ModelManager.UserDataModel.user_param.magic_stone);
		}

		[Fact]
		public void APurchaseOverTheChipCapIsRefusedBeforeBilling()
		{
			GoHome();
			var dialog = OpenPurchase();
			AgeButton(dialog, 2).onClick.Invoke();
			var items = RunUntilRows(dialog);
			// The cap is game config 102 (99999 chips); 10 more would pass it.
			ModelManager.UserDataModel.user_param.magic_stone = 99990;
			dialog.OnClickedItem(items.First(i => i.itemData.price == 120).gameObject);
			dialog.OnClickedPurchaseButton();
			Assert.Equal("購入できません", Title(dialog));
			Assert.StartsWith("所持上限を超えてしまうため", Text(dialog));
			Frames(5);
			Assert.Empty(Prime31.GoogleIAB.purchaseRequests.Skip(requests));
		}

		[Fact]
		public void StonesRecoverApAndExpandTheDollSlots()
		{
			GoHome();
			SpendAp(10000102);
			var pay = UIManager.Instance.dialogPayStone;
			int served = Server.Served.Count;
			int stones = ModelManager.UserDataModel.user_param.magic_stone;

			Press("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApRecoveryButton");
			Assert.Equal("AP回復", Title(pay));
			Assert.True(Opened(pay));
			Yes(pay);
			RunUntil(() => Title(pay) == "購入完了");
			Assert.Equal(new[] { "recovery-ap" }, Calls(served));
			Assert.Equal(P.max_ap, P.ap);
			Assert.Equal(stones - 5, P.magic_stone);
			Assert.Equal("AP:" + P.max_ap.ToString("D2") + "/" + P.max_ap.ToString("D2"), Find<Text>("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Ap").text);
			Ok(pay);
			Assert.False(Opened(pay));

			// Over the doll capacity the possession dialog offers the slot purchase.
			var over = UIManager.Instance.dialogPossesionOver;
			Assert.True(over.CheckPossesion(PossesionOverDialog.CheckType.Chara, P.doll_slot + 1));
			over.OnCharaPossession();
			Assert.Equal("ドール所持枠拡張", Title(pay));
			Assert.True(Opened(pay));
			Yes(pay);
			RunUntil(() => Title(pay) == "購入完了");
			Assert.Equal(new[] { "recovery-ap", "expand-slot" }, Calls(served));
			Assert.Equal(5, P.doll_slot_ex);
			Assert.Equal(stones - 15, P.magic_stone);
			Assert.False(over.CheckPossesion(PossesionOverDialog.CheckType.Chara, P.doll_slot + 1));
		}

		[Fact]
		public void StonesAreNotSpentOnFullApShortChipsOrSlotsAtTheCap()
		{
			GoHome();
			var pay = UIManager.Instance.dialogPayStone;
			int served = Server.Served.Count;

			// AP is full.
			Tap(); UIManager.Instance.commonHeader.OnClickRecoveryApButton();
			Assert.True(Opened(pay));
			Yes(pay);
			Assert.Equal("AP上限", Title(pay));
			Close(pay);
			Assert.False(Opened(pay));

			// 10 chips are needed for parts slots: with 9 the chip shop is offered instead.
			P.magic_stone = 9;
			pay.OpenPartsPossession();
			Assert.True(Opened(pay));
			Yes(pay);
			Assert.Equal("チップ不足", Title(pay));
			Ok(pay);
			RunUntil(() => Title(UIManager.Instance.dialogPurchase) == "年齢確認");

			// The bought doll slots are at the cap (game config 100).
			P.magic_stone = 50;
			P.doll_slot_ex = 200;
			pay.OpenCharaPossession();
			RunUntil(() => Title(pay) == "ドール所持枠拡張");
			Yes(pay);
			Assert.Equal("所持枠上限", Title(pay));

			Frames(30);
			Assert.DoesNotContain("recovery-ap", Calls(served));
			Assert.DoesNotContain("expand-slot", Calls(served));

			// The server refuses what the client let through (its AP is full): the system dialog shows its message and nothing is spent.
			P.doll_slot_ex = 0;
			P.ap = 1;
			Close(pay);
			Assert.False(Opened(pay));
			pay.OpenApRecover();
			Assert.True(Opened(pay));
			Yes(pay);
			RunUntil(() => Text(UnityEngine.Object.FindObjectOfType<SystemDialog>()) == "APは満タンです。");
			Assert.Equal(50, P.magic_stone);
			Assert.NotEqual("購入完了", Title(pay));
		}

		[Fact]
		public void ApCostsAreCheckedAgainstApAndItsMaximumAndApComesBackWithTime()
		{
			GoHome();
			SpendAp(10000102);
			var over = UIManager.Instance.dialogPossesionOver;
			int ap = P.ap;
			bool ran = false;

			// More than the maximum can never be paid; more than held offers the chip recovery; as much as held goes ahead.
			over.CheckApCostOver(P.max_ap + 1, "バトル", () => ran = true);
			Assert.Equal("バトルに参加できません", Title(over));
			Assert.True(Opened(over));
			Ok(over);
			Assert.False(Opened(over));
			over.CheckApCostOver(ap + 1, "バトル", () => ran = true);
			Assert.Equal("AP不足", Title(over));
			Assert.True(Opened(over));
			Yes(over);
			Assert.Equal("AP回復", Title(UIManager.Instance.dialogPayStone));
			Assert.False(ran);
			over.CheckApCostOver(ap, "バトル", () => ran = true);
			Assert.True(ran);

			// Ten minutes away (300 seconds an AP): the header adds two and counts down to the third.
			P.ap_time = DateTime.Now.AddSeconds(-610);
			Frames(90);
			Assert.Equal(ap + 2, P.ap);
			Assert.Equal("AP:" + (ap + 2).ToString("D2") + "/" + P.max_ap.ToString("D2"), Find<Text>("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Ap").text);
			Assert.Matches("^回復まで 04:[45][0-9]$", Find<Text>("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText/Recover").text);

			// Long enough for all of it: AP stops at the maximum and the countdown goes.
			P.ap_time = DateTime.Now.AddHours(-5);
			Frames(60);
			Assert.Equal(P.max_ap, P.ap);
			Assert.False(GameObject.Find("Common/UI/CommonHeader/Center/Infos/BackGround/UserStatus/ApText").transform.Find("Recover").gameObject.activeSelf);
		}

		[Fact]
		public void AGachaIsPlayedThroughTheCraneToTheResults()
		{
			GoHome();
			var gacha = OpenGacha();
			int stones = ModelManager.UserDataModel.user_param.magic_stone;
			int dolls = ModelManager.UserDataModel.doll_params.Length;
			int served = Server.Served.Count;

			// Ten dolls for 45 chips.
			var button = GachaButtonFor(1, 2);
			Assert.Equal("45", Child<Text>(button, "_textPrice").text);
			Assert.Equal("10回", Child<Text>(button, "_textNumber").text);
			Press(button);
			var confirm = gacha._gachaConfirmDialog;
			Assert.True(Opened(confirm));
			Press("Gacha/_gachaConfirmDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
			RunUntil(() => SceneManager.GetActiveScene().name == "GachaAnim");

			Assert.Equal("play-gacha", Calls(served).First());
			Assert.Equal(stones - 45, ModelManager.UserDataModel.user_param.magic_stone);
			var data = UnityEngine.Object.FindObjectOfType<PlayGachaResultData>();
			Assert.Equal(10, data.results.Length);
			for (int i = 0; i < 10; i++)
			{
				var mst = ModelManager.MasterDataModel.GetDoll(data.playGachaReponse.results[i].goods_id);
				Assert.Equal(1, data.results[i].Type);
				Assert.Equal(mst.rarity, data.results[i].Rarity);
				Assert.Equal(string.IsNullOrEmpty(mst.variation_name) ? mst.basic_name : mst.variation_name + " " + mst.basic_name, data.results[i].Name);
			}
			RunUntil(() => ModelManager.UserDataModel.doll_params.Length == dolls + 10);

			// The crane shows the doll stage the server's junk level picks (stone crane, doll props); one tap plays it, and its end goes on to the reveal.
			var anim = UnityEngine.Object.FindObjectOfType<GachaAnim>();
			Frames(2);
			Assert.Same(((Sprite[])GetField<object>(anim, "_gachaStageBgs"))[data.playGachaReponse.junk], ((Image)GetField<object>(anim, "_imageGachaStageFront")).sprite);
			Assert.Same(((Sprite[])GetField<object>(anim, "_craneImages"))[1], ((Image)GetField<object>(anim, "ImageCraneBody")).sprite);
			Assert.True(((GameObject[])GetField<object>(anim, "_dollItems"))[0].activeSelf);
			Assert.False(((GameObject[])GetField<object>(anim, "_partsItems"))[0].activeSelf);
			Press("GachaAnim/ScreenTouch");
			RunUntil(() => SceneManager.GetActiveScene().name == "GachaAnimResult");

			// Each tap reveals the next doll in a box of its rarity (blue up to 2, gold 3, rainbow 4); after the tenth the results screen follows.
			var result = UnityEngine.Object.FindObjectOfType<GachaAnimResult>();
			var boxes = (Sprite[])GetField<object>(result, "_boxes");
			Frames(2);
			for (int i = 0; i < 10; i++)
			{
				int rarity = data.results[i].Rarity;
				Assert.Equal(data.results[i].Name, ((Text)GetField<object>(result, "_name")).text);
				Assert.Same(boxes[rarity == 4 ? 2 : rarity == 3 ? 1 : 0], ((Image)GetField<object>(result, "_box")).sprite);
				Press("GachaAnimResult/ScreenTouch");
			}

			// The results screen lifts the loading screen and offers the draw buttons again; back goes home.
			RunUntil(() => SceneManager.GetActiveScene().name == "GachaResult");
			RunUntil(() => !SceneChangeManager.Instance.imageLoadingBg.gameObject.activeSelf && Rows<ItemGachaInfo>(UnityEngine.Object.FindObjectOfType<Gacha>()._infiniteScroll.transform).Count == 2);
			Assert.Equal("45", Child<Text>(GachaButtonFor(1, 2), "_textPrice").text);
			Press("Common/UI/CommonHeader/BackButton");
			RunUntil(() => SceneManager.GetActiveScene().name == "RootMenu");
		}

		[Fact]
		public void APartsGachaShowsThePartsStageAndParts()
		{
			GoHome();
			OpenGacha();
			int screws = ModelManager.UserDataModel.user_param.material01;

			Press(GachaButtonFor(2, 3));
			Press("Gacha/_gachaConfirmDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes");
			RunUntil(() => SceneManager.GetActiveScene().name == "GachaAnim");

			Assert.Equal(screws - 100, ModelManager.UserDataModel.user_param.material01);
			var data = UnityEngine.Object.FindObjectOfType<PlayGachaResultData>();
			var got = ModelManager.MasterDataModel.GetParts(data.playGachaReponse.results.Single().goods_id);
			Assert.Equal(2, data.results.Single().Type);
			Assert.Equal(got.name, data.results.Single().Name);
			Assert.NotNull(data.results.Single().Sprite);

			// Screws: the plain crane, the parts stage (the second three backgrounds) and the parts props.
			var anim = UnityEngine.Object.FindObjectOfType<GachaAnim>();
			Frames(2);
			Assert.Same(((Sprite[])GetField<object>(anim, "_gachaStageBgs"))[3 + data.playGachaReponse.junk], ((Image)GetField<object>(anim, "_imageGachaStageFront")).sprite);
			Assert.Same(((Sprite[])GetField<object>(anim, "_craneImages"))[0], ((Image)GetField<object>(anim, "ImageCraneBody")).sprite);
			Assert.False(((GameObject[])GetField<object>(anim, "_dollItems"))[0].activeSelf);
			Assert.True(((GameObject[])GetField<object>(anim, "_partsItems"))[0].activeSelf);

			// Skip goes straight to the results.
			Press("GachaAnim/ButtonSkip");
			RunUntil(() => SceneManager.GetActiveScene().name == "GachaResult");
		}

		[Fact]
		public void AGachaWithoutEnoughResourcesOrRoomIsNotPlayed()
		{
			GoHome();
			var gacha = OpenGacha();
			int served = Server.Served.Count;

			// Ten dolls cost 45 chips: 44 are not enough.
			P.magic_stone = 44;
			Tap(); GachaButtonFor(1, 2).OnClick();
			Assert.True(Opened(gacha._gachaLackOfResourceDialog));
			Assert.Equal("チップ不足", Title(gacha._gachaLackOfResourceDialog));
			Assert.False(Opened(gacha._gachaConfirmDialog));
			gacha._gachaLackOfResourceDialog.OnClick_ButtonOk();
			Assert.False(Opened(gacha._gachaLackOfResourceDialog));

			// Parts cost 100 screws: 99 are not enough.
			P.material01 = 99;
			Tap(); GachaButtonFor(2, 3).OnClick();
			Assert.True(Opened(gacha._gachaLackOfResourceDialog));
			Assert.Equal("ネジ不足", Title(gacha._gachaLackOfResourceDialog));
			gacha._gachaLackOfResourceDialog.OnClick_ButtonOk();
			Assert.False(Opened(gacha._gachaLackOfResourceDialog));

			// Ten more dolls than the slots hold: the possession dialog, not the confirmation.
			P.magic_stone = 45;
			P.doll_slot = ModelManager.UserDataModel.doll_params.Length + 9;
			Tap(); GachaButtonFor(1, 2).OnClick();
			Assert.True(Opened(UIManager.Instance.dialogPossesionOver));
			Assert.Equal("所持上限", Title(UIManager.Instance.dialogPossesionOver));
			Assert.False(Opened(gacha._gachaConfirmDialog));
			UIManager.Instance.dialogPossesionOver.ClosePossesionOver();
			Assert.False(Opened(UIManager.Instance.dialogPossesionOver));

			// Exactly the price and exactly the slots left are enough.
			P.doll_slot = ModelManager.UserDataModel.doll_params.Length + 10;
			Tap(); GachaButtonFor(1, 2).OnClick();
			Assert.True(Opened(gacha._gachaConfirmDialog));
			Frames(30);
			Assert.DoesNotContain("play-gacha", Calls(served));
		}

		// ---------------------------------------------------------------- the player, screens and taps

		static int requests;
		static UserDataModel.UserParam P { get { return ModelManager.UserDataModel.user_param; } }
		static readonly string[] HomeCalls = { "get-login-bonus", "get-doll-list", "get-parts-list", "get-news-list", "get-user-data", "get-event-banner" };

		/// <summary>A new player registers, then starts again and reaches home; returns the count of requests served before home.</summary>
		int GoHome()
		{
			Registered("テスト");
			int served = Server.Served.Count;
			StartUntilScene("RootMenu");
			// Home has settled: the scene change is over and the home talk has asked for its badges.
			RunUntil(() => !SceneChangeManager.SceneChanging && HomeCalls.All(Calls(served).Contains));
			Frames(30);
			requests = Prime31.GoogleIAB.purchaseRequests.Count;
			return served;
		}

		static List<string> Calls(int from) { lock (Server.Served) return Server.Served.Skip(from).ToList(); }

		/// <summary>Runs frames, giving the server time to answer.</summary>
		static void Frames(int n) { for (int i = 0; i < n; i++) { EngineLoop.Frame(); System.Threading.Thread.Sleep(1); } }

		/// <summary>Lets time pass as between two taps (the program ignores taps that come too close).</summary>
		static void Tap() { Frames(60); }

		/// <summary>The player's tap on an object, after the time between two taps.</summary>
		static void Press(string path) { Tap(); Assert.True(Host.Player.Tap(path), "nothing to tap at " + path); }

		static void Press(Component c) { Press(PathOf(c.transform)); }

		static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

		static T Find<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

		static T Child<T>(Component c, string path) where T : Component { return c.transform.Find(path).GetComponent<T>(); }

		static List<T> Rows<T>(Transform root) where T : Component
		{
			return root.GetComponentsInChildren<T>().Where(r => r.name != "RectItemBase").OrderBy(r => r.name).ToList();
		}

		/// <summary>Whether the dialog is open once its open or close animation has ended.</summary>
		static bool Opened(DialogBase d)
		{
			RunUntil(() => !d.IsExecuting);
			return d.IsOpen;
		}

		static string Title(DialogBase d) { return d.transform.Find("RootDialog/Dialog/TextBox/ImageTitle/TextTitle").GetComponent<Text>().text; }

		static void Yes(DialogBase d) { d.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonYes").GetComponent<Button>().onClick.Invoke(); }

		static void No(DialogBase d) { d.transform.Find("RootDialog/Dialog/ButtonBox/YesNo/ButtonNo").GetComponent<Button>().onClick.Invoke(); }

		static void Close(DialogBase d) { d.transform.Find("RootDialog/Dialog/ButtonClose").GetComponent<Button>().onClick.Invoke(); }

		static string Text(DialogBase d) { return d.transform.Find("RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text").GetComponent<Text>().text; }

		static int Presents(PresentMenu menu) { var a = (Array)GetField<object>(menu, "_presentData"); return a == null ? -1 : a.Length; }

		static void Ok(DialogBase d) { d.transform.Find("RootDialog/Dialog/ButtonBox/Ok/ButtonOk").GetComponent<Button>().onClick.Invoke(); }

		static string SystemDialogTitle() { return Title(UnityEngine.Object.FindObjectOfType<SystemDialog>()); }

		static string WebViewUrl()
		{
			var view = UnityEngine.Object.FindObjectsOfType<UniWebView>().LastOrDefault();
			return view == null ? null : view.url;
		}

		static void PlayerPrefsReload()
		{
			typeof(PlayerPrefs).GetMethod("Reload", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		}

		// ---- notices, presents, options: opened with the player's taps

		/// <summary>Taps as the player does (the common option's buttons, a page of its menu) and waits for the screen's script.</summary>
		static T OpenScreen<T>(params string[] taps) where T : Component
		{
			RunUntil(() => !SceneChangeManager.SceneChanging);
			foreach (var t in taps) { Tap(); Assert.True(Host.Player.Tap(t), t); }
			RunUntil(() => !SceneChangeManager.SceneChanging && UnityEngine.Object.FindObjectOfType<T>() != null);
			Frames(2);
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		/// <summary>Back home from an option page (the header's back button), then the option menu's button of another page.</summary>
		static T OptionPage<T>(string button) where T : Component
		{
			Tap(); Assert.True(Host.Player.Tap("Common/UI/CommonHeader/BackButton"));
			RunUntil(() => SceneManager.GetActiveScene().name == "RootMenu" && !SceneChangeManager.SceneChanging);
			return OpenScreen<T>("Common/UI/CommonOption/_optionDialog/" + button);
		}

		static NoticeMenu MakeNoticeMenu() { return OpenScreen<NoticeMenu>("Common/UI/CommonOption/NoticeButton"); }

		static PresentMenu MakePresentMenu() { return OpenScreen<PresentMenu>("Common/UI/CommonOption/PresentButton"); }

		static SettingMenu MakeSettingMenu() { return OpenScreen<SettingMenu>("Common/UI/CommonOption/OptionButton", "Common/UI/CommonOption/_optionDialog/SettingButton"); }

		// ---- purchase

		/// <summary>Goes from home to the shop with the footer, then to the screen of one of its buttons, as the player does.</summary>
		static void ToShop(string button, string scene)
		{
			Press("Common/UI/CommonFooter/Buttons/Home/Shop");
			RunUntil(() => SceneManager.GetActiveScene().name == "ShopTop" && !SceneChangeManager.SceneChanging);
			Press("ShopTop/UI/RootShop/ImageShop/ShopButtons/" + button);
			RunUntil(() => SceneManager.GetActiveScene().name == scene && !SceneChangeManager.SceneChanging);
		}

		/// <summary>Goes to the chip shop and taps its chips, as the player does, and waits for the age buttons.</summary>
		static PurchaseDialog OpenPurchase()
		{
			ToShop("ButtonShop", "ShopPayStone");
			var dialog = UIManager.Instance.dialogPurchase;
			Press("ShopPayStone/UI/RootShopTop/Stone");
			RunUntil(() => Title(dialog) == "年齢確認");
			Assert.True(Opened(dialog));
			return dialog;
		}

		static Button AgeButton(PurchaseDialog d, int i) { return d.transform.Find("RootDialog/Dialog/ButtonBox/Age/ButtonAge" + i).GetComponent<Button>(); }

		static string AgeText(PurchaseDialog d, int i) { return AgeButton(d, i).transform.Find("Text").GetComponent<Text>().text; }

		static List<ItemPurchaseInfo> RunUntilRows(PurchaseDialog d)
		{
			RunUntil(() => Rows<ItemPurchaseInfo>(d.transform).Count > 0);
			return Rows<ItemPurchaseInfo>(d.transform);
		}

		// ---- AP

		/// <summary>Spends AP on a stage (start-game), then reads the user data back as the program does after a race.</summary>
		static void SpendAp(int stageId)
		{
			bool started = false, read = false;
			ModelManager.SetCoroutine(APIManager.Instance.StartGame(stageId, 1, new List<int> { 1, 2, 3 }, r => started = true));
			RunUntil(() => started);
			ModelManager.SetCoroutine(APIManager.Instance.GetUserData(false, r => read = true));
			RunUntil(() => read);
			Assert.True(ModelManager.UserDataModel.user_param.ap < ModelManager.UserDataModel.user_param.max_ap);
		}

		// ---- gacha

		static Gacha OpenGacha()
		{
			ToShop("ButtonGacha", "Gacha");
			var gacha = UnityEngine.Object.FindObjectOfType<Gacha>();
			RunUntil(() => Rows<ItemGachaInfo>(gacha._infiniteScroll.transform).Count == 2 && gacha._gachaList.GetComponent<CanvasGroup>().interactable);
			return gacha;
		}

		static GachaButton GachaButtonFor(int gachaId, int categoryId)
		{
			foreach (var row in Rows<ItemGachaInfo>(UnityEngine.Object.FindObjectOfType<Gacha>()._infiniteScroll.transform))
				foreach (var b in row.GetComponentsInChildren<GachaButton>())
				{
					var g = (MasterDataModel.MstGachaData)GetField<object>(b, "_gachaData");
					var c = (MasterDataModel.GachaCategory)GetField<object>(b, "_gachaCategory");
					if (g != null && c != null && g.gacha_id == gachaId && c.category_id == categoryId) return b;
				}
			throw new InvalidOperationException("no button for gacha " + gachaId + " category " + categoryId);
		}
	}
}
