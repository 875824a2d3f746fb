/*
 * Builds a difficulty-selection dialog for an event locale and sends the player's choice on.
 * SetLevel clears the grid and the replay holder, adds a scenario replay button for a cleared
 * locale, then adds one button per difficulty. Each difficulty click records the level on the
 * Town, closes the dialog, and either starts the tutorial stage after a user-data request or runs
 * the Town's quest start. CloseEvent resets header and executing state for event locales on the
 * town map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class LevelSelectGeneralDialog : GeneralDialog 
{
	// レベル選択アイテムの作成のため
	[Header("難易度選択のGrid")]
	public GridLayoutGroup _LevelSelects;
	[Header("難易度のボタン")]
	public Button _LevelSelectItem;
	// 現在選ばれているレベルボタン
	private Button CurrentLevelSelectItem;
	// 選択時の画像
	[Header("選択時の画像")]
	public Sprite selected_sprite;
	// 非選択時の画像
	[Header("非選択時の画像")]
	public Sprite default_sprite;
	private Button ScenarioArchiveItem;
	[Header("シナリオ読み返しボタン")]
	public GameObject _ScenarioArchiveButton;
	// クエスト種別ごとのアイコン
	[Header("クエスト種別のアイコン")]
	public Sprite[] _QuestTypeIcons;
	private bool HeaderHide;
	// タウン
	[Header("タウン")]
	public Town _town;

	/// <summary>
	/// Waits waitTime seconds, then runs action; it only runs when started with StartCoroutine.
	/// </summary>
	IEnumerator DelayMethod(float waitTime, System.Action action) {
		yield return new WaitForSeconds(waitTime);
		action();
	}
	/// <summary>
	/// ダイアログ閉じたとき行う処理
	/// </summary>
	public void CloseEvent()
	{
		string curName = SceneChangeManager.LoadedSceneName;

		// Acts only in town_map, and only for constant or time events whose ep_type is UNKNOWN;
		// both event types are reset the same way.
		if(curName == "town_map")
		{
			if(_town._CurrentEventLocaleData.ep_type == (int)Defs.EPType.UNKNOWN)
			{
				if(_town._CurrentEventLocaleData.event_type == (int)Defs.GameType.CONSTANT_EVENT)
				{
					SetHeaderMove(false);
					SetExecuting(false);
				}
				else if(_town._CurrentEventLocaleData.event_type == (int)Defs.GameType.TIME_EVENT)
				{
					SetHeaderMove(false);
					SetExecuting(false);
				}
			}
		}
	}
		
	/// <summary>
	/// レベル表示をセット
	/// </summary>
	/// <param name="event_locale">イベントのロケール情報</param>
	public void SetLevel(UserDataModel.EventLocaleData event_locale = null)
	{
		foreach(Transform transform in _LevelSelects.transform) {
			Destroy(transform.gameObject);
		}
		foreach(Transform transform in _ScenarioArchiveButton.transform) {
			Destroy(transform.gameObject);
		}

		// A replay entry appears only for a locale that is no longer new and has a nonzero
		// event_script. The grid then sits at y 16 to make room, otherwise at y 74.
		if (!event_locale.event_new_flag && event_locale.event_script != 0) {			//クリアしてたら
			ShowScenarioArchive(true);
			ScenarioArchiveItem = Instantiate(_LevelSelectItem) as Button;
			ScenarioArchiveItem.transform.localScale = Vector3.one;
			ScenarioArchiveItem.transform.localPosition = Vector3.zero;
			ScenarioArchiveItem.transform.SetParent(_ScenarioArchiveButton.transform, false);
			ScenarioArchiveItem.transform.Find("Text").gameObject.GetComponent<Text>().text = "シナリオを再生する";
			ScenarioArchiveItem.transform.Find("type_icon").gameObject.GetComponent<Image>().sprite = _QuestTypeIcons[1];
			ScenarioArchiveItem.onClick.AddListener(() => {
				OnClickScenarioArchive();
			});
			_LevelSelects.transform.localPosition = new Vector3(_LevelSelects.transform.localPosition.x, 16.0f, _LevelSelects.transform.localPosition.z);
		} else {
			ShowScenarioArchive(false);
			_LevelSelects.transform.localPosition = new Vector3(_LevelSelects.transform.localPosition.x, 74.0f, _LevelSelects.transform.localPosition.z);
		}

		foreach(UserDataModel.EventData tmp_event_data in event_locale.event_data) {
			// Copied to a local so each click listener captures its own difficulty entry rather
			// than a shared loop variable.
			var my_event_data = tmp_event_data;
			CurrentLevelSelectItem = Instantiate(_LevelSelectItem) as Button;
			CurrentLevelSelectItem.transform.localScale = Vector3.one;
			CurrentLevelSelectItem.transform.localPosition = Vector3.zero;
			CurrentLevelSelectItem.transform.SetParent(_LevelSelects.transform, false);
			// テキストをセット
			CurrentLevelSelectItem.transform.Find("Text").gameObject.GetComponent<Text>().text = tmp_event_data.difficulty_name + " (" + tmp_event_data.ap_cost + ")";
			// Highlights the button whose entry equals the Town's current event data.
			if(_town._CurrentEventData == tmp_event_data) {
				CurrentLevelSelectItem.GetComponent<Image>().sprite = selected_sprite;
			} else {
				CurrentLevelSelectItem.GetComponent<Image>().sprite = default_sprite;
			}
			CurrentLevelSelectItem.onClick.AddListener(() => {
				_town.ChangeLevel(my_event_data);
				string curName = SceneChangeManager.LoadedSceneName;

				// イベントリワードシーンだったら
				if(curName == "EventReward")
				{
					SetExecuting(false);
					// In EventReward the header's state is sampled before Close: a local y other
					// than 400 counts as hidden. If the scene is still EventReward at the end of
					// the handler, the header is then hidden at once.
					if(UIManager.Instance.commonHeader.transform.localPosition.y != 400f)
					{
						HeaderHide = true;
					}
					else
					{
						HeaderHide = false;
					}
				}

				Close();
				// 新タウンだったらクエスト開始前に確認
				MasterDataModel.MstGameConfigs tutorialStage =  ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.TUTORIAL_STAGE_ID_6);
				// Truncates the configured tutorial stage value to an int and compares it as text
				// with the chosen stage_id; a value of 12.0 gives "12", which matches stage_id 12.
				string name = (int)tutorialStage.config_value + "";
				string stageId = my_event_data.stage_id + "";
				// 新タウンだったら
				if(name == stageId)
				{
					// The callback hides the connecting screen, marks the locale as TUTORIAL, and
					// caches the locale, its first event data and team index 0. It then resets
					// ingame_tutorial_progress to 0 unless it is 7, and loads inGame.
					UIManager.Instance.setVisibleConnectingScreen(true);
					ModelManager.SetCoroutine(APIManager.Instance.setUserData(ModelManager.UserDataModel.user_param,
						delegate (UserDataModel.ResponseChangeName res) {
							UIManager.Instance.setVisibleConnectingScreen(false);

							// フロント的に新タウンの情報を切り替える
							 event_locale.event_type = (int)Defs.GameType.TUTORIAL;
							// キャッシュにセット
							SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", event_locale);
							SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", event_locale.event_data[0]);
							// キャッシュに選択しているチームをセット
							SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("SelectedTeamIndex", 0);

							// ゲームを開始する場合は0からスタートするように
							if(ModelManager.UserDataModel.user_param.ingame_tutorial_progress != 7)
							{
								ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 0;
							}

							// インゲームに遷移
							SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("inGame", SceneChangeManager.LoadingType.Image, true, false);
					}));	
				}
				else
				{
					// クエスト開始前処理
					_town.GetQuestEvent(event_locale, my_event_data)();
				}
				
				if(SceneChangeManager.LoadedSceneName == "EventReward" && HeaderHide)
				{
					UIManager.Instance.commonHeader.Hide(0.0f);
				}
			});
			// Each new button moves to the first sibling slot, so the grid lists event_data in
			// reverse: with entries A, B, C, C appears first.
			CurrentLevelSelectItem.transform.SetSiblingIndex(0);
		}
	}

	public void ShowScenarioArchive(bool show) {
		_ScenarioArchiveButton.SetActive(show);
	}

	/// <summary>
	/// Looks up the stage by the Town's current locale, not the one passed to SetLevel. It marks
	/// the story as an archive replay and caches it with that locale and its first event data
	/// before loading adv.
	/// </summary>
	public void OnClickScenarioArchive() {
		UserDataModel.StoryData tmp_story_data = new UserDataModel.StoryData();
		tmp_story_data.scene_name = ModelManager.MasterDataModel.GetStage(_town._CurrentEventLocaleData.event_script).play_scene;
		tmp_story_data.archive_flag = true;
		SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("StoryData", tmp_story_data);
		SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", _town._CurrentEventLocaleData);
		SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", _town._CurrentEventLocaleData.event_data[0]);
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true, true);
	}
}
