/*
 * Builds town-map layer data and quest detail views by combining story and stage master data with
 * the player's stage progress. The Stories and Stages properties load master tables on first use
 * and cache them, and every query method reads through them. GetStoryLayerInfo groups stories,
 * asks GetFragmentDetails for each story's quests, picks each map icon from progress flags, then
 * assigns map slots through GetTownLocalData. GetQuesstDetail reuses the same fragment lists to
 * compute a percentage, then adds opponent and reward data. Event prefab overrides come from
 * SetCurrentLocalData, which must be called before _getLocalPrefabData can find anything.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using static MasterDataModel;
using static UserDataModel;
using static Defs;
using OpponentData = UserDataModel.OpponentData;
using RewardData = UserDataModel.RewardData;

public class TownInfoCreater
{
	public enum LayerType {
		Story = 1,
		Free = 2,
		Event = 3
	};
	public enum StoryType {
		None = 0,
		Main = 1,// タウン
		Side = 2,// タウン
		EventSide,// イベント
	}
	
	private Dictionary<int, string> _doll_side_titles = new Dictionary<int, string> {
	};
    private Dictionary<LayerType, string> _mapNames = new Dictionary<LayerType, string> {
      { LayerType.Story, "ストーリーレイヤー" },
      { LayerType.Free, "フリークエストレイヤー" },
      { LayerType.Event, "イベントレイヤー" }
    };
	
	/// <summary>
	/// Map slot numbers handed out in order to each story type's entries; the n-th entry kept for a
	/// type gets the n-th number here.
	/// </summary>
	private Dictionary<GameType,List<int>> _layerDispCount = new Dictionary<GameType,List<int>> {
		{ GameType.MAIN_STORY, new List<int>{1,2,4,6,8}},
		{ GameType.SIDE_STORY, new List<int>{3,5,7}},
		{ GameType.FREE_QUEST, new List<int>{1,2,4,6,8}},
	};
	
	/// <summary>
	/// Maximum number of icons placed per story type on the normal layout; GetTownLocalData cuts
	/// the list to this length before taking slots from _layerDispCount.
	/// </summary>
	private Dictionary<GameType,int> _mapIconDispCout = new Dictionary<GameType,int> {
		{ GameType.MAIN_STORY, 5},
		{ GameType.SIDE_STORY, 1},
		{ GameType.FREE_QUEST, 1},
	};

	/// <summary>
	/// Both caches stay null until the matching property is first read; if the master data model
	/// returns null, the next read asks it again.
	/// </summary>
	private Dictionary<int, MstStory> _stories = null;
	private Dictionary<int, MstStage> _stages = null;
	EventLocaleData[] _EventLocaleData =null;
	
	public Dictionary<int, MstStory> Stories {
		get {
			if (_stories == null) {
				_stories = ModelManager.MasterDataModel.GetStoryInfo();
			}
			return _stories;
		}
	}

	public Dictionary<int, MstStage> Stages {
		get {
			if (_stages == null) {
				_stages = ModelManager.MasterDataModel.GetStageInfo();
			}
			return _stages;
		}
	}

	/// <summary>
	/// マスターデータの有効性
	/// </summary>
	public bool HasMasterData {
		get {
			return Stories != null && Stages != null;
		}
	}

	/// <summary>
	/// 現在のシーズンID
	/// </summary>
	public int GetCurrentSeasonInfo() {
		var stage_id = GetCurrentStageID();
		if (stage_id != 0) {
			return Stories[Stages[stage_id].story_id].season;
		}
		return 1;
	}

	public int GetCurrentStageID() {
		return ModelManager.UserDataModel.current_mainstory_stage_id;
	}
	
	public void SetCurrentLocalData(EventLocaleData[] _curEvLocalData) {
		_EventLocaleData = _curEvLocalData;
	}
    /// <summary>
    /// 指定したシーズンのストーリーレイヤー
    /// </summary>
    public TownInfo GetStoryLayerInfo(int season, int storyType=2, bool isNewTown = false) 
	{
		var story_layer = new TownInfo();
        var townMaster = ModelManager.MasterDataModel.GetTown();

		// Without story, stage and town master data the caller gets an empty TownInfo with no name
		// or locale list.
		if (!HasMasterData || townMaster==null)
			return story_layer;
		// マップ情報を取得
		int town_id = 1;
  		if(townMaster.ContainsKey(town_id)){
	        story_layer.name = _mapNames[LayerType.Story];
	        story_layer.map_type = town_id;
	        story_layer.map_img = townMaster[town_id].file;
  		}else{
  			return story_layer;
  		}

		// The query below keeps main stories (type 1) of the requested season plus side stories
		// (type 2) of every season, sorted by episode and then grouped by type, so each group
		// keeps episode order.
		_doll_side_titles.Clear();
		
        // 指定シーズンのFragment(MstStory episode列) 作成
        var stories = Stories
            .Select(s => s.Value)
			.Where( w => ((w.type==1 && w.season == season) || (w.type==2)))
            .OrderBy(t2 => t2.episode)
            .GroupBy(g => g.type);

        // ローカライズデータ作成
        int count = 0;
        var layer_data_list = new List<TownLocaleData>();
        foreach(var storyLebel in stories) {
            // レベル単位で設定
            var tmpTownLocaleData = new List<TownLocaleData>();

            // MainStoryだけの情報リスト作成
            foreach(var story in storyLebel) {
				// Only groups whose type equals storyType produce entries; with the default of 2
				// only side stories reach the map.
				if (story.type!= storyType)
					continue;
                var local_data = new TownLocaleData();
                local_data.event_type = story.type;
                local_data.icon_type = ProductType.DOLL;   // マップ上の表示対象情報
                local_data.icon_id = story.icon;        // マップ上の表示アイコンのドールID
                local_data.icon_locale = 1;                // マップ上の表示位置
                local_data.fragment = story.episode;       // 第○章

                local_data.start_date = null;             // 未使用
                local_data.end_date = null;               // 未使用
                local_data.new_flag = false;      // 未使用
                local_data.clear_flag = false;    // 未使用
                local_data.quest_data = null;              // クエストデータ配列
                // 表示上のタイトル
                switch((GameType)story.type) {
                    // メインストーリー
                    case GameType.MAIN_STORY:
                        local_data.title = String.Format("Fragment {0} {1}", story.episode, story.title);
                        break;
                    // サイドストーリー
                    case GameType.SIDE_STORY:
                        local_data.title = story.title;
                        break;
                    // EventStory
					default:
                        local_data.title = story.title;
                        break;
                }
                // クエストデータ設定
                var quest_data = GetFragmentDetails(new int[] { story.story_id }, Defs.QuestCategory.UNKNOWN );
                local_data.quest_data = quest_data.ToArray();
                local_data.current_flag = false;
                foreach(var q in local_data.quest_data) {
                    if(q.current_flag || q.clear_flag || q.new_flag) {
                        local_data.current_flag = true;
						// current が取れない場合でも正常には動作するか　クラッシュしないか
						// 最新ステートを取得(current)を取得する場合は上記条件部でcurrent==trueにしてIndexを合わせる事
						count = q.stage_id;
						//현재 TownMap Icon 위치 구하기
                        break;                        
                    }
                }
                // A story counts as cleared only when every quest reports clear_flag; stories with
                // no quests are dropped below and never reach this check's result.
                var _clear = true;
                foreach(var q in local_data.quest_data) {
                    if(!q.clear_flag) {
                        _clear = false;
                        break;
                    }
                }
                local_data.clear_flag = _clear;
                if(local_data.quest_data.Length > 0) {
					
					int _sta_id = count;
					
					// The icon is replaced by the prefab of the doll tied to the flagged stage;
					// when count is still 0 the helper returns null.
					local_data.icon_id = GetStageIDtoPrefabname(_sta_id);
					
                    tmpTownLocaleData.Add(local_data);
                }
            }
            // Slot numbers are assigned per type group, so main and side stories each restart from
            // their own first slot.
            tmpTownLocaleData = GetTownLocalData((GameType)storyLebel.Key, tmpTownLocaleData, isNewTown);
            foreach(var td in tmpTownLocaleData) {
                layer_data_list.Add(td);
            }
        }

        story_layer.local_data_list = layer_data_list.ToArray();
        return story_layer;
    }

    /// <summary>
    /// Gives each entry its icon_locale. With isNewTown every entry is kept and numbered 1, 2, 3
    /// and so on. Otherwise the list is cut to the type's cap and slots come from _layerDispCount:
    /// seven main-story entries keep the first five, placed at 1, 2, 4, 6 and 8, while side stories
    /// keep only the first entry, placed at 3. Types missing from the table are returned unchanged.
    /// </summary>
    private List<TownLocaleData> GetTownLocalData(GameType type, List<TownLocaleData> townLocalData, bool isNewTown = false)
	{
		
		if(!_layerDispCount.ContainsKey(type))
		{
			return townLocalData;
		}
		int count = 0;
		
		if(isNewTown == true)
		{
			count = townLocalData.Count;
			
			var result = new List<TownLocaleData>();
			for(int i=0;i<count;i++)
			{
				var data = townLocalData[i];
				// The entry read from the input list is changed in place before being added to the
				// new list.
				data.icon_locale = i+1;
				result.Add(data);
			}
			return result;
		}
		
		var indices = _layerDispCount[type];
		var _townLocalData = townLocalData.Count;
		count = _townLocalData;
		if (count > _mapIconDispCout[type]) {
			count = _mapIconDispCout[type];
		}
		var retTownLocalData = new List<TownLocaleData>();
		for (int i=0; i<count; i++){
			var data = townLocalData[i];
			data.icon_locale = indices[i];
			retTownLocalData.Add(data);
		}
		return retTownLocalData;
	}
	
	/// <summary>
	/// 古い DropDownBox用のメインをロードする
	/// </summary>
	public Dictionary<int, KeyValuePair<string, int>> GetOldMainStoryQuests()
  	{
	    var retm = new Dictionary<int, KeyValuePair<string, int>>();
	    
	    // One dropdown entry per main-story season, keyed by season number, labelled with the
	    // season text plus the number, and paired with 0.
	    var tmpMap = Stories
	      .Select(s => s.Value)
	      .Where(w => w.type==1)
	      .GroupBy(g => g.season);
	  	foreach(var tmpProto in tmpMap) {
	      retm[tmpProto.Key] = new KeyValuePair<string, int>(string.Concat("シーズン")+tmpProto.Key, 0);
	    }
    return retm;
  }
  /// <summary>
  /// 古い DropDownBox用の
  /// タイプ	Side2 Event3 をロードする
  /// </summary>    
	public Dictionary<int, KeyValuePair<string, int>> GetOldSideStorys(StoryType storyType)
  	{
	    var retm = new Dictionary<int, KeyValuePair<string, int>>();

	    var tmpMap = new List<MstStory>();
	    
	    switch(storyType) {
	    	case StoryType.Side:
	    		tmpMap = Stories
		      		.Select(s => s.Value)
		      		.Where(w => w.type==(int)StoryType.Side)
		      		.ToList<MstStory>();
		      	break;
	    	case StoryType.EventSide:
	    		    tmpMap = Stories
		      		.Select(s => s.Value)
		      		.Where(w => w.type==(int)StoryType.Side)
		      		.ToList<MstStory>();
	    		break;
    		default:
    			return retm;
	    }
	    foreach(var tmpProto in tmpMap) {
	      // Keys are story ids; the label is the story title with the "Side Story" text removed
	      // and surrounding spaces trimmed. A repeated story id would overwrite the earlier entry.
	      retm[tmpProto.story_id] = new KeyValuePair<string, int>(tmpProto.title.Replace("Side Story", string.Empty).Trim() , 0);
	    }
	
    	return retm;
  	}
  	
	/// <summary>
	/// Returns the side stories (type 2) tied to one doll, in the order of the cached dictionary;
	/// any storyType other than Side or EventSide gives an empty list.
	/// </summary>
	public List<MstStory> GetSideStorys(StoryType storyType, int doll_id)
  	{
	    var storyData = new StoryData();
	    var retm = new List<MstStory>();

	    IEnumerable<MstStory> tmpMap;
	    switch(storyType) {
	    	case StoryType.Side:
	    	case StoryType.EventSide:
	    		tmpMap = Stories
		      		.Select(s => s.Value)
		      		.Where(w => w.type==(int)StoryType.Side && w.doll_id==doll_id);
		      	break;
    		default:
    			return retm;
	    }
	    foreach(var tmpProto in tmpMap) {
	      retm.Add(tmpProto);
	    }
	    return retm;
  	}
  
  
	// fragment
	public int GetNumFragments() {
        return 0;
    }
   
  
	// fragment session
	public List<QuestData> GetSeasonFragments(StoryType storyType, int season, int? fragment = null, Defs.QuestCategory questCategory = Defs.QuestCategory.UNKNOWN,
                                            bool? isClear = null, bool? isNew = null, bool? isCurrent = null) {
        var stories = Stories
            .Where(w => w.Value.type==(int)storyType && w.Value.season == season);
        if (fragment != null) {
            stories = stories.Where(w => w.Value.episode == fragment && fragment != null);
        }
        var _stories = stories.Select(s => s.Key).ToList();
        var details = GetFragmentDetails(_stories, questCategory, isClear, isNew, isCurrent);

        return details;
    }

	/// <summary>
	/// Builds one QuestData per stage of the given stories, grouped by story and in stage_num order
	/// inside each story, then reverses the whole list so the newest comes first. A null isClear,
	/// isNew or isCurrent means that flag is not checked; otherwise only stages whose progress flag
	/// matches are kept. Stages whose story is missing from Stories are skipped.
	/// </summary>
	public List<QuestData> GetFragmentDetails(IList<int> storyIds, Defs.QuestCategory category = Defs.QuestCategory.UNKNOWN,
                                               bool? isClear = null, bool? isNew = null, bool? isCurrent = null) {

        var results = new List<QuestData>();

        if(!HasMasterData)
            return results;
	
        var stages = Stages
            .Select(s => s.Value)
            .Where(w => storyIds.Contains(w.story_id));
        // クエストカテゴリ
        if (category != Defs.QuestCategory.UNKNOWN) {
            stages = stages.Where(w => w.sub_type == (int)category);
        }
        // 中身
        var tempData = new Dictionary<int, Dictionary<string, int>>();
        var grouped = stages.OrderBy(o => o.stage_num).GroupBy(g => g.story_id);

        foreach(var stgIds in grouped) {
            // story_idの存在チェック
            MstStory story;
            if(Stories.ContainsKey(stgIds.Key)) {
                story = Stories[stgIds.Key];
                // questCategoryごとに独立するように初期化
                if(!tempData.ContainsKey(story.story_id)) {
                    tempData[story.story_id] = new Dictionary<string, int>
                        {   { "Battle", 0 }, { "Story", 0 }
                        };                    
                }
                
            } else {
                continue;
            }
            // 1つのクエスト詳細を作る（カテゴリ攻略あり）
            foreach(var stg in stgIds) {
                // 攻略・ストーリー別 クエスト表示のタイトル対応 ＆ 攻略・ストーリー別 クエスト詳細カウンタ生成
                var _title = string.Empty;
                switch((QuestCategory)stg.sub_type) {
                    // 攻略クエスト
                    case QuestCategory.Buttle:
                        // For episode 3, the second battle stage becomes "第3章 バトル2"; the counter
                        // is incremented before it is read.
                        _title = "第" + story.episode + "章 バトル" + ++tempData[story.story_id]["Battle"];
                        break;
                    // ストーリー
                    case QuestCategory.Adventure:
                        _title = "第" + story.episode + "章 " + ++tempData[story.story_id]["Story"] + "話";
                        // Only when more than one story is listed: story ids strictly between
                        // 2000000 and 3000000 get the "Ep." form with the story title, and all
                        // other ids get the chapter prefix added again in front of the title
                        // already built.
                        if(grouped.Count() > 1){
                        	if(story.story_id > 2000000 && story.story_id < 3000000)
                        	{
	                    	    _title = string.Format("Ep.{0} {1}", story.episode, Stories[story.story_id].title);
                            }
                            else
                            {
	                            _title = "第" + story.episode + "章 " + _title;  
                            }                            	   
                        }                          
                        break;
                }
                var _type = story.type;
                var _sub_type = stg.sub_type;
                bool new_flag = false, clear_flag = false, current_flag = false;
				GetStatusFlags(stg.stage_id, ref new_flag, ref clear_flag, ref current_flag);
                // The counters above were already incremented, so a stage left out by these
                // filters still uses up a quest number.
                if(isClear != null) if(isClear != clear_flag) continue;
                if(isNew != null) if(isNew != new_flag) continue;
                if(isCurrent != null) if(isCurrent != current_flag) continue;
               	results.Add(new QuestData(){
           	            title = _title,
           	            event_type = _type,
           	            sub_type = _sub_type,
           	            stage_id = stg.stage_id,
           	            ap_cost = stg.ap,
                        new_flag = new_flag,
                        clear_flag = clear_flag,
                        current_flag = current_flag
                    });
            }
        }
        // 逆順（新しい順）
        results.Reverse();
        return results;
    }
    /// <summary>
    /// Writes all three flags from the player's stage progress and returns true when the stage has
    /// an entry; otherwise the flags stay false and it returns false.
    /// </summary>
    public bool GetStatusFlags(int stage_id, ref bool _new_flag, ref bool _clear_flag, ref bool _current_flag) {
		_new_flag = false; _clear_flag = false; _current_flag = false;        
		if (ModelManager.UserDataModel.stageprogress_list.ContainsKey(stage_id)) {
	        _clear_flag = ModelManager.UserDataModel.stageprogress_list[stage_id].clear_flag;
	        _new_flag = ModelManager.UserDataModel.stageprogress_list[stage_id].new_flag;
	        _current_flag = ModelManager.UserDataModel.stageprogress_list[stage_id].current_flag;			
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// クエスト詳細を取得する
	/// </summary>
	/// <param name='stageId'>
	/// クエストID
	/// </param>
	public QuestDataDetail GetQuesstDetail(int stageId) {
		QuestDataDetail result = null;
        var fragmentCount = 0;
        var clearCount = 0;
		var progress = 0;

		if(Stages.ContainsKey(stageId)) {

			var stage = Stages[stageId];
			result = new QuestDataDetail() {
                ap_cost = stage.ap,
				stage_id = stage.stage_id,
				difficulty_name = string.Empty,
			};

			// クエスト詳細情報
            if(Stories.ContainsKey(stage.story_id)) {
				var story = Stories[stage.story_id];
			
				// 進捗度・クエストの数
				List<QuestData> fragments;
                // Main stories are measured across every main story that shares this season and
                // episode; other types use this story's stages alone.
                if(story.type == (int)StoryType.Main) {
                    fragments = GetSeasonFragments((StoryType)story.type, story.season, story.episode, QuestCategory.UNKNOWN);
                } else {
                    var _story_id = new List<int>();
                    _story_id.Add(stage.story_id);
                    fragments = GetFragmentDetails(_story_id, QuestCategory.UNKNOWN);
                }
                fragmentCount = fragments.Count;
                // GetFragmentDetails returns newest first, so reversing restores stage order
                // before counting.
                fragments.Reverse();

                // Cleared quests are counted in stage order, and counting stops at the requested
                // stage if it is cleared. Example: four quests with the first two cleared and
                // stageId the second gives 2 of 4.
                foreach(var fragment in fragments) {
                    if(fragment.clear_flag) {
						if(stageId == fragment.stage_id) {
	                        clearCount++;
	                        break;
	                    }
	                    clearCount++;
                    }
                }

                if(fragmentCount > 0) {
					// The percentage is rounded half away from zero: 2 of 4 gives 50, 2 of 3 gives
					// 66.67 and then 67, 1 of 8 gives 12.5 and then 13.
					progress = (int)System.Math.Round((double)((float)clearCount*1f / (float)fragmentCount*1f * 100f), 0, MidpointRounding.AwayFromZero);
                }

                switch((GameType)story.type) {
                    // メインストーリー
                    case GameType.MAIN_STORY:
                        result.title = string.Format("第{0}章 {1}", story.episode, story.title);
                        break;
                    // サイドストーリー
                    case GameType.SIDE_STORY:
                        result.title = string.Format("Ep.{0} {1}", story.episode, story.title);
                        break;
                    // EventStory
					default:
                        result.title = story.title;
                        break;
                }
			}

			// 相手側情報
			var race = ModelManager.MasterDataModel.GetRace(stage.race_id);
			if (race != null) {
				var opponentList = new List<OpponentData>();
				// An opponent's id comes from its enemy slot (1 to 3), not from its place in the
				// list, so a missing second enemy gives ids 1 and 3.
				var enemyIds = new List<int>{race.enemy_doll_1, race.enemy_doll_2, race.enemy_doll_3};
                for(var i = 0; i < enemyIds.Count; i++) {
                    var enemyId = enemyIds[i];
				    var enemy = ModelManager.MasterDataModel.GetEnemyDoll(enemyId);
				    if(enemy != null) {
	                    opponentList.Add(new OpponentData() {
	                        id = i + 1,
	                        doll_prefab = enemy.doll_prefab,
	                        power = enemy.total,
                            rarity = enemy.rarity,
	                        type = enemy.type
	                    });
				    }
                }
				// opponent_list and reward_list are left unset instead of being given empty arrays
				// when nothing was found.
				if (opponentList.Count != 0) {
					result.opponent_list = opponentList.ToArray();
				}
			}

			// フラグメントの進捗度
			result.story_progress = progress;

			// 報酬情報
			var rewardList = new List<RewardData>();
            var rewards = ModelManager.MasterDataModel.GetReward(stage.reward_id);
            if(rewards != null) {
                // Rewards are sorted by order_no first, so the 1-based ids follow that order; the
                // shown amount is max_num as text.
                rewards = rewards.OrderBy(o => o.order_no).ToList();
			    for (var i = 0; i < rewards.Count; i++) {
				    rewardList.Add(new RewardData() {
					    id = i + 1,
					    first_flag = rewards[i].first_flag,
					    reward_id = rewards[i].goods_id,
					    reward_type = rewards[i].goods_type,
					    reward_disp_num = string.Empty + rewards[i].max_num,
					    reward_num = rewards[i].max_num,
				    });
                }
			}
			if (rewardList.Count != 0) {
				result.reward_list = rewardList.ToArray();
			}
		}
		return result;
	}
	
	
	/// <summary>
	/// Returns the event doll prefab for a stage listed in the event locale data, or the given
	/// prefab when no entry matches. The break only leaves the inner loop, so a later event entry
	/// that also lists the stage with another prefab wins.
	/// </summary>
	public string _getLocalPrefabData(int stage_id, string _prefab) {
		string retPrefab = string.Empty;
		retPrefab = _prefab;
		
		if (_EventLocaleData != null)
		{
			foreach(var loc in _EventLocaleData)
			{
				foreach(var dat in loc.event_data) {
					if (stage_id == dat.stage_id) {
						if (_prefab != loc.doll_prefab){
							retPrefab = loc.doll_prefab;
							break;
						}
					}
				}
			}	
			
		} else {
			Debug.Log("eventLocaleData is NULL??");
		}
		
		return retPrefab;
	}
	
	/// <summary>
	/// Finds the stage's doll and returns that doll's prefab name; ids of 0 or below return null
	/// without a lookup.
	/// </summary>
	public string GetStageIDtoPrefabname(int _stage_id) {
		
		if(_stage_id>0){
			var ret = Stages
				.Select(s => s.Value)
				.Where(w => w.stage_id==_stage_id);
			return ModelManager.MasterDataModel.GetDoll(ret.First().doll_id).doll_prefab;
		}
		return null;
	}
	
	/// <summary>
	/// Same lookup as GetStageIDtoPrefabname, returning the stage's doll id, or 0 for ids of 0 or
	/// below.
	/// </summary>
	public int GetStageIDtoDollID(int _stage_id) {
		if(_stage_id>0){
			var ret = Stages
				.Select(s => s.Value)
				.Where(w => w.stage_id==_stage_id);
				
			return ret.First().doll_id;
		}
		return 0;
	}

				
	public void NewStageWave() {
		Debug.Log("test");
	}
}
