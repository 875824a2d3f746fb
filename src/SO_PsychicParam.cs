/*
 * Describes one psychic power: an id, a display name and description, a starting and maximum
 * power, and a list of effect entries. Each effect entry gives a target, effect type, value,
 * duration, particle and sound. SetData replaces the name and description at runtime, and
 * SO_PsychicParamList.OverwriteParam calls it by ID.
 */
using UnityEngine;

/// <summary>
/// 技一つのパラメータ
/// </summary>
[System.Serializable]
public class SO_PsychicParam : ScriptableObject
{

    [System.Serializable]
    public class PsychicEffectSetting
    {
        // 対象
        [SerializeField]
        private IngameDefs.PsychicTarget _target;
        public IngameDefs.PsychicTarget Target { get { return _target; } }

        // 種類
        [SerializeField]
        private IngameDefs.PsychicType _type;
        public IngameDefs.PsychicType Type { get { return _type; } }

        // 効果値
        [SerializeField]
        private float _effectValue;
        public float EffectValue { get { return _effectValue; } }

        // 効果時間
        [SerializeField]
        private float _effectTime;
        public float EffectTime { get { return _effectTime; } }

        // エフェクト番号
        [SerializeField]
        private IngameDefs.IngameEffectNo _particleNo;
        public IngameDefs.IngameEffectNo ParticleNo { get { return _particleNo; } }

        // SE番号
        [SerializeField]
        private SeNo _hitSE;
        public SeNo HitSE { get { return _hitSE; } }

    }

    [SerializeField]
    private int _id;
    /// <summary>
    /// SO_PsychicParamList keys on this value and falls back to the entry with ID 0. Its Prepare
    /// throws if two assets share an ID.
    /// </summary>
    public int ID { get {return this._id;} }

    [SerializeField]
    private string _psychicName;
    public string PsychicName { get {return this._psychicName;} }

    [SerializeField]
    [Multiline]
    private string _psychicInstruction;
    public string PsychicInstruction { get {return this._psychicInstruction;} }

    /// <summary>
    /// Nothing here keeps InitialPsychicPower at or below MaxPsychicPower.
    /// </summary>
    [SerializeField]
    private float _initialPsychicPower;
    public float InitialPsychicPower { get { return this._initialPsychicPower; } }

    [SerializeField]
    private float _maxPsychicPower;
    public float MaxPsychicPower { get { return this._maxPsychicPower; } }

    [SerializeField]
    private PsychicEffectSetting[] _effectSettings;
    public PsychicEffectSetting[] EffectSettings { get { return _effectSettings; } }


    /// <summary>
    /// 各値の設定
    /// </summary>
    /// <param name="_name">名前</param>
    /// <param name="_desc">超能力の説明</param>
    public void SetData(string _name, string _desc)
    {
        _psychicName = _name;
        _psychicInstruction = _desc;
    }
}
