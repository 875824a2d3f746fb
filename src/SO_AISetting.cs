/*
 * Holds tuning data for computer-controlled fighters in a ScriptableObject asset. The data is
 * split into four groups: attack timing, movement choices, psychic-power use and character
 * changes, and each group is exposed through a read-only property. The attack, movement and change
 * groups each store one setting for the player side and an array for enemies. Nothing here picks
 * which enemy entry applies. Movement is expressed as integer weights for five actions, plus
 * further weight sets tied to HP and to whether either side can attack. Change settings carry an
 * ordered list of ChangeAICondition values. No member computes anything, so every value comes from
 * the saved asset.
 */
using System;
using UnityEngine;

public class SO_AISetting : ScriptableObject
{
    /// <summary>
    /// 攻撃AISetting
    /// </summary>
    [Serializable]
    public class AttackAISetting
    {
        //攻撃
        [Header("プレイヤーの攻撃ＡＩ設定")]
        [SerializeField]
        private AttackAITypeSetting _playerAttackAISetting;
        /// <summary>
        /// The player side gets one setting and enemies get an array. This class does not say which
        /// enemy entry belongs to which opponent, and the array can be empty in the asset.
        /// </summary>
        public AttackAITypeSetting PlayerAttackAISetting { get { return _playerAttackAISetting; } }

        [SerializeField]
        [Header("敵の攻撃ＡＩ設定")]
        private AttackAITypeSetting[] _enemyAttackAISettings;
        public AttackAITypeSetting[] EnemyAttackAISettings { get { return _enemyAttackAISettings; } }

    }

    /// <summary>
    /// ★攻撃のタイプSetting
    /// </summary>
    [Serializable]
    public class AttackAITypeSetting
    {
        [Header("一回目の攻撃の必要時間")]
        [SerializeField]
        private float _firstAttackTime;
        /// <summary>
        /// Kept apart from SecondAttackTime, which the headers assign to the later attacks. Neither
        /// value is range-checked.
        /// </summary>
        public float FirstAttackTime { get { return _firstAttackTime; } }

        [SerializeField]
        [Header("二回目以降の攻撃の必要時間")]
        private float _secondAttackTime;
        public float SecondAttackTime { get { return _secondAttackTime; } }

        [Header("ランダムで加算される時間の最大値")]
        [SerializeField]
        private float _randomTime;
        /// <summary>
        /// Only the upper bound of the random extra time is stored. Nothing here draws the random
        /// value or checks that the bound is non-negative.
        /// </summary>
        public float RandomTime { get { return _randomTime; } }
    }

    /// <summary>
    /// ★AISetting
    /// </summary>
    [Serializable]
    public class MoveAISetting
    {
        //ターン
        [Header("プレイヤー移動ＡＩ設定")]
        [SerializeField]
        private MoveAITypeSetting _playerMoveAISetting;
        public MoveAITypeSetting PlayerMoveAISetting { get { return _playerMoveAISetting; } }
        
        [SerializeField]
        [Header("敵の移動ＡＩ設定")]
        private MoveAITypeSetting[] _enemyMoveAISettings;
        /// <summary>
        /// Like the attack group, this has one player entry and an array of enemy entries. Each
        /// entry is a MoveAITypeSetting with its own base Weight.
        /// </summary>
        public MoveAITypeSetting[] EnemyMoveAISettings { get { return _enemyMoveAISettings; } }

        [SerializeField]
        [Header("HP多い時のウェイト変動")]
        private MoveAIWeightSetting _weightChangeGreaterHP;
        /// <summary>
        /// This and the five sets after it have the same five-action shape as a base weight, and
        /// their headers tie them to high or low HP and to whether the opponent or this fighter can
        /// attack. The class only stores them, so how they combine with a type's Weight is left to
        /// the code that reads them.
        /// </summary>
        public MoveAIWeightSetting WeightChangeGreaterHP { get { return _weightChangeGreaterHP; } }

        [SerializeField]
        [Header("HP少ない時のウェイト変動")]
        private MoveAIWeightSetting _weightChangeLessHP;
        public MoveAIWeightSetting WeightChangeLessHP { get { return _weightChangeLessHP; } }


