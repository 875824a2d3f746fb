/*
 * A purchase confirmation dialog lists up to five product rows and a price block with owned and
 * cost amounts, each shown with a pay-type icon. Awake caches the UI references by fixed child
 * paths and hides every row. SetItem then fills rows in call order, and SetPrice sets both icons
 * and the counts. Awake is the only place _itemsNum is reset, so rows keep piling up across later
 * SetItem calls.
 */
using UnityEngine;
using static UserDataModel;
using static MasterDataModel;
using UnityEngine.UI;

public class PurchaseConfirmDialog : GeneralDialog
{
	//-----------------------------------
	/// <summary>
	/// 商品アイコンSpriteリスト
	/// </summary>
	[SerializeField]
	private Sprite[] ProductIcons;
		
	
	//-----------------------------------
	/// <summary>
	/// 支払いタイプSpriteリスト
	/// </summary>
	[SerializeField]
	private Sprite[] PayIcons;

	//-----------------------------------
	//!< 持ってる数表示オブジェクト参照
	private Image _nowIcon;
	private Image _payIcon;
	private Text _nowNum;
	//-----------------------------------
	//!< 消費数表示オブジェクト参照
	private Text _payNum;
	
	//-----------------------------------
	//!< 商品情報アイテム同時表示数
	private const int ITEM_NUM_MAX = 5;
	
	//-----------------------------------
	//!< アイテム数
	private int _itemsNum;
	
	//-----------------------------------
	//!< 商品情報アイテムオブジェクト参照
	private GameObject[] _items = new GameObject[ ITEM_NUM_MAX ];
	private Image[] _itemIcons = new Image[ ITEM_NUM_MAX ];
	private Text[] _itemNames = new Text[ ITEM_NUM_MAX ];
	private Text[] _itemNums = new Text[ ITEM_NUM_MAX ];


	#region Unity functions
	//-----------------------------------
	//!< オブジェクト参照 初期処理
	void Awake ()
	{
		//アイテムオブジェクト作成
		_itemsNum = 0;
		// For example, i = 0 resolves RootDialog/Dialog/ItemBox/ItemInfo/Item/Item0. A missing
		// child fails when .gameObject or GetComponent is called on the lookup result.
		string itemsPath = "RootDialog/Dialog/ItemBox/ItemInfo/Item/";
		for( int i = 0; i < ITEM_NUM_MAX; i++ )
		{
			_items[ i ] = transform.FindChild( itemsPath + "Item" + i ).gameObject;
			_itemIcons[ i ] = _items[ i ].transform.FindChild( "ImageIcon" ).GetComponent< Image >();
			_itemNames[ i ] = _items[ i ].transform.FindChild( "TextItemName" ).GetComponent< Text >();
			_itemNums[ i ] = _items[ i ].transform.FindChild( "TextItemNum" ).GetComponent< Text >();
			
			// Rows start hidden and SetItem reveals them one by one.
			_items[ i ].SetActive( false );
		}

		//プライスオブジェクト作成
		string pricePath = "RootDialog/Dialog/ItemBox/PriceInfo/";
		_nowIcon = transform.FindChild( pricePath + "Now/ImageIcon" ).GetComponent< Image >(); 
		_payIcon = transform.FindChild( pricePath + "Pay/ImageIcon" ).GetComponent< Image >(); 
		_nowNum = transform.FindChild( pricePath + "Now/TextNum" ).GetComponent< Text >();
		_payNum = transform.FindChild( pricePath + "Pay/TextNum" ).GetComponent< Text >();

		// These 0 defaults remain for pay types that SetPrice does not overwrite.
		_nowNum.text = 0.ToString();
		_payNum.text = 0.ToString();
	}
	#endregion Unity functions
		
	#region Public functions

	//-----------------------------------
	/// <summary>
	/// Set商品情報アイテム.
	/// </summary>
	public void SetItem( Defs.ProductType productType, string itemName, int itemNum )
	{
		// A sixth call only logs the current count and adds no row.
		if( _itemsNum >= ITEM_NUM_MAX )
		{
			Debug.Log( "==DEV SetItemsInfo() Can't Set ItemInfo Too Many itemsNum=" + _itemsNum );
			return;
		}

		_itemNames[ _itemsNum ].text = itemName;
		_itemNums[ _itemsNum ].text = itemNum.ToString();
		// The enum's integer value indexes ProductIcons, so the array needs one entry per used
		// value.
		_itemIcons[ _itemsNum ].sprite = ProductIcons[ (int)productType ];
		_items[ _itemsNum ].SetActive( true );
		_itemsNum ++;
	}
	

	//-----------------------------------
	/// <summary>
	/// Set支払い価格情報アイテム.
	/// </summary>
	public void SetPrice( Defs.PayType payType, int price )
	{
		// The owned icon and the cost icon always show the same pay type.
		_nowIcon.sprite = PayIcons[ (int)payType ];
		_payIcon.sprite = PayIcons[ (int)payType ];

		// STONE is the only type that writes the owned count. The other listed types keep whatever
		// text was there before (the Awake default or an earlier call), while unlisted types clear
		// it.
		switch( payType )
		{
			case Defs.PayType.MATERIAL01:
				break;
			case Defs.PayType.MATERIAL02:
				break;
			case Defs.PayType.MATERIAL03:
				break;
			case Defs.PayType.MATERIAL04:
				break;
			case Defs.PayType.MONEY:
				break;
			case Defs.PayType.REALMONEY:
				break;
			case Defs.PayType.STONE:
				_nowNum.text = ModelManager.UserDataModel.user_param.magic_stone.ToString();
				break;

			case Defs.PayType.TICKET:
				break;

			default:
				_nowNum.text = string.Empty;
				break;
		}

		_payNum.text = price.ToString();
	}
#endregion Public functions
}
