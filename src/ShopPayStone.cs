/*
 * Shop top screen: Awake sets the common header, finds three campaign icons and hides them. Start
 * requests the shop info, and its callback shows each icon whose shop entry has campaign_flag set.
 * The open methods guard their bodies with _exclusiveFlag.
 */
using UnityEngine;

/// <summary>
/// 購入ショップボタンスクリプト
/// </summary>
public class ShopPayStone : MonoBehaviour
{
	//ボタン処理の排他制御
	private bool _exclusiveFlag = false;
	
	//キャンペーン中のアイコンオブジェクト
	private GameObject _campaignIconStone;
	private GameObject _campaignIconResource;
	private GameObject _campaignIconItem;

	private MasterDataModel.MstPaymentShopInfo _paymentShopInfo;

	/// <summary>
	/// 初期化
	/// </summary>
	void Awake()
	{
		// The header's back target is the ShopTop scene.
		UIManager.Instance.commonHeader.SetBackScene( "ShopTop" );
		UIManager.Instance.commonHeader.SetSceneTitle( "課金ショップ" );

		// 各アイコン検索
		_campaignIconStone = transform.FindChild( "UI/RootShopTop/Stone/ImageCampaign" ).gameObject;
		_campaignIconResource = transform.FindChild( "UI/RootShopTop/Resource/ImageCampaign" ).gameObject;
		_campaignIconItem = transform.FindChild( "UI/RootShopTop/Item/ImageCampaign" ).gameObject;

		// アイコン全非表示
		_campaignIconStone.SetActive( false );
		_campaignIconResource.SetActive( false );
		_campaignIconItem.SetActive( false );
	}

	/// <summary>
	/// 初期化2
	/// </summary>
	void Start()
	{
		// ショップ情報を取得
		StartCoroutine( APIManager.Instance.GetPaymentShopInfo( (MasterDataModel.MstPaymentShopInfo res ) => {

			//取得に成功したらキャンペーン中かどうかチェックしてアイコンの表示非表示判定
			MasterDataModel.ShopInfo info = ModelManager.MasterDataModel.GetShopInfo( Defs.PurchaseShopProductType.STONE );
			// Reads through ModelManager.MasterDataModel.GetShopInfo, not the res argument; a null
			// entry or a false campaign_flag leaves the icon hidden.
			if ( info != null && info.campaign_flag )
			{
				_campaignIconStone.SetActive( true );
			}
			info = ModelManager.MasterDataModel.GetShopInfo( Defs.PurchaseShopProductType.MATERIAL );
			if ( info != null && info.campaign_flag )
			{
				_campaignIconResource.SetActive( true );
			}
			info = ModelManager.MasterDataModel.GetShopInfo( Defs.PurchaseShopProductType.ITEM );
			if ( info != null && info.campaign_flag )
			{
				_campaignIconItem.SetActive( true );
			}

		} ) );
	}

	/// <summary>
	/// 購入ストーンが押された
	/// </summary>
	public void OpenPurchase()
	{
		// A call that arrives while the flag is set returns at once. The flag is cleared in the
		// same call after dialogPurchase.OpenPurchase returns, so it only blocks calls made during
		// that call.
		if ( _exclusiveFlag ) return;
		_exclusiveFlag = true;

		UIManager.Instance.dialogPurchase.OpenPurchase();
		_exclusiveFlag = false;
	}

	/// <summary>
	/// 購入リソースが押された
	/// </summary>
	public void OpenResource()
	{
		if ( _exclusiveFlag ) return;
		_exclusiveFlag = true;
		_exclusiveFlag = false;
	}

	/// <summary>
	/// 購入アイテムボタンが押された
	/// </summary>
	public void OpenItem()
	{
		if ( _exclusiveFlag ) return;
		_exclusiveFlag = true;
		_exclusiveFlag = false;
	}
}
