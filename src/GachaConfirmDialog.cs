/*
 * A confirmation dialog shown before a gacha draw. Open must run first: it keeps the chosen gacha,
 * category and order and builds the message. The Yes handler relies on those three being set and
 * passes them on. Every button first goes through the shared tap throttle in EventSystemUtil.
 */
using UnityEngine;

/// <summary>
/// ガチャを引く前の確認ダイアログ。
/// 「はい」で Gacha.ExecuteGacha に選ばれたガチャ・カテゴリ・オーダーを渡す（play-gacha の送信と消費はそちら）。
/// </summary>
public class GachaConfirmDialog : GeneralDialog
{
	[SerializeField]
	private Gacha _gacha;

	private MasterDataModel.MstGachaData _gachaData;
	private MasterDataModel.GachaCategory _gachaCategory;
	private MasterDataModel.OrderData _orderData;

	/// <summary>
	/// 何をいくつ使って何回引くかを出して開く
	/// </summary>
	public void Open(MasterDataModel.MstGachaData gachaData, MasterDataModel.GachaCategory gachaCategory, MasterDataModel.OrderData orderData)
	{
		this._gachaData = gachaData;
		this._gachaCategory = gachaCategory;
		this._orderData = orderData;

		// price_type is cast straight to Defs.PayType, so the order's value must match a member of
		// that enum.
		Defs.PayType payType = (Defs.PayType)orderData.price_type;
		string resourceName = Gacha.GetResourceName(payType);
		int have = this._gacha.GetNumberOfResources(payType);

		base.SetTitle(gachaData.name);
		// The after amount is have minus price with no floor. For example, 30 owned and a price of
		// 50 shows "30個 → -20個".
		base.SetText(string.Format("{0}を{1}個使って{2}回引きますか？\n\n所持{0}：{3}個 → {4}個",
			resourceName, orderData.price, orderData.count, have, have - orderData.price));
		base.Open(false);
	}

	// ============================ Button-Event ============================

	public void OnClick_ButtonYes()
	{
		// The throttle is shared with every other CheckTapAvailable caller, so a tap within 0.5
		// seconds of any accepted tap is dropped.
		if (!EventSystemUtil.CheckTapAvailable()) { return; }
		// 選ばれていなければ何もしない
		if (this._gachaData == null || this._gachaCategory == null || this._orderData == null) { return; }

		// The dialog closes before ExecuteGacha is called, so it is already gone while the draw
		// starts.
		this.Close();
		this._gacha.ExecuteGacha(this._gachaData, this._gachaCategory, this._orderData);
	}

	public void OnClick_ButtonNo()
	{
		if (!EventSystemUtil.CheckTapAvailable()) { return; }
		this.Close();
	}

	public void OnClick_ButtonClose()
	{
		if (!EventSystemUtil.CheckTapAvailable()) { return; }
		this.Close();
	}
}
