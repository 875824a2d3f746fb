using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// サイドストーリーの一覧内の項目を管理
/// </summary>
public class SideStoryQuestItem : MonoBehaviour 
{
	[Header("クエストのテキスト")]
	public Text quest_text;
	[Header("クエストのボタン")]
	public Button quest_button;
	// キャラアイコン
	[Header("キャラアイコン")]
	public Image chara_icon;
	// Newアイコン
	[Header("Newアイコン")]
	public GameObject new_icon;

	/// <summary>
	/// クエスト名を変多
	/// </summary>
	/// <param name="txt">表示するテキスト</param>
	public void SetQuestText(string txt)
	{
		// Sets only the label; the button, character icon and New icon are set up by the caller.
		quest_text.text = txt;
	}
}
