using System.Collections.Generic;
using UnityEngine;

public class DollCompositionListData : InfiniteItemMultiBase
{
	[SerializeField]
	private DollComposition _dollComposition;

	private NodeListView _nodeListView;

	protected override void Awake()
	{
		base.Awake();
		_nodeListView = base.transform.GetComponentInParent<NodeListView>();
	}

	/// <summary>
	/// Fills the pooled row objects for scroll position count; rows past the end of the sorted list
	/// are hidden rather than destroyed so the pool can be reused.
	/// </summary>
	public override void UpdateItem(int count)
	{
		base.UpdateItem(count);
		int num = 0;
		foreach (GameObject item in itemList)
		{
			// currentObjNumber is 1-based, so num3 is the list index and num2 greater than the
			// list count means no data for this row.
			int num2 = currentObjNumber(count, num);
			int num3 = num2 - 1;
			if (num2 > _nodeListView.SortedNodeList.Count)
			{
				item.SetActive(false);
				continue;
			}
			item.SetActive(true);
			UserDataModel.DollParam item2 = (UserDataModel.DollParam)(object)_nodeListView.SortedNodeList[num3];
			ScrollNodeDoll component = item.GetComponent<ScrollNodeDoll>();
			ScrollNodeDoll obj = component;
			int? index = num3;
			UserDataModel.DollParam dollData = item2;
			Sprite nodeIcon = _nodeListView.GetNodeIcon(item2.doll_id);
			Defs.NodeListSortType sortType = _nodeListView.SortType;
			obj.SetDollData(index, dollData, nodeIcon, true, true, sortType);
			// Already chosen materials stay checked and clickable so they can be deselected even
			// when the selection is full.
			if (_dollComposition.CompositionDollIds.Contains(item2.id))
			{
				component.SetCheck(true);
			}
			else
			{
				component.SetCheck(false);
				// Unchosen rows are greyed out and disabled when the doll is in use or locked, or
				// when the selection or the limit-break gauge is already at its maximum.
				if (component.checkUseOrLock() || _dollComposition.IsSelectedMax || _dollComposition.IsLimitOverMax)
				{
					component.ChangeSelectColor(Color.gray, "");
					component.ButtonInteractable(false);
				}
			}
			// Button handlers are rebound every refresh because a pooled row may now show a
			// different doll.
			INodeClickAction[] components = component.GetComponents<INodeClickAction>();
			if (components != null)
			{
				INodeClickAction[] array = components;
				foreach (INodeClickAction nodeClickAction in array)
				{
					nodeClickAction.SetButtonAction();
				}
			}
			num++;
		}
	}

	public List<GameObject> GetItemList()
	{
		return itemList;
	}
}
