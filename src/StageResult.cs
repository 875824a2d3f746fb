/*
 * Runs the result screen shown after a stage. Start hides the shared header, footer and option UI,
 * sets up the last-attack cut-in and reads the cached event data. It then asks the server to end
 * the battle or quest, copies the response into the cached user data, and enables the component
 * once that is done. The server response in apiResponse is the state every page reads. Pages
 * advance through ChangeResult, which bumps view_index and shows item rewards, rank and parts EXP,
 * a rank-up dialog, a story-unlock dialog and an event-point result in that order, skipping pages
 * that don't apply, before changing scene. The rank bar animation reads the rank and EXP snapshot
 * that _updateUserData takes before it overwrites the user data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System;

public partial class StageResult : MonoBehaviour
{
    /// <summary>
    /// Page numbers held in view_index. ChangeResultCR switches on the same values written as the
    /// literals 1 to 5, and any value above 5 falls to its default branch, which leaves the scene.
    /// </summary>
    private const int STAGE_RESULT = 1;
    private const int PARTS_RESULT = 2;
    private const int SHOW_RANKUP_DIALOG = 3;
    private const int SHOW_STORY_OPEN_DIALOG = 4;
    private const int SHOW_EVENT_DIALOG = 5;

    [SerializeField, Header("ランクのEXPバー(現在の割合)")]
    private Image _userRankBar;
    /// <summary>
    /// Seconds for a fill from empty to full. Partial fills are scaled by the fraction they cover,
    /// so a fill from 0.4 to 0.7 with the default of 1 takes 0.3 seconds.
    /// </summary>
    [SerializeField, Header("EXPバーの0からMAXまでの秒数")]
    private float _arrivedExpBarSeconds = 1f;
    [SerializeField, Header("ランクアップバナー")]
    private GameObject _rankUpBanner;
    [SerializeField, Header("イベント報酬受取ダイアログのプレハブ")]
    private GameObject _eventRewardDialog;
    [SerializeField, Header("アンロックしたクエストダイアログのプレハブ")]
    private QuestUnlockGeneralDialog _questUnlockGeneralDialog;
    [SerializeField, Header("ランクアップダイアログのプレハブ")]
    private GeneralDialog _rankUpDialog;

    [SerializeField, Header("EP獲得リザルト")]
    private GameObject _eventPointReward;
    [SerializeField, Header("EP獲得リザルトボタン")]
    private GameObject _eventPoinButton;
    [SerializeField, Header("EP獲得報酬ウィンドウ")]
    private GameObject _eventAchievementReward;
    [SerializeField, Header("EP獲得ポイント")]
    private Text _obtainEventPointCount;
    [SerializeField, Header("EP所持ポイント　テキスト")]
    private GameObject _possessionEventPointComment;
    [SerializeField, Header("EP特攻イメージ")]
    private Image _EventBonusImage;
    [SerializeField, Header("EP所持ポイント")]
    private Text _possessionEventPointCount;
    [SerializeField, Header("累計ポイント")]
    private Text _sumEventPointCount;

    [SerializeField]
    private Sprite[] SpriteCount;

    [SerializeField]
    private Image[] cutinCharacter;
    [SerializeField]
    private Text stageTitle;

    /// <summary>
    /// 獲得アイテム表示
    /// </summary>
    [SerializeField]
    private RewardItem[] currentRewardItem;
    [SerializeField]
    private RewardItem[] NewCurrentRewardItem;

    [SerializeField]
    private Animation SetAnimation;
    [SerializeField]
    private AnimationClip[] ResultAnimation;

    [SerializeField]
    private ImageDigits _MasterRankExpDigits;
    [SerializeField]
    private Text NowPlayerLv;
    public ImageDigits MasterRankExpDigits { get { return _MasterRankExpDigits; } }
    public ImageDigits NextMasterRankDigits { get { return _NextMasterRankDigits; } }
    [SerializeField]
    private ImageDigits _NextMasterRankDigits;
    [SerializeField]
    private Text NextPlayerEXP;

    [SerializeField]
    private GameObject[] DollStatus;
    [SerializeField]
    private ImageDigits _PartsExpDigits;
    public ImageDigits PartsExpDigits { get { return _PartsExpDigits; } }

    [SerializeField]
    private GameObject NextButton;
    [SerializeField]
    private GameObject SkipButton;

    /// <summary>
    /// Server result of ending the battle or quest, set by the callback in GetEndBattleData or
    /// GetEndQuestData. Every page, both skip paths and _updateUserData read it, so it must be set
    /// before ChangeResult first runs.
    /// </summary>
    private UserDataModel.GetEndQuestResponse apiResponse;

    UserDataModel.EventLocaleData _localeData;
    UserDataModel.EventData _eventData;

    UserDataModel.TeamParam _clearTeam;
    /// <summary>
    /// Rank and EXP from before this result, taken at the start of _updateUserData and read by
    /// ShowRankAndParts and StartAnimationExp.
    /// </summary>
    BeforeData _before;

    /// <summary>
    /// Current page, starting at 0 so the first ChangeResult call lands on STAGE_RESULT.
    /// </summary>
    private int view_index;
    private int _animationRank;
    private float _nextTime;
    private int _nextRankExp;
    private AudioClip _rankUpVoice;
    private int _rankTextBaseFontSize;
    private float _rankTextBaseHeight;
    /// <summary>
    /// Set in Start for burst and event quests whose ep_type is not 0. It keeps the event-point
    /// page in the sequence and sends the final page to the EventReward scene instead of town_map.
    /// </summary>
    private bool _eventDialogFlag;
    private readonly Dictionary<string, string> _rankUpITweenNames = new Dictionary<string, string>()
    {
        {"count", "rankUpCount"},
        {"bar", "rankUpBar"},
        {"font", "rankUpFont"}
    };
    private int _rankTextUpFontSize = 50;
    private float _rankTextUpHeight = 50;
    private bool flag = false;
    /// <summary>
    /// Parts level-up rows filled by ShowRankAndParts, one per team slot that is not empty.
    /// </summary>
    private List<PartsLevelupItem> _animationPartItem = new List<PartsLevelupItem>();
    /// <summary>
    /// Frame of the last accepted OnClickNextButton call, compared with Time.frameCount to drop a
    /// second call in the same frame.
    /// </summary>
    private int LatestNextButtonClickedFrame;

    /// <summary>
    /// リザルトページのページ送り用
    /// </summary>
    private float _animationSpeed = 0.2f;
    /// <summary>
    /// User doll ids (the id field, not the master doll_id) of team members that did not take part.
    /// Members listed here are not picked for the rank-up voice and are passed to the parts rows as
    /// not entered.
    /// </summary>
    private List<int> _nonEntryDollIds = new List<int>();
    /// <summary>
    /// Icons keyed by master doll_id, so two user dolls of the same master doll share one entry and
    /// one load.
    /// </summary>
    private Dictionary<int, Sprite> _dollIcons = new Dictionary<int, Sprite>();
    [SerializeField]
    private GameObject _NextRankObj;
    public GameObject NextRankObj { get { return _NextRankObj; } }
    /// <summary>
    /// Point counts from before this result's gain, computed in EventResult as the response totals
    /// minus get_ep. They are the start values of the possession and total tweens.
    /// </summary>
    private int use_ep;
    private int total_ep;
    /// <summary>
    /// Index of the next entry in event_point_reward that UpdateNum is waiting to reach; it only
    /// moves forward.
    /// </summary>
    private int event_itemNo;
    /// <summary>
    /// Starts as four empty slots and is replaced by the response array in EventResult.
    /// </summary>
    private UserDataModel.EventPointRewardData[] _eventReward = new UserDataModel.EventPointRewardData[4];
    private bool skip_flag;
    /// <summary>
    /// Cleared in EventResult when ep_type is 2, which also hides the possession count, so
    /// UpdateAllScoreDisplay does not tween it.
    /// </summary>
    private bool nowPointFlag = true;
    /// <summary>
    /// Handles of the two reward reveal coroutines, kept so OnClickSkipButton can stop them before
    /// filling every slot at once. They stay null until the matching Start methods run.
    /// </summary>
    private Coroutine _stageRewardsCoroutine;
    private Coroutine _firstClearRewardsCoroutine;

    /// <summary>
    /// Same color as the #43c7b9 tags in _getRankUpText: 67, 199 and 185 are 0x43, 0xC7 and 0xB9. A
    /// new Color is built on every read.
    /// </summary>
    private Color _rankUpFontColor
    {
        get { return new Color(67f / 255f, 199f / 255f, 185f / 255f); }
    }

    
    /// <summary>
    /// Runs as a coroutine so the asset loads and server calls can be awaited in order. A missing
    /// cache entry or an unknown quest category sends the player back to RootMenu and stops here.
    /// </summary>
    IEnumerator Start()
    {
        if (UIManager.Instance != null)
        {
            if (UIManager.Instance.isNeedHeaderScene)
                UIManager.Instance.commonHeader.Hide(UIManager.Instance.headerShowTime);
            if (UIManager.Instance.isNeedFooterScene)
                UIManager.Instance.commonFooter.Hide(UIManager.Instance.headerShowTime);
            if (UIManager.Instance.isNeedOptionScene)
                UIManager.Instance.optionManager.Hide(UIManager.Instance.headerShowTime);
        }

        // Kept disabled while loading; the last line turns it back on once the server result has
        // been applied to the user data.
        this.enabled = false;

        if (CommonManager.LastAttackCutInTexture != null)
        {
            var attackTexName = CommonManager.LastAttackCutInTexture.ToString();
            var dollAssetBundleName = "gacharesult/" + attackTexName;
            Texture2D dollTexture = null;
            Texture2D dollAlphaTexture = null;
            // Only the main texture load is awaited. The alpha texture load started inside its
            // callback runs on its own, so Start can move on before the cut-in images get their
            // new material. If the main texture comes back null, the alpha is not loaded and the
            // images are left as they were.
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTexture(dollAssetBundleName, attackTexName, (Texture loaded_texture) =>
            {
                dollTexture = (Texture2D)loaded_texture;
                if (dollTexture != null)
                {
                    StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTexture(dollAssetBundleName, attackTexName + "_a", (Texture loaded_a_texture) =>
                    {
                        for (int i = 0; i < cutinCharacter.Length; i++)
                        {
                            dollAlphaTexture = (Texture2D)loaded_a_texture;

                            // Each image gets its own new Material using its current shader, with
                            // the main texture set and the alpha texture placed in _SubTex.
                            var tex = new Material(cutinCharacter[i].material.shader);

                            tex.mainTexture = dollTexture;
                            tex.SetTexture("_SubTex", dollAlphaTexture);
                            cutinCharacter[i].material = tex;
                            cutinCharacter[i].gameObject.SetActive(false);//カットインをリセットするために一回falseに。
                            cutinCharacter[i].gameObject.SetActive(true);
                        }
                    }));
                }
            }));
            // Cleared as soon as the main texture load finishes, whether or not the alpha load has
            // completed.
            CommonManager.LastAttackCutInTexture = null;
        }
        else
        {
            for (int i = 0; i < cutinCharacter.Length; i++)
            {
                cutinCharacter[i].gameObject.SetActive(false);
            }
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.commonHeader.SetSceneTitle("ステージ報酬");
        }

        if (SoundManager.Instance != null)
        {
            SoundManager.SEStopAll();
        }

        // Both cached entries are required. The stage id for the server call comes from
        // _eventData, and the title, category and ep_type come from _localeData.
        _localeData = (UserDataModel.EventLocaleData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventLocaleData", false);
        if (_localeData == null)
        {
            _errorExit("キャッシュデータ[MasterDataModel.EventLocaleData]がありません。");
            yield break;
        }

        _eventData = (UserDataModel.EventData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventData", false);
        if (_eventData == null)
        {
            _errorExit("キャッシュデータ[MasterDataModel.EventData]がありません。");
            yield break;
        }

        // Only the first event_data entry is used. For a title of the form A章B, everything up to
        // and including the first 章 is dropped, leaving B to follow the stored stage title.
        var battleNumText = _localeData.event_data[0].title;
        if (battleNumText.Contains("章"))
        {
            battleNumText = battleNumText.Substring(battleNumText.IndexOf("章") + 1);
        }
        stageTitle.text = CommonManager.StageTitle + battleNumText;
        stageTitle.gameObject.SetActive(true);
        // The stored title is consumed here so it isn't shown again on a later result.
        CommonManager.StageTitle = string.Empty;

        // The category decides which server call ends the stage. Battle-type categories go through
        // SetClearWindow and EndGame, while Adventure calls EndQuest directly and loads no team,
        // icons or rank-up voice.
        switch ((Defs.QuestCategory)_localeData.sub_type)
        {
           case Defs.QuestCategory.Buttle:
           case Defs.QuestCategory.DailyQuest:
           case Defs.QuestCategory.GuerrillaQuest:
           case Defs.QuestCategory.AdventQuest:
           case Defs.QuestCategory.CategoryQuest:
                yield return StartCoroutine(SetClearWindow());
                break;

                case Defs.QuestCategory.BurstQuest:
                case Defs.QuestCategory.EventQuest:
                // Burst and event quests only get the event-point page when their ep_type is not
                // 0.
                if (_localeData.ep_type != 0)
                {
                    _eventDialogFlag = true;
                }
                yield return StartCoroutine(SetClearWindow());
                break;

            case Defs.QuestCategory.Adventure:
                yield return ModelManager.SetCoroutine(GetEndQuestData());
                ChangeResult();
                break;

            default:
                _errorExit("[" + SceneChangeManager.LoadedSceneName + "] 不明なサブタイプです。" + System.Enum.GetName(typeof(Defs.QuestCategory), _localeData.sub_type));
                yield break;
        }
        
        // Runs after the pages have started. This is the step that takes the before snapshot and
        // writes the new rank, EXP, AP and materials into the cached user data.
        yield return StartCoroutine(_updateUserData());

        SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();

        this.enabled = true;
    }

    /// <summary>
    /// Loads the team, the non-entry list and the icons before the server call so that the rank-up
    /// voice lookup in GetEndBattleData can use them, then opens the first page.
    /// </summary>
    private IEnumerator SetClearWindow()
    {
        // クリアチーム情報取得
        int selectedTeamIndex = (int)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("SelectedTeamIndex", true);
        // The cached index selects one of the user's team_params, so it must be within that list.
        _clearTeam = ModelManager.UserDataModel.team_params[selectedTeamIndex];
        _nonEntryDollIds = (List<int>)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("NonEntryDollIds", true);

        yield return StartCoroutine(_loadDollIcons());
        yield return ModelManager.SetCoroutine(GetEndBattleData());
        
        ChangeResult();
    }

    /// <summary>
    /// クリアチームのドールアイコン取得 (keyed by the master doll_id, as the result items read them)
    /// </summary>
    IEnumerator _loadDollIcons()
    {
        // The three team slots hold user doll ids; a slot of 0 finds no user doll and is skipped.
        // Icons are loaded one after another.
        int[] userDollIds = { _clearTeam.doll_id01, _clearTeam.doll_id02, _clearTeam.doll_id03 };
        foreach (int userDollId in userDollIds)
        {
            var userDoll = ModelManager.UserDataModel.doll_params.FirstOrDefault(w => w.id == userDollId);
            // A master doll already in _dollIcons is not loaded again.
            if (userDoll == null || _dollIcons.ContainsKey(userDoll.doll_id))
            {
                continue;
            }
            var doll = ModelManager.MasterDataModel.GetDolls().FirstOrDefault(w => w.doll_id == userDoll.doll_id);
            if (doll == null)
            {
                continue;
            }
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadCharaIcon(doll.doll_prefab, (res) =>
            {
                this._dollIcons[doll.doll_id] = res;
            }, true));
        }
    }

    /// <summary>
    /// Used for setup failures that can't be recovered: logs the message, ends the loading display
    /// and changes to RootMenu. Callers must still stop their own coroutine, as Start does with
    /// yield break.
    /// </summary>
    void _errorExit(string str = "")
    {
        Debug.LogError(str);

        SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image);
    }

    /// <summary>
    /// バトル情報を取得し、ユーザ情報を更新
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetEndBattleData()
    {
        // The callback stores the response before the rank-up checks below run, since those checks
        // read apiResponse.rankup_flag.
        yield return ModelManager.SetCoroutine(
           APIManager.Instance.EndGame(
              _eventData.stage_id,
              1,
              (UserDataModel.GetEndQuestResponse res) =>
              {
                 apiResponse = res;
              }, "00:60:00"

           )
        );

        // The voice is only loaded on a rank-up. The speaker is the first team slot, in order 01,
        // 02, 03, whose id is not 0 and not in _nonEntryDollIds. If none qualifies, or its user
        // doll is not found, _rankUpVoice stays null.
        if (apiResponse.rankup_flag && _clearTeam != null)
        {
            int userDollid = 0;
            var teamMembers = new List<int>();
            if (_clearTeam != null)
            {
                teamMembers.Add(_clearTeam.doll_id01);
                teamMembers.Add(_clearTeam.doll_id02);
                teamMembers.Add(_clearTeam.doll_id03);
            }
            foreach (var dollId in teamMembers)
            {
                if (dollId != 0 && !_nonEntryDollIds.Contains(dollId))
                {
                    userDollid = dollId;
                    break;
                }
            }
            if (userDollid == 0)
            {
               yield break;
            }

            var doll = ModelManager.UserDataModel.doll_params
               .Where(w => w.id == userDollid).FirstOrDefault();
            if (doll == null)
            {
                yield break;
            }

            // The bundle name is the master prefab name up to its first underscore. For a prefab
            // named abc_01, the clip abc_024 is loaded from voices/abc.
            var dollprefab = ModelManager.MasterDataModel.GetDollPrefab(doll.doll_id).Split('_').FirstOrDefault();
            if (dollprefab == null)
            {
                yield break;
            }

            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadAudioClip("voices/" + dollprefab, dollprefab + "_024", (AudioClip clip) =>
            {
                _rankUpVoice = clip;
            }));
        }
    }

    /// <summary>
    /// クエストクリア情報を取得し、ユーザ情報を更新
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetEndQuestData()
    {
        yield return ModelManager.SetCoroutine(
           APIManager.Instance.EndQuest(
              _eventData.stage_id,
              (UserDataModel.GetEndQuestResponse res) =>
              {
                  apiResponse = res;
              }
           )
        );
    }

    /// <summary>
    /// スキップ
    /// </summary>
    public void OnClickSkipButton()
    {
        // Only the item page can be skipped; on the parts page the button does nothing and the bar
        // animation keeps running.
        switch (view_index)
        {
            /// <summary>
            /// 獲得アイテム画面
            /// </summary>
            case STAGE_RESULT:
                {
                    // With no rewards at all there is nothing to fast-forward, so the button
                    // advances to the next page instead.
                    if (apiResponse.item_list == null && apiResponse.first_reward == null)
                    {
                        ChangeResult();
                    }
                    else
                    {
                        // The reveal coroutines are stopped first so they can't fill slots or move
                        // the animation time after the skip has filled every slot.
                        if (_stageRewardsCoroutine != null) StopCoroutine(_stageRewardsCoroutine);
                        if (_firstClearRewardsCoroutine != null) StopCoroutine(_firstClearRewardsCoroutine);

                        SkipShowStageRewards();
                        SkipShowFirstClearRewards();
                        // Jumps the item animation to its end and plays it from there, so it shows
                        // its final frame.
                        SetAnimation[ResultAnimation[0].name].normalizedTime = 1.0f;
                        SetAnimation.Play(ResultAnimation[0].name);
                        SoundManager.SEStopAll();
                        SkipButton.SetActive(false);
                    }
                    break;
                }

            /// <summary>
            /// アイテムキャラクター経験値獲得
            /// </summary>
            case PARTS_RESULT:
                {
                    break;
                }
        }
    }

    /// <summary>
    /// 獲得アイテム表示
    /// </summary>
    private void SkipShowStageRewards()
    {

        // Fills as many slots as there are rewards, capped by the slot count, with no wait and no
        // rarity effect. With 3 rewards and 5 slots, slots 0 to 2 are filled.
        var rewardCount = apiResponse.item_list != null ? apiResponse.item_list.Length : 0;

        for (var i = 0; i < currentRewardItem.Length; ++i)
        {
            if (rewardCount <= i)
            {
                break;
            }

            SkipRewardItem(i);
        }
    }

    private void SkipRewardItem(int count)
    {

        var rewardItemData = apiResponse.item_list[count];
        this.currentRewardItem[count]._CharaPartsIcon.Set(rewardItemData.item_type, rewardItemData.item_id, null, false);
        this.currentRewardItem[count]._status.text = rewardItemData.num.ToString();
        this.currentRewardItem[count].gameObject.SetActive(true);
    }

    public void SkipShowFirstClearRewards()
    {

        var newCurrentRewardItemCount = apiResponse.first_reward != null ? apiResponse.first_reward.Length : 0;

        // Same filling as SkipShowStageRewards, for first-clear rewards. When there are none the
        // count is 0 and no slot is touched.
        if (apiResponse.first_reward != null || _eventDialogFlag != true)
        {
            for (var i = 0; i < NewCurrentRewardItem.Length; ++i)
            {
                if (newCurrentRewardItemCount <= i)
                {
                    break;
                }

                SkipNewRewardItem(i);
            }
        }
    }

    private void SkipNewRewardItem(int count)
    {

        var rewardItemData = apiResponse.first_reward[count];
        this.NewCurrentRewardItem[count]._CharaPartsIcon.Set(rewardItemData.item_type, rewardItemData.item_id, null, false);
        this.NewCurrentRewardItem[count]._status.text = rewardItemData.num.ToString();

        NewCurrentRewardItem[count].gameObject.SetActive(true);
    }

    /// <summary>
    /// NextButton(OnClick)
    /// </summary>
    public void OnClickNextButton()
    {
        // Unity5.6.2付属のButtonスクリプトのバグ対策
        // (エディタ動作では単押しでClickedは二回発火する事があるが、
        //  iOS/Android環境では発火しないようである)
        // よって二回しか発火しないのは確定だが、どちらが発火するか不明で、
        // ChangeResult()が二回実行されて画面が飛ばされることがある
        // そのため、１フレーム内で複数回のchangeResultが実行されないようガード
        if (Time.frameCount == LatestNextButtonClickedFrame)
        {
            return;
        }
        LatestNextButtonClickedFrame = Time.frameCount;

        ChangeResult();
    }
    /// <summary>
    /// NextButton(OnClick)
    /// </summary>
    private void ChangeResult()
    {
        StartCoroutine(ChangeResultCR());
    }
    /// <summary>
    /// Advances view_index and shows the matching page. A page with nothing to show calls
    /// OnClickNextButton itself. Because that call comes after the yield below, it lands on a later
    /// frame than the click that started this run, so it passes the frame guard.
    /// </summary>
    private IEnumerator ChangeResultCR()
    {
        view_index++;
        // Without the event flag, page 5 is stepped over: after the story page view_index goes
        // from 4 to 6, and the default branch changes scene.
        if (view_index == SHOW_EVENT_DIALOG && !_eventDialogFlag)
        {
            view_index++;
        }

        //LocalizableAnimationに後フレームで値を入れるのを待ってからSetActiveを呼び出すことでキーフレームの先頭の値を直に取得させる
        yield return null;

        switch (view_index)
        {
            /// <summary>
            /// 獲得アイテム画面
            /// </summary>
            case 1:
                {
                    // With no items and no first-clear rewards, the page is passed straight on.
                    if (apiResponse.item_list == null && apiResponse.first_reward == null)
                    {
                        OnClickNextButton();
                  }
                    else
                    {
                        SkipButton.SetActive(true);


                        // Shows the skip button and plays the item animation. The slots themselves
                        // are filled by ShowStageRewards and ShowFirstClearRewards once these are
                        // started through StartShowStageRewards and StartShowFirstClearRewards.
                        SetAnimation.Play(ResultAnimation[0].name);

                    }
                    break;
                }

            /// <summary>
            /// アイテムキャラクター経験値獲得
            /// </summary>
            case 2:
                {
                    SkipButton.SetActive(true);
                    // For sub_type 2 the rank and parts page is passed straight on.
                    if (_localeData.sub_type == 2)
                    {
                        OnClickNextButton();
                        yield break;
                    }
                    // ResultAnimation[2] is queued to play after [1]. ShowRankAndParts then fills
                    // the rows and starts the bar animation, which hides NextButton until it
                    // finishes.
                    SetAnimation.Play(ResultAnimation[1].name);
                    SetAnimation.PlayQueued(ResultAnimation[2].name);

                    ShowRankAndParts();
                    break;
                }

            /// <summary>
            /// ランクアップダイアログ
            /// </summary>
            case 3:
                {
                    // Both buttons are hidden so only the dialog can advance; its three callbacks
                    // all close the dialog and go to the next page.
                    if (apiResponse.rankup_flag)
                    {
                        SkipButton.SetActive(false);
                        NextButton.SetActive(false);
                        _rankUpDialog.Set(
                            "ランクアップ",
                            _getRankUpText(),
                            "OK"
                        , string.Empty, () =>
                         {
                             var h = _rankUpDialog;
                             h.Close();
                             OnClickNextButton();
                         }, () =>
                         {
                             var h = _rankUpDialog;
                             h.Close();
                             OnClickNextButton();
                         }, () =>
                         {
                             var h = _rankUpDialog;
                             h.Close();
                             OnClickNextButton();
                         });

                        _rankUpDialog.SetHeaderMove(false);
                        _rankUpDialog.Open(false);
                    }
                    else
                    {
                        OnClickNextButton();
                    }
                    break;
                }

            /// <summary>
            /// ストーリー解放ダイアログ
            /// </summary>
            case 4:
                {
                    // Shown only when the response lists at least one opened story, with the same
                    // hide-buttons and close-then-advance pattern as the rank-up dialog.
                    if (apiResponse.open_story != null && apiResponse.open_story.Length > 0)
                    {
                        SkipButton.SetActive(false);
                        NextButton.SetActive(false);
                        SoundManager.PlaySE(SeNo.se006);
                        _questUnlockGeneralDialog.Set(
                            "ストーリー開放",
                            _questUnlockGeneralDialog.getFormattedOpenStoryString(apiResponse.open_story),
                            "OK", string.Empty, () =>
                            {
                                var h = _questUnlockGeneralDialog;
                                h.Close();
                                OnClickNextButton();
                            }, () =>
                            {
                                var h = _questUnlockGeneralDialog;
                                h.Close();
                                OnClickNextButton();
                            }, () =>
                            {
                                var h = _questUnlockGeneralDialog;
                                h.Close();
                                OnClickNextButton();
                            });

                        _questUnlockGeneralDialog.SetHeaderMove(false);
                        _questUnlockGeneralDialog.SetSubText("おめでとうございます！\r\n新しいストーリーが開放されました！");
                        _questUnlockGeneralDialog.CheckTextContentFitter();
                        _questUnlockGeneralDialog.Open(false);
                    }
                    else
                    {
                        OnClickNextButton();
                    }
                    break;
                }


            /// <summary>
            /// EVENTリザルト
            /// </summary>
            case 5:
                {
                    // Both buttons stay hidden through the point tweens; EventResultEnd brings
                    // NextButton back.
                    SkipButton.SetActive(false);
                    NextButton.SetActive(false);
                    EventResult();
                    break;
                }
            // Every page has been passed, so the scene changes: to EventReward when the event flag
            // is set, otherwise to town_map.
            default:
                {
                    if (_eventDialogFlag)
                    {
                        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("EventReward", SceneChangeManager.LoadingType.Image);
                    }
                    else
                    {
                        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// ユーザーランク情報、キャラパーツ経験値入手量表示
    /// </summary>
    private void ShowRankAndParts()
    {
        string apiExp = apiResponse.obtain_user_exp.ToString();
        int expStrLength = apiExp.Length;

        // The obtained user EXP and parts EXP go straight into the digit displays, and the rank
        // label shows the rank from before this result.
        MasterRankExpDigits.SetValueDirect(apiResponse.obtain_user_exp);

        NowPlayerLv.text = _before.rank.ToString();

        PartsExpDigits.SetValueDirect(apiResponse.parts_exp);

        // The rows follow team slots 01 to 03 by position, so DollStatus needs at least three
        // entries, each with a PartsLevelupItem.
        List<int> entryDollList = new List<int>()
        {
            _clearTeam.doll_id01,
            _clearTeam.doll_id02,
            _clearTeam.doll_id03
        };

        for (int index = 0; index < entryDollList.Count; index++)
        {
            PartsLevelupItem item = DollStatus[index].GetComponent<PartsLevelupItem>();
            int setDollId = entryDollList[index];
            // An empty slot (id 0) gets the empty layout and is not added to _animationPartItem.
            if (setDollId == 0)
            {
                //空白のドールを表示
                item.SetEmptyData();
                continue;
            }

            var doll = ModelManager.UserDataModel.doll_params
                .Where(w => w.id == setDollId)
                .FirstOrDefault();

            UserDataModel.PartsLevelupInfo partsLevelupInfo = null;
            // Level-up info is matched on the user doll id, while the icon below is looked up by
            // the master doll_id the user doll points to. Either may be missing, in which case
            // null is passed.
            if (apiResponse.parts_levelup_info != null)
            {
                partsLevelupInfo = apiResponse.parts_levelup_info
                    .Where(w => w.doll_id == setDollId)
                    .FirstOrDefault();
            }

            Sprite dollIcon = null;
            if (_dollIcons.ContainsKey(doll.doll_id))
            {
                dollIcon = _dollIcons[doll.doll_id];
            }

            // A member is shown as entered unless its user doll id is in _nonEntryDollIds.
            bool isEntry = !_nonEntryDollIds.Contains(setDollId);

            item.SetDisplayData(doll, _clearTeam, dollIcon, isEntry, partsLevelupInfo);
            _animationPartItem.Add(item);
        }


        StartCoroutine(StartAnimationExp());
    }

    /// <summary>
    /// Stores the coroutine handle so OnClickSkipButton can stop it.
    /// </summary>
    public void StartShowStageRewards()
    {
        _stageRewardsCoroutine = StartCoroutine(ShowStageRewards());
    }
    /// <summary>
    /// アイテム画像表示
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowStageRewards(Action finish = null)
    {

        // Each slot waits 0.5 seconds before it is filled. At the first slot past the last reward,
        // the item animation jumps to 0.4 of its length and the loop ends. With 2 rewards and 5
        // slots, slots 0 and 1 appear at 0.5 and 1.0 seconds and the jump happens at 1.5 seconds.
        // If every slot is filled, no jump happens.
        var rewardCount = apiResponse.item_list != null ? apiResponse.item_list.Length : 0;

        for (var i = 0; i < currentRewardItem.Length; ++i)
        {
            yield return new WaitForSeconds(0.5f);

            if (rewardCount <= i)
            {

                SetAnimation[ResultAnimation[0].name].normalizedTime = 0.4f;

                break;
            }

            // Each reveal runs as its own coroutine and is not awaited.
            StartCoroutine(RewardItem(i));
        }
        // StartShowStageRewards passes no callback, so nothing runs here on that path.
        if (finish != null)
        {
            finish();
        }
     }

    private IEnumerator RewardItem(int count)
    {
        var rewardItemData = apiResponse.item_list[count];
        this.currentRewardItem[count]._CharaPartsIcon.Set(rewardItemData.item_type, rewardItemData.item_id, null, false);
        this.currentRewardItem[count]._status.text = rewardItemData.num.ToString();
        currentRewardItem[count].RearityEffectSet(rewardItemData.item_type, rewardItemData.item_id);

        // Turning the slot off and on makes it run its enable sequence again even if it was
        // already visible.
        this.currentRewardItem[count].gameObject.SetActive(false);
        this.currentRewardItem[count].gameObject.SetActive(true);
        yield break;
    }

    public void StartShowFirstClearRewards()
    {
        _firstClearRewardsCoroutine = StartCoroutine(ShowFirstClearRewards());
    }
    /// <summary>
    /// 初回クリアボーナスアイテム画像表示
    /// </summary>
    /// <returns></returns>
    public IEnumerator ShowFirstClearRewards()
    {
        // Same pacing as ShowStageRewards, but the item animation jumps to 0.8 instead. The loop
        // is skipped only when there are no first-clear rewards and the event flag is set. With no
        // rewards and no flag, it waits 0.5 seconds and makes the jump.
        var newCurrentRewardItemCount = apiResponse.first_reward != null ? apiResponse.first_reward.Length : 0;

        if (apiResponse.first_reward != null || _eventDialogFlag != true)
        {
            for (var i = 0; i < NewCurrentRewardItem.Length; ++i)
            {
                yield return new WaitForSeconds(0.5f);

                if (newCurrentRewardItemCount <= i)
                {
                    SetAnimation[ResultAnimation[0].name].normalizedTime = 0.8f;

                    break;
                }

                StartCoroutine(NewRewardItem(i));
            }
        }
    }

    private IEnumerator NewRewardItem(int count)
    {
        var rewardItemData = apiResponse.first_reward[count];
        this.NewCurrentRewardItem[count]._CharaPartsIcon.Set(rewardItemData.item_type, rewardItemData.item_id, null, false);
        this.NewCurrentRewardItem[count]._status.text = rewardItemData.num.ToString();
        NewCurrentRewardItem[count].RearityEffectSet(rewardItemData.item_type, rewardItemData.item_id);
        this.NewCurrentRewardItem[count].gameObject.SetActive(true);
        yield break;
    }

    /// <summary>
    /// SE再生
    /// </summary>
    void _soundPlay()
    {
        SoundManager.PlaySE(SeNo.se012);
    }

    /// <summary>
    /// アニメーション(ユーザーランクバー、キャラパーツ経験値溜まる) Animevent
    /// </summary>
    /// <returns></returns>
    IEnumerator StartAnimationExp()
    {
        // Bar fractions are exp divided by GetRankExp(rank + 1), and NextPlayerEXP shows that
        // threshold minus exp. With a before rank of 5, before exp of 40 and GetRankExp(6) of 100,
        // the bar starts at 0.4 and the label at 60.
        NextButton.SetActive(false);
        DisableNextRank();
        _animationRank = _before.rank;
        _nextRankExp = ModelManager.MasterDataModel.GetRankExp(_animationRank + 1);
        NextPlayerEXP.text = (_nextRankExp - _before.exp).ToString();

        float barBefore = (float)_before.exp / _nextRankExp;
        _userRankBar.fillAmount = barBefore;
        yield return new WaitForSeconds(1.0f);

        // No rank change: with a new exp of 70, the bar fills from 0.4 to 0.7 in 0.3 times
        // _arrivedExpBarSeconds, and the label counts from 60 down to 30.
        if (_before.rank == apiResponse.rank)
        {
            // ランクアップなし
            float barAfter = (float)apiResponse.exp / _nextRankExp;
            float time = (barAfter - barBefore) * _arrivedExpBarSeconds;

            yield return StartCoroutine(NORVIRIX.Fade.FloatFade(_f =>
            {
                _userRankBar.fillAmount = Mathf.Lerp(barBefore, barAfter, _f);
                NextPlayerEXP.text = ((int)Mathf.Lerp((_nextRankExp - _before.exp), (_nextRankExp - apiResponse.exp), _f)).ToString();
            }, time));
        }
        else
        {
            // ランクアップあり
            float barAfter = 1;
            // Rank change: the bar first fills to full and the label counts down to 0.
            float time = (barAfter - barBefore) * _arrivedExpBarSeconds;

            yield return StartCoroutine(NORVIRIX.Fade.FloatFade(_f =>
            {
                _userRankBar.fillAmount = Mathf.Lerp(barBefore, barAfter, _f);
                NextPlayerEXP.text = ((int)Mathf.Lerp((_nextRankExp - _before.exp), 0, _f)).ToString();
            }, time));
            SoundManager.PlaySE(SeNo.se024);

            // Each rank passed over entirely gets one full fill. Going from rank 5 to rank 8,
            // ranks 6 and 7 each fill from empty to full over _arrivedExpBarSeconds before rank 8
            // is shown.
            for (int rank = _before.rank + 1; rank < apiResponse.rank; rank++)
            {
                DispNextRank(rank);

                _nextRankExp = ModelManager.MasterDataModel.GetRankExp(rank + 1);

                yield return StartCoroutine(NORVIRIX.Fade.FloatFade(_f =>
                {
                    _userRankBar.fillAmount = Mathf.Lerp(0, 1, _f);
                    NextPlayerEXP.text = ((int)Mathf.Lerp(_nextRankExp, 0, _f)).ToString();
                }, _arrivedExpBarSeconds));
                SoundManager.PlaySE(SeNo.se024);
                
            }

            // The voice plays once, before the last partial fill. It is null unless
            // GetEndBattleData loaded it.
            SoundManager.PlayVoice(0, _rankUpVoice);

            DispNextRank(apiResponse.rank);
            _nextRankExp = ModelManager.MasterDataModel.GetRankExp(apiResponse.rank + 1);
            // The final fill runs from empty to the new exp divided by GetRankExp of the new rank
            // plus 1, over that fraction of _arrivedExpBarSeconds.
            barAfter = (float)apiResponse.exp / _nextRankExp;
            time = (barAfter) * _arrivedExpBarSeconds;

            yield return StartCoroutine(NORVIRIX.Fade.FloatFade(_f =>
            {
                _userRankBar.fillAmount = Mathf.Lerp(0, barAfter, _f);
                NextPlayerEXP.text = ((int)Mathf.Lerp(_nextRankExp, (_nextRankExp - apiResponse.exp), _f)).ToString();
            }, time));
        }

        // After a 2.5 second pause the object is toggled off and on, and NextButton is shown again
        // with its image and label colors reset to white.
        yield return new WaitForSeconds(2.5f);
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        NextButton.SetActive(true);

        var img = NextButton.GetComponent<Image>();
        var txt = NextButton.GetComponentInChildren<Text>();
        if (img != null)
        {
            img.color = Color.white;
        }
        if (txt != null)
        {
            txt.color = Color.white;
        }
    }

    /// <summary>
    /// Toggling NextRankObj off and on makes it run its enable sequence again each time a new rank
    /// is shown.
    /// </summary>
    private void DispNextRank(int _next)
    {
        NextRankObj.SetActive(false);
        NextRankObj.SetActive(true);
        NextMasterRankDigits.SetValueDirect(_next);
    }

    private void DisableNextRank()
    {
        NextRankObj.SetActive(false);
    }

    /// <summary>
    /// ユーザ情報を更新する
    /// </summary>
    /// <returns></returns>
    private IEnumerator _updateUserData()
    {
        // The before snapshot is taken first, before any field of the user data is written;
        // StartAnimationExp depends on this order.
        var userData = ModelManager.UserDataModel.user_param;
        _before = new BeforeData(userData);
        // On a rank-up the rank is always replaced, while max AP and the parts slot count are only
        // replaced when the response says they went up.
        if (apiResponse.rankup_flag)
        {
            userData.rank = apiResponse.rank;
            if (apiResponse.before_max_ap < apiResponse.after_max_ap)
            {
                userData.max_ap = apiResponse.after_max_ap;
            }
            if (apiResponse.before_parts_slot < apiResponse.after_parts_slot)
            {
                userData.parts_slot = apiResponse.after_parts_slot;
            }
        }

        int apOld = userData.ap;

        // AP, EXP, magic stones and the four materials are always replaced by the response values,
        // whether or not there was a rank-up.
        userData.ap = apiResponse.ap;
        userData.exp = apiResponse.exp;

        if (apOld > apiResponse.ap)
        {
            var rt = userData.GetRecoveryTimeAp(1);
            var times = new System.DateTime(rt.nextTime.Year,rt.nextTime.Month,rt.nextTime.Day,rt.nextTime.Hour,rt.nextTime.Minute,rt.nextTime.Second);
            times.AddSeconds(1);
        }
        else if (apOld < apiResponse.ap)
        {

        }
        userData.magic_stone = apiResponse.magic_stone;
        userData.material01 = apiResponse.material_01;
        userData.material02 = apiResponse.material_02;
        userData.material03 = apiResponse.material_03;
        userData.material04 = apiResponse.material_04;

        // The parts list is fetched again only when parts EXP was gained. The callbacks here are
        // empty, so this class does not read the fetched lists itself.
        if (apiResponse.parts_exp > 0)
        {
            // パーツが増減したかもしれないので一応取得しなおす
            yield return ModelManager.SetCoroutine(
               APIManager.Instance.GetPartsList(
                  (UserDataModel.GetPartsListResponse res) =>
                  {
                  }
               )
            );
        }

        // ドールに追加される物は
        // パーツ増加したドール
        // 報酬にドール or 包帯
        // 初回クリア報酬にドール or 包帯
        // を一応拾っておく
        var isUpdate = apiResponse.parts_levelup_info != null && apiResponse.parts_levelup_info.Where(w => w.levelstop_parts_count > 0 || w.levelup_parts_count > 0).Any();
        // The doll list is fetched again when any doll's parts levelled up or stopped levelling,
        // or when item_type 1 appears among the rewards or first-clear rewards.
        var isReward = apiResponse.item_list != null && apiResponse.item_list.Where(w => w.item_type == 1).Any();
        var isFirstReward = apiResponse.first_reward != null && apiResponse.first_reward.Where(w => w.item_type == 1).Any();
        if (isUpdate || isReward || isFirstReward)
        {
            // 並び順ソートする必要があるので再取得
            yield return ModelManager.SetCoroutine(
               APIManager.Instance.GetDollList(
                  (UserDataModel.GetDollListResponse res) =>
                  {
                  }
               )
            );
        }
    }

    /// <summary>
    /// Builds one line per opened story, joined with CRLF, with chapter and episode padded to three
    /// digits, so chapter 3 episode 12 reads 003 and 012. Event types other than main and side
    /// stories add no line.
    /// </summary>
    private string _getFormattedOpenStoryString()
    {
        List<string> openStoryStrings = new List<string>();
        if (apiResponse.open_story.Length > 0)
        {
            foreach (var os in apiResponse.open_story)
            {
                Defs.GameType egType = (Defs.GameType)os.event_type;
                switch (egType)
                {
                    case Defs.GameType.MAIN_STORY:
                        openStoryStrings.Add("・メインシナリオ" + os.chapter.ToString("000") + "章 " + os.episode.ToString("000") + "話");
                        break;
                    case Defs.GameType.SIDE_STORY:
                        openStoryStrings.Add("・EP." + os.episode.ToString("000") + " " + os.title);
                        break;
                    default:
                        break;
                }
            }
        }

        return string.Join("\r\n", openStoryStrings.ToArray());
    }

    /// <summary>
    /// Builds the rank-up dialog text as lines joined with CRLF; with no rank-up the result is an
    /// empty string.
    /// </summary>
    private string _getRankUpText()
    {
        List<string> rankUpStrings = new List<string>();
        if (apiResponse.rankup_flag)
        {
            rankUpStrings.Add("ランクアップしました。\r\n");
            if (apiResponse.before_max_ap < apiResponse.after_max_ap)
            {
                rankUpStrings.Add("<color=#43c7b9>・最大AP [" + apiResponse.before_max_ap + "] → [" + apiResponse.after_max_ap + "]</color>");
            }
            if (apiResponse.before_parts_slot < apiResponse.after_parts_slot)
            {
                // Both slot counts include the user's parts_slot_ex, so a rise from 50 to 60 with
                // 10 extra slots shows [60] → [70].
                rankUpStrings.Add("<color=#43c7b9>・最大パーツ所持枠 [" + (apiResponse.before_parts_slot + ModelManager.UserDataModel.user_param.parts_slot_ex) + "] → [" + (apiResponse.after_parts_slot + ModelManager.UserDataModel.user_param.parts_slot_ex) + "]</color>");
            }
            rankUpStrings.Add("<color=#43c7b9>・APが全回復しました</color>");

            // The reward lines are only added when the response flags a rank-up reward.
            if (apiResponse.rankup_reward_flag)
            {
                rankUpStrings.Add("<color=#43c7b9>・ランクアップ報酬を受け取りました</color>\r\n");
                rankUpStrings.Add("※報酬はプレゼントボックスに送られました");
            }
        }

        return string.Join("\r\n", rankUpStrings.ToArray());
    }

    /// <summary>
    /// AnimationEvent
    /// ランクアップ音声再生
    /// </summary>
    private void OnCompletedRankExpAnim()
    {
        // Plays the same SE and voice that StartAnimationExp plays at a rank-up.
        SoundManager.PlaySE(SeNo.se024);
        SoundManager.PlayVoice(0, _rankUpVoice);
    }

    //--------------------------------------------
    //--------------EPここから--------------------
    //--------------------------------------------

    #region イベント報酬演出

    /// <summary>
    /// EP報酬演出画面を表示
    /// </summary>
    void EventResult()
    {
        // For ep_type 2, the possession count and its label are hidden and nowPointFlag is
        // cleared, so only the gained and total points animate.
        if (_localeData.ep_type == 2)
        {
            nowPointFlag = false;
            _possessionEventPointCount.gameObject.SetActive(false);
            _possessionEventPointComment.SetActive(false);
        }

        _eventPointReward.SetActive(true);
        _eventRewardDialog.SetActive(true);
        if (apiResponse.bonus_ep == 1)
        {
            _EventBonusImage.gameObject.SetActive(true);
        }

        _eventReward = apiResponse.event_point_reward;

        // Start values are the totals from before this result. With get_ep 300, use_ep 1000 and
        // total_ep 5000, the counters start at 700 and 4700.
        use_ep = apiResponse.use_ep - apiResponse.get_ep;
        total_ep = apiResponse.total_ep - apiResponse.get_ep;

        _possessionEventPointCount.text = use_ep + "pt";
        _sumEventPointCount.text = total_ep + "pt";

        // iTween calls the update and completion methods by name on this object, so renaming
        // UpdateScoreDisplay or UpdateAllScoreDisplay breaks the chain. The gained points count up
        // from 0 over 1 second, then UpdateAllScoreDisplay starts the next tweens.
        iTween.ValueTo(gameObject, iTween.Hash(
           "from", 0,
           "to", apiResponse.get_ep,
           "time", 1.0f,
           "onUpdate", "UpdateScoreDisplay",
           "oncomplete", "UpdateAllScoreDisplay"
           ));
        skip_flag = true;
    }

    /// <summary>
    /// Runs when the gained-point tween ends. The possession tween and the total tween each last 1
    /// second; only the total tween ends in EventAnimationEnd, which shows the EP button.
    /// </summary>
    void UpdateAllScoreDisplay()
    {
        if (nowPointFlag)
        {
            iTween.ValueTo(gameObject, iTween.Hash(
            "from", use_ep,
            "to", apiResponse.use_ep,
            "time", 1.0f,
            "onUpdate", "UpdatePossession"
            ));
        }

        iTween.ValueTo(gameObject, iTween.Hash(
           "from", total_ep,
           "to", apiResponse.total_ep,
           "time", 1.0f,
           "onUpdate", "UpdateNum",
           "oncomplete", "EventAnimationEnd"
           ));
    }

    /// <summary>
    /// Hides the point result and its button and brings back NextButton, which ChangeResultCR hid
    /// on page 5.
    /// </summary>
    public void EventResultEnd()
    {
        _eventPointReward.SetActive(false);
        _eventPoinButton.SetActive(false);
        NextButton.SetActive(true);
    }

    // iTween sends the tweened value as a float, so these take a float and show it as an int.
    void UpdateScoreDisplay(float ep)
    {
        _obtainEventPointCount.text = (int)ep + "pt";
    }

    void UpdatePossession(float ep)
    {
        _possessionEventPointCount.text = (int)ep + "pt";
    }

    /// <summary>
    /// Besides showing the total, this checks rewards in array order. When the tweened total
    /// reaches the threshold of the entry at event_itemNo, a reward window is created under the
    /// dialog and the index moves on. At most one reward appears per call, and a later entry is
    /// checked only once the one before it is reached. A null entry or the end of the array stops
    /// the checks.
    /// </summary>
    void UpdateNum(float ep)
    {
        _sumEventPointCount.text = (int)ep + "pt";

        if (apiResponse.event_point_reward.Length <= event_itemNo || apiResponse.event_point_reward[event_itemNo] == null)
        {
            return;
        }

        if (apiResponse.event_point_reward[event_itemNo].threshold <= ep)
        {
            // SetParent with worldPositionStays false keeps the prefab's local layout under the
            // dialog.
            var obj = Instantiate(_eventAchievementReward);
            obj.transform.SetParent(_eventRewardDialog.transform, false);
            obj.GetComponent<EventItemDiaLog>().GetEventPointRewardData = apiResponse.event_point_reward[event_itemNo];
            event_itemNo++;
        }
    }
    void EventAnimationEnd()
    {
        _eventPoinButton.SetActive(true);
    }
    #endregion

    //--------------------------------------------
    //--------------EPここまで--------------------
    //--------------------------------------------
    #region 内部クラス
    private struct BeforeData
    {
        public int rank;
        public int exp;
        /// <summary>
        /// Copies rank and exp as ints, so the later writes to the user data in _updateUserData do
        /// not change the snapshot.
        /// </summary>
        public BeforeData(UserDataModel.UserParam userData)
        {
            rank = userData.rank;
            exp = userData.exp;
        }
    }
    #endregion
}
