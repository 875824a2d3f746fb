using UnityEngine;

/// <summary>
/// InfiniteScroll の行に付けるコンポーネントの基底。
/// 行が表示するデータ番号が変わるたびに UpdateItem が呼ばれる。
/// </summary>
public class InfiniteItemBase : MonoBehaviour
{
	protected virtual void Awake()
	{
	}

	/// <summary>
	/// 行の内容を更新する
	/// </summary>
	/// <param name="count">この行が表示するデータ番号（0始まり）</param>
	public virtual void UpdateItem(int count)
	{
	}
}
