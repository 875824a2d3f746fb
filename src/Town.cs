/*
 * Drives the town map screen. Start fetches doll, parts, user and town data, loads backgrounds,
 * character icons and banners into sprite caches, builds the season layout, and then draws the
 * current layer; these steps run in a fixed order because SetTown reads those caches. The town has
 * three layers, main story 0, free quest 1 and event 2, and scrolling wraps between them. SetTown
 * destroys every icon and rebuilds the layer, recording each icon in _TownItems by locale. Icon
 * taps get UnityActions that fill a dialog prefab and, on confirm, store EventLocaleData,
 * EventData or StoryData in CacheManager before changing scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using LitJson;
using static Defs;

public partial class Town : MonoBehaviour
{
    /// <summary>
    /// Receives the layer's background in SetTown. It is resized to 1380×720 for seasons after the
    /// first on the main story layer, and to 1280×720 otherwise.
    /// </summary>
    [Header("タウンの背景")]
    public Image town_bg;

    [Header("報酬のアイコン")]
    public RewardItem[] _RewardItems;

    /// <summary>
    /// Anchor parents indexed by locale minus one: locale 1 goes under icons[0] and locale 7 under
    /// icons[6]. CleanTown destroys all their children, including the icons that SetEventDialog
    /// places under icons[0].
    /// </summary>
    [Header("タウン上のアイコン")]
    public GameObject[] icons;

    [Header("属性のアイコン")]
    public Sprite[] types;

    /// <summary>
    /// Indexed directly by rarity in SetSprite, so rarity 1 selects the second element.
    /// </summary>
    [Header("レアのアイコン")]
    public Sprite[] rares;

    [Header("報酬のアイコン")]
    public Sprite[] rewards;

    [Header("クエスト表示用の報酬のアイコン")]
    public Sprite[] quest_rewards;

    [Header("メインストーリーのアイコン(バトル、会話)")]
    public Sprite[] MainStoryIcons;

    [Header("サイドストーリーのアイコン(バトル、会話)")]
    public Sprite[] SideStoryIcons;

    [Header("フリークエストのアイコン(バトル)")]
    public Sprite[] FreeQuestIcons;

    [Header("イベントクエストのアイコン(曜日クエスト、期間クエスト、突発クエスト)")]
    public Sprite[] EventQuestIcons;

    /// <summary>
    /// Instantiated for every quest, side story, tutorial and event icon. The instance must carry
    /// TownItem and Button components, which the placement methods fetch with GetComponent.
    /// </summary>
    [Header("タウンアイコンのプレハブ")]
    public GameObject town_item;

    [Header("準備中アイコンのプレハブ")]
    public GameObject town_no_item;

    /// <summary>
    /// Receives its quest data in GetQuestEvent and again in ChangeLevel when the difficulty
    /// changes.
    /// </summary>
    [Header("クエストダイアログのプレハブ")]
    public QuestGeneralDialog _QuestGeneralDialog;

    [Header("シーズン選択ダイアログのプレハブ")]
    public SeasonSelectGeneralDialog _SeasonSelectGeneralDialog;

    [Header("フラグメントクエストダイアログのプレハブ")]
    public FragmentQuestGeneralDialog _FragmentQuestGeneralDialog;

    [Header("サイドストーリークエストダイアログのプレハブ")]
    public SideStoryGeneralDialog _SideStoryQuestGeneralDialog;

    [Header("イベントダイアログのプレハブ")]
    public EventQuestGeneralDialog _EventQuestGeneralDialog;

    [Header("過去クエストダイアログのプレハブ")]
    public OldQuestGeneralDialog _OldQuestGeneralDialog;

    [Header("メインストーリー過去クエストダイアログのプレハブ")]
    public PastQuestGeneralDialog _PastQuestGeneralDialog;

    [Header("過去クエストダイアログの絞り込み用のプレハブ")]
    public PastQuestFilterGeneralDialog _PastQuestFilterGeneralDialog;

    [Header("難易度選択ダイアログのプレハブ")]
    public LevelSelectGeneralDialog _LevelSelectGeneralDialog;

    [Header("イベント選択用のプレハブ")]
    public GameObject _EventQuestItem;

    [Header("イベント選択用のプレハブ(EP)")]
    [SerializeField]
    public GameObject _EventEPQuestItem;

    /// <summary>
    /// Its children are destroyed at the start of every _SetEventTown call, whatever layer is
    /// shown.
    /// </summary>
    [Header("イベント一覧")]
    public GameObject _EventList;

    [Header("イベント一覧")]
    public ScrollRect _EventScrollRect;

    [Header("イベントの表示(左)")]
    public GameObject _LeftEvent;

    [Header("イベントの表示(右)")]
    public GameObject _RightEvent;

    [Header("レイヤー移動ボタン(左)")]
    public Button _LeftButton;

    [Header("レイヤー移動ボタン(右)")]
    public Button _RightButton;

    [Header("シーズン選択ボタン")]
    public Button _SeasonSelectButton;

    /// <summary>
    /// Active on the main story and free quest layers after the tutorial. Its active state decides
    /// whether SetTown checks the New badge.
    /// </summary>
    [Header("シーズン表示の部分")]
    public GameObject _FragmentSelect;

    [Header("過去クエスト")]
    public GameObject _QuestHistory;

    [Header("デバッグメニュー")]
    public GameObject _DebugMenu;

    [Header("デバッグボタン")]
    public Button _DebugButton;

    [Header("デバッグエリア")]
    public GameObject _DebugArea;

    [Header("シナリオ選択のドロップダウン")]
    public Dropdown _Dropdown;

    [Header("バトルデバッグメニュー")]
    public GameObject _BattleDebugMenu;

    [Header("バトル選択のドロップダウン")]
    public Dropdown _BattleDropdown;

    [Header("バトル選択のドロップダウンのラベル")]
    public Text _BattleDropDownLabel;

    [Header("チュートリアルアイコンのフレーム")]
    public Sprite _TutorialIconFrame;

    /// <summary>
    /// Optional: SetTown calls CheckTownLayer on it only when it is assigned.
    /// </summary>
    [Header("イベントレイヤ移動ボタン")]
    public EventTransitionIcon _EventTransition;

    /// <summary>
    /// Its fragment view is shown only on the main story layer once the in-game tutorial has ended.
    /// </summary>
    [Header("タウンのフラグメント表示")]
    public NewTown _NewTown;

    [Header("左下バナー")]
    public GameObject _BannerButton;

    /// <summary>
    /// Hidden at the start of CallApi and shown only when the parts scan there reaches its
    /// threshold.
    /// </summary>
    [SerializeField]
    GameObject _tutorial4;

    /// <summary>
    /// Taken from the cache in Start and replaced whenever a quest or level-select action runs.
    /// ChangeLevel and OnClickButtonEventPage read it, so it must be set before either runs.
    /// </summary>
    [HideInInspector]
    public UserDataModel.EventLocaleData _CurrentEventLocaleData;       //クエストダイアログで表示する詳細
    [HideInInspector]
    public UserDataModel.EventData _CurrentEventData;                   //クエストダイアログで表示する難易度
    /// <summary>
    /// Set true in TownStoryInfoCreaterHistory and in SetTown, and passed to every layer query on
    /// the creator.
    /// </summary>
    [HideInInspector]
    public bool IsNewTown;
    /// <summary>
    /// Keyed by doll prefab name and filled only by LoadIcons. SetSprite leaves an image unchanged
    /// when its name has not been loaded.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Sprite> _Chara_Icons = new Dictionary<string, Sprite>();              //キャラのアイコンリスト
    [HideInInspector]
    public Dictionary<string, Sprite> _Chara_Keys = new Dictionary<string, Sprite>();               //キャラのアイコンリスト
    [HideInInspector]
    public Dictionary<string, Sprite> _Banner_Keys = new Dictionary<string, Sprite>();               //バナーのリスト
    /// <summary>
    /// Scratch list that LoadCharaIcons refills on each call; duplicate names are dropped when it
    /// is iterated.
    /// </summary>
    private List<string> _TownBGList = new List<string>();

    /// <summary>
    /// Keyed by file name. SetTown indexes it by the layer's map_img, and a missing key throws
    /// KeyNotFoundException, so LoadCharaIcons must finish first.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Sprite> _Town_BGs = new Dictionary<string, Sprite>();                 //タウンの背景リスト

    /// <summary>
    /// Keyed by banner_img. Only textures that loaded as non-null are added.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Sprite> _Town_Banners = new Dictionary<string, Sprite>();             //タウンのバナーリスト

    /// <summary>
    /// Layer indices run from town_layer_min to town_layer_max inclusive. FragmentTownInfo
    /// therefore has town_layer_max + 1 slots, and the scroll buttons wrap between these two ends.
    /// </summary>
    int town_layer_max = 2;         //タウン上に表示する一番右のレイヤーの番号
    int town_layer;                 //現在スクロール位置のレイヤーのインデックス
    int town_layer_min = 0;         //タウン上に表示する一番左のレイヤーの番号
    /// <summary>
    /// These fields give the layer index for free quests, events and the main story. The
    /// QuestHistory switch in SetTown and the switch in SetBattleDebug use the literals 0, 1 and 2,
    /// which match these defaults.
    /// </summary>
    int town_free_quest_layer = 1;
    protected int town_event_quest_layer = 2;
    int town_main_story_layer = 0;
    int town_locale_max = 8;
    int town_event_max = 10;
    /// <summary>
    /// Caption of the scenario chosen in the debug dropdown. OnClickButtonArchive does nothing when
    /// it equals one of the split entries of _AdvScenarios.
    /// </summary>
    string ArchiveScenarioName = "==========Main Story==========";
    string DefalutArchiveScenarioName = "==========Main Story==========";
    /// <summary>
    /// Fallback doll IDs. yuni_id supplies the side story icon when the stage has no prefab name,
    /// and anna_id supplies the event shortcut icon when no event has a doll. LoadCharaIcons
    /// preloads both.
    /// </summary>
    int yuni_id = 10029301;
    int anna_id = 10000201;
    /// <summary>
    /// Together these give EnebleClickEvent its window: a tap is accepted only when at least
    /// ClickDeley seconds have passed since the last accepted tap.
    /// </summary>
    DateTime LastClickTime = DateTime.Now;
    float ClickDeley = 1.0f;
    /// <summary>
    /// SetTown shows the New badge on the season selector when the current main story stage
    /// resolves to this stage and its progress entry is still flagged new.
    /// </summary>
    int season2_first_stage_id = 12020101;

    UserDataModel.EventLocaleData _CurrentEventLocaleDataBackup;
    UserDataModel.EventData _CurrentEventDataBackup;
    /// <summary>
    /// Set by the first banner tap whose banner has an ep_id. Later taps of that kind then return
    /// at once, and this class never clears the flag.
    /// </summary>
    bool isBannerTap = false;

    /// <summary>
    /// Set when a story quest start succeeds and its scene change begins. From then on
    /// EnebleClickEvent refuses every tap.
    /// </summary>
    [HideInInspector]
    public bool ADVProcessing = false;

    /// <summary>
    /// The outer key is the icon's locale and the inner key is its insertion order within that
    /// locale (0, 1, 2…). CleanTown replaces the dictionary with an empty one, so it holds only the
    /// layer drawn last.
    /// </summary>
    [HideInInspector]
    public Dictionary<int, Dictionary<int, TownItem>> _TownItems;    //イベントのアイコン情報

    string footer_text = string.Empty;        //フッターに表示する文字列
    string layer_name = string.Empty;         //タイトル部分に表示する文字列

    [HeaderAttribute("シナリオを管理するプレハブ")]
    public AdvScenarios _AdvScenarios;

    TimeSpan start_ts;
    TimeSpan end_ts;

    int MainStoryMax = 52;

    bool SetTownIcon = false;
    bool SetEventIcon = false;
    /// <summary>
    /// One entry per layer, indexed by layer number. Set from the API in Start, or by SetDebugData,
    /// and read by every placement method.
    /// </summary>
    UserDataModel.TownInfoParam[] town_info;                       //表示するクエスト情報

    [HideInInspector]
    public UserDataModel.StoryArchiveParam[] archive_list;          //クリアしたクエストの履歴情報

    /// <summary>
    /// Built by TownStoryInfoCreaterHistory and null until then; LoadFragmentCharaIcons checks for
    /// null before using it.
    /// </summary>
    TownInfoCreater town_info_history_creator;
    /// <summary>
    /// Only one slot is ever filled: the current layer's slot in TownStoryInfoCreaterHistory, or
    /// slot town_layer_min in SetSeasonNo.
    /// </summary>
    UserDataModel.TownInfo[] FragmentTownInfo;
    /// <summary>
    /// Story layer info of kind 2 for the chosen season. _SetSideStoryTown draws at most one icon
    /// from it.
    /// </summary>
    UserDataModel.TownInfo FragmentSideStoryInfo;

    bool DebugShowStatus = false;

    // 現在表示中のシーズン
    int _nowSelectSeason = 1;
    /// <summary>
    /// _currentSeason is copied from _nowSelectSeason only in TownStoryInfoCreaterHistory, while
    /// SetSeasonNo changes just _nowSelectSeason. _maxSeason receives the highest season found in
    /// master data.
    /// </summary>
    int _currentSeason = 1;
    int _maxSeason = 1;
    /// <summary>
    /// Season of the cached event's stage when that event is type 1 with a stage ID; otherwise 0. A
    /// value of 0 makes TownStoryInfoCreaterHistory ask the creator for the current season.
    /// </summary>
    int _back_current_season;

    /// <summary>
    /// Town_Layer and TownLayer both return town_layer. Only SetTownButton, the two scroll buttons,
    /// SetFreeQuestLayer and SetSeasonNo change it.
    /// </summary>
    public int Town_Layer
    {
        get { return town_layer; }
    }

    public TownInfoCreater PrevQuest
    {
        get { return town_info_history_creator; }
    }

    public UserDataModel.TownInfo[] Fragments
    {
        get { return FragmentTownInfo; }
    }

    public int TownLayer
    {
        get { return town_layer; }
    }

    public int NowSeason
    {
        get { return _nowSelectSeason; }
        set { _nowSelectSeason = value; }
    }

    public int CurrentSeason
    {
        get { return _currentSeason; }
        set { _currentSeason = value; }
    }

    public int MaxSeason
    {
        get { return _maxSeason; }
        set { _maxSeason = value; }
    }

    /// <summary>
    /// デバッグ表示ボタンをタップした時のイベント
    /// </summary>
	public void OnClickDebugButton()
	{
        // DebugShowStatus records the last requested state. False slides _DebugArea to local y 0
        // and relabels the button; true slides it back to y -120. Both moves take 0.5 s.
        if(!DebugShowStatus)
        {
            _DebugButton.transform.Find("Text").GetComponent<Text>().text = "デバッグ機能非表示";
            iTween.MoveTo(_DebugArea, iTween.Hash("y", 0, "time", 0.5f, "islocal", true));
        }else
        {

            _DebugButton.transform.Find("Text").GetComponent<Text>().text = "デバッグ機能表示";
            iTween.MoveTo(_DebugArea, iTween.Hash("y", -120, "time", 0.5f, "islocal", true));
        }
        DebugShowStatus = !DebugShowStatus;
    }


    /// <summary>
    /// キャラ情報の取得
    /// </summary>
    /// <returns>The api.</returns>
    IEnumerator CallApi()
    {
        // Counts parts with a non-zero connector_id, but only after the in-game tutorial has
        // ended. When the count passes 2 and the second tutorial is unfinished, the second
        // tutorial flag is raised and _tutorial4 is shown; isGetSecondParts then stops further
        // checks. Example: parts with connector IDs 0, 3, 5 and 8 give counts 1, 2 and 3, so it
        // triggers on the last one.
        int SecondCount = 0;
        _tutorial4.SetActive(false);
        isGetSecondParts = false;
        // キャラリスト取得
        yield return ModelManager.SetCoroutine(APIManager.Instance.GetDollList((UserDataModel.GetDollListResponse res) =>
        {
            return;
        }));
        // チップリスト取得
        yield return ModelManager.SetCoroutine(APIManager.Instance.GetPartsList((UserDataModel.GetPartsListResponse res) =>
        {
            foreach (var parts in res.parts)
            {
                if (!isGetSecondParts && TutorialManager.checkEndTutorial(TutorialFlg.INGAME))
                {
                    MasterDataModel.MstParts mstParts = ModelManager.MasterDataModel.GetParts(parts.parts_id);
                    if (mstParts.connector_id != 0)
                    {
                        SecondCount++;
                        if (SecondCount > 2 && !TutorialManager.checkEndTutorial(TutorialFlg.SECOND))
                        {
                            isGetSecondParts = true;
                            TutorialManager.SecondTutorial = true;
                            _tutorial4.SetActive(true);
                        }
                    }
                }
            }
        }));
        yield break;
    }

	/// <summary>
	/// Order matters here. town_layer is set before town info arrives, sprite caches load before
	/// the cached event is read, stage progress arrives before the season layout is built, and that
	/// layout's icons load before SetTown runs. CallApi, the tutorial save and the user data
	/// request are started without waiting for them.
	/// </summary>
	void Start () 
	{
        isGetSecondParts = false;
        ModelManager.SetCoroutine(CallApi());

        UIManager.Instance.commonHeader.BackButton.SetAction(OnPressedBackButton);

        ModelManager.Instance.StartCoroutine(
            TutorialManager.savePassAdvTutorial(TutorialADVFlg.Ingame, () => { })
        );

        ModelManager.SetCoroutine(APIManager.Instance.GetUserData(false, (UserDataModel.UserDataResponse user_res) =>
        {
            
        }));

        _DebugArea.SetActive(false);

        SetTownButton();

        StartCoroutine(APIManager.Instance.GetTownInfo((UserDataModel.GetTownInfoResponse res) =>
        {
            // Assigns the array reference held by the user model; the placement methods index it
            // by layer.
            town_info = ModelManager.UserDataModel.towninfo_params;

            StartCoroutine(LoadCharaIcons(() =>
            {
                // Stays null when no event was cached, and SetTown skips a null action.
                Action finish = null;
                // Reads the event that an earlier scene left in the group cache; the result can be
                // null.
                this._CurrentEventLocaleData = (UserDataModel.EventLocaleData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventLocaleData", true);
                this._CurrentEventData = (UserDataModel.EventData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventData", true);

                if (this._CurrentEventLocaleData != null)
                {
                    this._CurrentEventLocaleDataBackup = this._CurrentEventLocaleData;
                    this._CurrentEventDataBackup = this._CurrentEventData;
                    // Only event type 1 with a non-zero stage ID yields a season, found by
                    // following stage, then story, then season in master data.
                    if (this._CurrentEventLocaleData.event_type == 1 && this._CurrentEventLocaleData.event_data[0].stage_id != 0)
                    {
                        _back_current_season = ModelManager.MasterDataModel.GetStory(ModelManager.MasterDataModel.GetStage(this._CurrentEventLocaleData.event_data[0].stage_id).story_id).season;
                    }
                    finish = () =>
                    {
                        bool isMove = false;
                        // 一定期間のイベント
                        if (this._CurrentEventLocaleData.event_type == 4 || this._CurrentEventLocaleData.event_type == 5)
                        {
                            System.TimeSpan start_ts = this._CurrentEventLocaleData.start_date.Value - DateTime.Now;
                            System.TimeSpan end_ts = this._CurrentEventLocaleData.end_date.Value - DateTime.Now;
                            if (start_ts.TotalSeconds < 0 && end_ts.TotalSeconds > 0)
                            {
                                isMove = true;
                                this.GetEventMoveLayer()();
                            }
                            else
                            {
                                // 時間外なので見送り
                                isMove = false;
                            }
                        }
                    };
                }

                // The season layout depends on stage progress, so it is built inside this
                // callback.
                ModelManager.SetCoroutine(APIManager.Instance.GetStageProgressData((UserDataModel.GetStageProgressResponse user_res) =>
                {
                    // シーズン
                    this.TownStoryInfoCreaterHistory(_back_current_season);

                    // Loads icons for the slot that TownStoryInfoCreaterHistory has just filled,
                    // FragmentTownInfo[town_layer].
                    StartCoroutine(LoadFragmentCharaIcons(FragmentTownInfo[town_layer].local_data_list, () =>
                    {

                        SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading(SceneChangeManager.LoadingType.Default);

                        SetTown(finish);

                        // 遷移後にイベントダイアログを開くように要求があった為、Townの読み込み完了後にフラグを見て開く。
                        if (ModelManager.UserDataModel.townEventDialogOpen == true)
                        {
                            SetEventDialog();
                            // Cleared after use so that a later reload of the town does not open
                            // the dialog again.
                            ModelManager.UserDataModel.townEventDialogOpen = false;
                        }
                    }));
                }));
            }));
        }));
	}

    public void Update()
    {
    }

    #region Town User Events

    /// <summary>
    /// タウンに表示するメインストーリー、サイドストーリー関連イベントを初期化
    /// </summary>
    public void TownStoryInfoCreaterHistory(int select_season = 0)
    {
        // Creates a new creator on each call. A non-zero select_season takes precedence; 0 falls
        // back to the creator's current season. Example: Start passes 2 for a cached season-2
        // event, so season 2 is shown and CurrentSeason becomes 2.
        IsNewTown = true;
        int num = GetNumSeasenInfo();
        MaxSeason = num;

        town_info_history_creator = new TownInfoCreater();

        // ダイアログでシーズンを指定して来る場合があるので判定
        if (select_season != 0)
        {
            _nowSelectSeason = select_season;
        }
        else
        {
            _nowSelectSeason = town_info_history_creator.GetCurrentSeasonInfo();
        }

        num = _nowSelectSeason;
        CurrentSeason = _nowSelectSeason;
        int fragment_fum = GetNumFragmentInfo(num);

        // The creator receives the main story layer's event list before any layer info is
        // requested from it.
        town_info_history_creator.SetCurrentLocalData(town_info[town_main_story_layer].event_list);

        // A new array on each call. Only the current layer's slot is filled, so the other slots
        // stay null until SetSeasonNo writes slot town_layer_min.
        FragmentTownInfo = new UserDataModel.TownInfo[town_layer_max + 1];

        // Kind 1 is requested here and kind 2 for the side story below; both use the same season.
        FragmentTownInfo[town_layer] = town_info_history_creator.GetStoryLayerInfo(num, 1, IsNewTown);

        FragmentSideStoryInfo = new UserDataModel.TownInfo();
        FragmentSideStoryInfo = town_info_history_creator.GetStoryLayerInfo(num, 2, IsNewTown);
    }

    /// <summary>
    /// ボタンを見せるかチュートリアル started
    /// </summary>
    public bool ShowButton()
    {
        // True once the in-game tutorial has ended. SetTown uses it to choose between the full
        // layout and the tutorial-only one.
        if (!TutorialManager.checkEndTutorial(TutorialFlg.INGAME))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// ボタンを見せるかチュートリアル ended
    /// </summary>
    public bool AddIconCheck(UserDataModel.EventLocaleData town_event)
    {
        // While the in-game tutorial is unfinished, only event type 7 passes. After that, every
        // branch returns true, so every event is shown.
        if (!TutorialManager.checkEndTutorial(TutorialFlg.INGAME))
        {
            if (town_event.event_type == 7)
            {
                return true;
            }
            return false;
        }else
        {
            if(ModelManager.UserDataModel.user_param.ingame_tutorial_progress > 0)
            {
                if (town_event.event_type == 7)
                {
                    return true;
                }
                else
                {
                    return true;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// 現在のタウンのレイヤーを設定する
    /// </summary>
    public void SetTownButton()
    {
        // Restores the layer saved in the user model. SetFreeQuestLayer and SetSeasonNo save it,
        // so the town reopens on that layer.
        town_layer = ModelManager.UserDataModel.townStageId;
    }

    #endregion

    #region Debug Event

    /// <summary>
    /// 表示するシナリオを選択した時のイベント
    /// </summary>
    public void DropDownViewChanged()
    {
        // Stores the caption text, not the option index, so OnClickButtonArchive compares names.
        ArchiveScenarioName = _Dropdown.captionText.text;
    }

    /// <summary>
    /// 選択した表示するシナリオを開くイベント
    /// </summary>
    public void OnClickButtonArchive()
    {
        // Builds placeholder event data so the adv scene finds locale and event entries in the
        // cache.
        UserDataModel.EventLocaleData eld = new UserDataModel.EventLocaleData();
        eld.event_type = 1;
        eld.sub_type = 1;
        eld.locale = 1;
        eld.difficulty = 1;
        eld.doll_prefab = "ch0000_00";
        eld.rarity = 1;
        eld.type = 1;
        eld.new_flag = false;
        eld.lock_flag = false;
        eld.event_page = string.Empty;
        eld.event_data = new UserDataModel.EventData[1];
        eld.event_data[0] = new UserDataModel.EventData();
        UserDataModel.EventData ed = new UserDataModel.EventData();
        ed.chapter = 1;
        ed.episode = 1;
        ed.no = 1;
        ed.title = string.Empty;
        ed.story_progress = 1;
        ed.ap_cost = 1;
        ed.difficulty_name = string.Empty;
        ed.clear_flag = false;
        ed.stage_id = 1;
        ed.opponent_list = null;
        ed.reward_list = null;
        // A selection equal to any of the three split entries leaves the caches and the scene
        // untouched.
        if (ArchiveScenarioName == _AdvScenarios.main_split ||
            ArchiveScenarioName == _AdvScenarios.side_split ||
            ArchiveScenarioName == _AdvScenarios.event_split)
        {
            return;
        }
        UserDataModel.StoryData story = new UserDataModel.StoryData();
        story.scene_name = ArchiveScenarioName;
        story.archive_flag = true;
        // Story, locale and event entries are all cached before the scene change starts.
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("StoryData", story);
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", eld);
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", ed);
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true, true);
    }

    /// <summary>
    /// 選択したバトルを開くイベント
    /// </summary>
    public void OnClickButtonBattleCheck()
    {
        // The caption must be numeric, since int.Parse throws otherwise. Stage 0, or an ID missing
        // from master data, returns without doing anything.
        int stage_id = int.Parse(_BattleDropdown.captionText.text);
        if (stage_id == 0) return;
        MasterDataModel.MstStage mstStage = ModelManager.MasterDataModel.GetStage(stage_id);
        if (mstStage == null) return;

        UserDataModel.EventLocaleData eld = new UserDataModel.EventLocaleData();
        eld.event_type = 1;
        eld.sub_type = 1;
        eld.locale = 1;
        eld.difficulty = 1;
        eld.doll_prefab = "ch0000_00";
        eld.rarity = 1;
        eld.type = 1;
        eld.new_flag = false;
        eld.lock_flag = false;
        eld.event_page = string.Empty;
        eld.event_data = new UserDataModel.EventData[1];

        UserDataModel.EventData ed = new UserDataModel.EventData();
        ed.chapter = 1;
        ed.episode = 1;
        ed.no = 1;
        ed.title = string.Empty;
        ed.story_progress = 1;
        // Only the AP cost and stage ID come from the chosen stage; every other field is a fixed
        // placeholder.
        ed.ap_cost = mstStage.ap;
        ed.difficulty_name = string.Empty;
        ed.clear_flag = false;
        ed.stage_id = stage_id;
        ed.opponent_list = null;
        ed.reward_list = null;

        eld.event_data[0] = ed;

        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", eld);
        SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", ed);
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("PrepareBattle", SceneChangeManager.LoadingType.Default, true, true);
    }
    #endregion

    #region Event Page

    /// <summary>
    /// イベント案内ページを開くイベント
    /// </summary>
    public void OnClickButtonEventPage()
    {
        // Uses the event_page of whichever event was set last in _CurrentEventLocaleData, so that
        // field must be non-null.
        UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.Help, string.Empty, string.Empty, _CurrentEventLocaleData.event_page, Defs.BgType.Black);
    }
    #endregion

    #region Level Select Event

    /// <summary>
    /// 難易度選択ダイアログでの戻るボタン処理
    /// </summary>
    /// <returns>The level select event.</returns>
    /// <param name="locale">Locale.</param>
    public UnityEngine.Events.UnityAction GetLevelSelectEvent(UserDataModel.EventLocaleData locale)
    {
        // The returned action captures locale and makes it current when tapped, not when the
        // action is built.
        UnityEngine.Events.UnityAction result = new UnityEngine.Events.UnityAction(() =>
        {
            _CurrentEventLocaleData = locale;
            _LevelSelectGeneralDialog.Set("難易度選択", string.Empty,
                                 "OK", string.Empty,
                                 () =>
                                 {
                                     _LevelSelectGeneralDialog.CloseEvent();
                                     _LevelSelectGeneralDialog.Close();

                                 }, 
                                 () =>
                                 {
                                     _LevelSelectGeneralDialog.CloseEvent();
                                     _LevelSelectGeneralDialog.Close();
                                 },
                                 () =>
                                 {
                                     _LevelSelectGeneralDialog.CloseEvent();
                                     _LevelSelectGeneralDialog.Close();
                                 });
            // SetLevel reads the value assigned just above, so that assignment must come first.
            _LevelSelectGeneralDialog.SetLevel(_CurrentEventLocaleData);

            // Executing flags are reset only in the town_map scene. Event types 4 and 5 also
            // switch off header movement.
            if (SceneChangeManager.LoadedSceneName == "town_map")
            {

                _EventQuestGeneralDialog.SetExecuting(false);
                _LevelSelectGeneralDialog.SetExecuting(false);
                if(_CurrentEventLocaleData.event_type == 4 || _CurrentEventLocaleData.event_type == 5)
                {
                    _LevelSelectGeneralDialog.SetHeaderMove(false);
                }
            }
            // The dialog opens 0.1 s after the tap through DelayMethod, a coroutine run by this
            // component.
            StartCoroutine(DelayMethod(0.1f, () =>
            {
                _LevelSelectGeneralDialog.Open(false);
            }));

        });
        return result;
    }

    /// <summary>
    /// 難易度選択ダイアログを開くイベント
    /// </summary>
    public void OnClickLevelSelect()
    {
        // Unlike GetLevelSelectEvent, this opens at once, uses whatever _CurrentEventLocaleData
        // already holds, and its buttons close without calling CloseEvent.
        _LevelSelectGeneralDialog.Set("難易度選択", string.Empty,
                                 "OK", string.Empty,
                                 () =>
                                 {
                                     _LevelSelectGeneralDialog.Close();

                                 }, 
                                 () =>
                                 {
                                     _LevelSelectGeneralDialog.Close();
                                 },
                                 () =>
                                 {
                                     _LevelSelectGeneralDialog.Close();
                                 });
        _LevelSelectGeneralDialog.SetLevel(_CurrentEventLocaleData);
        _LevelSelectGeneralDialog.SetHeaderMove(false);

        _LevelSelectGeneralDialog.Open(false);
    }

    /// <summary>
    /// 選択した難易度の情報に表示内容を変更するイベント
    /// </summary>
    /// <param name="event_data">Event data.</param>
    public void ChangeLevel(UserDataModel.EventData event_data)
    {
        // Called with the chosen difficulty. The quest dialog is refreshed with the current locale
        // and this data, and later quest starts cache _CurrentEventData.
        _CurrentEventData = event_data;
        _QuestGeneralDialog.SetQuest(_CurrentEventLocaleData, _CurrentEventData);
    }
    #endregion

    #region Season Select Event

    /// <summary>
    /// 秒数をタウン上に表示する文字列に変換するメソッド
    /// </summary>
    /// <returns>The limit text.</returns>
    /// <param name="ts">Ts.</param>
    public string GetLimitText(TimeSpan ts)
    {
        // Shows only the largest unit. Two days and five hours gives days only (2), three hours
        // twenty minutes gives hours (3), and 45 minutes 10 seconds gives minutes and seconds. A
        // negative span has Days and Hours below one, so it takes the minutes-and-seconds branch.
        if (ts.Days < 1)
        {
            if (ts.Hours < 1)
            {
                return string.Empty + ts.Minutes + "分" + ts.Seconds + "秒";
            }
            return string.Empty + ts.Hours + "時間";
        }
        return string.Empty + ts.Days + "日";
    }

    /// <summary>
    /// シーズン選択ダイアログを開くイベント
    /// </summary>
    public void OnClickSeasonSelectButton()
    {
        // The confirm action is empty and the other two only close the dialog. ShowQuestSeasonList
        // fills the list before the dialog opens.
        _SeasonSelectGeneralDialog.Set("シーズン選択", string.Empty,
                                 "シーズン", string.Empty,
                                 () =>
                                 {

                                 },
                                () =>
                                {
                                    _SeasonSelectGeneralDialog.Close();

                                },
                                () =>
                              {
                                  _SeasonSelectGeneralDialog.Close();
                              });

        _SeasonSelectGeneralDialog.ShowQuestSeasonList();

        _SeasonSelectGeneralDialog.Open(false);
    }
    #endregion

    #region Town Scroll Event

    /// <summary>
    /// 左のレイヤーにスクロールする(ボタン)
    /// </summary>
    public void OnClickLeftButton()
    {
        // Wraps around: stepping left from 0 gives 2. Only the drawn layer changes here;
        // townStageId is not saved.
        town_layer--;
        if (town_layer < town_layer_min)
        {
            town_layer = town_layer_max;
        }
        SetTown();
    }

    /// <summary>
    /// 右のレイヤーにスクロールする(ボタン)
    /// </summary>
    public void OnClickRightButton()
    {
        // Mirrors OnClickLeftButton: stepping right from 2 wraps to 0.
        town_layer++;
        if (town_layer > town_layer_max)
        {
            town_layer = town_layer_min;
        }
        SetTown();
    }

    /// <summary>
    /// Confirm changes the scene to PrepareBattle without writing any cache entry here.
    /// </summary>
    public void OnClickOldQuestButton()
    {

        _OldQuestGeneralDialog.Set("難易度選択", string.Empty,
                                    "バトル1", string.Empty,
                                   () =>
                                   {
                                       SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("PrepareBattle", SceneChangeManager.LoadingType.Default, false, true);
                                   },
                                  () =>
                                  {
                                      _OldQuestGeneralDialog.Close();
                                  },
                                  () =>
                                  {
                                      _OldQuestGeneralDialog.Close();
                                  });

        _OldQuestGeneralDialog.ShowQuestLevel();
        _OldQuestGeneralDialog.Open(false);
    }

    #endregion

    #region private Methods

    /// <summary>
    /// タウン上のボタンを削除する
    /// </summary>
    void CleanTown()
    {
        // Destroy takes effect at the end of the frame, so the old children still exist while
        // SetTown adds the new ones. The new dictionary drops every reference to an old TownItem.
        foreach (var icon in icons)
        {
            foreach (Transform child in icon.transform)
            {
                Destroy(child.gameObject);
            }
        }
        _TownItems = new Dictionary<int, Dictionary<int, TownItem>>();
    }


    /// <summary>
    /// タウン上にボタンを作成し配置するメソッド
    /// </summary>
    void SetTown(Action finish = null)
    {
        // Runs on every layer change and draws from town_layer, town_info and the sprite caches.
        // The background lookup needs this layer's map_img already present in _Town_BGs.
        CleanTown();

        //不正防止も兼ねて、カレントのタウンによってイベントのレイヤ移動ボタンを制御する
        if (_EventTransition != null)
        {
            _EventTransition.CheckTownLayer();
        }

        // タウン背景の画像をセット
        this.town_bg.sprite = _Town_BGs[town_info[town_layer].map_img];

        //クエストIDを元にボタンを配置してタウンの上に表示する
        if (this.ShowButton())
        {
            // Full layout after the tutorial: tutorial icon, fragment view on the main story
            // layer, then side story, event shortcut and free quest icons.
            this.IsNewTown = true;

            //チュートリアルのタウン表示を行う
            this._SetTutorialTown();

            //メインストーリー、フリークエスト以外ではボタンを表示しない
            if (town_layer == town_main_story_layer ||
                town_layer == town_free_quest_layer)
            {
                _FragmentSelect.SetActive(true);
                _BannerButton.SetActive(true);
            }
            else
            {
                _FragmentSelect.SetActive(false);
                _BannerButton.SetActive(false);
            }

            RectTransform rect = town_bg.GetComponent<RectTransform>();
            // Seasons after the first get a 1380 px wide background on the main story layer; every
            // other case gets 1280 px. The position is reset to zero in both cases.
            if (NowSeason > 1 && town_layer == town_main_story_layer)
            {
                rect.sizeDelta = new Vector2(1380, 720);
            }
            else
            {
                rect.sizeDelta = new Vector2(1280, 720);
            }
            rect.localPosition = Vector3.zero;


            if (town_layer == town_main_story_layer)
            {

                _NewTown.ShowFragment();

            }
            else
            {

                _NewTown.HideFragment();

            }


            // Placement order is side story, event shortcut, free quests. Each method returns
            // early on layers it does not serve.
            this._SetSideStoryTown();

            this._SetEventTown();
            this._SetFreeQuestTown();


            if (_FragmentSelect.activeSelf)
            {
                // The badge appears only when a current main story stage is set, PrevQuest maps it
                // to season2_first_stage_id, and its progress entry is still new.
                if (ModelManager.UserDataModel.current_mainstory_stage_id != 0 && PrevQuest.Stages[ModelManager.UserDataModel.current_mainstory_stage_id].stage_id == season2_first_stage_id
                    && ModelManager.UserDataModel.stageprogress_list[ModelManager.UserDataModel.current_mainstory_stage_id].new_flag)
                {
                    _FragmentSelect.transform.Find("New").gameObject.SetActive(true); ;

                }
            }

        }
        else
        {
            // During the tutorial only the tutorial icon is drawn, and the fragment view and
            // season selector stay hidden.
            this._SetTutorialTown();
            this._NewTown.HideFragment();
            _FragmentSelect.SetActive(false);
        }

        _LeftEvent.SetActive(false);
        _RightEvent.SetActive(false);


        // Names of ten characters or more are wrapped in a rich-text size tag; a nine-character
        // name is shown unchanged.
        layer_name = town_info[town_layer].name;
        if (layer_name.Length >= 10)
        {
            layer_name = "<size=24>" + layer_name + "</size>";
        }

        UIManager.Instance.commonHeader.SetSceneTitle(layer_name);

        // Quest history is shown only on layer 1. Any other value leaves its state unchanged.
        switch (town_layer)
        {
            case 0:
                _QuestHistory.SetActive(false);
                break;
            case 1:
                _QuestHistory.SetActive(true);
                break;
            case 2:
                _QuestHistory.SetActive(false);
                break;
            default:
                break;
        }




        // finish runs after every icon exists; Start relies on this to open the event dialog.
        if (finish != null)
        {
            finish();
        }
    }

    /// <summary>
    /// Draws one side story icon from the entry marked current_flag, or from the first entry if
    /// none is marked. icon_locale is forced to 5, so the icon goes under icons[4] with a 0.15 s
    /// delay.
    /// </summary>
    void _SetSideStoryTown()
    {
        if (this.town_layer == town_event_quest_layer)
        {
            //イベントのトップレイヤーだったら特別な処理は行わない
            return;
        }

        // Nothing is drawn when the side story info has no entries.
        if (FragmentSideStoryInfo.local_data_list.Length > 0)
        {

            // Null when the current side story stage has no prefab name; the yuni_id doll's prefab
            // is then used instead.
            var current_stage_id = this.PrevQuest.GetStageIDtoPrefabname(ModelManager.UserDataModel.current_sidestory_stage_id);
            bool main_act_data_clear = false;
            bool main_chap_data_clear = false;
            bool side_chap_data_clear = false;

            // Only side_chap_data_clear is used below. When it is false the icon gets no listener
            // and shows lock_icon.
            PrevQuest.GetStatusFlags(ModelManager.UserDataModel.current_sidestory_stage_id, ref main_act_data_clear, ref main_chap_data_clear, ref side_chap_data_clear);


            UserDataModel.TownLocaleData locale_data = FragmentSideStoryInfo.local_data_list[0];
            foreach (var l in FragmentSideStoryInfo.local_data_list)
            {
                if (l.current_flag)
                {
                    locale_data = l;
                    break;
                }
            }




            if (current_stage_id != null)
            {

                locale_data.icon_id = current_stage_id;
            }
            else
            {
                locale_data.icon_id = ModelManager.MasterDataModel.GetDoll(yuni_id).doll_prefab;
            }
            locale_data.icon_locale = 5;


            UserDataModel.TownLocaleData current_data = locale_data;

            var obj = Instantiate(town_item) as GameObject;
            obj.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            // The icon starts 500 units above its slot and tweens down to y 0. TownItemFinish is
            // sent to the icon when the move ends.
            obj.transform.localPosition = new Vector3(0, 500, 0);
            obj.transform.SetParent(icons[(locale_data.icon_locale - 1)].transform, false);

            TownItem town_item_data = obj.GetComponent<TownItem>();
            town_item_data._town = this;
            float wait = 0.03f * locale_data.icon_locale;

            iTween.MoveTo(obj.gameObject, iTween.Hash("y", 0, "time", 0.5f, "delay", wait, "islocal", true, "oncomplete", "TownItemFinish", "oncompletetarget", obj.gameObject));

            town_item_data.SetTownIcon(locale_data);

            if (side_chap_data_clear)
            {
                obj.GetComponent<Button>().onClick.AddListener(GetSubStoryQuestEvent(current_data));
            }
            else
            {
                obj.transform.Find("lock_icon").gameObject.SetActive(true);
            }

            // The inner key is the count before adding, so the icons of one locale are numbered 0,
            // 1, 2 in drawing order.
            if (_TownItems.ContainsKey(locale_data.icon_locale))
            {
                _TownItems[locale_data.icon_locale].Add(_TownItems[locale_data.icon_locale].Count, town_item_data);
            }
            else
            {
                var tempDic = new Dictionary<int, TownItem>();
                tempDic.Add(0, town_item_data);
                _TownItems.Add(locale_data.icon_locale, tempDic);
            }

        }
    }

    /// <summary>
    /// Draws a single shortcut icon for the whole event layer, but only on the main story and free
    /// quest layers. The old shortcut is destroyed first on every layer, so switching to the event
    /// layer removes it.
    /// </summary>
    public void _SetEventTown()
    {
        //前回表示していたイベントのボタンを削除する
        foreach (Transform child in _EventList.transform)
        {
            Destroy(child.gameObject);
        }

        if (this.town_layer != this.town_main_story_layer &&
            this.town_layer != this.town_free_quest_layer)
        {
            //メインストーリー、フリークエスト以外は特別な処理は行わない
            return;
        }

        if (town_info[town_event_quest_layer].event_list.Length > 0)
        {
            // The first event supplies the icon data, using the doll of the first event that has
            // one. If no event has a doll, the anna_id doll is used. Its new_flag is cleared
            // before the icon is set.
            UserDataModel.EventLocaleData prov = town_info[town_event_quest_layer].event_list[0];
            foreach (var l in town_info[town_event_quest_layer].event_list)
            {
                if (l.doll_prefab != null)
                {
                    prov.doll_prefab = l.doll_prefab;
                    break;
                }
            }
            if (prov.doll_prefab == null)
            {
                prov.doll_prefab = ModelManager.MasterDataModel.GetDoll(anna_id).doll_prefab;
            }

            prov.new_flag = false;

            var obj = Instantiate(town_item) as GameObject;

            if (town_layer == town_main_story_layer)
            {
                obj.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
            }
            else
            {
                obj.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);

            }


            obj.transform.localPosition = new Vector3(0, 800, 0);
            // Placed under icons[2] with a 0.09 s delay (0.03 × 3). A tap opens the event
            // selection dialog.
            obj.transform.SetParent(icons[2].transform, false);


            TownItem town_item_data = obj.GetComponent<TownItem>();


            town_item_data._town = this;

            float wait = 0.03f * 3;

            iTween.MoveTo(obj.gameObject, iTween.Hash("y", 0, "time", 0.5f, "delay", wait, "islocal", true, "oncomplete", "TownItemFinish", "oncompletetarget", obj.gameObject));

            town_item_data.SetIcon(prov, 0);
            obj.GetComponent<Button>().onClick.AddListener(GetEventMoveLayer());
        }
    }

    /// <summary>
    /// 指定秒数待ってから処理を実行する
    /// </summary>
    /// <param name="waitTime">Wait time.</param>
    /// <param name="action">Action.</param>
    IEnumerator DelayMethod(float waitTime, Action action)
    {
        // WaitForSeconds uses scaled time, so the real delay depends on Time.timeScale.
        yield return new WaitForSeconds(waitTime);
        action();

    }

    /// <summary>
    /// フリークエストのレイヤーだった場合の処理(挑戦中のフリークエストを表示する)
    /// </summary>
    public void _SetFreeQuestTown()
    {
        // Each free quest that passes AddIconCheck goes under icons[locale - 1], so locale must
        // lie between 1 and the number of anchors. Example: locale 3 goes under icons[2] with a
        // 0.09 s delay.
        if (this.town_layer != this.town_free_quest_layer)
        {
            //フリークエスト以外は特別な処理は行わない
            return;
        }

        foreach (UserDataModel.EventLocaleData l in town_info[this.town_layer].event_list)
        {

            if (this.AddIconCheck(l))
            {

                //今回挑戦できるフリークエストがあった場合各ロケールのアイコンの上に座標を配置する
                var current_data = l;
                var obj = Instantiate(town_item) as GameObject;
                obj.transform.localScale = Vector3.one;

                obj.transform.localPosition = new Vector3(0, 500, 0);
                obj.transform.SetParent(icons[(l.locale - 1)].transform, false);

                TownItem town_item_data = obj.GetComponent<TownItem>();
                town_item_data._town = this;
                float wait = 0.03f * l.locale;


                iTween.MoveTo(obj.gameObject, iTween.Hash("y", 0, "time", 0.5f, "delay", wait, "islocal", true, "oncomplete", "TownItemFinish", "oncompletetarget", obj.gameObject));

                town_item_data.SetIcon(l, 0);

                // The tap handler is built now with current_data captured. GetQuestEvent also
                // resolves the event data at this point, not at tap time.
                obj.GetComponent<Button>().onClick.AddListener(GetQuestEvent(current_data));
                town_item_data._EventLocaleData = current_data;

                if (_TownItems.ContainsKey(l.locale))
                {
                    _TownItems[l.locale].Add(_TownItems[l.locale].Count, town_item_data);
                }
                else
                {
                    var tempDic = new Dictionary<int, TownItem>();
                    tempDic.Add(0, town_item_data);
                    _TownItems.Add(l.locale, tempDic);
                }
            }
        }
    }

    /// <summary>
    /// チュートリアルのクエストがあれば、タウンにアイコンを表示する
    /// </summary>
    void _SetTutorialTown()
    {
        // Reads tutorial entries (event type 7) from the town_layer_min list whichever layer is
        // shown, except the event layer.
        if (this.town_layer == this.town_event_quest_layer)
        {
            //イベントのトップレイヤーだったら特別な処理は行わない
            return;
        }

        foreach (UserDataModel.EventLocaleData l in town_info[this.town_layer_min].event_list)
        {
            if (l.event_type == 7)
            {
                var obj = Instantiate(town_item) as GameObject;

                var current_data = l;

                if (ShowButton())
                {
                    // Changes the entry's locale in place: 7 after the tutorial, with a smaller
                    // scale, and 1 during it. That value then decides the slot, the delay and the
                    // _TownItems key. Example: locale 7 goes under icons[6] with a 0.21 s delay.
                    l.locale = 7;
                    obj.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
                }
                else
                {
                    l.locale = 1;
                }
                obj.transform.localPosition = new Vector3(0, 500, 0);
                obj.transform.SetParent(icons[(l.locale - 1)].transform, false);

                TownItem town_item_data = obj.GetComponent<TownItem>();
                town_item_data._town = this;
                float wait = 0.03f * l.locale;


                iTween.MoveTo(obj.gameObject, iTween.Hash("y", 0, "time", 0.5f, "delay", wait, "islocal", true, "oncomplete", "TownItemFinish", "oncompletetarget", obj.gameObject));

                town_item_data.SetIcon(l, 0);

                obj.GetComponent<Button>().onClick.AddListener(GetQuestEvent(current_data));

                town_item_data._EventLocaleData = current_data;

                if (_TownItems.ContainsKey(l.locale))
                {
                    _TownItems[l.locale].Add(_TownItems[l.locale].Count, town_item_data);
                }
                else
                {
                    var tempDic = new Dictionary<int, TownItem>();
                    tempDic.Add(0, town_item_data);
                    _TownItems.Add(l.locale, tempDic);
                }
            }
        }
    }

    /// <summary>
    /// メインストーリーを表示できるかの判定
    /// </summary>
    public bool MainStoryIsActive()
    {
        // True when any layer-0 event has event_type 1. The loop does not stop early, so the
        // result depends only on whether such an event exists.
        bool result = false;

        foreach (var l in town_info[0].event_list)
        {
            if (l.event_type == 1)
            {
                result = true;
            }
        }

        return result;
    }

    /// <summary>
    /// イベントのアイコンをクリックした場合のイベント
    /// イベントダイアログを開く
    /// </summary>
    /// <returns>The event move layer.</returns>
    public UnityEngine.Events.UnityAction GetEventMoveLayer()
    {
        // Each call creates a new action. Start invokes one directly for time-limited events, and
        // _SetEventTown attaches one to the shortcut icon.
        UnityEngine.Events.UnityAction result = new UnityEngine.Events.UnityAction(() =>
        {
            SetEventDialog();
        });

        return result;
    }

    //このイベントはイベントバナー用です
    public UnityEngine.Events.UnityAction GetEventMoveLayer(MasterDataModel.EventBanner data)
    {
        // A banner without an ep_id just opens the event dialog. Otherwise town info is fetched
        // again, and the first running event on layer 2 with the same ep_id is cached together
        // with its first EventData. A new event starts its event_script quest and plays that
        // stage's scene in adv; any other event opens EventReward. If nothing matches,
        // townEventDialogOpen is set and town_map reloads, so Start opens the event dialog.
        UnityEngine.Events.UnityAction result = new UnityEngine.Events.UnityAction(() =>
        {
            if (data.ep_id > 0)
            {
                if (isBannerTap)
                {
                    return;
                }
                isBannerTap = true;
                //イベントの設定がされているだけ
                StartCoroutine(APIManager.Instance.GetTownInfo((UserDataModel.GetTownInfoResponse res) =>
                {
                    bool isChange = false;
                    // The local town_info and town_event_quest_layer hide the fields of the same
                    // names, so this method never reassigns the fields.
                    UserDataModel.TownInfoParam[] town_info = ModelManager.UserDataModel.towninfo_params;

                    int town_event_quest_layer = 2;

                    foreach (var l in town_info[town_event_quest_layer].event_list)
                    {
                        System.TimeSpan start_ts = l.start_date.Value - DateTime.Now;
                        System.TimeSpan end_ts = l.end_date.Value - DateTime.Now;

                        // isChange lets only the first match act; later matches are skipped.
                        if (data.ep_id == l.ep_id &&
                            start_ts.TotalSeconds < 0
                            && end_ts.TotalSeconds > 0
                            && !isChange)
                        {
                            UserDataModel.EventLocaleData event_locale_data = l;
                            SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", event_locale_data);
                            SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", event_locale_data.event_data[0]);
                            if (l.event_new_flag)
                            {
                                // event_script is both the stage ID passed to StartQuest and the
                                // stage whose play_scene is loaded.
                                var event_script = l.event_script;
                                ModelManager.SetCoroutine(APIManager.Instance.StartQuest((UserDataModel.StartQuestResponse res2) =>
                                {
                                    UserDataModel.StoryData story = new UserDataModel.StoryData();
                                    story.scene_name = ModelManager.MasterDataModel.GetStage(event_script).play_scene;
                                    SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("StoryData", story);
                                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true, true);
                                }, l.event_script));

                            }
                            else
                            {
                                SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("EventReward", SceneChangeManager.LoadingType.Image, false, true);
                            }
                            isChange = true;
                        }
                    }
                    if (!isChange)
                    {
                        ModelManager.UserDataModel.townEventDialogOpen = true;
                        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image, false, true);
                    }
                }));
            }
            else
            {
                SetEventDialog();
            }

        });

        return result;
    }

    /// <summary>
    ///イベントダイアログの生成
    /// </summary>
    public void SetEventDialog()
    {
        // dialog create
        var eventDialogDic = new Dictionary<int, Dictionary<int, TownItem>>();

        // Builds an icon for every event-layer entry that passes AddIconCheck and groups them by
        // locale in a new dictionary shaped like _TownItems, which is passed to the dialog. The
        // icons sit 1500 units up under icons[0], so the next CleanTown destroys them.
        foreach (UserDataModel.EventLocaleData l in town_info[town_event_quest_layer].event_list)
        {

            var current_data = l;
            if (this.AddIconCheck(l))
            {
                var obj = Instantiate(town_item) as GameObject;
                obj.transform.localScale = Vector3.one;
                obj.transform.localPosition = new Vector3(0, 1500, 0);
                obj.transform.SetParent(icons[0].transform, false);

                var town_item_data = obj.GetComponent<TownItem>();
                town_item_data._town = this;

                town_item_data.SetIcon(l, 0);

                town_item_data._EventLocaleData = current_data;
                var itmeObj = town_item_data;

                if (eventDialogDic.ContainsKey(current_data.locale))
                {
                    eventDialogDic[current_data.locale].Add(eventDialogDic[current_data.locale].Count, itmeObj);
                }
                else
                {
                    var tempDic = new Dictionary<int, TownItem>();
                    tempDic.Add(0, itmeObj);
                    eventDialogDic.Add(current_data.locale, tempDic);
                }

            }
        }

        _EventQuestGeneralDialog.Set("イベント選択", string.Empty,
                                 string.Empty, string.Empty,
                                 () =>
                                 {
                                 },
                                 () =>
                                 {
                                     _EventQuestGeneralDialog.CloseEvent();
                                     _EventQuestGeneralDialog.Close();
                                 },
                                 () =>
                                 {
                                     _EventQuestGeneralDialog.CloseEvent();

                                     _EventQuestGeneralDialog.Close();
                                 });

        _EventQuestGeneralDialog.OpenEventDialog(eventDialogDic);
    }

    #endregion

    #region Get Event

    public void SetFreeQuestLayer()
    {
        // Also saves the layer in townStageId so that SetTownButton restores it on the next Start.
        town_layer = town_free_quest_layer;

        ModelManager.UserDataModel.townStageId = town_layer;
        SetTown();
    }

    /// <summary>
    /// ボタンタップ時にクエストダイアログを開く(イベント)
    /// </summary>
    /// <returns>The quest event.</returns>
    /// <param name="locale">Locale.</param>
    /// <param name="event_data">Event data.</param>
    public UnityEngine.Events.UnityAction GetQuestEvent(UserDataModel.EventLocaleData locale, UserDataModel.EventData event_data = null)
    {
        //ストーリー挑戦ボタンを押したかどうかを判定
        if (event_data == null)
        {
            // With no explicit data, the event's first EventData is used; in that case
            // _CurrentEventData is not changed here.
            event_data = locale.event_data[0];
        }
        else
        {
            _CurrentEventData = event_data;
        }

        // event_data is fixed when the action is built. The confirm button first passes
        // EnebleClickEvent. Story quests (sub_type 2) then start through the API and adv, event
        // type 7 plays a tutorial scene, and every other quest goes to PrepareBattle.
        var result = new UnityEngine.Events.UnityAction(() =>
        {
            _CurrentEventLocaleData = locale;
            _QuestGeneralDialog.Set(string.Empty,
                                 string.Empty, string.Empty, string.Empty,
                                 () =>
                                 {
                                     if (EnebleClickEvent())
                                     {
                                         if (_CurrentEventLocaleData.sub_type == 2)
                                         {
                                             // AP is halved by integer division only when a
                                             // campaign title exists, the cost is above 1, and the
                                             // event type is 1 or 3. Example: a cost of 5 becomes
                                             // 2, while a cost of 1 stays 1.
                                             int ap_cost = event_data.ap_cost;
                                             if (ModelManager.UserDataModel.campaign_title != null && ap_cost > 1)
                                             {
                                                 if (locale.event_type == 1 || locale.event_type == 3)
                                                 {
                                                     ap_cost /= 2;
                                                 }
                                             }

                                             // CheckApCostOver receives the adjusted cost. The
                                             // quest starts from its callback, and the scene name
                                             // comes from the API response.
                                             UIManager.Instance.dialogPossesionOver.CheckApCostOver(ap_cost, "ストーリー", () =>
                                             {
                                                 ModelManager.SetCoroutine(APIManager.Instance.StartQuest((UserDataModel.StartQuestResponse res) =>
                                                 {
                                                     //受けられるクエストがある
                                                     UserDataModel.StoryData story = new UserDataModel.StoryData();
                                                     story.scene_name = res.scene_name;
                                                     SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("StoryData", story);
                                                     SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", locale);
                                                     SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", _CurrentEventData);
                                                     // Set as the scene change starts, so
                                                     // EnebleClickEvent rejects any further taps.
                                                     ADVProcessing = true;
                                                     SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true, true);
                                                 }, event_data.stage_id));
                                             });
                                         }
                                         else if (locale.event_type == 7)
                                         {

                                             // Progress values are grouped in pairs: 0 or 1 store
                                             // 1, 2 or 3 store 2, 4 or 5 store 4, and 6 or 7 store
                                             // 6; any other value restarts at 1. Example: progress
                                             // 5 stores 4 and plays tuto_ingame02.
                                             int tuto_prog = ModelManager.UserDataModel.user_param.ingame_tutorial_progress;
                                             UserDataModel.StoryData story = new UserDataModel.StoryData();
                                             switch (tuto_prog)
                                             {
                                                 case 0:
                                                 case 1:
                                                     ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 1;
                                                     story.scene_name = "tuto_ingame00";
                                                     break;
                                                 case 2:
                                                 case 3:
                                                     ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 2;
                                                     story.scene_name = "tuto_ingame01";
                                                     break;
                                                 case 4:
                                                 case 5:
                                                     ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 4;
                                                     story.scene_name = "tuto_ingame02";
                                                     break;
                                                 case 6:
                                                 case 7:
                                                     ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 6;
                                                     if (ModelManager.UserDataModel.user_param.ingame_tutorial_flag == 1)
                                                     {
                                                         story.scene_name = "tuto_ingame04";
                                                     }
                                                     else
                                                     {
                                                         story.scene_name = "tuto_ingame03";
                                                     }

                                                     break;
                                                 default:
                                                     ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 1;
                                                     story.scene_name = "tuto_ingame00";
                                                     break;
                                             }
                                             // The updated progress is saved first. The caches are
                                             // filled and adv starts only inside the save
                                             // callback.
                                             ModelManager.SetCoroutine(APIManager.Instance.setUserData(ModelManager.UserDataModel.user_param, (UserDataModel.ResponseChangeName res) =>
                                             {
                                                 SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("StoryData", story);
                                                 SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", locale);
                                                 SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", _CurrentEventData);
                                                 SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true, true);
                                             }));
                                         }
                                         else
                                         {
                                             // Plain battle quests cache the event and go straight
                                             // to battle preparation.
                                             SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", locale);
                                             SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", _CurrentEventData);
                                             SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("PrepareBattle", SceneChangeManager.LoadingType.Default, false, true);
                                         }
                                     }
                                 },
                                 () =>
                                 {
                                     _QuestGeneralDialog.Close();
                                 },
                                 () =>
                                 {
                                     _QuestGeneralDialog.Close();
                                 });
            if (event_data != null)
            {
                _QuestGeneralDialog.SetQuest(locale, event_data);
            }
            else
            {
                _QuestGeneralDialog.SetQuest(locale, null);
            }
            // Header movement is switched off when another town dialog is open or busy, and always
            // for event type 2.
            _QuestGeneralDialog.SetHeaderMove(!this.GetDialogStatus());
            if (_CurrentEventLocaleData.event_type == 2)
            {
                _QuestGeneralDialog.SetHeaderMove(false);
            }
            _QuestGeneralDialog.Open(false);
        });
        return result;
    }

    /// <summary>
    /// Outside town_map this is always false. Inside it, the result is true if the old quest,
    /// fragment or event dialog is open or executing.
    /// </summary>
    public bool GetDialogStatus()
    {
        bool result = false;

        if (SceneChangeManager.LoadedSceneName == "town_map")
        {
            if (_OldQuestGeneralDialog.IsOpen || _OldQuestGeneralDialog.IsExecuting)
            {
                result = true;
            }

            if (_FragmentQuestGeneralDialog.IsOpen || _FragmentQuestGeneralDialog.IsExecuting)
            {
                result = true;
            }

            if (_EventQuestGeneralDialog.IsOpen || _EventQuestGeneralDialog.IsExecuting)
            {
                result = true;
            }
        }

        return result;
    }

    //ボタンタップ時にフラグメント難易度選択ダイアログを開く(フラグメントクエスト)

    public UnityEngine.Events.UnityAction GetTownQuestEvent(UserDataModel.TownLocaleData locale, UserDataModel.QuestDataDetail quest_data = null)
    {
        var result = new UnityEngine.Events.UnityAction(() =>
        {
            // The title comes from the story of the first quest stage: an episode-3 story titled X
            // gives 第3章 X. The close actions clear it, but confirm leaves it in place while the
            // scene changes.
            var st = PrevQuest.Stories[PrevQuest.Stages[locale.quest_data[0].stage_id].story_id];
            CommonManager.StageTitle = "第" + st.episode + "章 " + st.title;
            _FragmentQuestGeneralDialog.Set(CommonManager.StageTitle,
                                               string.Empty, "シーズン", string.Empty,
                                               () =>
                                               {
                                                   SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("PrepareBattle", SceneChangeManager.LoadingType.Default, false, true);
                                               },
                                               () =>
                                               {
                                                   _FragmentQuestGeneralDialog.Close();
                                                   CommonManager.StageTitle = string.Empty;
                                               },
                                               () =>
                                               {
                                                   _FragmentQuestGeneralDialog.Close();
                                                   CommonManager.StageTitle = string.Empty;

                                               });
            // Uses the season currently selected together with this locale's fragment.
            _FragmentQuestGeneralDialog.ShowQuestFragmentList(_nowSelectSeason, locale.fragment, false);
            _FragmentQuestGeneralDialog.Open(false);
        });
        return result;
    }

    /// <summary>
    /// ボタンタップ時にサイドストーリーのドール選択ダイアログを開く
    /// </summary>
    /// <returns>The quest event.</returns>
    /// <param name="locale">Locale.</param>
    /// <param name="quest_data">Quest data.</param>
    public UnityEngine.Events.UnityAction GetSubStoryQuestEvent(UserDataModel.TownLocaleData locale, UserDataModel.QuestDataDetail quest_data = null)
    {
        var result = new UnityEngine.Events.UnityAction(() =>
        {
            // Clears any stage title left by a fragment dialog that was confirmed before the doll
            // selection opens.
            CommonManager.StageTitle = string.Empty;
            _SideStoryQuestGeneralDialog.Set("ドール選択", string.Empty,
                                         "シーズン",
                                         string.Empty,
                                         () =>
                                         {
                                             SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("PrepareBattle", SceneChangeManager.LoadingType.Default, false, true);
                                         },
                                         () =>
                                         {
                                             _SideStoryQuestGeneralDialog.Close();
                                         },
                                         () =>
                                         {
                                             _SideStoryQuestGeneralDialog.Close();
                                         });
            _SideStoryQuestGeneralDialog.ShowCharacterSideStoryList();
            _SideStoryQuestGeneralDialog.Open(false);
        });
        return result;
    }

    #endregion

    #region Sprite Functions

    /// <summary>
    /// スプライトを適応
    /// </summary>
    /// <param name="target">Target.</param>
    /// <param name="doll_prefab">Doll prefab.</param>
    public void SetSprite(Image target, string doll_prefab, Image rare = null, int rarity = 1)
    {
        // A name not yet loaded leaves the target's sprite unchanged. The rarity frame is set
        // whenever a name is given and rare is passed, using rarity as a direct index into rares.
        if (doll_prefab != null)
        {
            if (_Chara_Icons.ContainsKey(doll_prefab))
            {
                target.sprite = _Chara_Icons[doll_prefab];
            }
            if (rare != null)
            {
                rare.sprite = rares[rarity];
            }
        }
    }

    CharaIconLoader _IconInstance;

    /// <summary>
    /// キャラアイコンの読み込み。読み込んだアイコンは _Chara_Icons に入る
    /// </summary>
    public CharaIconLoader IconInstance
    {
        // Created on first use, with the same _Chara_Icons dictionary passed to the loader.
        get
        {
            if (_IconInstance == null)
            {
                _IconInstance = new CharaIconLoader(_Chara_Icons);
            }
            return _IconInstance;
        }
    }

    /// <summary>
    /// タウンで使う画像を読み込む(背景、イベントのバナー、イベントのキャラアイコン)
    /// </summary>
    IEnumerator LoadCharaIcons(Action finish)
    {
        // 背景: 市街地マスターの画像と各レイヤーの map_img
        _TownBGList.Clear();
        // Background names come from every master town file plus every layer's map_img. Each
        // distinct, non-empty name not yet cached is loaded from the town/map bundle, one after
        // another.
        foreach (var town in ModelManager.MasterDataModel.GetTown().Values)
        {
            _TownBGList.Add(town.file);
        }
        foreach (var layer in town_info)
        {
            _TownBGList.Add(layer.map_img);
        }
        foreach (string file in _TownBGList.Distinct())
        {
            if (string.IsNullOrEmpty(file) || _Town_BGs.ContainsKey(file))
            {
                continue;
            }
            yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadSprite("town/map", file, (Sprite res) =>
            {
                _Town_BGs[file] = res;
            }));
        }

        // キャラのアイコン: 各イベントのドールと、タウンが代わりに使うドール
        var prefabs = new List<string>();
        // The two fallback dolls are preloaded so that side story and event icons have a sprite
        // even when no event supplies one.
        foreach (int doll_id in new int[] { yuni_id, anna_id })
        {
            var doll = ModelManager.MasterDataModel.GetDoll(doll_id);
            if (doll != null)
            {
                prefabs.Add(doll.doll_prefab);
            }
        }
        foreach (var layer in town_info)
        {
            foreach (var l in layer.event_list)
            {
                prefabs.Add(l.doll_prefab);
            }
        }
        yield return StartCoroutine(LoadIcons(prefabs));

        // イベントのバナー
        foreach (var layer in town_info)
        {
            foreach (var l in layer.event_list)
            {
                string banner = l.banner_img;
                if (string.IsNullOrEmpty(banner) || _Town_Banners.ContainsKey(banner))
                {
                    continue;
                }
                // Each banner texture becomes a sprite covering the whole texture with a
                // bottom-left pivot. A null texture adds nothing.
                yield return APIBase.LoadBannerTexture(banner, (Texture2D texture) =>
                {
                    if (texture != null)
                    {
                        _Town_Banners[banner] = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);
                    }
                });
            }
        }

        // finish runs only after every load above has completed, because each load is awaited in
        // turn.
        if (finish != null)
        {
            finish();
        }
    }

    /// <summary>
    /// ストーリーレイヤーのアイコンを読み込む(フラグメントと挑戦中のサイドストーリー)
    /// </summary>
    IEnumerator LoadFragmentCharaIcons(UserDataModel.TownLocaleData[] local_data_list, Action finish)
    {
        // Besides the fragment icons, also loads the doll of the current side story stage when
        // PrevQuest has that stage.
        var prefabs = new List<string>();
        foreach (var l in local_data_list)
        {
            prefabs.Add(l.icon_id);
        }
        int side_stage_id = ModelManager.UserDataModel.current_sidestory_stage_id;
        if (PrevQuest != null && PrevQuest.Stages.ContainsKey(side_stage_id))
        {
            var doll = ModelManager.MasterDataModel.GetDoll(PrevQuest.Stages[side_stage_id].doll_id);
            if (doll != null)
            {
                prefabs.Add(doll.doll_prefab);
            }
        }
        yield return StartCoroutine(LoadIcons(prefabs));

        if (finish != null)
        {
            finish();
        }
    }

    /// <summary>
    /// クエストの敵のアイコンを読み込む
    /// </summary>
    public IEnumerator LoadQuestCharaIcons(UserDataModel.EventData[] event_data, Action finish)
    {
        // Events with no opponent list are skipped; every other event adds the prefab of each
        // opponent.
        var prefabs = new List<string>();
        foreach (var e in event_data)
        {
            if (e.opponent_list == null)
            {
                continue;
            }
            foreach (var opponent in e.opponent_list)
            {
                prefabs.Add(opponent.doll_prefab);
            }
        }
        yield return StartCoroutine(LoadIcons(prefabs));

        if (finish != null)
        {
            finish();
        }
    }

    /// <summary>
    /// まだ読み込んでいないアイコンを一つずつ読み込む
    /// </summary>
    IEnumerator LoadIcons(List<string> prefabs)
    {
        // Duplicates, empty names and already cached names are skipped, and each remaining sprite
        // is awaited before the next starts. Example: a list of a, a and b, with a already cached,
        // loads only b.
        foreach (string name in prefabs.Distinct())
        {
            if (string.IsNullOrEmpty(name) || _Chara_Icons.ContainsKey(name))
            {
                continue;
            }
            yield return IconInstance.LoadSprite(name, (Sprite res) =>
            {
                _Chara_Icons[name] = res;
            }, true);
        }
    }

    #endregion

    // town_debug.txt からタウン情報を作るデバッグ用のメソッド
	void SetDebugData()
	{
		// Reads town info from a JSON text resource instead of the API. It then moves every
		// event-layer entry's start and end to today's date, keeping hour, minute and second, so
		// each window is checked against today's clock.
		TextAsset ta = Resources.Load("Text/town_debug", typeof(TextAsset)) as TextAsset;

		town_info = JsonMapper.ToObject<UserDataModel.TownInfoParam[]>(ta.text);

		int count = 0;
		DateTime dt = DateTime.Now;

		foreach ( UserDataModel.EventLocaleData l in town_info[town_event_quest_layer].event_list)
		{

			// count tracks the element that l came from, so the array entry itself is written.
			town_info[town_event_quest_layer].event_list[count].start_date = DateTime.Parse(
                dt.Year + "/" 
                + dt.Month + "/" 
                + dt.Day 
                + " " 
                + town_info[town_event_quest_layer].event_list[count].start_date.Value.Hour
                + ":" 
                + town_info[town_event_quest_layer].event_list[count].start_date.Value.Minute
                + ":" 
                + town_info[town_event_quest_layer].event_list[count].start_date.Value.Second);
            
			town_info[town_event_quest_layer].event_list[count].end_date = DateTime.Parse(
                dt.Year + "/" 
                + dt.Month + "/" 
                + dt.Day 
                + " " 
                + town_info[town_event_quest_layer].event_list[count].end_date.Value.Hour + ":"
                + town_info[town_event_quest_layer].event_list[count].end_date.Value.Minute + ":"
                + town_info[town_event_quest_layer].event_list[count].end_date.Value.Second);

			count++;
		}
	}

    // 連続タップを防ぐためのチェック
    public bool EnebleClickEvent()
    {
        // Rejects a tap when the event system reports taps unavailable, when more than one finger
        // is down, while an adv scene is starting, or within ClickDeley of the last accepted tap.
        // Only an accepted tap updates LastClickTime: accepted at 0 s, rejected at 0.6 s, accepted
        // again at 1.2 s.
        if (!EventSystemUtil.CheckTapAvailable(0.1f))
        {
            return false;
        }
        int ic = Input.touchCount;
        if (ic > 1)
        {
            return false;
        }
        if (ADVProcessing)
        {
            return false;
        }
        var time = DateTime.Now;
        float st = (float)(time - LastClickTime).TotalSeconds;
        if (st < ClickDeley)
        {
            return false;
        }
        LastClickTime = time;

        return true;
    }

    /// <summary>
    /// バトルシーンに直接遷移する便利機能
    /// </summary>
    void SetBattleDebug()
    {
        // Lists stages of the game types tied to the current layer, keeping only those with no
        // play_scene. Layer 0 lists main and side story, 1 free quest, 2 arena and both event
        // types, and any other value main story.
        Dictionary<int, MasterDataModel.MstStage> stages = ModelManager.MasterDataModel.GetStageInfo();
        if (stages != null)
        {
            _BattleDebugMenu.SetActive(true);
            List<Defs.GameType> types = new List<GameType>();
            switch (town_layer)
            {
                case 0:
                    types.Add(Defs.GameType.MAIN_STORY);
                    types.Add(Defs.GameType.SIDE_STORY);
                    break;
                case 1:
                    types.Add(Defs.GameType.FREE_QUEST);
                    break;
                case 2:
                    types.Add(Defs.GameType.ARENA);
                    types.Add(Defs.GameType.CONSTANT_EVENT);
                    types.Add(Defs.GameType.TIME_EVENT);
                    break;
                default:
                    types.Add(Defs.GameType.MAIN_STORY);
                    break;
            }

            // Label and options are reset so a second call starts with an empty list; the label
            // then shows the first stage ID added.
            _BattleDropDownLabel.text = null;
            _BattleDropdown.options.Clear();
            foreach (var stage in stages)
            {
                if (types.Contains((Defs.GameType)stage.Value.type))
                {
                    if (string.IsNullOrEmpty(stage.Value.play_scene))
                    {
                        if (string.IsNullOrEmpty(_BattleDropDownLabel.text))
                        {
                            _BattleDropDownLabel.text = stage.Value.stage_id.ToString();
                        }
                        _BattleDropdown.options.Add(new Dropdown.OptionData(stage.Value.stage_id.ToString()));
                    }
                }
            }
        }
    }

    #region 

    public void SetSeasonNo(int _seasonNo)
    {

        // Switches to the main story layer, saves it, and rebuilds the fragment slot for the
        // chosen season. SetTown runs only after that season's icons finish loading.
        // town_layer_min and town_main_story_layer are both 0 by default, so the slot written is
        // the slot later read.
        town_layer = town_main_story_layer;

        ModelManager.UserDataModel.townStageId = town_layer;

        _nowSelectSeason = _seasonNo;
        // タウン上に表示するアイコン番号管理クラス
        FragmentTownInfo[town_layer_min] = town_info_history_creator.GetStoryLayerInfo(_seasonNo, 1, IsNewTown);

        int fragment_fum = GetNumFragmentInfo(_seasonNo);

        StartCoroutine(LoadFragmentCharaIcons(FragmentTownInfo[town_layer].local_data_list, () =>
        {
            SetTown();

        }));
    }


    public int GetNumSeasenInfo()
    {
        // Highest season in the master story data, or 0 when there are no stories. Example:
        // stories in seasons 1, 1 and 3 give 3.
        int result = 0;

        //マスターデータから全部のシーズンを取得
        var siil = ModelManager.MasterDataModel.GetStoryInfo();
        foreach (var st in siil)
        {
            if (result < st.Value.season)
            {
                result = st.Value.season;
            }
        }

        return result;
    }

    public int GetNumFragmentInfo(int season_no)
    {
        // Highest episode among the season's stories, or 0 when the season has none.
        int result = 0;

        //マスターデータからシーズンごとの章の数を取得
        var siil = ModelManager.MasterDataModel.GetStoryInfo();
        foreach (var st in siil)
        {
            if (st.Value.season == season_no)
            {
                if (result < st.Value.episode)
                {
                    result = st.Value.episode;
                }
            }
        }

        return result;
    }

    /// <summary>
    ///  シーズンごとのエピソード数の取得
    /// </summary>
    /// <param name="season_no"></param>
    /// <param name="fragment_no"></param>
    /// <returns></returns>
    public int GetNumEpisodeInfo(int season_no, int fragment_no)
    {
        // Counts stages whose story is type 1 in the given season, narrowed to one episode when
        // fragment_no is positive. Example: season 2 with episodes 1 and 2 holding 4 and 6 stages
        // gives 10 for fragment 0 and 6 for fragment 2.
        int storyType = 1;// メインストーリー
        int result = 0;
        Dictionary<int, MasterDataModel.MstStory> stories = ModelManager.MasterDataModel.GetStoryInfo();
        Dictionary<int, MasterDataModel.MstStage> stages = ModelManager.MasterDataModel.GetStageInfo();

        var storyInSeason = stories.Where(w => w.Value.type == storyType && w.Value.season == season_no);
        if (fragment_no > 0)
        {
            storyInSeason = storyInSeason.Where(w => w.Value.episode == fragment_no);
        }
        // storyIds is a list, so each stage's Contains check scans every selected story ID.
        var storyIds = storyInSeason.Select(s => s.Key).ToList();

        //ステージ数を取得
        var stageCounter = stages.Select(s => s.Value).Where(w => storyIds.Contains(w.story_id));
        result = stageCounter.Count();
        return result;
    }

    #endregion

    // バックキーリスナ
    public void OnPressedBackButton()
    {
        // Coming back from battle, result, adv, battle preparation or event reward, the back key
        // goes to RootMenu; from any other scene it returns to the previous one. Without a
        // UIManager instance it goes to RootMenu.
        if (UIManager.Instance != null)
        {
            //バトルやシナリオから来た場合はメニューへ戻る
            if (SingletonMonoBehaviour<SceneChangeManager>.Instance.m_prev_scene_name == "inGame" ||
                SingletonMonoBehaviour<SceneChangeManager>.Instance.m_prev_scene_name == "StageResult" ||
                SingletonMonoBehaviour<SceneChangeManager>.Instance.m_prev_scene_name == "adv" ||
                SingletonMonoBehaviour<SceneChangeManager>.Instance.m_prev_scene_name == "PrepareBattle" ||
                SingletonMonoBehaviour<SceneChangeManager>.Instance.m_prev_scene_name == "EventReward")
            {
                SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false, true);

            }
            else
            {
                SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SingletonMonoBehaviour<SceneChangeManager>.Instance.m_prev_scene_name, SceneChangeManager.LoadingType.Image, false, true);
            }

        }
        else
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false, true);
        }
    }

    /// <summary>
    /// Reset in both Start and CallApi. Once it is true, CallApi stops checking parts for the
    /// second tutorial.
    /// </summary>
    bool isGetSecondParts = false;
}
