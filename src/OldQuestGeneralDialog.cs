/*
 * Lists past free quests in pages of list_max levels. ShowQuestLevel builds one button per page,
 * up to the player's progress capped by the FREE_QUEST_NUM_MAX config. A page button calls
 * ShowQuestLevelDetail with its index. That method replaces the list with one button per quest,
 * fetched from APIManager for the page's level range once the quest character icons are loaded.
 * After each rebuild, ResetScrollBar returns the list to the top after a short delay.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 過去クエスト選択ダイアログ
/// </summary>
public class OldQuestGeneralDialog : GeneralDialog
{
	//敵一覧のGrid
	[Header("敵一覧のGrid")]
	public VerticalLayoutGroup _OldQuests;

	//過去クエストのプレハブ
	[Header("過去クエストのプレハブ")]
	public OldQuestItem _OldQuestItem;

	//過去クエストのスクロールバー
	[Header("過去クエストのスクロール")]
	public ScrollRect _QuestScrollRect;

	//----
	//タウンへのスクロール
	[Header("タウン")]
	public Town _town;

	/// <summary>
	/// Levels per page.
	/// </summary>
	private int list_max = 20;
	/// <summary>
	/// 自動でスクロールするのでいじらないでください
	/// </summary>
	public void ResetScrollBar()
	{
		// Value 1 is the top of a vertical scrollbar; callers invoke this by name after a delay.
		this._QuestScrollRect.verticalScrollbar.value = 1;
	}

	public void ShowQuestLevel()
	{
		//まず全部削除する
		foreach (Transform ts in _OldQuests.transform)
		{
			Destroy(ts.gameObject);
		}


		MasterDataModel.MstGameConfigs FreeQuestLevelMax = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.FREE_QUEST_NUM_MAX);
		int MaxFreeQuestCount = 0;
		if (FreeQuestLevelMax != null) {
			// Without the config the maximum stays 0, so progress clamps to 0 and no page buttons
			// are built.
			MaxFreeQuestCount = (int)FreeQuestLevelMax.config_value;
		}

		OldQuestItem instance;
		int show_list_start = 0;
		int show_list_end = 0;

		int free_quest_progress_count = ModelManager.UserDataModel.user_param.free_quest_progress;
		//free_quest_progress_countがMax値を超えていたらMax値にする
		if (free_quest_progress_count > MaxFreeQuestCount) {
			free_quest_progress_count = MaxFreeQuestCount;
		}

		//SetActiveでOFFにしたままだと、sizeDeltaが更新されないのでこのタイミングでサイズセットする
		_OldQuests.GetComponent<RectTransform> ().sizeDelta = new Vector2 (100, 300);

		//1つの項目限界を超えることがあるか？
		int button_apply_for = free_quest_progress_count / list_max;

		//1行追加しなきゃいけない
		if (free_quest_progress_count % list_max != 0) {
			// Rounds the page count up; progress 45 gives 45 / 20 = 2 plus 1 for the remainder, so
			// 3 pages.
			button_apply_for += 1;
		}

		//非表示にしておく
		(transform.Find ("RootDialog/Dialog/TextBox/ToggleBattle") as RectTransform).gameObject.SetActive (false);
		(transform.Find ("RootDialog/Dialog/TextBox/ToggleAdventure") as RectTransform).gameObject.SetActive (false);
		(transform.Find ("RootDialog/Dialog/TextBox/ProgressBG") as RectTransform).gameObject.SetActive (false);

		// More than four rows turn the ContentSizeFitter on so the list can grow past its fixed
		// size.
		if (button_apply_for > 4) {
			_OldQuests.GetComponent<ContentSizeFitter> ().enabled = true;
		} else {
			_OldQuests.GetComponent<ContentSizeFitter> ().enabled = false;
		}
		//Max値
		int test_end = button_apply_for * list_max;
		// When the config exists, its value replaces pages × list_max as the cap on the last
		// label. With 3 pages and a max of 50, the labels read 1～20, 21～40 and 41～50.
		MasterDataModel.MstGameConfigs FreeQuestMax = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.FREE_QUEST_NUM_MAX);
		if (FreeQuestMax != null) {
			test_end = (int)FreeQuestMax.config_value;
		}

		//現在の場所までのボタンを作る
		for (var i = 0; i < button_apply_for; i++)
		{
			instance = Instantiate(_OldQuestItem) as OldQuestItem;
			instance.transform.localScale = Vector3.one;
			instance.transform.localPosition = Vector3.zero;
			instance.transform.FindChild ("Button/type_icon").gameObject.SetActive (false);
			instance.transform.SetParent (_OldQuests.transform, false);

			show_list_start = (i * list_max + 1);
			show_list_end = ((i + 1) * list_max);

			show_list_end = Math.Min( test_end,show_list_end);
			instance.SetQuestText (
				"クエストLv " + show_list_start + "～" + show_list_end
			);

			// Copied per iteration so each listener opens its own page.
			int page = i;
			instance.quest_button.onClick.AddListener(
				() => {
				this.ShowQuestLevelDetail(page);
				return;
			}
			);


		}

		Invoke ("ResetScrollBar", 0.2f);
	}


	/// <summary>
	/// 対象ページを表示
	/// </summary>
	public void ShowQuestLevelDetail(int start_level)
	{

		Debug.Log ("_ShowQuestLevelDetail");
		foreach (Transform ts in _OldQuests.transform)
		{
			Destroy(ts.gameObject);
		}

		// Page 2 covers levels 41 to 60, cut to progress; progress 45 gives 41 to 45.
		int show_list_start = (start_level * list_max + 1);
		int show_list_end = (start_level * list_max + list_max);

		//進行度より大きくならないようにする
		if (show_list_end > ModelManager.UserDataModel.user_param.free_quest_progress) {
			show_list_end = ModelManager.UserDataModel.user_param.free_quest_progress;
		}

		_OldQuests.GetComponent<RectTransform> ().sizeDelta = new Vector2 (100, 300);

		// Template for every quest entry. Each button gets this template passed through
		// DeepCopyUtils.DeepCopy, with its own quest put in event_data[0].
		UserDataModel.EventLocaleData FreeQuestBase = new UserDataModel.EventLocaleData ();
		FreeQuestBase.event_type = 3;
		FreeQuestBase.sub_type = 1;
		FreeQuestBase.locale = 1;
		FreeQuestBase.difficulty = 1;
		FreeQuestBase.doll_prefab = "ch0000_00";
		FreeQuestBase.rarity = 1;
		FreeQuestBase.type = 1;
		FreeQuestBase.new_flag = false;
		FreeQuestBase.lock_flag = false;
		FreeQuestBase.event_page =string.Empty;
		FreeQuestBase.event_data = new UserDataModel.EventData[1];
		FreeQuestBase.event_data [0] = new UserDataModel.EventData ();

		//本来はindexから記載する必要はなく、indexは指定無しだと先頭から取得できる
		StartCoroutine (APIManager.Instance.GetQuestList (
			(UserDataModel.GetQuestListResponse res) => {
			// Items are built only after the listed quests' character icons have loaded.
			StartCoroutine (_town.LoadQuestCharaIcons (res.quest_list, () => {
				//生成！

				int count =0;
				OldQuestItem instance;
				foreach (UserDataModel.EventData val in res.quest_list) {
					instance = Instantiate(_OldQuestItem) as OldQuestItem;
					instance.transform.localScale = Vector3.one;
					instance.transform.localPosition = Vector3.zero;
					instance.transform.FindChild ("Button/type_icon").gameObject.SetActive (false);
					instance.transform.SetParent (_OldQuests.transform, false);
					// Page 2, first quest (count 0) gives level 41.
					int quest_number = count +1 + (start_level * list_max);//クエストレベルナンバー

					instance.SetQuestText ("クエストLv " + quest_number);
					UserDataModel.EventLocaleData LocalQuest = (UserDataModel.EventLocaleData)DeepCopyUtils.DeepCopy(FreeQuestBase);
					LocalQuest.event_data[0] = val;
					instance.quest_button.onClick.AddListener(_town.GetQuestEvent(LocalQuest,null));

					count ++;
				}
				// Four or more quests (count + 1 > 4) turn the fitter on.
				int test = count + 1;

				if (test > 4) {
					_OldQuests.GetComponent<ContentSizeFitter> ().enabled = true;
				} else {
					_OldQuests.GetComponent<ContentSizeFitter> ().enabled = false;
				}

				Invoke ("ResetScrollBar", 0.1f);
			}));

		}, show_list_start, show_list_end));
	}
}
