/*
 * Runs one player's timed actions frame by frame. A request to StartAction is routed by action
 * kind to a Start method that checks whether it is accepted (alive, cool time, ailments, whether
 * the running action may be cancelled). StartCommon then stores the parameter and request and
 * zeroes state and timer. OnUpdate dispatches on the action kind to a small state machine driven
 * by that shared timer: it does one-time setup in state 0, falls into state 1 on the same frame,
 * spawns bullets, effects and sounds at parameter delays, and finishes with StopAttack and a cool
 * time. A Fannel shooting action runs beside the main action through its own FannelAttackManager,
 * which has its own timer, state and bullet arrays, so both can run on the same frame.
 */
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// プレイヤー攻撃制御クラス
/// </summary>
public class PlayerAttacker
		: PlayerComponentBase
{
	/// <summary>
	/// Size of the fixed shooting bullet arrays; bullet i of a non-Fannel shooting action is stored
	/// at sBullets[i], so DetailSettings length and BulletLaunchNum must stay at or below this.
	/// </summary>
	private const int ShootingBulletMax = 16;//射撃弾生成数
	/// <summary>
	/// Step of the current action's state machine; StartCommon sets it to 0 and each Update method
	/// moves it forward.
	/// </summary>
	private int state;      //状態
	/// <summary>
	/// Seconds since the current action started; OnUpdate adds deltaTime after the Update method
	/// runs, so on an action's first frame that method sees 0.
	/// </summary>
	private float timer;    //タイマー
    private RequestInfo nowReqInfo; // 現在の攻撃リクエスト
    private SO_ActionParamBase nowActionParam;  //現在のアクションパラメータ

    /// <summary>
    /// Curve value a manual dodge reached on the previous frame, so each frame moves only by the
    /// difference between two curve values.
    /// </summary>
    private float prevValue;

	/// <summary>
	/// Wrestle bullets spawned during the current wrestle attack; StopAttack destroys all of them
	/// and empties the list.
	/// </summary>
	private List<WrestleBullet> wBullets;

	/// <summary>
	/// One flag per effect setting so each effect fires once; shooting, manual dodge and death each
	/// reallocate it in their state 0.
	/// </summary>
	private bool[] effectGenerated;     //エフェクト生成済み
	/// <summary>
	/// One flag array per wrestle hit parameter; StartWrestleAttack sizes the outer array and state
	/// 0 of UpdateWrestleAttack sizes each inner one to that hit's effect list.
	/// </summary>
	private bool[][] wrestleEffectGenerated;
	/// <summary>
	/// One flag per SE setting so each sound plays once, reallocated like effectGenerated.
	/// </summary>
	private bool[] soundPlayed;         //SE再生済み
	/// <summary>
	/// One SE flag array per wrestle hit parameter, allocated like wrestleEffectGenerated.
	/// </summary>
	private bool[][] wrestleSoundPlayed;
	/// <summary>
	/// Also read by CalcCoolTimeRateWrestle: once any wrestle bullet exists, a cancel no longer
	/// scales the cool time. In uniform shooting it is the start index of the spawn loop, so
	/// bullets already made are skipped.
	/// </summary>
	private int bulletGenerateNum;      //生成済み弾
	/// <summary>
	/// Read by CalcCoolTimeRateShooting, and in uniform shooting used as the start index of the
	/// launch loop; reaching the full count allows a manual dodge.
	/// </summary>
	private int bulletLaunchNum;        //発射済み弾

	private ShootingBullet[]
			sBullets = new ShootingBullet[ShootingBulletMax];   //射撃弾

	/// <summary>
	/// Indexed like sBullets; StopAttack clears both flag arrays for every slot.
	/// </summary>
	private bool[] bulletGenerated = new bool[ShootingBulletMax];   //生成済み
	private bool[] bulletLaunched = new bool[ShootingBulletMax];    //発射済み

	/// <summary>
	/// State of the running Fannel shooting action; each StartFannelAttack replaces it with a new
	/// manager.
	/// </summary>
	public FannelAttackManager fannelAttackManager;
	/// <summary>
	/// Gate for the Fannel update in OnUpdate; it is cleared when a Fannel is placed before the
	/// game starts with isNoRun, and set again by fannelAnimStart or fannelAnimReStart.
	/// </summary>
	private bool isFannelBulletLaunch;

	private float shieldTime;
	/// <summary>
	/// Set when state 0 of UpdateShield copies the shield parameters onto the player, so later
	/// passes do not copy them again; cleared when the shield closes.
	/// </summary>
	private bool shieldflag;
	/// <summary>
	/// While set, OnUpdate adds to shieldInvocationOpenTime, the wait before the shield opens.
	/// </summary>
	private bool shieldInvocationOpenFlag;
	/// <summary>
	/// While set, OnUpdate adds to shieldInvocationCloseTime, how long the open shield has lasted.
	/// </summary>
	private bool shieldInvocationCloseFlag;
	/// <summary>
	/// Set after the first shield closes; later openings wait ShieldSecondInvocationCoolTime
	/// instead of ShieldInvocationCoolTime.
	/// </summary>
	private bool shieldSecondInvocationFlag;
	private float shieldInvocationOpenTime;
	private float shieldInvocationCloseTime;
	/// <summary>
	/// Player's SphereCollider radius saved when the shield opens and put back when it closes.
	/// </summary>
	private float characterRadius;

	/// <summary>
	/// Shield effect instance, created on the first opening and afterwards only switched active or
	/// inactive.
	/// </summary>
	private GameObject ShieldEffect;
	/// <summary>
	/// Aura instance, created once in UpdateAura and moved to the spine every frame by
	/// UpdateAuraPosition.
	/// </summary>
	private GameObject AuraEffect;

	/// <summary>
	/// True while an action started through StartCommon runs; UpdateAura also clears it. A Fannel
	/// attack is tracked by IsAttackingFannel instead.
	/// </summary>
	public bool IsAttacking { get; private set; }
	public bool IsAttackingFannel { get; private set; }
	public IngameDefs.ActionKind CurrentActionKind { get; private set; }
    /// <summary>
    /// True only while a Damage action of kind Death runs. IsAttacking is tested first, so
    /// nowActionParam, which StopAttack sets to null, is not read when no action runs.
    /// </summary>
    public bool IsDeathAction
    {
        get
        {
            if (IsAttacking &&
                CurrentActionKind == IngameDefs.ActionKind.Damage &&
                nowActionParam.DamageKind == IngameDefs.DamageKind.Death)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

	/// <summary>
	/// True only when the running wrestle attack was requested with the given action index.
	/// </summary>
	public bool IsAttackingWrestle(int indx)
	{
		if(IsAttacking &&
				CurrentActionKind == IngameDefs.ActionKind.Wrestle &&
				nowReqInfo.actionIndex == indx)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// True only when the running shooting attack was requested with the given action index; a
	/// Fannel shot does not count here.
	/// </summary>
	public bool IsAttackingShooting(int indx)
	{
		if(IsAttacking &&
				CurrentActionKind == IngameDefs.ActionKind.Shooting &&
				nowReqInfo.actionIndex == indx)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Tests the Fannel manager's own request, so the answer does not depend on IsAttacking.
	/// </summary>
	public bool IsAttackingFannelCheck(int indx)
	{
		if(IsAttackingFannel &&
		   fannelAttackManager != null &&
		   fannelAttackManager.nowReqInfo.actionIndex == indx)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// A manual dodge counts as running until StopAttack ends it at its Duration.
	/// </summary>
	public bool IsManualDodging()
	{
		if(IsAttacking &&
		   CurrentActionKind == IngameDefs.ActionKind.ManualDodge)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns one combined index: wrestle attacks keep their action index and shooting attacks are
	/// shifted past every wrestle entry. With 3 wrestle parameters, shooting index 1 gives 4. Any
	/// other kind, or no action, gives -1.
	/// </summary>
	public int CurrentAttackIndex()
	{
		if(nowReqInfo != null &&
		   IsAttacking)
		{
			if(CurrentActionKind == IngameDefs.ActionKind.Wrestle){
				return nowReqInfo.actionIndex;
			}else if(CurrentActionKind == IngameDefs.ActionKind.Shooting){
				return nowReqInfo.actionIndex + Player.AI.WrestleParam.Length;
			}
		}

		return -1;
	}

	/// <summary>
	/// Whether a manual dodge may cancel a running wrestle, shooting or damage action. Each start
	/// sets it, and actions change it later: it turns off at the first wrestle hit, and turns on
	/// once all shots have launched or after FlickDisableTime.
	/// </summary>
	private bool IsEnableManualDodge { get; set; }

	/// <summary>
	/// 攻撃処理更新
	/// </summary>
	public void OnUpdate()
	{
		// While paused, no timer or state machine moves, so every delay measured against a timer
		// stretches across the pause.
		if(PauseManager.IsPause || PauseManager.IsGamePause) return;

		// The aura follows the spine every frame, even when no action runs.
		UpdateAuraPosition();

		// The Fannel update runs before the main action and advances its own timer, so a Fannel
		// can keep firing during a wrestle, dodge or damage action.
		if(IsAttackingFannel &&
		   fannelAttackManager != null &&
		   isFannelBulletLaunch)
		{
			UpdateShootingFannel(fannelAttackManager);
			fannelAttackManager.timer += Time.deltaTime;
		}

		if(IsAttacking)
		{
			// CurrentActionKind was copied from this same parameter in StartCommon.
			switch(nowActionParam.ActionKind)
			{
				case IngameDefs.ActionKind.Wrestle:
					UpdateWrestleAttack();
					break;
				case IngameDefs.ActionKind.Shooting:
						UpdateShooting();
					break;
				case IngameDefs.ActionKind.Dodge:
					UpdateDodge();
					break;
				case IngameDefs.ActionKind.Damage:
                    switch(nowActionParam.DamageKind)
                    {
                        case IngameDefs.DamageKind.Normal:
                            UpdateNormalDamage();
                            break;
                        case IngameDefs.DamageKind.Blow:
                            UpdateNormalBlow();
                            break;
                        case IngameDefs.DamageKind.Death:
                            UpdateNormalDeath();
                            break;
                    }
					break;
				case IngameDefs.ActionKind.ManualDodge:
					UpdateManualDodge();
					break;
				case IngameDefs.ActionKind.Shield:
					UpdateShield();
					break;
				case IngameDefs.ActionKind.Aura:
					UpdateAura();
					break;
			}

			// This runs even when the Update method called StopAttack this frame, so timer ends at
			// deltaTime; StartCommon zeroes it again before the next action reads it.
			timer += Time.deltaTime;
		}

		// These shield timers are kept outside the IsAttacking block because the shield action
		// stops itself after each step while these waits go on.
		if(shieldInvocationOpenFlag)
		{
			shieldInvocationOpenTime += Time.deltaTime;
		}
		if(shieldInvocationCloseFlag)
		{
			shieldInvocationCloseTime += Time.deltaTime;
		}
	}

	/// <summary>
	/// 格闘攻撃更新
	/// </summary>
	private void UpdateWrestleAttack()
	{
		// Relies on StartAction having routed by ActionKind; a parameter of another type would
		// give null here.
		SO_ActionParamWrestle wParam = nowActionParam as SO_ActionParamWrestle;

		switch(state)
		{
			case 0: // 初期化
				// With team index 0 or 1, 1 - TeamIndex picks the other team. Without an active
				// opponent the attack stops at once, before any motion, voice or cool time.
				ActorPlayer tgtPlayer = IngameSingletonBase<ActorManager>
						.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
				if(tgtPlayer == null)
				{
					StopAttack();
					return;
				}

				if(wParam.ForCounter){
					SoundManager.PlaySE(
							SeNo.se262);
				}

				// Sizes each hit's flag arrays to its own effect and SE lists; a hit with no list
				// keeps a null inner array, and UpdateWrestleParam then skips that hit's effects
				// or sounds.
				for(int i = 0; i < wParam.HitParameters.Count; ++i){
					ActionParamWrestleHitParameter hitParam = wParam.HitParameters[i];
					if(wrestleEffectGenerated != null &&
							wrestleEffectGenerated.Length > i &&
							hitParam.EffectSettings != null){
						wrestleEffectGenerated[i] = new bool[hitParam.EffectSettings.Length];
					}
					if(wrestleSoundPlayed != null &&
							wrestleSoundPlayed.Length > i &&
							hitParam.SESettings != null){
						wrestleSoundPlayed[i] = new bool[hitParam.SESettings.Length];
					}
				}

				Player.Anim.SetAttackMotion(
						wParam.Motion, 0.1f, wParam.MotionLoopNum);

				IngameVoiceManager.PlayVoice(
						Player,
						IngameVoiceManager.IngameVoiceReq.Attack);
				timer = 0f;
				state = 1;
				// Falls into the attack step on the same frame, so hits, effects and sounds with
				// zero delay act at once.
				goto case 1;

			case 1: // 攻撃
				// The boost lasts from BoostStartTime until BoostEndTime, and a negative time
				// removes that bound. With start 0.2 and end -1 it lasts from 0.2 s to the end.
				// The end test runs second, so it wins when both are reached.
				bool boostFlag = false;
				if(wParam.BoostStartTime >= 0 &&
						wParam.BoostStartTime <= timer) boostFlag = true;
				if(wParam.BoostEndTime >= 0 &&
						wParam.BoostEndTime <= timer) boostFlag = false;

				if(boostFlag)
				{
					Player.Status.BoostRate = wParam.BoostRate;
				}
				else
				{
					Player.Status.BoostRate = 1;
				}

				// The start is inclusive and the end exclusive, so equal times give no
				// collisionless window.
				if(timer >= wParam.InvincibleStartTime &&
						timer < wParam.InvincibleEndTime)
				{
					Player.Status.SetCollisionless(
							PlayerStatus.CollisionlessReason.Attacker, true);
				}
				else
				{
					Player.Status.SetCollisionless(
							PlayerStatus.CollisionlessReason.Attacker, false);
				}

				// StopAttack leaves nowReqInfo in place, so actionIndex is still valid for the
				// cool time set after it.
				if(timer >= wParam.Duration)
				{
					// 攻撃終了
					StopAttack();
                    // Counters share the single defense cool time; normal wrestle attacks get a
                    // cool time per action index.
                    if(wParam.ForCounter){
						Player.Status.SetDefenseCoolTime(wParam.CoolTime);
					}else{
						Player.Status.SetWrestleCoolTime(
								nowReqInfo.actionIndex, wParam.CoolTime);
					}
					return;
				}
				break;
		}

		// This loop runs after the state switch, except on the frame the attack stopped. It reads
		// wParam, which is a local copy, not the cleared field.
		for(int i = 0; i < wParam.HitParameters.Count; ++i){
			UpdateWrestleParam(wParam, i);
		}
	}

	/// <summary>
	/// Handles one hit parameter each frame. It spawns the hit's bullet once ColliderDelay has
	/// passed, fires its effects and SEs at their own delays, and switches the broom trail.
	/// </summary>
	private void UpdateWrestleParam(SO_ActionParamWrestle _wParam, int _hitParamIndex){
		ActionParamWrestleHitParameter hitParam = _wParam.HitParameters[_hitParamIndex];
		// 攻撃弾生成
		if(bulletGenerateNum <= _hitParamIndex &&
				hitParam.ColliderDelay <= timer)
		{
			WrestleBullet wBullet = BulletManager.CreateWrestleBullet(Player, Player.transform, _wParam, nowReqInfo.currentLv, Player.Status.Attribute, _hitParamIndex);

			// Once a hit has spawned, a manual dodge can no longer cancel this wrestle.
			IsEnableManualDodge = false;
			bulletGenerateNum++;

			if(wBullets == null){
				wBullets = new List<WrestleBullet>();
			}
			wBullets.Add(wBullet);
		}

		// エフェクト生成
		if(hitParam.EffectSettings != null)
		{
			for(int i = 0; i < hitParam.EffectSettings.Length; ++i)
			{
				// These bounds and null checks let a hit whose flag array was never allocated pass
				// without playing any effect.
				if(wrestleEffectGenerated != null &&
						wrestleEffectGenerated.Length > _hitParamIndex &&
						wrestleEffectGenerated[_hitParamIndex] != null &&
						wrestleEffectGenerated[_hitParamIndex].Length > i &&
						!wrestleEffectGenerated[_hitParamIndex][i])
				{
					SO_ActionParamBase.EffectSetting effectSet =
							hitParam.EffectSettings[i];

					// The flag is set only when the delay is reached, so each effect is created on
					// the first frame its delay has passed and never again.
					if(effectSet._delay <= timer)
					{
						Quaternion effectRot = Quaternion.Euler(effectSet._rot);

						IngameEffectManager.CreateEffectAttachActor(
								effectSet._effectNo, Player.Status.Attribute, Player,
								effectSet._pos, effectRot);

						wrestleEffectGenerated[_hitParamIndex][i] = true;
					}
				}
			}
		}

		// SE再生
		if(hitParam.SESettings != null)
		{
			for(int i = 0; i < hitParam.SESettings.Length; ++i)
			{
				if(wrestleSoundPlayed != null &&
						wrestleSoundPlayed.Length > _hitParamIndex &&
						wrestleSoundPlayed[_hitParamIndex] != null &&
						wrestleSoundPlayed[_hitParamIndex].Length > i &&
						!wrestleSoundPlayed[_hitParamIndex][i])
				{
					SO_ActionParamBase.SESetting seSet =
							hitParam.SESettings[i];

					if(seSet._delay <= timer)
					{
						// A setting with SeNo.None still marks itself as played, so it is not
						// checked again.
						if(seSet._seNo != SeNo.None)
						{
							SoundManager.PlaySE(seSet._seNo);
						}

						wrestleSoundPlayed[_hitParamIndex][i] = true;
					}
				}
			}
		}

		// トレイルエフェクトON/OFF
		bool trailFlag = false;
		if(hitParam.TrailStartTime >=0 &&
				hitParam.TrailStartTime <= timer) trailFlag = true;
		if(hitParam.TrailEndTime >=0 &&
				hitParam.TrailEndTime <= timer) trailFlag = false;
		Player.Broom.SetTrailEffect(trailFlag);
	}

	/// <summary>
	/// Computes a bullet launch direction. When aiming at a present opponent, it looks from this
	/// object's local position toward the opponent's collider position and then adds the Euler
	/// offset. Otherwise it applies the offset to this object's own rotation.
	/// </summary>
	private Vector3 calcLaunchDir(bool isAim, Vector3 angle){
		if(isAim)
		{
			ActorPlayer targetPlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
			if(targetPlayer)
			{
				Vector3 aimDir = targetPlayer.ColliderPos - transform.localPosition;
				float aimDist = aimDir.magnitude;
				
				// A zero distance would give a zero look vector, so it falls back to the
				// own-rotation direction.
				if(aimDist > 0)
				{
					aimDir /= aimDist;

					return Quaternion.LookRotation(aimDir) *
					Quaternion.Euler(angle) * Vector3.forward;
				}
			}
		}
		
		return transform.localRotation * Quaternion.Euler(angle) * Vector3.forward;
	}
	/// <summary>
	/// 射撃攻撃更新
	/// </summary>
	private void UpdateShooting()
	{
		SO_ActionParamShooting sParam = nowActionParam as SO_ActionParamShooting;
		
		switch(state)
		{
			case 0: // 初期化
				// A barrier shows the defense shield effect and its SE instead of the attack
				// motion.
				if(sParam.ForBarrier){
					IngameEffectManager.CreateEffectAttachActor(
						IngameDefs.IngameEffectNo.Ef_DefenseShield, Defs.Attribute.None,
						Player, 0f);

					SoundManager.PlaySE(
							SeNo.se263);
				}else{
					Player.Anim.SetAttackMotion(
							sParam.Motion, 0.1f, sParam.MotionLoopNum);
				}

				if(sParam.EffectSettings != null)
				{
					effectGenerated = new bool[sParam.EffectSettings.Length];
				}
				if(sParam.SESettings != null)
				{
					soundPlayed = new bool[sParam.SESettings.Length];
				}

				state = 1;
				goto case 1;
			case 1: // 攻撃
				// 弾個別設定使用か
				if(sParam.UseDetailSettings)
				{
					for(int i = 0; i < sParam.DetailSettings.Length; ++i)
					{
						SO_ActionParamShooting.BulletSetting bulletSetting =
								sParam.DetailSettings[i];

						// 生成
						if(!bulletGenerated[i] &&
								timer >= bulletSetting.GenerateDelay)
						{
							// The attack voice plays when the first bullet spawns, not at the
							// start of the action.
							if(i == 0){
								IngameVoiceManager.PlayVoice(
										Player,
										IngameVoiceManager.IngameVoiceReq.Attack);
							}

							// 生成位置
							Vector3 generatePos = bulletSetting.GeneratePos;
							// Rotates the configured offset into the horizontal direction toward
							// the opponent; y is zeroed so the offset stays level, and a zero
							// direction leaves the offset unrotated.
							if(bulletSetting.RotateGeneratePos)
							{
								ActorPlayer targetPlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
								if(targetPlayer)
								{
									Vector3 aimDir = targetPlayer.transform.localPosition - Player.transform.localPosition;
									aimDir.y = 0;
									if(aimDir.sqrMagnitude > 0)
									{
										generatePos = Quaternion.LookRotation(aimDir) * generatePos;
									}
								}
							}

							sBullets[i] = BulletManager.CreateShootingBullet(
									Player, Player.transform, sParam, nowReqInfo.currentLv, Player.Status.Attribute,
									generatePos);

							// The bullet faces its launch direction from creation, before it is
							// launched.
							sBullets[i].transform.localRotation = Quaternion.LookRotation(calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle));

							bulletGenerated[i] = true;
							bulletGenerateNum++;
						}

						// 発射
						if(bulletGenerated[i] && !bulletLaunched[i]){
							// Until its launch delay passes, a spawned bullet keeps turning toward
							// the current launch direction, so an aimed bullet follows the
							// opponent while it waits.
							if(timer >= bulletSetting.LaunchDelay)
							{
								float bulletSpeed = sParam.BulletSpeed;

								if(sParam.IsHoming)
								{
									sBullets[i].LaunchHoming(
											calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle),
											bulletSpeed, sParam.HomingSpeed);
								}
								else
								{
									sBullets[i].Launch(calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle), bulletSpeed);
								}

								if(sParam.LaunchSE != SeNo.None)
								{
									SoundManager.PlaySE(sParam.LaunchSE);
								}

								bulletLaunched[i] = true;
								bulletLaunchNum++;

								// The manual dodge opens only after every detail bullet has
								// launched.
								if(bulletLaunchNum == sParam.DetailSettings.Length)
								{
									IsEnableManualDodge = true;
								}
							}else{
								sBullets[i].transform.rotation = Quaternion.LookRotation(calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle));
							}
						}
					}
				}
				else
				{
					// Uniform mode: bullet i spawns at BulletGenerateDelay * (i + 1), so a delay
					// of 0.1 gives 0.1, 0.2 and 0.3 s; starting at bulletGenerateNum skips bullets
					// already made.
					for(int i = bulletGenerateNum;
							i < sParam.BulletLaunchNum; ++i)
					{
						// 生成
						if(sParam.BulletGenerateDelay +
								sParam.BulletGenerateDelay * i <= timer)
						{
							if(i == 0){
								IngameVoiceManager.PlayVoice(
										Player,
										IngameVoiceManager.IngameVoiceReq.Attack);
							}

							sBullets[i] = BulletManager.CreateShootingBullet(
									Player, Player.transform, sParam, nowReqInfo.currentLv, Player.Status.Attribute,
									Vector3.zero);

							bulletGenerated[i] = true;
							bulletGenerateNum++;
						}
					}

					// Bullet i launches at BulletLaunchDelay + BulletLaunchInterval * i, so 0.5
					// and 0.1 give 0.5, 0.6 and 0.7 s, and only once that bullet exists;
					// bulletLaunchNum is the first unlaunched index.
					for(int i = bulletLaunchNum; i < sParam.BulletLaunchNum; ++i)
					{
						// 発射
						if(sParam.BulletLaunchDelay +
								sParam.BulletLaunchInterval * i <= timer &&
								bulletGenerated[i])
						{
							float bulletSpeed = sParam.BulletSpeed;

							if(sParam.IsHoming)
							{
								sBullets[i].LaunchHoming(bulletSpeed, sParam.HomingSpeed);
							}
							else
							{
								sBullets[i].Launch(bulletSpeed);
							}

							if(sParam.LaunchSE != SeNo.None)
							{
								SoundManager.PlaySE(sParam.LaunchSE);
							}

							bulletLaunchNum++;

							if(bulletLaunchNum == sParam.BulletLaunchNum)
							{
								IsEnableManualDodge = true;
							}
						}
					}
				}

				// エフェクト生成
				if(sParam.EffectSettings != null)
				{
					for(int i = 0; i < sParam.EffectSettings.Length; ++i)
					{
						if(!effectGenerated[i])
						{
							SO_ActionParamBase.EffectSetting effectSet =
									sParam.EffectSettings[i];

							if(effectSet._delay <= timer)
							{
								Quaternion effectRot = Quaternion.Euler(effectSet._rot);

								IngameEffectManager.CreateEffectAttachActor(
										effectSet._effectNo, Player.Status.Attribute, Player,
										effectSet._pos, effectRot);

								effectGenerated[i] = true;
							}
						}
					}
				}

				// SE再生
				if(sParam.SESettings != null)
				{
					for(int i = 0; i < sParam.SESettings.Length; ++i)
					{
						if(!soundPlayed[i])
						{
							SO_ActionParamBase.SESetting seSet =
									sParam.SESettings[i];

							if(seSet._delay <= timer)
							{
								if(seSet._seNo != SeNo.None)
								{
									SoundManager.PlaySE(seSet._seNo);
								}

								soundPlayed[i] = true;
							}
						}
					}
				}

				// 攻撃中の無敵判定
				if(timer >= sParam.InvincibleStartTime &&
						timer < sParam.InvincibleEndTime)
				{
					Player.Status.SetInvincible(
							PlayerStatus.InvincibleReason.Attacker, true);
				}
				else
				{
					Player.Status.SetInvincible(
							PlayerStatus.InvincibleReason.Attacker, false);
				}

				// 終了判定
				if(timer >= sParam.Duration)
				{
					// 攻撃終了
					StopAttack();
					if(sParam.ForBarrier){
						Player.Status.SetDefenseCoolTime(sParam.CoolTime);
					}else{
						Player.Status.SetShootingCoolTime(
								nowReqInfo.actionIndex, sParam.CoolTime);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Same direction rule as the calcLaunchDir above, but measured from the given transform, so a
	/// shot can be aimed from a Fannel body instead of from the player.
	/// </summary>
	private Vector3 calcLaunchDir(bool isAim, Vector3 angle, Transform _transform){
		if(isAim)
		{
			ActorPlayer targetPlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
			if(targetPlayer)
			{
				Vector3 aimDir = targetPlayer.ColliderPos - _transform.localPosition;
				float aimDist = aimDir.magnitude;
				
				if(aimDist > 0)
				{
					aimDir /= aimDist;

					return Quaternion.LookRotation(aimDir) *
					Quaternion.Euler(angle) * Vector3.forward;
				}
			}
		}
		
		return _transform.localRotation * Quaternion.Euler(angle) * Vector3.forward;
	}

	/// <summary>
	/// 射撃攻撃更新
	/// </summary>
	private void UpdateShootingFannel(FannelAttackManager _fannelAttackManager)
	{
		SO_ActionParamShooting sParam = _fannelAttackManager.nowActionParam as SO_ActionParamShooting;
		
		switch(_fannelAttackManager.state)
		{
			case 0: // 初期化
				Player.Anim.SetAttackMotion(
						sParam.Motion, 0.1f, sParam.MotionLoopNum);
				
				if(sParam.EffectSettings != null)
				{
					_fannelAttackManager.effectGenerated = new bool[sParam.EffectSettings.Length];
				}
				if(sParam.SESettings != null)
				{
					_fannelAttackManager.soundPlayed = new bool[sParam.SESettings.Length];
				}
				
				_fannelAttackManager.state = 1;
				goto case 1;
			case 1: // 攻撃
				// 弾個別設定使用か
				if(sParam.UseDetailSettings)
				{
					for(int i = 0; i < sParam.DetailSettings.Length; ++i)
					{
						SO_ActionParamShooting.BulletSetting bulletSetting = sParam.DetailSettings[i];

						// 生成
						if(! _fannelAttackManager.bulletGenerated[i] &&
						   _fannelAttackManager.timer >= bulletSetting.GenerateDelay)
						{
							if(i == 0){
								IngameVoiceManager.PlayVoice(
									Player,
									IngameVoiceManager.IngameVoiceReq.Attack);
							}
							
							// 生成位置
							Vector3 generatePos = bulletSetting.GeneratePos;
							
							// The body is created with false as the last argument, while its shots
							// pass true.
							_fannelAttackManager.sBullets[i] = BulletManager.CreateShootingBullet(
								Player, Player.transform, sParam, _fannelAttackManager.nowReqInfo.currentLv, Player.Status.Attribute,
								generatePos, false);
							Vector3 routeDir = IngameStageManager.RoutePointList[0].DirNext;
							Quaternion look = Quaternion.FromToRotation(Vector3.forward, new Vector3(0, 0, 0));
							_fannelAttackManager.sBullets[i].transform.localRotation = look;

							// Only a body that has a Fannel gets its start animation and its
							// effect and broom rotation set.
							Fannel fannel = _fannelAttackManager.sBullets[i].Fannel;
							if(fannel != null)
							{
								fannel.Anim.SetStart();
								_fannelAttackManager.sBullets[i].BulletEffect.transform.localRotation = look;
								fannel.Broom.transform.localRotation = look;
							}
							
							_fannelAttackManager.bulletGenerated[i] = true;
						}

						if(_fannelAttackManager.fannelBullets != null &&
						   _fannelAttackManager.bulletGenerated[i])
						{
							
							// LunchFannle is called once per body; bulletLaunched marks that call,
							// not a shot.
							if(! _fannelAttackManager.bulletLaunched[i]){
								_fannelAttackManager.bulletLaunched[i] = true;
								_fannelAttackManager.sBullets[i].LunchFannle();
							}
							
							// 発射
							if(! _fannelAttackManager.fannelBullets[i].fannelBulletGenerated &&
							   _fannelAttackManager.fannelBullets[i].timer >= bulletSetting.GenerateDelay)
							{
								// 生成位置
								Vector3 generatePos = new Vector3(0, 0, 0);
								
								ActorPlayer targetPlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
								if(bulletSetting.RotateGeneratePos && targetPlayer)
								{
									Vector3 aimDir = targetPlayer.transform.localPosition - _fannelAttackManager.sBullets[i].transform.position;
									aimDir.y = 0;
									if(aimDir.sqrMagnitude > 0)
									{
										generatePos = Quaternion.LookRotation(aimDir) * generatePos;
									}
								}
								
								// The shot is created under the Fannel body's transform, not the
								// player's.
								_fannelAttackManager.fannelBullets[i].fannelBullets = BulletManager.CreateShootingBullet(
									Player, _fannelAttackManager.sBullets[i].transform, sParam, _fannelAttackManager.nowReqInfo.currentLv, Player.Status.Attribute,
									generatePos, true);
								
								_fannelAttackManager.fannelBullets[i].fannelBullets.transform.localRotation = Quaternion.LookRotation(calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle, _fannelAttackManager.sBullets[i].transform));
								
								_fannelAttackManager.fannelBullets[i].fannelBulletGenerated = true;
							}
							
							if(_fannelAttackManager.fannelBullets[i].fannelBulletGenerated &&
							   ! _fannelAttackManager.fannelBullets[i].fannelBulletLaunched){
								
								// Before its launch delay the shot keeps turning toward the
								// current launch direction, as in UpdateShooting.
								if(_fannelAttackManager.fannelBullets[i].timer >= bulletSetting.LaunchDelay)
								{
									// Fannel shots use FannelBulletSpeed rather than BulletSpeed.
									float bulletSpeed = sParam.FannelBulletSpeed;
									
									if(sParam.IsHoming)
									{
										_fannelAttackManager.fannelBullets[i].fannelBullets.LaunchHoming(
											calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle, _fannelAttackManager.sBullets[i].transform),
											bulletSpeed, sParam.HomingSpeed);
									}
									else
									{
										_fannelAttackManager.fannelBullets[i].fannelBullets.Launch(calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle, _fannelAttackManager.sBullets[i].transform), bulletSpeed);
									}
									
									if(sParam.LaunchSE != SeNo.None)
									{
										SoundManager.PlaySE(sParam.LaunchSE);
									}
									
									_fannelAttackManager.fannelBullets[i].fannelBulletLaunched = true;
									_fannelAttackManager.bulletLaunchNum++;
									
									// Reaching the full detail count opens the manual dodge on the
									// manager only; the player's own IsEnableManualDodge is not
									// changed.
									if(_fannelAttackManager.bulletLaunchNum == sParam.DetailSettings.Length)
									{
										_fannelAttackManager.IsEnableManualDodge = true;
									}
								}else{
									_fannelAttackManager.fannelBullets[i].fannelBullets.transform.rotation = Quaternion.LookRotation(calcLaunchDir(bulletSetting.IsAim, bulletSetting.LaunchAngle, _fannelAttackManager.sBullets[i].transform));
								}
							}
							
							// Each shot's timer advances every frame in detail mode, including
							// while the shot is in flight.
							_fannelAttackManager.fannelBullets[i].timer += Time.deltaTime;
							// When a launched shot's object is no longer active in the hierarchy,
							// its flags and timer reset so it can spawn again.
							if(_fannelAttackManager.fannelBullets[i].fannelBulletGenerated &&
							   _fannelAttackManager.fannelBullets[i].fannelBulletLaunched &&
							   ! _fannelAttackManager.fannelBullets[i].fannelBullets.gameObject.activeInHierarchy)
							{
								_fannelAttackManager.fannelBullets[i].fannelBulletGenerated = false;
								_fannelAttackManager.fannelBullets[i].fannelBulletLaunched = false;
								_fannelAttackManager.fannelBullets[i].timer = 0;
							}
						}
					}
				}
				else
				{
					// Uniform mode: StartFannelAttack sizes the arrays to one body and one shot,
					// and fannleBulletIndex walks through the shots of a round.
					for(int i = 0; i < _fannelAttackManager.sBullets.Length; ++i)
					{
						// 生成
						if(! _fannelAttackManager.bulletGenerated[i] &&
						   sParam.BulletGenerateDelay + sParam.BulletGenerateDelay * i <= _fannelAttackManager.timer)
						{
							if(i == 0){
								IngameVoiceManager.PlayVoice(
									Player,
									IngameVoiceManager.IngameVoiceReq.Attack);
							}
							
							// 生成位置
							Vector3 pos = new Vector3(0.8f, 0.0f, -0.8f);
							
							_fannelAttackManager.sBullets[i] = BulletManager.CreateShootingBullet(
								Player, Player.transform, sParam, _fannelAttackManager.nowReqInfo.currentLv, Player.Status.Attribute,
								pos, false);
							
							_fannelAttackManager.bulletGenerated[i] = true;
							Vector3 routeDir = IngameStageManager.RoutePointList[0].DirNext;
							Quaternion look = Quaternion.FromToRotation(Vector3.forward, new Vector3(0, 0, 0));
							_fannelAttackManager.sBullets[i].transform.localRotation = look;

							Fannel fannel = _fannelAttackManager.sBullets[i].Fannel;
							if(fannel != null)
							{
								fannel.Anim.SetStart();
								_fannelAttackManager.sBullets[i].BulletEffect.transform.localRotation = look;
								fannel.Broom.transform.localRotation = look;
							}
						}
						
						if(_fannelAttackManager.bulletGenerated[i]){
							
							if(! _fannelAttackManager.bulletLaunched[i]){
								_fannelAttackManager.bulletLaunched[i] = true;
								_fannelAttackManager.sBullets[i].LunchFannle();
							}
							
							// 生成
							for(int k=_fannelAttackManager.fannleBulletIndex; k<_fannelAttackManager.fannelBullets.Length; ++k){
								if(! _fannelAttackManager.fannelBullets[k].fannelBulletGenerated &&
								   sParam.BulletGenerateDelay + sParam.BulletGenerateDelay * k <= _fannelAttackManager.timer)
								{
									// 生成位置
									Vector3 generatePos = new Vector3(0, 0, 0);
									
									ActorPlayer targetPlayer = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
									if(targetPlayer)
									{
										Vector3 aimDir = targetPlayer.transform.localPosition - _fannelAttackManager.sBullets[i].transform.position;
										aimDir.y = 0;
										if(aimDir.sqrMagnitude > 0)
										{
											generatePos = Quaternion.LookRotation(aimDir) * generatePos;
										}
									}
									
									_fannelAttackManager.fannelBullets[k].fannelBullets = BulletManager.CreateShootingBullet(
										Player, _fannelAttackManager.sBullets[i].transform, sParam, _fannelAttackManager.nowReqInfo.currentLv, Player.Status.Attribute,
										generatePos, true);
									
									// Uniform shots always aim at the opponent with a fixed Euler
									// offset of (0, 0, 30).
									_fannelAttackManager.fannelBullets[k].fannelBullets.transform.localRotation = Quaternion.LookRotation(calcLaunchDir(true, new Vector3(0,0,30), _fannelAttackManager.sBullets[i].transform));
									
									_fannelAttackManager.fannelBullets[k].fannelBulletGenerated = true;
								}
								
							}
							
							// 発射
							for(int k=_fannelAttackManager.fannleBulletIndex; k<_fannelAttackManager.fannelBullets.Length; ++k){
								// Launch is timed on the shot's own timer: BulletLaunchDelay +
								// BulletLaunchInterval * k.
								if(sParam.BulletLaunchDelay +
								   sParam.BulletLaunchInterval * k <= _fannelAttackManager.fannelBullets[k].timer &&
								   ! _fannelAttackManager.fannelBullets[k].fannelBulletLaunched &&
								   _fannelAttackManager.fannelBullets[k].fannelBulletGenerated)
								{
									float bulletSpeed = sParam.FannelBulletSpeed;
									
									if(sParam.IsHoming)
									{
										_fannelAttackManager.fannelBullets[k].fannelBullets.LaunchHoming(calcLaunchDir(true, new Vector3(0,0,30), _fannelAttackManager.sBullets[i].transform), bulletSpeed, sParam.HomingSpeed);
									}
									else
									{
										_fannelAttackManager.fannelBullets[k].fannelBullets.Launch(calcLaunchDir(true, new Vector3(0,0,30), _fannelAttackManager.sBullets[i].transform), bulletSpeed);
									}
									
									if(sParam.LaunchSE != SeNo.None)
									{
										SoundManager.PlaySE(sParam.LaunchSE);
									}
									
									_fannelAttackManager.fannleBulletIndex++;
									if(bulletLaunchNum == sParam.BulletLaunchNum)
									{
										_fannelAttackManager.IsEnableManualDodge = true;
									}
									_fannelAttackManager.fannelBullets[k].fannelBulletLaunched = true;
								}
								
							}
							
							// Recycles every launched shot whose object has gone inactive, so it
							// can spawn again on a later frame.
							for(int k=0;k<_fannelAttackManager.fannelBullets.Length;k++){
								if(_fannelAttackManager.fannelBullets[k].fannelBulletGenerated &&
								   _fannelAttackManager.fannelBullets[k].fannelBulletLaunched &&
								   ! _fannelAttackManager.fannelBullets[k].fannelBullets.gameObject.activeInHierarchy)
								{
									_fannelAttackManager.fannelBullets[k].fannelBulletGenerated = false;
									_fannelAttackManager.fannelBullets[k].fannelBulletLaunched = false;
									_fannelAttackManager.fannelBullets[k].timer = 0;
								}
							}
							
							// Only the shot at the round index advances its timer. When the index
							// passes the end, the index and launch count return to 0. With one
							// shot, a launch moves the index to 1 and the same frame resets it to
							// 0.
							if(_fannelAttackManager.fannleBulletIndex < _fannelAttackManager.fannelBullets.Length)
							{
								_fannelAttackManager.fannelBullets[_fannelAttackManager.fannleBulletIndex].timer += Time.deltaTime;
							}
							else
							{
								_fannelAttackManager.fannleBulletIndex = 0;
								_fannelAttackManager.bulletLaunchNum = 0;
							}
						}
					}
				}
				
				// エフェクト生成
				if(sParam.EffectSettings != null)
				{
					for(int i = 0; i < sParam.EffectSettings.Length; ++i)
					{
						if(! _fannelAttackManager.effectGenerated[i])
						{
							SO_ActionParamBase.EffectSetting effectSet =
								sParam.EffectSettings[i];
							
							if(effectSet._delay <= _fannelAttackManager.timer)
							{
								Quaternion effectRot = Quaternion.Euler(effectSet._rot);
								
								IngameEffectManager.CreateEffectAttachActor(
									effectSet._effectNo, Player.Status.Attribute, Player,
									effectSet._pos, effectRot);
								
								_fannelAttackManager.effectGenerated[i] = true;
							}
						}
					}
				}
				
				// SE再生
				if(sParam.SESettings != null)
				{
					for(int i = 0; i < sParam.SESettings.Length; ++i)
					{
						if(! _fannelAttackManager.soundPlayed[i])
						{
							SO_ActionParamBase.SESetting seSet =
								sParam.SESettings[i];
							
							if(seSet._delay <= _fannelAttackManager.timer)
							{
								if(seSet._seNo != SeNo.None)
								{
									SoundManager.PlaySE(seSet._seNo);
								}
								
								_fannelAttackManager.soundPlayed[i] = true;
							}
						}
					}
				}
				
				// 攻撃中の無敵判定
				if(_fannelAttackManager.timer >= sParam.InvincibleStartTime &&
				   _fannelAttackManager.timer < sParam.InvincibleEndTime)
				{
					Player.Status.SetInvincible(
						PlayerStatus.InvincibleReason.Attacker, true);
				}
				else
				{
					Player.Status.SetInvincible(
						PlayerStatus.InvincibleReason.Attacker, false);
				}
				
				// 終了判定
				if(_fannelAttackManager.timer >= sParam.Duration)
				{
					// 攻撃終了
					StopAttackFannel(true);
					Player.Status.SetShootingCoolTime(
						_fannelAttackManager.nowReqInfo.actionIndex, sParam.CoolTime);
				}
				break;
		}
	}

	/// <summary>
	/// Spawns every Fannel body at once, without waiting for delays. With isNoRun the body is not
	/// started and its burner is turned off, so it stays idle until fannelAnimStart or
	/// fannelAnimReStart.
	/// </summary>
	public void CreateFannel(FannelAttackManager _fannelAttackManager,bool isNoRun=false){
		SO_ActionParamShooting sParam = _fannelAttackManager.nowActionParam as SO_ActionParamShooting;
		
		// 弾個別設定使用か
		if(sParam.UseDetailSettings)
		{
			for(int i = 0; i < sParam.DetailSettings.Length; ++i)
			{
				SO_ActionParamShooting.BulletSetting bulletSetting = sParam.DetailSettings[i];
				
				// 生成
				if(! _fannelAttackManager.bulletGenerated[i])
				{
					// 生成位置
					Vector3 generatePos = bulletSetting.GeneratePos;
					
					_fannelAttackManager.sBullets[i] = BulletManager.CreateShootingBullet(
						Player, Player.transform, sParam, _fannelAttackManager.nowReqInfo.currentLv, Player.Status.Attribute,
						generatePos, false);
					Vector3 routeDir = IngameStageManager.RoutePointList[0].DirNext;
					Quaternion look = Quaternion.FromToRotation(Vector3.forward, new Vector3(0, 0, 0));
					_fannelAttackManager.sBullets[i].transform.localRotation = look;

					var fannel = _fannelAttackManager.sBullets[i].Fannel;
					if(fannel != null)
					{
						if(!isNoRun)
							fannel.Anim.SetStart();
						else
							fannel.Broom.SetBurnerEffect(false);
						
						_fannelAttackManager.sBullets[i].BulletEffect.transform.localRotation = look;
						fannel.Broom.transform.localRotation = look;
					}
					_fannelAttackManager.bulletGenerated[i] = true;
				}
			}
		}
		else
		{
			// Uniform mode spawns every slot without checking bulletGenerated.
			for(int i = 0; i < _fannelAttackManager.sBullets.Length; ++i)
			{
				// 生成位置
				Vector3 pos = new Vector3(0.8f, 0.0f, -0.8f);
				
				_fannelAttackManager.sBullets[i] = BulletManager.CreateShootingBullet(
					Player, Player.transform, sParam, _fannelAttackManager.nowReqInfo.currentLv, Player.Status.Attribute,
					pos, false);
				
				_fannelAttackManager.bulletGenerated[i] = true;
				Vector3 routeDir = IngameStageManager.RoutePointList[0].DirNext;
				Quaternion look = Quaternion.FromToRotation(Vector3.forward, new Vector3(0, 0, 0));
				_fannelAttackManager.sBullets[i].transform.localRotation = look;

				var fannel = _fannelAttackManager.sBullets[i].Fannel;
				if(fannel != null)
				{
					if(!isNoRun)
						fannel.Anim.SetStart();
					else
						fannel.Broom.SetBurnerEffect(false);

					_fannelAttackManager.sBullets[i].BulletEffect.transform.localRotation = look;
					fannel.Broom.transform.localRotation = look;
				}
			}
		}
	}

	/// <summary>
	/// 回避更新
	/// </summary>
	private void UpdateDodge()
	{
		// A dodge is collisionless from its start until InvincibleTime, and it uses the defense
		// cool time.
		SO_ActionParamDodge dParam = nowActionParam as SO_ActionParamDodge;

		switch(state)
		{
			case 0: // 初期化
				Player.Status.SetCollisionless(
						PlayerStatus.CollisionlessReason.Attacker, true);
				Player.Anim.SetMotion(IngameDefs.IngameMotion.Rolling, 0.1f);
				IngameVoiceManager.PlayVoice(
						Player,
						IngameVoiceManager.IngameVoiceReq.Avoid);
				SoundManager.PlaySE(
						SeNo.se261);
				state = 1;
				goto case 1;

			case 1: // 動作中
				// Collisionless is switched off every frame after InvincibleTime; StopAttack also
				// clears it at the end.
				if(timer >= dParam.InvincibleTime)
				{
					Player.Status.SetCollisionless(
							PlayerStatus.CollisionlessReason.Attacker, false);
				}

				if(timer >= dParam.Duration)
				{
					StopAttack();
					
					Player.Status.SetDefenseCoolTime(dParam.CoolTime);
				}
				break;
		}
	}

	/// <summary>
	/// 前転更新
	/// </summary>
	private void UpdateManualDodge()
	{
		// Rolls along the requested direction, moving by the change of a movement curve, with
		// effects, sounds and a collisionless window.
		SO_ActionParamManualDodge dParam =
				nowActionParam as SO_ActionParamManualDodge;

		switch(state)
		{
			case 0: // 初期化
				// dirVector converts to (x, y, 0), so the cross product with up is (0, 0, -x).
				// Input (-1, 0) gives z = 1 and a left roll; input (1, 0) or a purely vertical
				// input gives a right roll.
				Vector3 crs = Vector3.Cross(Vector3.up, nowReqInfo.dirVector);
				if(crs.z > 0)
				{
					Player.Anim.SetMotion(IngameDefs.IngameMotion.LeftRolling, 0.1f);
				}
				else
				{
					Player.Anim.SetMotion(IngameDefs.IngameMotion.RightRolling, 0.1f);
				}
				if(dParam.EffectSettings != null)
				{
					effectGenerated = new bool[dParam.EffectSettings.Length];
				}
				if(dParam.SESettings != null)
				{
					soundPlayed = new bool[dParam.SESettings.Length];
				}

				// Starts the curve difference from 0, so the first frame moves by the whole curve
				// value at time 0.
				prevValue = 0;

				state = 1;
				goto case 1;

			case 1: // 動作中
				// This frame's distance is (curve now - curve last frame) * MoveDistance. Curve
				// values 0.3 then 0.5 with MoveDistance 4 give 0.8. Only a positive distance moves
				// the player, so a falling curve moves nothing.
				float value = dParam.MoveCurveValue(timer / dParam.MoveTime);
				float dist = value - prevValue;
				dist *= dParam.MoveDistance;

				if(dist > 0)
				{
					// SetMove gets the local vector; the vector added to the position is first
					// rotated by RotNext of the route point the player has reached.
					Vector3 mVec = nowReqInfo.dirVector * dist;
					Player.Move.SetMove(mVec);
					
					mVec = IngameStageManager.RoutePointList[Player.Move.ArrivedPoint].RotNext * mVec;
					Player.Move.AddPos(mVec);
				}
	
				// エフェクト生成
				if(dParam.EffectSettings != null)
				{
					for(int i = 0; i < dParam.EffectSettings.Length; ++i)
					{
						if(!effectGenerated[i])
						{
							SO_ActionParamManualDodge.EffectSetting effectSet =
									dParam.EffectSettings[i];
							
							if(effectSet._delay <= timer)
							{
								Quaternion effectRot = Quaternion.Euler(effectSet._rot);
								
								IngameEffectManager.CreateEffectAttachActor(
										effectSet._effectNo, Player.Status.Attribute, Player,
										effectSet._pos, effectRot);
								
								effectGenerated[i] = true;
							}
						}
					}
				}
				
				// SE再生
				if(dParam.SESettings != null)
				{
					for(int i = 0; i < dParam.SESettings.Length; ++i)
					{
						if(!soundPlayed[i])
						{
							SO_ActionParamManualDodge.SESetting seSet =
									dParam.SESettings[i];
							
							if(seSet._delay <= timer)
							{
								if(seSet._seNo != SeNo.None)
								{
									SoundManager.PlaySE(seSet._seNo);
								}
								
								soundPlayed[i] = true;
							}
						}
					}
				}
				// 攻撃中の無敵判定
				if(timer >= dParam.InvincibleStartTime &&
						timer < dParam.InvincibleEndTime)
				{
					Player.Status.SetCollisionless(
							PlayerStatus.CollisionlessReason.Attacker, true);
				}
				else
				{
					Player.Status.SetCollisionless(
							PlayerStatus.CollisionlessReason.Attacker, false);
				}

				// 終了判定
				if(timer >= dParam.Duration)
				{
					// 攻撃終了
					StopAttack();
					Player.Status.SetDodgeCoolTime(dParam.CoolTime);
				}

				// Stored after the end check as well, so the next frame's difference always uses
				// this frame's value.
				prevValue = value;

				break;
		}
	}

    /// <summary>
    /// StartCommon resets state to 0, so the case comes only from the checks below: 2 when the
    /// shield should close, otherwise 1 when the open wait has passed, otherwise 0. Each case calls
    /// StopAttack, so this body runs once per StartShield call, and the timers kept by OnUpdate are
    /// checked only on those calls.
    /// </summary>
    private void UpdateShield()
    {
        SO_DefenseParam sParam = nowActionParam as SO_DefenseParam;

        // A defense parameter without ForShield does nothing here.
        if(!sParam.ForShield)
        {
            return;
        }

        if(shieldSecondInvocationFlag == false)
        {
            // The first opening waits ShieldInvocationCoolTime; every later one waits
            // ShieldSecondInvocationCoolTime.
            if(shieldInvocationOpenTime > sParam.ShieldInvocationCoolTime)
            {
                state = 1;
            }
        }
        else
        {
            if(shieldSecondInvocationFlag && shieldInvocationOpenTime > sParam.ShieldSecondInvocationCoolTime)
            {
                state = 1;
            }
        }


        // This test runs after the open test and overrides it, so closing wins when both are due;
        // Player.ShieldInvocation forces a close before the time runs out.
        if(shieldInvocationCloseTime > sParam.ShieldInvocationTime || Player.ShieldInvocation == true)
        {
            state = 2;
        }

		var sphere = Player.GetComponent<SphereCollider>();

		switch(state)
        {
            case 0:
                // Preparation copies the parameters onto the player only once and starts the open
                // wait.
                if(shieldflag == false)
                {
                    Player.ShieldFlag = sParam.ForShield;
                    Player.ShieldType = sParam.ShieldType;
                    Player.ShieldInvocationTime = sParam.ShieldInvocationTime;
                    Player.ShieldInvocationCoolTime = sParam.ShieldInvocationCoolTime;
                    
                    shieldflag = true;
                    shieldInvocationOpenFlag = true;
                    Player.ShieldInvocationPreparation = true;
                }
				StopAttack();
                break;
            case 1:
				Player.Anim.SetAttackMotion(sParam.Motion, 0.1f, sParam.MotionLoopNum);

                if(ShieldEffect == null){
                    // Parented with worldPositionStays false, so the prefab's local placement is
                    // kept relative to the player.
                    ShieldEffect = GameObject.Instantiate(sParam.ShieldEffect);
                    ShieldEffect.transform.SetParent(Player.transform, false);
                }else{
                    ShieldEffect.SetActive(true);
                }

                Player.ShieldElement = sParam.ShieldElement;
                Player.ShieldHitPoint = sParam.ShieldLife;
                Player.ShieldDeffence = sParam.Deffence;
                Player.ShieldAlive = true;

                // Defense grows by DeffenceAdd per EnemyLv: Deffence 10, DeffenceAdd 2 and EnemyLv
                // 3 give 16.
                for (int i = 0; i < sParam.EnemyLv; i++)
                {
                    Player.ShieldDeffence += sParam.DeffenceAdd;
                }

                // The radius is saved before it is changed, and state 2 puts it back.
                characterRadius = sphere.radius;
                sphere.radius = 0.4f;

                // Switches from the open wait to timing the open shield.
                shieldInvocationOpenTime = 0f;
                StopAttack();

                shieldInvocationOpenFlag = false;
                shieldInvocationCloseFlag = true;

                state = 0;
                break;
            case 2:

                // Closing clears the shield values, hides the effect, restores the radius and
                // resets every shield flag, so the next StartShield begins preparation again.
                Player.ShieldElement = Defs.Attribute.None;
                Player.ShieldHitPoint = 0f;
                ShieldEffect.SetActive(false);
                shieldInvocationCloseTime = 0f;
                sphere.radius = characterRadius;
                StopAttack();

                shieldflag = false;
                shieldInvocationOpenFlag = false;
                shieldInvocationCloseFlag = false;
                Player.ShieldInvocationPreparation = false;
                Player.ShieldInvocation = false;
                Player.ShieldAlive = false;

                // From now on the open wait uses the second cool time.
                shieldSecondInvocationFlag = true;

                state = 0;
                break;
        }
    }
    /// <summary>
    /// ダメージ更新
    /// </summary>
    private void UpdateNormalDamage()
	{
		// A normal hit plays a motion, opens the manual dodge after FlickDisableTime and ends at
		// Duration.
		SO_ActionParamDamage dParam = nowActionParam as SO_ActionParamDamage;
        switch (state)
		{
			case 0: // 初期化
                // The damage motion plays only when the hit check is set and patience has run out;
                // StartCommon set Patience from this parameter.
                if (Player.PlayerHitCheck && 
                    Player.Damager.Patience <= 0.0f)
                {
                    Player.Anim.SetMotion(IngameDefs.IngameMotion.Damage, 0.1f);
                }
				state = 1;
				goto case 1;

			case 1: // 動作中
				// Opens the manual dodge that StartDamage closed, so a flick can cut the rest of
				// the damage short.
				if(timer >= dParam.FlickDisableTime)
				{
					IsEnableManualDodge = true;
				}

				if(timer >= dParam.Duration)
				{
					StopAttack();
				}
				break;
		}
    }
    private void UpdateNormalBlow()
    {
        SO_ActionParamDamage dParam = nowActionParam as SO_ActionParamDamage;
        switch (state)
        {
            case 0: // 初期化
                // A blow turns the damager and plays its SE, then only waits for Duration.
                Player.Damager.SetRotation(true);
                SoundManager.PlaySE(SeNo.se280);

                state = 1;
                goto case 1;

            case 1: // 動作中
                if (timer >= dParam.Duration)
                {
                    StopAttack();
                }
                break;
        }
    }
	/// <summary>
	/// 死亡時更新
	/// </summary>
	private void UpdateNormalDeath()
	{
		// Death runs one of two sequences, chosen by the request's deathEffect. Each ends by
		// switching to the next team member and setting IsDead, then waits in its last state with
		// IsAttacking still true.
		SO_ActionParamDamage dParam = nowActionParam as SO_ActionParamDamage;
		
		if(nowReqInfo.deathEffect)
		{
			// 死亡時エフェクトあり
			switch(state)
			{
			case 0: // 初期化
				// The shield effect is hidden here, since it has no owner once the player dies.
				if(ShieldEffect){
					ShieldEffect.SetActive(false);
				}

				Player.StartDeathFlash(2, 0.5f);
				Player.Anim.SetMotion(IngameDefs.IngameMotion.Death, 0.1f);
				effectGenerated = new bool[1];
				state = 1;
				goto case 1;
				
			case 1:
			case 2: // 動作中
				// Cases 1 and 2 share this code; state 2 only records that the camera shake and
				// its sounds have already played, so they happen once.
				if(state == 1 && 
				   timer >= dParam.DeathCameraShakeDelay)
				{
                    SoundManager.PlaySE(SeNo.se276);
                    SoundManager.PlaySE(SeNo.se125);
					IngameSingletonBase<IngameCameraManager>.Instance.PlayerCamera.SetShake(IngameDefs.CameraShakeType.M);
					state = 2;
				}

				// Uses the one-slot array allocated in state 0 so the death effect is created
				// once.
				if(! effectGenerated[0] &&
				   timer >= dParam.DeathEffectDelay)
				{
					IngameEffectManager.CreateEffectAttachActor(
							IngameDefs.IngameEffectNo.Ef_Death, Defs.Attribute.None,
							Player, 0);
					effectGenerated[0] = true;
				}
				// At Duration the body is hidden and made collisionless, and timer resets so state
				// 3 counts a fresh second.
				if(timer >= dParam.Duration)
				{
					// 体表示OFF
					Player.SetRendererEnable(false);
					Player.Status.SetCollisionless(
							PlayerStatus.CollisionlessReason.Death, true);

					if(Player.MyTeam.TeamIndex == 1)
					{
						IngameTutorialManager.TutorialStartCheck(
								IngameDefs.TutorialStartTrig.DestroyEnemy, 0f);
					}
					
					timer = 0;
					state = 3;
				}
				break;
			case 3:
				if(timer >= 1.0f)
				{
					// A negative result means no member could be switched in, and the UI is not
					// updated; IsDead is set in either case.
					int activePlayerNum = IngameSingletonBase<ActorManager>.Instance.ChangeActivePlayer(
							Player.MyTeam.TeamIndex);
					if(activePlayerNum >= 0)
					{
						IngameSingletonBase<IngameUIManager>.Instance.SelectActivePlayer(
								Player.MyTeam.TeamIndex, activePlayerNum);

						if(Player.MyTeam.TeamIndex == 1)
						{
							IngameTutorialManager.TutorialStartCheck(
									IngameDefs.TutorialStartTrig.AppearEnemy, 0.2f);
						}
					}
					
					state = 4;
					Player.Status.IsDead = true;
				}
				break;
			// StartDamage refuses new damage while a Death runs, so the player stays here until
			// another part of the game moves on.
			case 4:
				// ゲーム側にシーケンスを進める為に待機する
				break;
			}
		}
		else
		{
			// 死亡時エフェクトなし
			switch(state)
			{
			case 0: // 初期化
				Player.Anim.SetMotion(IngameDefs.IngameMotion.Damage, 0.1f);
				state = 1;
				goto case 1;

			case 1: // 動作中
				if(timer >= dParam.Duration)
				{
					int activePlayerNum = IngameSingletonBase<ActorManager>.Instance.ChangeActivePlayer(
							Player.MyTeam.TeamIndex);
					if(activePlayerNum >= 0)
					{
						IngameSingletonBase<IngameUIManager>.Instance.SelectActivePlayer(
								Player.MyTeam.TeamIndex, activePlayerNum);
					}
					
					state = 2;
					Player.Status.IsDead = true;
				}
				break;
			case 2:
				// ゲーム側にシーケンスを進める為に待機する
				break;
			}
		}

		// Checked every frame of a death, in either sequence: while a Fannel attack runs, the
		// player is no longer alive and the team still has a living member, the Fannel is removed.
		if(Player.Status.IsAlive == false &&
				IsAttackingFannel != false && 
			   Player.MyTeam.AliveMemberCount >= 1)
		{
			// フェンネルはアニメを止めて消す
			StopAttackFannel(true);
		}
	}

	/// <summary>
	/// 攻撃開始呼び出し
	/// </summary>
	/// <returns><c>true</c>, if action was started, <c>false</c> otherwise.</returns>
	/// <param name="reqInfo">Req info.</param>
	public bool StartAction(RequestInfo reqInfo, bool _cancelPreviousAttack = false)
	{
		// Routes a request by its parameter's kind and returns whether it was accepted. Aura also
		// goes through StartShield, which only calls StartCommon, and OnUpdate then runs
		// UpdateAura for it.
		SO_ActionParamBase param = reqInfo.actionParam;
		
		switch(param.ActionKind)
		{
		case IngameDefs.ActionKind.Wrestle:
			return StartWrestleAttack(param, reqInfo, _cancelPreviousAttack);
		case IngameDefs.ActionKind.Shooting:
			return StartShootingAttack(param, reqInfo, _cancelPreviousAttack);
		case IngameDefs.ActionKind.Dodge:
			return StartDodge(param, reqInfo);
		case IngameDefs.ActionKind.Damage:
			return StartDamage(param, reqInfo);
		case IngameDefs.ActionKind.ManualDodge:
			return StartManualDodge(param, reqInfo);
		case IngameDefs.ActionKind.Shield:
			return StartShield(param, reqInfo);
		case IngameDefs.ActionKind.Aura:
			return StartShield(param, reqInfo);
		case IngameDefs.ActionKind.None:
			return false;
		}
		
		return false;
	}
	
	/// <summary>
	/// Places a Fannel before the game starts: only a shooting parameter is handled, nothing
	/// happens while a Fannel already runs, and the bodies are spawned at once through
	/// StartFannelAttack.
	/// </summary>
	public void StartActionFannel(RequestInfo reqInfo, bool isNoRun=true)
	{
		SO_ActionParamBase param = reqInfo.actionParam;
		
		switch(param.ActionKind)
		{
		case IngameDefs.ActionKind.Shooting:
			SO_ActionParamShooting paramShooting = param as SO_ActionParamShooting;
			if(!IsAttackingFannel)
			{
				// フェンネルを生成
				StartFannelAttack(param, reqInfo,paramShooting, true,isNoRun);
			}
			break;
		}
	}

	/// <summary>
	/// Shared by every start except the Fannel one. It takes over the action state and counters and
	/// applies the new parameter's Patience; a non-shooting action turns the broom burner off, and
	/// StopAttack turns it back on.
	/// </summary>
	private void StartCommon(SO_ActionParamBase param, RequestInfo reqInfo)
	{
		nowActionParam = param;
		nowReqInfo = reqInfo;
		
		IsAttacking = true;
		
		state = 0;
		timer = 0;
		bulletGenerateNum = 0;
		bulletLaunchNum = 0;
		CurrentActionKind = param.ActionKind;
		Player.Damager.Patience = param.Patience;
		if(CurrentActionKind != IngameDefs.ActionKind.Shooting){
			Player.Broom.SetBurnerEffect(false);
		}
	}

	/// <summary>
	/// Builds a new Fannel manager. Detail mode sizes its arrays to the DetailSettings count, and
	/// uniform mode sizes them to one body and one shot.
	/// </summary>
	private void StartFannelAttack(SO_ActionParamBase param, RequestInfo reqInfo,SO_ActionParamShooting paramShooting,bool isInGameStartBefore=false,bool isNoRun=true)
	{
		IsAttackingFannel = true;
		fannelAttackManager = new FannelAttackManager();
		fannelAttackManager.nowActionParam = param;
		fannelAttackManager.nowReqInfo = reqInfo;
		fannelAttackManager.state = 0;
		fannelAttackManager.timer = 0;
		fannelAttackManager.bulletGenerateNum = 0;
		fannelAttackManager.bulletLaunchNum = 0;
		isFannelBulletLaunch = true;

		if(paramShooting.UseDetailSettings)
		{
			fannelAttackManager.sBullets = new ShootingBullet[paramShooting.DetailSettings.Length];
			fannelAttackManager.bulletGenerated = new bool[paramShooting.DetailSettings.Length];
			fannelAttackManager.bulletLaunched = new bool[paramShooting.DetailSettings.Length];
			fannelAttackManager.fannelBullets = new FannelAttackManager.FannelBullet[paramShooting.DetailSettings.Length];
			for(int i=0; i<fannelAttackManager.fannelBullets.Length; i++)
			{
				fannelAttackManager.fannelBullets[i] = new FannelAttackManager.FannelBullet();
			}
		}
		else
		{
			int bulletCount = 1;
			fannelAttackManager.sBullets = new ShootingBullet[bulletCount];
			fannelAttackManager.bulletGenerated = new bool[bulletCount];
			fannelAttackManager.bulletLaunched = new bool[bulletCount];
			fannelAttackManager.fannelBullets = new FannelAttackManager.FannelBullet[bulletCount];
			for(int i=0; i<fannelAttackManager.fannelBullets.Length; i++)
			{
				fannelAttackManager.fannelBullets[i] = new FannelAttackManager.FannelBullet();
			}
		}
		
		// Before the game starts, the manager skips to state 1 so the update does not play the
		// attack motion, and CreateFannel spawns the bodies now.
		if(isInGameStartBefore)
		{
			// 描画前設定
			fannelAttackManager.state = 1;
			if(isNoRun){
				isFannelBulletLaunch = false;
			}
			CreateFannel(fannelAttackManager, isNoRun);
		}
		
		// With no main action running, the Fannel's kind and patience become the player's, but
		// IsAttacking stays false.
		if(!IsAttacking)
		{
			CurrentActionKind = param.ActionKind;
			Player.Damager.Patience = param.Patience;
			if(CurrentActionKind != IngameDefs.ActionKind.Shooting){
				Player.Broom.SetBurnerEffect(false);
			}
		}
	}

	/// <summary>
	/// A counter is refused only when dead, on defense cool time or under ForbidCounter, so it may
	/// interrupt a running action. It takes the defense cool time at once and charges the cancelled
	/// action. A normal wrestle is refused while any action runs, unless _cancelPreviousAttack is
	/// set.
	/// </summary>
	private bool StartWrestleAttack(SO_ActionParamBase param, RequestInfo reqInfo, bool _cancelPreviousAttack = false)
	{
		SO_ActionParamWrestle paramWrestle = param as SO_ActionParamWrestle;

		if(paramWrestle.ForCounter){
			if(!Player.Status.IsAlive ||
					Player.Status.IsDefenseCooling ||
					Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidCounter)){
				return false;
			}
			
			Player.Status.SetDefenseCoolTime(param.CoolTime);
			
			AddCoolTimeAtCancel();
		}else{
			if((! _cancelPreviousAttack &&
					IsAttacking) ||
				!Player.Status.IsAlive ||
				Player.Status.IsWrestleCooling(reqInfo.actionIndex) ||
				Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.WeakenEnd)){
				return false;
			}
			Player.Ability.CheckWrestleAttack();
		}
		
		// A manual dodge may cancel this wrestle until its first hit spawns.
		IsEnableManualDodge = true;
		
		StartCommon(param, reqInfo);

		// Only the outer arrays are sized here; state 0 of UpdateWrestleAttack fills each slot.
		wrestleEffectGenerated = new bool[paramWrestle.HitParameters.Count][];
		wrestleSoundPlayed = new bool[paramWrestle.HitParameters.Count][];

		return true;
	}

	private bool StartShootingAttack(SO_ActionParamBase param, RequestInfo reqInfo, bool _cancelPreviousAttack)
	{
		// Accepts a barrier or a shot under the same rules as counter and normal wrestle, using
		// ForbidBarrier and the shooting cool time.
		SO_ActionParamShooting paramShooting = param as SO_ActionParamShooting;
		if(paramShooting.ForBarrier){
			if(!Player.Status.IsAlive ||
					Player.Status.IsDefenseCooling ||
					Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidBarrier)){
				return false;
			}
			
			Player.Status.SetDefenseCoolTime(param.CoolTime);
			
			AddCoolTimeAtCancel();
		}else{
			if((! _cancelPreviousAttack &&
					IsAttacking) ||
				!Player.Status.IsAlive ||
				Player.Status.IsShootingCooling(reqInfo.actionIndex) ||
				Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.WeakenEnd)){
				return false;
			}
			Player.Ability.CheckShootingAttack();
		}
		
		// NPC側は即攻撃できないように最初はfalse
		IsEnableManualDodge = false;
		
		// A Fannel shot does not call StartCommon, so a running main action keeps going; a second
		// Fannel request while one runs is accepted but does nothing.
		if(paramShooting.Fannel)
		{
			// フェンネルを生成
			if(!IsAttackingFannel)
			{
				StartFannelAttack(param, reqInfo, paramShooting);
			}
		}
		else
		{
			StartCommon(param, reqInfo);
		}
		
		return true;
	}

	/// <summary>
	/// A dodge checks the defense cool time and may interrupt any running action; the action it
	/// cancels is charged its cancel cool time.
	/// </summary>
	private bool StartDodge(SO_ActionParamBase param, RequestInfo reqInfo)
	{
		// 受け付け
		if(!Player.Status.IsAlive ||
				Player.Status.IsDefenseCooling ||
				Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidDodge)){
			return false;
		}
		
		AddCoolTimeAtCancel();
		
		StartCommon(param, reqInfo);
		return true;
	}

	/// <summary>
	/// A manual dodge is refused while another manual dodge runs, or while a wrestle, shooting or
	/// damage action has IsEnableManualDodge off. Other kinds, such as dodge or shield, are
	/// interrupted.
	/// </summary>
	private bool StartManualDodge(SO_ActionParamBase param, RequestInfo reqInfo)
	{
		// 受け付け
		if(!Player.Status.IsAlive ||
				Player.Status.IsDodgeCooling ||
				Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidDodge)){
			return false;
		}

		if(IsAttacking)
		{
			if(CurrentActionKind == IngameDefs.ActionKind.Wrestle ||
					CurrentActionKind == IngameDefs.ActionKind.Shooting ||
					CurrentActionKind == IngameDefs.ActionKind.Damage)
			{
				if(! IsEnableManualDodge)
				{
					return false;
				}
			}
			else if(CurrentActionKind == IngameDefs.ActionKind.ManualDodge)
			{
				return false;
			}
		}

		AddCoolTimeAtCancel();
		
		StartCommon(param, reqInfo);
		return true;
	}

	/// <summary>
	/// Damage is always accepted except during a death. The running action is charged its cancel
	/// cool time and stopped, and the manual dodge stays closed until the damage opens it.
	/// </summary>
	private bool StartDamage(SO_ActionParamBase param, RequestInfo reqInfo)
	{
		// 受け付け
		if(IsAttacking)
		{
			if(CurrentActionKind == IngameDefs.ActionKind.Damage &&
					nowActionParam.DamageKind == IngameDefs.DamageKind.Death)
			{
				return false;
			}
			
			AddCoolTimeAtCancel();
		}
		
		StopAttack();

		IsEnableManualDodge = false;

		StartCommon(param, reqInfo);
		return true;
	}

	/// <summary>
	/// Shield and aura starts are never refused; their Update methods decide what happens.
	/// </summary>
	private bool StartShield(SO_ActionParamBase param, RequestInfo reqInfo)
	{
		StartCommon(param, reqInfo);
		return true;
	}

	/// <summary>
	/// 攻撃キャンセル時のCT加算
	/// </summary>
	private void AddCoolTimeAtCancel()
	{
		if(IsAttacking)
		{
			if(CurrentActionKind == IngameDefs.ActionKind.Wrestle)
			{
				if(!nowActionParam.ForCounter)
				{
					Player.Status.SetWrestleCoolTime(nowReqInfo.actionIndex,
							nowActionParam.CoolTime * CalcCoolTimeRateWrestle(nowActionParam));
				}
			}
			else if(CurrentActionKind == IngameDefs.ActionKind.Shooting)
			{
				if(!nowActionParam.ForBarrier)
				{
					Player.Status.SetShootingCoolTime(nowReqInfo.actionIndex,
							nowActionParam.CoolTime * CalcCoolTimeRateShooting(nowActionParam));
				}
			}
		}
	}
	
	/// <summary>
	/// 攻撃キャンセル時CT加算倍率を求める(格闘)
	/// </summary>
	private float CalcCoolTimeRateWrestle(SO_ActionParamBase param)
	{
		// 攻撃に入っていたらCT加算はなし(すでに消費しているはず)
		if(bulletGenerateNum > 0)
		{
			return 1;
		}
		
		return IngameParam.CalculateParam.AttackCancelCoolTimeRate;
	}
	
	/// <summary>
	/// 攻撃キャンセル時CT加算倍率を求める(射撃)
	/// </summary>
	private float CalcCoolTimeRateShooting(SO_ActionParamBase param)
	{
		// 攻撃に入っていたらCT加算はなし(すでに消費しているはず)
		if(bulletLaunchNum > 0)
		{
			return 1;
		}
		
		return IngameParam.CalculateParam.AttackCancelCoolTimeRate;
	}

	/// <summary>
	/// 攻撃停止
	/// </summary>
	public void StopAttack()
	{
		timer = 0;
		nowActionParam = null;
		IsAttacking = false;
		
		CurrentActionKind = IngameDefs.ActionKind.None;
		
		Player.Status.SetInvincible(
				PlayerStatus.InvincibleReason.Attacker, false);
		Player.Status.SetCollisionless(
				PlayerStatus.CollisionlessReason.Attacker, false);
		
		Player.Status.BoostRate = 1;
		
		bulletGenerateNum = 0;
		bulletLaunchNum = 0;
		
		if(wBullets != null){
			for(int i = 0; i < wBullets.Count; ++i){
				BulletManager.DestroyBullet(wBullets[i]);
			}
			wBullets.Clear();
		}
		
		for(int i = 0; i < sBullets.Length; ++i)
		{
			// Only bullets reporting IsAttached are destroyed; every slot is emptied either way.
			if(sBullets[i] != null &&
					sBullets[i].IsAttached()){
				BulletManager.DestroyBullet(
						sBullets[i]);
			}
			sBullets[i] = null;
			
			bulletGenerated[i] = false;
			bulletLaunched[i] = false;
		}
		
		// Turns the burner back on after StartCommon turned it off for non-shooting actions, and
		// turns the trail off.
		Player.Broom.SetBurnerEffect(true);
		Player.Broom.SetTrailEffect(false);
	}
	
	/// <summary>
	/// 攻撃を停止するフェンネルのみ
	/// </summary>
	public void StopAttackFannel(bool isFannelDelet, bool isLose=false)
	{
		if(fannelAttackManager!=null)
		{
			if(isFannelDelet)
			{
				// フェンネルを消す
				for(int i = 0; i < fannelAttackManager.sBullets.Length; ++i)
				{
					// Only bodies that have a BulletEffect are destroyed; the generated and
					// launched flags are cleared for every slot.
					if(fannelAttackManager.sBullets[i] != null && fannelAttackManager.sBullets[i].BulletEffect != null)
					{
						Fannel fannel = fannelAttackManager.sBullets[i].Fannel;
						if(fannel != null){
							fannel.Broom.gameObject.SetActive(false);
						}
						BulletManager.DestroyBullet(fannelAttackManager.sBullets[i]);
						fannelAttackManager.sBullets[i] = null;
					}
					fannelAttackManager.bulletGenerated[i] = false;
					fannelAttackManager.bulletLaunched[i] = false;
				}
				for(int i = 0; i < fannelAttackManager.fannelBullets.Length; ++i)
				{
					if(fannelAttackManager.fannelBullets[i].fannelBullets != null &&
					   fannelAttackManager.fannelBullets[i].fannelBullets != null)
					{
						BulletManager.DestroyBullet(fannelAttackManager.fannelBullets[i].fannelBullets);
						fannelAttackManager.fannelBullets[i].fannelBulletGenerated = false;
						fannelAttackManager.fannelBullets[i].fannelBulletLaunched = false;
					}
				}
			}
			else{
				for(int i = 0; i < fannelAttackManager.sBullets.Length; ++i){
					if(fannelAttackManager.sBullets[i] != null && fannelAttackManager.sBullets[i].BulletEffect != null)
					{
						Fannel fannel = fannelAttackManager.sBullets[i].Fannel;
						if(fannel != null)
						{
							fannel.Anim.SetPause(false);
							
							if(isLose){
								fannel.Anim.SetMotion(IngameDefs.IngameMotion.Defeat, 0.1f);
								fannel.FaceAnim.Fade(IngameDefs.FacialAnim.Defeat, 0.2f);
							}else{
								fannel.FaceAnim.Fade(IngameDefs.FacialAnim.Victory, 0.2f);
								switch(fannel.Personality){
									case Defs.Personality.Cool: fannel.Anim.SetMotion(IngameDefs.IngameMotion.CoolVictory, 0.1f); break;
									case Defs.Personality.Cute: fannel.Anim.SetMotion(IngameDefs.IngameMotion.CuteVictory, 0.1f); break;
									case Defs.Personality.Exuberant: fannel.Anim.SetMotion(IngameDefs.IngameMotion.ExuberantVictory, 0.1f); break;
									case Defs.Personality.Sexy: fannel.Anim.SetMotion(IngameDefs.IngameMotion.SexyVictory, 0.1f); break;
								}
							}
							fannel.Broom.SetBurnerEffect(false); 
						}
					}
				}
				for(int i = 0; i < fannelAttackManager.fannelBullets.Length; ++i)
				{
					if(fannelAttackManager.fannelBullets[i].fannelBullets != null &&
					   fannelAttackManager.fannelBullets[i].fannelBullets != null)
					{
						BulletManager.DestroyBullet(fannelAttackManager.fannelBullets[i].fannelBullets);
						fannelAttackManager.fannelBullets[i].fannelBulletGenerated = false;
						fannelAttackManager.fannelBullets[i].fannelBulletLaunched = false;
					}
				}
			}
		}
		
		IsAttackingFannel = false;
	}
	/// <summary>
	/// オーラ状態更新
	/// </summary>
	private void UpdateAura()
	{
        if (AuraEffect == null)
		{
			SO_IngameEffectResource Effect = IngameResourceManager.EffectResource;
			switch (Player.Status.Attribute)
			{
				case Defs.Attribute.Heat:
					AuraEffect = GameObject.Instantiate(Effect.HeatAuraEffects[Player.AuraCount-1]);
					AuraEffect.transform.SetParent(Player.transform, false);
					// The world position is set after parenting, and UpdateAuraPosition repeats it
					// every frame.
					AuraEffect.transform.position = Player.SpineTrans.position;
					break;
				case Defs.Attribute.Pulse:
					AuraEffect = GameObject.Instantiate(Effect.PulseAuraEffects[Player.AuraCount - 1]);
					AuraEffect.transform.SetParent(Player.transform, false);
					AuraEffect.transform.position = Player.SpineTrans.position;
					break;
				case Defs.Attribute.Blow:
					AuraEffect = GameObject.Instantiate(Effect.BlowAuraEffects[Player.AuraCount - 1]);
					AuraEffect.transform.SetParent(Player.transform, false);
					AuraEffect.transform.position = Player.SpineTrans.position;
					break;
			}
			
		}

		IsAttacking = false;
	}

	private void UpdateAuraPosition()
	{
		if(AuraEffect != null) AuraEffect.transform.position = Player.SpineTrans.position;
	}

	/// <summary>
	/// Hides every spawned Fannel body and destroys its shots, resetting the round index and launch
	/// count, while the manager and IsAttackingFannel stay as they are.
	/// </summary>
	public void fannelAnimStop(){
		if(IsAttackingFannel && fannelAttackManager != null){
			// フェンネルを消す
			for(int i = 0; i < fannelAttackManager.sBullets.Length; ++i)
			{
				if(fannelAttackManager.sBullets[i] != null &&
				   fannelAttackManager.bulletGenerated[i])
				{
					fannelAttackManager.sBullets[i].gameObject.SetActive(false);
				}
			}
			for(int i = 0; i < fannelAttackManager.fannelBullets.Length; ++i)
			{
				if(fannelAttackManager.fannelBullets[i].fannelBullets != null &&
				   fannelAttackManager.fannelBullets[i].fannelBullets != null)
				{
					BulletManager.DestroyBullet(fannelAttackManager.fannelBullets[i].fannelBullets);
					fannelAttackManager.fannleBulletIndex = 0;
					fannelAttackManager.bulletLaunchNum = 0;
					fannelAttackManager.fannelBullets[i].fannelBulletGenerated = false;
					fannelAttackManager.fannelBullets[i].fannelBulletLaunched = false;
				}
			}
		}
	}

	/// <summary>
	/// Shows the hidden bodies again and sets them running with the burner on; isFannelBulletLaunch
	/// lets OnUpdate resume the Fannel update.
	/// </summary>
	public void fannelAnimReStart(){
		if(IsAttackingFannel && fannelAttackManager != null){
			isFannelBulletLaunch = true;
			for(int i = 0; i < fannelAttackManager.sBullets.Length; ++i)
			{
				if(fannelAttackManager.sBullets[i] != null &&
				   fannelAttackManager.bulletGenerated[i])
				{
                                    fannelAttackManager.sBullets[i].gameObject.SetActive(true);
                                    Fannel fannel = fannelAttackManager.sBullets[i].Fannel;
                                    if(fannel != null)
                                    {
                                        fannel.Anim.SetPause(false);
                                        fannel.Anim.SetState("Run");
                                        fannel.Broom.SetBurnerEffect(true);
                                    }
				}
			}
		}
	}
	/// <summary>
	/// Like fannelAnimReStart, but restarts the Fannel with SetStart instead of unpausing into the
	/// run state.
	/// </summary>
	public void fannelAnimStart(){
		if(IsAttackingFannel && fannelAttackManager != null){
			isFannelBulletLaunch = true;
			for(int i = 0; i < fannelAttackManager.sBullets.Length; ++i)
			{
				if(fannelAttackManager.sBullets[i] != null &&
				   fannelAttackManager.bulletGenerated[i])
				{
					fannelAttackManager.sBullets[i].gameObject.SetActive(true);
					Fannel fannel = fannelAttackManager.sBullets[i].Fannel;
					if(fannel != null)
					{
						fannel.Anim.SetStart();
						fannel.Broom.SetBurnerEffect(true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// 攻撃リクエスト情報
	/// </summary>
	public class RequestInfo
	{
		public SO_ActionParamBase actionParam;	// 攻撃パラメータ
		public int currentLv = 1;				// 現在Lv
		public int actionIndex;					// 攻撃地インデックス
		public bool deathEffect;				// 死亡時エフェクトありかどうか
		public Vector2 dirVector;				// 入力値
		public IngameDefs.PlayerModSetting		// 魔改造プレイヤーの設定
				playerModSetting;
	}
	
	/// <summary>
	/// The Fannel's own copy of the action state, so it can run beside the main action;
	/// StartFannelAttack replaces the default array sizes with its own.
	/// </summary>
	public class FannelAttackManager{
		public bool IsEnableManualDodge { get; set; }
		public int state;
		public float timer;
		public RequestInfo nowReqInfo;
		public SO_ActionParamBase nowActionParam;
		public float prevValue;
		public bool[] effectGenerated;
		public bool[] soundPlayed;
		public int bulletGenerateNum;
		public int bulletLaunchNum;
		/// <summary>
		/// Index of the next shot in a uniform Fannel round; it returns to 0 once it passes the
		/// last shot.
		/// </summary>
		public int fannleBulletIndex;
		public bool Initialized;
		
		public ShootingBullet[]
		sBullets = new ShootingBullet[ShootingBulletMax];
		
		public bool[] bulletGenerated = new bool[ShootingBulletMax];
		public bool[] bulletLaunched = new bool[ShootingBulletMax];
		
		public FannelBullet[]
		fannelBullets = new FannelBullet[ShootingBulletMax];
		
		/// <summary>
		/// One shot fired by one Fannel body. Its timer restarts each time the shot is recycled.
		/// </summary>
		public class FannelBullet{
			public ShootingBullet fannelBullets;
			public bool fannelBulletGenerated;
			public bool fannelBulletLaunched;
			public float timer;
		}
	}
}
