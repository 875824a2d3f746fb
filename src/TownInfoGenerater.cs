/*
 * Builds display data for the town map and quest screens from master story and stage tables, which
 * are loaded lazily on first access. GetStoryLayerInfo gathers one season's type 1 stories plus
 * every type 2 story and turns each into a locale entry whose quest list comes from
 * GetFragmentDetails. It then passes each type group through _getTownLocalData, which keeps only
 * the trailing entries and assigns their slot positions. GetFragmentDetails turns stages into
 * numbered quest titles, and GetQuesstDetail assembles one stage's title, opponents and rewards.
 * The remaining methods build id-to-label maps for story selection lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static UserDataModel;

public class TownInfoGenerater {

    private Dictionary<int, MasterDataModel.MstStory> _stories;
    public Dictionary<int, MasterDataModel.MstStory> Stories {
        get {
            // Null marks the table as not loaded, so if the loader returns null it is called again
            // on the next access.
            if (_stories == null) {
                _stories = ModelManager.MasterDataModel.GetStoryInfo();
            }
            return _stories;
        }
    }

    private Dictionary<int, MasterDataModel.MstStage> _stages;
    public Dictionary<int, MasterDataModel.MstStage> Stages {
        get {
            if (_stages == null) {
                _stages = ModelManager.MasterDataModel.GetStageInfo();
            }
            return _stages;
        }
    }

    /// <summary>
    /// Reading this property triggers the lazy loads of both tables.
    /// </summary>
    public bool HasMasterData {
        get { return Stories != null && Stages != null; }
    }

    #region Town

    public enum LayerType {
        Story = 1,
        Free = 2,
        Event = 3,
    }

    private Dictionary<LayerType, string> _mapNames = new Dictionary<LayerType, string>() {
        { LayerType.Story, "ストーリーレイヤー" },
        { LayerType.Free, "フリークエストレイヤー" },
        { LayerType.Event, "イベントレイヤー" },
    };

    /// <summary>
    /// Slot positions per game type, given in order to the entries kept by _getTownLocalData; each
    /// list's length also sets how many entries one cycle holds.
    /// </summary>
    private Dictionary<Defs.GameType, List<int>> _layerDispCount = new Dictionary<Defs.GameType, List<int>>() {
        { Defs.GameType.MAIN_STORY, new List<int>() { 2, 4, 6, 8 } },
        { Defs.GameType.SIDE_STORY, new List<int>() { 3, 5, 7 } },
        { Defs.GameType.FREE_QUEST, new List<int>() { 1, 2, 4, 6, 8 } },
    };

    /// <summary>
    /// Returns a TownInfo with only default fields when master data or the town table is missing,
    /// or when the town table lacks a Story entry.
    /// </summary>
    public TownInfo GetStoryLayerInfo(int season) {
        TownInfo townInfo = new TownInfo();

        Dictionary<int, MasterDataModel.MstTown> townMaster = ModelManager.MasterDataModel.GetTown();
        if (!HasMasterData || townMaster == null) {
            return townInfo;
        }

        int layerType = (int)LayerType.Story;
        if (townMaster.ContainsKey(layerType)) {
            townInfo.name = _mapNames[LayerType.Story];
            townInfo.map_type = layerType;
            townInfo.map_img = townMaster[layerType].file;
        }
        else {
            return townInfo;
        }

        // Stories are ordered by episode before grouping, and GroupBy keeps that order inside each
        // group, so each type's entries run from lowest episode up; groups come in the order their
        // first member is met.
        var groupLayers = Stories.Select(s => s.Value).Where(w => (w.type == 1 && w.season == season) || w.type == 2).OrderBy(t2 => t2.episode).GroupBy(g => g.type);

        List<TownLocaleData> layers = new List<TownLocaleData>();
        foreach (var group in groupLayers) {
            List<TownLocaleData> layerData = new List<TownLocaleData>();
            foreach (MasterDataModel.MstStory msObj in group) {
                TownLocaleData localeData = new TownLocaleData() {
                    event_type = msObj.type,
                    icon_type = Defs.ProductType.DOLL,
                    icon_id = msObj.doll_img,
                    icon_locale = 0,
                    fragment = msObj.episode,
                    start_date = null,
                    end_date = null,
                    new_flag = false,
                    clear_flag = false,
                    quest_data = null,
                };
                switch ((Defs.GameType)msObj.type) {
                case Defs.GameType.MAIN_STORY:
                    localeData.title = string.Format("Fragment {0} {1}", msObj.episode, msObj.title);
                    break;
                default:
                    localeData.title = msObj.title;
                    break;
                }

                // Only one story id is passed, so GetFragmentDetails sees a single group and
                // Adventure titles get no Fragment prefix.
                List<QuestData> quests = GetFragmentDetails(new int[] { msObj.story_id });
                localeData.quest_data = quests.ToArray();

                layerData.Add(localeData);
            }

            // Replaces the whole group with its trimmed tail; types with no slot list pass through
            // unchanged.
            layerData = _getTownLocalData((Defs.GameType)group.Key, layerData);
            foreach (var layer in layerData) {
                layers.Add(layer);
            }
        }


        townInfo.local_data_list = layers.ToArray();

        return townInfo;
    }


    private List<TownLocaleData> _getTownLocalData(Defs.GameType type, List<TownLocaleData> townLocalData) {

        if (!_layerDispCount.ContainsKey(type)) {
            return townLocalData;
        }

        List<int> dispCounts = _layerDispCount[type];
        int localDataCount = townLocalData.Count;
        // Only the trailing remainder is kept: with 10 main stories and 4 slots, 10 % 4 = 2, so
        // only the last 2 are returned. A count that divides evenly keeps the last full set of slots.
        int noDispCount = (localDataCount - 1) % dispCounts.Count + 1;

        List<TownLocaleData> dispData = new List<TownLocaleData>() { };
        for (int cnt = 0; cnt < noDispCount; cnt++) {
            // Starts at index Count - noDispCount, so slot cnt goes to the cnt-th kept entry; for
            // example, 10 main stories keep indexes 8 and 9 with slots 2 and 4.
            var data = townLocalData[localDataCount - noDispCount + cnt];
            data.icon_locale = dispCounts[cnt];
            dispData.Add(data);
        }

        return dispData;
    }

    #endregion

    #region Screen

    public enum StoryType {
        None = 0,
        Main = 1,
        Side = 2,
        EventSide = 3,
    }

    /// <summary>
    /// Maps each season number that has at least one type 1 story to a season label and a zero
    /// count.
    /// </summary>
    public Dictionary<int, KeyValuePair<string, int>> GetOldMainStoryQuests() {
        var quests = new Dictionary<int, KeyValuePair<string, int>>();

        var groupQuest = Stories.Select(s => s.Value).Where(w => w.type == 1).GroupBy(g => g.season);
        foreach (var group in groupQuest) {
            quests[group.Key] = new KeyValuePair<string, int>("シーズン" + group.Key, 0);
        }

        return quests;
    }

    public Dictionary<int, KeyValuePair<string, int>> GetOldSideStorys(StoryType storyType) {
        var quests = new Dictionary<int, KeyValuePair<string, int>>();

        IEnumerable<MasterDataModel.MstStory> storys;
        switch (storyType) {
        case StoryType.Side: storys = Stories.Select(s => s.Value).Where(w => w.type == 2); break;
        case StoryType.EventSide: storys = Stories.Select(s => s.Value).Where(w => w.type == 2); break;
        default:
            return quests;
        }

        foreach (var story in storys) {
            // Entries sharing a story_id overwrite earlier ones; the label drops the Side Story
            // text and then trims spaces, so 'Side Story 2 Return' becomes '2 Return'.
            quests[story.story_id] = new KeyValuePair<string, int>(story.title.Replace("Side Story", string.Empty).Trim(), 0);
        }

        return quests;
    }


    /// <summary>
    /// Filters type 1 stories by season and, when given, by episode, then passes their dictionary
    /// keys to GetFragmentDetails as story ids and logs each result's title, AP cost and stage id.
    /// </summary>
    public List<QuestData> GetSeasonFragments(int season, int? fragment = null, Defs.QuestCategory questCategory = Defs.QuestCategory.UNKNOWN, bool? isClear = null) {
        var storyInSeason = Stories.Where(w => (w.Value.type == 1 && w.Value.season == season));
        if (fragment != null) {
            storyInSeason = storyInSeason.Where(w => w.Value.episode == fragment && fragment != null);
        }

        var keys = storyInSeason.Select(s => s.Key).ToList();

        var fragmentData = GetFragmentDetails(keys, questCategory, isClear);
        foreach (var frag in fragmentData) {
            Debug.LogError("Title:" + frag.title + ", AP:" + frag.ap_cost + ", StageId:" + frag.stage_id);
        }

        return fragmentData;
    }

    /// <summary>
    /// Stages are ordered by stage_num and grouped by story, and titles are numbered with per-story
    /// Battle and Story counters: one episode 3 story with stages Buttle, Buttle, Adventure yields
    /// 'Fragment 3 バトル1', 'Fragment 3 バトル2' and 'Story 1' before the final reverse.
    /// </summary>
    public List<QuestData> GetFragmentDetails(IList<int> storyIds, Defs.QuestCategory category = Defs.QuestCategory.UNKNOWN, bool? isClear = null) {
        List<QuestData> qDatas = new List<QuestData>();

        if (!HasMasterData) {
            return qDatas;
        }

        // An empty storyIds list matches no stage and yields an empty result.
        var stages = Stages.Select(s => s.Value).Where(w => storyIds.Contains(w.story_id));
        if (category != Defs.QuestCategory.UNKNOWN) {
            stages = stages.Where(w => w.sub_type == (int)category);
        }

        Dictionary<int, Dictionary<string, int>> storyids = new Dictionary<int, Dictionary<string, int>>();
        var stageGroup = stages.OrderBy(o => o.stage_num).GroupBy(g => g.story_id);
        foreach (var group in stageGroup) {
            MasterDataModel.MstStory baseStory;
            if (Stories.ContainsKey(group.Key)) {
                baseStory = Stories[group.Key];
                if (!storyids.ContainsKey(baseStory.story_id)) {
                    storyids[baseStory.story_id] = new Dictionary<string, int>() { { "Battle", 0 }, { "Story", 0 } };
                }
            } else {
                // Stages whose story is absent from the story table produce no quest entries.
                continue;
            }

            foreach (var stage in group) {
                string title = string.Empty;
                // Sub-types other than Buttle and Adventure keep an empty title.
                switch ((Defs.QuestCategory)stage.sub_type) {
                case Defs.QuestCategory.Buttle:
                    title = "Fragment " + baseStory.episode + " バトル" + (++storyids[baseStory.story_id]["Battle"]);
                    break;
                case Defs.QuestCategory.Adventure:
                    title = "Story " + (++storyids[baseStory.story_id]["Story"]);
                    // Counts the story groups in the whole query, so Adventure stages get the
                    // Fragment prefix only when stages from more than one story were requested.
                    if (stageGroup.Count() > 1) {
                        title = "Fragment " + baseStory.episode + " " + title;
                    }
                    break;
                }

                qDatas.Add(new QuestData() {
                    title = title,
                    stage_id = stage.stage_id,
                    ap_cost = stage.ap,
                    new_flag = false,
                    clear_flag = false,
                });
            }
        }

        // Reversing puts the last-built entry first, so within a story the highest stage_num comes
        // first.
        qDatas.Reverse();

        return qDatas;
    }


    //--------------------------------------------
    //QuestSummary用
    //--------------------------------------------
    public QuestDataDetail GetQuesstDetail(int stageId) {

        // Stays null for an unknown stage id, so callers get null rather than an empty detail.
        QuestDataDetail qddObj = null;

        if (Stages.ContainsKey(stageId)) {
            var stage = Stages[stageId];

            qddObj = new QuestDataDetail() {
                ap_cost = stage.ap,
                stage_id = stage.stage_id,
                difficulty_name = string.Empty,
            };

            //Story情報
            if (Stories.ContainsKey(stage.story_id)) {
                var story = Stories[stage.story_id];
                // Main stories get a chapter and episode heading built from season and episode,
                // side stories an Ep. prefix, and other types the bare title; a stage whose story
                // is missing leaves the title unset.
                switch ((Defs.GameType)story.type) {
                case Defs.GameType.MAIN_STORY:
                    qddObj.title = string.Format("第{0}章 {1}話 {2}", story.season, story.episode, story.title);
                    break;
                case Defs.GameType.SIDE_STORY:
                    qddObj.title = string.Format("Ep.{0} {1}", story.episode, story.title);
                    break;
                default:
                    qddObj.title = story.title;
                    break;
                }
            }

            //race情報
            var race = ModelManager.MasterDataModel.GetRace(stage.race_id);
            if (race != null) {
                List<OpponentData> ooObjList = new List<OpponentData>();

                // Opponent ids are slot positions 1 to 3, not a running count, so a missing enemy
                // doll in slot 2 leaves ids 1 and 3.
                var enemyDolls = new List<int>() { race.enemy_doll_1, race.enemy_doll_2, race.enemy_doll_3 };
                for (int cnt = 0; cnt < enemyDolls.Count; cnt++) {
                    var ed = ModelManager.MasterDataModel.GetEnemyDoll(enemyDolls[cnt]);
                    if (ed != null) {
                        ooObjList.Add(new OpponentData() {
                            id = cnt + 1,
                            doll_prefab = ed.doll_prefab,
                            power = ed.total,
                            rarity = ed.rarity,
                            type = ed.type,
                        });
                    }
                }

                // opponent_list and reward_list are assigned only when non-empty; otherwise they
                // keep the new QuestDataDetail's defaults.
                if (ooObjList.Count != 0) {
                    qddObj.opponent_list = ooObjList.ToArray();
                }

                qddObj.story_progress = 0;
            }

            //報酬情報
            List<RewardData> rewardDatas = new List<RewardData>();
            List<MasterDataModel.MstReward> rewards = ModelManager.MasterDataModel.GetReward(stage.reward_id);
            if (rewards != null) {
                // Rewards are sorted by order_no first, so each reward's id is its 1-based
                // position in that order.
                rewards = rewards.OrderBy(o => o.order_no).ToList();
                for (int cnt = 0; cnt < rewards.Count; cnt++) {
                    rewardDatas.Add(new RewardData() {
                        id = cnt + 1,
                        first_flag = rewards[cnt].first_flag,
                        reward_id = rewards[cnt].goods_id,
                        reward_type = rewards[cnt].goods_type,
                        reward_disp_num = "あとで",
                        reward_num = 1
                    });
                }
            }

            if (rewardDatas.Count != 0) {
                qddObj.reward_list = rewardDatas.ToArray();
            }
        }

        return qddObj;
    }

    #endregion

}
