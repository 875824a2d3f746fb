/*
 * Handles how a player actor reacts to collisions with other players, bullets and stage obstacles.
 * The collision callbacks store the collision and pass it to Hit, which sends it to
 * HitOtherPlayer, HitBullet or the obstacle branch. HitBullet first rolls a dodge, barrier or
 * counter through CheckDefense, and DefenseAction turns a success into an action. Otherwise it
 * computes damage, applies it in AddDamage and lets StartDamageAction choose a damage, blow or
 * death action. Prepare must run before any hit because it loads every parameter set these paths
 * read. Update advances the spin and invincibility timers, and knockbacks run as per-frame
 * coroutines.
 */
using UnityEngine;
using System.Collections;

public class PlayerDamager : PlayerComponentBase
{
    #region enum
    #endregion

    #region constant
    /// <summary>
    /// Wrestle parameter ID that Prepare passes to IngameParam to fetch the parameters for
    /// player-to-player contact.
    /// </summary>
    const int DefaultSkirmishID = 19980000;
    #endregion

    #region classMember
    /// <summary>
    /// Transform whose local rotation Update overwrites with the spin angle on X and RotationAngleZ
    /// on Z.
    /// </summary>
    [SerializeField] Transform _rotateTrans;

    #region rotationPram
    /// <summary>
    /// Set to 1 by SetRotation and counted down by Update. While it runs, the X angle is
    /// rotationAngle times the timer squared: with 720 it starts at 720 degrees, is 180 at timer
    /// 0.5 and 0 at timer 0.
    /// </summary>
    float rotationTimer = 0.0f;
    float rotationAngle;
    #endregion

    #region param
    SO_ActionParamWrestle skirmishParam;
    SO_ActionParamDamage damageParam;
    SO_ActionParamDamage blowParam;
    SO_ActionParamDodge dodgeParam;
    SO_ActionParamDamage deathParam;

    SO_DefenseParam dodgeModParam;
    /// <summary>
    /// Counter candidates built in Prepare from the cpu mod list, tried in array order after a
    /// successful wrestle dodge.
    /// </summary>
    IngameDefs.PlayerModSetting[] counterModParam;
    /// <summary>
    /// Barrier candidates built in Prepare from the defenseMod list, tried in array order before
    /// the dodge roll against shooting bullets.
    /// </summary>
    IngameDefs.PlayerModSetting[] barrierModParam;
    #endregion

    #region transform
    /// <summary>
    /// Z angle applied together with the spin. Update writes the rotation only while this value or
    /// the spin is above 1 degree in magnitude.
    /// </summary>
    public float RotationAngleZ { get; set; }
    #endregion

    /// <summary>
    /// Last obstacle that dealt damage. Hit ignores further collisions with the same object until a
    /// different obstacle replaces it here.
    /// </summary>
    GameObject hittingObstacle;

    /// <summary>
    /// Seconds left of Damager-reason invincibility, set by SetInvincible. Update counts it down
    /// only while that reason is active.
    /// </summary>
    float invincibleTimer = -1.0f;
    #endregion

    //攻撃を受けた時に実行されるイベント
    public delegate void OnDamagedEvent(BulletManager.BulletType _bulletType);
    /// <summary>
    /// Multicast event raised near the end of HitBullet with the bullet type. It is skipped when a
    /// defense action or an early return ends the hit.
    /// </summary>
    OnDamagedEvent	OnDamaged;

    #region property

    /// <summary>
    /// Lowered by PatienceAttack on hits. StartDamageAction plays the damage action only when it
    /// has reached 0 or below.
    /// </summary>
    public float Patience { get; set; }

    #endregion

    // --------------------------------------------
    // [MonoBehaviour	組込関数]

    protected override void Update()
    {
        // While paused, every timer and the durability check freeze.
        if(PauseManager.IsPause || PauseManager.IsGamePause) return;

        if (rotationTimer > 0)
        {
            rotationTimer -= Time.deltaTime;
            if(rotationTimer < 0)
            {
                rotationTimer = 0;
                // The chain bones are re-enabled when the spin ends, whichever direction
                // SetRotation chose.
                Player.ChainBoneDisable(false);
            }
        }

        // The spin eases out quadratically, so most of the turn happens early.
        float totalRotBody = rotationAngle * (rotationTimer * rotationTimer);
        // Once both angles are within 1 degree, the rotation is no longer rewritten, so the last
        // value written stays on the transform.
        if(Mathf.Abs(totalRotBody) > 1.0f || Mathf.Abs(RotationAngleZ) > 1.0f)
        { 
            _rotateTrans.localRotation = Quaternion.Euler                                 
            (
                totalRotBody,
                0,
                RotationAngleZ
            );
        }
            
        //無敵状態
        if (Player.Status.GetInvincible(PlayerStatus.InvincibleReason.Damager))
        {
            // The countdown runs only while the Damager reason is set, so a timer started by
            // SetInvincible can't expire during pause.
            invincibleTimer -= Time.deltaTime;
            if(invincibleTimer <= 0)
            {
                // Only the Damager reason is cleared; invincibility set for other reasons is not
                // affected.
                Player.Status.SetInvincible(PlayerStatus.InvincibleReason.Damager, false);
            }
        }

        //耐久力チェック
        if( IngameSingletonBase<inGameController>.Instance.IsGamePlaying &&  
            !Player.Status.IsAlive && !Player.Attacker.IsDeathAction)
        {
            // Runs when the status reports the player dead but no death action is running, for
            // example after HP was lost outside this class. StartDamageAction then picks
            // deathParam.
            StartDamageAction();
        }
    }

