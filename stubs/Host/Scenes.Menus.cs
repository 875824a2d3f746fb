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
				{ "RootMenu", Join("CommonLoader:CommonLoader", "RootMenu:RootMenu",
					// The home's own buttons to other screens.
					new[] { "DollList", "PartsList", "Gacha", "Encyclopedia" }.Select(s => "RootMenu/UI/Buttons/" + s + ":Button(onClick=/RootMenu>OnclickButtonChangeScene'" + s + "')").ToArray(),
					"CharaHolder/Left/CharaLeft", "CharaHolder/Center/CharaCenter", "CharaHolder/Right/CharaRight",
					"CharaHolder/Left/CameraCharaLeft:Camera", "CharaHolder/Center/CameraCharaCenter:Camera", "CharaHolder/Right/CameraCharaRight:Camera",
					"AdvMessage:AdvMessage", "AdvMessage/FieldText/NextCursor/CursorImage:RawImage", "AdvMessage/FieldText/FieldName/TextName:Text",
					"AdvMessage/FieldText/TextMessage:Text", "AdvMessage/ButtonAllwindow:Button", "AdvMessage/TextNameBG:Image", "AdvMessage/TextMessageBG:Image",
					"AdvBackGround/BackGroundImage:Image", "BgCamera:Camera", "CharaTextureCamera:Camera",
					// The banner carousel runs sideways; the index icon is a template whose light starts off.
					"EventBanner:EventBannerList", "EventBanner/IndexParent", "EventBanner/_IndexBase!", "EventBanner/_IndexBase/ImageOn!", "EventBanner/_IndexBase/ImageOff",
					"EventBanner/ScrollView/Content:InfiniteScroll(direction=Horizontal)", "EventBanner/ScrollView/Content/RectItemBase:ItemEventBanner,Image,Button",
					"Communication:Communication", "Communication/Canvas/DialogBackGround",
					"Communication/_loginBonusDialog:LoginBonusDialog(_icon=RootDialog/Dialog/_icon;_numberText=RootDialog/Dialog/_numberText)", "Communication/_loginBonusDialog/{dialog}",
					Icon("Communication/_loginBonusDialog/RootDialog/Dialog/_icon"), "Communication/_loginBonusDialog/RootDialog/Dialog/_numberText:Text",
					OkDialog("Communication/_loginBonusDialog", "OnClick_ButtonOk", "OnClick_ButtonOk"),
					"Communication/AdvCharaTextures/Textures/Left/ImageLeft:RawImage", "Communication/AdvCharaTextures/Textures/Center/ImageCenter:RawImage",
					"Communication/AdvCharaTextures/Textures/Right/ImageRight:RawImage") },
				{ "common", Join(
					// Beside the option button, the notice and present buttons with their badges; the option menu opens below them.
					"Common/UI/CommonOption:OptionManager(_messageBadge=NoticeButton/Badge;_presentBadge=PresentButton/Badge;_optionDialog=_optionDialog)",
					"Common/UI/CommonOption/OptionButton:Button(onClick=/Common/UI/CommonOption>OpenDialog),OnClickSound",
					"Common/UI/CommonOption/NoticeButton:Button,OnClickSceneChange(sceneName=NoticeMenu),OnClickSound", "Common/UI/CommonOption/NoticeButton/Badge",
					"Common/UI/CommonOption/PresentButton:Button,OnClickSceneChange(sceneName=PresentMenu),OnClickSound", "Common/UI/CommonOption/PresentButton/Badge",
					"Common/UI/CommonOption/_optionDialog!:OptionMenu", "Common/UI/CommonOption/_optionDialog/CloseButton:Button(onClick=/Common/UI/CommonOption>CloseDialog),OnClickSound",
					new[] { "Setting", "Profile", "TermChange", "PaymentLog", "Help", "Invite", "TermForUse", "Contact", "Credit", "Title" }.Select(b => "Common/UI/CommonOption/_optionDialog/" + b + "Button:Button,OnClickSound").ToArray(),
					// The help window: rarity marks of dolls and parts (1 to 4), type icons by doll type, the parameters.
					"Common/UI/HelpWindow:HelpWindow(HelpWindowDialog=Dialog;Doll=Dialog/Doll;Parts=Dialog/Parts;_DollName=Dialog/Doll/Name;_DOLL_TYPE=Dialog/Doll/Type;"
						+ "_PartsName=Dialog/Parts/Name;_PartsDesc=Dialog/Parts/Desc;_PartsImage=Dialog/Parts/Image;_PARTS_CATEGORY=Dialog/Parts/Category;"
						+ "DollRares=" + string.Join("+", Enumerable.Range(1, 4).Select(i => "Dialog/Doll/Rare" + i)) + ";PartsRares=" + string.Join("+", Enumerable.Range(1, 4).Select(i => "Dialog/Parts/Rare" + i))
						+ ";types=blank+blank+blank+blank;" + string.Join(";", new[] { "HP", "AB", "SP", "AT", "SH", "DF" }.Select(p => "_" + p + "=Dialog/Params/" + p)) + ")",
					"Common/UI/HelpWindow/Dialog!", "Common/UI/HelpWindow/Dialog/ButtonClose:Button(onClick=/Common/UI/HelpWindow>OnClickClose)",
					new[] { "Doll/Name", "Parts/Name", "Parts/Desc", "Parts/Category", "Params/HP", "Params/AB", "Params/SP", "Params/AT", "Params/SH", "Params/DF" }.Select(t => "Common/UI/HelpWindow/Dialog/" + t + ":Text").ToArray(),
					"Common/UI/HelpWindow/Dialog/Doll/Type:Image", "Common/UI/HelpWindow/Dialog/Parts/Image:Image",
					Enumerable.Range(1, 4).SelectMany(i => new[] { "Common/UI/HelpWindow/Dialog/Doll/Rare" + i, "Common/UI/HelpWindow/Dialog/Parts/Rare" + i }).ToArray(),
					"Common/CommonManager:CommonManager(m_cmn_partsicon_List=blank+blank+blank+blank)",
					// A web page (a notice, help, the terms) closes with the web view's close button.
					"Common/UI/CommonWebView/RootDialog/Dialog/ButtonClose:Button(onClick=/Common/UI/CommonWebView>WebViewClose)") },
				{ "Option", Join("CommonLoader:CommonLoader",
					"Option:OptionPages(_pages=Setting+Profile+TermChange+PaymentLog+Help+Invite+TermForUse+Contact+Credit)",
					"Option/Profile!:ProfileMenu", "Option/TermChange!:TermChangeMenu", "Option/PaymentLog!:PaymentLogMenu", "Option/Help!", "Option/TermForUse!", "Option/Contact!", "Option/Credit!",
					new[] { "Setting", "Profile", "TermChange", "PaymentLog" }.Select(p => "Option/" + p + "/CloseButton:Button(onClick=/Option/" + p + ">Close)").ToArray(),
					// Settings: three volume sliders, the push switch, and the push notices (news, AP recovery).
					"Option/Setting!:SettingMenu",
					new[] { "BGM", "Effect", "Voice" }.SelectMany(s => new[] { "Option/Setting/Slider" + s + ":Slider(m_HandleRect=HandleSlideArea/Handle;onValueChanged=/Option/Setting>Changed" + s + ")", "Option/Setting/Slider" + s + "/HandleSlideArea/Handle" }).ToArray(),
					new[] { "On", "Off" }.SelectMany(s => new[] { "Option/Setting/Toggle/" + s + ":Image,Button(onClick=/Option/Setting>ChangedPush'/Option/Setting/Toggle/" + s + "')", "Option/Setting/Toggle/" + s + "/" + s + "Text:Text" }).ToArray(),
					"Option/Setting/Push:PushMenu(RectTransNotice=Notice;RectTransAp=Ap)",
					new[] { "Notice>ChangedNoticeVal", "Ap>ChangedAp" }.SelectMany(s => new[] { "On", "Off" }.Select(b => "Option/Setting/Push/" + s.Split('>')[0] + "/Button" + b + ":Button(onClick=/Option/Setting/Push>" + s.Split('>')[1] + ")")).ToArray(),
					// Invitation: the user's id and invitation count, posts, and the inviter's number entered in a dialog.
					"Option/Invite!:OptionSNS(inputField=DialogInviteInput/inputField)", "Option/Invite/snsPost:SNSPost",
					"Option/Invite/Twitter:Button(onClick=/Option/Invite>OnClickSNSTwitter)", "Option/Invite/Line:Button(onClick=/Option/Invite>OnClickSNSLine)",
					"Option/Invite/InviteInput:Button(onClick=/Option/Invite>OnClickInviteInput)", "Option/Invite/Back:Button(onClick=/Option/Invite>OnClickBack)",
					"Option/Invite/DialogInviteInput/inputField:InputField(m_TextComponent=Text)", "Option/Invite/DialogInviteInput/inputField/Text:Text(font=blank)",
					"Option/Invite/DialogBackGround!", "Option/Invite/DialogError!",
					"Option/Invite/DialogInviteInput/Ok:Button(onClick=/Option/Invite>OnClickInviteInputComplete)", "Option/Invite/DialogError/Ok:Button(onClick=/Option/Invite>CloseDialog)") },
				{ "NoticeMenu", new[] { "CommonLoader:CommonLoader", "NoticeMenu:NoticeMenu(_infiniteScroll=Scroll/Content;_scrollBar=Scroll/Scrollbar)", "NoticeMenu/Scroll/Scrollbar",
					"NoticeMenu/Scroll/Content:InfiniteScroll",
					"NoticeMenu/Scroll/Content/RectItemBase:NoticeInfoListItem(_iconSprites=blank+blank+blank),Button(onClick=/NoticeMenu/Scroll/Content/RectItemBase>OnClick)" } },
				{ "PresentMenu", Join("CommonLoader:CommonLoader", "PresentMenu:PresentMenu(_infiniteScroll=Scroll/Content;_scrollBar=Scroll/Scrollbar)", "PresentMenu/Scroll/Scrollbar",
					"PresentMenu/Scroll/Content:InfiniteScroll",
					"PresentMenu/Scroll/Content/RectItemBase:PresentInfoListItem(_icons=blank+blank+blank+blank),Button(onClick=/PresentMenu/Scroll/Content/RectItemBase>OnClick)",
					"PresentMenu/_acceptButton:Button(onClick=/PresentMenu>OnClick_AcceptButton)", "PresentMenu/_noPresentsText:Text(text=プレゼントはありません)",
					// The present's details, with its icon, and OK to receive it.
					"PresentMenu/_presentDetailDialog:PresentDetailDialog(_presentIcon=RootDialog/Dialog/_presentIcon;_textDate=RootDialog/Dialog/_textDate;_textTitle=RootDialog/Dialog/_textTitle;"
						+ "_textMessage=RootDialog/Dialog/_textMessage;_presentText=RootDialog/Dialog/_presentText)", "PresentMenu/_presentDetailDialog/{dialog}",
					new[] { "_textDate", "_textTitle", "_textMessage", "_presentText" }.Select(t => "PresentMenu/_presentDetailDialog/RootDialog/Dialog/" + t + ":Text").ToArray(),
					Icon("PresentMenu/_presentDetailDialog/RootDialog/Dialog/_presentIcon"), OkDialog("PresentMenu/_presentDetailDialog", "OnClick_ButtonOk", "OnClick_ButtonClose"),
					"PresentMenu/_presentAcceptAllDialog:PresentAcceptAllDialog", "PresentMenu/_presentAcceptAllDialog/{dialog}", "PresentMenu/_presentAcceptAllDialog/RootDialog/Dialog/ButtonBox/Ok!",
					"PresentMenu/_presentAcceptAllDialog/RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text:Text(text=プレゼントをすべて受け取りますか？)",
					"PresentMenu/_presentAcceptAllDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonYes:Button(onClick=/PresentMenu/_presentAcceptAllDialog>OnClick_ButtonYes)",
					"PresentMenu/_presentAcceptAllDialog/RootDialog/Dialog/ButtonBox/YesNo/ButtonNo:Button(onClick=/PresentMenu/_presentAcceptAllDialog>OnClick_ButtonNo)",
					"PresentMenu/_presentAcceptAllDialog/RootDialog/Dialog/ButtonClose:Button(onClick=/PresentMenu/_presentAcceptAllDialog>OnClick_ButtonClose)",
					"PresentMenu/_presentResultDialog:PresentResultDialog", "PresentMenu/_presentResultDialog/{dialog}", OkDialog("PresentMenu/_presentResultDialog", "OnClick_ButtonClose", "OnClick_ButtonClose"),
					"PresentMenu/_presentResultDialog/RootDialog/Dialog/TextBox/TextScrollView/Viewport/Text:Text(text=プレゼントを受け取りました。)",
					"PresentMenu/_presentWarningDialog:PresentWarningDialog", "PresentMenu/_presentWarningDialog/{dialog}", OkDialog("PresentMenu/_presentWarningDialog", "OnClick_ButtonOk", "OnClick_ButtonOk")) },
			};
		}

		/// <summary>A reward icon: its frame and image, the rarity frames and the fixed icons (chips, materials, money, tickets, EXP, EP).</summary>
		static string[] Icon(string path)
		{
			return new[] { path + ":CharaPartsIcon(_frames=blank+blank+blank+blank;_icons=" + string.Join("+", Enumerable.Repeat("blank", 11)) + "),Button", path + "/_frame:Image", path + "/_image:Image" };
		}

		/// <summary>A dialog with only its OK button (the yes/no box hidden), OK and close calling the dialog's methods.</summary>
		static string[] OkDialog(string path, string ok, string close)
		{
			return new[] { path + "/RootDialog/Dialog/ButtonBox/YesNo!", path + "/RootDialog/Dialog/ButtonBox/Ok/ButtonOk:Button(onClick=/" + path + ">" + ok + ")",
				path + "/RootDialog/Dialog/ButtonClose:Button(onClick=/" + path + ">" + close + ")" };
		}
	}
}
