/*
 * Drives the worker detail dialog. The level, rarity and base properties add a Japanese label
 * before the value, while the icon sprite and ability text pass straight through. Awake finds the
 * three buttons by child name and calls SetWorkingLayOut, so the dialog starts with only the
 * confirm button visible. SetCancelLayOut swaps this for the change and cancel buttons.
 */
using UnityEngine;
using UnityEngine.UI;


/*
	ダイアログ ワーカー詳細
*/
public class DialogShopWorkerDetail : MonoBehaviour
{
	/*
		コンポーネント
	*/
	[SerializeField]						// レベル表示
	public Text	compTextLevel;

	[SerializeField]						// レア表示
	public Text	compTextRare;

	[SerializeField]						// 基盤表示
	public Text	compTextBase;

	[SerializeField]						// アイコン画像
	public Image compImageIcon;

	[SerializeField]						// アビリティ表示
	public Text	compTextAbility;



// ボタン
private GameObject	_buttonConfirm;
private GameObject	_buttonChange;
private GameObject	_buttonCancel;


/*
	初期化系関数
*/
// Awake
void Awake()
{
	// ボタン
	this._buttonConfirm	= transform.FindChild( "ButtonConfirm" ).gameObject;
	// FindChild returns null for a missing name and .gameObject then throws, so all three named
	// children must sit directly under this transform.
	this._buttonChange	= transform.FindChild( "ButtonChange" ).gameObject;
	this._buttonCancel	= transform.FindChild( "ButtonCancel" ).gameObject;


	// レイアウト変更
	this.SetWorkingLayOut();
}




/*
	各種プロパティアクセサ
*/

// レベル
public string TextLevel {
	set { compTextLevel.text =  "レベル：" + value; }
	// The getter returns the full text with its label, not the bare value given to the setter.
	get { return compTextLevel.text; }
}

// レア
public string TextRare {
	set { compTextRare.text =  "レア：" + value; }
	get { return compTextRare.text; }
}

// 基盤
public string TextBase {
	set { compTextBase.text =  "基盤：" + value; }
	get { return compTextBase.text; }
}

// アイコン画像
public Sprite Texture {
	set { compImageIcon.sprite = value; }
	get { return compImageIcon.sprite; }
}

// アビリティ
public string TextAbility {
	set { compTextAbility.text = value; }
	get { return compTextAbility.text; }
}




/*
	ボタン系関数
*/
// 稼働ボタンレイアウト
public void SetWorkingLayOut()
{
	this._buttonConfirm.SetActive(true);
	this._buttonChange.SetActive(false);
	this._buttonCancel.SetActive(false);
}

// 解除ボタンレイアウト
public void SetCancelLayOut()
{
	this._buttonConfirm.SetActive(false);
	this._buttonChange.SetActive(true);
	this._buttonCancel.SetActive(true);
}
}
