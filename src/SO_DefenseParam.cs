/*
 * Defines a defensive action (a shield, an aura or a flick dodge) as a subclass of
 * SO_ActionParamBase. It stores the trigger probability, the triggered action ID, the motion, the
 * shield element, defense values, lifetime and cool times. DeepCopy builds a new instance, has the
 * base class copy its own data through DeepCopyRef, then copies each field declared here. SetData
 * overwrites the inherited name and description along with the defense kind. ActionKind is derived
 * from three flags, with shield taking precedence over aura and aura over flick dodge.
 */
using System;
using UnityEngine;

public class SO_DefenseParam : SO_ActionParamBase
{
    #region 防御データ

    // 防御種類
    /// 防御種類
    [SerializeField]
    private IngameDefs.DefenseKind _defenseKind;

    // 発動確率
    /// 発動確率
    [SerializeField]
    private float _probability;

    // 発動アクションID
    /// 発動アクションID
    [SerializeField]
    private int _actionID;

    // シールド発動フラグ
    /// シールド発動フラグ
    [SerializeField]
    private bool _forShield;

    // 発動モーション
    /// 発動モーション
    [SerializeField]
    private IngameDefs.AttackMotion _motion;

    /// 発動モーションのループ回数
    [SerializeField]
    private int _motionLoopNum;
    // シールドエフェクト
    /// シールドエフェクト
    [SerializeField]
    private GameObject _ShieldEffect;
    // 属性
    /// 属性
    [SerializeField]
    private Defs.Attribute _ShieldElement;
    // 防御力
    /// 防御力
    [SerializeField]
    private float _Deffence;
    // 防御力加算
    /// 防御力加算
    [SerializeField]
    private float _DeffenceAdd;
    // シールド寿命
    /// シールド寿命
    [SerializeField]
    private float _ShieldLife;
    // シールドタイプ
    /// シールドタイプ
    [SerializeField]
    private IngameDefs.ShieldTypes _ShieldType;
    // 発動時間
    /// 発動時間
    [SerializeField]
    public float _ShieldInvocationCoolTime;
    // ２回目発動時間
    /// ２回目発動時間
    [SerializeField]
    public float _ShieldSecondInvocationCoolTime;
    // 発動可能時間
    /// 発動可能時間
    [SerializeField]
    private float _ShieldInvocationTime;
    //	敵のレベル
    /// 敵のレベル
    [SerializeField]
    private int _enemyLv = 1;

    // オーラフラグ
    /// オーラフラグ
    [SerializeField]
    private bool _ForAura;

    // フリック回避フラグ
    /// フリック回避フラグ
    [SerializeField]
    private bool _FlickAvoidFlag;

    #endregion

    #region コピー

    /// アクションスタック生成
    /// <returns>作成したアクションスタック</returns>
    public override SO_ActionParamBase DeepCopy()
    {
        SO_DefenseParam param = new SO_DefenseParam();

        // Copies the base class's part of the object. The assignments below cover only fields
        // declared in this class, so a field added here must also be added to that list or copies
        // will lose it.
        DeepCopyRef(param);

        param._defenseKind = this._defenseKind;
        param._probability = this._probability;
        param._actionID = this._actionID;
        // _enemyLv defaults to 1 on a new instance, but the copy takes the source's value instead.
        param._enemyLv = this._enemyLv;
        param._forShield = this._forShield;

        param._motion = this._motion;
        param._motionLoopNum = this._motionLoopNum;
        // A reference copy: the new parameter points at the same shield effect GameObject, not a
        // duplicate.
        param._ShieldEffect = this._ShieldEffect;
        param._ShieldElement = this._ShieldElement;
        param._Deffence = this._Deffence;
        param._DeffenceAdd = this._DeffenceAdd;
        param._ShieldLife = this._ShieldLife;
        param._ShieldType = this._ShieldType;
        param._ShieldInvocationCoolTime = this._ShieldInvocationCoolTime;
        param._ShieldSecondInvocationCoolTime = this._ShieldSecondInvocationCoolTime;
        param._ShieldInvocationTime = this._ShieldInvocationTime;


        param._ForAura = this._ForAura;
        param._FlickAvoidFlag = this._FlickAvoidFlag;

        return param;
    }

    #endregion


    #region プロパティ

    /// 防御種類を取得
    public override IngameDefs.DefenseKind DefenseKind { get { return _defenseKind; } }

    /// 発動確率を取得
    public float Probability { get { return _probability; } }

    /// 発動アクションIDを取得
    public int ActionID { get { return _actionID; } }

    /// 敵のレベルを取得
    public int EnemyLv { get { return _enemyLv; } }

    #endregion

    /// <summary>
    /// 各値の設定
    /// </summary>
    /// <param name="_name">技の名前</param>
    /// <param name="_desc">技の説明</param>
    /// <param name="_defense">防御種類</param>
    public override void SetData(string _name, string _desc, IngameDefs.DefenseKind _defense)
    {
        // _actionName and _description are inherited from SO_ActionParamBase. All other fields of
        // this class are left unchanged.
        _actionName = _name;

        _description = _desc;

        _defenseKind = _defense;
    }

    /// シールドかを取得
    public override bool ForShield { get { return _forShield; } }

    /// <summary>
    /// The checks run in order, so the first set flag wins. With both ForShield and ForAura true
    /// the result is Shield, and with all three flags false it is None.
    /// </summary>
    public override IngameDefs.ActionKind ActionKind
    {
        get
        {
            if (ForShield)
            {
                return IngameDefs.ActionKind.Shield;
            }
            else if (ForAura)
            {
                return IngameDefs.ActionKind.Aura;
            }
            else if (FlickAvoidFlag)
            {
                return IngameDefs.ActionKind.FlickDoge;
            }
            else
            {
                return IngameDefs.ActionKind.None;
            }
        }
    }
    /// 発動モーションを取得
    public IngameDefs.AttackMotion Motion { get { return _motion; } }
    public int MotionLoopNum { get { return _motionLoopNum; } }
    public GameObject ShieldEffect { get { return _ShieldEffect; } }
    public Defs.Attribute ShieldElement { get { return _ShieldElement; } }
    public float Deffence { get { return _Deffence; } }
    public float DeffenceAdd { get { return _DeffenceAdd; } }
    public float ShieldLife { get { return _ShieldLife; } }
    public IngameDefs.ShieldTypes ShieldType { get { return _ShieldType; } }
    /// <summary>
    /// _ShieldInvocationCoolTime and _ShieldSecondInvocationCoolTime are public fields, so other
    /// code can change them directly. These getters just read their current values.
    /// </summary>
    public float ShieldInvocationCoolTime { get { return _ShieldInvocationCoolTime; } }
    public float ShieldSecondInvocationCoolTime { get { return _ShieldSecondInvocationCoolTime; } }
    public float ShieldInvocationTime { get { return _ShieldInvocationTime; } }
    /// オーラフラグを取得
    public bool ForAura { get { return _ForAura; } }
    /// フリック回避フラグを取得
    public bool FlickAvoidFlag { get { return _FlickAvoidFlag; } }
}
