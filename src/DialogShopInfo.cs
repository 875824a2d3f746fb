/*
 * Exposes the shop information dialog's components as pass-through properties: the shop picture as
 * a RawImage texture, and the name, description, facility and output figures as Text strings.
 */
using UnityEngine;
using UnityEngine.UI;


/*
	ダイアログショップ情報
*/
public class DialogShopInfo : MonoBehaviour
{
	/*
		コンポーネント
	*/
	[SerializeField]						// ショップ画像
	public RawImage	compImageShop;

	/// <summary>
	/// No property wraps this icon, so callers set it through the public field itself.
	/// </summary>
	[SerializeField]						// アイコン画像
	public Image compImageIcon;

	[SerializeField]						// ショップ名
	public Text	compTextShopName;

	[SerializeField]						// ショップ説明
	public Text	compTextShopExpla;

	[SerializeField]						// 施設
	public Text	compTextCapa;

	[SerializeField]						// 産出
	public Text	compTextGetNum;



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

	// 施設
	public string TextCapa {
		// Callers supply the finished display string; no unit or label is added here.
		set { compTextCapa.text = value; }
		get { return compTextCapa.text; }
	}

	// 産出
	public string TextGetNum {
		set { compTextGetNum.text = value; }
		get { return compTextGetNum.text; }
	}
}
