/*
 * Runs the in-app stone purchase flow inside the dialog inherited from GeneralDialog. OpenPurchase
 * starts ShowAgeCheck, which waits for the payment list request and then labels three age buttons
 * from payment_list_param.pay_limits. Tiers that have a monthly limit go through the
 * guardian-consent prompt in ShowMinorWarning before ShowItemList builds the product list.
 * Clicking a product opens ShowPurchaseConfirm, and the confirm button runs
 * OnClickedPurchaseButton. That method checks store support, the stone holding cap and the monthly
 * charge cap before passing the item and chosen tier id to PurchaseManager. _exclusiveFlag blocks
 * repeat taps until paymentCallBack reports the result.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using static MasterDataModel;

public class PurchaseDialog : GeneralDialog
{
	// ----------------------------------------------
	// serialize variables
	[SerializeField] GameObject _purchaseItemListPrefab;
	[SerializeField] GameObject _purchaseConfirmPrefab;

	// ----------------------------------------------
	// private variables
	GameObject _rootItemList;
	GameObject _rootConfirm;
	Button _buttonConfirm;
	// 購入する時点でのmonthly_charge
	public int _limitCharge;
	/// <summary>
	/// Id of the chosen pay_limits tier, passed to PurchaseManager.StartPurchase together with the
	/// item.
	/// </summary>
	int _ageCheckID;
	PayItem _itemData;
	/// <summary>
	/// Both arrays hold exactly three slots, so ShowAgeCheck reads pay_limits[0] to pay_limits[2]
	/// and requires at least three tiers in the payment list.
	/// </summary>
	Text[] _buttonAgeText = new Text[3];
	Button[] _buttonAge = new Button[3];
	GameObject _buttonNotation;
	GameObject _buttonSettlement;
	GameObject _buttonCampaign;

	public int limitCharge
	{
		get { return _limitCharge; }
	}

	// -----------------------------------------------
	// private functions

	// Use this for initialization
	void Start ()
	{
		SetHeaderMove(false);
	}
	
	/// <summary>
	/// 購入できる石アイテムを表示する( タップから)
	/// </summary>	
	public void OpenPurchase()
	{

		if(!EventSystemUtil.CheckTapAvailable())
			return;

		// 購入確認パネル消去（キャンセルボタン経由から呼び出された場合）
		Transform panelConfirm = _dialog.transform.FindChild("PurchaseConfirmPanel");
		if( panelConfirm != null )
			Destroy( panelConfirm.gameObject );

		StartCoroutine( ShowAgeCheck() );
	}

	/// <summary>
	/// 指定した石アイテムを購入する
	/// </summary>	
	public void OpenBuyItem()
	{

	}

	/// <summary>
	/// 年齢確認を開く
	/// </summary>	
	IEnumerator ShowAgeCheck()
	{
		HideAllButton();
		// This is the only place _buttonConfirm is looked up. ShowPurchaseConfirm,
		// ClosePurchaseConfirm and ShowSupportError dereference it, so the age check must run
		// first.
		_buttonConfirm = _dialog.transform.FindChild("ButtonBox/Confirm/Purchase").GetComponent<Button>();
		// Runs once the payment list request answers. It reads tiers from
		// ModelManager.MasterDataModel.payment_list_param, not from res.
		Action<MstPaymentList> callback = ( res ) =>
		{
			for(int i = 0; i < _buttonAge.Length; ++i)
			{
				_buttonAge[i] = _dialog.transform.FindChild("ButtonBox/Age/ButtonAge"+i).GetComponent<Button>();
				// Clearing listeners first stops handlers from earlier openings piling up, because
				// every listener below is re-added each time the age check is shown.
				_buttonAge[i].onClick.RemoveAllListeners();
				_buttonAgeText[i] = _buttonAge[i].transform.FindChild("Text").GetComponent<Text>();
				_buttonAgeText[i] = _buttonAge[i].transform.FindChild("Text").GetComponent<Text>();
				_buttonAgeText[i] = _buttonAge[i].transform.FindChild("Text").GetComponent<Text>();
				// A tier whose monthly_limit is 0 or less gets only the no-limit label and no
				// consent prompt.
				if(ModelManager.MasterDataModel.payment_list_param.pay_limits[i].monthly_limit <= 0)
				{
					_buttonAgeText[i].text = "20歳以上\n(上限無し)";
				}
				else
				{
					// Listeners run in the order they were added, so ShowMinorWarning fires before
					// the tier listener that records _ageCheckID and _limitCharge.
					_buttonAge[i].onClick.AddListener(()=> 
					{ 
						// 未成年かどうかボタン設置
						ShowMinorWarning();
					});

					// The first tier starts at 0, and each later tier starts at the previous
					// tier's age. With ages 16 and 20, button 0 reads up to 15 and button 1 reads
					// 16 to 19.
					if( i == 0 )
						_buttonAgeText[i].text = "0さい～" + (ModelManager.MasterDataModel.payment_list_param.pay_limits[i].age-1) + "さい";
					else
						_buttonAgeText[i].text = ModelManager.MasterDataModel.payment_list_param.pay_limits[i-1].age.ToString() + "歳～" + (ModelManager.MasterDataModel.payment_list_param.pay_limits[i].age-1) + "歳";
					_buttonAgeText[i].text += "\n(1ヶ月" + ModelManager.MasterDataModel.payment_list_param.pay_limits[i].monthly_limit.ToString() + "円まで)";
				}
			}

			_buttonAge[0].onClick.AddListener(() =>
			{
				_ageCheckID = ModelManager.MasterDataModel.payment_list_param.pay_limits[0].id;
				_limitCharge = ModelManager.MasterDataModel.payment_list_param.pay_limits[0].monthly_limit;
				SoundManager.PlaySE(SeNo.se001);
			});

			_buttonAge[1].onClick.AddListener(() =>
			{
				_ageCheckID = ModelManager.MasterDataModel.payment_list_param.pay_limits[1].id;
				_limitCharge = ModelManager.MasterDataModel.payment_list_param.pay_limits[1].monthly_limit;
				SoundManager.PlaySE(SeNo.se001);
			});

			_buttonAge[2].onClick.AddListener(() =>
			{
				_ageCheckID = ModelManager.MasterDataModel.payment_list_param.pay_limits[2].id;
				_limitCharge = ModelManager.MasterDataModel.payment_list_param.pay_limits[2].monthly_limit;
				SoundManager.PlaySE(SeNo.se001);

				// Only the third button opens the item list directly. The other buttons reach it
				// through the consent prompt.
				StartCoroutine(ShowItemList());
			});

			// The parent is the age button container. It is shown here and hidden by every other
			// panel that calls HideAllButton.
			_buttonAge[0].transform.parent.gameObject.SetActive(true);
			Set( "年齢確認", "あなたの年齢を教えて下さい。\n年齢により購入できる金額の上限が決まっています。", string.Empty, string.Empty, 
			() => {}, () =>{}, 
			() => 
			{
				CloseItemList();
			} );
			Open(false);
			_dialog.SetActive(true);
		};
		// Yields until the wrapped request coroutine finishes. The dialog is not opened until the
		// callback runs.
		yield return ModelManager.SetCoroutine( APIManager.Instance.GetPaymentList(Defs.PurchaseShopProductType.STONE, callback));

	}

	/// <summary>
	/// 未成年警告を表示
	/// </summary>	
	void ShowMinorWarning()
	{
		HideAllButton();
		_buttonAge[0].transform.parent.gameObject.SetActive(false);

		// The message appends the current monthly_charge so the user sees how much has been spent
		// this month.
		Set( "保護者の承認確認", "かいものをするには\u3000おとうさん、おかあさんなど、\n保護者（ほごしゃ）からの おゆるしが ひつようです。\n\n<color=#FF0000FF>かいものの おゆるしを もらいましたか？</color>\n\n今月の課金額 ： " + ModelManager.MasterDataModel.payment_list_param.monthly_charge.ToString() + "円",
			"おゆるしをもらった", "おゆるしをもらっていない",
			()=> 
			{ 
				HideAllButton();
				StartCoroutine(ShowItemList());
				
			},
			() => 
			{
				// 未成年の警告
				ShowMinorError();
			},
			() =>  
			{
				CloseItemList();
			} );
		ShowYesNoButton();
	}

	/// <summary>
	/// たしかめパネルを表示
	/// </summary>	
	void ShowMinorError()
	{
		HideAllButton();
		_buttonAge[0].transform.parent.gameObject.SetActive(false);
		Set( "購入できません", "おとうさん、おかあさんなど、保護者（ほごしゃ）からの\nおゆるしを\u3000もらってから\u3000かいものしましょう。", "OK", string.Empty,
			()=> { Close(); },
			()=>
			{
				StartCoroutine(ShowItemList());
			},
			() =>
			{
				CloseItemList();
			});
		ShowOkButton();
	}

	/// <summary>
	/// 購入確認パネルを表示
	/// </summary>	
	void ShowPurchaseConfirm()
	{
		HideAllButton();
		_buttonAge[0].transform.parent.gameObject.SetActive(false);
		Set( _itemData.name ,string.Empty, string.Empty, string.Empty,
			() => { }, () => { }, () => { ClosePurchaseConfirm(); } );

		// 額面出す
		_rootConfirm = Instantiate(_purchaseConfirmPrefab);
		_rootConfirm.transform.SetParent(_dialog.transform);
		_rootConfirm.transform.localPosition = new Vector3(0,0,0);
		_rootConfirm.transform.localScale = Vector3.one;
		_rootConfirm.name = _purchaseConfirmPrefab.name;

		// Sums goods_num across every goods entry. For example, entries of 100 and 20 show as 120
		// chips on the confirm panel.
		int sum = 0;
		// 額面を全部足す処理
		foreach(var item in _itemData.goods)
		{
			sum += item.goods_num;
		}

		_rootConfirm.GetComponent<PurchaseConfirmPanel>().SetItem( Defs.ProductType.STONE_CHARGED, "チップ", sum );
		_rootConfirm.GetComponent<PurchaseConfirmPanel>().SetPrice( Defs.PayType.REALMONEY, _itemData.price );

		// Shows the confirm button box and hides the list, so the next tap lands on
		// OnClickedPurchaseButton or on the close action that calls ClosePurchaseConfirm.
		_buttonConfirm.transform.parent.gameObject.SetActive(true);
		_rootItemList.SetActive(false);
		_dialog.SetActive(true);
	}


	/// <summary>
	/// True while a purchase is in flight or a close is running. StartPurchase leaves it set until
	/// paymentCallBack clears it, so ClosePurchaseConfirm does nothing during a pending payment.
	/// </summary>
	bool _exclusiveFlag;
	public void ClosePurchaseConfirm()
	{
		if(_exclusiveFlag)
			return;

		_exclusiveFlag = true;
		Destroy(_rootConfirm);
		_buttonConfirm.transform.parent.gameObject.SetActive(false);
		_dialog.SetActive(false);
		// The list is re-activated before SetAllItemInfo, because GetComponentsInChildren skips
		// inactive objects by default.
		_rootItemList.SetActive(true);
		SetAllItemInfo();

		_exclusiveFlag = false;
	}

	/// <summary>
	/// 所持可能数を超えている場合、エラー表示
	/// </summary>	
	void ShowLimitNumError()
	{
		HideAllButton();
		_buttonAge[0].transform.parent.gameObject.SetActive(false);

		Set("購入できません", "所持上限を超えてしまうため、\nこれ以上購入する事ができません",
			"OK", string.Empty,
			()=>
			{
				// Both OK and the third action just restore the item list, keeping the confirm
				// panel if one exists.
				_rootItemList.SetActive(true);
				_dialog.SetActive(false);
			},
			()=>{},
			()=>
			{
				_rootItemList.SetActive(true);
				_dialog.SetActive(false);
			});
		ShowOkButton();

		_rootItemList.SetActive(false);
		_dialog.SetActive(true);
	}

	/// <summary>
	/// 月の課金限度を超えている場合、エラー表示
	/// </summary>	
	void ShowLimitChargeError()
	{
		HideAllButton();
		_buttonAge[0].transform.parent.gameObject.SetActive(false);

		// The message shows the monthly total, then the limit and the price-plus-monthly-total
		// that OnClickedPurchaseButton compared.
		Set("購入できません", "今月の課金できる上限を超えています\n\n今月の課金額 ： " + ModelManager.MasterDataModel.payment_list_param.monthly_charge.ToString() + "円" + limitCharge + " > " + _itemData.price + " + " + ModelManager.MasterDataModel.payment_list_param.monthly_charge,
			"OK", string.Empty,
			()=>
			{
				_rootItemList.SetActive(true);
				_dialog.SetActive(false);
			},
			()=>{},
			()=>
			{
				_rootItemList.SetActive(true);
				_dialog.SetActive(false);
			});
		ShowOkButton();

		_rootItemList.SetActive(false);
		_dialog.SetActive(true);
	}

	/// <summary>
	/// 決済サポートしてない場合、エラー表示
	/// </summary>	
	void ShowSupportError()
	{
		//Androidの場合はGooglePlayログインに依存
		string str = string.Empty;
		str = "この端末はGoogle Playにログインしていません。\nGoogle Playにログインして、再度お試しください";

		HideAllButton();
		Set("購入できません", str,
			"OK", string.Empty,
			()=>
			{
				ClosePurchaseConfirm();
			},
			()=>{},
			()=>
			{
				ClosePurchaseConfirm();
			});
		ShowOkButton();

		// The confirm panel is destroyed here. Both button actions then go through
		// ClosePurchaseConfirm to bring the item list back.
		Destroy(_rootConfirm);
		_buttonConfirm.transform.parent.gameObject.SetActive(false);
		_rootItemList.SetActive(false);
		_dialog.SetActive(true);
	}

	/// <summary>
	/// 商品リストを表示
	/// </summary>	
	IEnumerator ShowItemList()
	{
		// 購入画面を隠す
		_dialog.SetActive(false);

		// 購入画面を表示
		_rootItemList = Instantiate(_purchaseItemListPrefab);
		// Parented to this component's transform rather than _dialog, so the list stays visible
		// while _dialog is hidden and SetAllItemInfo can find its items.
		_rootItemList.transform.SetParent(transform);
		_rootItemList.transform.localPosition = new Vector3(2000,0,0);
		_rootItemList.transform.localScale = Vector3.one;
		_rootItemList.name = _purchaseItemListPrefab.name;

		// ボタンに登録
		string RootItemList = "DialogItemList/RootDialog/Dialog/List/";
		_rootItemList.transform.FindChild(RootItemList+"ButtonClose").gameObject.GetComponent<Button>().onClick.AddListener(CloseItemList);

		// アイテムリストの生成
		InfiniteScroll infiniteScroll = _rootItemList.transform.FindChild(RootItemList+"InfinitScrollHorizontal/ScrollMask/Scroll Content").gameObject.GetComponent<InfiniteScroll>();
		// With no pay_items, the scroll creates no items, hides the scrollbar and shows the
		// no-purchase message. Either object may be absent from the prefab, hence the null checks.
		if(ModelManager.MasterDataModel.payment_list_param.pay_items.Length <= 0)
		{
			infiniteScroll.m_instantateItemCount = 0;

			Transform scrollbar = _rootItemList.transform.FindChild(RootItemList+"InfinitScrollHorizontal/Scrollbar");
			if (scrollbar != null)
			{
				scrollbar.gameObject.SetActive(false);
			}

			Transform noPurchaseMessage = _rootItemList.transform.FindChild(RootItemList+"NoPurchaseMessage");
			if (noPurchaseMessage != null)
			{
				noPurchaseMessage.gameObject.SetActive(true);
			}
		}
		else
		{
			Transform scrollbar = _rootItemList.transform.FindChild(RootItemList+"InfinitScrollHorizontal/Scrollbar");
			if (scrollbar != null)
			{
				scrollbar.gameObject.SetActive(true);
			}

			Transform noPurchaseMessage = _rootItemList.transform.FindChild(RootItemList+"NoPurchaseMessage");
			if (noPurchaseMessage != null)
			{
				noPurchaseMessage.gameObject.SetActive(false);
			}
		}

		// Called in both branches, with 0 when the list is empty.
		infiniteScroll.InitItems(ModelManager.MasterDataModel.payment_list_param.pay_items.Length);
		_rootItemList.transform.localPosition = Vector3.zero;
		// 設定
		_buttonNotation = _rootItemList.transform.FindChild(RootItemList+"ButtonNotation").gameObject;
		_buttonSettlement = _rootItemList.transform.FindChild(RootItemList+"ButtonSettlement").gameObject;
		// Re-registers paymentCallBack each time a list is built, so purchase results come back to
		// this dialog.
		PurchaseManager.setCallBackFunction(paymentCallBack);

		yield return null;
	}

	/// <summary>
	/// 商品リストを消す
	/// </summary>	
	void CloseItemList()
	{
		// Either root may never have been created, for example when closing from the age check, so
		// each is destroyed only if present.
		if(_rootConfirm!=null)
			Destroy(_rootConfirm);
		if(_rootItemList!=null)
			Destroy(_rootItemList);
		Close();
	}

	/// <summary>
	/// 商品が選択された時
	/// </summary>	
	public void OnClickedItem(GameObject obj)
	{
		SetText(string.Empty);
		// The clicked object must carry an ItemPurchaseInfo. Its itemData becomes the item shown
		// and bought.
		_itemData = obj.GetComponent<ItemPurchaseInfo>().itemData;;

		// 購入確認を出す
		ShowPurchaseConfirm();
	}

	/// <summary>
	/// 購入確認ボタン
	/// </summary>	
	public void OnClickedPurchaseButton()
	{
		Debug.Log("==SKD OnClickedPurchaseButton START _exclusiveFlag=" + _exclusiveFlag);
		if(_exclusiveFlag)
			return;

		// Set before any check. Each error branch clears it again, but a started purchase leaves
		// it set for paymentCallBack.
		_exclusiveFlag = true;

		// 決済サポートしてない場合 
		if(!PurchaseManager.isSupport)
		{
			ShowSupportError();
			_exclusiveFlag = false;
			return;
		}

		//ゲーム設定から所有限界値、制限限界値を取得
		MstGameConfigs gameConfig = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.MAGIC_STONE_LINIT	);
		// 購入数チェック;
		int buyNum = 0;
		foreach(var item in _itemData.goods)
		{
			buyNum += item.goods_num;
		}
		// Holding cap check. With 900 stones, a 150-stone pack and config_value 1000, 1050 exceeds
		// the cap and the error is shown.
		if( ModelManager.UserDataModel.user_param.magic_stone + buyNum > gameConfig.config_value  )
		{
				// 持ち石数 > 対応可能数 の場合
				ShowLimitNumError();
				_exclusiveFlag = false;
		}

		// 決済
		// 上限無しの場合
		else if( _limitCharge <= 0 ) 
		{
			PurchaseManager.StartPurchase( _itemData, _ageCheckID );
		}


		else if( _limitCharge < (_itemData.price + ModelManager.MasterDataModel.payment_list_param.monthly_charge) )
		{
			ShowLimitChargeError();
			_exclusiveFlag = false;
		}
		else
		{
			PurchaseManager.StartPurchase( _itemData, _ageCheckID );
		}
		Debug.Log("==SKD OnClickedPurchaseButton END");
	}

	public static void setData( int _monthly_charge, int magicStoneNum )
	{
	}


	public void paymentCallBack(PurchaseResult id, int paymentStoneNum, string message = "")
	{
		Debug.Log("==SKD paymentCallBack id=" + id.ToString());
		switch(id)
		{
			// All three failure results share one error dialog that shows the numeric result code.
			case PurchaseResult.PRODUCT_CHECK_ERROR:
			case PurchaseResult.PURCHASE_REQUEST_ERROR:
			case PurchaseResult.VALIDATE_RECEIPT_ERROR:
				Debug.Log("==SKD paymentCallBack 購入処理に失敗しました id=" + id.ToString());
				SystemDialog.Instance.OpenError("コード：" + ((int)id).ToString(), "購入処理に失敗しました\nタイトルに戻ります");
				break;

			case PurchaseResult.PURCHASE_REQUEST_CANCEL:
				Debug.Log("==SKD paymentCallBack 購入をキャンセルしました id=" + id.ToString());
				SystemDialog.Instance.OpenWarning("購入キャンセル", "購入をキャンセルしました");
				break;

			case PurchaseResult.PURCHASE_COMPLETE:
				Debug.Log("==SKD paymentCallBackチップを" + paymentStoneNum + "個購入しました id=" + id.ToString());
				SystemDialog.Instance.OpenWarning("購入完了", "チップを" + paymentStoneNum + "個購入しました");
				break;

			// Both restore results are only logged and open no dialog.
			case PurchaseResult.RESTORE_FINISH:
				Debug.Log("==SKD paymentCallBack RESTORE_FINISH id=" + id.ToString());
				break;

			case PurchaseResult.RESTORE_GET_COMPELTE:
				Debug.Log("==SKD paymentCallBack RESTORE_GET_COMPELTE id=" + id.ToString());
				break;

			default:
				Debug.Log("==SKD paymentCallBack 予期せぬエラー id="+((int)id).ToString()+"("+id.ToString()+")");
				SystemDialog.Instance.OpenError("コード：" + ((int)id).ToString(), "エラーが発生しました\nタイトルに戻ります");
				break;

		}
		// Runs for every result, letting the confirm and close buttons respond again.
		_exclusiveFlag = false;
	}

	/// <summary>
	/// 全アイテムのボタンの状態を変更する
	/// </summary>	
	void SetAllItemInfo()
	{
		// 全アイテムのボタンの状態を変更する
		ItemPurchaseInfo[] itemInfoList = GetComponentsInChildren<ItemPurchaseInfo>();
		// Covers every ItemPurchaseInfo under this component, including those in the instantiated
		// item list, so each item refreshes its own button state.
		foreach( ItemPurchaseInfo item in itemInfoList )
		{
			item.SetItemInfo();
		}
	}

}
