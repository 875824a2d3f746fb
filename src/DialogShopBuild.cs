/*
 * Exposes the shop construction dialog's image and text components as properties. Each property
 * reads or writes the underlying RawImage texture or Text string directly, with no formatting or
 * checks. Callers fill in the shop picture, name, description, price, confirm label, skip price
 * and remaining time through these setters.
 */
using UnityEngine;
using UnityEngine.UI;


/*
	ダイアログShopBuild
*/
public class DialogShopBuild : MonoBehaviour
{
	/*
		コンポーネント
	*/
	[SerializeField]						// ショップ画像
	public RawImage	compImageShop;

	[SerializeField]						// ショップ名
	public Text	compTextShopName;

	[SerializeField]						// ショップ説明
	public Text	compTextShopExpla;

	[SerializeField]						// 料金
	public Text	compTextPrice;

	[SerializeField]						// 工事開始
	public Text	compTextConfirm;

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

	// ショップ説明
	public string TextShopExpla {
		set { compTextShopExpla.text = value; }
		get { return compTextShopExpla.text; }
	}

	// 料金
	public string TextPrice {
		set { compTextPrice.text = value; }
		get { return compTextPrice.text; }
	}

	// 工事開始
	public string TextBuildStart {
		// Backed by compTextConfirm, so this value becomes the caption of the construction-start
		// label.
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
		set { compTextLeftTime.text = value; }
		get { return compTextLeftTime.text; }
	}
}
