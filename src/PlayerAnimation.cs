/*
 * Drives the player's Animator by turning attack and in-game motion enums into Animator state
 * names, fading into them, and counting repetitions for motions that have a loop phase.
 * SetAttackMotion maps an AttackMotion to an IngameMotion and hands it to SetMotion, which looks
 * up a MotionSetting, chooses the state name, fades into it and, for loop motions, arms loop
 * tracking. Update then watches the loop state's normalized time and sets the "LoopExit" bool once
 * enough passes have played. Update also resets posture through Player.Move whenever the base
 * layer is not in "Run". Pause and speed share animationSpeed, so resuming restores the last
 * requested speed.
 */
using System.Collections.Generic;
using static IngameDefs;
using UnityEngine;
using UnityEngine.Events;
public class PlayerAnimation : PlayerComponentBase {
    [SerializeField]
    private Animator _animation;
    /// <summary>
    /// isContinuous means the motion may be retriggered while it is already playing, so SetMotion
    /// may swap in a "2" state; isLoop means stateNameLoop is tracked for a repeat count after the
    /// entry state.
    /// </summary>
    public class MotionSetting {
        public bool isContinuous;
        public bool isLoop;
        public string stateName;
        public string stateNameLoop;
        public MotionSetting(bool continuous, bool loop, string state, string loopState) {
            isContinuous = continuous;
            isLoop = loop;
            stateName = state;
            stateNameLoop = loopState;
        }
    }
    /// <summary>
    /// True while SetPause(true) holds the Animator at speed 0; SetAnimationSpeed reads it so a
    /// speed set during a pause is stored but not applied until SetPause(false).
    /// </summary>
    private bool pauseFlag;
    /// <summary>
    /// Normalized-time threshold for the loop state, set by SetLoop to cnt - 1; the integer part of
    /// normalizedTime counts finished passes, so cnt = 3 gives 2 and the exit flag is set during
    /// the third pass.
    /// </summary>
    private float loopNum;
    /// <summary>
    /// Each entry maps to the IngameMotion of the same name; SetAttackMotion indexes it directly,
    /// so a non-None AttackMotion without an entry throws KeyNotFoundException.
    /// </summary>
    private Dictionary<AttackMotion, IngameMotion> AttackMotion2IngameMotion = new Dictionary<AttackMotion, IngameMotion>{{AttackMotion.SpinAttack, IngameMotion.SpinAttack}, {AttackMotion.FrontAttack, IngameMotion.FrontAttack}, {AttackMotion.Spirit, IngameMotion.Spirit}, {AttackMotion.BroomSurfing, IngameMotion.BroomSurfing}, {AttackMotion.HockeyShoot, IngameMotion.HockeyShoot}, {AttackMotion.BroomAttack, IngameMotion.BroomAttack}, {AttackMotion.Helicopter, IngameMotion.Helicopter}, {AttackMotion.DropheelLight, IngameMotion.DropheelLight}, {AttackMotion.DropheelHeavy, IngameMotion.DropheelHeavy}, {AttackMotion.HipAttack, IngameMotion.HipAttack}, {AttackMotion.TwistAttack, IngameMotion.TwistAttack}, {AttackMotion.Tornado, IngameMotion.Tornado}, {AttackMotion.DoubleBeamSaber, IngameMotion.DoubleBeamSaber}, {AttackMotion.Sweeping, IngameMotion.Sweeping}, {AttackMotion.SetBarrier, IngameMotion.SetBarrier}, {AttackMotion.EngetsuOne, IngameMotion.EngetsuOne}, {AttackMotion.EngetsuTwo, IngameMotion.EngetsuTwo}, {AttackMotion.BrakingShot, IngameMotion.BrakingShot}, {AttackMotion.MagneticAnchorIn, IngameMotion.MagneticAnchorIn}, {AttackMotion.MagneticAnchorOut, IngameMotion.MagneticAnchorOut}, {AttackMotion.ShieldGenerate, IngameMotion.ShieldGenerate}, {AttackMotion.ChargeSlashOne, IngameMotion.ChargeSlashOne}, {AttackMotion.ChargeSlashTwo, IngameMotion.ChargeSlashTwo}, {AttackMotion.KarenBearClaw, IngameMotion.KarenBearClaw}, {AttackMotion.KarenSpinClaw, IngameMotion.KarenSpinClaw}, {AttackMotion.KarenSerpentClaw, IngameMotion.KarenSerpentClaw}, {AttackMotion.BlossomsBurst, IngameMotion.BlossomsBurst}, {AttackMotion.CorneliaSickleOne, IngameMotion.CorneliaSickleOne}, {AttackMotion.CorneliaSickleTwo, IngameMotion.CorneliaSickleTwo}, {AttackMotion.JeetKuneDoOne, IngameMotion.JeetKuneDoOne}, {AttackMotion.JeetKuneDoTwo, IngameMotion.JeetKuneDoTwo}, {AttackMotion.JeetKuneDoThree, IngameMotion.JeetKuneDoThree}, {AttackMotion.MarieChainSawOne, IngameMotion.MarieChainSawOne}, {AttackMotion.MarieChainSawTwo, IngameMotion.MarieChainSawTwo}, {AttackMotion.MarieChainSawThree, IngameMotion.MarieChainSawThree}, {AttackMotion.RightNormalAttack, IngameMotion.RightNormalAttack}, {AttackMotion.LeftNormalAttack, IngameMotion.LeftNormalAttack}, {AttackMotion.SpinningKickOne, IngameMotion.SpinningKickOne}, {AttackMotion.SpinningKickTwo, IngameMotion.SpinningKickTwo}, {AttackMotion.SpinningKickThree, IngameMotion.SpinningKickThree}, {AttackMotion.TiaBook, IngameMotion.TiaBook}, {AttackMotion.AiraFishAttack, IngameMotion.AiraFishAttack}, {AttackMotion.YuniSpecial, IngameMotion.YuniSpecial}, {AttackMotion.TakatsukiSpecial, IngameMotion.TakatsukiSpecial}, {AttackMotion.ReserveOne, IngameMotion.ReserveOne}, {AttackMotion.ReserveTwo, IngameMotion.ReserveTwo}, {AttackMotion.ReserveThree, IngameMotion.ReserveThree}, {AttackMotion.ReserveFour, IngameMotion.ReserveFour}, {AttackMotion.ReserveFive, IngameMotion.ReserveFive}, {AttackMotion.ReserveSix, IngameMotion.ReserveSix}, {AttackMotion.BroomBomber, IngameMotion.BroomBomber}, {AttackMotion.Wind, IngameMotion.Wind}, {AttackMotion.LaunchLaser, IngameMotion.LaunchLaser}, {AttackMotion.SpinLauncher, IngameMotion.SpinLauncher}, {AttackMotion.Rolling, IngameMotion.Rolling}, {AttackMotion.Shield, IngameMotion.Shield}};
    private float animationSpeed = 1f;
    /// <summary>
    /// Empty means no loop is being counted; SetLoop fills it and Update clears it once "LoopExit"
    /// has been set.
    /// </summary>
    private string loopStateName = string.Empty;
    /// <summary>
    /// Shared by all instances and indexed directly in SetMotion, so a motion without an entry
    /// throws KeyNotFoundException. Only Rolling, Sweeping and SetBarrier have a loop state. Shield
    /// and ShieldGenerate both play the "ShieldGenerate" state.
    /// </summary>
    private static readonly Dictionary<IngameMotion, MotionSetting> MotionSettings = new Dictionary<IngameMotion, MotionSetting>{{IngameMotion.Run, new MotionSetting(false, false, "Run", string.Empty)}, {IngameMotion.Damage, new MotionSetting(true, false, "Damage", string.Empty)}, {IngameMotion.Blow, new MotionSetting(true, false, "Blow", string.Empty)}, {IngameMotion.Death, new MotionSetting(false, false, "Death", string.Empty)}, {IngameMotion.Rolling, new MotionSetting(true, true, "RollingIn", "RollingLoop")}, {IngameMotion.LeftRolling, new MotionSetting(true, false, "LeftRolling", string.Empty)}, {IngameMotion.RightRolling, new MotionSetting(true, false, "RightRolling", string.Empty)}, {IngameMotion.Psychic, new MotionSetting(false, false, "Psychic", string.Empty)}, {IngameMotion.CoolVictory, new MotionSetting(false, false, "CoolVictoryIn", string.Empty)}, {IngameMotion.CuteVictory, new MotionSetting(false, false, "CuteVictoryIn", string.Empty)}, {IngameMotion.ExuberantVictory, new MotionSetting(false, false, "ExuberantVictoryIn", string.Empty)}, {IngameMotion.SexyVictory, new MotionSetting(false, false, "SexyVictoryIn", string.Empty)}, {IngameMotion.Defeat, new MotionSetting(false, false, "DefeatIn", string.Empty)}, {IngameMotion.SpinAttack, new MotionSetting(true, false, "LeftSpinAttack", string.Empty)}, {IngameMotion.FrontAttack, new MotionSetting(true, false, "FrontAttack", string.Empty)}, {IngameMotion.Spirit, new MotionSetting(true, false, "Spirit", string.Empty)}, {IngameMotion.BroomSurfing, new MotionSetting(true, false, "Broomsurfing", string.Empty)}, {IngameMotion.HockeyShoot, new MotionSetting(true, false, "Hockeyshoot", string.Empty)}, {IngameMotion.BroomAttack, new MotionSetting(true, false, "Broomattack", string.Empty)}, {IngameMotion.Helicopter, new MotionSetting(true, false, "Helicopter", string.Empty)}, {IngameMotion.DropheelLight, new MotionSetting(true, false, "Dropheellight", string.Empty)}, {IngameMotion.DropheelHeavy, new MotionSetting(true, false, "Dropheelheavy", string.Empty)}, {IngameMotion.HipAttack, new MotionSetting(true, false, "Hipattack", string.Empty)}, {IngameMotion.TwistAttack, new MotionSetting(true, false, "Twistattack", string.Empty)}, {IngameMotion.Tornado, new MotionSetting(true, false, "Tornado", string.Empty)}, {IngameMotion.DoubleBeamSaber, new MotionSetting(true, false, "DoubleBeamSaber", string.Empty)}, {IngameMotion.Sweeping, new MotionSetting(true, true, "SweepingIn", "SweepingLoop")}, {IngameMotion.SetBarrier, new MotionSetting(true, true, "SetBarrierIn", "SetBarrierLoop")}, {IngameMotion.EngetsuOne, new MotionSetting(true, false, "EngetsuOne", string.Empty)}, {IngameMotion.EngetsuTwo, new MotionSetting(true, false, "EngetsuTwo", string.Empty)}, {IngameMotion.BrakingShot, new MotionSetting(true, false, "BrakingShot", string.Empty)}, {IngameMotion.MagneticAnchorIn, new MotionSetting(true, false, "MagneticAnchorIn", string.Empty)}, {IngameMotion.MagneticAnchorOut, new MotionSetting(true, false, "MagneticAnchorOut", string.Empty)}, {IngameMotion.ShieldGenerate, new MotionSetting(true, false, "ShieldGenerate", string.Empty)}, {IngameMotion.ChargeSlashOne, new MotionSetting(true, false, "ChargeSlashOne", string.Empty)}, {IngameMotion.ChargeSlashTwo, new MotionSetting(true, false, "ChargeSlashTwo", string.Empty)}, {IngameMotion.BroomBomber, new MotionSetting(true, false, "Broombomber", string.Empty)}, {IngameMotion.Wind, new MotionSetting(true, false, "Wind", string.Empty)}, {IngameMotion.LaunchLaser, new MotionSetting(true, false, "LaunchLaser", string.Empty)}, {IngameMotion.SpinLauncher, new MotionSetting(true, false, "SpinLauncher", string.Empty)}, {IngameMotion.Shield, new MotionSetting(true, false, "ShieldGenerate", string.Empty)}, {IngameMotion.KarenBearClaw, new MotionSetting(true, false, "KarenBearClaw", string.Empty)}, {IngameMotion.KarenSpinClaw, new MotionSetting(true, false, "KarenSpinClaw", string.Empty)}, {IngameMotion.KarenSerpentClaw, new MotionSetting(true, false, "KarenSerpentClaw", string.Empty)}, {IngameMotion.BlossomsBurst, new MotionSetting(true, false, "BlossomsBurst", string.Empty)}, {IngameMotion.CorneliaSickleOne, new MotionSetting(true, false, "CorneliaSickleOne", string.Empty)}, {IngameMotion.CorneliaSickleTwo, new MotionSetting(true, false, "CorneliaSickleTwo", string.Empty)}, {IngameMotion.JeetKuneDoOne, new MotionSetting(true, false, "JeetKuneDoOne", string.Empty)}, {IngameMotion.JeetKuneDoTwo, new MotionSetting(true, false, "JeetKuneDoTwo", string.Empty)}, {IngameMotion.JeetKuneDoThree, new MotionSetting(true, false, "JeetKuneDoThree", string.Empty)}, {IngameMotion.MarieChainSawOne, new MotionSetting(true, false, "MarieChainSawOne", string.Empty)}, {IngameMotion.MarieChainSawTwo, new MotionSetting(true, false, "MarieChainSawTwo", string.Empty)}, {IngameMotion.MarieChainSawThree, new MotionSetting(true, false, "MarieChainSawThree", string.Empty)}, {IngameMotion.RightNormalAttack, new MotionSetting(true, false, "RightNormalAttack", string.Empty)}, {IngameMotion.LeftNormalAttack, new MotionSetting(true, false, "LeftNormalAttack", string.Empty)}, {IngameMotion.SpinningKickOne, new MotionSetting(true, false, "SpinningKickOne", string.Empty)}, {IngameMotion.SpinningKickTwo, new MotionSetting(true, false, "SpinningKickTwo", string.Empty)}, {IngameMotion.SpinningKickThree, new MotionSetting(true, false, "SpinningKickThree", string.Empty)}, {IngameMotion.TiaBook, new MotionSetting(true, false, "TiaBook", string.Empty)}, {IngameMotion.AiraFishAttack, new MotionSetting(true, false, "AiraFishAttack", string.Empty)}, {IngameMotion.YuniSpecial, new MotionSetting(true, false, "YuniSpecial", string.Empty)}, {IngameMotion.TakatsukiSpecial, new MotionSetting(true, false, "TakatsukiSpecial", string.Empty)}, {IngameMotion.ReserveOne, new MotionSetting(true, false, "ReserveOne", string.Empty)}, {IngameMotion.ReserveTwo, new MotionSetting(true, false, "ReserveTwo", string.Empty)}, {IngameMotion.ReserveThree, new MotionSetting(true, false, "ReserveThree", string.Empty)}, {IngameMotion.ReserveFour, new MotionSetting(true, false, "ReserveFour", string.Empty)}, {IngameMotion.ReserveFive, new MotionSetting(true, false, "ReserveFive", string.Empty)}, {IngameMotion.ReserveSix, new MotionSetting(true, false, "ReserveSix", string.Empty)}};
    public Animator Anim {
        get {
            return _animation;
        }
    }
    protected override void Update() {
        bool isRun;
        // When a loop is armed, the one state query serves both the loop check and the Run test
        // below.
        if (!string.IsNullOrEmpty(loopStateName)) {
            AnimatorStateInfo loopStateIns = Anim.GetCurrentAnimatorStateInfo(0);
            // Counting happens only while the loop state itself is current; during the entry state
            // nothing is checked.
            if (loopStateIns.IsName(loopStateName)) {
                // With loopCnt 1, loopNum is 0, so the flag is set as soon as the loop state has
                // advanced past its start.
                if (loopStateIns.normalizedTime > loopNum) {
                    Anim.SetBool("LoopExit", true);
                    // Clearing the name stops tracking, so "LoopExit" is set once rather than
                    // every frame.
                    loopStateName = string.Empty;
                }
            }
            isRun = loopStateIns.IsName("Run");
        } else {
            isRun = Anim.GetCurrentAnimatorStateInfo(0).IsName("Run");
        }
        // Runs every frame, so posture is reset for as long as the base layer is in any state
        // other than "Run".
        if (!isRun) {
            Player.Move.ResetPosture();
        }
    }
    public void SetPause(bool sw) {
        pauseFlag = sw;
        if (sw) {
            // Speed 0 freezes the Animator without changing animationSpeed, so unpausing restores
            // the last requested speed.
            Anim.speed = 0f;
        } else {
            Anim.speed = animationSpeed;
        }
    }
    /// <summary>
    /// The speed is always remembered, but it reaches the Animator only when not paused.
    /// </summary>
    public void SetAnimationSpeed(float speed) {
        animationSpeed = speed;
        if (!pauseFlag) {
            Anim.speed = speed;
        }
    }
    /// <summary>
    /// Each axis is clamped to [-1, 1] before being sent to the Animator; for example (1.5, -0.3)
    /// becomes (1, -0.3).
    /// </summary>
    public void SetDirection(Vector2 dir) {
        dir.x = Mathf.Min(Mathf.Max(dir.x, -1f), 1f);
        dir.y = Mathf.Min(Mathf.Max(dir.y, -1f), 1f);
        Anim.SetFloat("DirectionX", dir.x);
        Anim.SetFloat("DirectionY", dir.y);
    }
    public void SetState(string stateName) {
        // Jumps straight to the start of the state on layer 0 with no blending.
        Anim.Play(stateName, 0, 0f);
    }
    /// <summary>
    /// A time of zero or less plays the state at once from its start. Otherwise Animator.CrossFade
    /// treats time as a fraction of the state's length, not as seconds.
    /// </summary>
    public void Fade(string stateName, float time) {
        if (time <= 0f) {
            Anim.Play(stateName, 0, 0f);
        } else {
            Anim.CrossFade(stateName, time);
        }
    }
    /// <summary>
    /// Resetting "LoopExit" first keeps a flag left over from an earlier loop from ending the new
    /// one at once. A cnt of 0 or less gives a negative threshold, so the exit flag is set on the
    /// first frame the loop state is current.
    /// </summary>
    private void SetLoop(string stateName, int cnt) {
        Anim.SetBool("LoopExit", false);
        loopStateName = stateName;
        loopNum = (float)(cnt - 1);
    }
    public void SetStartWait2(float time) {
        // time is the normalized start position within "StartWait2", not a duration.
        Anim.Play("StartWait2", 0, time);
    }
    public void SetStart() {
        Anim.SetTrigger("StartRun");
    }
    /// <summary>
    /// Lets a motion restart while it is already playing by alternating between the state and its
    /// "2" copy. For example, in "Wind" it returns "Wind2"; in "Wind2" it returns "Wind", because
    /// IsName("Wind") is then false.
    /// </summary>
    private string SameStateCheck(string stateName) {
        AnimatorStateInfo stateInfo = Anim.GetCurrentAnimatorStateInfo(0);
        if (stateInfo.IsName(stateName)) {
            return stateName + "2";
        }
        return stateName;
    }
    /// <summary>
    /// time is the fade value passed to Fade and loopCnt the pass count for loop motions; both
    /// defaults give a short fade and a single loop pass.
    /// </summary>
    public void SetMotion(IngameMotion motionKind, float time = 0.1f, int loopCnt = 1) {
        MotionSetting settingVal = MotionSettings[motionKind];
        // Only continuous motions get the same-state check; others always use their base state
        // name.
        string stateName = settingVal.isContinuous ? SameStateCheck(settingVal.stateName) : settingVal.stateName;
        Fade(stateName, time);
        // Loop tracking follows the loop state, not the entry state that was just faded into. A
        // motion without a loop leaves any earlier loop tracking as it was.
        if (settingVal.isLoop) {
            SetLoop(settingVal.stateNameLoop, loopCnt);
        }
    }
    public void SetAttackMotion(AttackMotion motion, float time = 0.1f, int loopCnt = 1) {
        // None changes nothing: no lookup is made and the current animation keeps playing.
        if (motion == AttackMotion.None) {
            return;
        }
        // Throws if the motion has no entry in the map; the same fade time and loop count are
        // passed through unchanged.
        IngameMotion motionKind = AttackMotion2IngameMotion[motion];
        SetMotion(motionKind, time, loopCnt);
    }
}
