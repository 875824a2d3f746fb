/*
 * Binds each pooled row of an infinite-scroll list to a doll from the parent NodeListView's sorted
 * data for doll composition. Rows past the end of the data are hidden. Each remaining row gets its
 * doll data, icon and sort type, and a check when DollComposition already holds the doll. A row
 * whose doll is not chosen is greyed out and disabled when that doll is in use or locked, or when
 * a selection or limit-over cap is reached. Awake must find the parent view before UpdateItem
 * runs.
 */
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

	public override void UpdateItem(int count)
	{
		base.UpdateItem(count);
		int num = 0;
		foreach (GameObject item in itemList)
		{
			// currentObjNumber is 1-based, so index is the list index and objNumber greater than
			// the list count means no data for this row.
			int objNumber = currentObjNumber(count, num);
			int index = objNumber - 1;
			// num only advances for filled rows, so once one row is hidden every later row gets
			// the same number and is hidden too.
			if (objNumber > _nodeListView.SortedNodeList.Count)
			{
				item.SetActive(false);
				continue;
			}
			item.SetActive(true);
			UserDataModel.DollParam dollData = (UserDataModel.DollParam)_nodeListView.SortedNodeList[index];
			ScrollNodeDoll component = item.GetComponent<ScrollNodeDoll>();
			Sprite nodeIcon = _nodeListView.GetNodeIcon(dollData.doll_id);
			Defs.NodeListSortType sortType = _nodeListView.SortType;
			component.SetDollData(index, dollData, nodeIcon, true, true, sortType);
			if (_dollComposition.CompositionDollIds.Contains(dollData.id))
			{
				component.SetCheck(true);
			}
			else
			{
				component.SetCheck(false);
				if (component.checkUseOrLock() || _dollComposition.IsSelectedMax || _dollComposition.IsLimitOverMax)
				{
					component.ChangeSelectColor(Color.gray, "");
					component.ButtonInteractable(false);
				}
			}
			// Re-binds each click action so it picks up the doll just set on this row.
			INodeClickAction[] components = component.GetComponents<INodeClickAction>();
			if (components != null)
			{
				foreach (INodeClickAction nodeClickAction in components)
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