    // --------------------------------------------
    // メソッド
    // パブリック

    public void Prepare(SO_IngameSetting.ModSetting[] cpu, SO_IngameSetting.ModSetting[] defenseMod)
    {
        // Must run before any hit is handled: HitOtherPlayer and the defense checks read these
        // fields, and the mod arrays stay null until this is called.
        skirmishParam   = IngameParam.GetWrestleParam(DefaultSkirmishID);
        damageParam     = IngameParam.GetDefaultDamage();
        blowParam       = IngameParam.GetDefaultBlow();
        deathParam      = IngameParam.GetDefaultDeath();
        dodgeParam      = IngameParam.GetDefaultDodge();

        dodgeModParam   = IngameParam.GetDefaultDefenseMod();

        // CPU
        {
            // Each ModSetting becomes a PlayerModSetting that pairs the looked-up defense
            // parameter with its level. Input order is kept because CheckWrestleDefence tries the
            // entries in this order. An empty input gives an empty array, and a null input throws
            // on Length.
            var list = new System.Collections.Generic.List<IngameDefs.PlayerModSetting>();
            for (int i = 0; i < cpu.Length; ++i)
            {
                list.Add(new IngameDefs.PlayerModSetting(
                    IngameParam.GetDefenseMod(cpu[i]._modID), 
                    cpu[i]._lv));
            }
            counterModParam = list.ToArray();
        }

        // プレイヤー
        {
            // The player's own defense mods become the barrier candidates that CheckShootDefence
            // rolls against.
            var list = new System.Collections.Generic.List<IngameDefs.PlayerModSetting>();
            for (int i = 0; i < defenseMod.Length; ++i)
            {
                list.Add(new IngameDefs.PlayerModSetting(
                    IngameParam.GetDefenseMod(defenseMod[i]._modID), 
                    defenseMod[i]._lv));
            }
            barrierModParam = list.ToArray();
        }
    }

    // --------------------------------------------
    // メソッド
    // private

    void SetCameraShake(IngameDefs.CameraShakeType shakeType)
    {
        // None requests no shake. Otherwise the shake is applied only while the player camera is
        // the active camera, and is dropped for any other camera.
        if(shakeType != IngameDefs.CameraShakeType.None)
        {
            if(IngameSingletonBase<IngameCameraManager>.Instance.CurrentCameraType == IngameCameraManager.GameCamera.Player)
                IngameSingletonBase<IngameCameraManager>.Instance.PlayerCamera.SetShake(shakeType);
        }
    }

    // --------------------------------------------
    #region ヒット関連

