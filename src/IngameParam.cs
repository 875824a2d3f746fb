/*
 * Holds the in-game parameter assets in a singleton and exposes them through static getters and
 * battle formulas. Initialize copies the references out of IngameResourceManager.IngameParam and
 * prepares the ability, psychic and action lists; these fields are assigned only there, so it must
 * run before any other member is used. OverwriteParam then patches names and descriptions of
 * entries in those same shared lists from user or enemy doll data. The Calculate methods read
 * CalculateParam and combine attribute compatibility, abilities, ailments, combo and shield state
 * into damage, speed and probability values. Most of them use the saturating curve param1 +
 * (param2 - param1) * (1 - exp(-param3 * x)).
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ゲーム中のパラメータ
/// </summary>
public class IngameParam : IngameSingletonBase<IngameParam>
{
    /// <summary>最小ダメージ</summary>
    private const int MinDamage = 0;
    /// <summary>最大ダメージ</summary>
    private const int MaxDamage = 9999;
    /// <summary>最小速度</summary>
    private const float MinSpeed = 50.0f;
    /// <summary>最大速度</summary>
    private const float MaxSpeed = 300.0f;

    /// <summary>計算用パラメータ</summary>
    private SO_IngameCalculateParam calculateParam;
    /// <summary>ゲーム中設定パラメータ</summary>
    private SO_IngameParam ingameParam;
    /// <summary>アビリティパラメータ</summary>
    private SO_AbilityParamList abilityParam;
    /// <summary>エスパーパラメータ</summary>
    private SO_PsychicParamList psychicParam;
    /// <summary>アクションパラメータ</summary>
    private SO_ActionParamList actionParam;
    /// <summary>AI設定パラメータ</summary>
    private SO_AISetting aiSetting;

    #region 参照
    /// <summary>計算用パラメータ</summary>
    public static SO_IngameCalculateParam CalculateParam { get { return Instance.calculateParam; } }
    #endregion

    #region アビリティ・エスパー関連
    /// <summary>
    /// アビリティのパラメータを取得する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static SO_AbilityParam GetAbilityParam(int id)
    {
        // Looks the entry up in the prepared ability list, so Initialize must already have
        // assigned and prepared abilityParam.
        return Instance.abilityParam.Get(id);
    }

    /// <summary>
    /// エスパーのパラメータを取得する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static SO_PsychicParam GetPsychicParam(int id)
    {
        return Instance.psychicParam.Get(id);
    }
    #endregion

    #region アクション関連
    /// <summary>
    /// 接近戦のパラメータを取得する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static SO_ActionParamWrestle GetWrestleParam(int id)
    {
        return Instance.actionParam.GetWrestle(id);
    }

    /// <summary>
    /// 遠距離攻撃のパラメータを取得する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static SO_ActionParamShooting GetShootingParam(int id)
    {
        return Instance.actionParam.GetShooting(id);
    }

    /// <summary>
    /// シールド補正値のパラメータを取得する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static SO_DefenseParam GetShieldParam(int id)
    {
        return Instance.actionParam.GetDefense(id);
    }

    /// <summary>
    /// 回避のパラメータを取得する。
    /// </summary>
    /// <returns></returns>
    public static SO_ActionParamDodge GetDefaultDodge()
    {
        return Instance.ingameParam.DefaultDodgeAction;
    }

    /// <summary>
    /// Returns the manual dodge default from the same settings asset as GetDefaultDodge;
    /// GetActionParam has no case that reaches it.
    /// </summary>
    public static SO_ActionParamManualDodge GetDefaultManualDodge()
    {
        return Instance.ingameParam.DefaultManualDodgeAction;
    }

    /// <summary>
    /// ダメージのパラメータを取得する。
    /// </summary>
    /// <returns></returns>
    public static SO_ActionParamDamage GetDefaultDamage()
    {
        return Instance.ingameParam.DefaultDamageAction;
    }

    /// <summary>
    /// ブローのパラメータを取得する。
    /// </summary>
    /// <returns></returns>
    public static SO_ActionParamDamage GetDefaultBlow()
    {
        // Blow and death use the damage action type too, but each is read from its own field of
        // the settings asset.
        return Instance.ingameParam.DefaultBlowAction;
    }

    /// <summary>
    /// デスのパラメータを取得する。
    /// </summary>
    /// <returns></returns>
    public static SO_ActionParamDamage GetDefaultDeath()
    {
        return Instance.ingameParam.DefaultDeathAction;
    }

    /// <summary>
    /// 指定したアクションのパラメータを取得する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static SO_ActionParamBase GetActionParam(IngameDefs.ActionKind kind, int id)
    {
        // Wrestle and Shooting are looked up by id, while Dodge and Damage ignore id and return
        // the shared defaults. Any other kind falls through to null, so callers must handle a null
        // result.
        switch (kind)
        {
            case IngameDefs.ActionKind.Wrestle:     return Instance.actionParam.GetWrestle(id);
            case IngameDefs.ActionKind.Shooting:    return Instance.actionParam.GetShooting(id);
            case IngameDefs.ActionKind.Dodge:       return Instance.ingameParam.DefaultDodgeAction;
            case IngameDefs.ActionKind.Damage:      return Instance.ingameParam.DefaultDamageAction;
        }

        return null;
    }

    /// <summary>
    /// デフォルトの防御補正値パラメータを取得する。
    /// </summary>
    /// <returns></returns>
    public static SO_DefenseParam GetDefaultDefenseMod()
    {
        // Reads the DefaultDodgeMod entry of the settings asset and, unlike GetDefenseMod, takes
        // no id.
        return Instance.ingameParam.DefaultDodgeMod;
    }

    /// <summary>
    /// 防御補正値のパラメータを取得する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static SO_DefenseParam GetDefenseMod(int id)
    {
        // Calls the same GetDefense lookup as GetShieldParam, so both return the same entry for
        // the same id.
        return Instance.actionParam.GetDefense(id);
    }

    #endregion

    #region AI関連

    /// <summary>
    /// 攻撃AI設定に関するパラメータを取得する
    /// </summary>
    /// <returns></returns>
    public static SO_AISetting.AttackAITypeSetting GetPlayerAttackAISetting()
    {
        return Instance.aiSetting.AttackAISettings.PlayerAttackAISetting;
    }

    /// <summary>
    /// 攻撃AI設定に関するパラメータを取得する
    /// </summary>
    /// <param name="lv"></param>
    /// <returns></returns>
    public static SO_AISetting.AttackAITypeSetting GetEnemyAttackAISetting(int lv)
    {
        // Clamps the level into 0..Length-1, so an out-of-range level gets the nearest end entry;
        // with three settings, lv 5 reads index 2 and lv -1 reads index 0.
        lv = Mathf.Clamp(lv, 0, Instance.aiSetting.AttackAISettings.EnemyAttackAISettings.Length - 1);
        return Instance.aiSetting.AttackAISettings.EnemyAttackAISettings[lv];
    }

    /// <summary>
    /// 移動AI設定に関するパラメータを取得する
    /// </summary>
    public static SO_AISetting.MoveAISetting MoveAISettings { get { return Instance.aiSetting.MoveAISettings; } }

    /// <summary>
    /// 移動AI設定に関するパラメータを取得する
    /// </summary>
    /// <returns></returns>
    public static SO_AISetting.MoveAITypeSetting GetPlayerMoveAISetting()
    {
        return Instance.aiSetting.MoveAISettings.PlayerMoveAISetting;
    }

    /// <summary>
    /// 移動AI設定に関するパラメータを取得する
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static SO_AISetting.MoveAITypeSetting GetEnemyMoveAISetting(int type)
    {
        // Same clamping as the enemy attack setting: a type beyond the array reads the last entry,
        // and a negative type reads the first.
        type = Mathf.Clamp(type, 0, Instance.aiSetting.MoveAISettings.EnemyMoveAISettings.Length - 1);
        return Instance.aiSetting.MoveAISettings.EnemyMoveAISettings[type];
    }

    /// <summary>
    /// 変更AI設定に関するパラメータを取得する
    /// </summary>
    public static SO_AISetting.ChangeAISetting ChangeAISettings { get { return Instance.aiSetting.ChangeAISettings; } }

    /// <summary>
    /// 変更AI設定に関するパラメータを取得する
    /// </summary>
    /// <returns></returns>
    public static SO_AISetting.ChangeAITypeSetting GetPlayerChangeAISetting()
    {
        return Instance.aiSetting.ChangeAISettings.PlayerChangeAISetting;
    }

    /// <summary>
    /// 変更AI設定に関するパラメータを取得する
    /// </summary>
    /// <param name="type"></param>
    /// <returns></returns>
    public static SO_AISetting.ChangeAITypeSetting GetEnemyChangeAISetting(int type)
    {
        // Same clamping again, over the enemy change settings array.
        type = Mathf.Clamp(type, 0, Instance.aiSetting.ChangeAISettings.EnemyChangeAISetting.Length - 1);
        return Instance.aiSetting.ChangeAISettings.EnemyChangeAISetting[type];
    }

    /// <summary>
    /// エスパーAI設定に関するパラメータを取得する
    /// </summary>
    public static SO_AISetting.PsychicAISetting PsychicAISettings { get { return Instance.aiSetting.PsychicAISettings; } }

    #endregion

    #region 初期化
    /// <summary>
    /// Copies every sub-asset reference from the resource manager before anything is prepared,
    /// because the Prepare calls below run on the fields assigned here.
    /// </summary>
    public static void Initialize()
    {
        Instance.ingameParam = IngameResourceManager.IngameParam;
        Instance.calculateParam = IngameResourceManager.IngameParam.CalculateParam;
        Instance.abilityParam = IngameResourceManager.IngameParam.AbilityParam;
        Instance.psychicParam = IngameResourceManager.IngameParam.PsychicParam;
        Instance.actionParam = IngameResourceManager.IngameParam.ActionParam;
        Instance.aiSetting = IngameResourceManager.IngameParam.AISetting;

        // Only the three id-keyed lists are prepared; their Get and Overwrite calls elsewhere in
        // this class depend on it, while calculateParam and aiSetting are read directly.
        Instance.abilityParam.Prepare();
        Instance.psychicParam.Prepare();
        Instance.actionParam.Prepare();
    }
    #endregion

    #region 値書き換え

    /// <summary>
    /// Writes the user doll's custom names into the shared action, ability and psychic entries, so
    /// every later lookup of those ids sees the new names. Slots with an id of zero or less are
    /// skipped by the private helpers. Wrestle, shooting and defense entries get an empty
    /// description.
    /// </summary>
    public static void OverwriteParam(UserDataModel.DollParam dollParam)
    {
        Instance.OverwriteWrestle(dollParam.melee_type_01, dollParam.melee_01_name);
        Instance.OverwriteWrestle(dollParam.melee_type_02, dollParam.melee_02_name);
        Instance.OverwriteWrestle(dollParam.melee_type_03, dollParam.melee_03_name);
        Instance.OverwriteShooting(dollParam.shot_type_01, dollParam.shot_01_name);
        Instance.OverwriteShooting(dollParam.shot_type_02, dollParam.shot_02_name);
        Instance.OverwriteShooting(dollParam.shot_type_03, dollParam.shot_03_name);
        // All three defense slots receive the same defence_name.
        Instance.OverwriteDefense(dollParam.defence_type_01, dollParam.defence_name);
        Instance.OverwriteDefense(dollParam.defence_type_02, dollParam.defence_name);
        Instance.OverwriteDefense(dollParam.defence_type_03, dollParam.defence_name);
        Instance.OverwriteAbility(dollParam.ability_01_id, dollParam.ability_01_name, dollParam.ability_01_description);
        Instance.OverwriteAbility(dollParam.ability_02_id, dollParam.ability_02_name, dollParam.ability_02_description);
        Instance.OverwriteAbility(dollParam.ability_03_id, dollParam.ability_03_name, dollParam.ability_03_description);
        Instance.OverwritePsychic(dollParam.esp_id, dollParam.esp_name, dollParam.esp_description);
    }

    /// <summary>
    /// 敵ドールの入れ替え
    /// </summary>
    /// <param name="dollParam"></param>
    public static void OverwriteParam(MasterDataModel.MstEnemyDoll dollParam)
    {
        // Each ability id above zero is resolved through master data, and a slot whose record is
        // not found is left unchanged. Abilities are overwritten under the record's ability_id,
        // while the psychic entry below is overwritten under the doll's esp id.
        if (dollParam.ability01 > 0)
        {
            MasterDataModel.MstAbility abilityModel = ModelManager.MasterDataModel.GetAbility(dollParam.ability01);
            if (abilityModel != null)
            {
                Instance.OverwriteAbility(abilityModel.ability_id, abilityModel.name, abilityModel.description);
            }
        }
        if (dollParam.ability02 > 0)
        {
            MasterDataModel.MstAbility abilityModel = ModelManager.MasterDataModel.GetAbility(dollParam.ability02);
            if (abilityModel != null)
            {
                Instance.OverwriteAbility(abilityModel.ability_id, abilityModel.name, abilityModel.description);
            }
        }
        if (dollParam.ability03 > 0)
        {
            MasterDataModel.MstAbility abilityModel = ModelManager.MasterDataModel.GetAbility(dollParam.ability03);
            if (abilityModel != null)
            {
                Instance.OverwriteAbility(abilityModel.ability_id, abilityModel.name, abilityModel.description);
            }
        }

        if (dollParam.esp > 0)
        {
            MasterDataModel.MstEsp espModel = ModelManager.MasterDataModel.GetEsp(dollParam.esp);
            if (espModel != null)
            {
                Instance.OverwritePsychic(dollParam.esp, espModel.name, espModel.description);
            }
        }
    }

    /// <summary>
    /// An id of zero or less marks an empty slot, so nothing is overwritten; the same guard appears
    /// in each of these helpers.
    /// </summary>
    private void OverwriteWrestle(int id, string modName)
    {
        if (id > 0)
        {
            actionParam.OverwriteWrestle(id, modName, string.Empty);
        }
    }

    private void OverwriteShooting(int id, string modName)
    {
        if (id > 0)
        {
            actionParam.OverwriteShooting(id, modName, string.Empty);
        }
    }

    private void OverwriteDefense(int id, string modName)
    {
        if (id > 0)
        {
            actionParam.OverwriteDefense(id, modName, string.Empty);
        }
    }

    private void OverwriteAbility(int id, string abName, string desc)
    {
        if (id > 0)
        {
            abilityParam.OverwriteParam(id, abName, desc);
        }
    }

    private void OverwritePsychic(int id, string psyName, string desc)
    {
        if (id > 0)
        {
            psychicParam.OverwriteParam(id, psyName, desc);
        }
    }

    #endregion
    #region 計算用

    /// <summary>基本移動速度[km/h]</summary>
    public static float BaseFlySpeed { get { return CalculateParam.BaseFlySpeed; } }
    /// <summary>飛行補正値[km/h]</summary>
    public static float AdjustFlySpeed { get { return CalculateParam.AdjustFlySpeed; } }
    /// <summary>
    /// 属性補正率を求める
    /// </summary>
    /// <param name="_attackerAtr"></param>
    /// <param name="_damagerAtr"></param>
    /// <param name="_attacker">攻撃側キャラクター</param>
    /// <returns></returns>
    public static float CalculateAttributeDamageRate(Defs.Attribute _attackerAtr, Defs.Attribute _damagerAtr, ActorPlayer _attacker, out bool weak, out bool resist)
    {
        // Sets weak when the bullet attribute has the advantage and resist when it is at a
        // disadvantage. Even, or any unlisted compatibility, returns a neutral 1.0 with both flags
        // false.
        IngameDefs.AttributeCompatibility attributeComp = IngameDefs.CheckAttributeCompatibility(_attackerAtr, _damagerAtr);
        switch (attributeComp)
        {
            //優位
            case IngameDefs.AttributeCompatibility.Advantage:
                weak = true;
                resist = false;

                if (_attacker.AuraFlag)
                {
                    // Requires AuraCount to be at least 1 while AuraFlag is set: AuraCount 1 reads
                    // index 0, and AuraCount 3 reads index 2.
                    return CalculateParam.AuraElementPairDamage[_attacker.AuraCount - 1]; //ダメージ軽減。オーラ回数で補正値変化
                }
                else
                {
                    return CalculateParam.AdvantageDamageRate;
                }

            //不利
            case IngameDefs.AttributeCompatibility.Disadvantage:
                weak = false;
                resist = true;
                return CalculateParam.DisadvantageDamageRate;

            //対等
            case IngameDefs.AttributeCompatibility.Even:
            default:
                weak = false;
                resist = false;
                return 1.0f;
        }
    }

    /// <summary>
    /// Shield counterpart of CalculateAttributeDamageRate with the same flag rules. Advantage
    /// without aura and Even both return ShieldElementSituaition.Unfavorable, Disadvantage returns
    /// Advantageous, and with aura the AuraCountPairShieldDamage array is indexed by AuraCount - 1.
    /// </summary>
    public static float CalculateAttributeShieldDamageRate(Defs.Attribute _attackerAtr, Defs.Attribute _damagerAtr, ActorPlayer _attacker, out bool weak, out bool resist)
    {
        IngameDefs.AttributeCompatibility attributeComp = IngameDefs.CheckAttributeCompatibility(_attackerAtr, _damagerAtr);
        switch (attributeComp)
        {
            //優位
            case IngameDefs.AttributeCompatibility.Advantage:
                weak = true;
                resist = false;

                if (_attacker.AuraFlag)
                {
                    return CalculateParam.AuraCountPairShieldDamage[_attacker.AuraCount - 1]; //ダメージ軽減。オーラ回数で補正値変化
                }
                else
                {
                    return CalculateParam.ShieldElementSituaition.Unfavorable;
                }

            //不利
            case IngameDefs.AttributeCompatibility.Disadvantage:
                weak = false;
                resist = true;
                return CalculateParam.ShieldElementSituaition.Advantageous;

            //対等
            case IngameDefs.AttributeCompatibility.Even:
            default:
                weak = false;
                resist = false;
                return CalculateParam.ShieldElementSituaition.Unfavorable;
        }
    }

    /// <summary>
    /// 属性補正率(回避)を求める。
    /// </summary>
    public static float CalculateAttributeEvasionCorrectionRate(Defs.Attribute _attackerAtr, Defs.Attribute _damagerAtr)
    {
        // Plain lookup that sets no flags. Callers in this class pass the receiving player's
        // attribute as the first argument.
        IngameDefs.AttributeCompatibility attributeComp = IngameDefs.CheckAttributeCompatibility(_attackerAtr, _damagerAtr);
        switch (attributeComp)
        {
            case IngameDefs.AttributeCompatibility.Advantage: return CalculateParam.AdvantageEvasionCorrectionRate;
            case IngameDefs.AttributeCompatibility.Disadvantage: return CalculateParam.DisadvantageEvasionCorrectionRate;
            case IngameDefs.AttributeCompatibility.Even:
            default: return 1.0f;
        }
    }

    /// <summary>
    /// 属性補正率(遅攻)を求める。
    /// </summary>
    public static float CalculateAttributeCounterCorrectionRate(Defs.Attribute _attackerAtr, Defs.Attribute _damagerAtr)
    {
        // Same pattern as the evasion rate, reading the counter rates; Even or an unlisted result
        // gives 1.0.
        IngameDefs.AttributeCompatibility attributeComp = IngameDefs.CheckAttributeCompatibility(_attackerAtr, _damagerAtr);
        switch (attributeComp)
        {
            case IngameDefs.AttributeCompatibility.Advantage: return CalculateParam.AdvantageCounterCorrectionRate;
            case IngameDefs.AttributeCompatibility.Disadvantage: return CalculateParam.DisadvantageCounterCorrectionRate;
            case IngameDefs.AttributeCompatibility.Even:
            default: return 1.0f;
        }
    }

    /// <summary>
    /// 属性補正率(防壁)を求める。
    /// </summary>
    public static float CalculateAttributeBarrierCorrectionRate(Defs.Attribute _attackerAtr, Defs.Attribute _damagerAtr)
    {
        // Same pattern again, reading the barrier rates.
        IngameDefs.AttributeCompatibility attributeComp = IngameDefs.CheckAttributeCompatibility(_attackerAtr, _damagerAtr);
        switch (attributeComp)
        {
            case IngameDefs.AttributeCompatibility.Advantage: return CalculateParam.AdvantageBarrierCorrectionRate;
            case IngameDefs.AttributeCompatibility.Disadvantage: return CalculateParam.DisadvantageBarrierCorrectionRate;
            case IngameDefs.AttributeCompatibility.Even:
            default: return 1.0f;
        }
    }

    /// <summary>
    /// 被ダメージを計算する
    /// </summary>
    /// <param name="_bullet"></param>
    /// <param name="_damager"></param>
    /// <returns></returns>
    public static int CalculateDamage(BulletBase _bullet, ActorPlayer _damager, List<SO_AbilityParam> _damagerAbility, List<SO_AbilityParam> _attackerAbility, out bool weak, out bool resist, out bool critical)
    {
        // bulletType becomes the attacker's WrestlePower or ShootingPower (Explosion counts as
        // shooting), and any other bullet type keeps 1.0. playerType starts at 1, adds the
        // attacker's ailment rate and subtracts the damager's defense rate; for example, wrestle
        // rate 0.2 and defense rate 0.1 give 1.1. The two values are passed as _playerAttack and
        // buff.
        float bulletType = 1.0f;
        float playerType = 1.0f;
        switch (_bullet.MyBulletType)
        {
            case BulletManager.BulletType.Wrestle:
                bulletType = _bullet.LaunchPlayer.Status.WrestlePower;
                playerType += _bullet.LaunchPlayer.Status.Ailments.GetWrestleRate();
                break;
            case BulletManager.BulletType.Shooting:
            case BulletManager.BulletType.Explosion:
                bulletType = _bullet.LaunchPlayer.Status.ShootingPower;
                playerType += _bullet.LaunchPlayer.Status.Ailments.GetShootingRate();
                break;
        }

        playerType -= _damager.Status.Ailments.GetDefenseRate();

        return CalculateDamage(_bullet.BulletAttack, bulletType, playerType, _bullet.BulletAttribute, _bullet.LaunchPlayer, _damager, _damagerAbility, _attackerAbility, out weak, out resist, out critical);
    }

    /// <summary>
    /// ダメージ計算
    /// </summary>
    /// <param name="_attacker"></param>
    /// <param name="_damager"></param>
    /// <returns></returns>
    public static int CalculateDamage(float _bulletAttack, float _playerAttack, float buff, Defs.Attribute _bulletAttribute, ActorPlayer _attacker, ActorPlayer _damager, List<SO_AbilityParam> _damagerAbility, List<SO_AbilityParam> _attackerAbility, out bool weak, out bool resist, out bool critical)
    {
        // PlayerHitCheck is reset to true on every call, and the shield test runs only while
        // ShieldHitPoint is above zero.
        var collide = _damager.DamageCollision;

        _damager.PlayerHitCheck = true;

        if (_damager.ShieldHitPoint > 0)
        {
            // The loop body does not depend on i, so one contact or many give the same result, and
            // zero contacts leave the hit on the player. A Full or None shield always diverts the
            // hit to the shield.
            for (int i = 0; i < collide.contacts.Length; i++)
            {
                if (_damager.ShieldType == IngameDefs.ShieldTypes.Full)
                {
                    _damager.PlayerHitCheck = false;
                }

                if (_damager.ShieldType == IngameDefs.ShieldTypes.Height)
                {
                    var magicPointDamager = _damager.transform.position.z;
                    var magicPointAttacker = _attacker.transform.position.z;

                    // A Height shield blocks only when the z positions differ by more than 1;
                    // damager z 3.5 and attacker z 2.0 differ by 1.5, so the shield takes the hit,
                    // while a gap of exactly 1 reaches the player.
                    if (magicPointDamager > (magicPointAttacker + 1f) || magicPointDamager < (magicPointAttacker - 1f))
                    {
                        _damager.PlayerHitCheck = false;
                    }
                }
                else if (_damager.ShieldType == IngameDefs.ShieldTypes.None)
                {
                    _damager.PlayerHitCheck = false;
                }
            }
        }

        // A shield still flagged alive after its hit points reach zero gets ShieldInvocation set;
        // this method does not read the flag.
        if (_damager.ShieldAlive && _damager.ShieldHitPoint <= 0)
        {
            _damager.ShieldInvocation = true;
        }

        float attributeRate;
        // The player hit is checked against the damager's own attribute, and a shield hit against
        // ShieldElement; both also set the weak and resist out values.
        if (_damager.PlayerHitCheck)
        {
            attributeRate = CalculateAttributeDamageRate(_bulletAttribute, _damager.Status.Attribute, _attacker, out weak, out resist);// プレイヤーヒット用
        }
        else
        {
            attributeRate = CalculateAttributeShieldDamageRate(_bulletAttribute, _damager.ShieldElement, _attacker, out weak, out resist);//シールドヒット用
        }

        //アビリティによるダメージ補正
        if(_damagerAbility != null)
        {
            // Each ReduceDamage entry multiplies the rate, so effects stack multiplicatively: two
            // entries of 0.2 give 0.8 * 0.8 = 0.64.
            for (int i = 0; i < _damagerAbility.Count; i++)
            {
                if (_damagerAbility[i].Type == IngameDefs.AbilityType.ReduceDamage)
                {
                    attributeRate *= 1.0f - _damagerAbility[i].EffectValue;
                }
            }
        }

        // アビリティによるクリティカル発動確認
        critical = false;
        if(_attackerAbility != null)
        {
            // Any Critical entry applies its bonus and sets critical, and no roll happens here, so
            // the list passed in decides. An EffectValue of 0.5 scales the rate by 1.5.
            for (int i = 0; i < _attackerAbility.Count; i++)
            {
                if (_attackerAbility[i].Type == IngameDefs.AbilityType.Critical)
                {
                    attributeRate *= 1.0f + _attackerAbility[i].EffectValue;
                    critical = true;
                }
            }
        }

		//Ailmentsによるダメージ補正
		switch (_bulletAttribute)
		{
		// Only Heat, Pulse and Blow bullets pick up the damager's ailment rate; other attributes
		// leave the rate unchanged.
		case Defs.Attribute.Heat:
			attributeRate *= _damager.Status.Ailments.GetHeatDamageRate ();
			break;
		case Defs.Attribute.Pulse:
            attributeRate *= _damager.Status.Ailments.GetPulseDamageRate();
            break;
		case Defs.Attribute.Blow:
			attributeRate *= _damager.Status.Ailments.GetBlowDamageRate();
			break;
		}
        float comboDamage = 0.0f;

        // The combo bonus starts at two hits and uses the attacker team's count. With param1 10,
        // param2 20, param3 10, power 1 and a combo of 6, it is 10 + 10 * (5 / 10) = 15, capped at
        // max.
        if (_attacker.MyTeam.ComboCount >= 2)
        {
            var p = CalculateParam.ComboParam;
            var x = (float)_attacker.MyTeam.ComboCount;
            comboDamage = p.param1 + (p.param2 - p.param1) * Mathf.Pow((x - 1f) / p.param3, p.power);

            if (comboDamage > p.max)
            {
                comboDamage = p.max;
            }
        }

		//_deffence 計算とガード補正値反映
		float attack;
		// ShieldFlag, not PlayerHitCheck, decides whether ShieldDeffence is added to the damager's
		// defense.
		if (!_damager.ShieldFlag){
			attack = _playerAttack + comboDamage - _damager.Status.DefensePower;
		} else {
			attack = _playerAttack + comboDamage - (_damager.Status.DefensePower + _damager.ShieldDeffence );
		}

		SO_IngameCalculateParam.DamageCalculateParam p2 = CalculateParam.DamageParam;
        // At attack 0 the value is param1, and it rises toward param2 as attack grows; a negative
        // attack drops below param1. With param1 0, param2 100, param3 0.01 and attack 100, value
        // is 100 * (1 - e^-1), about 63.2.
        float value = p2.param1 + (p2.param2 - p2.param1) * (1f - Mathf.Exp((-1f * p2.param3) * attack));
        // The damage is bulletAttack * (1 + value / fixValue1) * rate * buff, truncated by the
        // cast. For example, 100 * (1 + 63.2 / 100) * 1.5 * 1.1 = 269.28, which becomes 269.
        int damage = (int)((_bulletAttack + (_bulletAttack / p2.fixValue1 * value)) * attributeRate * buff);

		// The clamp to 0..9999 runs after truncation, so negative products become 0.
		damage = Mathf.Clamp (damage, MinDamage, MaxDamage);

		// ヒットポイントを減らす
		if (!_damager.PlayerHitCheck) 
			_damager.ShieldHitPoint -= damage;

        // Only the shield's hit points are reduced here, and only when the shield took the hit;
        // the player's hit points are not changed in this method.
        return damage;
    }

    /// <summary>
    /// 実際の移動速度のkm/hから、World計算での移動速度を算出する
    /// </summary>
    /// <param name="_speed"></param>
    /// <param name="_buffRate">ステータス補正値</param>
    /// <returns>World計算での移動速度</returns>
    public static float CalculateMoveSpeed(float _speed, float _buffRate)
    {
        // Applies the saturating curve to the km/h input, adds AdjustFlySpeed, scales by the buff
        // and clamps to 50..300. BaseFlySpeed is not used in this formula.
        SO_IngameCalculateParam.GeneralCalculateParam p = CalculateParam.MoveSpeedParam;
        float value = (p.param1) + (p.param2 - p.param1) * (1f - Mathf.Exp((-1f * p.param3) * _speed));
        float speed = Mathf.Clamp((AdjustFlySpeed + (1f * value)) * _buffRate, MinSpeed, MaxSpeed);

        return speed;

    }

    /// <summary>
    /// アビリティ発動確率を求める
    /// </summary>
    /// <param name="_buffRate">ステータス補正値</param>
    /// <returns>発動確率</returns>
    public static float CalculateAbilityProbability(float _ability, float _baseProbability, float _buffRate)
    {
        // The result is base * (1 + 0.5 * value * buff) with no clamp, so base 0.1 with value 1
        // and buff 1 gives 0.15, and larger values can exceed 1.
        SO_IngameCalculateParam.GeneralCalculateParam p = CalculateParam.AbilityParam;
        float value = (p.param1) + (p.param2 - p.param1) * (1f - Mathf.Exp((-1f * p.param3) * _ability));

        float probability = _baseProbability + _baseProbability * 0.5f * value * _buffRate;

        return probability;
    }

    /// <summary>
    /// 射撃回避発動確率を求める
    /// </summary>
    public static float CalculateDodgeProbability(PlayerStatus _recievedPlayerStatus, PlayerStatus _launchedPlayerStatus)
    {
        // Uses the speed gap, receiver minus launcher, so a faster receiver raises the curve
        // value. The score is a random 0..10 plus 5.6 * value, scaled by the dodge ailment and
        // attribute rates, divided by 100 and then clamped to 0.01..1.
        var attack = _recievedPlayerStatus.Speed - _launchedPlayerStatus.Speed;
        var buff = _recievedPlayerStatus.Ailments.GetDodgeRate();
        SO_IngameCalculateParam.DodgeCalculateParam p = CalculateParam.DodgeParam;
        var value = p.param1 + (p.param2 - p.param1) * (1f - Mathf.Exp((-1f * p.param3) * attack));
        var attributeRate = CalculateAttributeEvasionCorrectionRate(_recievedPlayerStatus.Attribute, _launchedPlayerStatus.Attribute);
        var probability = (Random.Range(0f, 10f) + 5.6f * value) * buff * attributeRate * 0.01f;

        if (probability > 1.0f)
        {
            probability = 1.0f;
        }

        if (probability < 0.01f)
        {
            probability = 0.01f;
        }

        return probability;
    }

    /// <summary>
    /// 防壁発動確率を求める
    /// </summary>
    public static float CalculateBarrierProbability(float _baseProbability, PlayerStatus _recievedPlayerStatus, PlayerStatus _launchedPlayerStatus)
    {
        // Uses the defense gap, receiver minus launcher, and adds a random 0..5 and the base
        // probability before scaling; the same 0.01..1 clamp follows.
        var attack = _recievedPlayerStatus.DefensePower - _launchedPlayerStatus.DefensePower;
        var buff = _recievedPlayerStatus.Ailments.GetBarrierRate();
        var attributeRate = CalculateAttributeBarrierCorrectionRate(_recievedPlayerStatus.Attribute, _launchedPlayerStatus.Attribute);

        SO_IngameCalculateParam.GeneralCalculateParam p = CalculateParam.BarrierParam;
        var value = p.param1 + (p.param2 - p.param1) * (1f - Mathf.Exp((-1f * p.param3) * attack));
        var probability = (Random.Range(0f, 5f) + _baseProbability + 1f * value) * buff * attributeRate * 0.01f;

        if (probability > 1.0f)
        {
            probability = 1.0f;
        }

        if (probability < 0.01f)
        {
            probability = 0.01f;
        }
        return probability;
    }

    /// <summary>
    /// 反撃発動確率を求める
    /// </summary>
    public static float CalculateCounterProbability(float _baseProbability, PlayerStatus _recievedPlayerStatus, PlayerStatus _launchedPlayerStatus)
    {
        // Uses the speed gap, like dodge, but has no random term and no ailment rate; only the
        // attribute rate scales it before the 0.01..1 clamp.
        var attack = _recievedPlayerStatus.Speed - _launchedPlayerStatus.Speed;
        var attributeRate = CalculateAttributeCounterCorrectionRate(_recievedPlayerStatus.Attribute, _launchedPlayerStatus.Attribute);

        SO_IngameCalculateParam.GeneralCalculateParam p = CalculateParam.CounterParam;
        var value = p.param1 + (p.param2 - p.param1) * (1f - Mathf.Exp((-1f * p.param3) * attack));
        var probability = (_baseProbability + 1f * value) * attributeRate * 0.01f;

        if (probability > 1.0f)
        {
            probability = 1.0f;
        }

        if (probability < 0.01f)
        {
            probability = 0.01f;
        }
        return probability;
    }


    /// <summary>
    /// 約速度[km/h]を約速度[m/s]に
    /// </summary>
    /// <param name="_sph">速度[km/h]</param>
    /// <returns>速度[m/s]</returns>
    public static float SpeedPerHour2PerSec(float _sph)
    {
        // Multiplying by 1000/3600 converts km/h to m/s, so 36 km/h gives 10 m/s.
        return _sph * 1000 / 3600;
    }

    /// <summary>
    /// 速度[m/s]を速度[km/h]に
    /// </summary>
    /// <param name="_sps">速度[m/s]</param>
    /// <returns>速度[km/h]</returns>
    public static float SpeedPerSec2PerHour(float _sps)
    {
        // Inverse of SpeedPerHour2PerSec: 10 m/s gives 36 km/h.
        return _sps * 3600 / 1000;
    }

    #endregion

}
