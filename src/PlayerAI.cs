////usingの呪文
using static Defs;                   //enum定義
using static IngameDefs;             //enum定義
using System.Collections;       // コルーチンを使う場合に必要
using System.Collections.Generic;// Listを使う場合に必要
using System.Linq;               //.linqを使う場合に必要
using UnityEngine;              // Unityの名前空間を使うために必要
using UnityEngine.UI;           // Text使う場合に必要


/// <summary>
/// 標準AI
/// </summary>
public class PlayerAI : PlayerComponentBase
{
    //プレイヤーがAIを使うか
    public bool EnableAI { get; set; }

    /// <summary>
    /// Exposed so other players' AI can inspect this player's sorted move lists: WeightChange reads
    /// the enemy's lists, and CheckCombo1 and CheckCombo2 read teammates'. The list index is also
    /// the cooldown slot passed to IsWrestleCooling and IsShootingCooling.
    /// </summary>
    public IngameDefs.PlayerModSetting[] WrestleParam { get { return wrestleParam; } }
    public IngameDefs.PlayerModSetting[] ShootingParam { get { return shootingParam; } }
    public IngameDefs.PlayerModSetting[] DefenceParam { get { return defenceParam; } }

    /// <summary>
    /// Filled by Prepare and sorted by modParamSortFunc, so index 0 has the lowest Priority value,
    /// with higher Attack first among ties. auraParam holds only ForAura entries; defenceParam
    /// holds only ForShield or FlickAvoidFlag entries.
    /// </summary>
    IngameDefs.PlayerModSetting[] wrestleParam;
    IngameDefs.PlayerModSetting[] shootingParam;
    IngameDefs.PlayerModSetting[] defenceParam;
    IngameDefs.PlayerModSetting[] auraParam;


    SO_AISetting.AttackAITypeSetting attackAISetting;       //攻撃設定

    SO_AISetting.MoveAISetting moveAISetting;               //移動設定
    SO_AISetting.MoveAITypeSetting moveAITypeSetting;       //移動設定

    SO_AISetting.PsychicAISetting psychicAISetting;         //超能力設定
    /// <summary>
    /// Set by Prepare as frequency times 0.01, so a frequency of 40 gives 0.4. PsychicAI compares
    /// it with Random.value, and a value of 0 or less turns the psychic check off entirely.
    /// </summary>
    float psychicProbability;                               //超能力使用確率

    SO_AISetting.ChangeAISetting changeAISetting;           //入れ替え設定
    SO_AISetting.ChangeAITypeSetting changeAITypeSetting;   //入れ替え設定

    /// <summary>
    /// Scaled from a percentage like psychicProbability. ChangeAI switches only when this is
    /// greater than Random.value, so 0 never switches even when a candidate is found.
    /// </summary>
    float changeProbability;                                //入れ替え確率

    /// <summary>
    /// Set by HitWrestleAttack so the next attack waits for the shorter SecondAttackTime. Cleared
    /// by StartAttack and ResetAttack, or when AttackAI finds nothing in range.
    /// </summary>
    bool isWrestleSecondAttack;
    bool isShootingSecondAttack;

    /// <summary>
    /// Each target and timer pair works as a wait. The timer grows by deltaTime only on frames
    /// where a usable move of that kind is in range, and AttackAI fires once the timer reaches the
    /// target.
    /// </summary>
    float wrestleTargetTime;        //格闘次の攻撃可能になるまでの時間
    float wrestleAttackTimer;       //格闘攻撃時間
    float shootingTargetTime;       //射撃次の攻撃可能になるまでの時間
    float shootingAttackTimer;      //射撃攻撃時間

    /// <summary>
    /// Same distances as the literal 0.9 and 1.9 used in Think. GoAroud uses NearThreshold as the
    /// base orbit radius, and Feint uses it as the too-close limit.
    /// </summary>
    private const float NearThreshold = 0.9f;
    private const float FarThreshold = 1.9f;

    /// <summary>
    /// Movement states chosen by Think. Their int values index WeightLotteryTable, and Max only
    /// sizes that table.
    /// </summary>
    enum AIFiniteStateMachine {
        CloseTo,
        GoAround,
        Stay,
        Feint,
        AwayFrom,

        Max,
    }
    /// <summary>
    /// Set in Prepare when any defence entry is a shield; AttackAI requires it before opening a
    /// shield while ShieldInvocationPreparation is false.
    /// </summary>
    private bool ShieldPossessionFlag = false;
    private bool AuraPossessionFlag = false;
    private AIFiniteStateMachine StateMachine;
    /// <summary>
    /// Per-state weights for the movement lottery. They are reset from the move type settings on
    /// every Think, adjusted by WeightChange, then normalized to sum to 1.
    /// </summary>
    float[] WeightLotteryTable;

    //AI:自分によるチェック
    float psychicAIIntervalTimer = 0f;  //超能力AIインターバル用
    float changeAIIntervalTimer = 0f;   //入れ替えAI対応
    /// <summary>
    /// Seconds counted toward Player.ShieldInvocationCoolTime and ShieldInvocationTime. OnUpdate
    /// adds deltaTime only while each is still below its limit, and AttackAI zeroes one when it
    /// triggers the shield action.
    /// </summary>
    float shieldOpenTime = 0f;    //シールドを張る間隔
    float shieldCloseTime = 0f;
    /// <summary>
    /// Lets OnUpdate call OnStart itself when it has not run yet, so the start setup happens once
    /// before the first AI frame whatever order the components start in.
    /// </summary>
    bool calledStart = false;
    /// <summary>
    /// Awake
    /// </summary>
    protected void Awake()
    {
        // Caches the owning player's status and movement components; every distance and speed
        // calculation below reads these.
        Status = Player.Status;
        Move = Player.Move;
    }

    PlayerStatus Status;
    PlayerMove Move;

    /// <summary>
    /// Raised by Think so GoAroud picks a fresh orbit target once per new decision, then lowered
    /// after it does.
    /// </summary>
    bool StateChange = false;
    /// <summary>
    /// Start
    /// </summary>
    public void OnStart() {

        // Rolls the initial first-attack delays. This reads attackAISetting, so Prepare must have
        // run before OnStart.
        wrestleTargetTime = CalcAttackTargetTime(true);
        shootingTargetTime = CalcAttackTargetTime(true);

        // Subscribes OnDamaged so hits can interrupt the Stay state; OnDestroy removes the same
        // handler.
        Player.Damager.AddDamagedEvent(OnDamaged);

        // Starting in Stay with one second on the timer makes the AI idle for a second before the
        // first Think lottery.
        StateTimer = 1f;
        StateMachine = AIFiniteStateMachine.Stay;
        // One slot per state before Max, so five weights.
        WeightLotteryTable = new float[(int)AIFiniteStateMachine.Max];

        calledStart = true;
    }

    /// <summary>
    /// True until the first AttackAI call, which fires each aura entry once and then clears this
    /// flag; nothing in this class sets it back to true.
    /// </summary>
    bool AuraFlag = true;
    /// <summary>
    /// Update
    /// </summary>
    public void OnUpdate()
    {
        //なぜか初期化が起動順の都合でランダムに遅れるらしい
        if (!calledStart) {
            this.OnStart();
        }
        // Paused games, a dead player, a match not in play or already decided, and a player who
        // reached the goal all skip the frame, including the shield timers.
        if (PauseManager.IsPause || PauseManager.IsGamePause || !Player.Status.IsAlive)
        {
            return;
        }

        //ゲーム中じゃない
        if (!IngameSingletonBase<inGameController>.Instance.IsGamePlaying
                            || IngameSingletonBase<inGameController>.Instance.IsDecideWinner
                            || Move.IsGoal)
        {
            return;
        }

        //AI無し
        if (EnableAI == false)
        {
            // With AI disabled, attacks, shields and auras are still driven automatically; only
            // psychic use, member changes and movement are left out.
            AttackAI();
            if (Player.ShieldInvocationCoolTime > shieldOpenTime) {
                shieldOpenTime += Time.deltaTime;
            }
            if (Player.ShieldInvocationTime > shieldCloseTime) {
                shieldCloseTime += Time.deltaTime;
            }
            return;
        }

        // Psychic use and member change each use up the frame when they act, so attacking and
        // moving are skipped that frame. Psychic is checked first, so it wins when both could act.
        if (PsychicAI())
        {
            return;
        }

        if (ChangeAI())
        {
            return;
        }

        AttackAI();

        // Movement runs after AttackAI, so a frame that starts an attack still moves. The shield
        // timers are advanced last, after AttackAI has compared them.
        MoveAI();
        //特殊AI
        if (Player.ShieldInvocationCoolTime > shieldOpenTime)
        {
            shieldOpenTime += Time.deltaTime;
        }
        if (Player.ShieldInvocationTime > shieldCloseTime)
        {
            shieldCloseTime += Time.deltaTime;
        }

    }

