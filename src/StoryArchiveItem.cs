using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ストーリー一覧内の項目を管理
/// </summary>
public class StoryArchiveItem : MonoBehaviour 
{
	[Header("クエストのテキスト")]
	public Text story_text;
	[Header("クエストのボタン")]
	public Button story_button;

	/// <summary>
	/// テキスト設定
	/// </summary>
	/// <param name="txt">表示するテキスト</param>
	public void SetStoryText(string txt)
	{
		// Sets only the label; the button is wired by the caller.
		story_text.text = txt;
	}
}
