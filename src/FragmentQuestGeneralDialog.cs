/*
 * Lists past quests either for one season fragment or for side stories, with battle and story
 * filters and a progress bar. ShowQuestFragmentList and ShowQuestSideStoryDetailList rebuild the
 * list from quest data. They give each entry its clear, new and type icons, and wrap its stage in
 * a synthetic EventLocaleData for the click handler. ShowQuestSideStoryList shows one entry per
 * story found, and clicking it opens that story's detail list. Filter toggles re-render the
 * fragment list for the season and fragment last shown, skip the progress update and play an on or
 * off sound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FragmentQuestGeneralDialog : PastQuestGeneralDialog
{
  [Header("フィルタ項目00(Battle)")]
  public Toggle ToggleBattle;
  [Header("フィルタ項目01(Adventure)")]
  public Toggle ToggleAdventure;
  [Header("表示するものが無いときに出すテキスト")]
  public Text NothingText;
  [Header("進捗率の背景")]
  public GameObject progressBG;
  [Header("進捗率のテキスト")]
  public Text progressValue;
  [Header("進捗率のパーセンテージ")]
  public Image progressPer;

  [SerializeField]
  [Header("バトルアイコン")]
  Sprite BattleIcon;
  [SerializeField]
  [Header("ストーリーアイコン")]
  Sprite StoryIcon;

  /// <summary>
  /// Season and fragment last passed to ShowQuestFragmentList, reused when a filter toggle changes.
  /// </summary>
  private int _nowSeason;
  private int _nowFragment;
  /// <summary>
  /// Last seen on/off state of the Battle (index 0) and Adventure (index 1) toggles, used by
  /// changeFilterSE to tell which one changed.
  /// </summary>
  private List<bool> changeToggleFlagList = new List<bool>();  // サウンド用Toggleフラグ管理

  void Start()
  {
    // Both flags start as true, so the first switch-off of either toggle reads as a change.
    for ( int i=0; i<2; i++ )
      changeToggleFlagList.Add( true );
  }

  public void ShowQuestFragmentList( int _season, int _fragment, bool isFilter = false )
  {
    this._nowSeason = _season;
    this._nowFragment = _fragment;
    ToggleBattle.gameObject.SetActive(true);
    ToggleAdventure.gameObject.SetActive(true);
    foreach (Transform t in _OldQuests.transform)
    {
      GameObject.Destroy(t.gameObject);
    }
    OldQuestItem _OldQuestItemTmp;
    int nLength = 0;
    List<UserDataModel.QuestData> episodeDetailData = _town.PrevQuest.GetSeasonFragments( TownInfoCreater.StoryType.Main, _season, _fragment, Defs.QuestCategory.UNKNOWN );
    // Stage id of the first cleared quest listed; it selects which story_progress value feeds the
    // progress bar, and zero leaves the bar at 0%.
    int next_story_progress = 0;
    foreach( UserDataModel.QuestData _qd in episodeDetailData )
    {
      // Quests reached (cleared, new or current) are listed; sub_type 1 is battle and 2 is story,
      // and a quest is listed only if the toggle for its type is on.
      if ( ( _qd.clear_flag || _qd.new_flag || _qd.current_flag ) && ( ToggleBattle.isOn && _qd.sub_type == 1 || ToggleAdventure.isOn && _qd.sub_type == 2 ) ) {
        _OldQuestItemTmp = Instantiate(this._OldQuestItem);
        _OldQuestItemTmp.transform.localScale = Vector3.one;
        _OldQuestItemTmp.transform.localPosition = Vector3.zero;
        _OldQuestItemTmp.transform.SetParent(_OldQuests.transform, false);
        _OldQuestItemTmp.SetQuestText( _qd.title );
        if ( _qd.clear_flag ) {
          if (next_story_progress == 0) {
            next_story_progress = _qd.stage_id;
          }
          _OldQuestItemTmp.transform.Find("Button/clear_icon").gameObject.SetActive(true);
        }
        if ( _qd.new_flag ) {
          _OldQuestItemTmp.transform.Find("Button/new_icon").gameObject.SetActive(true);
        }
        if ( _qd.sub_type == 1 ) {
          _OldQuestItemTmp.transform.Find("Button/type_icon").GetComponent<Image>().sprite = BattleIcon;
        }
        if ( _qd.sub_type == 2 ) {
          _OldQuestItemTmp.transform.Find("Button/type_icon").GetComponent<Image>().sprite = StoryIcon;
        }
        // Each entry gets its own EventLocaleData with fixed defaults; event_type 1 also lets the
        // campaign AP halving in StartQuestAdventure apply.
        UserDataModel.EventLocaleData _EventLocaleDataTmp = new UserDataModel.EventLocaleData();
        _EventLocaleDataTmp.event_type = 1;
        _EventLocaleDataTmp.sub_type = _qd.sub_type;
        _EventLocaleDataTmp.locale = 4;
        _EventLocaleDataTmp.difficulty = 1;
        _EventLocaleDataTmp.doll_prefab = "ch0000_00";
        _EventLocaleDataTmp.rarity = 1;
        _EventLocaleDataTmp.type = 1;
        _EventLocaleDataTmp.new_flag = false;
        _EventLocaleDataTmp.lock_flag = false;
        _EventLocaleDataTmp.event_page = string.Empty;
        _EventLocaleDataTmp.event_data = new UserDataModel.EventData[1];
        _EventLocaleDataTmp.event_data[0] = new UserDataModel.EventData();
        // The freshly constructed EventData is replaced by the converted quest detail, and its
        // title is then overwritten with the quest title.
        _EventLocaleDataTmp.event_data[0] = convertQuesstDetail_to_EventData(_qd.stage_id);
        _EventLocaleDataTmp.event_data[0].title = _qd.title;
        // Stories already played (not new) start directly; new quests and battles go through
        // SetQuestDetailLoad.
        if ( !_qd.new_flag && _qd.sub_type == 2 )
          _OldQuestItemTmp.quest_button.onClick.AddListener( StartQuestAdventure( _EventLocaleDataTmp ) );
        else
          _OldQuestItemTmp.quest_button.onClick.AddListener( SetQuestDetailLoad( _EventLocaleDataTmp ) );
        nLength++;
      }
    }
    //進捗率出す
    int progress = 0;
    if (next_story_progress != 0) {
      progress = _town.PrevQuest.GetQuesstDetail(next_story_progress).story_progress;
    }
    progressBG.SetActive(true);
    // A filter change passes isFilter true, so the progress shown stays as set by the unfiltered
    // call.
    if ( !isFilter ) {
      SetProgress(progress);
    }
    // The list is reset to 100 by 300; with more than four entries the ContentSizeFitter takes
    // over its height.
    _OldQuests.GetComponent<RectTransform>().sizeDelta = new Vector2(100.0f, 300f);
    if (nLength > 4)
    {
      _OldQuests.GetComponent<ContentSizeFitter>().enabled = true;
    }
    else
    {
      _OldQuests.GetComponent<ContentSizeFitter>().enabled = false;
    }
    if ( nLength == 0 ) {
      NothingText.gameObject.SetActive(true);
    } else {
      NothingText.gameObject.SetActive(false);
    }
    // Resets the scrollbar to 1 after a 0.4 s delay.
    StartCoroutine(DelayMethod(0.4f, () => {
      _QuestScrollRect.verticalScrollbar.value = 1;
    }));
  }

    /// <summary>
    /// Builds a click handler that records the event on the town, stops if town clicks are
    /// disabled, checks the AP cost, then starts the quest and enters the adv scene using the scene
    /// name from the response.
    /// </summary>
    public UnityAction StartQuestAdventure(UserDataModel.EventLocaleData eventData) {
      UnityAction eventEvent = () => {
        _town._CurrentEventLocaleData = eventData;
        _town._CurrentEventData = eventData.event_data[0];
        if( !_town.EnebleClickEvent() ) return;
        Debug.Log( "event_data.stage_id:" + eventData.event_data[0].stage_id );
        int ap_cost = eventData.event_data[0].ap_cost;
        // キャンペーン中はAP消費半減
        if (ModelManager.UserDataModel.campaign_title != null && ap_cost > 1) {
          if (eventData.event_type == 1 || eventData.event_type == 3) {
            ap_cost = ap_cost / 2;
          }
        }
        // The quest request is made inside the callback handed to CheckApCostOver.
        UIManager.Instance.dialogPossesionOver.CheckApCostOver(ap_cost, "ストーリー", ()=>{
          ModelManager.SetCoroutine(APIManager.Instance.StartQuest(
            (UserDataModel.StartQuestResponse res) => {
              UserDataModel.StoryData _StoryData = new UserDataModel.StoryData();
              _StoryData.scene_name = res.scene_name;
              Debug.Log("_scene_name:" + _StoryData.scene_name);
              CacheManager.Instance.SetGroupCache("StoryData", _StoryData);
              CacheManager.Instance.SetGroupCache("EventLocaleData", eventData);
              // Caches the town's current EventData, which was set from eventData when the click
              // began.
              CacheManager.Instance.SetGroupCache("EventData", _town._CurrentEventData);
              _town.ADVProcessing = true;
              SceneChangeManager.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true);
            }
            , eventData.event_data[0].stage_id
          ));
        });
      };
      return eventEvent;
    }

    /// <summary>
    /// Waits waitTime seconds, then runs action once.
    /// </summary>
    IEnumerator DelayMethod( float waitTime, Action action )
    {
      yield return new WaitForSeconds( waitTime );
      action();
    }

    /// <summary>
    /// Hides the filters and progress bar, since side story entries only lead to a story's detail
    /// list.
    /// </summary>
    public void ShowQuestSideStoryList()
  {
    ToggleBattle.gameObject.SetActive(false);
    ToggleAdventure.gameObject.SetActive(false);
    progressBG.SetActive(false);
    foreach (Transform t in _OldQuests.transform)
    {
      GameObject.Destroy(t.gameObject);
    }
    OldQuestItem _OldQuestItemTmp;
    int nLength = 0;
    // Stages of type 2 that are cleared or new contribute their story_id once, in the order met in
    // stageprogress_list.
    List<int> storyid_list = new List<int>();
    foreach( KeyValuePair<int, UserDataModel.StageProgressParam> kv in ModelManager.UserDataModel.stageprogress_list ) {
      if ( _town.PrevQuest.Stages[kv.Value.stage_id].type == 2 ) {
        if ( kv.Value.clear_flag || kv.Value.new_flag ) {
          if ( !storyid_list.Contains(_town.PrevQuest.Stages[kv.Value.stage_id].story_id) ) {
            storyid_list.Add(_town.PrevQuest.Stages[kv.Value.stage_id].story_id);
          }
        }
      }
    }
    foreach( int story_id in storyid_list ) {
      _OldQuestItemTmp = Instantiate(this._OldQuestItem);
      _OldQuestItemTmp.transform.localScale = Vector3.one;
      _OldQuestItemTmp.transform.localPosition = Vector3.zero;
      _OldQuestItemTmp.transform.SetParent(_OldQuests.transform, false);
      // TrimTitle strips the side-story prefix so only the story's own title is shown.
      _OldQuestItemTmp.SetQuestText( TrimTitle( _town.PrevQuest.Stories[story_id].title ) );
      // Per-iteration copy captured by the click handler.
      int current_story_id = story_id;
      _OldQuestItemTmp.transform.Find("Button/type_icon").gameObject.SetActive(false);
      _OldQuestItemTmp.quest_button.onClick.AddListener(() =>
      {
        ShowQuestSideStoryDetailList( current_story_id , false );
      });
      nLength++;
    }
    if (nLength > 4)
    {
      _OldQuests.GetComponent<ContentSizeFitter>().enabled = true;
    }
    else
    {
      _OldQuests.GetComponent<ContentSizeFitter>().enabled = false;
    }
    if ( nLength == 0 ) {
      NothingText.gameObject.SetActive(true);
    } else {
      NothingText.gameObject.SetActive(false);
    }
    // ResetScrollBar is called by name 0.2 s later.
    Invoke("ResetScrollBar", 0.2f);
  }

  /// <summary>
  /// Shows the quests of one story that are cleared or new and pass the toggles. Filter toggles are
  /// not reactivated here, so after ShowQuestSideStoryList they stay hidden but their isOn values
  /// still apply.
  /// </summary>
  public void ShowQuestSideStoryDetailList( int storyId, bool isFilter = false )
  {
    foreach (Transform t in _OldQuests.transform)
    {
      GameObject.Destroy(t.gameObject);
    }
    OldQuestItem _OldQuestItemTmp;
    List<int> _storyIds = new List<int>();
    _storyIds.Add( storyId );
    List<UserDataModel.QuestData> questsByStories = _town.PrevQuest.GetFragmentDetails( _storyIds );
    int nLength = 0;
    int clear_count = 0;
    foreach( UserDataModel.QuestData _qd in questsByStories ) {
      if ( _qd.clear_flag || _qd.new_flag )
      {
        if ( ToggleBattle.isOn && _qd.sub_type == 1 || ToggleAdventure.isOn && _qd.sub_type == 2 ) {
          _OldQuestItemTmp = Instantiate(this._OldQuestItem);
          _OldQuestItemTmp.transform.localScale = Vector3.one;
          _OldQuestItemTmp.transform.localPosition = Vector3.zero;
          _OldQuestItemTmp.transform.SetParent(_OldQuests.transform, false);
          _OldQuestItemTmp.SetQuestText( _qd.title );
          if ( _qd.clear_flag ) {
            _OldQuestItemTmp.transform.Find("Button/clear_icon").gameObject.SetActive(true);
          }
          if ( _qd.new_flag ) {
            _OldQuestItemTmp.transform.Find("Button/new_icon").gameObject.SetActive(true);
          }
          if ( _qd.sub_type == 1 ) {
            _OldQuestItemTmp.transform.Find("Button/type_icon").GetComponent<Image>().sprite = BattleIcon;
          }
          if ( _qd.sub_type == 2 ) {
            _OldQuestItemTmp.transform.Find("Button/type_icon").GetComponent<Image>().sprite = StoryIcon;
          }
          UserDataModel.EventLocaleData _EventLocaleDataTmp = new UserDataModel.EventLocaleData();
          // event_type 2 keeps these entries out of the campaign AP halving in
          // StartQuestAdventure.
          _EventLocaleDataTmp.event_type = 2;
          _EventLocaleDataTmp.sub_type = _qd.sub_type;
          _EventLocaleDataTmp.locale = 4;
          _EventLocaleDataTmp.difficulty = 1;
          _EventLocaleDataTmp.doll_prefab = "ch0000_00";
          _EventLocaleDataTmp.rarity = 1;
          _EventLocaleDataTmp.type = 1;
          _EventLocaleDataTmp.new_flag = false;
          _EventLocaleDataTmp.lock_flag = false;
          _EventLocaleDataTmp.event_page = string.Empty;
          _EventLocaleDataTmp.event_data = new UserDataModel.EventData[1];
          _EventLocaleDataTmp.event_data[0] = new UserDataModel.EventData();
          // Unlike the fragment list, the converted EventData keeps its own title.
          _EventLocaleDataTmp.event_data[0] = convertQuesstDetail_to_EventData( _qd.stage_id );
          if ( !_qd.new_flag && _qd.sub_type == 2 )
            _OldQuestItemTmp.quest_button.onClick.AddListener( StartQuestAdventure( _EventLocaleDataTmp ) );
          else
            _OldQuestItemTmp.quest_button.onClick.AddListener( SetQuestDetailLoad( _EventLocaleDataTmp ) );
          nLength++;
          // Only listed quests that are not new count as cleared, so the filters also affect the
          // percentage. Example: 3 counted out of 8 returned quests gives 300 / 8 = 37 after
          // integer division.
          if ( !_qd.new_flag )
            clear_count++;
        }
      }
    }
    //進捗率出す
    int progress = (clear_count*100)/questsByStories.Count;
    progressBG.SetActive(true);
    if ( !isFilter ) {
      SetProgress(progress);
    }
    if (nLength > 4)
    {
      _OldQuests.GetComponent<ContentSizeFitter>().enabled = true;
    }
    else
    {
      _OldQuests.GetComponent<ContentSizeFitter>().enabled = false;
    }

    if ( nLength == 0 ) {
      NothingText.gameObject.SetActive(true);
    } else {
      NothingText.gameObject.SetActive(false);
    }
    Invoke("ResetScrollBar", 0.2f);
  }

  /// <summary>
  /// 進捗情報セット
  /// 進捗率表示セット
  /// </summary>
  public void SetProgress( int progress = 0 ) 
  {
    // Example: 37 shows "進捗:37%" and fills the bar to 0.37.
    progressValue.text = "進捗:" + progress + "%";
    progressPer.fillAmount = ((float)progress * 0.01f);
  }

  /// <summary>
  /// クエストタイトルトリミング
  /// </summary>
  public string TrimTitle( string title ) 
  {
    // The longer prefix is removed first so that the shorter one inside it does not leave "Event "
    // behind; both prefixes end in a full-width space.
    return title.Replace( "Event Side Story　", string.Empty ).Replace( "Side Story　", string.Empty );
  }

  /// <summary>
  /// Handler for toggle changes: it rebuilds the fragment list for the stored season and fragment.
  /// </summary>
  public void changetFilter()
  {
    changeFilterToggleIcon();
    ShowQuestFragmentList( this._nowSeason, this._nowFragment, true );
    SoundManager.PlaySE( changeFilterSE() );
  }

  /// <summary>
  /// フィルターアイコンアクティブ更新
  /// </summary>
  public void changeFilterToggleIcon()
  {
    bool flagBattleActive = ToggleBattle.isOn;
    bool flagAdventureActive = ToggleAdventure.isOn;

    // Toggles that are on are tinted white, off ones grey.
    ToggleBattle.targetGraphic.color = ( flagBattleActive ) ? Color.white : Color.gray;
    ToggleAdventure.targetGraphic.color = ( flagAdventureActive ) ? Color.white : Color.gray;
  }

  /// <summary>
  /// フィルター切り替え時のサウンド
  /// </summary>
  protected SeNo changeFilterSE()
  {
    // Compares each toggle with its stored state; the first that changed decides the sound, then
    // both states are saved. Example: Battle stored true and now off gives isOn false, so se003
    // plays; if nothing changed, isOn stays true and se004 plays.
    bool isOn = true;
    if ( changeToggleFlagList[0] != ToggleBattle.isOn ) isOn = ToggleBattle.isOn;
    else if ( changeToggleFlagList[1]  != ToggleAdventure.isOn ) isOn = ToggleAdventure.isOn;

    changeToggleFlagList[0] = ToggleBattle.isOn;
    changeToggleFlagList[1] = ToggleAdventure.isOn;

    // ONの場合と、OFFの場合のSEを切り替える
    if ( isOn )
      return SeNo.se004;
    else
      return SeNo.se003;
  }
}
