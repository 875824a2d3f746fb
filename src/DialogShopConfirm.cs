/*
 * Wraps the purchase confirmation dialog's message, price and confirm Text components in string
 * properties, and stores a DialogType string for the caller.
 */
using UnityEngine;
using UnityEngine.UI;


/*
	ダイアログショップ購入確認
*/
public class DialogShopConfirm : MonoBehaviour
{
	/*
		コンポーネント
	*/
	[SerializeField]						// メッセージ
	public Text compText;

	[SerializeField]						// 料金
	public Text	compTextPrice;

	[SerializeField]						// はい
	public Text	compTextConfirm;



	// ダイアログ種別
	private string _dialogType;


	/*
		各種プロパティアクセサ
	*/

	// ダイアログ種別
	public string DialogType {
		// Only stored here; nothing in this class reads it to change what is shown.
		set { _dialogType = value; }
		get { return _dialogType; }
	}

	// メッセージ
	public string Text {
		set { compText.text = value; }
		get { return compText.text; }
	}

	// 料金
	public string TextPrice {
		set { compTextPrice.text = value; }
		get { return compTextPrice.text; }
	}

	// はい
	public string TextConfirm {
		set { compTextConfirm.text = value; }
		get { return compTextConfirm.text; }
	}
}
