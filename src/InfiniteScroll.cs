/*
 * Keeps a scrolling list cheap by cloning RectItemBase into at most m_instantateItemCount rows and
 * reusing them as the content scrolls. InitItems clears old rows, sizes the content to the full
 * item count and places the clones. Each frame, UpdateItems works out the first visible data
 * position from the scroll offset and the row size. A data position always uses the row in slot
 * position mod row count, and _itemPositions records what each slot last showed, so only changed
 * rows are moved, renamed and passed to their InfiniteItemBase components' UpdateItem.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 使い回しリスト。このオブジェクト（スクロールの中身）の子 RectItemBase を複製して m_instantateItemCount 行まで作り、
/// スクロール位置に合わせて行を並べ替えて使い回す。
/// 行オブジェクトの名前は、その行が表示しているデータ番号（"0", "1", …）。
/// </summary>
public class InfiniteScroll : MonoBehaviour
{
	public enum Direction
	{
		Vertical,
		Horizontal,
	}

	/// <summary>
	/// 行の複製元（このオブジェクトの子。非表示にして残す）
	/// </summary>
	public RectTransform RectItemBase;

	/// <summary>
	/// 作る行の数（画面に収まる行数より多めに）
	/// </summary>
	public int m_instantateItemCount = 9;

	/// <summary>
	/// 並べる向き
	/// </summary>
	public Direction direction = Direction.Vertical;

	/// <summary>
	/// 末尾の次に先頭を並べて回し続ける（バナー用）。行の名前はデータ番号を件数で割った余り
	/// </summary>
	public bool isLoopBanner = false;

	/// <summary>
	/// 現在先頭に表示している行
	/// </summary>
	public GameObject currentItemObj { get; private set; }

	/// <summary>
	/// 一行の大きさ（並べる向きの長さ）
	/// </summary>
	public float ItemScale
	{
		get
		{
			return direction == Direction.Vertical ? RectItemBase.sizeDelta.y : RectItemBase.sizeDelta.x;
		}
	}

	private RectTransform _rectTransform;
	private List<RectTransform> _items = new List<RectTransform>();
	/// <summary>
	/// Data position each row slot last laid out; -1 means the slot has not been laid out yet, so
	/// the next pass always fills it.
	/// </summary>
	private List<int> _itemPositions = new List<int>();
	private int _itemCount;
	private Vector2 _basePosition;
	/// <summary>
	/// The base position is read only on the first InitItems, so rebuilt lists are placed from the
	/// template's first anchored position.
	/// </summary>
	private bool _isBasePositionSet;

	private RectTransform rectTransform
	{
		get
		{
			if (_rectTransform == null)
			{
				_rectTransform = GetComponent<RectTransform>();
			}
			return _rectTransform;
		}
	}

	/// <summary>
	/// スクロールした量（並べる向きに進んだ長さ）
	/// </summary>
	private float scrollPosition
	{
		get
		{
			// Horizontal is negated because the content moves left (negative x) as the list
			// scrolls forward, while vertical content moves up (positive y).
			return direction == Direction.Vertical ? rectTransform.anchoredPosition.y : -rectTransform.anchoredPosition.x;
		}
	}

	/// <summary>
	/// count 件分の行を作って並べる。作り終えたら onDone を呼ぶ
	/// </summary>
	public void InitItems(int count, Action onDone = null)
	{
		DeleteItems();

		if (!_isBasePositionSet)
		{
			_basePosition = RectItemBase.anchoredPosition;
			_isBasePositionSet = true;
		}
		RectItemBase.gameObject.SetActive(false);

		// A negative count is treated as an empty list.
		_itemCount = Mathf.Max(0, count);
		SetContentSize();

		int instantiateCount = GetInstantiateCount(_itemCount);
		for (int i = 0; i < instantiateCount; i++)
		{
			RectTransform item = Instantiate(RectItemBase, transform, false);
			item.gameObject.name = i.ToString();
			item.anchoredPosition = GetItemPosition(i);
			item.gameObject.SetActive(true);
			_items.Add(item);
			_itemPositions.Add(-1);
		}

		UpdateItems(true);

		if (onDone != null)
		{
			onDone();
		}
	}

	/// <summary>
	/// 件数を変えて、表示中の行を更新する（要る行の数が変わるときだけ作り直す）
	/// </summary>
	public void Resize(int count)
	{
		count = Mathf.Max(0, count);
		// Rows are rebuilt only when the needed row count changes: with 9 rows at most, going from
		// 5 to 3 items rebuilds, but going from 20 to 30 keeps the 9 rows.
		if (_items.Count != GetInstantiateCount(count))
		{
			InitItems(count);
			return;
		}
		_itemCount = count;
		SetContentSize();
		UpdateItems(true);
	}

	/// <summary>
	/// 作った行をすべて消す
	/// </summary>
	public void DeleteItems()
	{
		foreach (RectTransform item in _items)
		{
			if (item != null)
			{
				// 同じフレームのうちに名前で探されないよう、親から外してから消す
				item.SetParent(null, false);
				Destroy(item.gameObject);
			}
		}
		_items.Clear();
		_itemPositions.Clear();
		_itemCount = 0;
		currentItemObj = null;
	}

	void Update()
	{
		UpdateItems(false);
	}

	/// <summary>
	/// スクロール位置から表示する範囲を決め、表示するデータの変わった行を並べ直して更新する
	/// </summary>
	private void UpdateItems(bool force)
	{
		int itemNum = _items.Count;
		if (itemNum == 0 || _itemCount == 0)
		{
			return;
		}

		float scale = ItemScale;
		// First visible position from the offset: a scroll of 250 with rows 100 tall gives 2.
		int first = (scale > 0f) ? Mathf.FloorToInt(scrollPosition / scale) : 0;
		if (!isLoopBanner)
		{
			// The clamp stops rows running past the end: with 20 items and 9 rows, first is at
			// most 11, which shows positions 11 to 19.
			first = Mathf.Clamp(first, 0, Mathf.Max(0, _itemCount - itemNum));
		}

		for (int position = first; position < first + itemNum; position++)
		{
			// With 9 rows, position 11 uses slot 2, the same slot that position 2 used.
			int slot = Repeat(position, itemNum);
			if (!force && _itemPositions[slot] == position)
			{
				continue;
			}
			_itemPositions[slot] = position;

			RectTransform item = _items[slot];
			// In a loop banner the data index wraps: with 3 items, position 4 shows item 1 and
			// position -1 shows item 2.
			int index = isLoopBanner ? Repeat(position, _itemCount) : position;
			item.anchoredPosition = GetItemPosition(position);
			item.gameObject.name = index.ToString();
			foreach (InfiniteItemBase itemBase in item.GetComponents<InfiniteItemBase>())
			{
				itemBase.UpdateItem(index);
			}
		}

		currentItemObj = _items[Repeat(first, itemNum)].gameObject;
	}

	/// <summary>
	/// count 件に要る行の数
	/// </summary>
	private int GetInstantiateCount(int count)
	{
		if (count <= 0)
		{
			return 0;
		}
		// A loop banner always builds the full row count, even for fewer items, so the data
		// repeats across the rows.
		return isLoopBanner ? m_instantateItemCount : Mathf.Min(m_instantateItemCount, count);
	}

	private Vector2 GetItemPosition(int position)
	{
		if (direction == Direction.Vertical)
		{
			return _basePosition + new Vector2(0f, -ItemScale * position);
		}
		return _basePosition + new Vector2(ItemScale * position, 0f);
	}

	/// <summary>
	/// 中身の大きさを全件分にする（スクロールできる範囲）
	/// </summary>
	private void SetContentSize()
	{
		if (isLoopBanner)
		{
			// A loop banner keeps its content size, so it can scroll without limit.
			return;
		}
		Vector2 size = rectTransform.sizeDelta;
		if (direction == Direction.Vertical)
		{
			size.y = ItemScale * _itemCount;
		}
		else
		{
			size.x = ItemScale * _itemCount;
		}
		rectTransform.sizeDelta = size;
	}

	private static int Repeat(int value, int length)
	{
		int result = value % length;
		// C# % keeps the sign, so -1 % 9 is -1, and this corrects it to 8.
		return (result < 0) ? result + length : result;
	}
}