    private void OnDestroy()
    {
        Player.Damager.RemoveDamagedEvent(OnDamaged);
    }

    /// <summary>
    /// Orders by ascending Priority, then descending Attack. Example: (Priority 2, Attack 5), (1,
    /// 3) and (1, 7) sort to (1, 7), (1, 3), (2, 5). Entries equal on both keys compare as 0, and
    /// List.Sort is not stable, so their order is not kept.
    /// </summary>
    int modParamSortFunc(IngameDefs.PlayerModSetting left, IngameDefs.PlayerModSetting right)
    {
        if (left.BaseParam.Priority < right.BaseParam.Priority)
        {
            return -1;
        }
        if (left.BaseParam.Priority > right.BaseParam.Priority)
        {
            return 1;
        }
        if (left.BaseParam.Attack > right.BaseParam.Attack)
        {
            return -1;
        }
        if (left.BaseParam.Attack < right.BaseParam.Attack)
        {
            return 1;
        }
        return 0;
    }
    /// <summary>
    /// パラメータをソートして返す
    /// </summary>
    /// <param name="wrestleMod"></param>
    /// <returns></returns>
    IngameDefs.PlayerModSetting[] GetSortedWresleParam(SO_IngameSetting.ModSetting[] wrestleMod)
    {
        // Builds one PlayerModSetting per configured mod from its ID and level, sorts the list and
        // returns an array. An empty input gives an empty array, and the wrestle loops in AttackAI
        // and WeightChange then do nothing.
        List<IngameDefs.PlayerModSetting> tempModList = new List<IngameDefs.PlayerModSetting>();

        for (int i = 0; i < wrestleMod.Length; ++i)
        {
            tempModList.Add(
                new IngameDefs.PlayerModSetting(
                    IngameParam.GetWrestleParam(
                        wrestleMod[i]._modID),
                        wrestleMod[i]._lv));
        }

        tempModList.Sort(modParamSortFunc);

        return tempModList.ToArray();
    }

    /// <summary>
    /// パラメータをソートして返す
    /// </summary>
    /// <param name="shootingMod"></param>
    /// <returns></returns>
    IngameDefs.PlayerModSetting[] GetSortedShootingParam(SO_IngameSetting.ModSetting[] shootingMod)
    {
        List<IngameDefs.PlayerModSetting> tempModList = new List<IngameDefs.PlayerModSetting>();

        for (int i = 0; i < shootingMod.Length; ++i)
        {
            tempModList.Add(
                new IngameDefs.PlayerModSetting(
                    IngameParam.GetShootingParam(
                        shootingMod[i]._modID),
                        shootingMod[i]._lv));
        }

        tempModList.Sort(modParamSortFunc);

        return tempModList.ToArray();
    }

    /// <summary>
    /// パラメータをソートして返す
    /// </summary>
    /// <param name="defenceMod"></param>
    /// <returns></returns>
    IngameDefs.PlayerModSetting[] GetDefenceParam(SO_IngameSetting.ModSetting[] defenceMod)
    {
        // Keeps only mods whose shield parameters are flagged ForShield or FlickAvoidFlag, so
        // indexes into the result can differ from indexes into defenceMod.
        List<IngameDefs.PlayerModSetting> tempModList = new List<IngameDefs.PlayerModSetting>();

        for (int i = 0; i < defenceMod.Length; ++i)
        {
            //シールド
            if (IngameParam.GetShieldParam(defenceMod[i]._modID).ForShield || IngameParam.GetShieldParam(defenceMod[i]._modID).FlickAvoidFlag)
            {
                tempModList.Add(
                new IngameDefs.PlayerModSetting(
                    IngameParam.GetShieldParam(
                        defenceMod[i]._modID),
                        defenceMod[i]._lv));
            }
        }

        tempModList.Sort(modParamSortFunc);

        return tempModList.ToArray();
    }

    /// <summary>
    /// Works like GetDefenceParam but keeps only ForAura entries, taken from the separate mod list
    /// passed last to Prepare.
    /// </summary>
    IngameDefs.PlayerModSetting[] GetAuraParam(SO_IngameSetting.ModSetting[] cpu)
    {
        List<IngameDefs.PlayerModSetting> tempModList = new List<IngameDefs.PlayerModSetting>();

        for (int i = 0; i < cpu.Length; ++i)
        {
            //シールド
            if (IngameParam.GetShieldParam(cpu[i]._modID).ForAura)
            {
                tempModList.Add(
                new IngameDefs.PlayerModSetting(
                    IngameParam.GetShieldParam(
                        cpu[i]._modID),
                        cpu[i]._lv));
            }
        }

        tempModList.Sort(modParamSortFunc);

        return tempModList.ToArray();
    }


    /// <summary>
    /// Must run before OnStart and OnUpdate, because it fills the sorted move arrays and every AI
    /// setting the other methods read. Team 0 takes the player's AI settings and configured
    /// frequencies; any other team uses the passed attack level, move type, change type and
    /// frequencies.
    /// </summary>
    public void Prepare(int team,
                        SO_IngameSetting.ModSetting[] wrestleMod, SO_IngameSetting.ModSetting[] shootingMod,
                        int attackLv,
                        int moveType,
                        int psychicFrequency,
                        int changeType, int changeFrequency, SO_IngameSetting.ModSetting[] defenceMod,SO_IngameSetting.ModSetting[] Cpu)
    {
        wrestleParam = GetSortedWresleParam(wrestleMod);
        wrestleAttackTimer = 0f;

        shootingParam = GetSortedShootingParam(shootingMod);
        shootingAttackTimer = 0f;

        defenceParam = GetDefenceParam(defenceMod);
        auraParam = GetAuraParam(Cpu);
        

        foreach (var defence in defenceParam) {
            if (defence.DefenseParam.ForShield) {
                ShieldPossessionFlag = true;
            }
        }

        // auraParam is already filtered to ForAura, so every entry counts here: two aura mods
        // raise Player.AuraCount by two.
        foreach (var aura in auraParam)
        {
            if (aura.DefenseParam.ForAura)
            {
                AuraPossessionFlag = true;
                Player.AuraFlag = true;
                Player.AuraCount++;
            }
        }

        this.moveAISetting = IngameParam.MoveAISettings;
        psychicAISetting = IngameParam.PsychicAISettings;
        changeAISetting = IngameParam.ChangeAISettings;

        if (team == 0)
        {
            attackAISetting = IngameParam.GetPlayerAttackAISetting();
            moveAITypeSetting = IngameParam.GetPlayerMoveAISetting();
            changeAITypeSetting = IngameParam.GetPlayerChangeAISetting();

            // Frequencies are percentages, so a PlayerFrequency of 25 gives a 0.25 chance per
            // check.
            changeProbability = changeAISetting.PlayerFrequency * 0.01f;

            psychicProbability = psychicAISetting.PlayerFrequency * 0.01f;
        }
        else
        {
            //enemy
            attackAISetting = IngameParam.GetEnemyAttackAISetting(attackLv);
            moveAITypeSetting = IngameParam.GetEnemyMoveAISetting(moveType);
            changeAITypeSetting = IngameParam.GetEnemyChangeAISetting(changeType);

            changeProbability = changeFrequency * 0.01f;

            psychicAISetting = IngameParam.PsychicAISettings;
            psychicProbability = psychicFrequency * 0.01f;
        }

        // Starting both timers at the check interval delays the first psychic and change decisions
        // by that many seconds.
        psychicAIIntervalTimer = psychicAISetting.CheckInterval;
        changeAIIntervalTimer = changeAISetting.CheckInterval;
    }

