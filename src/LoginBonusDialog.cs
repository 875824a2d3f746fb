/*
 * Shows one login bonus reward in a dialog: Open picks the list entry whose bonus_item_id equals
 * the obtained id, fills the icon and count text from it, then opens the dialog, and either click
 * handler closes it.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LoginBonusDialog : GeneralDialog
{
	[SerializeField]
	private CharaPartsIcon _icon;

	[SerializeField]
	private Text _numberText;

	public void Open(UserDataModel.BonusItemList[] bonus_item_list, int obtain_bonus_id)
	{
		if (bonus_item_list != null && bonus_item_list.Length > 0)
		{
			// If the list is null or empty, or no entry matches, the dialog is never opened.
			UserDataModel.BonusItemList bonusItemList = bonus_item_list.FirstOrDefault((UserDataModel.BonusItemList x) => x.bonus_item_id == obtain_bonus_id);
			if (bonusItemList != null)
			{
				setLoginBonus(bonusItemList);
				Open(isCloseBackGroundEvent: false);
			}
		}
	}

	private void setLoginBonus(UserDataModel.BonusItemList data)
	{
		int goods_type = data.goods_type;
		int goods_id = data.goods_id;
		// Each UI reference is checked with Unity's object-to-bool test, so an unassigned field is
		// skipped instead of throwing.
		if ((bool)_icon)
		{
			_icon.Set(goods_type, goods_id);
		}
		if ((bool)_numberText)
		{
			// A num of 5 is shown as "×5".
			_numberText.text = "×" + data.num;
		}
	}

	public void OnClick_ButtonOk()
	{
		Close();
	}

	public void OnClick_BackGround()
	{
		Close();
	}
}
