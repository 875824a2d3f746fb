/// <summary>
/// Warning dialog whose Open sets a red CAUTION! title and a fixed message before showing; OK or
/// the background closes it.
/// </summary>
public class PresentWarningDialog : GeneralDialog
{
	public void Open()
	{
		base.SetTitle("<color=#ef0000>CAUTION!</color>");
		base.SetText("所持数が一杯で一部のアイテムを受け取ることが\nできませんでした。");
		base.Open(false);
	}

	public void OnClick_ButtonOk()
	{
		base.Close();
	}

	public void OnClick_BackGround()
	{
		base.Close();
	}
}