    /// <summary>
    /// メンバー変更AIと同期をとる
    /// </summary>
    /// <param name="ai"></param>
    public void MemberChange(PlayerAI ai)
    {
        // Called when members swap. Attack timing restarts from first-attack delays, and
        // StateTimer 0 makes the next movement frame run Think. Member changes stay blocked for
        // AfterChangeDisableTime, while the psychic check waits its normal interval.
        ResetAttack();

        StateTimer = 0f;

        changeAIIntervalTimer = changeAISetting.AfterChangeDisableTime;
        psychicAIIntervalTimer = psychicAISetting.CheckInterval;
    }

    void MoveAI(){
        // Tutorial flags override the state machine. A forbid flag freezes movement, and a force
        // flag makes the player walk straight at the enemy every frame.
        if (IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidMove) )
            { return; }

        if (IngameTutorialManager.CheckActionFlag(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForceCloseEnemy))
            {
                CloseToEnemy();
            return;
        }

        FiniteStateMachine();
    }

    float StateTimer;
    bool AvoidingFlag = false;

    private void FiniteStateMachine()
    {
        // The timer counts down each frame, and once it is below zero Think picks a new state.
        // Setting StateTimer to 0 elsewhere therefore forces a new decision on the next frame.
        StateTimer -= Time.deltaTime;
        if (StateTimer < 0)
        {
            Think();
        }

        // The dodge check runs every frame before the state's own movement, so a dodge step and
        // the state step can both apply in one frame.
        FlickMoveAction();

        switch (StateMachine)
        {
            case AIFiniteStateMachine.CloseTo:
                CloseToEnemy();
                break;
            case AIFiniteStateMachine.GoAround:
                GoAroud();
                break;
            case AIFiniteStateMachine.Stay:
                break;
            case AIFiniteStateMachine.AwayFrom:
                MoveAwayFromEnemy();
                break;
            case AIFiniteStateMachine.Feint:
                Feint();
                break;
        }
    }
    /// <summary>
    /// Adds a settings delta to each state's weight. The sum can go negative here; WeightChange
    /// clips it afterwards.
    /// </summary>
    private void AddWeightChange(SO_AISetting.MoveAIWeightSetting weight)
    {
        WeightLotteryTable[(int)AIFiniteStateMachine.CloseTo] += weight.CloseTo;
        WeightLotteryTable[(int)AIFiniteStateMachine.GoAround] += weight.GoAround;
        WeightLotteryTable[(int)AIFiniteStateMachine.Stay] += weight.Stay;
        WeightLotteryTable[(int)AIFiniteStateMachine.Feint] += weight.Feint;
        WeightLotteryTable[(int)AIFiniteStateMachine.AwayFrom] += weight.AwayFrom;
    }
    /// <summary>
    /// Adjusts the base weights for HP, enemy readiness and own readiness. The two HP bands never
    /// overlap, and between 0.3 and 0.7 no HP delta is added.
    /// </summary>
    private void WeightChange()
    {
        //0.7
        if (Status.CurrentHPRate >= 0.7f)
        {
            AddWeightChange(moveAISetting.WeightChangeGreaterHP);
        }
        //0.3
        if (Status.CurrentHPRate <= 0.3f)
        {
            AddWeightChange(moveAISetting.WeightChangeLessHP);
        }

        bool attackFlag = false;

        //敵が攻撃可能
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
        // With no active enemy the enemy-readiness delta is skipped, but own readiness is still
        // applied.
        if (enemy)
        {
            // In the Wrestle or Gain state, readiness means any wrestle move off cooldown;
            // otherwise it means any shooting move off cooldown. A player with no moves of that
            // kind counts as not ready.
            if (IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Wrestle
                    || IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Gain)
            {
                for (int f = 0; f < enemy.AI.WrestleParam.Length; ++f)
                {
                    if (!enemy.Status.IsWrestleCooling(f))
                    {
                        attackFlag = true;
                        break;
                    }
                }
            }
            else
            {
                for (int f = 0; f < enemy.AI.ShootingParam.Length; ++f)
                {
                    if (!enemy.Status.IsShootingCooling(f))
                    {
                        attackFlag = true;
                        break;
                    }
                }
            }

            if (attackFlag)
            {
                AddWeightChange(moveAISetting.WeightChangeEnemyAttackPossible);
            }
            else
            {
                AddWeightChange(moveAISetting.WeightChangeEnemyAttackImpossible);
            }
        }

        //自分の攻撃可否
        attackFlag = false;
        if (IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Wrestle
                || IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Gain)
        {
            for (int f = 0; f < this.WrestleParam.Length; ++f)
            {
                if(!Status.IsWrestleCooling(f))
                {
                    attackFlag = true;
                    break;
                }
            }
        }
        else
        {
            for (int f = 0; f < this.ShootingParam.Length; ++f)
            {
                if (!Status.IsShootingCooling(f))
                {
                    attackFlag = true;
                    break;
                }
            }
        }
        //攻撃可能
        if (attackFlag)
        {
            AddWeightChange(moveAISetting.WeightChangeMyselfAttackPossible);
        }
        else
        {
            AddWeightChange(moveAISetting.WeightChangeMyselfAttackImpossible);
        }

        //クリップ処理
        for (int i = 0; i < WeightLotteryTable.Length; ++i)
        {
            if (WeightLotteryTable[i] < 0)
            {
                WeightLotteryTable[i] = 0;
            }
        }
    }


    private void Think()
    {
        // Weights restart from the move type's base values each time, so WeightChange deltas never
        // build up across decisions.
        WeightLotteryTable[(int)AIFiniteStateMachine.CloseTo] = moveAITypeSetting.Weight.CloseTo;
        WeightLotteryTable[(int)AIFiniteStateMachine.GoAround] = moveAITypeSetting.Weight.GoAround;
        WeightLotteryTable[(int)AIFiniteStateMachine.Stay] = moveAITypeSetting.Weight.Stay;
        WeightLotteryTable[(int)AIFiniteStateMachine.Feint] = moveAITypeSetting.Weight.Feint;
        WeightLotteryTable[(int)AIFiniteStateMachine.AwayFrom] = moveAITypeSetting.Weight.AwayFrom;
        if (moveAITypeSetting.WeightChange) {
            WeightChange();
        }

        //正規化
        float weightSum = WeightLotteryTable.Sum();
        if (weightSum > 0) {
            for (int i = 0; i < WeightLotteryTable.Length; i++) {
                WeightLotteryTable[i] /= weightSum;
            }
        }
        //重みを考慮に入れた抽選

        float LotterValue = UnityEngine.Random.value;

        weightSum = 0;
        for (int i = 0; i < WeightLotteryTable.Length; i++) {
            weightSum += WeightLotteryTable[i];
            if (LotterValue < weightSum) {
                // A new decision lasts between one and two seconds.
                StateTimer = 1.0f + UnityEngine.Random.value;
                StateMachine = (AIFiniteStateMachine)i;

                break;
            }
        }
        // Distance is measured between the two players' MoveTargetOffset values, the same space
        // the movement methods use, not between world positions.
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

        Vector3 OffsetFromEnemy = enemy.Move.MoveTargetOffset - Move.MoveTargetOffset;
        float sqDist2EnemyPos = OffsetFromEnemy.sqrMagnitude;

        //近づき、離れ抽選の場合は
        switch (StateMachine) {
            case AIFiniteStateMachine.CloseTo:
                if (sqDist2EnemyPos < 0.9f * 0.9f) {
                    StateMachine = AIFiniteStateMachine.Stay;
                }
                break;
            case AIFiniteStateMachine.AwayFrom:
                if (sqDist2EnemyPos > 1.9f * 1.9f) {
                    StateMachine = AIFiniteStateMachine.Stay;
                }
                break;
            case AIFiniteStateMachine.Feint:
                if (sqDist2EnemyPos < 0.9f * 0.9f) {
                    StateMachine = AIFiniteStateMachine.AwayFrom;
                }
                else if(sqDist2EnemyPos > 1.9f * 1.9f){
                    StateMachine = AIFiniteStateMachine.GoAround;
                }
                break;

        }

        StateChange = true;
    }


    //移動処理
    void CloseToEnemy(float _targetDist = 0.8f) {
        // Steps toward the enemy by 5.1 times CurrentMoveSpeed times deltaTime, and does nothing
        // once within _targetDist. Example: speed 1 at 50 frames per second moves 0.102 per frame.
        // The unrotated step goes to SetMove; the step rotated by the current route point's
        // RotNext goes to AddPos.
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

        Vector3 OffsetFromEnemy = enemy.Move.MoveTargetOffset - Move.MoveTargetOffset;
        float Dist2EnemyPos = OffsetFromEnemy.magnitude;
        if (Dist2EnemyPos > _targetDist) {
            OffsetFromEnemy /= Dist2EnemyPos;
            float rate = 5.1f * Status.CurrentMoveSpeed * Time.deltaTime;
            OffsetFromEnemy *= rate;

            //Z軸上の移動量を保存
            Move.SetMove(OffsetFromEnemy);
            //ルートの角度を参照して移動ベクトルを回転させ移動量を加算
            OffsetFromEnemy = IngameStageManager.RoutePointList[Move.ArrivedPoint].RotNext * OffsetFromEnemy;
            Move.AddPos(OffsetFromEnemy);
        }
    }
    void MoveAwayFromEnemy() {
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

        Vector3 enemyOffset = Move.MoveTargetOffset - enemy.Move.MoveTargetOffset;
        float Dist2EnemyPos = enemyOffset.magnitude;

        // Retreats only while within 1.75. Beyond that, StateTimer is zeroed so Think picks a new
        // state next frame.
        if (Dist2EnemyPos < 1.75f)
        {
            enemyOffset /= Dist2EnemyPos;

            float rate = 5.1f * Status.CurrentMoveSpeed * Time.deltaTime;

            // Near either x edge, when both players are past the same edge, the direction is
            // replaced by a unit step back toward the middle. Example: self x 1.4 and enemy x 1.3
            // gives Vector3.left.
            if (Move.MoveTargetOffset.x > 1.28f) { 
                if (enemy.Move.MoveTargetOffset.x > 1.28f) {
                    enemyOffset = Vector3.left;
                }
            } else if (Move.MoveTargetOffset.x < -1.53f) {
                if (enemy.Move.MoveTargetOffset.x < -1.53f) {
                    enemyOffset = Vector3.right;
                }
            }
            enemyOffset *= rate;


            //Z軸上の移動量を保存
            Move.SetMove(enemyOffset);
            //ルートの角度を参照して移動ベクトルを回転させ移動量を加算
            enemyOffset = IngameStageManager.RoutePointList[Move.ArrivedPoint].RotNext * enemyOffset;
            //座標を作って

            if (Move.MoveTargetOffset.x < 1.33f) {
                if (Move.MoveTargetOffset.x > -1.58f) {
                    Move.AddPos(enemyOffset);
                }
            }
        }
        else
        {
            StateTimer = 0;
        }
    }

    //敵の周りを回る
    Vector3 GoAroundTarget { get; set; }
    /// <summary>
    /// On the first frame after Think, chooses an orbit point. The enemy-to-self offset is scaled
    /// by 0.9 to 1.1 and rotated about Z by +90 or -90 degrees, each with up to 30 degrees of
    /// jitter either way, and the candidate nearer the fixed pivot is kept. Example: self (1,0),
    /// enemy (0,0), scale 1 and no jitter give (0,1) and (0,-1); (0,1) is nearer the pivot and is
    /// chosen.
    /// </summary>
    void GoAroud() {
        if (StateChange) {
            ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

            Vector3 dirVec = (Move.MoveTargetOffset - enemy.Move.MoveTargetOffset) * (NearThreshold + UnityEngine.Random.value * .2f);

            Vector3 roundTargetVec = Quaternion.Euler(0, 0, 90 + (UnityEngine.Random.value - 0.5f) * 60) * dirVec + enemy.Move.MoveTargetOffset;
            Vector3 revTargetVec = Quaternion.Euler(0, 0, -90 + (UnityEngine.Random.value - 0.5f) * 60) * dirVec + enemy.Move.MoveTargetOffset;
            Vector3 pivotPos = new Vector3(-.125f, .445f);

            if ((roundTargetVec - pivotPos).sqrMagnitude < (revTargetVec - pivotPos).sqrMagnitude) {
                GoAroundTarget = roundTargetVec;
            } else {
                GoAroundTarget = revTargetVec;
            }

            StateChange = false;
        }

        // Moves one step toward the stored target each frame. When the remaining distance is no
        // more than one step, StateTimer is zeroed so the next frame runs Think.
        Vector3 OffsetFromTargetPos = GoAroundTarget - Move.MoveTargetOffset;
        float Dist2TargetPos = OffsetFromTargetPos.magnitude;

        OffsetFromTargetPos /= Dist2TargetPos;
        float rate = 5.1f * Status.CurrentMoveSpeed * Time.deltaTime;
        OffsetFromTargetPos *= rate;

        //Z軸上の移動量を保存
        Move.SetMove(OffsetFromTargetPos);
        //ルートの角度を参照して移動ベクトルを回転させ移動量を加算
        OffsetFromTargetPos = IngameStageManager.RoutePointList[Move.ArrivedPoint].RotNext * OffsetFromTargetPos;
        Move.AddPos(OffsetFromTargetPos);

        if (Dist2TargetPos <= rate) {
            StateTimer = 0;
        }
    }

    /// <summary>
    /// Unlike the other movement methods, this measures world-space distance between transforms.
    /// The player counts as close when within 0.9 or within the far range of any wrestle move. In
    /// that case it retreats and is held in AwayFrom for one second; otherwise it approaches.
    /// </summary>
    void Feint() {
        bool closeFlag = false;

        //発生か攻撃
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

        float dist = 0f;
        dist = Vector3.Distance(Player.transform.position, enemy.transform.position);

        //遠い
        for (int i = 0; i < wrestleParam.Length; ++i)
        {
            if (dist < wrestleParam[i].WrestleParam.UseDistanceFar)
            {
                closeFlag = true;
            }
        }
       

        //近すぎ
        if (closeFlag || dist < NearThreshold)
        {
            //離れる
            MoveAwayFromEnemy();
            StateMachine = AIFiniteStateMachine.AwayFrom;
            StateTimer = 1;
        }
        else{
            CloseToEnemy();
        }
    }

    /// <summary>
    /// 攻撃時返し設定
    /// </summary>
    public void HitWrestleAttack()
    {
        // After a landed hit, both attack kinds switch to the shorter SecondAttackTime delay;
        // AttackAI and StartAttack later drop back to first-attack timing.
        wrestleTargetTime = CalcAttackTargetTime(false);
        shootingTargetTime = CalcAttackTargetTime(false);
        isWrestleSecondAttack = true;
        isShootingSecondAttack = true;
    }

    /// <summary>
    /// 攻撃リセット
    /// </summary>
    public void ResetAttack()
    {
        wrestleTargetTime = CalcAttackTargetTime(true);
        shootingTargetTime = CalcAttackTargetTime(true);
        isWrestleSecondAttack = false;
        isShootingSecondAttack = false;
        wrestleAttackTimer = 0f;
        shootingAttackTimer = 0f;
    }

    /// <summary>
    /// 攻撃可能時間計算
    /// </summary>
    /// <param name="first"></param>
    /// <returns></returns>
    private float CalcAttackTargetTime(bool first)
    {
        // Averaging two uniform draws gives a value in 0..1 that clusters around 0.5. Example:
        // FirstAttackTime 1, RandomTime 2 and draws of 0.2 and 0.6 give rnd 0.4 and a delay of 1.8
        // seconds.
        float rnd = (UnityEngine.Random.value + UnityEngine.Random.value) * 0.5f;

        if (first)
        {
            return attackAISetting.FirstAttackTime + attackAISetting.RandomTime * rnd;
        }
        else
        {
            return attackAISetting.SecondAttackTime + attackAISetting.RandomTime * rnd;
        }
    }


    void AttackAI()
    {
        // Runs once. Each aura entry is started while Player.AuraFlag is set, with its index in
        // auraParam passed as the action index.
        if (AuraFlag)
        {
            for (int i = 0; i < auraParam.Length; ++i)
            {
                if (Player.AuraFlag)
                {
                    if (auraParam[i].DefenseParam.ForAura)
                    {
                        IngameDefs.PlayerModSetting param = auraParam[i];
                        StartAttack(i, param);
                    }
                }
            }
            AuraFlag = false;
        }

        // Walks defence entries in sorted order, and each visited entry with FlickAvoidFlag turns
        // on avoidance. The first shield entry meeting a condition is started and the method
        // returns, so no wrestle or shooting attack is tried that frame. The conditions are
        // checked in order: shield not yet prepared, open interval passed, open duration passed,
        // shield already invoked.
        for (int i = 0; i < defenceParam.Length; ++i)
        {
            if(defenceParam[i].DefenseParam.FlickAvoidFlag)
            {
                Player.Status.AvoidanceFlag = true;
            }

            if (!Player.ShieldInvocationPreparation) {
                if (ShieldPossessionFlag && defenceParam[i].DefenseParam.ForShield) {
                    IngameDefs.PlayerModSetting param = defenceParam[i];
                    StartAttack(i, param);
                    return;
                }
            }

            //シールドを呼ぶ間隔
            if (Player.ShieldInvocationCoolTime < shieldOpenTime)
            {
                if (defenceParam[i].DefenseParam.ForShield)
                {
                    shieldOpenTime = 0;
                    IngameDefs.PlayerModSetting param = defenceParam[i];
                    StartAttack(i, param);
                    return; 
                }
            }

            //シールドを閉じる
            if (Player.ShieldInvocationTime < shieldCloseTime) {
                if (defenceParam[i].DefenseParam.ForShield) {
                    shieldCloseTime = 0;
                    IngameDefs.PlayerModSetting param = defenceParam[i];
                    StartAttack(i, param);
                    return;
                }
            }
            if (Player.ShieldInvocation) {
                if (defenceParam[i].DefenseParam.ForShield) {
                    IngameDefs.PlayerModSetting param = defenceParam[i];
                    StartAttack(i, param);
                    return;
                }
            }
        }

        //攻撃使ってはいけない？
        if (IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidAttack)
            || IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidAttackTimer_08))
        {
            return;
        }

        //既に攻撃している
        if (this.Player.Attacker.IsAttacking)
        {
            return;
        }

        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
        if (enemy == null || !enemy.Status.IsAlive)
        {
            return;
        }

        // Range checks compare this squared distance between local positions with each move's
        // squared limits.
        Vector3 offset = enemy.transform.localPosition - this.transform.localPosition;
        float distSq = offset.sqrMagnitude;


        bool flag = false;

        //格闘
        for (int i = 0; i < wrestleParam.Length; ++i)
        {
            if (Status.IsWrestleCooling(i))
            {
                continue;
            }

            IngameDefs.PlayerModSetting param = wrestleParam[i];

            //範囲チェック
            if (CheckArea(enemy, param.BaseParam, distSq))
            {
                wrestleAttackTimer += Time.deltaTime;

                flag = true;

                //攻撃
                if (wrestleTargetTime <= wrestleAttackTimer)
                {
                    StartAttack(i, param);
                    return;
                }

                break;
            }

        }

        // With no wrestle move in range, first-attack mode restarts the wait from zero.
        // Second-attack mode keeps the built-up time; if that time already reached the target, it
        // reverts to a freshly rolled first-attack delay.
        if (!flag)
        {
            if (isWrestleSecondAttack)
            {
                //中断で再開
                if (wrestleTargetTime <= wrestleAttackTimer)
                {
                    wrestleTargetTime = CalcAttackTargetTime(true);
                    isWrestleSecondAttack = false;
                    wrestleAttackTimer = 0f;
                }
            }
            else
            {
                wrestleAttackTimer = 0f;
            }
        }

        //射撃使ってはいけない？
        if (IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidShooting))
        {
            return;
        }

        flag = false;

        //射撃
        for (int i = 0; i < shootingParam.Length; ++i)
        {
            if (Status.IsShootingCooling(i))
            {
                continue;
            }

            //ファンネルの場合は発射中はスキップ
            {
                SO_ActionParamShooting param = shootingParam[i].BaseParam as SO_ActionParamShooting;
                if (param != null 
                    && param.Fannel)
                {
                    if (this.Player.Attacker.IsAttackingFannel)
                    {
                        continue;
                    }
                }
            }


            IngameDefs.PlayerModSetting param2 = shootingParam[i];

            //範囲チェック
            if (CheckArea(enemy, param2.BaseParam, distSq))
            {
                shootingAttackTimer += Time.deltaTime;

                flag = true;

                //攻撃
                if (shootingTargetTime <= shootingAttackTimer)
                {
                    StartAttack(i, param2);
                    return;
                }

                break;
            }

        }

        // Leaving range always restarts the shooting wait, and a pending second attack falls back
        // to a new first-attack delay.
        if (!flag)
        {
            if (isShootingSecondAttack)
            {
                //中断で再開
                shootingTargetTime = CalcAttackTargetTime(true);
                isShootingSecondAttack = false;
            }
            shootingAttackTimer = 0f;
        }
    }

    /// <summary>
    /// A wrestle limit applies only when it is above 0, while a shooting limit also applies at
    /// exactly 0. Returns false outside the allowed band and for any other action kind.
    /// </summary>
    private bool CheckArea(ActorPlayer enemy, SO_ActionParamBase baseParam, float distSq)
    {
        if (baseParam.ActionKind == IngameDefs.ActionKind.Wrestle)
        {
            SO_ActionParamWrestle param = baseParam as SO_ActionParamWrestle;
            //近すぎる
            if (param.UseDistanceNear > 0)
            {
                if (distSq < param.UseDistanceNearSq)
                {
                    return false;
                }
            }
            //遠すぎる
            if (param.UseDistanceFar > 0)
            {
                if (distSq > param.UseDistanceFarSq)
                {
                    return false;
                }
            }

            return true;
        }
        else if (baseParam.ActionKind == IngameDefs.ActionKind.Shooting)
        {
            SO_ActionParamShooting param = baseParam as SO_ActionParamShooting;
            //近すぎる
            if (param.UseDistanceNear >= 0)
            {
                if (distSq < param.UseDistanceNearSq)
                {
                    return false;
                }
            }
            //遠すぎる
            if (param.UseDistanceFar >= 0)
            {
                if (distSq > param.UseDistanceFarSq)
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Every attack, shield or aura start restarts both attack timers with new first-attack delays,
    /// so the other attack kind has to build its wait again from zero.
    /// </summary>
    private void StartAttack(int index, IngameDefs.PlayerModSetting param)
    {
        wrestleAttackTimer = 0f;
        shootingAttackTimer = 0f;
        wrestleTargetTime = CalcAttackTargetTime(true);
        shootingTargetTime = CalcAttackTargetTime(true);
        isWrestleSecondAttack = false;
        isShootingSecondAttack = false;

        PlayerAttacker.RequestInfo req = new PlayerAttacker.RequestInfo();
        req.actionParam = param.BaseParam;
        req.actionIndex = index;
        req.currentLv = param.currentLv;
        req.playerModSetting = param;
        Player.Attacker.StartAction(req);
    }
    /// <summary>
    /// Same reset as StartAttack, but the request goes to StartActionFannel with isNoRun passed
    /// through. It is public, so callers outside this class get the same timer resets.
    /// </summary>
    public void StartFannelAttack(int index, IngameDefs.PlayerModSetting param, bool isNoRun = true)
    {
        wrestleAttackTimer = 0f;
        shootingAttackTimer = 0f;
        wrestleTargetTime = CalcAttackTargetTime(true);
        shootingTargetTime = CalcAttackTargetTime(true);
        isWrestleSecondAttack = false;
        isShootingSecondAttack = false;

        PlayerAttacker.RequestInfo req = new PlayerAttacker.RequestInfo();
        req.actionParam = param.BaseParam;
        req.actionIndex = index;
        req.currentLv = param.currentLv;
        req.playerModSetting = param;
        Player.Attacker.StartActionFannel(req,isNoRun);
    }

    /// <summary>
    /// When the AI is idling in Stay, a hit has a 35% chance to force a one-second reaction:
    /// AwayFrom after a wrestle hit, CloseTo after a shooting hit. Other states and other bullet
    /// types are left alone.
    /// </summary>
    public void OnDamaged(BulletManager.BulletType _bulletType) {
        switch (_bulletType) {
            case BulletManager.BulletType.Wrestle:
                if (StateMachine == AIFiniteStateMachine.Stay) {
                    if (UnityEngine.Random.value < 0.35f) {
                        StateTimer = 1.0f;
                        StateMachine = AIFiniteStateMachine.AwayFrom;
                    }
                }
                break;
            case BulletManager.BulletType.Shooting:
                if (StateMachine == AIFiniteStateMachine.Stay) {
                    if (UnityEngine.Random.value < 0.35f) {
                        StateTimer = 1.0f;
                        StateMachine = AIFiniteStateMachine.CloseTo;
                    }
                }
                break;
        }                

    }

    /// <summary>
    /// 直接アクションのidを渡して発生させる
    /// </summary>
    /// <param name="id"></param>
    public void StartActionDirect(int id, bool _cancelPreviousAttack = false)
    {
        SO_ActionParamBase actionParam = null;

        // IDs below this value are looked up as wrestle first, others as shooting first. Either
        // way, the other kind is tried when the first lookup returns null.
        if (id < 20000000)
        {
            actionParam = IngameParam.GetActionParam(IngameDefs.ActionKind.Wrestle, id);

            if (actionParam == null)
            {
                actionParam = IngameParam.GetActionParam(IngameDefs.ActionKind.Shooting, id);
            }
        }
        else
        {
            actionParam = IngameParam.GetActionParam(IngameDefs.ActionKind.Shooting, id);

            if (actionParam == null)
            {
                actionParam = IngameParam.GetActionParam(IngameDefs.ActionKind.Wrestle, id);
            }
        }

        if (actionParam == null)
        {
            Debug.LogWarning("直接発生させる攻撃が見つかりませんでした:" + id);
            return;
        }

        PlayerAttacker.RequestInfo req = new PlayerAttacker.RequestInfo();
        req.actionParam = actionParam;
        // Unlike StartAttack, no sorted-list index, level or mod setting is attached; the index is
        // -1.
        req.actionIndex = -1;

        Player.Attacker.StartAction(req,_cancelPreviousAttack);
    }

    public bool HaveShootingAttack()
    {
        // Reads shootingParam, so it is valid only after Prepare.
        return (shootingParam.Length > 0);
    }

    //超能力使用
    void UsePsychic()
    {
        // Sends a request through the game controller; PsychicAI skips its checks while a
        // reservation is pending.
        IngameSingletonBase<inGameController>.Instance.UsePsychicReq(Player.MyTeam.TeamIndex, Player.MyIndex);
    }

    /// <summary>
    /// 超能力AI
    /// </summary>
    /// <returns></returns>
    bool PsychicAI()
    {
        ActorPlayer enemy;

        // The interval timer only counts down on frames where nothing else is checked. It is reset
        // only after every gate passes, so a blocked attempt is retried on the next frame.
        if (this.psychicProbability <= 0f)
        {
            return false;
        }

        if (psychicAIIntervalTimer > 0f)
        {
            psychicAIIntervalTimer -= Time.deltaTime;
            return false;
        }

        //予約してある
        if (IngameSingletonBase<inGameController>.Instance.ReservedPsychic)
        {
            return false;
        }

        //超能力使ってはいけない？
        if (IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidPsychic))
        {
            return false;
        }

        //超開始禁止時間
        if (IngameSingletonBase<inGameController>.Instance.GameTimerFromStart < psychicAISetting.StartDisableTime)
        {
            return false;
        }

        //超能力が使用不可
        if (!this.Player.Psychic.CanUse
           || Player.Attacker.IsAttacking
           || !Player.Psychic.CheckAliveTarget())
        {
            return false;
        }

        //次回チェック設定
        psychicAIIntervalTimer = psychicAISetting.CheckInterval;

        // Only the first effect of the psychic decides when it is used. Each case adds its own
        // precondition and then rolls psychicProbability; a failed roll still waits a full
        // CheckInterval.
        SO_PsychicParam.PsychicEffectSetting effect = Player.Psychic.PsychicParam.EffectSettings[0];
        switch (effect.Type)
        {
            case IngameDefs.PsychicType.DamageHP:
                enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

                if (enemy.Status.IsAlive)
                {
                    if (UnityEngine.Random.value <= psychicProbability)
                    {
                        UsePsychic();
                        return true;
                    }
                }
                break;
            case IngameDefs.PsychicType.HealHP:
            case IngameDefs.PsychicType.HealHPRate:
                if (effect.Target == IngameDefs.PsychicTarget.Self)
                {
                    // A self heal of these types waits for 50% HP or less, while HealHPCount waits
                    // only for 75%.
                    if (Status.CurrentHPRate <= 0.5f)
                    {
                        if (UnityEngine.Random.value <= psychicProbability)
                        {
                            UsePsychic();
                            return true;
                        }
                    }
                }
                else if (effect.Target == IngameDefs.PsychicTarget.MyTeam)
                {
                    // Averages the current HP rate over living teammates, this player included.
                    // Example: rates of 0.5 and 0.9 average 0.7, which is at or below 0.75, so the
                    // roll happens.
                    List<ActorPlayer> memberList = Player.MyTeam.GetMemberList();
                    float hpRate = 0f;
                    float count = 0f;
                    for (int i = 0; i < memberList.Count; ++i)
                    {
                        if (memberList[i].Status.IsAlive)
                        {
                            hpRate += memberList[i].Status.CurrentHPRate;
                            count += 1f;
                        }
                    }
                    hpRate /= count;
                    if (hpRate <= 0.75f)
                    {
                        if (UnityEngine.Random.value <= psychicProbability)
                        {
                            UsePsychic();
                            return true;
                        }
                    }
                }
                break;
            case IngameDefs.PsychicType.HealHPCount:
                if (effect.Target == IngameDefs.PsychicTarget.Self)
                {
                    if (Player.Status.CurrentHPRate <= 0.75f)
                    {
                        if (UnityEngine.Random.value <= psychicProbability)
                        {
                            UsePsychic();
                            return true;
                        }
                    }
                }
                else if (effect.Target == IngameDefs.PsychicTarget.MyTeam)
                {
                    List<ActorPlayer> memberList = Player.MyTeam.GetMemberList();
                    float hpRate = 0f;
                    float count = 0f;
                    for (int i = 0; i < memberList.Count; ++i)
                    {
                        if (memberList[i].Status.IsAlive)
                        {
                            hpRate += memberList[i].Status.CurrentHPRate;
                            count += 1f;
                        }
                    }
                    hpRate /= count;
                    if (hpRate <= 0.75f)
                    {
                        if (UnityEngine.Random.value <= psychicProbability)
                        {
                            UsePsychic();
                            return true;
                        }
                    }
                }
                break;
            case IngameDefs.PsychicType.ReinforceWrestle:
            case IngameDefs.PsychicType.ReinforceShooting:
            case IngameDefs.PsychicType.ReinforceDefense:
            case IngameDefs.PsychicType.ReinforceMovingSpeed:
            case IngameDefs.PsychicType.ReinforceDodge:
            case IngameDefs.PsychicType.ReinforceBarrier:
            case IngameDefs.PsychicType.ReinforceCounter:
            case IngameDefs.PsychicType.ReinforceAbility:
            case IngameDefs.PsychicType.ReinforceAll:
            case IngameDefs.PsychicType.CancelBuff:
                enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

                // Buff and cancel-buff effects depend only on the probability roll.
                if (UnityEngine.Random.value <= psychicProbability)
                {
                    UsePsychic();
                    return true;
                }

                break;
            case IngameDefs.PsychicType.WeakenWrestle:
            case IngameDefs.PsychicType.WeakenShooting:
            case IngameDefs.PsychicType.WeakenDefense:
            case IngameDefs.PsychicType.WeakenMovingSpeed:
            case IngameDefs.PsychicType.WeakenDodge:
            case IngameDefs.PsychicType.WeakenBarrier:
            case IngameDefs.PsychicType.WeakenCounter:
            case IngameDefs.PsychicType.WeakenAbility:
            case IngameDefs.PsychicType.WeakenAll:
            case IngameDefs.PsychicType.CancelDebuff:
                enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
                // Debuff effects also require the enemy to be alive.
                if (enemy.Status.IsAlive)
                {
                    if (UnityEngine.Random.value <= psychicProbability)
                    {
                        UsePsychic();
                        return true;
                    }
                }
                break;
            case IngameDefs.PsychicType.ForbidAttack:
            case IngameDefs.PsychicType.ForbidChange:
            case IngameDefs.PsychicType.ForbidAbility:
            case IngameDefs.PsychicType.ForbidDodge:
            case IngameDefs.PsychicType.ForbidBarrier:
            case IngameDefs.PsychicType.ForbidCounter:
                enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
                if (UnityEngine.Random.value <= psychicProbability)
                {
                    UsePsychic();
                    return true;
                }
                break;
            case IngameDefs.PsychicType.ResistHeat:
            case IngameDefs.PsychicType.ResistPulse:
            case IngameDefs.PsychicType.ResistBlow:
                // Resistance is used only when the enemy's attribute matches the resisted one.
                Defs.Attribute attr = Defs.Attribute.Heat;
                if (effect.Type == IngameDefs.PsychicType.ResistPulse)
                {
                    attr = Defs.Attribute.Pulse;
                }
                else if (effect.Type == IngameDefs.PsychicType.ResistBlow)
                {
                    attr = Defs.Attribute.Blow;
                }

                enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

                if (enemy.Status.Attribute == attr)
                {
                    if (UnityEngine.Random.value <= psychicProbability)
                    {
                        UsePsychic();
                        return true;
                    }
                }
                break;
            case IngameDefs.PsychicType.ReduceWrestleCoolTime:
            case IngameDefs.PsychicType.ReduceShootingCoolTime:
            case IngameDefs.PsychicType.ReduceDefenseCoolTime:
                // Cool-time reductions and invincibility depend only on the roll.
                if (UnityEngine.Random.value <= psychicProbability)
                {
                    UsePsychic();
                    return true;
                }
                break;
            case IngameDefs.PsychicType.Invincible:
                if (UnityEngine.Random.value <= psychicProbability)
                {
                    UsePsychic();
                    return true;
                }
                break;
            default:
                Debug.LogError("超能力AIの判定漏れ！");
                break;
        }
        return false;
    }

    /// <summary>
    /// メンバー変更AI
    /// </summary>
    /// <returns></returns>
    bool ChangeAI()
    {
        //AI無い
        if (!this.changeAITypeSetting.UseChange)
        {
            return false;
        }

        //インターバル中
        if(changeAIIntervalTimer > 0f)
        {
            changeAIIntervalTimer -= Time.deltaTime;
            return false;
        }

        //入れ替え使ってはいけない？
        if (IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidChange))
        {
            return false;
        }

        //状態異常で不可
        if (this.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidMemberChange))
        {
            return false;
        }

        //まだ無理
        if (!Player.MyTeam.IsChangeEnable)
        {
            return false;
        }

        //攻撃中だから無理
        if (Player.Attacker.IsAttacking)
        {
            return false;
        }

        // Before this point the gates follow the pattern in PsychicAI: the interval counts down
        // first, and it is reset only once the tutorial, ailment, team, attack and enemy checks
        // all pass.
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
        if(enemy == null || !enemy.Status.IsAlive)
        {
            return false;
        }

        //次回チェック設定
        changeAIIntervalTimer = changeAISetting.CheckInterval;

        //チェック項目
        int next = -1;
        // Conditions are tried in the configured priority order, and the first one that returns a
        // member index ends the search. A failed probability roll also ends it, so lower
        // priorities wait for the next interval. The index is a position in ActorManager's member
        // list for this team.
        for (int i = 0; i < changeAITypeSetting.ChangePriority.Length; ++i)
        {
            switch (changeAITypeSetting.ChangePriority[i])
            {
                case SO_AISetting.ChangeAICondition.Attribute1: next = CheckAttribute1(enemy); break; 
                case SO_AISetting.ChangeAICondition.Attribute2: next = CheckAttribute2(enemy); break; 
                case SO_AISetting.ChangeAICondition.Attribute3: next = CheckAttribute3(enemy); break; 
                case SO_AISetting.ChangeAICondition.Combo1: next = CheckCombo1(); break; 
                case SO_AISetting.ChangeAICondition.Combo2: next = CheckCombo2(); break; 
                case SO_AISetting.ChangeAICondition.Psychic1: next = CheckPsychic1(); break; 
                case SO_AISetting.ChangeAICondition.Psychic2:  next = CheckPsychic2(); break; 
                case SO_AISetting.ChangeAICondition.Leader: next = CheckLeader(); break;
            }

            //見つかった
            if (next != -1)
            {
                if (changeProbability > UnityEngine.Random.value)
                {
                    IngameSingletonBase<inGameController>.Instance.ChangePlayerReq(Player.MyTeam.TeamIndex, next);
                    return true;
                }

                break;
            }
        }

        return false;
    }

    /// <summary>
    /// 優位属性持ちを適当な属性
    /// </summary>
    /// <param name="enemy"></param>
    /// <returns></returns>
    private int CheckAttribute1(ActorPlayer enemy)
    {
        // Triggers only when this player is at a disadvantage against the enemy, and looks for a
        // living teammate with the advantage. Members are scanned from the last index down, so
        // later members are preferred.
        IngameDefs.AttributeCompatibility attr = IngameDefs.CheckAttributeCompatibility(Player.Status.Attribute, enemy.Status.Attribute);

        //[属性相性]マイナス持ってない
        if(attr!= IngameDefs.AttributeCompatibility.Disadvantage)
        {
            return -1;
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }
            if (!member.Status.IsAlive)
            {
                continue;
            }

            //[属性相性] 
            if (IngameDefs.CheckAttributeCompatibility(member.Status.Attribute, enemy.Status.Attribute) == IngameDefs.AttributeCompatibility.Advantage)
            {
                return j;
            }
        }
        return -1;
    }
    /// <summary>
    /// onaji属性持ち
    /// </summary>
    /// <param name="enemy"></param>
    /// <returns></returns>
    private int CheckAttribute2(ActorPlayer enemy)
    {
        // Triggers when this player's matchup is Normal, and looks for a living teammate with the
        // advantage, scanning from the last index down.
        IngameDefs.AttributeCompatibility attr = IngameDefs.CheckAttributeCompatibility(Player.Status.Attribute, enemy.Status.Attribute);

        //[属性相性]通常
        if (attr != IngameDefs.AttributeCompatibility.Normal)
        {
            return -1;
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }

            if (!member.Status.IsAlive)
            {
                continue;
            }

            //[属性相性] 
            if (IngameDefs.CheckAttributeCompatibility(member.Status.Attribute, enemy.Status.Attribute) == IngameDefs.AttributeCompatibility.Advantage)
            {
                return j;
            }

        }
        return -1;
        }

    /// <summary>
    /// 劣位属性持ち
    /// </summary>
    /// <param name="enemy"></param>
    /// <returns></returns>
    private int CheckAttribute3(ActorPlayer enemy)
    {
        // Triggers on the same disadvantage as CheckAttribute1 but accepts a teammate with a
        // Normal matchup. Placed after CheckAttribute1 in the priority list, it picks a neutral
        // teammate when no advantaged one exists.
        IngameDefs.AttributeCompatibility attr = IngameDefs.CheckAttributeCompatibility(Player.Status.Attribute, enemy.Status.Attribute);

        //[属性相性]プラス持ってない
        if (attr != IngameDefs.AttributeCompatibility.Disadvantage)
        {
            return -1;
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }

            if (!member.Status.IsAlive)
            {
                continue;
            }

            //[属性相性] 
            if (IngameDefs.CheckAttributeCompatibility(member.Status.Attribute, enemy.Status.Attribute) == IngameDefs.AttributeCompatibility.Normal)
            {
                return j;
            }
        }
        return -1;
    }

    /// <summary>
    /// Skipped in the Win and Lose states. Proceeds only when all of this player's wrestle moves
    /// are cooling, which includes having none, and returns the last living teammate with any
    /// wrestle move ready.
    /// </summary>
    private int CheckCombo1()
    {
        //格闘のみ
        if (IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Win
                || IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Lose)
        {
            return -1;
        }

        for (int i = 0; i < WrestleParam.Length; ++i)
        {
            //使える
            if (!Status.IsWrestleCooling(i))
            {
                return -1;
            }
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }
            if (!member.Status.IsAlive)
            {
                continue;
            }
            for (int i = 0; i < member.AI.WrestleParam.Length; ++i)
            {
                //使える
                if (!member.Status.IsWrestleCooling(i))
                {
                    return j;
                }
            }

        }
        return -1;
    }
    /// <summary>
    /// Skipped in the Wrestle state; otherwise it applies the CheckCombo1 rule to shooting moves.
    /// </summary>
    private int CheckCombo2()
    {
        //やり取り中
        if (IngameSingletonBase<inGameController>.Instance.IngameState == IngameDefs.GameState.Wrestle)
        {
            return -1;
        }

        for (int i = 0; i < ShootingParam.Length; ++i)
        {
            //使える
            if (!Status.IsShootingCooling(i))
            {
                return -1;
            }
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }
            if (!member.Status.IsAlive)
            {
                continue;
            }
            for (int i = 0; i < member.AI.ShootingParam.Length; ++i)
            {
                //使える
                if (!member.Status.IsShootingCooling(i))
                {
                    return j;
                }
            }

        }
        return -1;
    }
    /// <summary>
    /// When this player's psychic is unavailable, returns the last living teammate whose psychic
    /// can be used.
    /// </summary>
    private int CheckPsychic1()
    {
        if (Player.Psychic.CanUse)
        {
            return -1;
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }
            if (member.Status.IsAlive)
            {
                //使える
                if (member.Psychic.CanUse)
                {
                    return j;
                }
            }
        }
        return -1;
    }
    private int CheckPsychic2()
    {
        // Applies at 50% HP or less. A usable heal of this player's own blocks the change;
        // otherwise it returns the last living teammate with a usable heal that targets the team.
        if (Player.Status.CurrentHPRate > 0.5f)
        {
            return -1;
        }

        if (Player.Psychic.CanUse)
        {
            SO_PsychicParam param = Player.Psychic.PsychicParam;
            for (int k = 0; k < param.EffectSettings.Length; ++k)
            {
                SO_PsychicParam.PsychicEffectSetting effect = param.EffectSettings[k];
                if (effect.Type == IngameDefs.PsychicType.HealHP || effect.Type == IngameDefs.PsychicType.HealHPRate || effect.Type == IngameDefs.PsychicType.HealHPCount)
                {
                    return -1;
                }
            }
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }
            if (!member.Status.IsAlive)
            {
                continue;
            }
            //使える
            if (member.Psychic.CanUse)
            {
                SO_PsychicParam param = member.Psychic.PsychicParam;
                for (int k = 0; k < param.EffectSettings.Length; ++k)
                {
                    SO_PsychicParam.PsychicEffectSetting effect = param.EffectSettings[k];
                    if (effect.Type == IngameDefs.PsychicType.HealHP || effect.Type == IngameDefs.PsychicType.HealHPRate || effect.Type == IngameDefs.PsychicType.HealHPCount)
                    {
                        if (effect.Target == IngameDefs.PsychicTarget.MyTeam)
                        {
                            return j;
                        }
                    }
                }
            }
        }
        return -1;
    }
    private int CheckLeader()
    {
        // Only the member at index 0, and only after the team's RunTimer reaches LeaderChangeTime,
        // hands over to the last living teammate.
        if (Player.MyIndex != 0)
        {
            return -1;
        }

        if (Player.MyTeam.RunTimer < changeAISetting.LeaderChangeTime)
        {
            return -1;
        }

        List<ActorPlayer> memberList = IngameSingletonBase<ActorManager>.Instance.GetMemberList(Player.MyTeam.TeamIndex);
        for (int j = memberList.Count - 1; j >= 0; --j)
        {
            ActorPlayer member = memberList[j];
            if (member.MyIndex == Player.MyIndex)
            {
                continue;
            }
            if (member.Status.IsAlive)
            {
                return j;
            }
        }
        return -1;
    }
    /// <summary>
    /// Runs once per enemy attack: AvoidingFlag is set on the first frame the enemy is attacking
    /// and cleared when it stops. The int form of Random.Range excludes 101, so the draw is 0..100,
    /// and the dodge goes ahead when the draw is at or below AvoidanceProbability; 30 gives 31
    /// chances in 101.
    /// </summary>
    private void FlickMoveAction() {
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);

        if (!enemy.IsAttackingFlag) {
            AvoidingFlag = false;
            return;
        }
        if (AvoidingFlag)
        {
            return;
        }

        int random = UnityEngine.Random.Range(0 , 101);

        AvoidingFlag = true;
        if (random > Status.AvoidanceProbability)
        {
            return;
        }
        Vector3 enemyOffset = Move.MoveTargetOffset - enemy.Move.MoveTargetOffset;
        float Dist2EnemyPos = enemyOffset.magnitude;
        // Within 1.75, takes a step away from the enemy. Past certain x or y limits, a random
        // extra amount of up to 1 is added to the offset in the direction it already points before
        // scaling. The position only changes while x stays between -1.58 and 1.33.
        if (Dist2EnemyPos < 1.75f)
        {
        enemyOffset /= Dist2EnemyPos;

        float rate = 5.1f * Status.CurrentMoveSpeed * Time.deltaTime;

        if (Move.MoveTargetOffset.x < enemy.Move.MoveTargetOffset.x) {
            if (Move.MoveTargetOffset.x < -1.73f) {
            enemyOffset.x -= UnityEngine.Random.Range(0.0f,1.0f);
            }
        } else if (Move.MoveTargetOffset.x > enemy.Move.MoveTargetOffset.x) {
            if (Move.MoveTargetOffset.x > 1.48f) {
                enemyOffset.x += UnityEngine.Random.Range(0.0f, 1.0f);
            }
        }

        if (Move.MoveTargetOffset.y > 1.1f)
        {
            enemyOffset.y += UnityEngine.Random.Range(0.0f, 1.0f);
        }
        if (Move.MoveTargetOffset.y < -0.21f)
        {
            enemyOffset.y -= UnityEngine.Random.Range(0.0f, 1.0f);
        }


        enemyOffset *= rate;

            //Z軸上の移動量を保存
            Move.SetMove(enemyOffset);
            //ルートの角度を参照して移動ベクトルを回転させ移動量を加算
            enemyOffset = IngameStageManager.RoutePointList[Move.ArrivedPoint].RotNext * enemyOffset;
            //座標を作って

            if (Move.MoveTargetOffset.x < 1.33f)
            {
                if (Move.MoveTargetOffset.x > -1.58f)
                {
                    Move.AddPos(enemyOffset);
                }
            }
        }

        // The dodge is scheduled whenever the roll passes, using the offset as it stands:
        // normalized, scaled and rotated if the enemy was within 1.75, the raw enemy-to-self
        // offset otherwise. Avoid uses only its direction.
        StartCoroutine(Avoid(enemyOffset));
    }

    /// <summary>
    /// After 0.3 seconds, requests the default manual dodge along the offset's direction, snapped
    /// to one of 16 directions 22.5 degrees apart and measured clockwise from up via Atan2(x, y).
    /// Example: v = (1, 1) gives 45; adding 11.25 and dividing by 22.5 gives 2.5, which truncates
    /// to 2, so 45 degrees, and Euler(0, 0, -45) turns up into (0.71, 0.71).
    /// </summary>
    IEnumerator Avoid(Vector3 v) {

        yield return new WaitForSeconds(0.3f);

        float divAngle = 360.0f / 16.0f;

        float angle = Mathf.Atan2(v.x, v.y) * Mathf.Rad2Deg;
        if (angle < 0.0f) {
            angle += 360.0f;
        }
        angle += divAngle * 0.50f;
        angle /= divAngle;
        angle = divAngle * (int)angle;

        var moveVec = Quaternion.Euler(0, 0, -angle) * Vector3.up;

        PlayerAttacker.RequestInfo req = new PlayerAttacker.RequestInfo();
        req.actionParam = IngameParam.GetDefaultManualDodge();
        req.dirVector = moveVec;
        this.Player.Attacker.StartAction(req);
    }

}
