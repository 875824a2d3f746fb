/*
 * Builds one list item per doll in the global game data, giving each item a sprite chosen from the
 * doll's type ID and tying it to its list index. setSelectDollID passes a chosen index on to the
 * global game data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DollListControlBase : UIBase
{
	[SerializeField]
	public RectTransform ListItem;

	public GameObject m_PageControl;

	[SerializeField]
	public List<Sprite> sprImage = new List<Sprite>();

	protected override void Start()
	{
		this.setScrollListItems();
	}

	protected override void Update()
	{
	}

	public void setScrollListItems()
	{
		// Without a prefab nothing is built; items are added on each call and never cleared here.
		if (this.ListItem == null)
		{
			return;
		}
		int count = GlobalGameData.gData.m_gmdata.l_DollList.Count;
		Debug.Log("DollListControlBaseからのnodeData.setTeamIndex");
		for (int num = 0; num < count; num++)
		{
			RectTransform rectTransform = UnityEngine.Object.Instantiate<RectTransform>(this.ListItem);
			// Passing false keeps the prefab's local layout instead of its world position.
			rectTransform.SetParent(base.transform, false);
			GameObject gameObject = rectTransform.gameObject;
			Image image = gameObject.GetComponent<Image>();
			image.sprite = this.debug_getDollSprite(GlobalGameData.gData.m_gmdata.l_DollList[num].i_dollTypeID);
			DollNodeData nodeData = gameObject.GetComponent<DollNodeData>();
			// Team 0 and the loop index tie the item to its doll, with this object passed as the
			// owner.
			nodeData.setTeamIndex(0, num, base.gameObject);
		}
	}

	public void setSelectDollID(int index)
	{
		GlobalGameData.setPzNowSelectDoll(index);
	}

	public Sprite debug_getDollSprite(int idx)
	{
		// Keeps only the last decimal digit of the type ID and caps it at 6, so sprImage needs
		// seven entries; e.g. 23 gives 3, and 19 gives 9, which becomes 6.
		int num = idx / 10;
		num *= 10;
		idx -= num;
		if (idx > 6)
		{
			idx = 6;
		}
		return this.sprImage[idx];
	}
}
