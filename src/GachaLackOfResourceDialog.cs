/// <summary>
/// ガチャを引くのに必要なチップや資材が足りないときの通知。閉じるだけ。
/// </summary>
public class GachaLackOfResourceDialog : GeneralDialog
{
	/// <summary>
	/// 足りない支払い種別の名前を出して開く
	/// </summary>
	public void Open(Defs.PayType payType)
	{
		string resourceName = Gacha.GetResourceName(payType);
		base.SetTitle(resourceName + "不足");
		// Only STONE gets the extra line about buying more; every other pay type shows just the
		// short message.
		if (payType == Defs.PayType.STONE)
		{
			// チップは購入できる
			base.SetText(resourceName + "が足りないため、ガチャを引けません。\n\nチップはチップ所持数横のボタンで購入できます。");
		}
		else
		{
			base.SetText(resourceName + "が足りないため、ガチャを引けません。");
		}
		base.Open(false);
	}

	/// <summary>
	/// Unlike the confirm dialog, neither this handler nor the close handler goes through the tap
	/// throttle.
	/// </summary>
	public void OnClick_ButtonOk()
	{
		base.Close();
	}

	public void OnClick_ButtonClose()
	{
		base.Close();
	}
}
