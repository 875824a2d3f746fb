/// <summary>
/// リストのノードにボタンアクションを設定するコンポーネント（行が使い回されるたびに呼ばれる）
/// </summary>
public interface INodeClickAction
{
	void SetButtonAction();
}
