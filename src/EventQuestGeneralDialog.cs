/*
 * Builds a scrolling list of event banners from town items grouped by key, and keeps it current
 * while the dialog is open. OpenEventDialog clears old entries, creates one EventQuestItem per
 * TownItem, fills its points, title and click action, and stores the new item back on the
 * TownItem. SetEventBanner then uses the current time to decide whether each banner is shown,
 * locked or hidden. EventCheck repeats that once per second through InvokeRepeating until
 * CloseEvent cancels it. The visible banner count drives SetBannerHeight, which switches between
 * automatic and fixed list height.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EventQuestGeneralDialog : GeneralDialog
{
  [Header("イベント一覧")]
  public VerticalLayoutGroup _Events;
  [Header("スクロール")]
  public ScrollRect _QuestScrollRect;
  [Header("タウン")]
  public Town _town;

  /// <summary>
  /// Fixed list height used when at most one banner is visible.
  /// </summary>
  int EventDialogHeight = 440;

  // イベント情報
  Button CurrentLevelSelectItem;
  RectTransform _EventsRectTransform;
  Dictionary<int, Dictionary<int, TownItem>> _CurrentTownItems;
  /// <summary>
  /// Scratch values for SetEventBanner, overwritten for each item; they only hold meaning during
  /// one call.
  /// </summary>
  System.TimeSpan start_ts;
  System.TimeSpan end_ts;
  System.TimeSpan show_start_ts;
  System.TimeSpan show_end_ts;
  /// <summary>
  /// banner_count is the tally from the latest EventCheck pass; old_banner_count is the count last
  /// applied to the layout, so a resize happens only when the two differ.
  /// </summary>
  int banner_count;
  int old_banner_count;

  IEnumerator DelayMethod( float waitTime, Action action )
  {
    yield return new WaitForSeconds( waitTime );
    action();
  }

  public void OpenEventDialog(Dictionary<int, Dictionary<int, TownItem>> _TownItems)
  {
    _EventsRectTransform = this._Events.GetComponent(typeof(RectTransform)) as RectTransform;
    // Destroy is deferred to the end of the frame, so old entries still sit beside the new ones
    // until then.
    foreach (Transform t in _Events.transform)
    {
      GameObject.Destroy(t.gameObject);
    }
    old_banner_count = 0;
    // Groups are visited in ascending key order; items inside a group follow the dictionary's own
    // enumeration order.
    foreach (KeyValuePair<int, Dictionary<int, TownItem>> v in _TownItems.OrderBy(x => x.Key))
    {
      foreach (KeyValuePair<int, TownItem> dic2 in v.Value)
      {
        GameObject quest_item;
        if (dic2.Value._EventLocaleData.ep_id > 0) {
          quest_item = Instantiate(this._town._EventEPQuestItem);
        } else {
          quest_item = Instantiate(this._town._EventQuestItem);
        }
        quest_item.transform.localScale = Vector3.one;
        quest_item.transform.localPosition = new Vector3(0, 0, 0);
        quest_item.transform.SetParent(_Events.transform, false);
        EventQuestItem _EventQuestItem = quest_item.GetComponent<EventQuestItem>();
        // Stored on the TownItem so SetEventBanner and EventCheck can reach the banner later.
        dic2.Value._EventQuestItem = _EventQuestItem;

        // A banner sprite is set only when the name is non-empty and present in the town's banner
        // table; otherwise the prefab's sprite stays.
        if (dic2.Value._EventLocaleData.banner_img.Length > 0
            && _town._Town_Banners.ContainsKey(dic2.Value._EventLocaleData.banner_img)) {
          _EventQuestItem.banner.sprite = _town._Town_Banners[dic2.Value._EventLocaleData.banner_img];
        }

        if (dic2.Value._EventLocaleData.ep_id > 0) {
          // ep_type 3 shows the points held (use_ep); any other type shows the points still needed
          // for the next reward (next_ep).
          if (dic2.Value._EventLocaleData.ep_type == 3) {
            _EventQuestItem.PointTitle.text = "所持ポイント";
            _EventQuestItem.PointValue.text = "" + dic2.Value._EventLocaleData.use_ep;
          } else {
            _EventQuestItem.PointTitle.text = "次報酬まで";
            _EventQuestItem.PointValue.text = "" + dic2.Value._EventLocaleData.next_ep;
          }
          _EventQuestItem.PointTitle.gameObject.SetActive(true);
          _EventQuestItem.PointValue.gameObject.SetActive(true);
        }

        _EventQuestItem.title.text = "期間限定イベント";
        if (dic2.Value._EventLocaleData.sub_type == 3) {
          _EventQuestItem.title.text = "曜日イベント";
        } else if (dic2.Value._EventLocaleData.sub_type == 4) {
          _EventQuestItem.title.text = "ゲリライベント";
        } else if (dic2.Value._EventLocaleData.sub_type == 5) {
          _EventQuestItem.title.text = "突発イベント";
        }
        // Events with points always show the limited-time title, whatever their sub_type.
        if (dic2.Value._EventLocaleData.ep_id != 0)
        {
          _EventQuestItem.title.text = "期間限定イベント";
        }
        UserDataModel.EventLocaleData _EventLocaleDataTMP = dic2.Value._EventLocaleData;
        if (dic2.Value._EventLocaleData.ep_id != 0)
        {
          // For point events, a new event first starts its story quest and plays it in the adv
          // scene; otherwise the button goes straight to the EventReward scene. Both paths cache
          // the event and its first event_data entry beforehand.
          _EventQuestItem.button.onClick.AddListener(() => {
            //イベントポイントのイベント
            CacheManager.Instance.SetGroupCache("EventLocaleData", _EventLocaleDataTMP);
            CacheManager.Instance.SetGroupCache("EventData", _EventLocaleDataTMP.event_data[0]);
            if (dic2.Value._EventLocaleData.event_new_flag) {
              ModelManager.SetCoroutine(APIManager.Instance.StartQuest(
                (UserDataModel.StartQuestResponse res) => {
                  UserDataModel.StoryData _StoryData = new UserDataModel.StoryData();
                  _StoryData.scene_name = ModelManager.MasterDataModel.GetStage(dic2.Value._EventLocaleData.event_script).play_scene;
                  CacheManager.Instance.SetGroupCache("StoryData", _StoryData);
                  SceneChangeManager.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true);
                }
                , dic2.Value._EventLocaleData.event_script
              ));
            }
            else {
              SceneChangeManager.Instance.startChangeScene("EventReward", SceneChangeManager.LoadingType.Image, false);
            }
          });
        }
        else if (dic2.Value._EventLocaleData.event_new_flag)
        {
          _EventQuestItem.button.onClick.AddListener(() => {
            CacheManager.Instance.SetGroupCache("EventLocaleData", _EventLocaleDataTMP);
            CacheManager.Instance.SetGroupCache("EventData", _EventLocaleDataTMP.event_data[0]);
            //ストーリー開始
            ModelManager.SetCoroutine(APIManager.Instance.StartQuest(
              (UserDataModel.StartQuestResponse res) => {
                UserDataModel.StoryData _StoryData = new UserDataModel.StoryData();
                _StoryData.scene_name = ModelManager.MasterDataModel.GetStage(dic2.Value._EventLocaleData.event_script).play_scene;
                CacheManager.Instance.SetGroupCache("StoryData", _StoryData);
                SceneChangeManager.Instance.startChangeScene("adv", SceneChangeManager.LoadingType.Image, true);
              }
              , dic2.Value._EventLocaleData.event_script
            ));
          });
        }
        else
        {
          // Ordinary events without a new story use the town's level-select handler.
          _EventQuestItem.button.onClick.AddListener(_town.GetLevelSelectEvent(_EventLocaleDataTMP));
        }
        // Runs the time check once now so the initial count reflects hidden and locked banners.
        SetEventBanner(dic2.Value);
        if (dic2.Value._EventQuestItem.gameObject.activeSelf) {
          ++old_banner_count;
        }
      }
    }
    SetBannerHeight(old_banner_count);
    this._CurrentTownItems = _TownItems;
    Open(false);
    // Starts the once-per-second refresh immediately; CloseEvent must be called to stop it.
    InvokeRepeating("EventCheck", 0, 1);
    // Sets the scrollbar to 1 after a 0.3 s delay rather than in this frame.
    StartCoroutine(DelayMethod( 0.3f, () => {
      _QuestScrollRect.verticalScrollbar.value = 1;
    }));
  }

  private void SetBannerHeight(int count)
  {
    //自動サイズ調整
    if (count > 1)
    {
      // With two or more banners the ContentSizeFitter sizes the list; with zero or one it is
      // turned off and the list gets a fixed 100 by 440 size.
      _Events.GetComponent<ContentSizeFitter>().enabled = true;
    }
    else
    {
      _Events.GetComponent<ContentSizeFitter>().enabled = false;
      _EventsRectTransform.sizeDelta = new Vector2(100.0f, EventDialogHeight);
    }
  }

  private void SetEventBanner(TownItem _TownItem)
  {
    TownItem value = _TownItem;
    TownItem item = value;
    UserDataModel.EventLocaleData _EventLocaleData = item._EventLocaleData;
    // Only event types 3, 4 and 5 are time-checked; items of other types keep whatever active and
    // lock state they already have.
    if (_EventLocaleData.event_type == 3 ||
        _EventLocaleData.event_type == 4 ||
        _EventLocaleData.event_type == 5) {
      // Both spans are measured from local time: a negative start means started, a positive end
      // means not yet over. Example: start 2 h ago and end in 3 h give -7200 s and 10800 s, which
      // selects the running branch.
      start_ts = (System.TimeSpan)(_EventLocaleData.start_date - DateTime.Now);
      end_ts = (System.TimeSpan)(_EventLocaleData.end_date - DateTime.Now);
      if (start_ts.TotalSeconds < 0 && end_ts.TotalSeconds > 0) {
        // イベント時間内
        if (!item._EventQuestItem.gameObject.activeSelf) {
          item._EventQuestItem.gameObject.SetActive(true);
        }
        item._EventQuestItem.SetLock(false);
        if (end_ts.TotalSeconds > 0) {
          item._EventQuestItem.SetQuestText(_town.GetLimitText(end_ts));
        }
      } else if (start_ts.TotalSeconds > 0) {
        // イベント時間外（ただしイベント開始前なら残り時間を添えて表示）
        if (!item._EventQuestItem.gameObject.activeSelf) {
          item._EventQuestItem.gameObject.SetActive(true);
        }
        // Before the start the banner shows but is locked, and the label counts down to the start
        // time.
        item._EventQuestItem.SetLock(true);
        item._EventQuestItem.SetQuestText(_town.GetLimitText(start_ts));
      } else if (_EventLocaleData.ep_type == 1 ||
                 _EventLocaleData.ep_type == 3) {
        // イベント終了後の表示期間
        show_start_ts = (System.TimeSpan)(_EventLocaleData.show_start_date - DateTime.Now);
        show_end_ts = (System.TimeSpan)(_EventLocaleData.show_end_date - DateTime.Now);
        // Ended events of ep_type 1 or 3 stay listed only inside their show window, counting down
        // to show_end_date; their lock and visibility are left as they were.
        if (show_start_ts.TotalSeconds < 0 && show_end_ts.TotalSeconds > 0) {
          // イベント表示時間内
          if (show_end_ts.TotalSeconds > 0) {
            item._EventQuestItem.SetQuestText(_town.GetLimitText(show_end_ts));
          }
        } else {
          if (item._EventQuestItem.gameObject.activeSelf) {
            item._EventQuestItem.gameObject.SetActive(false);
          }
        }
      } else {
        // Any other ended event is hidden.
        if (item._EventQuestItem.gameObject.activeSelf) {
          item._EventQuestItem.gameObject.SetActive(false);
        }
      }
    }
  }

  public void CloseEvent()
  {
    // Stops the per-second refresh started by OpenEventDialog; it does not close the dialog
    // itself.
    CancelInvoke("EventCheck");
  }
  private void EventCheck()
  {
    // While the dialog is closed the refresh still fires but does nothing.
    if (IsOpen)
    {
      banner_count = 0;
      // Re-runs the time check for every stored item and recounts visible banners.
      foreach (KeyValuePair<int, Dictionary<int, TownItem>> dic in _CurrentTownItems)
      {
        foreach (KeyValuePair<int, TownItem> dic2 in dic.Value)
        {
          this.SetEventBanner(dic2.Value);
          if (dic2.Value._EventQuestItem.gameObject.activeSelf) {
            ++banner_count;
          }
        }
      }
      // The layout changes only when the visible count differs from the last applied one.
      if (this.old_banner_count != this.banner_count)
      {
        this.SetBannerHeight(this.banner_count);
        this.old_banner_count = this.banner_count;
      }
    }
  }
}
