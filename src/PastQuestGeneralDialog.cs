/*
 * Builds the past-quest browser inside a general dialog by reusing one vertical layout for three
 * views: a list of seasons, the main-story quests of one chosen season, and a page of free quests
 * fetched from the server. Each view first destroys the layout's children, then creates one row
 * prefab per entry and wires its button. Selecting a season row replaces the season list with that
 * season's quests. Quest rows get their click actions from the town's GetQuestEvent, and the
 * scroll bar is put back to the top shortly after each rebuild.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PastQuestGeneralDialog : GeneralDialog
{
	[Header("敵一覧のGrid")]
	public VerticalLayoutGroup	_OldQuests;
	[Header("過去クエストのプレハブ")]
	public OldQuestItem			_OldQuestItem;
	[Header("過去クエストのスクロール")]
	public ScrollRect			_QuestScrollRect;
	[Header("タウン")]
	public	Town 				_town;
	[Header("クエスト絞り込みボタン")]
	public Button				_FilterButton;

	/// <summary>
	/// Number of quests per page. ShowQuestSeasonList and ShowQuestSeasonDetail also declare a
	/// local list_max, so inside those two methods only this.list_max means this field.
	/// </summary>
	public int list_max = 20;


	public void ResetScrollBar()
	{
		// A vertical scrollbar value of 1 is the top of the content, so the first rows are shown.
		_QuestScrollRect.verticalScrollbar.value = 1.0f;
	}


	public void ShowQuestSeasonList()
	{
		// Unity's Destroy only takes effect at the end of the frame, so the children can still be
		// enumerated while each one is marked for destruction.
		foreach (Transform n in _OldQuests.transform) 
		{
			Destroy(n.gameObject);
		}

        int free_quest_max = 0;
        // The configured maximum caps how many free quests count toward the page total. Without
        // the config entry the cap stays 0, and the count below drops to 0 as well.
        MasterDataModel.MstGameConfigs data = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.FREE_QUEST_NUM_MAX);
        if (data != null)
            free_quest_max = (int)data.config_value;

        OldQuestItem oldQuestItem;

		int list_max;
		int free_quest_progress = 0;
		int page_quest_progress = 0;

		int count_free_quest_progress = ModelManager.UserDataModel.user_param.free_quest_progress;
		if (count_free_quest_progress > free_quest_max)
            count_free_quest_progress = free_quest_max;

        //クエストボタンを作る
        list_max = count_free_quest_progress / this.list_max;
		// Rounds the page count up. With 45 quests and 20 per page, 45 / 20 = 2 with remainder 5,
		// so the count becomes 3 pages.
		if ((count_free_quest_progress % this.list_max) != 0)
			list_max++;

		// More than four pages switches the ContentSizeFitter on so the content can grow and
		// scroll. Otherwise the fitter is switched off and the content keeps its current
		// RectTransform size.
		if (list_max > 4) {
			_OldQuests.GetComponent<ContentSizeFitter>().enabled = true;
		}
		else{
			_OldQuests.GetComponent<ContentSizeFitter>().enabled = false;
		}

        int free_quest_cap_max = list_max * this.list_max;
        MasterDataModel.MstGameConfigs data1 = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.FREE_QUEST_NUM_MAX);
        if (data1 != null)
        {
			free_quest_cap_max = (int)data1.config_value;
        }

		// One row is created for each season the town reports, numbered from 1.
		int count_insert_quest_layer = _town.GetNumSeasenInfo();
		for(int i = 0;i < count_insert_quest_layer;i++)
		{
			int quest_season = i + 1;

			UserDataModel.TownInfo info = _town.PrevQuest.GetStoryLayerInfo(quest_season, (int)TownInfoCreater.StoryType.Main, false);
			oldQuestItem = Instantiate(_OldQuestItem) as OldQuestItem;
			oldQuestItem.transform.localScale = Vector3.one;
            oldQuestItem.transform.localPosition = Vector3.zero;
			oldQuestItem.transform.SetParent (_OldQuests.transform, false);
			
			page_quest_progress = Math.Min(free_quest_cap_max, page_quest_progress);
			oldQuestItem.SetQuestText("シーズン " + quest_season);
			
			// The loop index is copied into a local for each iteration. A for-loop variable is
			// shared by all iterations, so a lambda that captured i would see its final value when
			// clicked.
			int season = quest_season;
			oldQuestItem.quest_button.onClick.AddListener(() => ShowQuestSeasonDetail(season));
		}
		
		// The reset is delayed so it happens after the deferred destroys and the layout pass for
		// the new rows.
		Invoke("ResetScrollBar", 0.2f);
	}


	/// <summary>
	/// The loop below walks only the season given by season_no, provided it is within
	/// GetNumSeasenInfo(). season_no is also used for the title and for reading local_data_list.
	/// </summary>
	public void ShowQuestSeasonDetail(int season_no)
	{
		foreach (Transform n in _OldQuests.transform) 
		{
			Destroy(n.gameObject);
		}

		// The title label is found by a fixed hierarchy path under this object, so renaming any
		// child on that path makes the lookup return null.
		transform.Find("RootDialog/Dialog/TextBox/ImageTitle/TextTitle").GetComponent<Text>().text = "シーズン" + season_no;
        int free_quest_max0 = 0;
        MasterDataModel.MstGameConfigs data0 = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.FREE_QUEST_NUM_MAX);
        if (data0 != null)
            free_quest_max0 = (int)data0.config_value;

        OldQuestItem oldQuestItem;

		UserDataModel.TownInfo season_info = _town.PrevQuest.GetStoryLayerInfo(season_no, (int)TownInfoCreater.StoryType.Main, false);
		int count_free_quest_progress = season_info.local_data_list.Length;
		if (count_free_quest_progress > free_quest_max0)
			count_free_quest_progress = free_quest_max0;

		int list_max = count_free_quest_progress / this.list_max;
		int free_quest_cap_max = list_max * this.list_max;
        MasterDataModel.MstGameConfigs data = ModelManager.MasterDataModel.GetGameConfig(Defs.GameConfigsId.FREE_QUEST_NUM_MAX);
        if (data != null)
            free_quest_cap_max = (int)data.config_value;

		// From here list_max counts the rows actually created, and that count decides the
		// ContentSizeFitter below.
		list_max = 0;

		int count_insert_quest_layer = _town.GetNumSeasenInfo();
		for(int i = season_no - 1;i < season_no && i < count_insert_quest_layer;i++){
			// Each QuestData returned for the season's main story becomes one row, titled with its
			// own title, in the order returned.
			List<UserDataModel.QuestData> season_all = _town.PrevQuest.GetSeasonFragments( TownInfoCreater.StoryType.Main, (i+1), null, Defs.QuestCategory.UNKNOWN, true, null, null);

			foreach (UserDataModel.QuestData season_detail in season_all)
			{
				oldQuestItem = Instantiate(_OldQuestItem) as OldQuestItem;
				oldQuestItem.transform.localScale = Vector3.one;
				oldQuestItem.transform.localPosition = Vector3.zero;
				oldQuestItem.transform.SetParent (_OldQuests.transform, false);
				oldQuestItem.SetQuestText(season_detail.title);
				
				//クエストボタン処理の為作る
				UserDataModel.EventLocaleData eventLocaleData = new UserDataModel.EventLocaleData()
				{
					event_type = (int) BattleInfo.Type.EVENT_1,
					sub_type = (int)Defs.NormalStageType.NORMAL,
					locale = 4,
					difficulty = 1,
					doll_prefab = "ch0000_00",
					rarity = 1,
					type = 1,
					new_flag = false,
					lock_flag = false,
					event_page = string.Empty,
					event_data = new UserDataModel.EventData[1]
					{
						new UserDataModel.EventData()
					}
					
				};
				
				// The quest's own stage type replaces the template's NORMAL. All other template
				// fields are the same for every row.
				eventLocaleData.sub_type = season_detail.sub_type;
				
				// The placeholder in the one-element event_data array is replaced by the quest
				// detail looked up by stage id.
				eventLocaleData.event_data[0] = convertQuesstDetail_to_EventData(season_detail.stage_id);
				
				// SetQuestDetailLoad runs now, while the list is being built, not on click. Its
				// icon loading starts for every row at once, and only the action it returns is
				// attached to the button.
				oldQuestItem.quest_button.onClick.AddListener( SetQuestDetailLoad(eventLocaleData) );
				
				list_max++;
			}
		}
		// Here the threshold compares quest rows, not pages: more than four rows enables the
		// fitter.
		if (list_max > 4) {
			_OldQuests.GetComponent<ContentSizeFitter>().enabled = true;
		}
		else{
			_OldQuests.GetComponent<ContentSizeFitter>().enabled = false;
		}
		Invoke("ResetScrollBar", 0.2f);
	}


	/// <summary>
	/// Copies title, progress, AP cost, difficulty name and stage id from the detail stored for
	/// stageID into a new EventData. The lookup result is used without a null check, so stageID
	/// must have a stored detail.
	/// </summary>
	public UserDataModel.EventData convertQuesstDetail_to_EventData(int stageID)
	{
		UserDataModel.QuestDataDetail questDetailData = _town.PrevQuest.GetQuesstDetail(stageID);
		UserDataModel.EventData returnData = new UserDataModel.EventData();
		returnData.title			 = questDetailData.title;
		returnData.story_progress 	 = questDetailData.story_progress;
		returnData.ap_cost 			 = questDetailData.ap_cost;
		returnData.difficulty_name	 = questDetailData.difficulty_name;
		// clear_flag is set to true whatever the detail holds.
		returnData.clear_flag		 = true;
		returnData.stage_id			 = questDetailData.stage_id;


		// Opponents and rewards are copied element by element into new arrays of the same length.
		// When a source is null or empty, the field is not assigned and keeps the value EventData
		// starts with.
		if( questDetailData.opponent_list != null && questDetailData.opponent_list.Length > 0 ){
			returnData.opponent_list = new UserDataModel.OpponentData[questDetailData.opponent_list.Length];
			
			for(int i = 0;i < questDetailData.opponent_list.Length;i++){
				returnData.opponent_list[i] = questDetailData.opponent_list[i];
			}
		}
		if( questDetailData.reward_list != null && questDetailData.reward_list.Length > 0 ){
			returnData.reward_list = new UserDataModel.RewardData[questDetailData.reward_list.Length];
			for(int i = 0;i < questDetailData.reward_list.Length;i++){
				returnData.reward_list[i] = questDetailData.reward_list[i];
			}
		}
		return returnData;
	}

	
	public UnityEngine.Events.UnityAction SetQuestDetailLoad( UserDataModel.EventLocaleData eventData )
	{
		// Icon loading runs as a coroutine on this dialog with an empty completion callback, so
		// the returned action does not wait for it. Unity also stops the coroutine if this
		// dialog's object is deactivated first.
		StartCoroutine(
			_town.LoadQuestCharaIcons(eventData.event_data, new Action( () =>{})
		) );
		
		UnityEngine.Events.UnityAction finishTask = _town.GetQuestEvent(eventData);
		return finishTask;
	}


	/// <summary>
	/// Returns an action that, when invoked, starts the quest on the server for
	/// event_data[0].stage_id. On the response it caches story data and switches to the "adv"
	/// scene.
	/// </summary>
	public UnityEngine.Events.UnityAction SetAdventurePartLoad( UserDataModel.EventLocaleData eventData )
	{
		UnityEngine.Events.UnityAction finishTask = new UnityEngine.Events.UnityAction( () => 
		{
			// The null check runs when the action is invoked; with a null eventData the action
			// does nothing.
			if( eventData != null ){


				ModelManager.SetCoroutine(
					APIManager.Instance.StartQuest( (UserDataModel.StartQuestResponse res) =>
					{

						UserDataModel.EventLocaleData eventLocaleData = new UserDataModel.EventLocaleData()
						{
							event_type = (int) BattleInfo.Type.EVENT_1,
							sub_type = (int) Defs.NormalStageType.NORMAL,
							locale = 1,
							difficulty = 1,
							doll_prefab = "ch0000_00",
							rarity = 1,
							type = 1,
							new_flag = false,
							lock_flag = false,
							event_page = string.Empty,
							event_data = new UserDataModel.EventData[1]
							{
								new UserDataModel.EventData()
							}
							
						};

						UserDataModel.EventData eventData0 = new UserDataModel.EventData()
						{
							chapter = 1,
							episode = 1,
							no = 1,
							title = "dummy",
							story_progress = 1,
							ap_cost = 1,
							difficulty_name = "dummy",
							clear_flag = false,
							stage_id = 1,
							opponent_list = null,
							reward_list = null,
						};
						
						UserDataModel.StoryData storyData = new UserDataModel.StoryData();
						// The scene to load comes from the server response, and archive_flag is
						// set to true for every story entered this way.
						storyData.scene_name = res.scene_name;
						storyData.archive_flag = true;
						
						// These cache entries are set before the scene change starts. The cached
						// EventLocaleData is the captured eventData argument, and the cached
						// EventData is its first entry.
						CacheManager.Instance.SetGroupCache("StoryData", storyData);
						CacheManager.Instance.SetGroupCache("EventLocaleData", eventData);
						CacheManager.Instance.SetGroupCache("EventData", eventData.event_data[0]);	
						
						SceneChangeManager.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Default, true, true);
					}, eventData.event_data[0].stage_id)
				);
			}
		} );
		
		return finishTask;
	}


	/// <summary>
	/// start_level is a zero-based page index. With list_max 20, page 1 requests levels 21 to 40;
	/// if free_quest_progress is 33, the upper bound becomes 33.
	/// </summary>
	public void ShowQuestDetailInfo(int start_level)
	{

		OldQuestItem CurrentOldQuestItem ;

		// The old rows are cleared before the request, so the list stays empty until both the
		// quest list and its icons have loaded.
		foreach (Transform n in _OldQuests.transform) 
		{
			Destroy(n.gameObject);
		}
		int min_free_quest_progress = start_level * list_max + 1;
		int max_free_quest_progress = start_level * list_max + list_max;
		if( max_free_quest_progress > ModelManager.UserDataModel.user_param.free_quest_progress ){
			max_free_quest_progress = ModelManager.UserDataModel.user_param.free_quest_progress;
		}
		
		//クエストボタン処理の為作る
		UserDataModel.EventLocaleData FreeQuestBase = new UserDataModel.EventLocaleData()
		{
			event_type = (int) BattleInfo.Type.FREE,
			sub_type = (int) Defs.NormalStageType.NORMAL,
			locale = 1,
			difficulty = 1,
			doll_prefab = "ch0000_00",
			rarity = 1,
			type = 1,
			new_flag = false,
			lock_flag = false,
			event_page = string.Empty,
			event_data = new UserDataModel.EventData[1]
				{
					new UserDataModel.EventData()
				}

		};
		
		// Two coroutines run in sequence: the quest list is fetched for the level range, then
		// icons are loaded for every returned quest, and the rows are built only in the icon
		// callback.
		StartCoroutine(
			APIManager.Instance.GetQuestList((UserDataModel.GetQuestListResponse res) => 
			{
				StartCoroutine( 
					_town.LoadQuestCharaIcons(res.quest_list, new System.Action( () => 
					{
						int i=0;
						foreach(var questData in res.quest_list)
						{
							CurrentOldQuestItem = Instantiate(_OldQuestItem) as OldQuestItem;
							CurrentOldQuestItem.transform.localScale = Vector3.one;
							CurrentOldQuestItem.transform.localPosition = Vector3.zero;
							CurrentOldQuestItem.transform.SetParent (_OldQuests.transform, false);
							
							// Numbering continues across pages. The third quest on page 1 with
							// list_max 20 is labelled level 2 + 1 + 20 = 23.
							int level = i + 1 + start_level * list_max;
							CurrentOldQuestItem.SetQuestText("クエストLv " + level );

							// Each row gets its own EventLocaleData and event_data array, so one
							// row's listener never sees another row's quest. Only the scalar
							// fields are copied from FreeQuestBase.
							UserDataModel.EventLocaleData eventData = new UserDataModel.EventLocaleData()
							{
								event_type = FreeQuestBase.event_type,
								sub_type = FreeQuestBase.sub_type,
								locale = FreeQuestBase.locale,
								difficulty = FreeQuestBase.difficulty,
								doll_prefab = FreeQuestBase.doll_prefab,
								rarity = FreeQuestBase.rarity,
								type = FreeQuestBase.type,
								new_flag = FreeQuestBase.new_flag,
								lock_flag = FreeQuestBase.lock_flag,
								event_page = FreeQuestBase.event_page,
								event_data = new UserDataModel.EventData[1]
							};
							eventData.event_data[0] = questData;
							CurrentOldQuestItem.quest_button.onClick.AddListener( _town.GetQuestEvent(eventData) );
							
							i++;
						}
						
						// After the loop, i is the number of rows, so i + 1 > 4 already enables
						// the fitter when there are four rows.
						int free_quest_progress = i+1;
						if(free_quest_progress > 4){
							_OldQuests.GetComponent<ContentSizeFitter>().enabled = true;
						}
						else{
							_OldQuests.GetComponent<ContentSizeFitter>().enabled = false;
						}
					}
					                                 )
				              )
				);
			}, min_free_quest_progress, max_free_quest_progress
			)
		);
	}
	public void OnClickQuestFilter()
	{
		// The filter dialog is given a title and an OK label. All three callbacks only close it,
		// so no filter state changes here.
		_town._PastQuestFilterGeneralDialog.Set
		(
			"絞り込み", string.Empty,
			"OK", string.Empty,
			() => 
			{  
				_town._PastQuestFilterGeneralDialog.Close(); 
			},
			() => 
			{ 
				_town._PastQuestFilterGeneralDialog.Close(); 
			},
			() => 
			{  	
				_town._PastQuestFilterGeneralDialog.Close(); 
			}
		);

		_town._PastQuestFilterGeneralDialog.SetHeaderMove(false);
		_town._PastQuestFilterGeneralDialog.ShowOkButton();

		_town._PastQuestFilterGeneralDialog.Open(false);
	}
}
