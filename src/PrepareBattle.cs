/*
 * Drives the screen shown before a battle. Awake reads the cached event data, finds the
 * team-select scroll and wires the team-change and battle-start buttons. Start then runs
 * SetStageInfo, which fetches race info, loads doll icons, picks the user's main team and fills
 * both team panels. SetMyTeamInfo checks each member against the race's entry condition and
 * records three things: the eligible count, the ineligible flag and the ineligible ids. The start
 * button and the battle-start voice read these. Starting posts the team to the server, caches the
 * scroll index and ineligible ids, and changes to the in-game scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class PrepareBattle : MonoBehaviour
{
    // ============================ Inspector Script Field ============================
    [SerializeField, Header("[ステージ情報]")]
    private GameObject _stageInfo;

    [SerializeField, Header("[自チーム情報]")]
    private GameObject _myTeamInfo;

    [SerializeField, Header("[敵チーム情報]")]
    private GameObject _enemyTeamInfo;

    [SerializeField, Header("[勝利t条件]")]
    private GameObject _winCondition;

    [SerializeField, Header("[出走可能条件]")]
    private DollTypeIcons _dollTypes;

    [SerializeField, Header("[出走不可ドールがいる場合の確認ダイアログ]")]
    private GeneralDialog _attentionEntryDialog;

    [SerializeField, Header("[チーム内にドールがいない場合の確認ダイアログ]")]
    private GeneralDialog _teamMemberEmptyDialog;

    [SerializeField, Header("[チーム変更ダイアログ]")]
    private GeneralDialog _changeTeamDialog;

    [SerializeField, Header("[チュートリアルダイアログ]")]
    private GeneralDialog _attentionTutorialDialog;

    // ============================ Private Fields ============================
    
    int _entryDollCount;
    /// <summary>
    /// True when SetMyTeamInfo found at least one member failing the entry condition; the start
    /// button then asks for confirmation before starting.
    /// </summary>
    bool _isAttetionEntry;

    /// <summary>
    /// User doll ids (matched on doll_params id, not master doll_id) of members failing the entry
    /// condition; rebuilt on every SetMyTeamInfo call, skipped when choosing the start voice and
    /// cached on battle start.
    /// </summary>
    System.Collections.Generic.List<int> _nonEntryDollIds = new System.Collections.Generic.List<int>();
    UserDataModel.EventData _eventData;
    /// <summary>
    /// Filled from race info; when not null, both the AP label and the AP check use the halved
    /// cost.
    /// </summary>
    string _campaign_title;
    /// <summary>
    /// Ally icons keyed by master doll_id, filled by _loadDollIcons and read through DollIcons.
    /// </summary>
    Dictionary<int, Sprite> _dollIcons = new Dictionary<int, Sprite>();
    /// <summary>
    /// Enemy icons keyed by enemy_id, filled by _loadDollIcons and read by SetEnemyTeamInfo.
    /// </summary>
    Dictionary<int, Sprite> _enemyDollIcons = new Dictionary<int, Sprite>();
    string _stageTitle = string.Empty;
    /// <summary>
    /// Team drawn and sent on start; first chosen by main_team_no in SetStageInfo, then replaced by
    /// the team-change dialog.
    /// </summary>
    UserDataModel.TeamParam _selectedTeam;
    EnemyTeam _enemyTeam;
    /// <summary>
    /// Built from the race's flags; SetMyTeamInfo turns it into the list of allowed doll types.
    /// </summary>
    EntryDollCondition _entryDollCondition;
    List<int> _victoryTeamIds = new List<int>();

    /// <summary>
    /// Loaded by _setBattleStartVoice and played at scene change only when the in-game tutorial is
    /// finished; stays null if no member qualifies.
    /// </summary>
    AudioClip _battleStartVoice;
    /// <summary>
    /// Found in Awake under the change-team dialog; its ObjectIndex indexes team_params both for
    /// the chosen team and for the cached index.
    /// </summary>
    DollTeamSelectScroll _selectScroll;

    // ============================ Properties ============================
    
    public Dictionary<int, Sprite> DollIcons
    {
        // Recreates the dictionary if it is null, so SetMyTeamInfo can query it without a null
        // check.
        get
        {
            if (_dollIcons == null)
            {
                _dollIcons = new Dictionary<int, Sprite>();
            }
            return _dollIcons;
        }
    }

    // ============================ MonoBehaviour ============================

    void Start()
    {
        // Unity runs Awake before Start, so _eventData and _selectScroll are already set here; if
        // Awake bailed out on missing data, SetStageInfo takes its own error branch.
        StartCoroutine(SetStageInfo());
    }

    void Awake()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.commonHeader.SetSceneTitle("バトル準備");
            UIManager.Instance.commonHeader.SetBackScene(SceneChangeManager.Instance.m_prev_scene_name);
        }

        // Without cached event data the loading screen is ended and the scene goes back to
        // RootMenu; the return also skips wiring both buttons.
        _eventData = (UserDataModel.EventData)CacheManager.Instance.GetGroupCache("EventData", false);
        if (_eventData == null)
        {
            Debug.LogError("キャッシュデータ[MasterDataModel.EventData]がありません。");
            SceneChangeManager.Instance.EndNowLoading();
            SceneChangeManager.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false, true);
            return;
        }
        // The scroll inside the change-team dialog supplies the selected index for the dialog's
        // positive action and for the cached index at start.
        this._selectScroll = this._changeTeamDialog.transform.FindChild("RootDialog/Dialog/ScrollTeams").GetComponent<DollTeamSelectScroll>();

        // チームを選ぶボタン
        var ChangeTeamButton = transform.FindChild("UI/BattleInfo/PlayerTeamInfo/ChangeTeamButton").GetComponent<Button>();
        if (ChangeTeamButton != null)
        {
            ChangeTeamButton.onClick.AddListener(() =>
            {
                // Positive: takes the team at the scroll index, redraws it, posts it and reloads
                // the voice; SetMyTeamInfo runs first so the voice sees the refreshed ineligible
                // ids. Negative: leaves for team editing.
                this._changeTeamDialog.Set
                    (
                    title: "チーム選択",
                    text: string.Empty,
                    positiveBtnText: "決定",
                    negativeButtonText: "チーム編成",
                    positiveAction: () =>
                    {
                        if (this._selectScroll != null)
                        {
                            this._selectedTeam = ModelManager.UserDataModel.team_params[this._selectScroll.ObjectIndex];
                            SetMyTeamInfo();
                            StartCoroutine(_callSetTeam());
                            StartCoroutine(_setBattleStartVoice());
                        }
                        this._changeTeamDialog.Close();
                    },
                    negativeAction: () =>
                    {
                        // Reserves this class's name as the header's back target before leaving
                        // for DollTeamEdit.
                        UIManager.Instance.commonHeader.ReserveBackScene(GetType().Name);
                        SceneChangeManager.Instance.startChangeScene("DollTeamEdit", SceneChangeManager.LoadingType.Image, false, true);
                    }
                    );
                this._changeTeamDialog.Open(Defs.BgType.Black, true);
            });
        }

        // バトル開始ボタン
        var BattleStartButton = transform.FindChild("UI/BattleStartButton").GetComponent<Button>();
        if (BattleStartButton != null)
        {
            BattleStartButton.onClick.AddListener(() =>
            {
                // Both the PUZZLE and GACHA tutorials must be finished; otherwise a dialog whose
                // only button leads to RootMenu is shown and no battle starts.
                if (!TutorialManager.checkEndTutorial(TutorialFlg.PUZZLE) ||
                    !TutorialManager.checkEndTutorial(TutorialFlg.GACHA))
                {
                    this._attentionTutorialDialog.Set(
                        "CAUTION!", "Step1とStep2を先にクリアしてください。", "ホーム画面へ", string.Empty,
                        () =>
                        {
                            SceneChangeManager.Instance.startChangeScene("RootMenu",
                                SceneChangeManager.LoadingType.Image,
                                false, true);
                        });

                    this._attentionTutorialDialog.Open(false);
                    return;
                }

                //出走ドールが0体の場合
                if (_entryDollCount > 0)
                {
                    var apCost = _eventData.ap_cost;
                    //キャンペーン開催中はAPを半額する
                    if (_campaign_title != null && apCost > 1)
                    {
                        apCost = apCost / 2;
                    }

                    var dialogPossesionOver = UIManager.Instance.dialogPossesionOver;
                    // Start action: with ineligible members it asks for confirmation first,
                    // otherwise it starts at once.
                    System.Action onClickButton = () =>
                    {
                        if (_isAttetionEntry)
                        {
                            _attentionEntryDialog.Set(
                                "出走確認",
                                "出走不可ドールはバトルに参加できません。\r\nこのままバトルを開始してもいいですか？",
                                "バトルスタート！",
                                "閉じる",
                                () =>
                                {
                                    _changeSceneInGame();
                                },
                                () =>
                                {
                                    _attentionEntryDialog.Close();
                                });
                            _attentionEntryDialog.Open(false);
                        }
                        else
                        {
                            _changeSceneInGame();
                        }
                    };
                    // The start action and computed cost go to the shared possession-over dialog,
                    // which decides when the action is invoked.
                    dialogPossesionOver.CheckApCostOver(apCost, "バトル", onClickButton);
                }
                else
                {
                    // Both button texts are empty and the only action closes the dialog.
                    _teamMemberEmptyDialog.Set(
                        "出走できません",
                        "バトルに参加できるドールが\r\nチーム内にいません。\r\n別のチームでバトルをするか、\r\nチーム編成を見直してください。",
                        string.Empty,
                        string.Empty,
                        () =>
                        {
                            _teamMemberEmptyDialog.Close();
                        });
                    _teamMemberEmptyDialog.Open(false);
                }
            });
        }
    }

    /// <summary>
    /// Lets the dialog callbacks start the _startGame coroutine on this MonoBehaviour.
    /// </summary>
    private void _changeSceneInGame()
    {
        StartCoroutine(_startGame());
    }

    // ============================ Private Method ============================

    IEnumerator SetStageInfo()
    {
        // ユーザーデータの取得
        ModelManager.SetCoroutine(APIManager.Instance.GetUserData(false, (user_res) =>
        {
        }));

        // ステージ情報の取得
        if (_eventData != null)
        {
            // Awaited so everything below sees the race data; flags equal to 1 enable a condition,
            // and each call appends both victory ids to _victoryTeamIds.
            yield return ModelManager.SetCoroutine(APIManager.Instance.GetRaceInfo(_eventData.stage_id, (res) =>
            {
                this._stageTitle = res.race_name;
                this._campaign_title = res.campaign_title;
                this._entryDollCondition = new EntryDollCondition
                {
                    Heat = res.attribute1_flag == 1,
                    Pulse = res.attribute2_flag == 1,
                    Blow = res.attribute3_flag == 1,
                    Rare1 = res.rarity1_flag == 1,
                    Rare2 = res.rarity2_flag == 1,
                    Rare3 = res.rarity3_flag == 1,
                    Rare4 = res.rarity4_flag == 1,
                };
                this._enemyTeam = new EnemyTeam
                {
                    teamName = res.team_name,
                    userName = res.user_name,
                    dolls = res.enemy_dolls,
                };
                this._victoryTeamIds.Add(res.victory_terms_1);
                this._victoryTeamIds.Add(res.victory_terms_2);
            }));

            // Awaited so the team list request finishes before team_params is read below; its
            // response is ignored.
            yield return ModelManager.SetCoroutine(APIManager.Instance.GetTeamList((res) =>
            {
            }));

            // ステージ名
            this._stageInfo.transform.FindChild("Title").GetComponent<Text>().text = this._stageTitle;
            // バトル開始ボタンのAPコスト
            var apCost = _eventData.ap_cost;
            //キャンペーン開催中はAPを半額する
            if (_campaign_title != null && apCost > 1)
            {
                // Same halving as the start button: an ap_cost of 7 shows as 3, an ap_cost of 1
                // stays 1.
                apCost = apCost / 2;
            }
            transform.FindChild("UI/BattleStartButton/Stamina").GetComponent<Text>().text = "必要AP " + apCost;
            // Must follow the race request because _loadDollIcons reads _enemyTeam, and must
            // precede SetMyTeamInfo and SetEnemyTeamInfo so the icons are there when the panels
            // are drawn.
            yield return StartCoroutine(_loadDollIcons());
            // 表示するチームを選択
            var teams = ModelManager.UserDataModel.team_params
                .Select((value, index) => new { Value = value, Index = index })
                .FirstOrDefault(w => w.Value.team_no == ModelManager.UserDataModel.user_param.main_team_no);

            // When no team has the user's main_team_no, the first team and index 0 are used;
            // otherwise the match and its index, so _selectedTeam and the scroll position agree.
            if (teams == null)
            {
                this._selectedTeam = ModelManager.UserDataModel.team_params.FirstOrDefault();
                this._selectScroll.SetObjectIndex(0);
            }
            else
            {
                this._selectedTeam = teams.Value;
                this._selectScroll.SetObjectIndex(teams.Index);
            }
            // Voice is loaded before the panels are drawn below.
            yield return StartCoroutine(_setBattleStartVoice());
        }
        else
        {
            // Same fallback as Awake when the cached event data is missing.
            Debug.LogError("選択したキャッシュデータ[MasterDataModel.EventData]がありません。");
            SceneChangeManager.Instance.EndNowLoading();
            SceneChangeManager.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false, true);
            yield break;
        }

        // Panels are drawn only after all requests and loads finished; then the loading screen is
        // ended.
        SetMyTeamInfo();
        SetEnemyTeamInfo();
        SceneChangeManager.Instance.EndNowLoading();
    }

    IEnumerator _loadDollIcons()
    {
        // Each owned doll is mapped to its master record by doll_id; owned dolls with no master
        // record get no icon.
        var userDolls = ModelManager.UserDataModel.doll_params;
        var list = new List<MasterDataModel.MstDoll>();
        foreach (var userDoll in userDolls)
        {
            var doll = ModelManager.MasterDataModel.GetDolls()
                .FirstOrDefault(w => w.doll_id == userDoll.doll_id);
            if (doll != null)
            {
                list.Add(doll);
            }
        }

        // アイコン取得
        foreach (var doll in list)
        {
            // Icons load one after another; each wait finishes before the next request starts.
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadCharaIcon(doll.doll_prefab, (res) =>
            {
                // Set by key, so two user dolls sharing a doll_id keep one icon.
                this._dollIcons[doll.doll_id] = res;
            }, true));
        }

        // 敵ドールのアイコン取得
        var enemyDolls = this._enemyTeam.dolls;
        // Enemy icons need _enemyTeam, so this runs only after the race info callback.
        foreach (var doll in enemyDolls)
        {
            yield return
                StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadCharaIcon(
                    doll.doll_prefab, (res) =>
                    {
                        // Set by key, so a race with two of the same enemy doll keeps one icon.
                        this._enemyDollIcons[doll.enemy_id] = res;
                    }, true));
        }
    }

    void SetMyTeamInfo()
    {
        var entryDollType = new List<Defs.EntryDollType>();
        // With every flag set, a single All entry admits any doll.
        if (this._entryDollCondition.All)
        {
            // 条件クリアしてない場合は全部選択してる
            entryDollType.Add(Defs.EntryDollType.All);
        }
        else
        {
            // Otherwise each enum name is looked up as a public field of EntryDollCondition. Names
            // without such a field, such as All (a property), are skipped, and true flags add
            // their enum value; index i refers to the same constant in both arrays. Heat and Rare4
            // true gives [Heat, Rare4]; no flag true leaves the list empty, so every doll is
            // ineligible.
            var enumNames = System.Enum.GetNames(typeof(Defs.EntryDollType));
            var enumValues = System.Enum.GetValues(typeof(Defs.EntryDollType));
            for (int i = 0; i < enumNames.Length; i++)
            {
                var field = typeof(EntryDollCondition).GetField(enumNames[i]);
                if (field != null)
                {
                    var value = (bool)field.GetValue(this._entryDollCondition);
                    if (value)
                    {
                        entryDollType.Add((Defs.EntryDollType)enumValues.GetValue(i));
                    }
                }
            }
        }

        // チーム情報取得
        var total = 0;
        // The team is looked up again by team_no in team_params; if none matches, teamMembers
        // stays empty and nothing below the loop header is drawn.
        var team = ModelManager.UserDataModel.team_params.Where(w => w.team_no == this._selectedTeam.team_no).FirstOrDefault();
        var teamMembers = new List<int>();
        if (team != null)
        {
            teamMembers.Add(team.doll_id01);
            teamMembers.Add(team.doll_id02);
            teamMembers.Add(team.doll_id03);
            // The pair label is shown only when the combination is active and a name exists, and
            // hidden otherwise.
            if (team.combination_flag && team.pair_name != null)
            {
                var pairName = this._myTeamInfo.transform.FindChild("PairName").GetComponent<Text>();
                if (pairName != null)
                {
                    pairName.text = "バフ「" + team.pair_name + "」発動";
                    pairName.gameObject.SetActive(true);
                }
            }
            else
            {
                var pairName = this._myTeamInfo.transform.FindChild("PairName").GetComponent<Text>();
                if (pairName != null)
                {
                    pairName.gameObject.SetActive(false);
                }
            }
        }

        // Counters reset so that redrawing after a team change recounts from zero.
        this._entryDollCount = 0;
        this._isAttetionEntry = false;
        this._nonEntryDollIds.Clear();
        for (int i = 0; i < teamMembers.Count; ++i)
        {
            // 所持セルにドール設定
            var scriptNode = _myTeamInfo.transform.FindChild("TeamMember" + (i + 1).ToString()).GetComponent<ScrollNodeDoll>();
            if (scriptNode == null)
            {
                continue;
            }

            // ドール取得
            var doll = ModelManager.UserDataModel.doll_params.Where(w => w.id == teamMembers[i]).FirstOrDefault();

            // 編成されているドールがなかった場合は空欄にする
            if (doll == null)
            {
                // An empty slot is cleared and counts as neither eligible nor ineligible.
                scriptNode.SetEmpty();
                if (scriptNode.DollKaiIcon != null)
                {
                    scriptNode.DollKaiIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                // アイコン取得
                Sprite icon = null;
                // A missing icon leaves null, which is passed on to the node.
                if (this.DollIcons.ContainsKey(doll.doll_id))
                {
                    icon = DollIcons[doll.doll_id];
                }

                // ペア名有効時、総合力再計算
                var calcTotal = doll.total;
                // With a combination, four stats are scaled by percent multipliers and each
                // truncated. Melee 120 at 110 gives 132, and shot 85 at 105 gives 89.25, stored as
                // 89. Then hp and ability are added unscaled; otherwise the stored total is used.
                if (team != null && team.combination_flag)
                {
                    var melee = doll.melee * (team.mag_melee / 100.0f);
                    var shot = doll.shot * (team.mag_shot / 100.0f);
                    var speed = doll.speed * (team.mag_speed / 100.0f);
                    var defence = doll.defence * (team.mag_defence / 100.0f);
                    calcTotal = doll.hp + doll.ability
                        + (int)melee + (int)shot
                        + (int)speed + (int)defence;
                    total += calcTotal;
                }
                else
                {
                    total += (doll.total);
                }

                scriptNode.SetDollData(null, doll, icon, false, true, Defs.NodeListSortType.Total, calcTotal);

                // 選出不可ドールの場合は色を暗くして×を表示する
                bool EntryFlag = false;
                // A doll is eligible if it matches any allowed entry: type 1, 2 and 3 for Heat,
                // Pulse and Blow, rarity 1 to 4 for Rare1 to Rare4. With [Heat, Rare4], a type-2
                // rarity-4 doll passes via Rare4; the loop stops at the first match.
                foreach (var type in entryDollType)
                {
                    switch (type)
                    {
                        case Defs.EntryDollType.All:
                            EntryFlag = true;
                            break;
                        case Defs.EntryDollType.Heat:
                            if (doll.type == 1)
                            {
                                EntryFlag = true;
                            }
                            break;
                        case Defs.EntryDollType.Blow:
                            if (doll.type == 3)
                            {
                                EntryFlag = true;
                            }
                            break;
                        case Defs.EntryDollType.Pulse:
                            if (doll.type == 2)
                            {
                                EntryFlag = true;
                            }
                            break;
                        case Defs.EntryDollType.Rare1:
                            if (doll.rarity == 1)
                            {
                                EntryFlag = true;
                            }

                            break;
                        case Defs.EntryDollType.Rare2:
                            if (doll.rarity == 2)
                            {
                                EntryFlag = true;
                            }
                            break;
                        case Defs.EntryDollType.Rare3:
                            if (doll.rarity == 3)
                            {
                                EntryFlag = true;
                            }
                            break;
                        case Defs.EntryDollType.Rare4:
                            if (doll.rarity == 4)
                            {
                                EntryFlag = true;
                            }
                            break;
                    }
                    if (EntryFlag)
                    {
                        break;
                    }
                }
                // An ineligible doll raises the confirmation flag, is recorded by user doll id and
                // is greyed with a label.
                if (!EntryFlag)
                {
                    this._isAttetionEntry = true;
                    _nonEntryDollIds.Add(doll.id);
                    scriptNode.ChangeSelectColor(Color.gray, "出走不可");
                }
                else
                {
                    this._entryDollCount++;
                }
            }
            // These labels are rewritten on each pass, so after the loop the team power shows the
            // sum over all three slots.
            _myTeamInfo.transform.FindChild("PlayerName").GetComponent<Text>().text =
                ModelManager.UserDataModel.user_param.name;
            _myTeamInfo.transform.FindChild("TeamName").GetComponent<Text>().text =
                "チーム" + this._selectedTeam.team_no;
            _myTeamInfo.transform.FindChild("Total/TeamPower").GetComponent<Text>().text =
                "チーム総合力:" + total.ToString();
        }
    }

    void SetEnemyTeamInfo()
    {
        int total = 0;
        // With no enemy dolls the method returns before touching any label.
        if (this._enemyTeam.dolls.Length <= 0)
        {
            return;
        }

        // Enemy doll i fills slot i+1; null entries are shown empty and excluded from the total,
        // which sums stored totals unmodified.
        for (int i = 0; i < this._enemyTeam.dolls.Length; ++i)
        {
            // 所持セルにドール設定
            var node = _enemyTeamInfo.transform.FindChild("TeamMember" + (i + 1).ToString()).GetComponent<ScrollNodeDoll>();

            // ドール取得
            var doll = this._enemyTeam.dolls[i];

            // 編成されているドールがなかった場合は空欄にする
            if (doll == null)
            {
                node.SetEmpty();
                continue;
            }

            // アイコン取得
            Sprite icon = null;
            if (this._enemyDollIcons.ContainsKey(doll.enemy_id))
            {
                icon = this._enemyDollIcons[doll.enemy_id];
            }
            node.SetEnemyDollData(doll, icon);
            total += doll.total;
        }
        this._enemyTeamInfo.transform.FindChild("PlayerName").GetComponent<Text>().text = this._enemyTeam.userName;
        this._enemyTeamInfo.transform.FindChild("TeamName").GetComponent<Text>().text = this._enemyTeam.teamName;
        this._enemyTeamInfo.transform.FindChild("Total/TeamPower").GetComponent<Text>().text = "チーム総合力:" + total.ToString();
    }

    IEnumerator _startGame()
    {
        // The connecting screen stays up through the request; member ids are sent in slot order,
        // and the scene changes only in the success callback.
        UIManager.Instance.setVisibleConnectingScreen(true);
        // チームメンバーID取得
        List<int> teamMemberIds = new List<int>() {
            _selectedTeam.doll_id01, _selectedTeam.doll_id02, _selectedTeam.doll_id03
        };
        yield return ModelManager.SetCoroutine(APIManager.Instance.StartGame(this._eventData.stage_id, _selectedTeam.team_no, teamMemberIds, (res) =>
        {
            _startGameSetting();
        }));
    }
    private void _startGameSetting()
    {
        // Scroll index and ineligible ids are stored in the group cache before the scene change.
        CacheManager.Instance.SetGroupCache("SelectedTeamIndex", this._selectScroll.ObjectIndex);
        CacheManager.Instance.SetGroupCache("NonEntryDollIds", _nonEntryDollIds);

        // Sound and voice play only once the in-game tutorial is finished; the voice may still be
        // null.
        if (TutorialManager.checkAdvTutorialFin(TutorialADVFlg.Ingame))
        {
            SoundManager.PlaySE(SeNo.se005);
            SoundManager.PlayVoice(0, _battleStartVoice);
        }

        SceneChangeManager.Instance.startChangeScene("inGame", SceneChangeManager.LoadingType.Image, true, false);
    }

    IEnumerator _setBattleStartVoice()
    {
        if (_selectedTeam != null)
        {
            var userDollid = 0;

            //有効なチームメンバー
            List<int> teamMembers = new List<int>();
            if (_selectedTeam != null)
            {
                teamMembers.Add(_selectedTeam.doll_id01);
                teamMembers.Add(_selectedTeam.doll_id02);
                teamMembers.Add(_selectedTeam.doll_id03);
            }
            // Picks the first slot id that is non-zero and not ineligible: ids [0, 57, 12] with 57
            // ineligible choose 12.
            foreach (int dollId in teamMembers)
            {
                if (dollId == 0 || _nonEntryDollIds.Contains(dollId))
                {
                    continue;
                }
                userDollid = dollId;
                break;
            }
            if (userDollid == 0)
                yield break;

            // No playable member or no matching owned doll means no voice is loaded and
            // _battleStartVoice keeps its old value.
            var doll = ModelManager.UserDataModel.doll_params.Where(w => w.id == userDollid).FirstOrDefault();
            if (doll == null)
                yield break;

            //ボイスファイル名
            string dollprefab = ModelManager.MasterDataModel.GetDollPrefab(doll.doll_id).Split('_').FirstOrDefault();
            if (dollprefab == null)
                yield break;

            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadAudioClip("voices/" + dollprefab, dollprefab + "_026",
                (clip) =>
                {
                    _battleStartVoice = clip;
                }
                , true));
        }
    }
    IEnumerator _callSetTeam()
    {
        // Posts the chosen team_no; the response is ignored.
        yield return ModelManager.SetCoroutine(
            APIManager.Instance.SetTeam(_selectedTeam.team_no, (res) =>
            {
            }));
    }

    // ============================ Inner Class ============================

    public class EntryDollCondition
    {
        public bool Heat;
        public bool Pulse;
        public bool Blow;
        public bool Rare1;
        public bool Rare2;
        public bool Rare3;
        public bool Rare4;

        /// <summary>
        /// Only when all seven flags are true does SetMyTeamInfo admit every doll; the field names
        /// must match Defs.EntryDollType names for its reflection lookup.
        /// </summary>
        public bool All
        {
            get
            {
                var result =
                    this.Heat &&
                    this.Pulse &&
                    this.Blow &&
                    this.Rare1 &&
                    this.Rare2 &&
                    this.Rare3 &&
                    this.Rare4;
                return result;
            }
        }
    }

    /// <summary>
    /// Filled from race info; dolls drive both the enemy icon loads and the enemy panel.
    /// </summary>
    public class EnemyTeam
    {
        public string teamName;
        public string userName;
        public MasterDataModel.MstEnemyDoll[] dolls;
    }
}