    void HitOtherPlayer(Collision col)
    {
        //他プレイヤーの否衝戻らない判定チェック
        if(Player.Status.IsCollisionless)
        {
            // Collisionless players neither knock back nor lose durability on contact.
            return;
        }

        //回転抜きの自分自身の座標
        var tPos = this.transform.localPosition + this.transform.localRotation * Player.BodyCollider.center;

        //全コリジョンの全接触点を取る
        foreach (var i in col.contacts)
        {
            // Every contact point is processed, so one collision with several points against the
            // same actor starts one knockback pair per point. The skirmish cooldown set below
            // limits durability loss to the first point.
            var actor = i.otherCollider.GetComponent<ActorPlayer>();
            if(actor != null)
            {
                var diff = actor.transform.localPosition + actor.transform.localRotation * actor.BodyCollider.center;
                diff = tPos - diff;
                var fDist = diff.magnitude;

                diff /= fDist;

                if (skirmishParam.HitParameters.Count == 0) { Debug.LogError("Skirmish:HitParameterが存在しません"); }

                // Only the first hit parameter of the skirmish set is used, for both actors.
                var hitParam = skirmishParam.HitParameters[0];
                StartKnockBack (diff, hitParam.KnockBack, hitParam.KnockBackDec);
                // The other actor is pushed by its own Damager, so the push obeys that actor's
                // pause and ForceMove checks.
                actor.Damager.StartKnockBack (-diff, hitParam.KnockBack, hitParam.KnockBackDec);

                // Durability and patience drop only while this player's skirmish cooldown is idle
                // and the other actor is not invincible. The cooldown set just below blocks
                // repeats for CoolTime.
                if (!Player.Status.IsSkirmishCooling && !actor.Status.IsInvincible)
                {
                    //攻撃を受けたら耐久力が減る
                    Player.Status.CurrentDurability -= hitParam.AttackDurability;
                    Patience -= hitParam.PatienceAttack;
                    Player.Status.SetSkirmishCoolTime(skirmishParam.CoolTime); //鍔迫り合いのクールタイム

                    // 敵の場合は以下の処理は行わない
                    if (Player.MyTeam.TeamIndex == 0)
                    {
                        //エフェクト
                        IngameEffectManager.CreateEffectAttachActor(IngameDefs.IngameEffectNo.Ef_Contact, Defs.Attribute.None, Player, -diff * 0.5f);
                        // The contact effect and sound play only for team 0, placed halfway toward
                        // the other actor.
                        SoundManager.PlaySE (SeNo.se280);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the defense to apply, or null. lv is written only when a counter or barrier mod is
    /// chosen; otherwise the caller's value stays. Defense cooldown, counter bullets and a tutorial
    /// ForbidDodge flag all skip defense entirely.
    /// </summary>
    SO_DefenseParam CheckDefense(BulletBase bullet, ref int lv)
    {
        if(Player.Status.IsDefenseCooling || bullet.IsCounter || IngameTutorialManager.IsForbid(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForbidDodge))
        {
            return null;
        }

        switch (bullet.MyBulletType)
        {
            case BulletManager.BulletType.Wrestle:
            {
                return CheckWrestleDefence(bullet.LaunchPlayer, ref lv);
            }

            case BulletManager.BulletType.Shooting:
            {
                return CheckShootDefence(bullet.LaunchPlayer, ref lv);
            }
            
            // Explosions can't be dodged, barred or countered.
            case BulletManager.BulletType.Explosion:
            default:
              break;
        }

        return null;
    }

    SO_DefenseParam CheckWrestleDefence(ActorPlayer _launchPlayer, ref int lv)
    {
        // The ForbidDodge ailment blocks the dodge and the counter that depends on it.
        if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidDodge)) { return null; }

        // Teams other than 0 get their dodge chance scaled. For example, a rate of 0.4 with an
        // enemyRate of 0.5 gives 0.2, which Random.value must fall under.
        float rate = IngameParam.CalculateDodgeProbability(Player.Status, _launchPlayer.Status);
        if (Player.MyTeam.TeamIndex > 0)
        {
            rate *= IngameParam.CalculateParam.DodgeParam.enemyRate;
        }

        // Random.value lies in 0 to 1, so a rate of 0 or below never dodges.
        if (Random.value < rate)
        {
            Player.Ability.CheckDodge();

            //カウンター判定
            if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidCounter) == false)
            {
                float counterRate = Player.Status.Ailments.GetCounterRate();
                foreach(var counter in counterModParam)
                {
                    // Reuses rate. The counter chance comes from the mod's Probability adjusted by
                    // both players' status, not from the dodge rate.
                    rate = IngameParam.CalculateCounterProbability(counter.DefenseParam.Probability, Player.Status, _launchPlayer.Status);
                    if (Random.value < rate)
                    {
                        lv = counter.currentLv;
                        return counter.DefenseParam;
                    }
                }
            }

            return dodgeModParam; //回避
        }
        else
        {
            // The ability system is told about the failed dodge, and the hit then goes through as
            // damage.
            Player.Ability.CheckDodgeFail();
        }

        return null;
    }

    SO_DefenseParam CheckShootDefence(ActorPlayer _launchPlayer, ref int lv)
    {
        //バリア
        if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidBarrier) == false)
        {
            foreach(var barrier in barrierModParam)
            {
                // Barriers are rolled in array order and the first success is returned with its
                // level, before any dodge roll.
                float barrierRate = IngameParam.CalculateBarrierProbability(barrier.DefenseParam.Probability, Player.Status, _launchPlayer.Status);
                if (Random.value < barrierRate)
                {
                    Player.Ability.CheckBarrier();
                    lv = barrier.currentLv;
                    return barrier.DefenseParam;
                }
            }

            // The barrier failure is reported once, and only when at least one barrier existed and
            // every roll failed. With ForbidBarrier set, nothing is reported and the dodge is
            // tried directly.
            if(barrierModParam.Length > 0)
            {
                Player.Ability.CheckBarrierFail();
            }
        }