        [Header("敵が攻撃できる時のウェイト変動")]
        [SerializeField]
        private MoveAIWeightSetting _weightChangeEnemyAttackPossible;
        public MoveAIWeightSetting WeightChangeEnemyAttackPossible { get { return _weightChangeEnemyAttackPossible; } }

        [SerializeField]
        [Header("敵が攻撃できない時のウェイト変動")]
        private MoveAIWeightSetting _weightChangeEnemyAttackImpossible;
        public MoveAIWeightSetting WeightChangeEnemyAttackImpossible { get { return _weightChangeEnemyAttackImpossible; } }

        [Header("自分が攻撃できる時のウェイト変動")]
        [SerializeField]
        private MoveAIWeightSetting _weightChangeMyselfAttackPossible;
        public MoveAIWeightSetting WeightChangeMyselfAttackPossible { get { return _weightChangeMyselfAttackPossible; } }

        [SerializeField]
        [Header("自分が攻撃できない時のウェイト変動")]
        private MoveAIWeightSetting _weightChangeMyselfAttackImpossible;
        public MoveAIWeightSetting WeightChangeMyselfAttackImpossible { get { return _weightChangeMyselfAttackImpossible; } }


    }

    /// <summary>
    /// 移動AIのタイプSetting
    /// </summary>
    [Serializable]
    public class MoveAITypeSetting
    {
        //各種文字列
        //移動に関するもの
        [SerializeField]
        private string _typeName;
        
        //移動取るか
        [SerializeField]
        private bool _isMove;
        /// <summary>
        /// _typeName above has no accessor, so code outside this class cannot read it. Only IsMove,
        /// WeightChange and Weight are exposed.
        /// </summary>
        public bool IsMove { get { return _isMove; } }

        //ウェイト変動あるか
        [SerializeField]
        private bool _weightChange;
        public bool WeightChange { get { return _weightChange; } }

        [SerializeField]
        private MoveAIWeightSetting _weight;
        public MoveAIWeightSetting Weight { get { return _weight; } }
    }

    /// <summary>
    /// 移動AIの各アクションの確率Setting
    /// </summary>
    [Serializable]
    public class MoveAIWeightSetting
    {
        /// <summary>
        /// The five weights are plain ints with no normalization. They need not add up to any
        /// total, and zero or negative values are stored as given.
        /// </summary>
        [Header("近づく")]
        [SerializeField]
        private int _closeTo;
        public int CloseTo { get { return _closeTo; } }

        [Header("回り込む")]
        [SerializeField]
        private int _goAround;
        public int GoAround { get { return _goAround; } }

        [Header("とどまる")]
        [SerializeField]
        private int _stay;
        public int Stay { get { return _stay; } }

        [Header("フェイント")]        
        [SerializeField]
        private int _feint;
        public int Feint { get { return _feint; } }

        [Header("離れる")]
        [SerializeField]
        private int _awayFrom;
        public int AwayFrom { get { return _awayFrom; } }
        
    }

    /// <summary>
    /// 超能力AISetting
    /// </summary>
    [Serializable]
    public class PsychicAISetting
    {
        //使用までの禁止時間
        [Header("試合開始時の超能力禁止時間")]
        [SerializeField]
        private float _startDisableTime;
        /// <summary>
        /// The two time settings in this group are floats while PlayerFrequency is an int, and none
        /// of them is clamped.
        /// </summary>
        public float StartDisableTime { get { return _startDisableTime; } }

        //使用判定までの間隔
        [SerializeField]
        [Header("超能力使用判定を行う間隔")]
        private float _checkInterval;
        public float CheckInterval { get { return _checkInterval; } }

        //使用頻度
        [SerializeField]
        [Header("プレイヤーの超能力発動頻度")]
        private int _playerFrequency;
        public int PlayerFrequency { get { return _playerFrequency; } }
        
    }

