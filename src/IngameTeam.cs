/*
 * Keeps one team's roster of ActorPlayer members, with a single active member while the others are
 * deactivated, plus the team's timers, combo count and manual or auto control mode. Update runs
 * only while the game is playing and not paused: it ticks every member, counts down the change
 * cooldown and the combo timer, and resets the combo when the timer expires. ChangeActiveMember
 * swaps the active member, retargets the camera for team 0 and restarts fannel attacks. The combo
 * count feeds IngameParam.CalculateDamage through the attacker's MyTeam.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲーム中のプレイヤーごとのチーム情報
/// </summary>
public class IngameTeam : MonoBehaviour
{
    /// <summary>
    /// Seconds after a member change before IsChangeEnable turns true again.
    /// </summary>
    private const float ChangeDisableTime = 1f;
    /// <summary>アクティブメンバー</summary>
    private ActorPlayer activeMember;
    /// <summary>プレイヤーキャラクター管理リスト</summary>
    private List<ActorPlayer> teamMemberList = new List<ActorPlayer>();
    public ActorPlayer ActiveMember
    {
        get
        {
            return activeMember;
        }
    }
    public int ActiveMemberIndex { get; private set; }
    public int MemberCount
    {
        get { return teamMemberList.Count; }
    }
    /// <summary>
    /// Counts every member whose status is alive, inactive members included, so CheckDeadAll is
    /// true only when the whole roster is down.
    /// </summary>
    public int AliveMemberCount
    {
        get
        {
            int alive = 0;
            for (int i = 0; i < teamMemberList.Count; i++)
            {
                if (teamMemberList[i].Status.IsAlive)
                {
                    alive++;
                }
            }

            return alive;
        }
    }

    /// <summary>自動・手動操作の切り替え（0:Manual, 1:Auto, 2:Auto Chase）</summary>
    private int _autoplayMode;
    public int AutoPlayMode
    { 
        get { return _autoplayMode; }
        private set
        {
            _autoplayMode = value;
            Debug.Log("_autoplayMode:" + _autoplayMode);
        }
    }

    /// <summary>識別用チームインデックス</summary>
    public int TeamIndex { get; set; }
    /// <summary>タイマー(秒)</summary>
    public float RunTimer { get; set; }
    /// <summary>チーム順位</summary>
    public int TeamRank { get; set; }
    /// <summary>チーム1位ではない場合のタイマー　ここから２分経過後敵逃走スイッチ入る</summary>
    public float TopRankTimer { get; set; }
    /// <summary>敵の進行度に使う</summary>
    public float TeamProgress { get; set; }

    public int ComboCount { get; private set; }
    public float ComboTimer { get; private set; }
    public float ChangeDisableTimer { get; private set; }
    public bool IsChangeEnable { get { return ChangeDisableTimer <= 0f; } }

    /// <summary>
    /// Inactive members are ticked too, with their active state passed in. ChangeDisableTimer keeps
    /// falling below zero, which IsChangeEnable treats as enabled.
    /// </summary>
    void Update()
    {
        if (PauseManager.IsPause || PauseManager.IsGamePause || !inGameController.Instance.IsGamePlaying)
        {
            return;
        }

        for (int i = 0; i < teamMemberList.Count; i++ )
        {
            teamMemberList[i].UpdateAlways(teamMemberList[i].gameObject.activeSelf);
        }

        ChangeDisableTimer -= Time.deltaTime;


        ComboTimer -= Time.deltaTime;
        // The combo resets only while a count is held, so an idle timer below zero does not call
        // ResetCombo every frame.
        if (ComboCount > 0 && ComboTimer <= 0f)
        {
            ResetCombo();
        }

        RunTimer += Time.deltaTime;
    }

    /// <summary>
    /// The first member added becomes active at index 0, and every later one is deactivated on
    /// arrival.
    /// </summary>
    public void AddMember(ActorPlayer player)
    {
        teamMemberList.Add(player);

        // 最初はアクティブメンバー
        if (activeMember == null)
        {
            activeMember = player;
            activeMember.gameObject.SetActive(true);
            ActiveMemberIndex = 0;
        }
        else
        {
            // それ以外は休眠状態
            player.gameObject.SetActive(false);
        }
    }

    public ActorPlayer GetMember(int index)
    {
        if (index >= 0 && index < MemberCount)
        {
            return teamMemberList[index];
        }
        return null;
    }

    public bool CheckDeadAll()
    {
        return AliveMemberCount == 0;
    }

    /// <summary>
    /// Does nothing if index is already active. The outgoing member stops attacking, drops its
    /// effects and is deactivated before MemberChange hands it to the new member.
    /// </summary>
    public void ChangeActiveMember(int index, bool death)
    {
        if (ActiveMemberIndex == index)
        {
            return;
        }

        ActorPlayer before = activeMember;
        before.Attacker.StopAttack();
        before.DestroyEffect();
        before.gameObject.SetActive(false);

        if (before.Attacker.IsAttackingFannel)
        {
            before.Attacker.fannelAnimStop();
        }

        activeMember = teamMemberList[index];
        activeMember.MemberChange(before);

        activeMember.Anim.SetPause(false);
        activeMember.Anim.SetState("Run");
        activeMember.Broom.SetBurnerEffect(true);

        ActiveMemberIndex = index;

		//アビリティによるバフ
		activeMember.Ability.CheckChangeRunner();
		IngameEffectManager.CreateEffectAttachActor(IngameDefs.IngameEffectNo.Ef_Shift, Defs.Attribute.None, activeMember, Vector3.back * 0.5f, 0f);
		SoundManager.PlaySE(SeNo.se127);
        IngameVoiceManager.PlayVoice(activeMember, IngameVoiceManager.IngameVoiceReq.Change);

        if (TeamIndex == 0)
        {
            IngameCameraManager.Instance.SetPlayerCameraTarget(activeMember);
            IngameCameraManager.Instance.FixedCamera.TargetPlayer = activeMember;
        }

        // A new member already mid-fannel has its animation resumed; otherwise each shooting
        // setting flagged Fannel is restarted by its slot index.
        if (activeMember.Attacker.IsAttackingFannel)
        {
            activeMember.Attacker.fannelAnimReStart();
        }
        else
        {
            //　ファンネル攻撃の掛け直し
            var settingArr = activeMember.AI.ShootingParam;

        	if (settingArr != null && settingArr.Length >= 1)
        	{
	            for (int i = 0; i < settingArr.Length; i++)
	            {
	                var setting = settingArr[i];
	                var shootingParam = setting.BaseParam as SO_ActionParamShooting;
	
	                if (shootingParam != null && shootingParam.Fannel)
	                {
                        activeMember.AI.StartFannelAttack(i, setting, false);
	                }
	            }
        	}
        }

        // A change resets the cooldown and the run timer.
        ChangeDisableTimer = ChangeDisableTime;
        RunTimer = 0f;
    }

    /// <summary>
    /// Picks the first alive member in list order and returns its index, or -1 when none is alive.
    /// If that member is already active, the change is a no-op but its index is still returned.
    /// </summary>
    public int ChangeActiveMember(bool death)
    {
        for (int i = 0; i < teamMemberList.Count; i++)
        {
            if (teamMemberList[i].Status.IsAlive)
            {
                ChangeActiveMember(i, death);
                return i;
            }
        }
        return -1;
    }

    public List<ActorPlayer> GetMemberList()
    {
        return this.teamMemberList;
    }

    /// <summary>
    /// A timer at or above zero means a chain is running, so the count grows; after ResetCombo sets
    /// -1, the count restarts at add. For example, count 3 with 0.4 s left becomes 4, and the timer
    /// refills to ComboTime.
    /// </summary>
    public void AddCombo(int add = 1)
    {
        if (ComboTimer >= 0f)
        {
            ComboCount += add;
        }
        else
        {
            ComboCount = add;
        }

        ComboTimer = IngameParam.CalculateParam.ComboTime;

        if (TeamIndex == 0)
        {
            IngameUIManager.Instance.SetCombo(ComboCount);
        }
    }

    public void ResetCombo()
    {
        ComboCount = 0;
        ComboTimer = -1f;
        
        if (TeamIndex == 0)
        {
            IngameUIManager.Instance.EndCombo();
        }
    }

    /// <summary>
    /// Any mode above zero disables manual controllers and enables AI on every member, inactive
    /// ones included; mode 0 reverses both.
    /// </summary>
    public void SetAutoPlay(int mode)
    {
        if (mode > 0)
        {
            for (int i = 0; i < teamMemberList.Count; i++)
            {
                if (teamMemberList[i].ManualController != null)
                {
                    teamMemberList[i].ManualController.enabled = false;
                }
                teamMemberList[i].AI.EnableAI = true;
            }
        }
        else
        {
            for (int i = 0; i < teamMemberList.Count; i++)
            {
                if (teamMemberList[i].ManualController != null)
                {
                    teamMemberList[i].ManualController.enabled = true;
                }
                teamMemberList[i].AI.EnableAI = false;
            }
        }
        
        AutoPlayMode = mode;
    }
}
