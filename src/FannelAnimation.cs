/*
 * Plays in-game motions on a Unity Animator. A motion or attack enum is looked up in the tables
 * below to get a state name, which is then faded or played on layer 0. For continuous motions, the
 * name gets a "2" suffix when that state is already current, so the motion restarts visibly.
 * Looping motions record a loop state and a normalizedTime threshold, which Update polls each
 * frame before setting the "LoopExit" bool. Update also calls Fannel.Move.ResetPosture whenever
 * layer 0 is not in "Run". Pause and speed share animationSpeed, so unpausing restores the last
 * requested speed.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// FannelAnimation. インゲーム用アニメーションコンポーネント.
/// </summary>
public class FannelAnimation : FannelComponentBase
{
    /// <summary>
    /// Every method reaches the Animator through Anim with no null check, so this must be assigned
    /// in the Inspector before any call.
    /// </summary>
    [SerializeField]
    private Animator _animation = null;

    /// <summary>
    /// isContinuous makes SetMotion swap in the "2"-suffixed state when the named state is already
    /// playing. isLoop makes SetMotion arm loop tracking on stateNameLoop, which is only read when
    /// isLoop is true.
    /// </summary>
    public class MotionSetting
    {
        public bool isContinuous = false;
        public bool isLoop = false;
        public string stateName;
        public string stateNameLoop;

        public MotionSetting(bool continuous, bool loop, string state, string loopState)
        {
            isContinuous = continuous;
            isLoop = loop;
            stateName = state;
            stateNameLoop = loopState;
        }
    }

    /// <summary>
    /// Static, so it is shared by every instance. SetMotion indexes it directly, so an IngameMotion
    /// with no entry throws KeyNotFoundException. Shield and ShieldGenerate both resolve to the
    /// "ShieldGenerate" state. Rolling, Sweeping and SetBarrier are the only entries with isLoop
    /// set.
    /// </summary>
    private static readonly Dictionary<IngameDefs.IngameMotion, MotionSetting> MotionSettings =
        new Dictionary<IngameDefs.IngameMotion, MotionSetting>
        {
            { IngameDefs.IngameMotion.Run , new MotionSetting(false, false, "Run","")},
            { IngameDefs.IngameMotion.Damage , new MotionSetting(true, false, "Damage","")},
            { IngameDefs.IngameMotion.Blow , new MotionSetting(true, false, "Blow","")},
            { IngameDefs.IngameMotion.Death , new MotionSetting(false, false, "Death","")},
            { IngameDefs.IngameMotion.Rolling , new MotionSetting(true, true, "RollingIn","RollingLoop")},
            { IngameDefs.IngameMotion.LeftRolling , new MotionSetting(true, false, "LeftRolling","")},
            { IngameDefs.IngameMotion.RightRolling , new MotionSetting(true, false, "RightRolling","")},
            { IngameDefs.IngameMotion.Psychic , new MotionSetting(false, false, "Psychic","")},
            { IngameDefs.IngameMotion.CoolVictory , new MotionSetting(false, false, "CoolVictoryIn","")},
            { IngameDefs.IngameMotion.CuteVictory , new MotionSetting(false, false, "CuteVictoryIn","")},
            { IngameDefs.IngameMotion.ExuberantVictory , new MotionSetting(false, false, "ExuberantVictoryIn","")},
            { IngameDefs.IngameMotion.SexyVictory , new MotionSetting(false, false, "SexyVictoryIn","")},
            { IngameDefs.IngameMotion.Defeat , new MotionSetting(false, false, "DefeatIn","")},
            { IngameDefs.IngameMotion.SpinAttack , new MotionSetting(true, false, "LeftSpinAttack","")},
            { IngameDefs.IngameMotion.FrontAttack , new MotionSetting(true, false, "FrontAttack","")},
            { IngameDefs.IngameMotion.Spirit , new MotionSetting(true, false, "Spirit","")},
            { IngameDefs.IngameMotion.BroomSurfing , new MotionSetting(true, false, "Broomsurfing","")},
            { IngameDefs.IngameMotion.HockeyShoot , new MotionSetting(true, false, "Hockeyshoot","")},
            { IngameDefs.IngameMotion.BroomAttack , new MotionSetting(true, false, "Broomattack","")},
            { IngameDefs.IngameMotion.Helicopter , new MotionSetting(true, false, "Helicopter","")},
            { IngameDefs.IngameMotion.DropheelLight , new MotionSetting(true, false, "Dropheellight","")},
            { IngameDefs.IngameMotion.DropheelHeavy , new MotionSetting(true, false, "Dropheelheavy","")},
            { IngameDefs.IngameMotion.HipAttack , new MotionSetting(true, false, "Hipattack","")},
            { IngameDefs.IngameMotion.TwistAttack , new MotionSetting(true, false, "Twistattack","")},
            { IngameDefs.IngameMotion.Tornado , new MotionSetting(true, false, "Tornado","")},
            { IngameDefs.IngameMotion.DoubleBeamSaber , new MotionSetting(true, false, "DoubleBeamSaber","")},
            { IngameDefs.IngameMotion.Sweeping , new MotionSetting(true, true, "SweepingIn","SweepingLoop")},
            { IngameDefs.IngameMotion.SetBarrier , new MotionSetting(true, true, "SetBarrierIn","SetBarrierLoop")},
            { IngameDefs.IngameMotion.EngetsuOne , new MotionSetting(true, false, "EngetsuOne","")},
            { IngameDefs.IngameMotion.EngetsuTwo , new MotionSetting(true, false, "EngetsuTwo","")},
            { IngameDefs.IngameMotion.BrakingShot , new MotionSetting(true, false, "BrakingShot","")},
            { IngameDefs.IngameMotion.MagneticAnchorIn , new MotionSetting(true, false, "MagneticAnchorIn","")},
            { IngameDefs.IngameMotion.MagneticAnchorOut , new MotionSetting(true, false, "MagneticAnchorOut","")},
            { IngameDefs.IngameMotion.ShieldGenerate , new MotionSetting(true, false, "ShieldGenerate","")},
            { IngameDefs.IngameMotion.ChargeSlashOne , new MotionSetting(true, false, "ChargeSlashOne","")},
            { IngameDefs.IngameMotion.ChargeSlashTwo , new MotionSetting(true, false, "ChargeSlashTwo","")},
            { IngameDefs.IngameMotion.BroomBomber , new MotionSetting(true, false, "Broombomber","")},
            { IngameDefs.IngameMotion.Wind , new MotionSetting(true, false, "Wind","")},
            { IngameDefs.IngameMotion.LaunchLaser , new MotionSetting(true, false, "LaunchLaser","")},
            { IngameDefs.IngameMotion.SpinLauncher , new MotionSetting(true, false, "SpinLauncher","")},
            { IngameDefs.IngameMotion.Shield , new MotionSetting(true, false, "ShieldGenerate","")},
            { IngameDefs.IngameMotion.KarenBearClaw , new MotionSetting(true, false, "KarenBearClaw","")},
            { IngameDefs.IngameMotion.KarenSpinClaw , new MotionSetting(true, false, "KarenSpinClaw","")},
            { IngameDefs.IngameMotion.KarenSerpentClaw , new MotionSetting(true, false, "KarenSerpentClaw","")},
            { IngameDefs.IngameMotion.BlossomsBurst , new MotionSetting(true, false, "BlossomsBurst","")},
            { IngameDefs.IngameMotion.CorneliaSickleOne , new MotionSetting(true, false, "CorneliaSickleOne","")},
            { IngameDefs.IngameMotion.CorneliaSickleTwo , new MotionSetting(true, false, "CorneliaSickleTwo","")},
            { IngameDefs.IngameMotion.JeetKuneDoOne , new MotionSetting(true, false, "JeetKuneDoOne","")},
            { IngameDefs.IngameMotion.JeetKuneDoTwo , new MotionSetting(true, false, "JeetKuneDoTwo","")},
            { IngameDefs.IngameMotion.JeetKuneDoThree , new MotionSetting(true, false, "JeetKuneDoThree","")},
            { IngameDefs.IngameMotion.MarieChainSawOne , new MotionSetting(true, false, "MarieChainSawOne","")},
            { IngameDefs.IngameMotion.MarieChainSawTwo , new MotionSetting(true, false, "MarieChainSawTwo","")},
            { IngameDefs.IngameMotion.MarieChainSawThree , new MotionSetting(true, false, "MarieChainSawThree","")},
            { IngameDefs.IngameMotion.RightNormalAttack , new MotionSetting(true, false, "RightNormalAttack","")},
            { IngameDefs.IngameMotion.LeftNormalAttack , new MotionSetting(true, false, "LeftNormalAttack","")},
            { IngameDefs.IngameMotion.SpinningKickOne , new MotionSetting(true, false, "SpinningKickOne","")},
            { IngameDefs.IngameMotion.SpinningKickTwo , new MotionSetting(true, false, "SpinningKickTwo","")},
            { IngameDefs.IngameMotion.SpinningKickThree , new MotionSetting(true, false, "SpinningKickThree","")},
            { IngameDefs.IngameMotion.TiaBook , new MotionSetting(true, false, "TiaBook","")},
            { IngameDefs.IngameMotion.AiraFishAttack , new MotionSetting(true, false, "AiraFishAttack","")},
            { IngameDefs.IngameMotion.YuniSpecial , new MotionSetting(true, false, "YuniSpecial","")},
            { IngameDefs.IngameMotion.TakatsukiSpecial , new MotionSetting(true, false, "TakatsukiSpecial","")},
            { IngameDefs.IngameMotion.ReserveOne , new MotionSetting(true, false, "ReserveOne","")},
            { IngameDefs.IngameMotion.ReserveTwo , new MotionSetting(true, false, "ReserveTwo","")},
            { IngameDefs.IngameMotion.ReserveThree , new MotionSetting(true, false, "ReserveThree","")},
            { IngameDefs.IngameMotion.ReserveFour , new MotionSetting(true, false, "ReserveFour","")},
            { IngameDefs.IngameMotion.ReserveFive , new MotionSetting(true, false, "ReserveFive","")},
            { IngameDefs.IngameMotion.ReserveSix , new MotionSetting(true, false, "ReserveSix","")},
        };

    /// <summary>
    /// Per-instance table from attack enum to motion enum, read only by SetAttackMotion.
    /// AttackMotion.None has no entry and is filtered out before lookup; any other unmapped value
    /// throws KeyNotFoundException.
    /// </summary>
    private readonly Dictionary<IngameDefs.AttackMotion, IngameDefs.IngameMotion> AttackMotion2IngameMotion =
        new Dictionary<IngameDefs.AttackMotion, IngameDefs.IngameMotion>
        {
            { IngameDefs.AttackMotion.SpinAttack, IngameDefs.IngameMotion.SpinAttack},
            { IngameDefs.AttackMotion.FrontAttack, IngameDefs.IngameMotion.FrontAttack},
            { IngameDefs.AttackMotion.Spirit, IngameDefs.IngameMotion.Spirit},
            { IngameDefs.AttackMotion.BroomSurfing, IngameDefs.IngameMotion.BroomSurfing},
            { IngameDefs.AttackMotion.HockeyShoot, IngameDefs.IngameMotion.HockeyShoot},
            { IngameDefs.AttackMotion.BroomAttack, IngameDefs.IngameMotion.BroomAttack},
            { IngameDefs.AttackMotion.Helicopter, IngameDefs.IngameMotion.Helicopter},
            { IngameDefs.AttackMotion.DropheelLight, IngameDefs.IngameMotion.DropheelLight},
            { IngameDefs.AttackMotion.DropheelHeavy, IngameDefs.IngameMotion.DropheelHeavy},
            { IngameDefs.AttackMotion.HipAttack, IngameDefs.IngameMotion.HipAttack},
            { IngameDefs.AttackMotion.TwistAttack, IngameDefs.IngameMotion.TwistAttack},
            { IngameDefs.AttackMotion.Tornado, IngameDefs.IngameMotion.Tornado},
            { IngameDefs.AttackMotion.DoubleBeamSaber, IngameDefs.IngameMotion.DoubleBeamSaber},
            { IngameDefs.AttackMotion.Sweeping, IngameDefs.IngameMotion.Sweeping},
            { IngameDefs.AttackMotion.SetBarrier, IngameDefs.IngameMotion.SetBarrier},
            { IngameDefs.AttackMotion.EngetsuOne, IngameDefs.IngameMotion.EngetsuOne},
            { IngameDefs.AttackMotion.EngetsuTwo, IngameDefs.IngameMotion.EngetsuTwo},
            { IngameDefs.AttackMotion.BrakingShot, IngameDefs.IngameMotion.BrakingShot},
            { IngameDefs.AttackMotion.MagneticAnchorIn, IngameDefs.IngameMotion.MagneticAnchorIn},
            { IngameDefs.AttackMotion.MagneticAnchorOut, IngameDefs.IngameMotion.MagneticAnchorOut},
            { IngameDefs.AttackMotion.ShieldGenerate, IngameDefs.IngameMotion.ShieldGenerate},
            { IngameDefs.AttackMotion.ChargeSlashOne, IngameDefs.IngameMotion.ChargeSlashOne},
            { IngameDefs.AttackMotion.ChargeSlashTwo, IngameDefs.IngameMotion.ChargeSlashTwo},
            { IngameDefs.AttackMotion.KarenBearClaw, IngameDefs.IngameMotion.KarenBearClaw},
            { IngameDefs.AttackMotion.KarenSpinClaw, IngameDefs.IngameMotion.KarenSpinClaw},
            { IngameDefs.AttackMotion.KarenSerpentClaw, IngameDefs.IngameMotion.KarenSerpentClaw},
            { IngameDefs.AttackMotion.BlossomsBurst, IngameDefs.IngameMotion.BlossomsBurst},
            { IngameDefs.AttackMotion.CorneliaSickleOne, IngameDefs.IngameMotion.CorneliaSickleOne},
            { IngameDefs.AttackMotion.CorneliaSickleTwo, IngameDefs.IngameMotion.CorneliaSickleTwo},
            { IngameDefs.AttackMotion.JeetKuneDoOne, IngameDefs.IngameMotion.JeetKuneDoOne},
            { IngameDefs.AttackMotion.JeetKuneDoTwo, IngameDefs.IngameMotion.JeetKuneDoTwo},
            { IngameDefs.AttackMotion.JeetKuneDoThree, IngameDefs.IngameMotion.JeetKuneDoThree},
            { IngameDefs.AttackMotion.MarieChainSawOne, IngameDefs.IngameMotion.MarieChainSawOne},
            { IngameDefs.AttackMotion.MarieChainSawTwo, IngameDefs.IngameMotion.MarieChainSawTwo},
            { IngameDefs.AttackMotion.MarieChainSawThree, IngameDefs.IngameMotion.MarieChainSawThree},
            { IngameDefs.AttackMotion.RightNormalAttack, IngameDefs.IngameMotion.RightNormalAttack},
            { IngameDefs.AttackMotion.LeftNormalAttack, IngameDefs.IngameMotion.LeftNormalAttack},
            { IngameDefs.AttackMotion.SpinningKickOne, IngameDefs.IngameMotion.SpinningKickOne},
            { IngameDefs.AttackMotion.SpinningKickTwo, IngameDefs.IngameMotion.SpinningKickTwo},
            { IngameDefs.AttackMotion.SpinningKickThree, IngameDefs.IngameMotion.SpinningKickThree},
            { IngameDefs.AttackMotion.TiaBook, IngameDefs.IngameMotion.TiaBook},
            { IngameDefs.AttackMotion.AiraFishAttack, IngameDefs.IngameMotion.AiraFishAttack},
            { IngameDefs.AttackMotion.YuniSpecial, IngameDefs.IngameMotion.YuniSpecial},
            { IngameDefs.AttackMotion.TakatsukiSpecial, IngameDefs.IngameMotion.TakatsukiSpecial},
            { IngameDefs.AttackMotion.ReserveOne, IngameDefs.IngameMotion.ReserveOne},
            { IngameDefs.AttackMotion.ReserveTwo, IngameDefs.IngameMotion.ReserveTwo},
            { IngameDefs.AttackMotion.ReserveThree, IngameDefs.IngameMotion.ReserveThree},
            { IngameDefs.AttackMotion.ReserveFour, IngameDefs.IngameMotion.ReserveFour},
            { IngameDefs.AttackMotion.ReserveFive, IngameDefs.IngameMotion.ReserveFive},
            { IngameDefs.AttackMotion.ReserveSix, IngameDefs.IngameMotion.ReserveSix},
            { IngameDefs.AttackMotion.BroomBomber, IngameDefs.IngameMotion.BroomBomber},
            { IngameDefs.AttackMotion.Wind, IngameDefs.IngameMotion.Wind},
            { IngameDefs.AttackMotion.LaunchLaser, IngameDefs.IngameMotion.LaunchLaser},
            { IngameDefs.AttackMotion.SpinLauncher, IngameDefs.IngameMotion.SpinLauncher},
            { IngameDefs.AttackMotion.Rolling, IngameDefs.IngameMotion.Rolling},
            { IngameDefs.AttackMotion.Shield, IngameDefs.IngameMotion.Shield},
        };

    // <summary>
    // UnityのAnimatorを取得.
    // </summary>
    public Animator Anim
    {
        get { return _animation; }
    }

    /// <summary>
    /// Lets SetAnimationSpeed store a new speed without unfreezing a paused Animator.
    /// </summary>
    private bool pauseFlag = false;             // ポーズ判定用フラグ.
    /// <summary>
    /// Last requested speed, starting at 1.0; SetPause(false) writes it back to Anim.speed.
    /// </summary>
    private float animationSpeed = 1.0f;        // デフォルトのアニメーション速度を記録しておくための変数.

    /// <summary>
    /// Empty means no loop is being tracked, and Update skips the threshold check.
    /// </summary>
    private string loopStateName = string.Empty;// 条件を満たしたらループから抜けてほしいステートの名前.
    /// <summary>
    /// Compared against normalizedTime of the loop state, whose integer part counts completed
    /// cycles; set to loopCnt - 1 by SetLoop.
    /// </summary>
    private float loopNum = 0.0f;               // ループ抜け条件の終了時間.

    protected override void Update()
    {
        bool isRun;
        
        // Loop tracking only runs after SetLoop has armed a state name, and it is cleared again
        // once the exit bool is raised.
        if (!string.IsNullOrEmpty(loopStateName))
        {
            // The same state info is reused below for the Run check, so layer 0 is queried only
            // once on this path.
            AnimatorStateInfo state = Anim.GetCurrentAnimatorStateInfo(0);
            // Nothing happens while the Animator is still in the intro state (e.g. "RollingIn");
            // counting starts only once the loop state itself is current.
            if (state.IsName(loopStateName))
            {
                // With loopCnt 3, loopNum is 2.0, so the bool is raised once normalizedTime
                // exceeds 2, i.e. during the third cycle.
                if (state.normalizedTime > loopNum)
                {
                    Anim.SetBool("LoopExit", true);
                    // Clearing the name stops further checks. "LoopExit" itself stays true until
                    // the next SetLoop resets it.
                    loopStateName = string.Empty;
                }
            }
            isRun = state.IsName("Run");
        }
        else
        {
            isRun = Anim.GetCurrentAnimatorStateInfo(0).IsName("Run");
        }

        // アニメーションかかってなかったら姿勢情報を消しておく
        if (isRun == false)
        {
            // Runs on every frame layer 0 is outside "Run", including during transitions into Run,
            // which are reported under the source state.
            Fannel.Move.ResetPosture();
        }
    }

    /// <summary>
    /// ポーズ判定フラグの切り替え.
    /// </summary>
    /// <param name="sw">true:停止 false:再開.</param>
    public void SetPause(bool sw)
    {
        // Recorded so a later SetAnimationSpeed does not overwrite the zero speed while paused.
        pauseFlag = sw;

        if (sw)
        {
            // Speed 0 freezes playback without changing the current state or normalizedTime.
            Anim.speed = 0;
        }
        else
        {
            // Restores the most recent speed, even one requested while paused. Example: pause,
            // then SetAnimationSpeed(2), leaves Anim.speed at 0; SetPause(false) then sets it to
            // 2.
            Anim.speed = animationSpeed;
        }
    }

    /// <summary>
    /// アニメーションの速度変更.
    /// </summary>
    /// <param name="speed">速度.</param>
    public void SetAnimationSpeed(float speed)
    {
        // Stored unconditionally so it survives a pause and is reapplied on resume.
        animationSpeed = speed;
        
        if (!pauseFlag)
        {
            Anim.speed = speed;
        }
    }

    /// <summary>
    /// アニメーションで利用する方向情報をセット.
    /// アニメーション遷移において、この変数で分岐させて使われている場合アニメーションを指定する前にセットしておかないと
    /// 正しくアニメーションさせることができない.
    /// </summary>
    /// <param name="dir"></param>
    public void SetDirection(Vector2 dir)
    {
        // Each axis is clamped separately to [-1, 1] rather than normalized, so (1.5, -3) becomes
        // (1, -1), and (1, 1) keeps a magnitude above 1.
        dir.x = Mathf.Min(Mathf.Max(dir.x, -1.0f), 1.0f);
        dir.y = Mathf.Min(Mathf.Max(dir.y, -1.0f), 1.0f);

        // These parameters feed transitions, so they must be set before the motion that branches
        // on them is requested.
        Anim.SetFloat("DirectionX", dir.x);
        Anim.SetFloat("DirectionY", dir.y);
    }

    /// <summary>
    /// アニメーション再生.
    /// </summary>
    /// <param name="stateName">ステート名.</param>
    public void SetState(string stateName)
    {
        // Plays on layer 0 from normalized time 0, restarting even if the state is already
        // playing.
        Anim.Play(stateName, 0, 0.0f);
    }

    /// <summary>
    /// アニメーションのフェードイン.
    /// </summary>
    /// <param name="stateName">ステート名.</param>
    /// <param name="time"></param>
    public void Fade(string stateName, float time)
    {
        // A zero or negative time jumps straight to the state from its start instead of blending.
        if (time <= 0.0f)
        {
            Anim.Play(stateName, 0, 0.0f);
        }
        else
        {
            // The duration is Animator.CrossFade's normalized transition duration; SetMotion
            // passes 0.1 by default.
            Anim.CrossFade(stateName, time);
        }
    }

    /// <summary>
    /// Arms loop tracking that Update consumes; stateName here is the loop state, not the intro
    /// state that was faded to.
    /// </summary>
    private void SetLoop(string stateName, int cnt)
    {
        // Reset before arming, so a true left over from an earlier loop does not end this one at
        // once.
        Anim.SetBool("LoopExit", false);

        loopStateName = stateName;
        // cnt 1 gives 0.0, so the exit is raised as soon as normalizedTime passes 0 in the loop
        // state. cnt 0 or less gives a negative threshold, which is already exceeded on the first
        // check.
        loopNum = (cnt - 1) * 1.0f;
    }

    /// <summary>
    /// プレゼン動画用.
    /// StartWait2を再生させる.
    /// </summary>
    /// <param name="time">開始地点.</param>
    public void SetStartWait2(float time)
    {
        // Jumps to "StartWait2" on layer 0 at the given normalized time rather than at 0.
        Anim.Play("StartWait2", 0, time);
    }

    /// <summary>
    /// プレゼン動画用.
    /// Startに値セットして走り出す.
    /// </summary>
    public void SetStart()
    {
        // Only sets the trigger; the controller's own transitions decide when the run starts.
        Anim.SetTrigger("StartRun");
    }

    // 現在のステートが対象ステートと同じだったら2をくっつけて返す.
    private string SameStateCheck(string stateName)
    {
        // Only layer 0 is checked, so a matching state on another layer does not cause a rename.
        AnimatorStateInfo state = Anim.GetCurrentAnimatorStateInfo(0);

        if (state.IsName(stateName))
        {
            // Alternates between two copies. With "Damage" current, this returns "Damage2"; with
            // "Damage2" current, IsName("Damage") is false, so "Damage" is returned. The
            // controller needs an "X2" state for each continuous motion X.
            return stateName + "2";
        }

        return stateName;
    }

    /// <summary>
    /// アニメーション動かす.
    /// </summary>
    /// <param name="motionKind"></param>
    /// <param name="time"></param>
    /// <param name="loopCnt"></param>
    public void SetMotion(IngameDefs.IngameMotion motionKind, float time = 0.1f, int loopCnt = 1)
    {
        // Throws KeyNotFoundException for a motion missing from MotionSettings.
        MotionSetting setting = MotionSettings[motionKind];

        // Non-continuous motions always use the plain name, even when that state is already
        // current.
        string state = setting.isContinuous ? SameStateCheck(setting.stateName) : setting.stateName;

        // Starts the intro state first. For looping motions, Update later watches the separate
        // loop state that the controller moves into.
        Fade(state, time);

        if (setting.isLoop)
        {
            // Armed after the fade so loopStateName and the reset "LoopExit" are ready before the
            // Animator reaches e.g. "RollingLoop".
            SetLoop(setting.stateNameLoop, loopCnt);
        }
    }

    /// <summary>
    /// 攻撃モーション.
    /// </summary>
    /// <param name="motion"></param>
    /// <param name="time"></param>
    /// <param name="loopCnt"></param>
    public void SetAttackMotion(IngameDefs.AttackMotion motion, float time = 0.1f, int loopCnt = 1)
    {
        // None has no table entry, so it returns early as a no-op instead of throwing on lookup.
        if (motion == IngameDefs.AttackMotion.None)
        {
            return;
        }

        // Throws KeyNotFoundException for any other attack value absent from the table; time and
        // loopCnt are passed through unchanged.
        IngameDefs.IngameMotion ingameMotion = AttackMotion2IngameMotion[motion];
        SetMotion(ingameMotion, time, loopCnt);
    }
}
