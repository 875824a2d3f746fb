/*
 * Shows a rotating carousel of event banners in the town or home screen and routes a tap on a
 * banner to the matching event scene. Start fetches the banner list, keeps the locale-2 entries,
 * loads each banner's texture one at a time and builds one prefab instance per loaded entry under
 * this object. Only the banner at animationCount is active; an iTween chain (rise, fall, hold,
 * fade) runs on it and then hands over to the next banner. All animation callbacks and the press
 * handlers index eventTransitionList with animationCount, so that list and index are the shared
 * state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static MasterDataModel;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EventTransitionIcon : MonoBehaviour
{
    [SerializeField] GameObject EventTransition = null;
    [SerializeField] Town _townManager = null;

    /// <summary>
    /// Holds the child components of one instantiated banner, so the animation and fade code can
    /// reach them without searching again; transitionImage and announcement stay null when the
    /// banner has no image or no end date.
    /// </summary>
    class eventTransitionClass
    {
        public GameObject transitionObject = null;
        public Image transitionImage = null;
        public Image transitionFlame = null;
        public GameObject ballonFlame = null;
        public Image ballonFlameImage = null;
        public Image announcementFlame = null;
        public Text announcement = null;
        public Image eventIcon = null;
        /// <summary>
        /// Set to false by EventUpdateTimer once the banner's end time has passed, so that
        /// NextBanner steps past it.
        /// </summary>
        public bool displayFlag = true;
    }

    /// <summary>
    /// Counts banners built so far; every banner after the first one starts hidden.
    /// </summary>
    int unload_cnt    = 0;
    /// <summary>
    /// Index into eventTransitionList of the banner now shown and animated.
    /// </summary>
    int animationCount  = 0;
    /// <summary>
    /// Set on the first tap that passes OnTransition's checks, so repeated taps during the scene
    /// change are ignored.
    /// </summary>
    bool isBannerTap = false;

    /// <summary>
    /// Durations are in seconds: each half of the bob lasts 0.3, the banner then holds for 5 and
    /// fades over 1, and it rises 5 units.
    /// </summary>
    float BannerMoveSpeed = 0.3f;
    float BannerMovingValue = 5;
    float BannerDisPlayTime = 5f;
    float BannerFadeOutSpeed = 1;
    float BannerMovedValue = 0;   // 上下移動で今かかっている量（トゥイーンは累計値を送ってくる）

    /// <summary>
    /// Local position of the speech-balloon pointer ("Toge" child); the town layout also rotates
    /// it, so it points from a different side.
    /// </summary>
    Vector3 HomeBannerTogePosition = new Vector3(-55f, -77f, 0f);
    Vector3 TownBannerTogePosition = new Vector3(129f, 10f, 0f);

    iTween.EaseType EaseType = iTween.EaseType.linear;
    List<eventTransitionClass> eventTransitionList = new List<eventTransitionClass>();
    /// <summary> イベントバナー情報 </summary>
    List<EventBanner> BannerParam = new List<EventBanner>();
    /// <summary>
    /// Read by EventUpdateTimer, whose locale-2 entries are matched by position to
    /// eventTransitionList.
    /// </summary>
    List<EventBanner> eventBannerParam = new List<EventBanner>();

    /// <summary> イベントバナーのプレファブを作る </summary>
    System.Collections.IEnumerator Start()
    {
        // In town, the widget is only visible on layers 0 and 1.
        if (_townManager != null)
        {
            if(_townManager.TownLayer != 0 && _townManager.TownLayer != 1)
            {
                gameObject.SetActive(false);
            }
        }
        // The callback keeps only banners whose locale is 2; the loop below waits for it to
        // finish.
        yield return APIManager.Instance.GetEventBanner((resEventBanner) =>
        {
            for (int i = 0; i < resEventBanner.event_banner_list.Length; i++)
            {
                if (resEventBanner.event_banner_list[i].locale == 2)
                {
                    BannerParam.Add(resEventBanner.event_banner_list[i]);
                }
            }
        });
        // Each texture load is awaited before the next starts, so eventTransitionList keeps the
        // order of BannerParam except for entries whose prefab could not be built.
        foreach (var data in BannerParam)
        {
            yield return APIBase.LoadBannerTexture(data.banner_img, (texture) =>
            {
                var eventBanner = new eventTransitionClass();
                eventBanner.transitionObject = Instantiate(EventTransition);
                if (eventBanner.transitionObject != null)
                {
                    // Unity's overloaded null check: skips building when this component has been
                    // destroyed during the load.
                    if (this != null)
                    {
                        // worldPositionStays false keeps the prefab's own local layout under this
                        // object.
                        eventBanner.transitionObject.transform.SetParent(transform, false);

                        // With an empty image name or a failed load, transitionImage stays null.
                        if (data.banner_img != string.Empty && texture != null)
                        {
                            eventBanner.transitionImage = eventBanner.transitionObject.transform.FindChild("EventTransitionIcon").GetComponent<Image>();
                            eventBanner.transitionImage.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
                        }
                        // Banners with no end date get no countdown, and announcement stays null,
                        // which SetValue and NextBanner check for.
                        if (data.end_date != string.Empty)
                        {
                            var EventTransitionTextFlame = eventBanner.transitionObject.transform.FindChild("EventTransitionTextFlame");
                            eventBanner.announcement = EventTransitionTextFlame.transform.FindChild("EventTransitionAnnouncement").gameObject.GetComponent<Text>();
                            eventBanner.announcement.GetComponent<Text>().text = EventTextSet(data);
                        }

                        eventBanner.transitionFlame = eventBanner.transitionObject.transform.FindChild("EventTransitionFlame").GetComponent<Image>();
                        eventBanner.announcementFlame = eventBanner.transitionObject.transform.FindChild("EventTransitionTextFlame").GetComponent<Image>();
                        eventBanner.ballonFlame = eventBanner.transitionObject.transform.FindChild("EventTransitionFlameToge").gameObject;
                        eventBanner.ballonFlameImage = eventBanner.ballonFlame.GetComponent<Image>();
                        eventBanner.eventIcon = eventBanner.transitionObject.transform.FindChild("EventIcon").GetComponent<Image>();

                        // Town and home screens place the balloon pointer differently; the home
                        // branch applies a zero rotation.
                        if (_townManager != null)
                        {
                            eventBanner.ballonFlame.transform.localPosition = TownBannerTogePosition;
                            eventBanner.ballonFlame.transform.Rotate(new Vector3(0f, 180f, 270f));
                        }
                        else
                        {
                            eventBanner.ballonFlame.transform.localPosition = HomeBannerTogePosition;
                            eventBanner.ballonFlame.transform.Rotate(new Vector3(0f, 0f, 0f));
                        }


                        // In town, the click handler comes from the Town manager; elsewhere the
                        // tap goes through OnTransition.
                        if (_townManager != null)
                        {
                            var event_data = data;
                            eventBanner.transitionObject.GetComponent<Button>().onClick.AddListener(_townManager.GetEventMoveLayer(event_data));
                        }
                        else
                        {
                            var _data = data;
                            eventBanner.transitionObject.GetComponent<Button>().onClick.AddListener(() => OnTransition(_data));
                        }

                        // Press feedback needs an EventTrigger on the prefab; the handlers scale
                        // whichever banner is current, not the one captured here.
                        EventTrigger eventTrigger = eventBanner.transitionObject.GetComponent<EventTrigger>();
                        EventTrigger.Entry entry = new EventTrigger.Entry();
                        entry.eventID = EventTriggerType.PointerDown;
                        entry.callback.AddListener((eventData) => { EventTriggerPointDown(); });
                        eventTrigger.triggers.Add(entry);

                        EventTrigger.Entry Up_entry = new EventTrigger.Entry();
                        Up_entry.eventID = EventTriggerType.PointerUp;
                        Up_entry.callback.AddListener((eventData) => { EventTriggerPointUp(); });
                        eventTrigger.triggers.Add(Up_entry);

                        eventTransitionList.Add(eventBanner);

                        // Only index 0 stays active; unload_cnt equals the index of the banner
                        // just added.
                        if (unload_cnt != 0)
                        {
                            eventTransitionList[unload_cnt].transitionObject.SetActive(false);
                        }
                        unload_cnt++;
                    }
                }
            }
            );
        }
        // 最初のバナーから上下移動を始める
        if (eventTransitionList.Count > 0) MoveUpAnimation();
    }


    /// <summary>
    /// イベント開催中判定を返却します。
    /// </summary>
    /// <returns><c>true</c> イベント開催中 <c>false</c> 開催中ではない。</returns>
    private bool CheckEventOpen()
    {
        // Only the first event whose sub_type is 5 or 9 decides the result; the loop breaks after
        // it whether or not that event is running.
        var result = false;
        // イベント区画（towninfo_params の 2 番）のイベント一覧
        var eventLocales = ModelManager.UserDataModel.towninfo_params[2].event_list;
        if (eventLocales.Length <= 0)
        {
            return result;
        }

        foreach (var node in eventLocales)
        {
            if ( node.sub_type == 5 || node.sub_type == 9 )
            {
                // A missing start or end date counts as not open.
                if (node.start_date != null && node.start_date <= DateTime.Now)
                {
                    if (node.end_date != null && node.end_date > DateTime.Now)
                    {
                        result = true;
                    }
                }
                break;
            }
        }
        return result;
    }


    public void OnTransition(EventBanner data)
    {
        // All three tutorials must be finished before a banner can be followed.
        if (!TutorialManager.checkEndTutorial(TutorialFlg.GACHA)
            || !TutorialManager.checkEndTutorial(TutorialFlg.PUZZLE)
            || !TutorialManager.checkEndTutorial(TutorialFlg.INGAME))
        {
            SystemDialog.Instance.OpenWarning("<color=#ef0000>CAUTION!</color>", "先にチュートリアル(ガチャ,組み立て、バトル)を\nクリアしてください。");
            return;
        }
        else if (!EventSystemUtil.CheckTapAvailable(0.3f))
        {
            return;
        }
       
        if (isBannerTap)
        {
            return;
        }
        else
        {
            isBannerTap = true;
        }

        // A banner without an event id (ep_id 0 or below) just opens the town map with the event
        // dialog flagged.
        if (data.ep_id <= 0)
        {
            ModelManager.UserDataModel.townEventDialogOpen = true;
            SceneChangeManager.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image, false, true);
            return;
        }
        // イベント区画の情報を取得
        StartCoroutine(APIManager.Instance.GetTownInfo((res) =>
        {
            // The lookup reads towninfo_params[2] after GetTownInfo has completed.
            UserDataModel.TownInfoParam townInfo = ModelManager.UserDataModel.towninfo_params[2];

            var flg = false;
            foreach(var _event in townInfo.event_list)
            {
                var s_time_span = _event.start_date.Value - DateTime.Now;
                var e_time_span = _event.end_date.Value - DateTime.Now;

                // The event must have started and not yet ended; flg makes only the first match
                // act, so one scene change is started at most.
                if (data.ep_id == _event.ep_id &&
                    s_time_span.TotalSeconds < 0 &&
                    e_time_span.TotalSeconds > 0 &&
                    !flg
                    )
                {
                    var evLocaleData = _event;
                    // キャッシュを保存 : EventLocaleData
                    SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", evLocaleData);
                    // キャッシュを保存 : EventData（シナリオ短縮用に先頭のものをキャッシュしておく）
                    SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", evLocaleData.event_data[0]);

                    // For a new event, the quest is started first and its story scene is cached
                    // for the "adv" scene; otherwise the reward scene opens directly.
                    if (_event.event_new_flag)
                    {
                        var script_id = _event.event_script;

                        ModelManager.SetCoroutine(APIManager.Instance.StartQuest((res2) =>
                        {
                            // キャッシュを保存 : StoryData
                            var storyData = new UserDataModel.StoryData();
                            storyData.scene_name = ModelManager.MasterDataModel.GetStage(script_id).play_scene;
                            SingletonMonoBehaviour<CacheManager>.Instance.
                                SetGroupCache("StoryData", storyData);

                            // ロード不要
                            SceneChangeManager.Instance.
                                startChangeScene("adv", SceneChangeManager.LoadingType.Image, true, true);
                        }, script_id));
                    }
                    else
                    {
                        SceneChangeManager.Instance.
                            startChangeScene("EventReward", SceneChangeManager.LoadingType.Image, false, true);
                    }
                    flg = true;
                }
            }
            // With no running event matching ep_id, the player is sent to the town map with the
            // event dialog flagged.
            if (!flg)
            {
                ModelManager.UserDataModel.townEventDialogOpen = true;
                SceneChangeManager.Instance.
                    startChangeScene("town_map", SceneChangeManager.LoadingType.Image, false, true);
            }
        }));
    }

    /// <summary>
    /// _townManager must be set whenever an event is open, since the switch reads its TownLayer.
    /// </summary>
    public void CheckTownLayer()
    {
        CheckEventOpen();
        // No running event shows the widget on every layer; a running one shows it on layers 0 and 1 only.
        if (!CheckEventOpen())
        {
            gameObject.SetActive(true);
        }
        else
        {
            switch (_townManager.TownLayer)
            {
                case 0:
                    gameObject.SetActive(true);
                    break;
                case 1:
                    gameObject.SetActive(true);
                    break;
                default:
                    gameObject.SetActive(false);
                    break;
            }
        } 
    }

    /// <summary>
    /// Resumes iTween tweens on each banner object, paired with the stop in OnDisable.
    /// </summary>
    void OnEnable()
    {
        for (int i = 0; i < eventTransitionList.Count; i++)
        {
            iTween.Resume(eventTransitionList[i].transitionObject);
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < eventTransitionList.Count; i++)
        {
            iTween.Stop(eventTransitionList[i].transitionObject);
        }
    }

    /// <summary>
    /// Builds the countdown text for event types 0 to 2; other types, ended events and events more
    /// than 60 days away give an empty string. For example, an end 3 days 4 hours away gives "残り"
    /// followed by "3日". DateTime.Parse throws when end_date is not a valid date.
    /// </summary>
    string EventTextSet(EventBanner _eventBanner)
    {
        string EventEndTime = string.Empty;
        switch (_eventBanner.event_type)
        {
            case 0:
                var time0 = DateTime.Parse(_eventBanner.end_date) - System.DateTime.Now;
                if (time0 > TimeSpan.Zero)
                {
                    EventEndTime = "残り" + EventEndTimeSet(time0);
                }
                // Days is truncated, so 60 days and 23 hours still shows a countdown; 61 days does
                // not.
                if (time0.Days > 60)
                {
                    EventEndTime = string.Empty;
                }
                break;

            case 1:
                var time1 = DateTime.Parse(_eventBanner.end_date) - System.DateTime.Now;
                if (time1 > TimeSpan.Zero)
                {
                    EventEndTime = "残り" + EventEndTimeSet(time1);
                }
                if (time1.Days > 60)
                {
                    EventEndTime = string.Empty;
                }
                break;

            case 2:
                var time2 = DateTime.Parse(_eventBanner.end_date) - System.DateTime.Now;
                if (time2 > TimeSpan.Zero)
                {
                    EventEndTime = "残り" + EventEndTimeSet(time2);
                }
                if (time2.Days > 60)
                {
                    EventEndTime = string.Empty;
                }
                break;

            default:
                EventEndTime = string.Empty;
                break;
        }
        return EventEndTime;
    }

    /// <summary>
    /// Shows only the largest nonzero unit, truncated: 2 days 5 hours gives "2日", 3 hours 59
    /// minutes gives "3時間", 45 minutes gives "45分".
    /// </summary>
    private string EventEndTimeSet(TimeSpan time)
    {
        // 日単位で計算
        if (time.Days > 0)
        {
            return time.Days.ToString() + "日";
        }
        else if (time.Hours > 0)
        {
            return time.Hours + "時間";
        }
        return time.Minutes + "分";
    }

    /// <summary>
    /// Walks the locale-2 entries of eventBannerParam in step with eventTransitionList: ended ones
    /// are flagged as hidden, and every one gets fresh countdown text, which needs announcement to
    /// be set.
    /// </summary>
    private void EventUpdateTimer()
    {
        int i = 0;
        foreach (var _eventBanner in eventBannerParam)
        {
            if (_eventBanner.locale != 2) continue;
            DateTime bEndTime = DateTime.Parse(_eventBanner.end_date);
            if (bEndTime <= DateTime.Now)
            {
                eventTransitionList[i].displayFlag = false;
            }
            eventTransitionList[i].announcement.text = EventTextSet(_eventBanner);
            i++;
        }
    }

    /// <summary>
    /// Shrinks the shown banner to 90% while pressed; EventTriggerPointUp restores full size.
    /// </summary>
    void EventTriggerPointDown()
    {
        eventTransitionList[animationCount].transitionObject.transform.localScale = new Vector3(0.9f, 0.9f, 1);
    }

    void EventTriggerPointUp()
    {
        eventTransitionList[animationCount].transitionObject.transform.localScale = new Vector3(1f, 1, 1);
    }

    #region ShowImage
    /// <summary>
    /// Starts one display cycle on the shown banner: MoveUpAnimation, then MoveDownAnimation,
    /// WaitTime and FadeAnimation, and finally NextBanner, which starts it again. iTween calls the
    /// named update and complete methods on this GameObject.
    /// </summary>
    void MoveUpAnimation()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                        "from", 0f,
                        "to", BannerMovingValue,
                        "time", BannerMoveSpeed,
                        "onupdate", "BannerMoveUp",
                        "oncomplete", "MoveDownAnimation",
                        "easetype", EaseType
                    ));
    }

    /// <summary>
    /// Example: tween values 1.2 then 3.0 move the banner by 1.2 and then 1.8, and the rise ends at
    /// 5 with BannerMovedValue at 5. The fall then starts from the same 5, so the banner comes back
    /// to where it started.
    /// </summary>
    void BannerMoveUp(float value)
    {
        var tmp = eventTransitionList[animationCount].transitionObject.transform.localPosition;
        // value is the tween's current total, so only the change since the last frame is applied.
        tmp.y += value - BannerMovedValue; BannerMovedValue = value;
        var tmp2 = eventTransitionList[animationCount].ballonFlame.transform.localPosition;
        tmp2.y += value;
        eventTransitionList[animationCount].transitionObject.transform.localPosition = tmp;
    }

    /// <summary>
    /// Mirrors the rise, from 5 back to 0, using the same delta bookkeeping.
    /// </summary>
    void MoveDownAnimation()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                  "from", BannerMovingValue,
                  "to", 0f,
                  "time", BannerMoveSpeed,
                  "onupdate", "BannerMoveDown",
                  "oncomplete", "WaitTime",
                  "easetype", EaseType
              ));
    }

    void BannerMoveDown(float value)
    {
        var tmp = eventTransitionList[animationCount].transitionObject.transform.localPosition;
        tmp.y += value - BannerMovedValue; BannerMovedValue = value;
        var tmp2 = eventTransitionList[animationCount].ballonFlame.transform.localPosition;
        tmp2.y -= value;
        eventTransitionList[animationCount].transitionObject.transform.localPosition = tmp;
    }

    /// <summary>
    /// A 0-to-0 tween is used only as a timer: BannerMoveDown receives 0 with BannerMovedValue also
    /// 0, so nothing moves during the hold.
    /// </summary>
    void WaitTime()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                         "from", 0,
                         "to", 0,
                         "time", BannerDisPlayTime,
                         "onupdate", "BannerMoveDown",
                         "oncomplete", "FadeAnimation"
                     ));
    }

    /// <summary>
    /// Two fades run together: the banner parts go from alpha 1 to 0, and the text frame goes from
    /// 0.7 to 0 and is restored to 0.7 when it completes.
    /// </summary>
    void FadeAnimation()
    {
        iTween.ValueTo(gameObject, iTween.Hash(
                          "from", 1f,
                          "to", 0f,
                          "time", BannerFadeOutSpeed,
                          "onupdate", "SetValue",
                          "oncomplete", "NextBanner"
                      ));
        iTween.ValueTo(gameObject, iTween.Hash(
                          "from", 0.7f,
                          "to", 0f,
                          "time", BannerFadeOutSpeed,
                          "onupdate", "FadeTextFlame",
                          "oncomplete", "NextBannerTextFlame"
                      ));
    }

    /// <summary>
    /// The balloon takes the announcement's color at the new alpha when there is an announcement,
    /// and plain white at that alpha otherwise.
    /// </summary>
    void SetValue(float alpha)
    {
        if (eventTransitionList[animationCount].transitionImage != null)
        {
            eventTransitionList[animationCount].transitionImage.color = new Color(1, 1, 1, alpha);
        }
        eventTransitionList[animationCount].transitionFlame.color = new Color(1, 1, 1, alpha);
        eventTransitionList[animationCount].eventIcon.color = new Color(1, 1, 1, alpha);

        var _color = new Color(1, 1, 1, alpha);
        if (eventTransitionList[animationCount].announcement != null)
        {
            _color = eventTransitionList[animationCount].announcement.color;
            _color.a = alpha;
            eventTransitionList[animationCount].announcement.color = _color;
        }
        eventTransitionList[animationCount].ballonFlameImage.color = _color;
    }

    void FadeTextFlame(float alpha)
    {
        var _color = eventTransitionList[animationCount].announcementFlame.color;
        _color.a = alpha;
        eventTransitionList[animationCount].announcementFlame.color = _color;
    }

    /// <summary>
    /// Advances animationCount with wraparound, e.g. with 3 banners, 2 goes to 0. It refreshes
    /// timers, shows and resets the chosen banner to full alpha, hides all others and restarts the
    /// cycle.
    /// </summary>
    void NextBanner()
    {
        if ((eventTransitionList.Count - 1) <= animationCount)
        {
            animationCount = 0;
        }
        else
        {
            animationCount++;
        }

        EventUpdateTimer();

        // A hidden banner is stepped past once; the banner after it is used without checking its
        // flag.
        if (!eventTransitionList[animationCount].displayFlag)
        {
            if ((eventTransitionList.Count - 1) <= animationCount)
            {
                animationCount = 0;
            }
            else
            {
                animationCount++;
            }
        }

        for (int i = 0; i < eventTransitionList.Count; i++)
        {
            if (animationCount == i)
            {
                eventTransitionList[animationCount].transitionObject.SetActive(true);
                if (eventTransitionList[animationCount].transitionImage != null)
                {
                    eventTransitionList[animationCount].transitionImage.color = new Color(1, 1, 1, 1f);
                }
                eventTransitionList[animationCount].transitionFlame.color = new Color(1, 1, 1, 1f);
                eventTransitionList[animationCount].ballonFlameImage.color = new Color(1, 1, 1, 1f);
                eventTransitionList[animationCount].eventIcon.color = new Color(1, 1, 1, 1f);

                // As in SetValue, the balloon follows the announcement's color when there is one.
                if (eventTransitionList[animationCount].announcement != null)
                {
                    var _color = eventTransitionList[animationCount].announcement.color;
                    _color.a = 1;
                    eventTransitionList[animationCount].announcement.color = _color;
                    eventTransitionList[animationCount].ballonFlameImage.color = _color;
                }

                MoveUpAnimation();
            }
            else
            {
                eventTransitionList[i].transitionObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Puts the text frame back to its resting 0.7 alpha after the fade, ready for the banner to be
    /// shown again.
    /// </summary>
    void NextBannerTextFlame()
    {
        var _color = eventTransitionList[animationCount].announcementFlame.color;
        _color.a = 0.7f;
        eventTransitionList[animationCount].announcementFlame.color = _color;
    }

    #endregion ShowImage
}
