/*
 * This panel version of the purchase confirmation has the same five-row item list and price block
 * as the dialog. It is a plain MonoBehaviour, so its child paths start at the panel itself, and
 * item counts sit under ImageItemNumBg. SetPrice shows owned amounts for the four materials and
 * for stone, and it hides the owned block for REALMONEY. Unlike the dialog, it stores Sprites
 * instead of Image components for the row icons, so SetItem looks up the Image again to apply an
 * icon.
 */
using UnityEngine;
using static UserDataModel;
using static MasterDataModel;
using UnityEngine.UI;

public class PurchaseConfirmPanel : MonoBehaviour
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
	private Sprite[] _itemIcons = new Sprite[ ITEM_NUM_MAX ];
	private Text[] _itemNames = new Text[ ITEM_NUM_MAX ];
	private Text[] _itemNums = new Text[ ITEM_NUM_MAX ];


	#region Unity functions
	//-----------------------------------
	//!< オブジェクト参照 初期処理
	void Awake ()
	{
		//アイテムオブジェクト作成
		_itemsNum = 0;
		string itemsPath = "ItemInfo/Item/";
		for( int i = 0; i < ITEM_NUM_MAX; i++ )
		{
			_items[ i ] = transform.FindChild( itemsPath + "Item" + i ).gameObject;
			// The stored value is the Image's current sprite, not the Image itself, so changing
			// the array entry alone never changes what is displayed.
			_itemIcons[ i ] = _items[ i ].transform.FindChild( "ImageIcon" ).GetComponent< Image >().sprite;
			_itemNames[ i ] = _items[ i ].transform.FindChild( "TextItemName" ).GetComponent< Text >();
			// The count text sits one level deeper than in the dialog version, under
			// ImageItemNumBg.
			_itemNums[ i ] = _items[ i ].transform.FindChild( "ImageItemNumBg/TextItemNum" ).GetComponent< Text >();
			
			_items[ i ].SetActive( false );
		}

		//プライスオブジェクト作成
		string pricePath = "PriceInfo/";
		// Each path ends in .../ImageItemNumBg/TextNum, so for _nowNum the parent is
		// ImageItemNumBg and the grandparent is Now.
		_nowIcon = transform.FindChild( pricePath + "Now/ImageItemNumBg/ImageIcon" ).GetComponent< Image >(); 
		_payIcon = transform.FindChild( pricePath + "Pay/ImageItemNumBg/ImageIcon" ).GetComponent< Image >(); 
		_nowNum = transform.FindChild( pricePath + "Now/ImageItemNumBg/TextNum" ).GetComponent< Text >();
		_payNum = transform.FindChild( pricePath + "Pay/ImageItemNumBg/TextNum" ).GetComponent< Text >();

		// These defaults stay for TICKET, which writes nothing.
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
		// Row capacity is fixed at five; any further call only logs and returns.
		if( _itemsNum >= ITEM_NUM_MAX )
		{
			Debug.Log( "==DEV SetItemsInfo() Can't Set ItemInfo Too Many itemsNum=" + _itemsNum );
			return;
		}

		_itemNames[ _itemsNum ].text = itemName;
		_itemNums[ _itemsNum ].text = itemNum.ToString();
		// The stored sprite reference is replaced here and the on-screen icon is updated to
		// match it.
		_itemIcons[ _itemsNum ] = ProductIcons[ (int)productType ];
		_items[ _itemsNum ].transform.FindChild( "ImageIcon" ).GetComponent< Image >().sprite = _itemIcons[ _itemsNum ];
		_items[ _itemsNum ].SetActive( true );
		_itemsNum ++;
	}
	

	//-----------------------------------
	/// <summary>
	/// Set支払い価格情報アイテム.
	/// </summary>
	public void SetPrice( Defs.PayType payType, int price )
	{
		_nowIcon.sprite = PayIcons[ (int)payType ];

		switch( payType )
		{
			// Each material type shows its own owned count, e.g. MATERIAL02 shows material02.
			case Defs.PayType.MATERIAL01:
				_nowNum.text = ModelManager.UserDataModel.user_param.material01.ToString();	
				break;
			case Defs.PayType.MATERIAL02:	
				_nowNum.text = ModelManager.UserDataModel.user_param.material02.ToString();
				break;
			case Defs.PayType.MATERIAL03:	
				_nowNum.text = ModelManager.UserDataModel.user_param.material03.ToString();	
				break;
			case Defs.PayType.MATERIAL04:	
				_nowNum.text = ModelManager.UserDataModel.user_param.material04.ToString();	
				break;
		// For REALMONEY the grandparent of _nowNum, the Now block, is deactivated. Nothing in this
		// class turns it back on, so a later SetPrice call with another type writes text into a
		// hidden block.
		case Defs.PayType.REALMONEY:	
			//リアルマネーの時は所持数を表示しない
			_nowNum.transform.parent.parent.gameObject.SetActive( false );
			break;

			case Defs.PayType.STONE:		_nowNum.text = ModelManager.UserDataModel.user_param.magic_stone.ToString();	break;
			case Defs.PayType.TICKET:		break;
			// MONEY has no case of its own and ends up here, clearing the owned text.
			default:						_nowNum.text = string.Empty;	break;
		}

		// The cost icon and count are set for every pay type, including REALMONEY.
		_payIcon.sprite = PayIcons[ (int)payType ];
		_payNum.text = price.ToString();
	}
#endregion Public functions
}
