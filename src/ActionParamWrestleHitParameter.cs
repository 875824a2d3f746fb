/*
 * Holds the data for one hit of a wrestling technique: damage values, the hit collider's shape,
 * position and timing, hit effect and sound, status effects, camera shake and multi-hit settings.
 * It has no logic. Every field is public and marked [SerializeField], so Unity saves and edits
 * each one, and other code reads the fields directly. ColliderShape decides which size fields
 * apply: radius for a sphere or capsule, capsule length for a capsule only, and box size and
 * rotation for a box. Initializers give defaults only when a new instance is created: trail times
 * of -1, KnockBackDec of 10, HitSE of SeNo.None and a camera shake of S.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// [Serializable] lets Unity store this plain class inline inside whatever asset or component holds
/// it, rather than as a separate asset.
/// </summary>
[Serializable]
public class ActionParamWrestleHitParameter
{
    //☆ダメージ
    /// <summary>技の攻撃力</summary>
    [SerializeField]
    public float Attack;
    /// <summary>技の攻撃力ボーナス</summary>
    [SerializeField]
    public float AttackAdd;
    /// <summary>技の攻撃力ボーナスの計算に使用する基準レベル</summary>
    [SerializeField]
    public int EnemyLv;
    /// <summary>技の攻撃力徐々に下がる速度</summary>
    [SerializeField]
    public float KnockBackDec = 10f;
    /// <summary>技の攻撃力変化時間のために使う アタック持続時間</summary>
    [SerializeField]
    public float AttackDurability;
    /// <summary>残火力</summary>
    [SerializeField]
    public float PatienceAttack;
    /// <summary>エフェクトトレイルの出現時間</summary>
    [SerializeField]
    public float TrailStartTime = -1f;
    /// <summary>エフェクトトレイルの消滅時間</summary>
    [SerializeField]
    public float TrailEndTime = -1f;
    //☆コリジョン
    /// <summary>当たり判定の形状</summary>
    [SerializeField]
    public IngameDefs.ColliderShape ColliderShape;
    /// <summary>コリジョン座標</summary>
    [SerializeField]
    public Vector3 ColliderPos;
    /// <summary>コリジョン半径 ColliderShape == SPHERE or ColliderShape == CAPSULE</summary>
    [SerializeField]
    public float ColliderRadius = 0f;
    /// <summary>コリジョン全長 ColliderShape == CAPSULE</summary>
    [SerializeField]
    public float ColliderCapsuleLength = 0f;
    /// <summary>コリジョンサイズ ColliderShape == BOX</summary>
    [SerializeField]
    public Vector3 ColliderBoxSize;
    /// <summary>コリジョンの回転 ColliderShape == BOX</summary>
    [SerializeField]
    public Vector3 ColliderRotation = default(Vector3);
    /// <summary>攻撃ポイント開始までの時間(コライダーの出現時間)</summary>
    [SerializeField]
    public float ColliderDelay;
    /// <summary>攻撃ポイントを持続する時間(コライダーの持続時間)</summary>
    [SerializeField]
    public float ColliderLifeTime;
    //☆ヒット
    /// <summary>ヒット時にエフェクトを出すか</summary>
    [SerializeField]
    public IngameDefs.IngameEffectNo HitEffect;
    //☆武器演出
    /// <summary>効果音</summary>
    [SerializeField]
    public SeNo HitSE = SeNo.None;
    //☆状態異常
    [SerializeField]
    public List<SO_ActionParamBase.EnemyStatusSet> _StatusSet; //状態異常的な？
    /// <summary>
    /// A get-only wrapper that returns the same list object as _StatusSet, so adding or removing
    /// entries through it changes the stored data. _StatusSet is itself public and can be
    /// reassigned directly.
    /// </summary>
    public List<SO_ActionParamBase.EnemyStatusSet> StatusSet
    {
        get
        {
            return _StatusSet;
        }
    }
    //☆演出
    /// <summary>カメラのシェイク名</summary>
    [SerializeField]
    public IngameDefs.CameraShakeType HitCameraShake = IngameDefs.CameraShakeType.S;
    //エフェクト
    [SerializeField]
    public SO_ActionParamBase.EffectSetting[] EffectSettings;
    /// <summary>
    /// Like EffectSettings, this reuses a nested type of SO_ActionParamBase, so the shape of each
    /// entry is defined there. Unity serializes the array inline with the other hit fields.
    /// </summary>
    [SerializeField]
    public SO_ActionParamBase.SESetting[] SESettings;

    // 連続ヒット
    /// <summary>連続ヒット可</summary>
    [SerializeField]
    public bool MultipleHit;
    /// <summary>連続ヒットのヒット間隔</summary>
    [SerializeField]
    public float HitInterval;
    
    //☆ノックバック
    /// <summary>技の攻撃力徐々に下がる速度</summary>
    [SerializeField]
    public float KnockBack;
}
