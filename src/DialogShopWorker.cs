using UnityEngine;
using UnityEngine.UI;


/*
	ダイアログ ワーカー
*/
public class DialogShopWorker : MonoBehaviour
{
	/*
		コンポーネント
	*/
	[SerializeField]						// 所属施設表示
	public Text	compShopName;



	/*
		各種プロパティアクセサ
	*/

	// 所属施設
	public string TextShopName {
		// Worker dialog. It only shows which facility the worker belongs to.
		set { compShopName.text = value; }
		get { return compShopName.text; }
	}
}
