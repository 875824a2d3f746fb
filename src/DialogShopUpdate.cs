/*
 * Exposes the shop upgrade dialog's components as properties that read and write them directly.
 * These cover the shop picture, the name, the facility and output ability values, the price, the
 * start label, the skip price and the remaining time. Nothing is formatted or checked here, so
 * callers pass finished strings.
 */
using UnityEngine;
using UnityEngine.UI;


/*
	ダイアログSHOPUPDATE
*/
public class DialogShopUpdate : MonoBehaviour
{
	/*
		コンポーネント
	*/
	[SerializeField]						// ショップ画像
	public RawImage	compImageShop;

	[SerializeField]						// ショップ名
	public Text	compTextShopName;

	[SerializeField]						// 料金
	public Text	compTextPrice;

	[SerializeField]						// 工事開始
	public Text	compTextConfirm;

	[SerializeField]						// 施設
	public Text	compTextCapa;

	[SerializeField]						// 産出
	public Text	compTextGetNum;

	[SerializeField]						// 建造短縮
	public Text	compTextSkipPrice;

	[SerializeField]						// 残り時間
	public Text	compTextLeftTime;



	/*
		各種プロパティアクセサ
	*/

	// ショップ画像
	public Texture ImageShop {
		set { compImageShop.texture = value; }
		get { return compImageShop.texture; }
	}

	// ショップ名
	public string TextShopName {
		set { compTextShopName.text = value; }
		get { return compTextShopName.text; }
	}

	// アビリティ-施設
	public string TextCapa {
		set { compTextCapa.text = value; }
		get { return compTextCapa.text; }
	}

	// アビリティ-産出
	public string TextGetNum {
		set { compTextGetNum.text = value; }
		get { return compTextGetNum.text; }
	}

	// 料金
	public string TextPrice {
		set { compTextPrice.text = value; }
		get { return compTextPrice.text; }
	}

	// 工事開始
	public string TextBuildStart {
		// Writes compTextConfirm, so the construction-start caption follows this value.
		set { compTextConfirm.text = value; }
		get { return compTextConfirm.text; }
	}

	// 建造短縮
	public string TextSkipPrice {
		set { compTextSkipPrice.text = value; }
		get { return compTextSkipPrice.text; }
	}

	// 残り時間
	public string TextLeftTime {
		// The property only shows what it is given; callers must set it again whenever the
		// remaining time changes.
		set { compTextLeftTime.text = value; }
		get { return compTextLeftTime.text; }
	}
}
