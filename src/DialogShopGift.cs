/*
 * Gives the gift dialog's icon sprite and message text as properties that pass values straight
 * through to those components.
 */
using UnityEngine;
using UnityEngine.UI;


/*
	ダイアログ プレゼント
*/
public class DialogShopGift : MonoBehaviour
{
	/*
		コンポーネント
	*/
	[SerializeField]						// プレゼントアイコン
	public Image compImageGift;

	[SerializeField]						// メッセージ
	public Text	compText;



	/*
		各種プロパティアクセサ
	*/

	// プレゼントアイコン
	public Sprite ImageGift {
		set { compImageGift.sprite = value; }
		get { return compImageGift.sprite; }
	}

	// メッセージ
	public string Text {
		set { compText.text = value; }
		get { return compText.text; }
	}
}