    /// <summary>
    /// 交代AISetting
    /// </summary>
    [Serializable]
    public class ChangeAISetting
    {
        //判定を行う間隔
        [Header("交代チェックを行う間隔")]
        [SerializeField]
        private float _checkInterval;
        public float CheckInterval { get { return _checkInterval; } }

        //交代が禁止されている時間
        [SerializeField]
        [Header("試合開始時の交代禁止時間")]
        private float _startDisableTime;
        public float StartDisableTime { get { return _startDisableTime; } }

        //successive_disableTime
        [Header("一度交代を行った後の交代禁止時間")]
        [SerializeField]
        private float _afterChangeDisableTime;
        public float AfterChangeDisableTime { get { return _afterChangeDisableTime; } }

        //交代確率
        [Header("プレイヤーの交代頻度")]
        [SerializeField]
        private int _playerFrequency;
        public int PlayerFrequency { get { return _playerFrequency; } }

        //交代する秒数
        [SerializeField]
        [Header("リーダーが交代する時間")]
        private int _leaderChangeTime;
        /// <summary>
        /// Unlike the other time settings in this group, LeaderChangeTime is an int, so the
        /// inspector accepts only whole values for it.
        /// </summary>
        public int LeaderChangeTime { get { return _leaderChangeTime; } }

        [SerializeField]
        [Header("プレイヤータイプ設定")]
        private ChangeAITypeSetting _playerChangeAITypeSetting;
        /// <summary>
        /// The property names drop "Type" from the field names. Unity saves these values by field
        /// name, so renaming a private serialized field loses its stored data unless
        /// FormerlySerializedAs is added.
        /// </summary>
        public ChangeAITypeSetting PlayerChangeAISetting { get { return _playerChangeAITypeSetting; } }

        [Header("敵のタイプ設定")]
        [SerializeField]
        private ChangeAITypeSetting[] _enemyChangeAITypeSetting;
        public ChangeAITypeSetting[] EnemyChangeAISetting { get { return _enemyChangeAITypeSetting; } }


    }

    /// <summary>
    /// 交代条件
    /// </summary>
    public enum ChangeAICondition
    {
        /// <summary>
        /// Unity stores enum fields as their integer values, so inserting or reordering members
        /// here changes the meaning of every ChangePriority entry already saved in an asset.
        /// </summary>
        Attribute1 = 0, //属性１
        Attribute2,     //属性２
        Attribute3,     //属性３

        Combo1,         //コンボ１
        Combo2,         //コンボ２

        Psychic1,       //超能力１
        Psychic2,       //超能力２

        Leader	        //リーダー
    }
    /// <summary>
    /// 交代AIのタイプSetting
    /// </summary>
    [Serializable]
    public class ChangeAITypeSetting
    {
        //交代関連　文字列
        [SerializeField]
        private string _typeName;

        //交代するか
        [Header("交代するか")]
        [SerializeField]
        private bool _useChange;
        public bool UseChange { get { return _useChange; } }

        [SerializeField]
        private ChangeAICondition[] _changePriority;
        /// <summary>
        /// Array order is the only priority information kept, and the type allows duplicate or
        /// missing conditions.
        /// </summary>
        public ChangeAICondition[] ChangePriority { get { return _changePriority; } }
    }

    // プロパティ
    // -----------------------------------
    // 攻撃設定
    [SerializeField]
    AttackAISetting _attackAISettings;
    /// <summary>
    /// The four groups are private serialized fields with get-only properties, and the nested
    /// classes expose no setters. Code can change values only through the arrays these properties
    /// return by reference.
    /// </summary>
    public AttackAISetting AttackAISettings { get { return _attackAISettings; } }
    
    // 移動設定
    [SerializeField]
    MoveAISetting _moveAISettings;
    public MoveAISetting MoveAISettings { get { return _moveAISettings; } }

    // 超能力設定
    [SerializeField]
    PsychicAISetting _psychicAISettings;
    public PsychicAISetting PsychicAISettings { get { return _psychicAISettings; } }

    // 交代設定
    [SerializeField]
    ChangeAISetting _changeAISettings;
    public ChangeAISetting ChangeAISettings { get { return _changeAISettings; } }
}
