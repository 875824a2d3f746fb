/*
 * Runs one in-game match from scene entry to scene exit. Awake decides whether the match is a
 * tutorial from cached event data and the user's tutorial progress. The Start coroutine fades the
 * screen, runs the SetUp chain (parameter and tutorial loading, building team and rule settings
 * from master and user data, resource loading, direction, stage and player creation) and then sets
 * Initialized. Update drives the GameState machine, which the completion callbacks passed through
 * StartDirection advance: Start, a ready direction, Interval, a count-down, WaitGame, Game, then a
 * win or lose direction. Exit reports the result to the server and changes scene. Shared fields
 * (settings, CurrentState, winner, Timer) carry data and control between these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static MasterDataModel;
using static UserDataModel;
using System;

/// <summary>
/// Derives from IngameSingletonBase, so other in-game objects reach the running controller through
/// IngameSingletonBase&lt;inGameController&gt;.Instance. ChangePlayerReq and UsePsychicReq reach it
/// the same way.
/// </summary>
public class inGameController : IngameSingletonBase<inGameController>
{
    [SerializeField]
    IngameDirectionController ingameDirection;

    /// <summary>
    /// The declaration order matters: IsGameStart compares with &gt;= GameState.Game, so every
    /// value declared after Game counts as started. Inserting a value before Game shifts that
    /// boundary.
    /// </summary>
    enum GameState
    {
        Start = 0,          //入り口
        Interval,           //開始前待ち時間
        WaitGame,           //入り口演出完了待ち
        Game,               //ゲーム中
        DelayEndDirection,  //終了演出待ち
        EndDirection,       //終了演出中
        End,                //終わり
    }

    #region Debug Settings

    /// <summary>
    /// Inspector-only debug toggles. Awake calls Clear on its normal path, so the match starts with
    /// every toggle at its default.
    /// </summary>
    [System.Serializable]
    public class DebugSetting
    {
        [SerializeField]
        bool _disablePlayerAttackInterval;
        [SerializeField]
        bool _dispAttackRange;
        [SerializeField]
        bool _disablePlayerAttack;
        [SerializeField]
        bool _disableEnemyAttack;
        [SerializeField]
        bool _bgmOff;
        [SerializeField]
        int _1pDebugAttack;
        [SerializeField]
        int _2pDebugAttack;

        /// <summary>
        /// -1 means no debug tutorial; Awake only takes this value when it is 0 or more.
        /// </summary>
        [SerializeField]
        int _tutorialDebugNo = -1;

        public bool DisablePlayerAttackInterval { get { return _disablePlayerAttackInterval; } }
        public bool DispAttackRange { get { return _dispAttackRange; } }
        public bool DisablePlayerAttack { get { return _disablePlayerAttack; } }
        public bool DisableEnemyAttack { get { return _disableEnemyAttack; } }
        public bool BGMOff { get { return _bgmOff; } }
        public int DebugAttack1P { get { return _1pDebugAttack; } }
        public int DebugAttack2P { get { return _2pDebugAttack; } }
        public int TutorialDebugNo { get { return _tutorialDebugNo; } }

        /// <summary>
        /// Restores the same values the field initializers give, including -1 for the tutorial
        /// number, so a cleared setting matches a fresh instance.
        /// </summary>
        public void Clear()
        {
            _disablePlayerAttackInterval = false;
            _dispAttackRange = false;
            _disablePlayerAttack = false;
            _disableEnemyAttack = false;
            _bgmOff = false;
            _1pDebugAttack = 0;
            _2pDebugAttack = 0;
            _tutorialDebugNo = -1;
        }
    }
    [SerializeField]
    DebugSetting debugSettings;
    public DebugSetting DebSettings { get { return debugSettings; } }

    #endregion Debug Settings

    /// <summary>
    /// The new modifier hides an inherited member of the same name. SetUpGameSetting overwrites
    /// myTeam and ruleSettings at run time, so the inspector values are only a starting point.
    /// </summary>
    [System.Serializable]
    new public class GameSetting
    {
        public SO_IngameSetting.TeamSetting myTeam;
        public SO_IngameSetting.GameRuleSetting ruleSettings;
        public SO_TeamSetting myTeamData;
    }
    [SerializeField]
    GameSetting settings;
    public GameSetting Settings { get { return settings; } }

    /// <summary>
    /// Written by Start, Update, StartDirection and the direction callbacks. Update switches on it
    /// each frame.
    /// </summary>
    GameState CurrentState { get; set; }

    /// <summary>エディットシーンから来た場合はtrueにしておく</summary>
    static bool StartThisScene { get; set; }

    /// <summary>Commonシーンのロードが必要かどうか</summary>
    bool ReqLoadCommon { get; set; }

    /// <summary>エディットシーンかどうか</summary>
    bool IsEditScene { get; set; }

    /// <summary>チュートリアルかどうか</summary>
    public bool IsTutorial { private get; set; }

    /// <summary>チュートリアルの番号</summary>
    public int TutorialNo { private get; set; }

    /// <summary>初期化完了フラグ</summary>
    bool Initialized { get; set; }

    /// <summary>ゲーム時間</summary>
    public float GameTimer { get; private set; }

    /// <summary>ゲーム開始タイマー</summary>
    public float GameTimerFromStart { get; private set; }

    /// <summary>制限時間時間</summary>
    public float LimitTime { get; private set; }

    /// <summary>演出時使用タイマー(Start,Wait)</summary>
    float Timer { get; set; }
    
    /// <summary>BGM番号</summary>
    public BgmNo CurrentBgmNo { get; private set; }

    /// <summary>ループステージかどうか</summary>
    public bool IsLoop
    {
        // Set during setup from the race's loop_flag and passed to the stage manager in
        // SetUpStage.
        get { return Settings.ruleSettings.CourseType == IngameDefs.CourseType.Loop; }
    }

    /// <summary>
    /// Decides tutorial mode before any Start runs, so that SetUp and SetUpGameSetting can branch
    /// on IsTutorial and TutorialNo.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // StartThisScene is static and survives scene loads, so it is reset here on every Awake;
        // the rest of the class branches on it to choose between the normal flow and the
        // direct-start flow.
        StartThisScene = false;
        // -1 means no tutorial. IsTutorial is set below only when a number of 0 or more has been
        // chosen.
        TutorialNo = -1;        
        if (!StartThisScene)
        {
            // Resets the debug toggles so that inspector values do not alter a normal match.
            DebSettings.Clear();

            IsTutorial = false;
            // The cached object is cast to EventLocaleData; the tutorial mapping below is only
            // tried when its event_type is 7.
            EventLocaleData eventLocaleData = (EventLocaleData)CacheManager.Instance.GetGroupCache("EventLocaleData", false);
            if(eventLocaleData.event_type == 7)
            {
                //main tutorial
                int mintutoProg = ModelManager.UserDataModel.user_param.ingame_tutorial_progress;

                // Maps the saved progress to a tutorial number: 1 gives 0, 3 gives 1 and 5 gives
                // 2. Any other progress falls through to the stage id check. For example, progress
                // 2 on a stage other than 1600 leaves TutorialNo at -1, so the match is not a
                // tutorial. Exit adds one to the progress after a tutorial that is not lost on a
                // stage other than 1600.
                if (mintutoProg == 1)
                {
                    TutorialNo = 0;
                }
                else if (mintutoProg == 3)
                {
                    TutorialNo = 1;
                }
                else if (mintutoProg == 5)
                {
                    TutorialNo = 2;
                }
                else if (eventLocaleData.event_data[0].stage_id== 1600)
                {
                    TutorialNo = 3;                    
                }

                if (TutorialNo >= 0)
                {
                    IsTutorial = true;
                }
            }
        }
        else
        {
            // In the direct-start path a debug tutorial number of 0 or more forces tutorial mode
            // with that number.
            if (DebSettings.TutorialDebugNo >= 0)
            {
                IsTutorial = true;
                TutorialNo = DebSettings.TutorialDebugNo;
            }
            else
            {
                IsTutorial = false;
            }
        }
		// Exit reads this flag to reload the StageEdit scene instead of the in-game scene when the
		// match was started directly.
		IsEditScene = Application.loadedLevelName == "StageEdit";
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so Update already runs while this is still
    /// loading. Update's Start case waits on Initialized to keep the match from beginning before
    /// setup has finished.
    /// </summary>
    IEnumerator Start()
    {
        Initialized = false;
        CurrentState = GameState.Start;

        // The fade colour depends on the entry route: black for a direct start and white
        // otherwise. Exit always switches it to black.
        if (StartThisScene)
        {
            IngameSingletonBase<IngameUIManager>.Instance.SetFadeColor(Color.black);
        }
        else
        {
            IngameSingletonBase<IngameUIManager>.Instance.SetFadeColor(Color.white);
        }
        // The screen starts faded out (argument 0) and is faded in with 0.5 only after setup, so
        // loading steps happen behind the fade.
        IngameSingletonBase<IngameUIManager>.Instance.SetFadeOut(0);

        // When set, the common scene is added additively. The single-frame yield lets its objects
        // appear before their header, footer and option manager are hidden, and clearing the flag
        // keeps a later Start from loading it twice.
        if (ReqLoadCommon)
        {
            //commonシーンを呼び出す
            Application.LoadLevelAdditive("common");
            yield return null;
            UIManager.Instance.commonHeader.gameObject.SetActive(false);
            UIManager.Instance.commonFooter.gameObject.SetActive(false);
            UIManager.Instance.optionManager.gameObject.SetActive(false);
            ReqLoadCommon = false;
        }
        // Default BGM. SetUpGameSetting may replace it with the rule's BGM name and then with the
        // race's BGM.
        CurrentBgmNo = BgmNo.bgm100;

        // Blocks until the whole SetUp chain, including server and asset waits, has finished.
        yield return StartCoroutine(SetUp());
        UIManager.Instance.SetHideSpace(false);
        
        // The normal flow ends the loading screen first. Each step waits one frame before the
        // resolution change and the fade-in.
        if (!StartThisScene)
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading(SceneChangeManager.LoadingType.Image, Color.white, 0.0f);
            yield return null;

            MainSystem.SetResolution(1280);
            yield return null;
            IngameSingletonBase<IngameUIManager>.Instance.SetFadeIn(0.5f);
        }
        else
        {
            MainSystem.SetResolution(1280);
            yield return null;
            IngameSingletonBase<IngameUIManager>.Instance.SetFadeIn(0.5f);
        }

        // The only place Initialized becomes true; from the next Update the Start state proceeds.
        Initialized = true;
    }

    /// <summary>
    /// Starts the fannel shots of one team before the race starts. It looks only at the first
    /// member of the team's member list, and for that member at each shooting mod whose base
    /// parameter is a SO_ActionParamShooting with Fannel set. The counter i lets only the first
    /// loop pass do anything. A missing team or member list does nothing. Update calls this for
    /// teams 0 and 1 when WaitGame turns into Game.
    /// </summary>
    private void inGameStartBeforeFannel(int teamIndex)
    {
        if(IngameSingletonBase<ActorManager>.Instance.GetTeam(teamIndex)!=null && IngameSingletonBase<ActorManager>.Instance.GetTeam(teamIndex).GetMemberList() !=null)
        {
            List<ActorPlayer> MemberList = IngameSingletonBase<ActorManager>.Instance.GetTeam(teamIndex).GetMemberList();
            int i = 0;

            foreach (ActorPlayer member in MemberList)
            {
                //一人目だけ撃つ
                if (i==0)
                {
                    i = 1;

                    // A member without shooting mods has a null array and is skipped.
                    IngameDefs.PlayerModSetting[] ShootingParam = member.AI.ShootingParam;

                    if (ShootingParam != null)
                    {
                        for (int j = 0; j < ShootingParam.Length; j++)
                        {

                                // The as cast gives null for base parameters of another type, and
                                // those are skipped. The index j is passed on so the fannel attack
                                // is tied to that slot.
                                SO_ActionParamShooting param = ShootingParam[j].BaseParam as SO_ActionParamShooting;
                                
                                if (param != null)
                                {
                                    if (param.Fannel)
                                    {
                                        member.AI.StartFannelAttack(j, ShootingParam[j], true);
                                    }

                                }
                            
                        }
                    }
                } 
            }
        }
    }
     

    /// <summary>
    /// Tells the server that a tutorial match starts. The team used is the one whose team_no equals
    /// the user's main_team_no; when none matches, the first team is used, and when several match,
    /// the last one wins. The loop keeps the coroutine alive until the response callback sets end,
    /// so SetUp does not go on before the server has answered.
    /// </summary>
    IEnumerator TutorialStartGame()
    {
        var eventData = (EventData)CacheManager.Instance.GetGroupCache("EventData", false);
        int mainteam = ModelManager.UserDataModel.user_param.main_team_no;
        TeamParam[] teams = ModelManager.UserDataModel.team_params;
        // Default pick; this needs team_params to hold at least one team.
        TeamParam team = teams[0];
        for(int i = 0; i < teams.Length; i++)
        {
            if(teams[i].team_no == mainteam)
            {
                team = teams[i];
            }
        }
        List<int> teamMemberIds = new List<int>();
        // Always sends three doll ids, empty slots included.
        teamMemberIds.Add(team.doll_id01);
        teamMemberIds.Add(team.doll_id02);
        teamMemberIds.Add(team.doll_id03);

        bool end = false;
        yield return ModelManager.SetCoroutine(APIManager.Instance.StartGame(eventData.stage_id, team.team_no,
                teamMemberIds, (res) =>
                {
                    end = true;                    
                })
            );

        while (!end)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Queues character, texture, broom and voice loads for every member of both teams. The loads
    /// finish asynchronously, and LoadData waits on IngameResourceManager.IsLoading afterwards.
    /// This must run after SetUpGameSetting, because that step fills the member arrays and counts.
    /// </summary>
    private void LoadPlayer()
    {
        //自チーム
        for (int i = 0; i < settings.myTeam.MemberNum; i++)
        {
            SO_IngameSetting.PlayerSetting member = settings.myTeam.Members[i];
            IngameResourceManager.LoadCharacter(member.CharID, member.TexID);
            IngameResourceManager.LoadBroom(member.BroomID);
            IngameResourceManager.LoadVoice(member.CharID);
        }

        if (settings.ruleSettings.IsEnemyExist)
        {
            //敵チーム
            SO_IngameSetting.TeamSetting enemyTeam = settings.ruleSettings.EnemyTeam;
            for (int i = 0; i < enemyTeam.MemberNum; i++)
            {
                SO_IngameSetting.PlayerSetting member = enemyTeam.Members[i];
                IngameResourceManager.LoadCharacter(member.CharID, member.TexID);
                IngameResourceManager.LoadBroom(member.BroomID);
                IngameResourceManager.LoadVoice(member.CharID);
            }
        }
    }

    /// <summary>
    /// Spawn offsets relative to the first route point, before rotation. A match with no enemy
    /// spawns at the centre. Otherwise team 0 uses x = -0.755 and team 1 uses x = +0.755, both
    /// raised 0.7.
    /// </summary>
    readonly Vector3 StartPosSolo = new Vector3(0, 0.7f, 0);
    readonly Vector3[] StartPos = new Vector3[]
    {
        new Vector3(-0.755f, 0.7f, 0),
        new Vector3(0.755f, 0.7f, 0),
    };

    /// <summary>
    /// Spawns both teams at the first route point and registers their UI. It needs RoutePointList
    /// to be filled by SetUpStage and the UI manager to be initialized by SetUpDirection, which is
    /// why SetUpPlayer runs last in SetUp.
    /// </summary>
    private void CreatePlayer()
    {
        SO_IngameSetting.PlayerSetting[] myTeamSetting = new SO_IngameSetting.PlayerSetting[settings.myTeam.MemberNum];
        int teamindex = 0;

        // The team slot defaults to 0 when no selected team index is cached.
        if (CacheManager.Instance && CacheManager.Instance.GetGroupCache("SelectedTeamIndex", false) != null)
        {
            teamindex = (int)CacheManager.Instance.GetGroupCache("SelectedTeamIndex", false);
        }
        // Stays null when the user has no team data, and then no part bonuses are applied.
        int[] teammembers = null;
        if (ModelManager.UserDataModel.team_params != null)
        {
            teammembers = new int[] { ModelManager.UserDataModel.team_params[teamindex].doll_id01, ModelManager.UserDataModel.team_params[teamindex].doll_id02, ModelManager.UserDataModel.team_params[teamindex].doll_id03 };
            if (!StartThisScene && !IsTutorial)
            {
                // As in SetUpGameSetting, empty slots and non-entry dolls are left out, so the ids
                // line up with the members.
                List<int> NonEntryDollIds = (List<int>)CacheManager.Instance.GetGroupCache("NonEntryDollIds", false);
                // For example, slots {12, 0, 30} with 30 not entered become {12}. SetUpGameSetting
                // gave the team one member, so index 0 here points at doll 12.
                teammembers = Array.FindAll(teammembers, id => id > 0 && !NonEntryDollIds.Contains(id));
            }
        }

        //自チーム
        for (int i = 0; i < settings.myTeam.MemberNum; i++)
        {
            SO_IngameSetting.PlayerSetting member = settings.myTeam.Members[i];
            // The whole team shares one offset, so every member spawns at the same point.
            Vector3 startOffset = settings.ruleSettings.IsEnemyExist ? this.StartPos[0] : this.StartPosSolo;
            // Rotates the offset from world forward to the first route point's direction. For
            // example, with DirNext equal to Vector3.right the rotation is +90° about Y, so
            // (-0.755, 0.7, 0) becomes (0, 0.7, 0.755).
            Vector3 isF_to_S = Quaternion.FromToRotation(Vector3.forward, IngameStageManager.RoutePointList[0].DirNext) * startOffset;
            // Team 0 is created at the route start plus the rotated offset, facing along the
            // route.
            ActorPlayer pl = IngameSingletonBase<ActorManager>.Instance.CreatePlayer(0, member, IngameStageManager.RoutePointList[0].Position + isF_to_S, IngameStageManager.RoutePointList[0].DirNext);
            // In the tutorial or direct-start flow the ids are not filtered. teammembers[i] is
            // then raw slot i, and it must hold at least MemberNum entries.
            if (teammembers != null)
            {
                // teammembers holds the same dolls in the same order as the members.
                ApplyPartsToMod(teammembers[i], member, pl);
            }
            // The movement target keeps the unrotated offset. The rotated form is only used for
            // the spawn position.
            pl.Move.MoveTargetOffset = startOffset;
            myTeamSetting[i] = member;

            // The cool-time gauge is bound to the first created member only.
            if (i == 0)
            {
                IngameSingletonBase<IngameUIManager>.Instance.SetCoolTimeGauge(pl);
            }
        }

        IngameSingletonBase<IngameUIManager>.Instance.CreateCharaIcon(0, settings.myTeam.MemberNum, myTeamSetting);
        // Auto play is set up after the icons exist for team 0.
        IngameSingletonBase<IngameUIManager>.Instance.SetupAutoPlay();

        if (settings.ruleSettings.IsEnemyExist)
        {
            //敵チーム
            SO_IngameSetting.TeamSetting enemyTeam = settings.ruleSettings.EnemyTeam;
            SO_IngameSetting.PlayerSetting[] enemyTeamSetting = new SO_IngameSetting.PlayerSetting[enemyTeam.MemberNum];
            for (int i = 0; i < enemyTeam.MemberNum; i++)
            {
                SO_IngameSetting.PlayerSetting member = enemyTeam.Members[i];
                // The enemy offset is rotated the same way as team 0's, but from the opposite
                // side.
                Vector3 isF_to_S = Quaternion.FromToRotation(Vector3.forward, IngameStageManager.RoutePointList[0].DirNext) * this.StartPos[1];
                ActorPlayer pl = IngameSingletonBase<ActorManager>.Instance.CreatePlayer(1, member, IngameStageManager.RoutePointList[0].Position + isF_to_S, IngameStageManager.RoutePointList[0].DirNext);
                pl.Move.MoveTargetOffset = this.StartPos[1];
                enemyTeamSetting[i] = member;
            }

            IngameSingletonBase<IngameUIManager>.Instance.CreateCharaIcon(1, enemyTeam.MemberNum, enemyTeamSetting);
            // The enemy team is always driven by auto play.
            IngameSingletonBase<ActorManager>.Instance.GetTeam(1).SetAutoPlay(1);
        }
    }

    /// <summary>
    /// ユーザーの取得したパーツからプレイヤーモッドを決定
    /// </summary>
    void ApplyPartsToMod(int teamMemberID, SO_IngameSetting.PlayerSetting member, ActorPlayer pl)
    {
        // Fetched once per call and shared by every part and category below.
        var connectList = CommonManager.getConnectParamList();
        int windex = 0;
        int sindex = 0;
        int dindex = 0;
        foreach (var doll in ModelManager.UserDataModel.doll_params)
        {
            if (doll.id == teamMemberID)
            {
                // パーツ登録をデータから探す
                if (ModelManager.UserDataModel != null && ModelManager.UserDataModel.parts_params != null)
                {
                    foreach (UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params)
                    {
                        if (param.used_id != teamMemberID)
                        {
                            continue;
                        }
                        MasterDataModel.MstParts mstParts = ModelManager.MasterDataModel.GetParts(param.parts_id);
                        // The index is copied before the check, so the bonus goes to the slot that
                        // matched and the index then moves to the next one. One part can match
                        // several categories in the same pass.
                        int c_windex = windex;
                        if (member.WrestleAttack.Length > c_windex && param.mod_id == member.WrestleAttack[c_windex]._modID && param.addition_ids != null)
                        {
                            // The master mod of the part supplies the mod_type that
                            // ApplyPartsToModDetail compares with each connect.
                            MasterDataModel.MstMod mstMod = ModelManager.MasterDataModel.GetMod(mstParts.mod_id);
                            ApplyPartsToModDetail(pl, ModPartsType.Wrestle, param, mstParts, mstMod, connectList, c_windex);
                            windex++;
                        }
                        int c_sindex = sindex;
                        if (member.ShootingAttack.Length > c_sindex && param.mod_id == member.ShootingAttack[c_sindex]._modID && param.addition_ids != null)
                        {
                            MasterDataModel.MstMod mstMod = ModelManager.MasterDataModel.GetMod(mstParts.mod_id);
                            ApplyPartsToModDetail(pl, ModPartsType.Shooting, param, mstParts, mstMod, connectList, c_sindex);
                            sindex++;
                        }
                        int c_dindex = dindex;
                        if (member.Defense.Length > c_dindex && param.mod_id == member.Defense[c_dindex]._modID && param.addition_ids != null)
                        {
                            MasterDataModel.MstMod mstMod = ModelManager.MasterDataModel.GetMod(mstParts.mod_id);
                            ApplyPartsToModDetail(pl, ModPartsType.Defence, param, mstParts, mstMod, connectList, c_dindex);
                            dindex++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// ユーザーの取得したパーツからプレイヤーモッドを決定
    /// </summary>
    void ApplyPartsToModDetail(ActorPlayer pl, ModPartsType _partsType, UserDataModel.PartsParam partsParam, MasterDataModel.MstParts mstParts, MasterDataModel.MstMod mstMod, SO_ConnectParamList list, int modIndex)
    {
        for (int i = 0; i < partsParam.addition_ids.Length; i++)
        {
            SO_ConnectParam param = list.Get(partsParam.addition_ids[i]);
            if (param == null || param.PartsList == null || param.PartsList[0] == null || param.PartsList[0].PartsIdList == null)
            {
                continue;
            }


            // modタイプに一致するか。
            if (mstMod.mod_type != param.PartsList[0].PartsIdList[0])
            {
                continue;
            }



            // rarへの効果
            if (param.PartsList[0].RarityList == null || param.PartsList[0].RarityList.Count == 0)
            {
                continue;
            }
            // Rarity is 1-based in the master data. For example, rarity 3 reads RarityList[2].
            int myRarity = mstParts.rarity - 1;
            // A rarity outside the list logs an error and falls back to the first entry. For
            // example, rarity 3 with two entries uses index 0.
            if (param.PartsList[0].RarityList.Count <= myRarity || myRarity < 0)
            {
                Debug.LogError("additionID:" + param.additionId + "のデータにレアリティ:" + myRarity + "のデータが存在しません。");
                myRarity = 0;
            }
            RarityParameter rarityParam = param.PartsList[0].RarityList[myRarity];
            if (rarityParam.EffectList == null || rarityParam.EffectList.Count < 1)
            {
                continue;
            }
            // Only the first effect of the chosen rarity changes the values.
            EffectParameter effectParam = rarityParam.EffectList[0]; // ステ値は最初のやつだけに効果がある。
            if (effectParam == null)
            {
                continue;
            }


            switch (effectParam.BoostType)
            {
                case EffectParameter.BoostTypes.CoolTimeBoost:
                    switch (effectParam.CoolTimeEffectType)
                    {
                        case EffectParameter.BoostVal.ADD:
                            switch (_partsType)
                            {
                                case ModPartsType.Wrestle:
                                    pl.AI.WrestleParam[modIndex].WrestleParam._coolTime += effectParam.CoolTimeEffect;
                                    break;
                                case ModPartsType.Shooting:
                                    pl.AI.ShootingParam[modIndex].ShootingParam._coolTime += effectParam.CoolTimeEffect;
                                    break;
                                case ModPartsType.Defence:
                                    // Defence cool-time boosts change both the first and the
                                    // second shield cool time by the same amount.
                                    pl.AI.DefenceParam[modIndex].DefenseParam._ShieldInvocationCoolTime += effectParam.CoolTimeEffect;
                                    pl.AI.DefenceParam[modIndex].DefenseParam._ShieldSecondInvocationCoolTime += effectParam.CoolTimeEffect;
                                    break;
                            }
                            break;
                        case EffectParameter.BoostVal.Multiplier:
                            switch (_partsType)
                            {
                                case ModPartsType.Wrestle:
                                    pl.AI.WrestleParam[modIndex].WrestleParam._coolTime *= effectParam.CoolTimeEffect;
                                    break;
                                case ModPartsType.Shooting:
                                    pl.AI.ShootingParam[modIndex].ShootingParam._coolTime *= effectParam.CoolTimeEffect;
                                    break;
                                case ModPartsType.Defence:
                                    pl.AI.DefenceParam[modIndex].DefenseParam._ShieldInvocationCoolTime *= effectParam.CoolTimeEffect;
                                    pl.AI.DefenceParam[modIndex].DefenseParam._ShieldSecondInvocationCoolTime *= effectParam.CoolTimeEffect;
                                    break;
                            }
                            break;
                    }
                    break;
                case EffectParameter.BoostTypes.DmageBoost:
                    switch (effectParam.AttackEffectType)
                    {
                        case EffectParameter.BoostVal.ADD:
                            switch (_partsType)
                            {
                                case ModPartsType.Wrestle://ヒット攻撃値
                                    // Melee damage boosts change every hit of the move, not just
                                    // one.
                                    foreach (var hit in pl.AI.WrestleParam[modIndex].WrestleParam.HitParameters)
                                    {
                                        hit.Attack += effectParam.AttackEffect;
                                    }
                                    break;
                                case ModPartsType.Shooting:
                                    pl.AI.ShootingParam[modIndex].ShootingParam._attack += effectParam.AttackEffect;
                                    break;
                                // Defence mods have no attack value, so damage boosts have no
                                // effect on them.
                                case ModPartsType.Defence:
                                    break;
                            }
                            break;
                        case EffectParameter.BoostVal.Multiplier:
                            switch (_partsType)
                            {
                                case ModPartsType.Wrestle:
                                    foreach (var hit in pl.AI.WrestleParam[modIndex].WrestleParam.HitParameters)
                                    {
                                        hit.Attack *= effectParam.AttackEffect;
                                    }
                                    break;
                                case ModPartsType.Shooting:
                                    pl.AI.ShootingParam[modIndex].ShootingParam._attack *= effectParam.AttackEffect;
                                    break;
                                case ModPartsType.Defence:
                                    break;
                            }
                            break;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Selects which parameter array of the player's AI a connect bonus changes.
    /// </summary>
    enum ModPartsType : int
    {
        Shooting,
        Wrestle,
        Defence,
    }

    /// <summary>スコアがありどっちが勝ちか保持</summary>
    int winner = -1;

    /// <summary>
    /// The Start, Interval and WaitGame cases each act once and then hand control to a direction.
    /// StartDirection sets CurrentState to EndDirection for every kind but GoalMouth. Update does
    /// nothing there, and the direction's callback then picks the next state.
    /// </summary>
    private void Update()
    {
        switch (CurrentState)
        {
            case GameState.Start:
                if (!Initialized)
                {
                    break;
                }

                // Runs only once, because StartDirection below moves the state away from Start.
                SoundManager.PlaySE(SeNo.se101, 0, 1,false, false, 1);

                Timer = 0.0f;
                StartDirection(IngameDirectionController.DirectionKind.RaceReady);
                GameTimerFromStart = 0.0f;
                //残り時間
                LimitTime = GameTimer = settings.ruleSettings.LimitTime;
                if (LimitTime > 0.0f)
                {
                    IngameSingletonBase<IngameUIManager>.Instance.SetTime(GameTimer);
                }
                else
                {
                    IngameSingletonBase<IngameUIManager>.Instance.TimerOff();
                }

                break;
            case GameState.Interval:
                // Counts scaled time. After 1 second the count-down starts, and since
                // StartDirection leaves Interval this fires once.
                Timer += Time.deltaTime;
                if (Timer >= 1.0f)
                {
                    StartDirection(IngameDirectionController.DirectionKind.CountDown);
                    Timer = 0.0f;
                }
                
                break;
            case GameState.WaitGame:
                // While either pause flag is set, the start of the race is held back.
                if (PauseManager.IsPause || PauseManager.IsGamePause)
                {
                    break;
                }

                


                Timer += Time.deltaTime;

                // Timer was reset to 0 before the count-down and only grows, so this passes on the
                // first unpaused frame.
                if (Timer >= 0.0f)
                {
                    SoundManager.PlayBGM(CurrentBgmNo, 0);

                    Timer = 0.0f;
                    // Fannel shots for both teams start just before the actors are allowed to run.
                    inGameStartBeforeFannel(0);
                    inGameStartBeforeFannel(1);
                    
                    IngameSingletonBase<ActorManager>.Instance.SetRun(true);
                    // From here IsGamePlaying is true, so player change and psychic requests are
                    // accepted.
                    CurrentState = GameState.Game;

                    ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(0);
                    IngameVoiceManager.PlayVoice(player, IngameVoiceManager.IngameVoiceReq.BattleStart);
                }

                break;
            case GameState.Game:
                // A paused frame skips the winner checks, both timers and ControlGameState.
                if (PauseManager.IsPause || PauseManager.IsGamePause)
                {
                    break;
                }
                // The checks run in order and each may overwrite winner, so a later check wins a
                // tie. For example, if team 0 retires and, under a Destroy rule, every enemy
                // retires in the same frame, winner ends as 0.
                if (winner == -1)
                {
                    //自滅判定
                    if (IngameSingletonBase<ActorManager>.Instance.CheckRetire())
                    {
                        winner = 1;
                    }

                    //全勝判定
                    if (settings.ruleSettings.Rule0 == SO_IngameSetting.GameRule.Destroy ||
                        settings.ruleSettings.Rule1 == SO_IngameSetting.GameRule.Destroy)
                    {
                        
                        if (IngameSingletonBase<ActorManager>.Instance.CheckRetireEnemy())
                        {
                            winner = 0;
                        }
                    }
                    //ゴール判定
                    int goal = IngameSingletonBase<ActorManager>.Instance.CheckGoal();
                    if (goal>=0)
                    {
                        if (settings.ruleSettings.Rule0 == SO_IngameSetting.GameRule.Goal ||
                        settings.ruleSettings.Rule1 == SO_IngameSetting.GameRule.Goal)
                        {
                            if (goal == 0)
                            {
                                winner = 0;
                           
                            }
                            else
                            {
                                winner = 1;
                            }
                        }
                        else
                        {
                            winner = 1;
                        }
                    }

                    // When a winner is first decided, time is halved and the UI is faded while the
                    // result direction is delayed below.
                    if (winner >= 0)
                    {
                        Time.timeScale = 0.5f;

                        //すべてのUIをフェードアウトさせる
                        IngameSingletonBase<IngameUIManager>.Instance.FadeOutAllUI();
                        IngameSingletonBase<IngameUIManager>.Instance.EndCombo();
                    }
                }

                if (winner == -1)
                {
                    ControlGameState();

                    // A LimitTime of zero or less means no time limit, as in the start check.
                    if (LimitTime > 0.0f)
                    {
                        //ゲーム時間
                        GameTimer -= Time.deltaTime;
                        // Running out of time plays the Lose direction. That also moves the state
                        // to EndDirection, so the Game case stops being run.
                        if (GameTimer < 0)
                        {
                            IngameSingletonBase<IngameUIManager>.Instance.SetTime(0);
                            StartDirection(IngameDirectionController.DirectionKind.Lose);
                            IngameSingletonBase<IngameUIManager>.Instance.EndCombo();
                        }
                        else
                        {
                            IngameSingletonBase<IngameUIManager>.Instance.SetTime(GameTimer);
                        }
                    }

                    // Counts up only while undecided and unpaused.
                    GameTimerFromStart += Time.deltaTime;
                }

                if (winner >= 0)
                {
                    // Timer was reset to 0 when the game began. Because deltaTime is scaled by the
                    // 0.5 time scale, reaching 2.0 takes about 4 real seconds.
                    Timer += Time.deltaTime;;
                    if (Timer >= 2.0f)
                    {
                        if (winner == 0)
                        {
                            StartDirection(IngameDirectionController.DirectionKind.Win);
                        }
                        else
                        {
                            StartDirection(IngameDirectionController.DirectionKind.Lose);
                        }
                        IngameSingletonBase<IngameUIManager>.Instance.EndCombo();
                        // Normal speed is restored when the result direction starts; Exit restores
                        // it as well.
                        Time.timeScale = 1.0f;
                    }
                }

                // Tutorial time triggers are checked on every unpaused Game frame, even after the
                // winner is decided.
                IngameTutorialManager.TutorialStartCheck(IngameDefs.TutorialStartTrig.Time, 0.0f, 0);
                break;
            // Nothing runs here; the current direction's callback moves the match on.
            case GameState.EndDirection:

                break;
        }
    }

    /// <summary>
    /// ゲームセットアップ
    /// </summary>
    IEnumerator SetUp()
    {
        if (StartThisScene)
        {
            yield return SoundManager.Instance.BootLoad(null);
        }
        else
        {
            if (IsTutorial)
            {
                // The tutorial flow reports the match start to the server before anything is
                // loaded.
                yield return StartCoroutine(TutorialStartGame());
            }
        }
        yield return StartCoroutine(LoadDataFirst());

        //ゲーム初期化(セットアップリソースロード)
        yield return StartCoroutine(SetUpGameSetting());
        
        yield return StartCoroutine(LoadData());

        yield return IngameSingletonBase<IngameEffectManager>.Instance.StartPrepareObjectPool();

        //ディレクター準備
        yield return StartCoroutine(SetUpDirection());
        
        //ステージ準備
        yield return StartCoroutine(SetUpStage());
        
        //プレイヤー準備
        yield return StartCoroutine(SetUpPlayer());
    }

    /// <summary>
    /// Builds the team and rule settings. In the normal flow it reads the cached event's stage and
    /// race master data, loads that course layout, and fixes the rules at Destroy and None with
    /// three runners and an enemy team. A tutorial replaces my team with one of four preset teams;
    /// any other tutorial number keeps the inspector team. The direct-start flow keeps the
    /// inspector rules except for the BGM.
    /// </summary>
    IEnumerator SetUpGameSetting()
    {
        // Needs the tutorial resource, which LoadDataFirst loads when IsTutorial is set.
        if (IsTutorial)
        {
            IngameTutorialManager.Initialize(TutorialNo);
            switch(TutorialNo)
            {
                case 0:
                    settings.myTeam = IngameResourceManager.TutorialResource.Battle1Team;
                    break;
                case 1:
                    settings.myTeam = IngameResourceManager.TutorialResource.Battle2Team;
                    break;
                case 2:
                    settings.myTeam = IngameResourceManager.TutorialResource.Battle3Team;
                    break;
                case 3:
                    settings.myTeam = IngameResourceManager.TutorialResource.Battle4Team;
                    break;
                default:
                    break;
            }
        }

        // The BGM name is only used when it names a member of BgmNo; otherwise the current BGM
        // stays.
        if (System.Enum.IsDefined(typeof(BgmNo), settings.ruleSettings.BgmName))
        {
            CurrentBgmNo = SoundManager.GetBGMNoAsFilename(settings.ruleSettings.BgmName);
        }

        if (!StartThisScene)
        {
            //自チーム
            var eventData = (EventData)CacheManager.Instance.GetGroupCache("EventData", false);
            MstStage stage = ModelManager.MasterDataModel.GetStage(eventData.stage_id);
            MstRace race = ModelManager.MasterDataModel.GetRace(stage.race_id);

            // The race BGM is applied after the rule BGM, so it wins when both are valid.
            if (System.Enum.IsDefined(typeof(BgmNo), race.bgm))
            {
                CurrentBgmNo = SoundManager.GetBGMNoAsFilename(race.bgm);
            }

            IngameResourceManager.LoadStageLayout(race.course_id);
            // The layout loads asynchronously and is polled once per frame.
            while (IngameResourceManager.IsLoadingStageLayout)
            {
                yield return null;
            }

            settings.ruleSettings.SetCourseData(IngameResourceManager.GetStageLayout(race.course_id));
            // A loop_flag of 0 gives course type 0 and any other value gives 1.
            settings.ruleSettings.SetCourseType((IngameDefs.CourseType)(race.loop_flag == 0 ? 0 : 1));
            settings.ruleSettings.SetRule0(SO_IngameSetting.GameRule.Destroy);
            settings.ruleSettings.SetRule1(SO_IngameSetting.GameRule.None);
            settings.ruleSettings.SetLimitTime(race.time_limit);
            settings.ruleSettings.SetRunnerNum(3);
            settings.ruleSettings.SetEnemyExist(true);
            
            
            if (!IsTutorial)
            {
                // A tutorial keeps its preset team. Otherwise the team is rebuilt from the
                // selected user team, without empty slots (id 0 or less) and without non-entry
                // dolls. MemberNum is set to the number kept, so CreatePlayer's loop and its
                // filtered id array stay the same length.
                int selectedTeamIndex = (int)CacheManager.Instance.GetGroupCache("SelectedTeamIndex", false);
                List<int> NonEntryDollIds = (List<int>)CacheManager.Instance.GetGroupCache("NonEntryDollIds", false);
                int[] teamMemberIDs = new int[] { ModelManager.UserDataModel.team_params[selectedTeamIndex].doll_id01, ModelManager.UserDataModel.team_params[selectedTeamIndex].doll_id02, ModelManager.UserDataModel.team_params[selectedTeamIndex].doll_id03 };
                List<SO_IngameSetting.PlayerSetting> myTeamMemberList = new List<SO_IngameSetting.PlayerSetting>();
                foreach (int dollID in teamMemberIDs)
                {
                    if (dollID > 0 && !NonEntryDollIds.Contains(dollID))
                    {
                        myTeamMemberList.Add(CreatePlayerSetting(dollID, selectedTeamIndex));
                    }
                }
                settings.myTeam.SetMemberNum(myTeamMemberList.Count);
                settings.myTeam.SetMembers(myTeamMemberList.ToArray());
            }
            
            settings.myTeam.SetUserName(ModelManager.UserDataModel.user_param.name);

            //敵チーム
            List<SO_IngameSetting.PlayerSetting> enemyTeamMemberList = new List<SO_IngameSetting.PlayerSetting>();
            // Enemy slots with id 0 or less are left out, and the kept slots stay in order. For
            // example, ids {0, 51, 52} give a team of two.
            if (race.enemy_doll_1 > 0)
            {
                enemyTeamMemberList.Add(CreateEnemySetting(race.enemy_doll_1));
            }
            if (race.enemy_doll_2 > 0)
            {
                enemyTeamMemberList.Add(CreateEnemySetting(race.enemy_doll_2));
            }
            if (race.enemy_doll_3 > 0)
            {
                enemyTeamMemberList.Add(CreateEnemySetting(race.enemy_doll_3));
            }
            settings.ruleSettings.EnemyTeam.SetMemberNum(enemyTeamMemberList.Count);
            settings.ruleSettings.EnemyTeam.SetUserName(race.team_name);
            settings.ruleSettings.EnemyTeam.SetMembers(enemyTeamMemberList.ToArray());
        }
        // Nothing is left to wait for; the method is a coroutine only because of the layout wait
        // above.
        yield break;
    }

    /// <summary>
    /// Loads the parameters, and in a tutorial also the tutorial resource, then waits for IsLoading
    /// to clear before initializing IngameParam, which the later steps query.
    /// </summary>
    IEnumerator LoadDataFirst()
    {
        //パラメータロード
        IngameResourceManager.LoadParameter();
        if (IsTutorial)
        {
            IngameResourceManager.LoadTutorial();
        }
        while (IngameResourceManager.IsLoading)
        {
            yield return null;
        }

        //InGameパラメータ
        IngameParam.Initialize();
    }

    /// <summary>
    /// Queues stage, player, effect and sound loads together and waits for all of them. The stage
    /// asset bundle is unloaded only after IsLoading clears, so nothing still being loaded depends
    /// on it.
    /// </summary>
    IEnumerator LoadData()
    {
        //ステージロード
        IngameSingletonBase<IngameStageManager>.Instance.LoadData(settings.ruleSettings.CourseData);

        //プレイヤーロード
        LoadPlayer();

        //エフェクトロード
        IngameResourceManager.LoadEffect();
        // Uses the BGM chosen in SetUpGameSetting, so it must run after that step.
        IngameResourceManager.LoadSound(CurrentBgmNo);

        while (IngameResourceManager.IsLoading)
        {
            yield return null;
        }

        IngameResourceManager.UnloadStageAssetBundle();
    }

    /// <summary>
    /// Creates the direction world as a child of this controller, with an identity local transform,
    /// and then initializes it and the UI manager through their singletons. CreatePlayer later uses
    /// that UI manager.
    /// </summary>
    IEnumerator SetUpDirection()
    {
        GameObject obj = Instantiate(IngameResourceManager.EffectResource.DirectionWorld) as GameObject;
        obj.transform.SetParent(IngameSingletonBase<inGameController>.Instance.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = Vector3.one;
        obj.transform.localRotation = Quaternion.identity;

        IngameSingletonBase<DirectionWorld>.Instance.Initialize();
        
        IngameSingletonBase<IngameUIManager>.Instance.Initialize();

        yield break;
    }

    /// <summary>
    /// Builds the stage route from the loaded course. With no route points it only logs an error
    /// and returns, and CreatePlayer still indexes RoutePointList[0].
    /// </summary>
    IEnumerator SetUpStage()
    {
        IngameSingletonBase<IngameStageManager>.Instance.SetUpStage(IsLoop);

        if (IngameStageManager.RoutePointList == null || IngameStageManager.RoutePointList.Length <= 0)
        {
            Debug.LogError("ステージパーツが一つもありません");
            yield break;
        }
        
        yield break;
    }

    /// <summary>
    /// Players must exist before the player camera can target team 0's active player.
    /// </summary>
    IEnumerator SetUpPlayer()
    {
        CreatePlayer();

        IngameSingletonBase<IngameCameraManager>.Instance.ChangeCurrentCamera(IngameCameraManager.GameCamera.Player);
        IngameSingletonBase<IngameCameraManager>.Instance.SetPlayerCameraTarget(IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(0));
        yield break;
    }

    /// <summary>
    /// Sends the match result to the server; Exit passes 1 after a tutorial that is not lost and 0
    /// after a loss. The response updates the user's ap, materials, magic stone and exp. back is
    /// true only when the response callback ran, and callback receives it after the API coroutine
    /// has finished, so a false value sends the caller down its fallback path.
    /// </summary>
    IEnumerator _resultAction(int result, Action<bool> callback)
    {
        bool back = false;
        EventData eventData = (EventData)CacheManager.Instance.GetGroupCache("EventData", false);
        yield return ModelManager.SetCoroutine(APIManager.Instance.EndGame(eventData.stage_id, result, (GetEndQuestResponse res) =>
        {
            UserParam param = ModelManager.UserDataModel.user_param;
            param.ap = res.ap;
            param.material01 = res.material_01;
            param.material02 = res.material_02;
            param.material03 = res.material_03;
            param.material04 = res.material_04;
            param.magic_stone = res.magic_stone;
            param.exp = res.exp;
            back = true;
        }, "00:60:00"));
        callback(back);
    }

    /// <summary>
    /// 演出開始
    /// </summary>
    void StartDirection(IngameDirectionController.DirectionKind kind)
    {
        if (kind != IngameDirectionController.DirectionKind.GoalMouth)
        {
            IngameSingletonBase<ActorManager>.Instance.SetRun(false);
            CurrentState = GameState.EndDirection;
        }
        
        ingameDirection.StartDirection(kind, IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(0), delegate
        {
            if (kind == IngameDirectionController.DirectionKind.RaceReady)
            {
                CurrentState = GameState.Interval;
            }
            else if (kind == IngameDirectionController.DirectionKind.CountDown)
            {
                CurrentState = GameState.WaitGame;
            }
            else
            {
                Exit(kind);
            }
        });
    }

    /// <summary>
    /// ゲーム終了
    /// </summary>
    public void Exit(IngameDirectionController.DirectionKind kind)
    {
        Time.timeScale = 1.0f;
        IngameResourceManager.Unload();
        SoundManager.StopBGM();
        SoundManager.VoiceStop();

        IngameSingletonBase<IngameUIManager>.Instance.SetFadeColor(Color.black);
        IngameSingletonBase<IngameUIManager>.Instance.SetFadeOut();

        if (!StartThisScene)
        {
            MainSystem.SetResolution(-1);
            UIManager.Instance.SetHideSpace(true);
            if (kind != IngameDirectionController.DirectionKind.Lose)
            {
                if (IsTutorial)
                {
                    EventLocaleData eventLocaleData = (EventLocaleData)CacheManager.Instance.GetGroupCache(SceneChangeManager.EVENT_LOCALE_CACHE_KEY, false);
                    if (eventLocaleData.event_data[0].stage_id != 1600)
                    {
                        // Progress is raised locally before the report so that setUserData uploads
                        // the new value. On the next match Awake maps it to the next tutorial
                        // number.
                        ModelManager.UserDataModel.user_param.ingame_tutorial_progress++;
                        StartCoroutine(_resultAction(1, (bool res) =>
                            {
                                if (res)
                                {
                                    // Only after the result report has succeeded is the user data
                                    // sent, and the scene changes to Adv in its callback.
                                    ModelManager.SetCoroutine(APIManager.Instance.setUserData(ModelManager.UserDataModel.user_param, (ResponseChangeName res2) =>
                                        {
                                            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SceneChangeManager.SceneType.Adv, SceneChangeManager.LoadingType.Image, false, true);
                                        }));
                                }
                                else
                                {
                                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SceneChangeManager.TITLE_SCENE, SceneChangeManager.LoadingType.Image, false, true);
                                }
                            }));
                    }
                    else 
                    {
                        StartCoroutine(_resultAction(1, (bool res) =>
                            {
                                if (res)
                                {
                                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SceneChangeManager.SceneType.TownMap, SceneChangeManager.LoadingType.Image, false, true);
                                }
                                else
                                {
                                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SceneChangeManager.TITLE_SCENE, SceneChangeManager.LoadingType.Image, false, true);
                                }
                            }));
                    }
                }
                else
                {
                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SceneChangeManager.RESULT_SCENE, SceneChangeManager.LoadingType.Image, false, true);
                }
            }
            else
            {
                StartCoroutine(_resultAction(0, (bool res) =>
                            {
                                if (res)
                                {
                                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SceneChangeManager.SceneType.TownMap, SceneChangeManager.LoadingType.Image, false, true);
                                }
                                else
                                {
                                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(SceneChangeManager.TITLE_SCENE, SceneChangeManager.LoadingType.Image, false, true);
                                }
                            }));
            }
        }
        else
        {
            
            // ヒープ圧迫して強制終了するのを予防
            System.GC.Collect();

            if (IsEditScene)
            {
                Application.LoadLevel("StageEdit");
            }
            else
            {
                SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("inGame", SceneChangeManager.LoadingType.Image, false, true);
            }
        }
    }

    /// <summary>
    /// プレイヤー変更
    /// </summary>
    /// <param name="team">変更するチーム</param>
    /// <param name="index">変更するキャラの配列番号</param>
    public void ChangePlayerReq(int team, int index)
    {
        if (!IngameSingletonBase<inGameController>.Instance.IsGamePlaying || IngameSingletonBase<inGameController>.Instance.IsDecideWinner)
        {
            //ゲーム中でないか、勝敗が決まってるときは受け付けない
            return;
        }

        IngameSingletonBase<ActorManager>.Instance.ChangeActivePlayer(team, index);
        IngameSingletonBase<IngameUIManager>.Instance.SelectActivePlayer(team, index);
    }

    /// <summary>
    /// True from an accepted psychic request until its direction ends, so overlapping requests are
    /// dropped.
    /// </summary>
    public bool ReservedPsychic { get; set; }

    /// <summary>
    /// サイキック使用
    /// </summary>
    /// <param name="team">変更するチーム</param>
    /// <param name="index">変更するキャラの配列番号</param>
    public void UsePsychicReq(int team, int index)
    {
        if (PauseManager.IsPause || ReservedPsychic)
        {
            return;
        }

        //ゲーム中でないか、勝敗が決まってるときは受け付けない
        if (!IngameSingletonBase<inGameController>.Instance.IsGamePlaying || IngameSingletonBase<inGameController>.Instance.IsDecideWinner)
        {
            return;
        }

        ReservedPsychic = true;
        PauseManager.SetGamePause(PauseManager.GamePauseReason.PsychicDirection, true);

        IngamePlayerTeamIconController teamIcon = IngameSingletonBase<IngameUIManager>.Instance.GetPlayerTeamIconController();
        teamIcon.ResetInput();

        ActorPlayer player = IngameSingletonBase<ActorManager>.Instance.GetPlayer(team, index);
        // Precalc runs before the direction starts, while the game is paused.
        player.Psychic.Precalc();

        //演出スタート
        ingameDirection.StartDirection(IngameDirectionController.DirectionKind.Psychic, player, delegate
        {
            PauseManager.SetGamePause(PauseManager.GamePauseReason.PsychicDirection, false);
            ReservedPsychic = false;
        });
    }

    public bool IsGamePlaying
    {
        get { return CurrentState == GameState.Game; }
    }

    public bool IsGameStart
    {
        get { return CurrentState >= GameState.Game; }
    }

    public bool IsDecideWinner
    {
        get { return winner >= 0; }
    }

    /// <summary>
    /// A sub-state inside the Game state, separate from GameState. BlowRequest, AnchorPullRequest
    /// and ControlGameState move it between Tie, Win, Lose and Gain. The setter logs every change.
    /// </summary>
    IngameDefs.GameState _IngameState;
    public IngameDefs.GameState IngameState
    {
        get
        {
            return this._IngameState;
        }
        set
        {
            Debug.Log("Set IngameState:" + value);
            this._IngameState = value;
        }
    }
    /// <summary>
    /// Counts down in Win and Lose and counts up in Gain.
    /// </summary>
    public float GameStateTimer;

    // フロント / リアビューに突入
    public bool BlowRequest(ActorPlayer pl)
    {
        if (this.IngameState == IngameDefs.GameState.Tie)
        {
            if (pl.MyTeam.TeamIndex == 0)
            {
                this.IngameState = IngameDefs.GameState.Lose;
            }
            else
            {
                this.IngameState = IngameDefs.GameState.Win;
            }
            GameStateTimer = IngameParam.CalculateParam.FrontAndRearViewTime;
            pl.Status.CurrentDurability = pl.Status.MaxDurability;
            return true;
        }
        return false;
    }

    // ゲイン中に突入
    public bool AnchorPullRequest(ActorPlayer pl)
    {
        if (this.IngameState == IngameDefs.GameState.Lose || this.IngameState == IngameDefs.GameState.Win)
        {
            this.IngameState = IngameDefs.GameState.Gain;
            pl.Status.CurrentDurability = pl.Status.MaxDurability;
            GameStateTimer = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Called from Update only while the winner is undecided and the game is not paused, so these
    /// timers stop during pauses. For example, with a FrontAndRearViewTime of 3, Win turns into
    /// Gain after 3 seconds of scaled time and Gain turns into Tie 1 second later. The team number
    /// given to IsForbid matches the team whose BlowRequest set the state: 1 for Win and 0 for
    /// Lose.
    /// </summary>
    void ControlGameState()
    {
        switch (this.IngameState)
        {
            case IngameDefs.GameState.Tie:
                break;

            case IngameDefs.GameState.Win:
                this.GameStateTimer -= Time.deltaTime;
                // A tutorial can keep Win from turning into Gain. The timer then keeps falling and
                // the check repeats every frame.
                if (this.GameStateTimer <= 0 && !IngameTutorialManager.IsForbid(1, IngameDefs.TutorialActionFlag.ForbidGain))
                {
                    this.IngameState = IngameDefs.GameState.Gain;
                }
                break;

            case IngameDefs.GameState.Lose:
                this.GameStateTimer -= Time.deltaTime;
                if (this.GameStateTimer <= 0 && !IngameTutorialManager.IsForbid(0, IngameDefs.TutorialActionFlag.ForbidGain))
                {
                    this.IngameState = IngameDefs.GameState.Gain;
                }
                break;

            case IngameDefs.GameState.Gain:
                this.GameStateTimer += Time.deltaTime;
                if (this.GameStateTimer >= 1.0f)
                {
                    this.IngameState = IngameDefs.GameState.Tie;
                }
                break;
        }

    }

    // ユーザー編成情報からPlayerSettingを生成
    SO_IngameSetting.PlayerSetting CreatePlayerSetting(int user_doll_id, int index)
    {
        SO_IngameSetting.PlayerSetting _player_setting = new SO_IngameSetting.PlayerSetting();
        var team = ModelManager.UserDataModel.team_params[index];

        // チームメンバーから取得したdoll_idの情報を取得
        foreach (var doll in ModelManager.UserDataModel.doll_params)
        {
            if(doll.id==user_doll_id)
            {
                // ドール登録が見つかったら、 ドールマスタを取得
                MasterDataModel.MstDoll mstDoll = ModelManager.MasterDataModel.GetDoll(doll.doll_id);
                _player_setting.SetDollMasterID(doll.doll_id);
                // The prefab name, after removing "ch", is split on '_' into a character id and a
                // texture id. For example, "ch012_03" gives 12 and 3. The name must have at least
                // two numeric parts, or the parse fails.
                string[] strTextureIDs = mstDoll.doll_prefab.ToString().Replace("ch", string.Empty).Split('_');
                _player_setting.SetCharaID(int.Parse(strTextureIDs[0]));
                _player_setting.SetTexID(int.Parse(strTextureIDs[1]));
                _player_setting.SetRarity(mstDoll.rarity);
                _player_setting.SetAttribute((Defs.Attribute)mstDoll.type);
                _player_setting.SetPersonality((Defs.Personality)mstDoll.personality);
                _player_setting.SetDurability(mstDoll.endurance);
                _player_setting.SetPsychic(mstDoll.esp);
                _player_setting.SetDollName(mstDoll.basic_name);
                _player_setting.SetMaxHP(doll.hp);
                //チーム編成ボーナスによるステータス加算
                if (team.combination_flag)
                {
                    if (team.mag_melee >= 100)
                    {
                        _player_setting.SetWrestlePower(doll.melee * (team.mag_melee / 100.0f));
                    }
                    else
                    {
                        _player_setting.SetWrestlePower(doll.melee);
                    }
                    if (team.mag_shot >= 100)
                    {
                        _player_setting.SetShootingPower(doll.shot * (team.mag_shot / 100.0f));
                    }
                    else
                    {
                        _player_setting.SetShootingPower(doll.shot);
                    }
                    if (team.mag_defence >= 100)
                    {
                        _player_setting.SetDefensePower(doll.defence * (team.mag_defence / 100.0f));
                    }
                    else
                    {
                        _player_setting.SetDefensePower(doll.defence);
                    }
                    if (team.mag_speed >= 100)
                    {
                        _player_setting.SetSpeed(doll.speed * (team.mag_speed / 100.0f));
                    }
                    else
                    {
                        _player_setting.SetSpeed(doll.speed);
                    }
                    
                }
                else
                {
                    _player_setting.SetWrestlePower(doll.melee);
                    _player_setting.SetShootingPower(doll.shot);
                    _player_setting.SetDefensePower(doll.defence);
                    _player_setting.SetSpeed(doll.speed);
                }
                _player_setting.SetAbilityPower(doll.ability);
                _player_setting.SetBroomID(0);
                List<int> abilitys = new List<int>();
                // Ability ids of 0 or less are empty slots and are left out.
                if (doll.ability_01_id > 0){ abilitys.Add(doll.ability_01_id); }
                if (doll.ability_02_id > 0){ abilitys.Add(doll.ability_02_id); }
                if (doll.ability_03_id > 0){ abilitys.Add(doll.ability_03_id); }
                _player_setting.SetAbility(abilitys.ToArray());

                List<SO_IngameSetting.ModSetting> CpuList = new List<SO_IngameSetting.ModSetting>();
                List<SO_IngameSetting.ModSetting> WrestleAttackList = new List<SO_IngameSetting.ModSetting>();
                List<SO_IngameSetting.ModSetting> ShootingAttackList = new List<SO_IngameSetting.ModSetting>();
                List<SO_IngameSetting.ModSetting> DefenseModList = new List<SO_IngameSetting.ModSetting>();

                List<AdditionData> addDataList = new List<AdditionData>();
                // パーツ登録をデータから探す
                foreach (UserDataModel.PartsParam param in ModelManager.UserDataModel.parts_params)
                {
                    if (param == null || param.used_id != user_doll_id)
                    {
                        continue;
                    }
                    MasterDataModel.MstParts mstParts = ModelManager.MasterDataModel.GetParts(param.parts_id);
                    var connectList = CommonManager.getConnectParamList(); // ユーザーに付いてるコネクト情報。
                    int modId = mstParts.mod_id; // 素の状態のmodId。
                    // Rewrite step. For each addition id, every connect entry whose parts id list
                    // holds the part's master mod_id is checked. When the first effect of that
                    // entry is a Rewrite, modId is replaced by the variant for how many times this
                    // addition id occurs on the part. For example, addition_ids [7, 7, 9] give a
                    // count of 2 for id 7 (x2ReplaceModId) and 1 for id 9 (x1ReplaceModId). A
                    // later match overwrites an earlier one. A count of 5 or more uses
                    // over5ReplaceModId.
                    if (connectList != null && param.addition_ids != null && param.addition_ids.Length > 0)
                    {
                        int length = param.addition_ids.Length;
                        for (int i = 0; i < length; i++)
                        {
                            int rarIndex = 0;
                            var connect = connectList.Get(param.addition_ids[i]);
                            foreach (var con in connect.PartsList)
                            {
                                foreach (int partsId in con.PartsIdList)
                                {
                                    // リライトModIdをとるためにmodIdを探す。
                                    if (partsId == mstParts.mod_id)
                                    {
                                        // The count is never below 1, because the addition id
                                        // being examined is itself in the list.
                                        int targetRarIndex = 1;

                                        //ここで同コネクトパーツが何個あるかを調べる。
                                        List<int> addList = new List<int>();
                                        addList.AddRange(param.addition_ids);

                                        List<int> hitAddition = addList.FindAll(delegate(int pList) { return pList == param.addition_ids[i]; });
                                        targetRarIndex = hitAddition.Count;
                                        //最初のコネクトのみリライトModIdをつかう。
                                        if (con.RarityList[0].EffectList[0].BoostType == EffectParameter.BoostTypes.Rewrite)
                                        {
                                            //switchに数値も飛ばす。
                                            switch (targetRarIndex)
                                            {
                                                case 1:
                                                    modId = connect.PartsList[rarIndex].RarityList[0].EffectList[0].x1ReplaceModId;
                                                    break;
                                                case 2:
                                                    modId = connect.PartsList[rarIndex].RarityList[0].EffectList[0].x2ReplaceModId;
                                                    break;
                                                case 3:
                                                    modId = connect.PartsList[rarIndex].RarityList[0].EffectList[0].x3ReplaceModId;
                                                    break;
                                                case 4:
                                                    modId = connect.PartsList[rarIndex].RarityList[0].EffectList[0].x4ReplaceModId;
                                                    break;
                                                case 5:
                                                default:
                                                    modId = connect.PartsList[rarIndex].RarityList[0].EffectList[0].over5ReplaceModId;
                                                    break;
                                            }
                                        }
                                    }
                                }
                                // rarIndex follows the position of con in connect.PartsList, so
                                // connect.PartsList[rarIndex] is the entry being examined.
                                rarIndex++;
                            }
                        }
                    }
                    // Only parts whose master mod_id is above 0 produce mods. The level is the
                    // part level plus its bonus level.
                    if (mstParts != null && mstParts.mod_id > 0)
                    {
                        switch ((Defs.PartsType)mstParts.type)
                        {
                            case Defs.PartsType.Battery:
                                //InGameでのバッテリーの処理は未定。ここではなにもしない。
                                break;
                            case Defs.PartsType.Cpu:
                                CpuList.Add(new SO_IngameSetting.ModSetting(modId, param.level + param.bonus_level));
                                break;
                            case Defs.PartsType.Memory:
                                //InGameでのメモリの処理は未定。ここではなにもしない。
                                break;
                            case Defs.PartsType.MeleeMod:
                                WrestleAttackList.Add(new SO_IngameSetting.ModSetting(modId, param.level + param.bonus_level));
                                break;
                            case Defs.PartsType.ShotMod:
                                ShootingAttackList.Add(new SO_IngameSetting.ModSetting(modId, param.level + param.bonus_level));
                                break;
                            case Defs.PartsType.DefenceMod:
                                // Defence mods always use the master mod_id; the rewritten modId
                                // applies to CPU, melee and shot parts only.
                                DefenseModList.Add(new SO_IngameSetting.ModSetting(mstParts.mod_id, param.level + param.bonus_level));
                                break;
                            default:
                                Debug.LogError("パーツタイプが不明な物が登録されています :" + mstParts.type);
                                break;
                        }
                    }
                }
                _player_setting.SetCpu(CpuList.ToArray());
                _player_setting.SetWrestleAttack(WrestleAttackList.ToArray());
                _player_setting.SetShootingAttack(ShootingAttackList.ToArray());
                _player_setting.SetDefenseMod(DefenseModList.ToArray());

                // パラメータ Overwrite
                IngameParam.OverwriteParam(doll);
            }
        }
        return _player_setting;
    }

    /// <summary>
    /// Builds a PlayerSetting for an enemy doll from its enemy master only. It sets the AI levels,
    /// types and frequencies there as well. Mod levels come from each parameter asset's EnemyLv
    /// instead of part levels.
    /// </summary>
    SO_IngameSetting.PlayerSetting CreateEnemySetting(int enemy_id)
    {
        SO_IngameSetting.PlayerSetting _player_setting = new SO_IngameSetting.PlayerSetting();

        // ドール登録が見つかったら、 ドールマスタを取得
        MasterDataModel.MstEnemyDoll mstDoll = ModelManager.MasterDataModel.GetEnemyDoll(enemy_id);
        _player_setting.SetDollMasterID(enemy_id);
        // Same prefab name format as user dolls: the "ch" prefix is removed and the rest is split
        // on '_' into character and texture ids.
        string[] strTextureIDs = mstDoll.doll_prefab.Replace("ch", string.Empty).Split('_');
        _player_setting.SetCharaID(int.Parse(strTextureIDs[0]));
        _player_setting.SetTexID(int.Parse(strTextureIDs[1]));
        _player_setting.SetRarity(mstDoll.rarity);
        _player_setting.SetBroomID(0);
        _player_setting.SetAttribute((Defs.Attribute)mstDoll.type);
        _player_setting.SetPersonality((Defs.Personality)mstDoll.personality);
        _player_setting.SetMaxHP(mstDoll.hp);
        _player_setting.SetWrestlePower(mstDoll.melee);
        _player_setting.SetShootingPower(mstDoll.shot);
        _player_setting.SetDefensePower(mstDoll.defence);
        _player_setting.SetSpeed(mstDoll.speed);
        _player_setting.SetAbilityPower(mstDoll.ability);
        _player_setting.SetDurability(mstDoll.endurance);
        _player_setting.SetPsychic(mstDoll.esp);
        _player_setting.SetDollName(mstDoll.name);
        _player_setting.SetAttackAILv(mstDoll.ai_attack_level);
        _player_setting.SetMoveAIType(mstDoll.ai_move_type);
        _player_setting.SetChangeAIType(mstDoll.ai_change_type);
        _player_setting.SetChangeAIFrequency(mstDoll.ai_change_frequency);
        _player_setting.SetPsychicAIFrequency(mstDoll.ai_esp_frequency);

        List<int> abilitys = new List<int>();
        if (mstDoll.ability01 > 0) { abilitys.Add(mstDoll.ability01); }
        if (mstDoll.ability02 > 0) { abilitys.Add(mstDoll.ability02); }
        if (mstDoll.ability03 > 0) { abilitys.Add(mstDoll.ability03); }
        _player_setting.SetAbility(abilitys.ToArray());

        List<SO_IngameSetting.ModSetting> CpuList = new List<SO_IngameSetting.ModSetting>();
        // Each slot is used only when its id is above 0 and IngameParam finds a parameter for it.
        // The bool test on a Unity object is false when the reference is null. Evasion types come
        // from the defence parameters but go into the CPU list.
        if (mstDoll.evasion_type_1 > 0)
        {
            SO_DefenseParam param = IngameParam.GetDefenseMod(mstDoll.evasion_type_1);
            if (param) { CpuList.Add(new SO_IngameSetting.ModSetting(mstDoll.evasion_type_1, param.EnemyLv)); }
        }
        if (mstDoll.evasion_type_2 > 0)
        {
            SO_DefenseParam param = IngameParam.GetDefenseMod(mstDoll.evasion_type_2);
            if (param) { CpuList.Add(new SO_IngameSetting.ModSetting(mstDoll.evasion_type_2, param.EnemyLv)); }
        }
        if (mstDoll.evasion_type_3 > 0)
        {
            SO_DefenseParam param = IngameParam.GetDefenseMod(mstDoll.evasion_type_3);
            if (param) { CpuList.Add(new SO_IngameSetting.ModSetting(mstDoll.evasion_type_3, param.EnemyLv)); }
        }
        _player_setting.SetCpu(CpuList.ToArray());

        List<SO_IngameSetting.ModSetting> WrestleAttackList = new List<SO_IngameSetting.ModSetting>();
        if (mstDoll.melee_type_1 > 0)
        {
            SO_ActionParamWrestle param = IngameParam.GetWrestleParam(mstDoll.melee_type_1);
            if (param) { WrestleAttackList.Add(new SO_IngameSetting.ModSetting(mstDoll.melee_type_1, param.EnemyLv)); }
        }
        if (mstDoll.melee_type_2 > 0)
        {
            SO_ActionParamWrestle param = IngameParam.GetWrestleParam(mstDoll.melee_type_2);
            if (param) { WrestleAttackList.Add(new SO_IngameSetting.ModSetting(mstDoll.melee_type_2, param.EnemyLv)); }
        }
        if (mstDoll.melee_type_3 > 0)
        {
            SO_ActionParamWrestle param = IngameParam.GetWrestleParam(mstDoll.melee_type_3);
            if (param) { WrestleAttackList.Add(new SO_IngameSetting.ModSetting(mstDoll.melee_type_3, param.EnemyLv)); }
        }
        _player_setting.SetWrestleAttack(WrestleAttackList.ToArray());

        List<SO_IngameSetting.ModSetting> ShootingAttackList = new List<SO_IngameSetting.ModSetting>();
        if (mstDoll.shot_type_1 > 0)
        {
            SO_ActionParamShooting param = IngameParam.GetShootingParam(mstDoll.shot_type_1);
            if (param) { ShootingAttackList.Add(new SO_IngameSetting.ModSetting(mstDoll.shot_type_1, param.EnemyLv)); }
        }
        if (mstDoll.shot_type_2 > 0)
        {
            SO_ActionParamShooting param = IngameParam.GetShootingParam(mstDoll.shot_type_2);
            if (param) { ShootingAttackList.Add(new SO_IngameSetting.ModSetting(mstDoll.shot_type_2, param.EnemyLv)); }
        }
        if (mstDoll.shot_type_3 > 0)
        {
            SO_ActionParamShooting param = IngameParam.GetShootingParam(mstDoll.shot_type_3);
            if (param) { ShootingAttackList.Add(new SO_IngameSetting.ModSetting(mstDoll.shot_type_3, param.EnemyLv)); }
        }
        _player_setting.SetShootingAttack(ShootingAttackList.ToArray());

        List<SO_IngameSetting.ModSetting> DefenseModList = new List<SO_IngameSetting.ModSetting>();
        if (mstDoll.defence_type_1 > 0)
        {
            SO_DefenseParam param = IngameParam.GetDefenseMod(mstDoll.defence_type_1);
            if (param) { DefenseModList.Add(new SO_IngameSetting.ModSetting(mstDoll.defence_type_1, param.EnemyLv)); }
        }
        if (mstDoll.defence_type_2 > 0)
        {
            SO_DefenseParam param = IngameParam.GetDefenseMod(mstDoll.defence_type_2);
            if (param) { DefenseModList.Add(new SO_IngameSetting.ModSetting(mstDoll.defence_type_2, param.EnemyLv)); }
        }
        if (mstDoll.defence_type_3 > 0)
        {
            SO_DefenseParam param = IngameParam.GetDefenseMod(mstDoll.defence_type_3);
            if (param) { DefenseModList.Add(new SO_IngameSetting.ModSetting(mstDoll.defence_type_3, param.EnemyLv)); }
        }
        _player_setting.SetDefenseMod(DefenseModList.ToArray());

        // パラメータ Overwrite
        IngameParam.OverwriteParam(mstDoll);

        return _player_setting;
    }

    class AdditionData
    {
        List<int> addition_id;
    }
}
