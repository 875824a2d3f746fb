/// <summary>
/// Result dialog that only closes, either from its close button or its background.
/// </summary>
public class PresentResultDialog : GeneralDialog
{
	public void OnClick_ButtonClose()
	{
		base.Close();
	}

	public void OnClick_BackGround()
	{
		base.Close();
	}
}
