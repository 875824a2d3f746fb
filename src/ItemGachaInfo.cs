/*
 * Fills one row of the gacha list with the master data gacha entry at the row's index. The banner
 * sprite comes from the shared Gacha, and each category goes to the button in the same slot.
 * UpdateItem must run first, because it sets the index and data that SlideIn and OnClickBanner
 * use. SlideIn moves the row in from the right, delayed by its index so the rows stagger. When the
 * move ends, the row tells Gacha; a banner tap passes the row's data to Gacha.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ガチャ一覧の1行。バナーと、カテゴリごとの GachaButton を持つ。
/// 行の中身は Gacha が受け取った get-gacha-list（MasterDataModel.gacha_list_param）の count 番目。
/// </summary>
public class ItemGachaInfo : InfiniteItemBase
{
	[SerializeField]
	private Gacha _gacha;

	[SerializeField]
	private Image _banner;

	[SerializeField]
	private GachaButton[] _gachaButtons;

	// 横から滑り込む距離と時間
	[SerializeField]
	private float _slideDistance = 1280f;
	[SerializeField]
	private float _slideTime = 0.4f;
	// 行ごとにずらす時間
	[SerializeField]
	private float _slideDelay = 0.1f;

	private MasterDataModel.MstGachaData _gachaData;
	private int _index;

	public override void UpdateItem(int count)
	{
		base.UpdateItem(count);
		this._index = count;

		MasterDataModel.MstGachaData[] list = ModelManager.MasterDataModel.gacha_list_param;
		// With no list or an out-of-range count the data is null, so the banner hides and every
		// button gets null.
		this._gachaData = (list != null && count >= 0 && count < list.Length) ? list[count] : null;

		// バナー（読めなかったバナーは出さない）
		if (this._banner)
		{
			Sprite sprite = (this._gachaData != null && !string.IsNullOrEmpty(this._gachaData.banner)) ? this._gacha.GetBanner(this._gachaData.banner) : null;
			this._banner.sprite = sprite;
			this._banner.gameObject.SetActive(sprite != null);
		}

		// カテゴリごとのボタン（カテゴリが無いボタンは SetGachaData が隠す）
		if (this._gachaButtons != null)
		{
			for (int i = 0; i < this._gachaButtons.Length; i++)
			{
				if (!this._gachaButtons[i])
				{
					continue;
				}
				// Buttons past the category array get a null category; for example, with 2
				// categories and 3 buttons, button 2 gets null.
				MasterDataModel.GachaCategory category = (this._gachaData != null && this._gachaData.category != null && i < this._gachaData.category.Length) ? this._gachaData.category[i] : null;
				this._gachaButtons[i].SetGachaData(this._gachaData, category);
			}
		}
	}

	/// <summary>
	/// 右の画面外から今の位置へ滑り込ませる。終わったら Gacha.OnItemTweenComplete を1回呼ぶ
	/// </summary>
	public void SlideIn()
	{
		Vector3 pos = this.transform.localPosition;
		// The row is first pushed right by the slide distance, then moved back to the saved x.
		this.transform.localPosition = new Vector3(pos.x + this._slideDistance, pos.y, pos.z);
		// The delay grows with the row index; at 0.1 s per row, row 3 starts after 0.3 s.
		iTween.MoveTo(this.gameObject, iTween.Hash(
			"x", pos.x,
			"islocal", true,
			"time", this._slideTime,
			"delay", this._slideDelay * this._index,
			"easetype", iTween.EaseType.easeOutSine,
			"oncomplete", "onSlideInComplete",
			"oncompletetarget", this.gameObject));
	}

	private void onSlideInComplete()
	{
		// Gacha gets one call per row whose slide finishes.
		this._gacha.OnItemTweenComplete();
	}

	/// <summary>
	/// バナーのタップ：ガチャの説明ページを開く
	/// </summary>
	public void OnClickBanner()
	{
		if (this._gachaData == null)
		{
			return;
		}
		this._gacha.OnClickBanner(this._gachaData);
	}
}