        {
            //回避
            if (Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForbidDodge) == false)
            {
                // This is the same dodge roll as for wrestling, including the enemy scaling, but a
                // success never leads to a counter.
                float dodgeRate = IngameParam.CalculateDodgeProbability(Player.Status, _launchPlayer.Status);
                if (Player.MyTeam.TeamIndex > 0)
                {
                    dodgeRate *= IngameParam.CalculateParam.DodgeParam.enemyRate;
                }

                if (Random.value < dodgeRate)
                {
                    Player.Ability.CheckDodge();
                    return dodgeModParam; //回避
                }
                else
                {
                    Player.Ability.CheckDodgeFail();
                }
            }
        }

        return null;
    }

    bool DefenseAction(SO_DefenseParam param, int lv)
    {
        // A true result means the hit is fully absorbed: HitBullet returns before any damage,
        // event or damage action. A null parameter or an unhandled kind returns false.
        bool retValue = false;
        if(param != null)
        {
            switch (param.DefenseKind)
            {
                case IngameDefs.DefenseKind.Dodge:
                {
                    PlayerAttacker.RequestInfo info = new PlayerAttacker.RequestInfo();
                    // A dodge always plays the dodgeParam action loaded in Prepare and ignores
                    // param.ActionID.
                    info.actionParam = dodgeParam;
                    info.currentLv = lv;
                    Player.Attacker.StartAction(info);
                    IngameSingletonBase<IngameUIManager>.Instance.DispPopupText(transform.localPosition, IngameDefs.DefenseKind.Dodge);
                    retValue = true;
                }
                break;

                case IngameDefs.DefenseKind.Barrier:
                {
                    PlayerAttacker.RequestInfo info = new PlayerAttacker.RequestInfo();
                    // A barrier is started as a Shooting action found by the defense parameter's
                    // ActionID.
                    info.actionParam = IngameParam.GetActionParam(IngameDefs.ActionKind.Shooting, param.ActionID);
                    info.currentLv = lv;
                    Player.Attacker.StartAction(info); //バリア発動
                    IngameSingletonBase<IngameUIManager>.Instance.DispPopupText(transform.localPosition, IngameDefs.DefenseKind.Barrier);
                    retValue = true;
                }
                break;

                case IngameDefs.DefenseKind.Counter:
                {
                    PlayerAttacker.RequestInfo info = new PlayerAttacker.RequestInfo();
                    // A counter is started as a Wrestle action found by ActionID, at the level
                    // rolled in CheckWrestleDefence.
                    info.actionParam = IngameParam.GetActionParam(IngameDefs.ActionKind.Wrestle, param.ActionID);
                    info.currentLv = lv;
                    Player.Attacker.StartAction(info); //カウンター発動
                    IngameSingletonBase<IngameUIManager>.Instance.DispPopupText(transform.localPosition, IngameDefs.DefenseKind.Counter);
                    retValue = true;
                }
                break;
            }
        }

        return retValue;
    }

    /// <summary>
    /// Chooses the reaction after damage. While alive, Patience at 0 or below selects the damage
    /// action, and durability at 0 or below, or a tutorial ForceBlow, may replace it. For example,
    /// Patience -3 and durability -1 with BlowRequest accepted gives the blow action, while
    /// Patience 5 and durability 10 gives no action at all. When dead, it selects the death action.
    /// </summary>
    void StartDamageAction(BulletBase _bBase = null)
    {
        // Called on every death pass, including the repeated calls from Update until the death
        // action starts.
        if (!Player.Status.IsAlive)
        {
            Player.Ability.CheckDeath();
        }

        PlayerAttacker.RequestInfo req = new PlayerAttacker.RequestInfo();
        if (Player.Status.IsAlive)
        {
            // Patience is not restored here, so each later hit replays the damage action until
            // something else raises it.
            if (Patience <= 0)
            {
                //ダメージアクション
                req.actionParam = damageParam;            
            }

            //吹き飛ばし判定
            if(Player.Status.CurrentDurability <= 0 || IngameTutorialManager.CheckActionFlag(Player.MyTeam.TeamIndex, IngameDefs.TutorialActionFlag.ForceBlow))
            {
                //吹き飛ばし派生攻撃があるかチェック
                if (_bBase != null && _bBase.AttackParamBase.DerivationType == SO_ActionParamBase.DerivationTypes.ZeroDurability)
                {
                    Debug.Log("派生技発生:" + _bBase.AttackParamBase.DeriveAttackID);
                    // The derived attack refills durability to the maximum, so no blow happens.
                    // The attacker's AI starts the derived attack instead, and a damage action
                    // chosen above still plays.
                    Player.Status.CurrentDurability = Player.Status.MaxDurability;
                    _bBase.LaunchPlayer.AI.StartActionDirect(_bBase.AttackParamBase.DeriveAttackID);
                }
                else
                {
                    // When BlowRequest declines, the damage action chosen above, if any, stays.
                    bool bRet = IngameSingletonBase<inGameController>.Instance.BlowRequest(this.Player);
                    if(bRet)
                    {
                        req.actionParam = blowParam;
                    }
                }
            }

            //リフトアップ判定
            if(_bBase is ShootingBullet)
            {
                ShootingBullet bullet = _bBase as ShootingBullet;
                if(bullet.AttackParam.AnchorPullShot)
                {
                    IngameSingletonBase<inGameController>.Instance.AnchorPullRequest(this.Player);
                }
            }
        }
        else
        {
            //死亡アクション
            req.actionParam = deathParam;

            //最後の一人以外はダウンしない
            if(Player.MyTeam.AliveMemberCount > 0 || Player.MyTeam.TeamIndex != 0)
            {
                // This is false only for a team-0 player with no teammates left alive. Every other
                // death gets the death effect.
                req.deathEffect = true;
            }
            else
            {
                req.deathEffect = false;
            }

            //状態異常クリア
            Player.Status.Ailments.ClearStatus();
        }

        // When neither patience, blow nor death picked an action, nothing starts and the AI attack
        // is left as is.
        if(req.actionParam == null)
        {
            return;
        }

        Player.Attacker.StartAction(req);
        // A reaction cancels whatever attack the AI had queued.
        Player.AI.ResetAttack();
    }

    /// <summary>
    /// Knockback, effect and sound are skipped while invincible. The bullet's collision removal and
    /// the launcher's hit notification still happen.
    /// </summary>
    void HitWrestleBullet(WrestleBullet bullet)
    {
        //ガード
        if (!Player.Status.IsInvincible)
        {
            // The push runs from the launcher to this player, not along the bullet's motion. If
            // the two positions coincide, Normalize gives a zero vector and there is no push.
            var diff = this.transform.localPosition - bullet.LaunchPlayer.transform.localPosition;
            diff.Normalize();
            StartKnockBack(diff, bullet.HitParam.KnockBack, bullet.HitParam.KnockBackDec);

            //エフェクト
            IngameEffectManager.CreateEffectAttachActor(bullet.HitParam.HitEffect, bullet.BulletAttribute, Player, transform.forward * -0.5f);
            if (bullet.HitParam.HitSE != SeNo.None)
            {
                SoundManager.PlaySE(bullet.HitParam.HitSE);
            }
        }

        //当たり判定の消去
        if (!bullet.HitParam.MultipleHit)
        {
            // MultipleHit bullets stay active and can hit again on later contacts.
            BulletManager.DestroyBullet(bullet);
        }

        //攻撃ヒット通知
        bullet.LaunchPlayer.AI.HitWrestleAttack();
    }

    public int CalcPsychicDamage(SO_PsychicParam.PsychicEffectSetting _setting, Defs.Attribute _bulletAttribute, ActorPlayer _attacker, out bool weak, out bool resist, out bool critical)
    {
        System.Collections.Generic.List<SO_AbilityParam> abilityParam = Player.Ability.CheckDamage(IngameDefs.AttackKind.Psychic, _bulletAttribute);
        System.Collections.Generic.List<SO_AbilityParam> hitAttackParam = _attacker.Ability.CheckHitAttack(IngameDefs.AttackKind.Psychic);

        // Ailments reduce incoming damage: a defense rate of 0.3 gives a multiplier of 0.7.
        float defenseRate = 1.0f - Player.Status.Ailments.GetDefenseRate();

        int damage = IngameParam.CalculateDamage(_setting.EffectValue, _attacker.Status.AverageParam, defenseRate, _bulletAttribute, _attacker, Player, abilityParam, hitAttackParam, out weak, out resist, out critical);

        return damage;
    }

    /// <summary>
    /// 強制的にダメージを加える
    /// </summary>
    /// <param name="_attacker"></param>
    /// <param name="damage"></param>
    public void AddPsychicDamage(ActorPlayer _attacker, int damage)
    {
        // A patience damage of 99999 drives Patience to 0 or below, so StartDamageAction picks the
        // damage action. Durability is untouched, so no blow is requested from this hit. disp is
        // false, so no damage number is shown.
        AddDamage(_attacker, damage, 0, 99999, false, false, false, true, false);
        StartDamageAction();
        _attacker.MyTeam.AddCombo(1);
    }

    public void AddPsychicDamage(SO_PsychicParam.PsychicEffectSetting _setting, Defs.Attribute _bulletAttribute, ActorPlayer _attacker)
    {
        System.Collections.Generic.List<SO_AbilityParam> abilityParam = Player.Ability.CheckDamage(IngameDefs.AttackKind.Psychic, _bulletAttribute);
        System.Collections.Generic.List<SO_AbilityParam> hitAttackParam = _attacker.Ability.CheckHitAttack(IngameDefs.AttackKind.Psychic);

        bool weak;
        bool resist;
        bool critical;
        float defenseRate = 1.0f - Player.Status.Ailments.GetDefenseRate();
        int damage = IngameParam.CalculateDamage(_setting.EffectValue, _attacker.Status.AverageParam, defenseRate, _bulletAttribute, _attacker, Player, abilityParam, hitAttackParam, out weak, out resist, out critical);

        // This uses the same calculation as CalcPsychicDamage but applies the result at once,
        // again without a damage number.
        AddDamage(_attacker, damage, 0, 99999, weak, resist, critical, true, false);
        StartDamageAction();
        _attacker.MyTeam.AddCombo(1);
    }

    void HitShootingBullet(ShootingBullet bullet)
    {
        //ガード
        if (!Player.Status.IsInvincible)
        {
            // Shooting bullets push along their own travel direction.
            var diff = bullet.MoveDir;
            StartKnockBack(diff, bullet.AttackParam.KnockBack, bullet.AttackParam.KnockBackDec);

            //エフェクト
            IngameEffectManager.CreateEffectAttachActor(bullet.AttackParam.HitEffect, bullet.BulletAttribute, Player, transform.forward * -0.5f);
            if (bullet.AttackParam.HitSE != SeNo.None)
            {
                SoundManager.PlaySE(bullet.AttackParam.HitSE);
            }


        }

        //爆発弾
        if (bullet.AttackParam.IsExplosion)
        {
            // The explosion spawns even when this player is invincible. It inherits the bullet's
            // position and combined velocity, and its own collision can hit other players.
            BulletManager.CreateExplosionBullet(bullet.LaunchPlayer, bullet.AttackParam, bullet.BulletLv, bullet.BulletAttribute,
                bullet.transform.localPosition, false, bullet.TargetMoveVec + bullet.MoveDir * bullet.MoveSpeed);
        }

        // Shooting bullets are always removed on the first valid hit.
        BulletManager.DestroyBullet(bullet);
    }

    void HitExplosionBullet(ExplosionBullet bullet)
    {
        if (!Player.Status.IsInvincible)
        {
            //エフェクト
            IngameEffectManager.CreateEffectAttachActor(bullet.AttackParam.HitEffect, bullet.BulletAttribute, Player, transform.forward * -0.5f);
            if (bullet.AttackParam.HitSE != SeNo.None)
            {
                SoundManager.PlaySE(bullet.AttackParam.HitSE);
            }
        }

        //爆発は判定の無効化のみ
        bullet.SetCollision(false);
    }

    void HitBullet(Collision col, BulletBase bbase)
    {
        // Bullets fired by this player's own team are ignored.
        if(bbase.LaunchPlayer.MyTeam.TeamIndex == Player.MyTeam.TeamIndex)
        {
            return;
        }

        if(bbase.MyBulletType == BulletManager.BulletType.Shooting)
        {
            // Shooting parameters flagged for the fannel are processed only when a fannel actually
            // fired the bullet.
            ShootingBullet shootBullet = bbase as ShootingBullet;
            if (shootBullet == null)
            {
                Debug.LogError ("Bulletキャスト失敗");
                return;
            }

            //セットしたプレイヤーが弾くことも可能であるかつ、ファンネルが発射した弾ではない
            if(shootBullet.AttackParam.Fannel && !shootBullet.FannleBullet)
                return;
        }

        //プレイヤーとの飲衝がオフの場合、ホーミング切るだけ
        if(Player.Status.IsCollisionless)
        {
            // A collisionless player only turns off the bullet's homing and takes no damage.
            if(bbase.MyBulletType == BulletManager.BulletType.Shooting)
            {
                var shootBullet = bbase as ShootingBullet;
                shootBullet.SetHomingOff();
            }

            return;
        }

        //ガードチェック
        int lv = 1;
        // lv keeps the default 1 unless a counter or barrier mod supplies its own level.
        var defParam = CheckDefense(bbase, ref lv);
        if(DefenseAction(defParam, lv))
        {
            return;
        }

        //属性がBulletと合致する耐性をもってるものの効果値を取得してダメージをベースとして算出
        var abilityParam = Player.Ability.CheckDamage(bbase.AttackeType, bbase.BulletAttribute);
        // The attacker is taken as the active player of the other team (team 0 gives 1), not as
        // bbase.LaunchPlayer.
        var hitAttacker = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1 - Player.MyTeam.TeamIndex);
        var hitAbilityParam = (hitAttacker != null) ? hitAttacker.Ability.CheckHitAttack(bbase.AttackeType) : null;

        bool weak = false;
        bool resist = false;
        bool critical = false;
        int damage = 0;
        // While invincible, damage stays 0 and neither combo counter changes, but the
        // bullet-specific handling below still runs.
        if (!Player.Status.IsInvincible)
        {
            // 攻撃を受けたのでダメージ蓄積値リセット
            Player.MyTeam.ResetCombo();
            hitAttacker.MyTeam.AddCombo(1);

            damage = IngameParam.CalculateDamage(bbase, Player, abilityParam, hitAbilityParam, out weak, out resist, out critical);
        }

        //ヒットした弾のタイプによって処理を別で書く
        switch(bbase.MyBulletType)
        {
            //レスリング
            case BulletManager.BulletType.Wrestle:
            {
                    // 投げ無敵・鍔迫り合い中無敵では、ガードとかの判定はあるけど、レスリングはくらわない
                if (!Player.Status.IsInvincible)
                {
                    WrestleBullet wBullet = bbase as WrestleBullet;
                    if (wBullet == null)
                    {
                        Debug.LogError("Bulletキャスト失敗");
                        return;
                    }

                    var param = wBullet.HitParam;
                    // shieldFlag is the inverse of PlayerHitCheck and only changes how the damage
                    // number is displayed. The wrestle status sets can inflict ailments on either
                    // side.
                    AddDamage(hitAttacker, damage, param.AttackDurability, param.PatienceAttack, weak, resist, critical, true, true, col, !Player.PlayerHitCheck, param.StatusSet);
                    SetCameraShake( param.HitCameraShake );
                }
                // This call sits outside the invincibility check, so the bullet is still consumed
                // and the launcher's AI is still notified.
                HitWrestleBullet(bbase as WrestleBullet);
            }
            break;

            //シューティング
            case BulletManager.BulletType.Shooting:
            {
                if (!Player.Status.IsInvincible)
                {
                    ShootingBullet sBullet = bbase as ShootingBullet;
                    if (sBullet == null)
                    {
                        Debug.LogError("Bulletキャスト失敗");
                        return;
                    }

                    var param = sBullet.AttackParam;
                    // The status sets come from the bullet itself, while durability and patience
                    // damage come from its AttackParam.
                    AddDamage(hitAttacker, damage, param.AttackDurability, param.PatienceAttack, weak, resist, critical, true, true, col, !Player.PlayerHitCheck, sBullet.StatusSet);
                    SetCameraShake( param.HitCameraShake );
                }
                HitShootingBullet(bbase as ShootingBullet);
            }
            break;

            //爆発
            case BulletManager.BulletType.Explosion:
            {
                if (!Player.Status.IsInvincible)
                {
                    ExplosionBullet eBullet = bbase as ExplosionBullet;
                    if (eBullet == null)
                    {
                        Debug.LogError("Bulletキャスト失敗");
                        return;
                    }

                    var param = eBullet.AttackParam;
                    // Explosions use ExplosionAttackDurability rather than AttackDurability for
                    // durability loss.
                    AddDamage(hitAttacker, damage, param.ExplosionAttackDurability, param.PatienceAttack, weak, resist, critical, true, true, col, !Player.PlayerHitCheck, eBullet.StatusSet);
                    SetCameraShake( param.HitCameraShake );
                }
                HitExplosionBullet(bbase as ExplosionBullet);
            }
            break;
        }

        // チュートリアル処理
        if (Player.MyTeam.TeamIndex == 0)
        {
            // Only the calls matter here; their results are ignored.
            if (IngameTutorialManager.TutorialStartCheck(IngameDefs.TutorialStartTrig.DamagePlayer, 0.5f))
            {

            }
        }
        else
        {
            if(IngameTutorialManager.TutorialStartCheck(IngameDefs.TutorialStartTrig.DamageEnemy, 0.0f, bbase.LaunchPlayer.Attacker.CurrentAttackIndex()))
            {

            }
        }

        //イベント実行
        if(OnDamaged != null){ OnDamaged(bbase.MyBulletType); }	//ダメージを受けた際のイベント

        // ダメージアクション実行
        StartDamageAction(bbase);
    }

    /// <summary>
    /// Stay events are dropped while paused, and all events are dropped while the game isn't
    /// running. Obstacles react only on Enter, so holding contact deals no damage.
    /// </summary>
    void Hit(Collision col, bool stay)
    {
        //スレイ中は当たり判定がうまく動作しないのでチェックしない
        if(stay)
        {
            if(PauseManager.IsPause || PauseManager.IsGamePause) return;
        }

        if(!IngameSingletonBase<inGameController>.Instance.IsGamePlaying)
        {
            return;
        }

        //プレイヤーとの当たり判定
        if (col.gameObject.tag == "Player")
        {
            HitOtherPlayer(col);
        }
        else if (col.gameObject.tag == "Bullet")
        {
            BulletBase bbase = col.gameObject.GetComponent<BulletBase>();
            // The bullet decides through IsHit whether it can affect this player, for example to
            // avoid hitting again.
            if(bbase.IsHit(this.Player))
            {
                HitBullet(col, bbase);
            }
        }
        else
        {
            if (stay)
            {
                return;
            }

            //一度障害物にぶつかったらその当たり判定を除去するまで反応しない
            if(col.gameObject == hittingObstacle)
            {
                // A repeated Enter from the last damaging obstacle is ignored, which prevents
                // chained damage while bouncing against it.
                return;
            }

            //ステージギミック
            StageObstacle obstacle = col.gameObject.GetComponent<StageObstacle>();
            if(obstacle)
            {
                if(!Player.Status.IsInvincible)
                {
                    // The extra roll lies in 0 to RandomDamage-1: Damage 10 with RandomDamage 5
                    // gives 10 to 14, and RandomDamage 0 adds nothing.
                    int damage = obstacle.Damage + Random.Range(0, obstacle.RandomDamage);
                    // There is no attacker and no status set. The patience damage of 99999 ensures
                    // that StartDamageAction plays the damage action, and durability is untouched.
                    AddDamage(null, damage, 0, 99999, false, false, false, true, true);
                    // ギミック攻撃を受けたのでダメージ蓄積値リセット
                    Player.MyTeam.ResetCombo();
                }

                if(obstacle.HitSE != SeNo.None)
                {
                    SoundManager.PlaySE(obstacle.HitSE);
                }

                // ふっとばしアクション実行
                StartDamageAction();

                // EscapeDown wins over EscapeUp. Only the sign of y matters: downward gives the
                // backward spin, while upward or neither gives the forward spin.
                Vector3 dir = Vector3.zero;
                if(obstacle.EscapeDown)
                {
                    dir = Vector3.down;
                }
                else
                if(obstacle.EscapeUp)
                {
                    dir = Vector3.up;
                }

                if(dir.y < 0)
                {
                    SetRotation(true);
                }
                else
                {
                    SetRotation(false);
                }

                SetCameraShake(IngameDefs.CameraShakeType.S);

                // Recorded even while invincible, so the same obstacle is ignored afterwards
                // either way.
                hittingObstacle = col.gameObject;
            }
        }
    }
    #endregion

    #region アクション
    Coroutine StartKnockBack(Vector3 dir, float pow, float dec)
    {
        // Each call starts an independent coroutine, so overlapping knockbacks add their
        // movements.
        return StartCoroutine (KnockBack (dir, pow, dec));
    }

    System.Collections.IEnumerator KnockBack(Vector3 dir, float pow, float dec)
    {
        // Time.deltaTimeが0.01秒未満の場合は吹き飛びを行わない
        if (Time.deltaTime < 0.01f) yield break;

        // ForceMove on either this player or the opposing active player cancels the knockback
        // before it moves anything.
        ActorPlayer enemy = IngameSingletonBase<ActorManager>.Instance.GetActivePlayer(1-Player.MyTeam.TeamIndex);
        if(Player.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForceMove) ||
            enemy.Status.Ailments.CheckStatusAilments(IngameDefs.StatusAilments.ForceMove)
        )
        {
            yield break;
        }

        // A non-positive decay would never shrink pow, so it falls back to 1.
        if (dec <= 0.0f)
        {
            dec = 1.0f;
        }

        // Each frame pow becomes pow*(1-dt*dec). With pow 10, dec 5 and dt 0.02, it goes 10, 9,
        // 8.1 and so on until it is at most 0.1. When dt*dec reaches 1, Lerp clamps to 0 and the
        // loop ends after one step.
        while (pow > 0.1f)
        {
            // Waiting here keeps the knockback distance from advancing during a pause.
            while (PauseManager.IsPause || PauseManager.IsGamePause)
                yield return null;

            //進む量取得
            Vector3 add = dir * pow * Time.deltaTime;
            // The world-space push is added both to the position and, after removing the rotation
            // of the current route point, to the target offset, so the movement survives route
            // following.
            Player.Move.AddPos(add);

            //現在の座標にAddをする前に逆回転を適用しておくと、所属ポイントの回転成分を無視して動ける
            //（※プレイヤーの攻撃モーションはInvertCorrectしない）
            Vector3 ofs = Quaternion.Inverse(IngameStageManager.RoutePointList[Player.Move.ArrivedPoint].RotNext) * add;
            Player.Move.MoveTargetOffset += ofs;

            pow = Mathf.Lerp(pow, 0.0f, Time.deltaTime*dec);
            yield return null;
        }
    }

    void AddDamage(ActorPlayer attacker, int damage, float durabilityDamage, float patienceDamage, bool weak, bool resist, bool critical, bool voice, bool disp, Collision col = null, bool shieldFlag = false, System.Collections.Generic.List<SO_ActionParamBase.EnemyStatusSet> param = null)
    {
		// HP is applied first so the IsAlive checks below reflect this hit.
		Player.Status.AddDamage (damage, attacker);

		// The defender gains psychic power in proportion to the damage taken: a rate of 0.1 with
		// 250 damage adds 25.
		Player.Status.CurrentPsychicPower += IngameParam.CalculateParam.RisePsychicAtDamage * damage;

        //ダメージを表示させる
        if (disp)
        {
            // The damage number appears half a unit behind the player and 0.45 up.
            var effectPos = this.transform.localPosition + transform.forward * (-0.5f);
            effectPos.y += 0.45f;
            IngameSingletonBase<IngameUIManager>.Instance.DispDamage(effectPos, damage, (Player.MyTeam.TeamIndex != 0), weak, resist, critical, shieldFlag);
        }

        //音声
        if(Player.Status.IsAlive)
        {
            if(voice)
            {
                // The small-damage voice plays below 30% of MaxHP: with MaxHP 1000, 299 damage
                // gives DamageS and 300 gives DamageL. The down voice plays on death even when
                // voice is false.
                if (Player.Status.MaxHP*0.3f > damage)
                {
                    IngameVoiceManager.PlayVoice(Player, IngameVoiceManager.IngameVoiceReq.DamageS);
                }
                else
                {
                    IngameVoiceManager.PlayVoice(Player, IngameVoiceManager.IngameVoiceReq.DamageL);
                }
            }
        }
        else
        {
            //ダウン
            IngameVoiceManager.PlayVoice(Player, IngameVoiceManager.IngameVoiceReq.Down);
        }

        // レスリングの状態異常
        if (param != null)
        {
            PlayerStatus status;
            foreach (var enemySet in param)
            {
                if (enemySet.Target == SO_ActionParamBase.Target.Player)
                {
                    // Sets targeting Player apply to the attacker's status, and all others apply
                    // to this player's.
                    status = attacker.GetComponent<PlayerStatus>();
                }
                else
                {
                    status = Player.GetComponent<PlayerStatus>();
                }

                // The integer roll lies in 0 to 100, so a probability of 30 succeeds on 31 of 101
                // values. 100 or more always succeeds, and a negative value never does.
                if (enemySet.TriggerProbability >= Random.Range(0, 101))
                {
                    status.Ailments.SetStatusAilment(enemySet.StatusType, enemySet.EffectTime, enemySet.EffectValue);
                }
            }
        }
                
        // Durability and patience drop last, after the ailments. StartDamageAction reads them
        // afterwards.
        Player.Status.CurrentDurability -= durabilityDamage;
        Patience -= patienceDamage;
    }
    #endregion

    #region セッター

    public void SetInvincible(float time)
    {
        // Update clears this reason once the time has elapsed. A time of 0 or less is cleared on
        // the next unpaused frame.
        Player.Status.SetInvincible(PlayerStatus.InvincibleReason.Damager, true);
        invincibleTimer = time;
    }

    public void SetRotation(bool isBack)
    {
        if (isBack)
        {
            // The backward spin disables the chain bones until Update finishes the spin and
            // re-enables them.
            rotationAngle = 720.0f;
            //背地チェック無しで下向きに回転を認める
            Player.ChainBoneDisable(true);
        }
        else
        {
            rotationAngle = -720.0f;
        }
        // Restarting the timer replaces any spin in progress instead of adding to it.
        rotationTimer = 1;
    }

    #endregion

    //==================================================
    // MonoBehaviourメソッドで受ける
    //==================================================

    void OnCollisionEnter(Collision col)
    {
        // Stored before Hit so the latest collision is recorded even when Hit returns early.
        Player.DamageCollision = col;
        Hit(col, false);
    }

    void OnCollisionStay(Collision col)
    {
        Player.DamageCollision = col;
        Hit(col, true);
    }

    /// <summary>
    /// ダメージを受けた際に実行
    /// </summary>
    /// <param name="_delegate"></param>
    public void AddDamagedEvent(OnDamagedEvent _delegate)
    {
        // Adding the same delegate twice makes it run twice per hit.
        OnDamaged += _delegate;
    }

    public void RemoveDamagedEvent(OnDamagedEvent _delegate)
    {
        // Removes one occurrence of the delegate; removing one that isn't subscribed has no
        // effect.
        OnDamaged -= _delegate;
    }
}
