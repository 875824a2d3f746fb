/// <summary>
/// 値とその位置の組。参照型なので、見つからなかった検索は null になる。
/// </summary>
public class rl<T1, T2>
{
	public T1 Value { get; private set; }
	public T2 Index { get; private set; }

	public rl(T1 value, T2 index)
	{
		this.Value = value;
		this.Index = index;
	}
}
