/*
 * List entry for a quest season that swaps its displayed image by season.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// クエストリストの季節の内容
/// </summary>
public class SeasonListItem : MonoBehaviour 
{
	// クエストのボタン
	[Header("クエストのボタン")]
	public Button quest_button;
	// 季節の画像
	[Header("クエスト表示スプライト")]
	[SerializeField]
	private Image quest_image;
	//季節のID
	[Header("シーズンID")]
	public int seasonIndex = 1;
	[SerializeField]
	[Header("イメージ画像")]
	private List<Sprite> imageList = new List<Sprite>();

	/// <summary>
	/// クエストID設定
	/// </summary>
	/// <param name="_season">季節ID</param>
	public void SetQuestSeason(int _season)
	{
		// Seasons are 1-based: season 1 shows imageList[0], and 0 or a value past the list count
		// throws.
		quest_image.sprite = imageList[_season - 1];
	}
}
