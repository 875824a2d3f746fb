/*
 * Fills one scrolling shop cell for a pay item. Awake caches the child UI parts and the purchase
 * dialog, and UpdateItem stores the row index and calls SetItemInfo. SetItemInfo reads the item
 * from master data, wires the click to the dialog, shows the name, total count, price and banner,
 * and decides whether the button is usable. EnableButton uses _button, which only SetItemInfo
 * assigns, so SetItemInfo must run first.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Item purchase info.
/// </summary>
public class ItemPurchaseInfo : InfiniteItemBase
{
	public MasterDataModel.PayItem itemData{ get; private set; }

	[SerializeField]
	private Sprite[] _stoneImageList;	/// アイテムの画像一覧
	private PurchaseDialog _purchaseDialog;	/// ダイアログ
	private Image _ImageBanner;	/// バナー画像
	private Text _TextItemTitle;	/// アイテムタイトル
	private Text _TextNum;	/// 個数
	private Text _TextPrice;	/// 価格
	private GameObject _MaskDisable;	/// 購入停止画像
	private Button _button;	/// ボタン

	/// <summary>
	/// Stays -1 until UpdateItem runs, so SetItemInfo must not be called before that.
	/// </summary>
	private int _index = -1;
	/// <summary>
	/// オブジェクト初期化時のイベント
	/// </summary>
	protected override void Awake()
	{
		string path = "ImageBackGround/";

		_TextItemTitle = transform.FindChild( path + "TextItemTitle" ).gameObject.GetComponent<Text>();
		_ImageBanner = transform.FindChild( path + "ImageBanner" ).gameObject.GetComponent<Image>();
		_TextNum = transform.FindChild( path + "PriceInfo/Num/TextNum" ).gameObject.GetComponent<Text>();
		_TextPrice = transform.FindChild( path + "PriceInfo/Price/TextPrice" ).gameObject.GetComponent<Text>();
		_MaskDisable = transform.FindChild( path + "MaskDisable" ).gameObject;

		_purchaseDialog = GameObject.Find( "DialogPurchase" ).GetComponent<PurchaseDialog>();
	}

	/// <summary>
	/// セル生成後の情報更新
	/// </summary>
	/// <param name="count">Count.</param>
	public override void UpdateItem( int count )
	{
		this._index = count;

		SetItemInfo();
	}

	/// <summary>
	/// アイテム情報設定
	/// </summary>
	public void SetItemInfo()
	{
		itemData = ModelManager.MasterDataModel.payment_list_param.pay_items[_index];

		_button = this.GetComponent<Button>();
		// Clearing first keeps a repeated call from stacking a second click handler on the same
		// button.
		_button.onClick.RemoveAllListeners();
		_button.onClick.AddListener(() => 
        {
            SoundManager.PlaySE(SeNo.se001, 0f, 1f, false, false, 1);
            _purchaseDialog.OnClickedItem( this.gameObject );
        });

		_TextItemTitle.text = itemData.name;

		int itemNum = 0;

		// The count shown is the sum of goods_num over all goods, e.g. goods of 100 and 20 show
		// ×120個.
		foreach ( var item in itemData.goods )
		{
			itemNum += item.goods_num;
		}

		_TextNum.text = "×" + itemNum + "個";
		_TextPrice.text = "￥" + itemData.price;

		// The first sprite is the fallback when no sprite name matches itemData.image, so the list
		// must not be empty.
		_ImageBanner.sprite = _stoneImageList[0];

		foreach ( var sprite in _stoneImageList )
		{
			if ( sprite.name == itemData.image )
			{
				_ImageBanner.sprite = sprite;
				break;
			}
		}

		// Stays disabled unless a case below enables it. A positive limitCharge below a positive
		// price keeps it disabled. Otherwise the button needs limitCharge ≥ price +
		// monthly_charge, e.g. limit 5000 and price 1200: monthly_charge 3000 gives 4200 and
		// enables it, while 4000 gives 5200 and disables it.
		EnableButton(false);

		if(_purchaseDialog.limitCharge <= 0){
			EnableButton(true);
		} else if ( _purchaseDialog.limitCharge >= itemData.price || itemData.price <=0) {

			if (_purchaseDialog.limitCharge < itemData.price + ModelManager.MasterDataModel.payment_list_param.monthly_charge) {
				EnableButton( false );
			} else {
				EnableButton( true );
			}
		}
	}

	/// <summary>
	/// 購入ボタンのアクティブ制御
	/// </summary>
	/// <param name="flag">If set to <c>true</c> flag.</param>
	public void EnableButton(bool flag)
	{
		if (flag) {

			_button.interactable = true;
			_MaskDisable.SetActive( false );

		} else {

			_button.interactable = false;
			_MaskDisable.SetActive( true );
		}
	}
}
