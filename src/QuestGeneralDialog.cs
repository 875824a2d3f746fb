/*
 * Fills a quest detail dialog from an EventLocaleData. SetQuest chooses the EventData to show (the
 * one passed in, or the last cleared entry), stores it in _town._CurrentEventData and works out
 * the AP cost. It then branches on event_type to set the button label, progress bar, difficulty
 * and event-page buttons and _headerMove, and finally fills in title, enemies and rewards.
 * SetReward and ShowRewardItem read _town._CurrentEventData, and SetStamina appends to the label
 * saved by SetOKButtonText, so the call order inside SetQuest matters.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestGeneralDialog : GeneralDialog
{
	[Header("敵一覧のGrid")]
	public GridLayoutGroup _Enemys;
	[Header("敵のプレハブ")]
	public GameObject _EnemyItem;
	[Header("報酬一覧のLayoutGroup")]
	public HorizontalLayoutGroup _Rewards;
	[Header("報酬のプレハブ")]
	public GameObject _RewardItem;
	[Header("必要AP")]
	public Text _APValue;
	[Header("タイトルのテキスト")]
	public Text _Title;
	[Header("敵チーム総合力のテキスト")]
	public Text _TeamEnemyPowerValue;
	[Header("敵チームがいなかった場合のテキスト")]
	public GameObject _NoEnemyData;
	[Header("進捗率の背景")]
	public GameObject _ProgressBG;
	[Header("進捗率のテキスト")]
	public Text _ProgressValue;
	[Header("進捗率のパーセンテージ")]
	public Image _ProgressPer;
	[Header("OKボタンのテキスト")]
	public Text _OKButtonText;
	[Header("報酬のスクロール")]
	public ScrollRect _RewardScrollRect; 
	[Header("報酬一覧のテキスト")]
	public Text _RewardTitle;
	[Header("報酬一覧WebViewをひらくためのボタン")]
	public GameObject _RewardWebView;
	[Header("難易度選択のボタン(イベントのみ)")]
	public GameObject _ButtonLevelSelect;
	[Header("イベント詳細のボタン(イベントのみ)")]
	public GameObject _ButtonEventPage;
	[Header("難易度選択のラベル")]
	public Text _TextLevelSelect;
	[Header("難易度の表示")]
	public GameObject _ShowLevel;
	[Header("難易度のラベル")]
	public Text _TextShowLevel;
	[Header("タウン")]
	public 	Town 				_town;
	[Header("バトルやイベントページへのボタン")]
	public RectTransform		_Buttons;
	
	/// <summary>
	/// SetQuest sets this only for EVENT_FOR and EVENT quests, and SetReward offers the reward web
	/// view button only when it is true.
	/// </summary>
	private bool isEventQuest;
	/// <summary>
	/// Label last set by SetOKButtonText, kept so SetStamina can rebuild the text with the AP cost
	/// appended.
	/// </summary>
	private string quest_button_text = string.Empty;
	
	/// <summary>
	/// Returns the index of the last entry with clear_flag set; for flags false, true, true, false
	/// it returns 2. Other event types, and lists with no cleared entry, give 0. event_locale is
	/// read without a null check.
	/// </summary>
	public int GetEventIndex(UserDataModel.EventLocaleData event_locale = null)
	{
		int event_index = 0;
		int clear_index = 0;
		
		if (event_locale.event_type == (int)BattleInfo.Type.EVENT_FOR || event_locale.event_type == (int)BattleInfo.Type.EVENT)
		{
			foreach (UserDataModel.EventData item in event_locale.event_data)
			{
				if (item.clear_flag)
				{
					event_index = clear_index;
				}
				clear_index += 1;
			}
		}
		
		return event_index;
	}

	public void SetQuest(UserDataModel.EventLocaleData event_locale = null, UserDataModel.EventData event_data = null)
	{
		Debug.Log( event_data != null ? event_data.title : string.Empty );
		UserDataModel.EventData data;
		
		if (event_data != null)
		{
			data = event_data;
		}
		else
		{
			// Without an explicit event_data, event_locale.event_data must be non-empty, because
			// index 0 is used even when nothing is cleared.
			data = event_locale.event_data[GetEventIndex(event_locale)];
		}

		// Set before SetReward runs, because ShowRewardItem and the reward web view read the stage
		// id and reward page from it.
		_town._CurrentEventData = data;//報酬サイトで使用

		int stamina = data.ap_cost;
		
		if (ModelManager.UserDataModel.campaign_title != null)
		{
			// APセール中の場合、特定APが2以上なら半額
			if(stamina > 1)
			{
				// During an AP campaign, only EVENT_1 and FREE costs above 1 are halved, using
				// integer division: 5 becomes 2.
				if (event_locale.event_type == (int)BattleInfo.Type.EVENT_1 || event_locale.event_type == (int)BattleInfo.Type.FREE)
				{
					stamina /= 2;
				}
			}
		}

		// The button row is reset to width 340 on every call; only event quests that have an event
		// page widen it to 700 below.
		_Buttons.sizeDelta = new Vector2(340, _Buttons.sizeDelta.y);

		// The cost turns red when it exceeds current AP, for example cost 12 with 10 AP.
		if (stamina > ModelManager.UserDataModel.user_param.ap)
		{
			_APValue.text = "<color=#ef0000>" + stamina + "</color>/" + ModelManager.UserDataModel.user_param.ap;
		}
		else
		{
			_APValue.text = string.Empty + stamina + "/" + ModelManager.UserDataModel.user_param.ap;
		}

		isEventQuest = false;

		if (event_locale.event_type == (int)BattleInfo.Type.EVENT_1)
		{
			if (event_locale.sub_type == (int)Defs.NormalStageType.NORMAL)
			{
				SetOKButtonText("バトル");
			}
			else
			{
				SetOKButtonText("ストーリー");
			}

			_ButtonLevelSelect.SetActive(false);
			_ButtonEventPage.SetActive(false);
			_ShowLevel.SetActive(false);

			SetProgress(data.story_progress);
			_ProgressBG.SetActive(true);

			// _headerMove is assigned for EVENT_1, FREE and the event types. The EVENT_2 branch
			// leaves it unchanged.
			_headerMove = false;
		}
		else if (event_locale.event_type == (int)BattleInfo.Type.EVENT_2)
		{
			if (event_locale.sub_type == (int)Defs.NormalStageType.NORMAL)
			{
				SetOKButtonText("バトル");
			}
			else
			{
				SetOKButtonText("ストーリー");
			}

			_ButtonLevelSelect.SetActive(false);
			_ButtonEventPage.SetActive(false);
			_ShowLevel.SetActive(false);

			SetProgress(data.story_progress);
			_ProgressBG.SetActive(true);
		}
		else if (event_locale.event_type == (int)BattleInfo.Type.FREE)
		{
			SetOKButtonText("バトル");
			
			_ButtonLevelSelect.SetActive(false);
			_ButtonEventPage.SetActive(false);
			_ShowLevel.SetActive(false);
			
			_ProgressBG.SetActive(false);
			
			_headerMove = true;
		}
		else if (event_locale.event_type == (int)BattleInfo.Type.EVENT_FOR || event_locale.event_type == (int)BattleInfo.Type.EVENT)
		{
			SetOKButtonText("バトル");
			
			_ProgressBG.SetActive(false);

			//難易度表示リストの中身が２以上なら表示
			_ButtonLevelSelect.SetActive(false);
			// The difficulty name appears only when the event has more than one difficulty entry.
			if (event_locale.event_data.Length > 1)
			{
				_ShowLevel.SetActive(true);;
				_TextShowLevel.text = data.difficulty_name;
			}
			else
			{
				_ShowLevel.SetActive(false);;
			}

			_ButtonEventPage.SetActive(false);
			if (event_locale.event_page != null && event_locale.event_page.Length > 0)
			{
				_ButtonEventPage.SetActive(true);
				_Buttons.sizeDelta = new Vector2(700, _Buttons.sizeDelta.y);;
			}
			_headerMove = false;
			
			isEventQuest = true;
		}
		
		SetTitle(data.title);
		SetStamina(stamina);

		// Advent boss stages show the no-enemy state even when opponents are listed.
		if (event_locale.sub_type == (int)Defs.NormalStageType.ADVENT_BOSS)
		{
			SetEnemy(null);
		}
		else
		{
			SetEnemy(data.opponent_list);
		}

		if (event_locale.sub_type == (int)Defs.NormalStageType.LOTTERY)
		{
			_RewardTitle.text = "報酬一覧（確率）";
		}
		else
		{
			_RewardTitle.text = "メイン報酬";
		}

		// Before the in-game tutorial is done, story quests show no rewards: the old items are
		// destroyed and SetReward is skipped.
		if (event_locale.event_type == (int)BattleInfo.Type.STORY && ModelManager.UserDataModel.user_param.ingame_tutorial_flag == (int)Defs.TutorialFlag.NOT_YET)
		{
			foreach (Transform n in _Rewards.transform)
			{
				Destroy(n.gameObject);
			}
		}
		else
		{
			SetReward(data.reward_list);
		}

		// This STORY block runs after the shared setup and overrides it. The enemy list is
		// cleared, progress is shown, and the label shows the story text with the raw ap_cost.
		if (event_locale.event_type == (int)BattleInfo.Type.STORY)
		{
			SetEnemy(null);
			_ButtonLevelSelect.SetActive(false);
			_ButtonEventPage.SetActive(false);
			_ShowLevel.SetActive(false);
			
			SetProgress(data.story_progress);
			_ProgressBG.SetActive(true);

			SetOKButtonText("ストーリー");
			SetStamina(data.ap_cost);
			_headerMove = true;
		}
	}

	public void SetProgress(int progress = 0)
	{
		_ProgressValue.text = "進捗:" + progress + "%";
		// Progress is a percentage mapped onto the 0 to 1 fill range, so 75 gives a fill of 0.75.
		_ProgressPer.fillAmount = (float)progress * 0.01f;
	}

	public void SetOKButtonText(string txt)
	{
		_OKButtonText.text = txt;
		quest_button_text = txt;
	}
	
	public void SetStamina(int stamina = 0)
	{
		// With the saved label "バトル" and stamina 5, the button reads "バトル(AP5)".
		_OKButtonText.text = quest_button_text + "(AP" + stamina + ")";
	}

	public void SetTitle(string title = "")
	{
		_Title.text = title;
	}

	/// <summary>
	/// A null list shows the no-enemy placeholder with empty power text. An empty array instead
	/// shows "チーム総合力:0" and hides the placeholder.
	/// </summary>
	public void SetEnemy(UserDataModel.OpponentData[] opponent_list = null)
	{
		foreach (Transform n in _Enemys.transform)
		{
			Destroy(n.gameObject);
		}
		if (opponent_list != null)
		{
			int TeamEnemyPower = 0;
			int SearchTeamEnemy = 0;

			foreach (UserDataModel.OpponentData opponent in opponent_list)
			{
				var enemyItemObj = Instantiate(_EnemyItem) as GameObject;
				enemyItemObj.transform.localScale = Vector3.one;
				enemyItemObj.transform.localPosition = Vector3.zero;
				enemyItemObj.transform.SetParent (_Enemys.transform, false);
				
				EnemyItem enemyItem = enemyItemObj.GetComponent<EnemyItem>();
				
				enemyItem._Power.text = "総合" + opponent.power;
				
				// opponent.type indexes the town's sprite array directly, so it must be within
				// that array's bounds.
				enemyItem._Type.sprite = _town.types[opponent.type];
				
				//キャラのアイコン設定
				_town.SetSprite(enemyItem._Icon, opponent.doll_prefab, enemyItem._Rare, opponent.rarity);
				
				// Powers are summed over all opponents, so 1200 and 800 give 2000. Only the first
				// opponent gets the leader mark.
				TeamEnemyPower += opponent.power;
				
				if(SearchTeamEnemy == 0){
					enemyItem._Leader.SetActive(true);
				}
				
				SearchTeamEnemy++;
			}
			
			_TeamEnemyPowerValue.text = "チーム総合力:" + TeamEnemyPower;
			_NoEnemyData.SetActive(false);
		}
		else
		{
			_TeamEnemyPowerValue.text = string.Empty;
			_NoEnemyData.SetActive(true);
		}
	}

	public void SetReward(UserDataModel.RewardData[] reward_list = null)
	{
		foreach (Transform n in _Rewards.transform)
		{
			Destroy(n.gameObject);
		}

		if (reward_list == null)
		{
			reward_list = new UserDataModel.RewardData[0];
		}

		// The first pass only counts the rewards ShowRewardItem accepts, so the web view decision
		// sees the full count before the second pass caps what is displayed.
		int reward_num = 0;

		foreach (UserDataModel.RewardData reward in reward_list)
		{
			if (ShowRewardItem(reward))
			{
				reward_num++;
			}
		}

		var rewardRectTransform = _Rewards.GetComponent(typeof(RectTransform)) as RectTransform;
		// The reward row gets a fixed 720 by 125 size with its fitter off, so it does not grow
		// with the number of items.
		rewardRectTransform.sizeDelta = new Vector2(720, 125);
		_Rewards.GetComponent<ContentSizeFitter>().enabled = false;

		//報酬一覧WebViewをひらくためのボタン制御
		_RewardWebView.SetActive(false);
		if (isEventQuest && reward_num > 6)
		{
			_RewardWebView.SetActive(true);
			// When the current event has no reward page, the button is shown but cannot be pressed
			// and plays no sound.
			_RewardWebView.GetComponent<Button>().interactable = !(_town._CurrentEventData.reward_page == null);
			_RewardWebView.GetComponent<OnClickSound>().enabled = !(_town._CurrentEventData.reward_page == null);
		}
		
		reward_num = 0;
		foreach (UserDataModel.RewardData reward in reward_list)
		{
			if (ShowRewardItem(reward))
			{
				// Only accepted rewards are counted, and from the seventh one onward they are
				// skipped instead of built.
				reward_num++;
				
				//7件目以降はスキップ
				if (reward_num > 6)
				{
					continue;
				}
				
				var rewardItemObj = Instantiate(_RewardItem) as GameObject;
				rewardItemObj.transform.localScale = Vector3.one;
				rewardItemObj.transform.localPosition = Vector3.zero;
				rewardItemObj.transform.SetParent (_Rewards.transform, false);
				
				RewardItem rewardItem = rewardItemObj.GetComponent<RewardItem>();
				
				// EP rewards hide their amount; all other types show reward_num.
				if (reward.reward_type == (int)Defs.ProductType.EP)
				{
					rewardItem._status.text = string.Empty;
				}
				else
				{
					rewardItem._status.text = string.Empty + reward.reward_num;
				}

				int id = reward.reward_id;
				int type = reward.reward_type;
				
				rewardItem._CharaPartsIcon.Set(type, id, null, false);
				
				if (reward.first_flag)
				{
					rewardItem._new.SetActive(true);
				}
			}
		}
	}

	public void OnClickRewardWebView()
	{
		UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.Town, string.Empty, string.Empty, _town._CurrentEventData.reward_page, Defs.BgType.Black);
	}

	// Excelと同じ条件で表示する
	private bool ShowRewardItem(UserDataModel.RewardData reward)
	{
		// 表示条件②　獲得アイテム０の場合は表示しない

		if (reward.reward_num > 0)
		{
			// Only rewards with a positive amount are shown. A first-clear reward is also hidden
			// once the current stage is recorded as cleared, while a stage with no progress entry
			// shows every positive reward.
			if (ModelManager.UserDataModel.stageprogress_list.ContainsKey(_town._CurrentEventData.stage_id))
			{
				if (ModelManager.UserDataModel.stageprogress_list[_town._CurrentEventData.stage_id].clear_flag && reward.first_flag)
				{
					return false;
				}
				return true;
			}
			return true;
		}
		return false;
	}
}
