/*
 * Dialog that shows one present's date, title, message, icon and name with count, and claims the
 * present on OK. After the server replies, it has PresentMenu drop the present from its list and
 * then show the result.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PresentDetailDialog : GeneralDialog
{
	[SerializeField]
	private PresentMenu _presentMenu;

	[SerializeField]
	private Text _textDate;

	[SerializeField]
	private Text _textTitle;

	[SerializeField]
	private Text _textMessage;

	[SerializeField]
	private CharaPartsIcon _presentIcon;

	[SerializeField]
	private Text _presentText;

	/// <summary>
	/// Present on display; while it is null the OK button does nothing.
	/// </summary>
	private UserDataModel.PresentParam _presentData;

	public void SetPresentData(UserDataModel.PresentParam data)
	{
		this._presentData = data;
		// With null data the text fields are hidden and the icon is left as it was.
		if (data == null)
		{
			if (this._textDate != null)
			{
				this._textDate.gameObject.SetActive(false);
			}
			if (this._textTitle != null)
			{
				this._textTitle.gameObject.SetActive(false);
			}
			if (this._textMessage != null)
			{
				this._textMessage.gameObject.SetActive(false);
			}
			if (this._presentText != null)
			{
				this._presentText.gameObject.SetActive(false);
			}
			return;
		}
		// Unity objects test as false when they are missing or destroyed.
		if (this._textDate)
		{
			DateTime dateTime;
			if (DateTime.TryParse(data.created_at, out dateTime))
			{
				// The date is written as year/month/day with no zero padding; a value that does
				// not parse leaves the field empty.
				this._textDate.text = string.Format("{0}/{1}/{2}", dateTime.Year, dateTime.Month, dateTime.Day);
			}
			else
			{
				this._textDate.text = string.Empty;
			}
		}
		if (this._textTitle)
		{
			this._textTitle.text = data.title;
		}
		if (this._textMessage)
		{
			this._textMessage.text = data.message;
		}
		if (this._presentIcon)
		{
			this._presentIcon.Set(data.present_type, data.master_id, null, false);
		}
		if (this._presentText)
		{
			// Shows the name, a × sign, the count and the counter word 個.
			this._presentText.text = string.Format("{0}×{1}個", data.name, data.number);
		}
	}

	public void OnClick_ButtonOk()
	{
		if (this._presentData == null)
		{
			return;
		}
		// Closes first, then covers the screen with the connecting view until the reply arrives.
		base.Close();
		UIManager.Instance.setVisibleConnectingScreen(true);
		// The ID is copied into a local, so the callback uses the claimed present's ID even if
		// _presentData changes.
		int present_id = this._presentData.present_id;
		ModelManager.SetCoroutine(APIManager.Instance.GetPresent(present_id, delegate(UserDataModel.PresentParam res)
		{
			UIManager.Instance.setVisibleConnectingScreen(false);
			// Removal comes before OnCompletedGetPresent, which redraws the list from the reduced
			// data.
			this._presentMenu.RemovePresent(present_id);
			this._presentMenu.OnCompletedGetPresent(res);
		}));
	}

	public void OnClick_ButtonClose()
	{
		base.Close();
	}

	public void OnClick_BackGround()
	{
		base.Close();
	}
}
