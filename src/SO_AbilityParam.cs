using UnityEngine;

/// <summary>
/// アビリティ一つのパラメータ
/// </summary>
[System.Serializable]
public class SO_AbilityParam : ScriptableObject
{

    /// <summary>
    /// One launch condition; an ability launches only when every condition has newly become true.
    /// </summary>
    [System.Serializable]
    public class ConditionSetting
    {
        // 左辺値
        [SerializeField]
        private PlayerAbility.Condition _condition;
        public PlayerAbility.Condition Condition { get { return _condition; } }

        // 演算子
        [SerializeField]
        private PlayerAbility.Operator _operator;
        public PlayerAbility.Operator Operator { get { return _operator; } }

        // 右辺値
        [SerializeField]
        private float _operand;
        public float Operand { get { return _operand; } }
    }

    [SerializeField]
    private int _id;
    public int ID { get {return this._id;} }

    [SerializeField]
    private string _abilityName;
    public string AbilityName { get {return this._abilityName;} }

    [SerializeField]
    [Multiline]
    private string _abilityInstruction;

    // 種類
    [SerializeField]
    private IngameDefs.AbilityType _type;
    public IngameDefs.AbilityType Type { get { return _type; } }

    // 発動時にエフェクトを出すか
    [SerializeField]
    private bool _launchEffect = true;
    public bool LaunchEffect { get { return _launchEffect; } }

    // 効果時間
    [SerializeField]
    private float _effectTime;
    public float EffectTime { get { return _effectTime; } }

    // 効果値
    [SerializeField]
    private float _effectValue;
    public float EffectValue { get { return _effectValue; } }

    /// <summary>
    /// Base launch chance in percent, raised by the ability power in IngameParam.CalculateAbilityProbability.
    /// </summary>
    [SerializeField]
    private float _probability = 100.0f;
    public float Probability { get { return _probability; } }

    // チェックタイミング
    [SerializeField]
    private PlayerAbility.CheckTiming _checkTiming;
    public PlayerAbility.CheckTiming CheckTiming { get { return _checkTiming; } }

    /// <summary>
    /// 発動回数の上限. 0 is unlimited.
    /// </summary>
    [SerializeField]
    private int _numberOfTimes;
    public int NumberOfTimes { get { return _numberOfTimes; } }

    // 条件リスト
    [SerializeField]
    private ConditionSetting[] _conditionSettings;
    public ConditionSetting[] ConditionSettings { get { return _conditionSettings; } }


    /// <summary>
    /// 各値の設定
    /// </summary>
    /// <param name="_name">名前</param>
    /// <param name="_desc">アビリティの説明</param>
    public void SetData(string _name, string _desc)
    {
        _abilityName = _name;
        _abilityInstruction = _desc;
    }
}
