using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 一行に rowNum 個のノードを並べる行。
/// 行の最初の子をノードの複製元とし、その後ろに rowNum 個のノードを並べる（子の 1 番目から rowNum 番目）。
/// </summary>
public class InfiniteItemMultiBase : InfiniteItemBase
{
	/// <summary>
	/// 一行に並べるノードの数
	/// </summary>
	public int rowNum = 4;

	/// <summary>
	/// この行のノード（左から順に）
	/// </summary>
	protected List<GameObject> itemList = new List<GameObject>();

	protected override void Awake()
	{
		base.Awake();
		SetupItemList();
	}

	public override void UpdateItem(int count)
	{
		base.UpdateItem(count);
		// Awake を隠した派生クラスでは、ここで初めてノードを揃える
		SetupItemList();
	}

	/// <summary>
	/// ノードの通し番号（1始まり）。行 count の i 番目は count * ノード数 + i + 1
	/// </summary>
	protected int currentObjNumber(int count, int i)
	{
		return count * itemList.Count + i + 1;
	}

	/// <summary>
	/// 子の 1 番目から rowNum 番目をノードとして集める。足りない分は最初の子を複製して作る
	/// </summary>
	private void SetupItemList()
	{
		if (itemList.Count > 0 || transform.childCount == 0)
		{
			return;
		}
		Transform template = transform.GetChild(0);
		for (int i = 1; i < transform.childCount && itemList.Count < rowNum; i++)
		{
			itemList.Add(transform.GetChild(i).gameObject);
		}
		if (itemList.Count < rowNum)
		{
			while (itemList.Count < rowNum)
			{
				GameObject item = Instantiate(template.gameObject, transform, false);
				item.name = template.name;
				item.SetActive(true);
				itemList.Add(item);
			}
			// 複製元は表示しない
			template.gameObject.SetActive(false);
		}
	}
}
