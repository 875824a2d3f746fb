/*
 * Lists seasons from 1 up to the season of the player's current main-story stage, followed by a
 * final free-quest row. Clicking a season row tells the town which season to show and closes the
 * dialog, while the free-quest row switches the town to the free-quest layer instead. The scroll
 * position is reset to the top after the list is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeasonSelectGeneralDialog : GeneralDialog
{
	[Header("敵一覧のGrid")]
	public VerticalLayoutGroup	_OldQuests;
	[Header("過去クエストのプレハブ")]
	public SeasonListItem			_SeasonListItem;
	[Header("過去クエストのスクロール")]
	public ScrollRect			_QuestScrollRect;
	[Header("タウン")]
	public	Town 				_town;

	public int list_max = 20;


	public void ResetScrollBar()
	{
		_QuestScrollRect.verticalScrollbar.value = 1.0f;
	}


	public void ShowQuestSeasonList()
	{
		foreach (Transform n in _OldQuests.transform) 
		{
			Destroy(n.gameObject);
		}

		SeasonListItem seasonListItem;
		int oldQuestCount = 0;


		int lastSeasonNumber = 1;
		// A stage id of 0 means no main-story stage is recorded, so only season 1 is listed.
		// Otherwise the season is found through the stage's story.
		if(ModelManager.UserDataModel.current_mainstory_stage_id != 0){
			lastSeasonNumber = ModelManager.MasterDataModel.GetStory(ModelManager.MasterDataModel.GetStage(ModelManager.UserDataModel.current_mainstory_stage_id).story_id).season;
		}


		int count_insert_quest_layer = lastSeasonNumber;
		for (int i = 0; i < count_insert_quest_layer; i++)
		{

			oldQuestCount++; //シーズン 数
			int quest_season = i + 1;

			UserDataModel.TownInfo info = _town.PrevQuest.GetStoryLayerInfo(quest_season, (int)TownInfoCreater.StoryType.Main, false);
			
			seasonListItem = Instantiate(_SeasonListItem) as SeasonListItem;
			seasonListItem.transform.localScale = Vector3.one;
			seasonListItem.transform.localPosition = Vector3.zero;
			seasonListItem.transform.SetParent(_OldQuests.transform, false);

			seasonListItem.SetQuestSeason(quest_season);

			// Copied per iteration; capturing the shared for-loop variable would make every row
			// pass the last season plus one.
			int season = quest_season;
			seasonListItem.seasonIndex = season;
			seasonListItem.quest_button.onClick.AddListener(() => {
				_town.SetSeasonNo(season);
				SetExecuting(false);
				Close();
			});
		}
		//フリークエスト追加
		seasonListItem = Instantiate(_SeasonListItem) as SeasonListItem;
		seasonListItem.transform.localScale = Vector3.one;
		seasonListItem.transform.localPosition = Vector3.zero;
		seasonListItem.transform.SetParent(_OldQuests.transform, false);
		
		// The free-quest row passes LayerType.Free where the other rows pass a season number.
		seasonListItem.SetQuestSeason((int)TownInfoCreater.LayerType.Free);

		//フリークエストフレーム
		seasonListItem.quest_button.onClick.AddListener(() => {
			_town.SetFreeQuestLayer();
			SetExecuting(false);
			Close();
		});
		++oldQuestCount;
		// サイズは変更
		_OldQuests.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 380);
		// The fitter is switched on here whatever the number of rows.
		_OldQuests.GetComponent<ContentSizeFitter>().enabled = true;
		// The reset is delayed so it happens after the destroyed rows are gone and the new layout
		// is built.
		Invoke("ResetScrollBar", 0.2f);
	}
}
