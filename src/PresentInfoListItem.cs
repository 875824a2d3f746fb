/*
 * One row of the infinite-scroll present list. UpdateItem takes the row's present from PresentMenu
 * by position and fills in the icon, date and title. It then notifies PresentMenu, so more
 * presents can load when the last row is shown. OnClick opens the detail dialog for the stored
 * present.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PresentInfoListItem : InfiniteItemBase
{
	/// <summary>
	/// Indexes into _icons; PresentMenu keeps its own separate icon numbering.
	/// </summary>
	private const int DollIcon = 0;

	private const int PartsIcon = 1;

	private const int StoneIcon = 2;

	private const int MaterialIcon = 3;

	[SerializeField]
	private PresentMenu _presentMenu;

	[SerializeField]
	private Image _presentIcon;

	[SerializeField]
	private Text _dateText;

	[SerializeField]
	private Text _titleText;

	[SerializeField]
	private Sprite[] _icons;

	private UserDataModel.PresentParam _presentData;

	public override void UpdateItem(int count)
	{
		base.UpdateItem(count);
		// A position past the loaded data gives null, which hides the row's parts.
		this.setPresentInfo(this._presentMenu.GetPresentData(count));
		// Called after filling, so PresentMenu can fetch the next page when count is the last
		// loaded row.
		this._presentMenu.OnUpdateItem(count);
	}

	private void setPresentInfo(UserDataModel.PresentParam data)
	{
		this._presentData = data;
		if (data == null)
		{
			this._presentData = null;
			if (this._presentIcon != null)
			{
				this._presentIcon.gameObject.SetActive(false);
			}
			if (this._dateText != null)
			{
				this._dateText.gameObject.SetActive(false);
			}
			if (this._titleText != null)
			{
				this._titleText.gameObject.SetActive(false);
			}
			return;
		}
		if (this._presentIcon != null)
		{
			Sprite sprite = null;
			// Any present_type not listed leaves sprite null, which hides the icon.
			switch ((Defs.ProductType)data.present_type)
			{
			case Defs.ProductType.DOLL:
				sprite = this.getIcon(0);
				break;
			case Defs.ProductType.PARTS:
				sprite = this.getIcon(1);
				break;
			// Both stone kinds share icon 2, and the four materials share icon 3.
			case Defs.ProductType.STONE_FREE:
			case Defs.ProductType.STONE_CHARGED:
				sprite = this.getIcon(2);
				break;
			case Defs.ProductType.MATERIAL_01:
			case Defs.ProductType.MATERIAL_02:
			case Defs.ProductType.MATERIAL_03:
			case Defs.ProductType.MATERIAL_04:
				sprite = this.getIcon(3);
				break;
			}
			if (sprite)
			{
				this._presentIcon.sprite = sprite;
				this._presentIcon.gameObject.SetActive(true);
			}
			else
			{
				this._presentIcon.gameObject.SetActive(false);
			}
		}
		if (this._dateText != null)
		{
			// Turned back on here because an earlier null row may have hidden it.
			this._dateText.gameObject.SetActive(true);
			DateTime dateTime;
			if (DateTime.TryParse(data.created_at, out dateTime))
			{
				this._dateText.text = string.Format("{0}/{1}/{2}", dateTime.Year, dateTime.Month, dateTime.Day);
			}
			else
			{
				this._dateText.text = string.Empty;
			}
		}
		if (this._titleText != null)
		{
			this._titleText.gameObject.SetActive(true);
			this._titleText.text = data.title;
		}
	}

	private Sprite getIcon(int index)
	{
		// A missing array or out-of-range index gives null, so a short array hides the icon.
		if (this._icons == null)
		{
			return null;
		}
		if (index < 0 || index >= this._icons.Length)
		{
			return null;
		}
		return this._icons[index];
	}

	public void OnClick()
	{
		if (this._presentData == null)
		{
			return;
		}
		this._presentMenu.OpenDialog(this._presentData);
	}
}
