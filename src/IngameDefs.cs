/*
 * Holds shared battle definitions as enums, layout and input constants, direction vectors, a
 * holder for power-up action parameters, and an element matchup check. Several enums carry
 * explicit numbers or alias names, so their integer values act as indices and range bounds. The
 * Direction enum lists its members in the same order as the Vec3Dir and Vec2Dir arrays, so a
 * direction cast to int picks its unit vector. StatusAilments marks each group with Start and End
 * members, so a group can be tested as a half-open range. CheckAttributeCompatibility compares two
 * Defs.Attribute values, not the Element enum, and returns an AttributeCompatibility.
 */
using UnityEngine;

/// <summary>
/// インゲームの定義
/// </summary>
public class IngameDefs
{
	 #region プロトタイプ定義

    /// <summary>
    /// ダメージ分類
    /// </summary>
    public enum DamageKind
    {
        /// <summary>
        /// Normal, Blow and Death take 0, 1 and 2; None is pinned to -1 so it stays outside the
        /// zero-based range and can't match any real kind.
        /// </summary>
        Normal,         // 通常
        Blow,           // 吹き飛び
        Death,          // 死亡
		None	= -1,
    }

    /// <summary>
    /// コリジョン形状
    /// </summary>
    public enum ColliderShape
    {
        /// <summary>
        /// Values run Sphere 0, Capsule 1, Box 2, and default(ColliderShape) is Sphere.
        /// </summary>
        Sphere,         // 球
        Capsule,        // カプセル
        Box,            // ボックス
    }

    /// <summary>
    /// 方向
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// The member order here matches the element order of Vec3Dir and Vec2Dir, so
        /// (int)Direction.UpLeft, which is 4, selects Vec3UpLeft; reordering either side breaks
        /// that lookup.
        /// </summary>
        Up,      	// ↑
        Down,       // ↓
        Left,       // ←
        Right,      // →
        UpLeft,     // ↖
        UpRight,    // ↗
        DownLeft,   // ↙
        DownRight,  // ↘
        /// <summary>
        /// Max is 8, the number of real directions and the length of both direction arrays; None is
        /// -1, which is outside those arrays and can't index them.
        /// </summary>
        Max,
		None	= -1,
    }

    ///<summary>
    /// ゲームの状態
    /// </summary>
    public enum GameState
    {
        /// <summary>
        /// Wrestle and Battle are aliases of Tie, all with value 0, so a switch can't hold separate
        /// case labels for them, and ToString on 0 isn't guaranteed to give any particular one of
        /// the three names.
        /// </summary>
        Tie,
        Win,
        Lose,
        Gain,
        Wrestle = Tie,  // 並走中(格闘の間合い)
        Battle = Tie,
    }

	///<summary>
	/// コース分類
	/// </summary>
	public enum CourseType
	{
		/// <summary>
		/// Normal is 0 and is the default value of a CourseType field.
		/// </summary>
		Normal,
		Loop,
	}

    /// <summary>
    /// 攻撃分類
    /// </summary>
    public enum AttackKind
    {
        /// <summary>
        /// The three kinds take 0 to 2, and None is -1 so it never collides with a real kind.
        /// </summary>
        Wrestle,        // 格闘
        Shooting,       // 射撃
        Psychic,        // 超能力
        None = -1,
    }

    /// <summary>
    /// 攻撃モーション
    /// </summary>
    public enum AttackMotion
    {
        /// <summary>
        /// Every value is written out, so adding a member doesn't shift stored numbers. The numbers
        /// don't line up with IngameMotion: SpinAttack is 1 here but 13 there, so a plain int cast
        /// between the two enums changes the meaning.
        /// </summary>
        None = 0,
        SpinAttack = 1,
        FrontAttack = 2,
        Spirit = 3,
        BroomSurfing = 4,
        HockeyShoot = 5,
        BroomAttack = 6,
        Helicopter = 7,
        DropheelLight = 8,
        DropheelHeavy = 9,
        HipAttack = 10,
        TwistAttack = 11,
        Tornado = 12,
        DoubleBeamSaber = 13,
        Sweeping = 14,
        SetBarrier = 15,
        EngetsuOne = 16,
        EngetsuTwo = 17,
        BrakingShot = 18,
        /// <summary>
        /// No member has the value 19 or 21, so casting either int gives an unnamed AttackMotion
        /// and Enum.IsDefined returns false for it.
        /// </summary>
        ShieldGenerate = 20,
        MagneticAnchorIn = 22,
        MagneticAnchorOut = 23,
        ChargeSlashOne = 24,
        ChargeSlashTwo = 25,
        KarenBearClaw = 26,
        KarenSpinClaw = 27,
        KarenSerpentClaw = 28,
        BlossomsBurst = 29,
        CorneliaSickleOne = 30,
        CorneliaSickleTwo = 31,
        JeetKuneDoOne = 32,
        JeetKuneDoTwo = 33,
        JeetKuneDoThree = 34,
        MarieChainSawOne = 35,
        MarieChainSawTwo = 36,
        MarieChainSawThree = 37,
        RightNormalAttack = 38,
        LeftNormalAttack = 39,
        SpinningKickOne = 40,
        SpinningKickTwo = 41,
        SpinningKickThree = 42,
        TiaBook = 43,
        AiraFishAttack = 44,
        YuniSpecial = 45,
        TakatsukiSpecial = 46,
        ReserveOne = 47,
        ReserveTwo = 48,
        ReserveThree = 49,
        ReserveFour = 50,
        ReserveFive = 51,
        ReserveSix = 52,
        /// <summary>
        /// These four start a separate block at 100, and Rolling and Shield sit alone at 200 and
        /// 300. Ranges of a hundred can be told apart by dividing by 100, e.g. LaunchLaser 102 /
        /// 100 = 1.
        /// </summary>
        BroomBomber = 100,
        Wind = 101,
        LaunchLaser = 102,
        SpinLauncher = 103,
        Rolling = 200,
        Shield = 300,
    }

    /// <summary>
    /// 行動分類
    /// </summary>
    public enum ActionKind
    {
        /// <summary>
        /// The real kinds run Wrestle 0 through FlickDoge 7. ManualDodge (4) and FlickDoge (7) are
        /// separate values, so a check against one of them doesn't match the other.
        /// </summary>
        Wrestle,        // 格闘
        Shooting,       // 射撃
        Dodge,          // 回避
        Damage,         // ダメージ
        ManualDodge,    // フリック回避
		Shield,			// シールド
		Aura,			// オーラ
		FlickDoge,		// フリック回避
		None	= -1,
    }

    /// <summary>
    /// 防御分類
    /// </summary>
    public enum DefenseKind
    {
        /// <summary>
        /// Dodge is explicitly 0, so Barrier and Counter follow as 1 and 2, with None at -1.
        /// </summary>
        Dodge = 0,      // 回避
        Barrier,        // バリア
        Counter,        // カウンター
		None	= -1,
    }

    /// <summary>
    /// 属性
    /// </summary>
    public enum Element
    {
        /// <summary>
        /// Max is 4, the count of elements, usable as an array size. CheckAttributeCompatibility
        /// below compares Defs.Attribute values, not this enum.
        /// </summary>
        Note,           // 無
        Heat,           // 火
        Pulse,          // 水(脈)
        Blow,           // 風
        Max
    }

    /// <summary>
    /// 属性相性
    /// </summary>
    public enum AttributeCompatibility
    {
        /// <summary>
        /// Normal is an alias of Even, so both are 0, which is also
        /// default(AttributeCompatibility); Advantage is 1 and Disadvantage is 2.
        /// </summary>
        Even,           // 互角
        Normal = Even,
        Advantage,      // 有利
        Disadvantage,   // 不利
    }

    /// <summary>
    /// アビリティ種別
    /// </summary>
    public enum AbilityType
    {
        /// <summary>
        /// ReinforceWrestle through ReinforceAll take 0 to 8, the same numbers those names have in
        /// StatusAilments. From ResistHeat on, the numbers differ: ResistHeat is 17 here but 37
        /// there.
        /// </summary>
        ReinforceWrestle = 0,
        ReinforceShooting,
        ReinforceDefense,
        ReinforceMovingSpeed,
        ReinforceDodge,
        ReinforceBarrier,
        ReinforceCounter,
        ReinforceAbility,
        ReinforceAll,
        HealHPFixValue,
        HealHPRate,
        HealHPCount,
        ReduceDamage,
        ReduceWrestleCoolTime,
        ReduceShootingCoolTime,
        ReduceDefenseCoolTime,
        Critical,
        ResistHeat,
        ResistPulse,
        ResistBlow,
    }

    /// <summary>
    /// 状態異常
    /// </summary>
    public enum StatusAilments
    {
        /// <summary>
        /// Each group is half-open, from its Start up to but not including its End. Reinforce
        /// covers 0 to 12, so a value s is a reinforce effect when s &gt;= ReinforceStart
        /// &amp;&amp; s &lt; ReinforceEnd.
        /// </summary>
        ReinforceStart = 0,
        ReinforceWrestle = ReinforceStart,
        ReinforceShooting,
        ReinforceDefense,
        ReinforceMovingSpeed,
        ReinforceDodge,
        ReinforceBarrier,
        ReinforceCounter,
        ReinforceAbility,
        ReinforceAll,
        ReinforceReserve0,
        ReinforceReserve1,
        ReinforceReserve2,
        ReinforceReserve3,
        ReinforceEnd,
        /// <summary>
        /// WeakenStart equals ReinforceEnd, 13, so the groups touch without a gap. Weaken members
        /// keep the Reinforce order, so WeakenDodge - WeakenStart equals ReinforceDodge -
        /// ReinforceStart, both 4.
        /// </summary>
        WeakenStart = ReinforceEnd,
        WeakenWrestle = WeakenStart,
        WeakenShooting,
        WeakenDefense,
        WeakenMovingSpeed,
        WeakenDodge,
        WeakenBarrier,
        WeakenCounter,
        WeakenAbility,
        WeakenAll,
        WeakenReserve0,
        WeakenReserve1,
        WeakenReserve2,
        WeakenReserve3,
        WeakenEnd,
        /// <summary>
        /// Forbid runs from 26 to 35, and ForbidEnd is 36. The Forbid block starts its reserve
        /// names at ForbidReserve1.
        /// </summary>
        ForbidStart = WeakenEnd,
        ForbidAttack = ForbidStart,
        ForbidMemberChange,
        ForbidAbility,
        ForbidDodge,
        ForbidBarrier,
        ForbidCounter,
        ForbidMove,
        ForbidReserve1,
        ForbidReserve2,
        ForbidReserve3,
        ForbidEnd,
        /// <summary>
        /// Invincible shares the value 36 with ForbidEnd. It is outside the Forbid range and
        /// belongs to no group.
        /// </summary>
        Invincible = ForbidEnd,
        /// <summary>
        /// ResistStart is 37, one past Invincible, and the Resist range ends before ResistEnd 44.
        /// </summary>
        ResistStart,
        ResistHeat = ResistStart,
        ResistPulse,
        ResistBlow,
        ResistReserve0,
        ResistReserve1,
        ResistReserve2,
        ResistReserve3,
        ResistEnd,
        /// <summary>
        /// The cool-time group runs 44 to 50 with Shooting before Wrestle. AbilityType and
        /// PsychicType put Wrestle first, so an offset taken from one of those enums lands on the
        /// other skill here.
        /// </summary>
        ReduceCoolTimeStart = ResistEnd,
        ReduceShootingCoolTime = ReduceCoolTimeStart,
        ReduceWrestleCoolTime,
        ReduceDefenseCoolTime,
        ReduceCoolTimeReserve0,
        ReduceCoolTimeReserve1,
        ReduceCoolTimeReserve2,
        ReduceCoolTimeReserve3,
        ReduceCoolTimeEnd,
        /// <summary>
        /// Regenerate reuses ReduceCoolTimeEnd, 51, and stands outside any range. CancelBaffStart
        /// follows at 52.
        /// </summary>
        Regenerate = ReduceCoolTimeEnd,
        /// <summary>
        /// The cancel group holds 52 and 53, and CancelBaffEnd is 54.
        /// </summary>
        CancelBaffStart,
        CancelEnemyBaff = CancelBaffStart,
        CancelPlayerDebaff,
        CancelBaffEnd,
        /// <summary>
        /// Shiled is set to CancelBaffEnd + 1, which is 55, so 54 carries only the CancelBaffEnd
        /// name. ForceMove follows as 56.
        /// </summary>
        Shiled = CancelBaffEnd + 1,     //シールド展開
        ForceMove,      // <強制移動>
        /// <summary>
        /// Max is 57, one past ForceMove, and can size a table indexed by any ailment value.
        /// </summary>
        Max
    }

    /// <summary>
    /// 超能力対象
    /// </summary>
    public enum PsychicTarget
    {
        /// <summary>
        /// Self is an alias of MySelf, so both are 0; MyTeam, Enemy and EnemyTeam follow as 1 to 3.
        /// </summary>
        MySelf,       // 自分
        Self = MySelf,
        MyTeam,       // 自分以外の味方
        Enemy,        // 敵単体
        EnemyTeam,    // 敵チーム
    }

    /// <summary>
    /// 超能力種別
    /// </summary>
    public enum PsychicType
    {
        /// <summary>
        /// Values run without gaps or range markers. DamageHP to HealHPCount take 0 to 3, Reinforce
        /// 4 to 12, Weaken 13 to 21, Forbid 22 to 27, Resist 28 to 30, cool-time 31 to 33, then
        /// Invincible 34, CancelDebuff 35 and CancelBuff 36. Group tests therefore need explicit
        /// bounds.
        /// </summary>
        DamageHP = 0,         // <攻撃力>
        HealHP,               // <HP回復>
        HealHPRate,           // <HP割合回復>
        HealHPCount,          // <HP回復数値>

        /// <summary>
        /// Offsets within the Reinforce, Weaken, Forbid and Resist blocks match StatusAilments. For
        /// example, ReinforceDodge - ReinforceWrestle is 8 - 4 = 4, the same as
        /// StatusAilments.ReinforceDodge - ReinforceStart.
        /// </summary>
        ReinforceWrestle,       // 格闘強化
        ReinforceShooting,      // 射撃強化
        ReinforceDefense,       // 防御強化
        ReinforceMovingSpeed,   // 移動力強化
        ReinforceDodge,         // 回避強化
        ReinforceBarrier,       // バリア強化
        ReinforceCounter,       // カウンター強化
        ReinforceAbility,       // 超能力強化
        ReinforceAll,           // 気合

        WeakenWrestle,          // 格闘弱体化
        WeakenShooting,         // 射撃弱体化
        WeakenDefense,          // 防御弱体化
        WeakenMovingSpeed,      // 移動力弱体化
        WeakenDodge,            // 回避弱体化
        WeakenBarrier,          // バリア弱体化
        WeakenCounter,          // カウンター弱体化
        WeakenAbility,          // 超能力弱体化
        WeakenAll,              // グロッキー

        ForbidAttack,       // 通常行動封印
        ForbidChange,       // 交代封印
        ForbidAbility,      // 超能力封印
        ForbidDodge,        // 回避封印
        ForbidBarrier,      // バリア封印
        ForbidCounter,      // カウンター封印

        ResistHeat,             // <烈火耐性>
        ResistPulse,            // <水脈耐性>
        ResistBlow,             // <疾風耐性>

        ReduceWrestleCoolTime,          // 格闘ゲージCTダウン
        ReduceShootingCoolTime,         // 射撃ゲージCTダウン
        ReduceDefenseCoolTime,          // 防御ゲージCTダウン
        Invincible,             // <無敵>
        CancelDebuff,           // デバフ解除
        CancelBuff,             // バフ解除
    }

    /// <summary>
    /// 超能力方向
    /// </summary>
    public enum PsychicDirectionType
    {
        /// <summary>
        /// Attack is 0, and Heal, Buff and Debuff follow as 1 to 3.
        /// </summary>
        Attack,     // 攻撃系
        Heal,       // 回復系
        Buff,       // バフ系
        Debuff,     // デバフ系
    }

    /// <summary>
    /// Shiled形状
    /// </summary>
	public enum ShieldTypes
	{
		/// <summary>
		/// None is an alias of Width, so both are 0, and a default ShieldTypes value reads as
		/// Width.
		/// </summary>
		Width = 0,
		None = Width,
		Height,		
		Full,
	}

	/// <summary>
	/// エフェクト種類
	/// </summary>
	public enum IngameEffectNo : int
    {
		/// <summary>
		/// None is -1 and real effects count up from Ef_Recovery at 0 with no gaps, so
		/// Ef_Bullet_Fannel is 118. That is why each reserved name's number suffix equals its own
		/// value.
		/// </summary>
		None = -1,
        Ef_Recovery = 0,				// 回復
		Ef_RecoveryUI,					// 回復UI
		Ef_Hit,							// ヒット
		Ef_PsychicHit,					// 超能力ヒット
		Ef_Shift,						// 入れ替え
		Ef_Death,						// 死亡
		Ef_Ability,						// 超能力
		Ef_Reinforce,					// 強化
		Ef_Weaken,						// 弱体化
		Ef_Forbid,						// 封印
		Ef_Movement,					// 移動
		Ef_BulletNormal,				// 通常弾
		Ef_BulletRapid,					// 拡散弾
		Ef_BulletExplode,				// 爆発弾
		Ef_Explosion,					// 爆発
		Ef_DefenseShield,				// 防御膜(予備)
		Ef_Invincible,					// 無敵
		Ef_SpinAttack,					// 回転突き上げ攻撃
		Ef_RollingAttack,				// 左右回転攻撃
		Ef_Contact,						// 被弾（接触）
		Ef_Broom1P,						// ほうき１Ｐ
		Ef_Broom2P,						// ほうき２Ｐ
		Ef_Boost,						// ブースト
        Ef_Bullet_Small,                // 小弾
        Ef_LaserWhip,                   // 鞭
        Ef_AlisiaLaser,                 // アリシア攻撃用レーザー
        Ef_HipPunpkin,                  // ヒップパンプキン
        Ef_Exprosion_Punpkin,           // ヒップパンプキン爆発
        Ef_Tornade,                     // トルネード
        Ef_Bullet_Big_Heat,             // 大弾
        Ef_Explosion_Heat,              // 爆発（烈火）
        Ef_Bullet_Punpkin,              // かぼちゃ弾
        Ef_Bullet_Flower,               // 花弾
        Ef_Bullet_Star,                 // 星弾
        Ef_Bullet_Heart,                // ハート弾
        Ef_BroomAttack,                 // ほうき攻撃
        Ef_ShockWave,                   // 衝撃波
        Ef_HipAttack,                   // ヒップアタック
        Ef_Risingwheel1,                 // 旋風輪１
        Ef_Risingwheel2,                 // 旋風輪２
        Ef_GyroSlash,                   // ジャイロスラッシュ
        Ef_HurricaneTwist,              // ハリケーンツイスト
        Ef_Laser_Blue,                  // 青レーザー弾
        Ef_Laser_Red,                   // 赤レーザー弾
        Ef_PunpkinSmash,                // パプキンスマッシュ
        Ef_Psychic_Heal,                // 超能力・回復
        Ef_Psychic_Buff,                // 超能力・強化
        Ef_Psychic_Debuff,              // 超能力・弱体化
        Ef_DoubleBeamSaber,             // ツインビームサーベル
        Ef_Sweeping,                    // スウィーピング
        Ef_ChoJiryokuH_Nonuse,          // 超能力烈火・未使用書き込み用
        Ef_SideShieldRed,               // 側方展開型シールド(赤)
        Ef_SideShieldBlue,              // 側方展開型シールド(青)
        Ef_SideShieldGreen,             // 側方展開型シールド(緑)
        Ef_FrontShieldRed,              // 縦幅展開型シールド(赤)
        Ef_FrontShieldBlue,             // 縦幅展開型シールド(青)
        Ef_FrontShieldGreen,            // 縦幅展開型シールド(緑)
        Ef_ShieldRed,                   // 全面展開型シールド(赤)
        Ef_ShieldBlue,                  // 全面展開型シールド(青)
        Ef_ShieldGreen,                 // 全面展開型シールド(緑)
        Ef_Bullet_MagneticAnchor,       // マグネティックアンカー飛び弾
        Ef_Hit_MagneticAnchor,          // マグネティックアンカー着弾
        Ef_MagneticAnchor,              // マグネティックアンカー
        Ef_Flamespin,                   // フレームスピン
        Ef_ExplosionH_S,                // 爆発（烈火）小
        Ef_ExplosionP_S,                // 爆発（水脈）小
        Ef_ExplosionB_S,                // 爆発（疾風）小
        Ef_WresleLaser_S,               // 格闘レーザー
        Ef_FlameThrower_NoUse,          // 火炎放射器に使っていた烈火エフェクト
        Ef_TecEvolution,                // わざ進化
        Ef_Kira_Spin_one,               // キラ用回避スピン（右回り）
        Ef_Kira_Spin_two,               // キラ用回避スピン（左回り）
        Ef_Kira_Spin_three,             // キラ用回避スピン（右回り弾）
        Ef_Kira_Spin_four,              // キラ用回避スピン（左回り弾）
        Ef_Spear,                       // 槍
        Ef_Start_PulseLaser,            // PulseLaser 発射前
        Ef_Bullet_PulseLaser,           // PulseLaser 発射後
        Ef_EngetsuOne,                  // 円月脚１
        Ef_EngetsuTwo,                  // 円月脚２
        Ef_EngetsuThree,                // 円月脚３
        Ef_EngetsuFour,                 // 円月脚４
        Ef_Spear_Two,                   // 槍2
        Ef_BlowShot,                    // ブローショット(プレイヤー)
        Ef_Spear_Small,                 // 槍(小)
        Ef_Bubble,                      // 泡
        Ef_BubbleHit,                   // 泡ヒット
        Ef_CrescentSpin,                // クレッセントスピン
        Ef_PlazmaSpin,                  // プラズマスピン
        Ef_HurricaneSpin,               // ハリケーンスピン
        Ef_GundooomLaser,               // ガンドゥームレーザー
        Ef_ChoJiryokuH_S,               // 超能力烈火弾
        Ef_ChoJiryokuH_M,               // 超能力烈火弾
        Ef_ChoJiryokuH_L,               // 超能力烈火弾
        Ef_SunsetWheelOne,              // サンセットホイール １撃
        Ef_SunsetWheelTwo,              // サンセットホイール ２撃
        Ef_SunsetWheelThree,            // サンセットホイール ３撃
        Ef_SunsetWheelFour,             // サンセットホイール ４撃
        Ef_ChargeSlashOne,              // チャージスラッシュ 溜め時間
        Ef_ChargeSlashTwo,              // チャージスラッシュ 溜め後
        Ef_BurstInfernoOne,             // バーストインフェルノ 1発目
        Ef_BurstInfernoTwo,             // バーストインフェルノ 2発目
        Ef_BurstInfernoThree,           // バーストインフェルノ 3発目
        Ef_BurstInfernoFour,            // バーストインフェルノ 4発目
        Ef_blastshootTwo,               // ブラストシュート ２撃目
        Ef_blastshootThree,             // ブラストシュート ３撃目
        Ef_blastshoot_2nd,              // ブラストシュート 砲台移動用
        Ef_blastshoot_Bullet,           // ブラストシュート 弾
        Ef_Tutorialmarker_Spin,              //  チュートリアルマーカー　スピン入力
        Ef_Tutorialmarker_Engetsu,        //   チュートリアルマーカー　エンゲツ入力
        Ef_Tutorialmarker_AirEdge,        //   チュートリアルマーカー　エアーエッジ入力
        Ef_Tutorialmarker_EngetsuTwo,    //    チュートリアルマーカー　エンゲツ連続入力
        Ef_Tutorialmarker_EneSpin,        //   チュートリアルマーカー　敵スピン入力
        Ef_Tutorialmarker_EneHockey,        // チュートリアルマーカー　敵シュート入力
        Ef_Tutorialmarker_Inferno,          //  チュートリアルマーカー　インフェルノ入力
        Ef_Tutorialmarker_Hockey,           //  チュートリアルマーカー　シュート入力
        Ef_MaryDagger,                      //ダガーメイン
        Ef_ef_ig_PulseLaser_3,              //ヒップのレーザー
        Ef_Laser_chargetime,                //レーザーの溜め時間中のエフェクト
        Ef_Bullet_Fannel,                 // <ファンネル>
        /// <summary>
        /// This is value 119, and the reserved run continues one per line up to Ef_Reserved_300 at
        /// 300.
        /// </summary>
        Ef_Reserved_119,
        Ef_Reserved_120,
        Ef_Reserved_121,
        Ef_Reserved_122,
        Ef_Reserved_123,
        Ef_Reserved_124,
        Ef_Reserved_125,
        Ef_Reserved_126,
        Ef_Reserved_127,
        Ef_Reserved_128,
        Ef_Reserved_129,
        Ef_Reserved_130,
        Ef_Reserved_131,
        Ef_Reserved_132,
        Ef_Reserved_133,
        Ef_Reserved_134,
        Ef_Reserved_135,
        Ef_Reserved_136,
        Ef_Reserved_137,
        Ef_Reserved_138,
        Ef_Reserved_139,
        Ef_Reserved_140,
        Ef_Reserved_141,
        Ef_Reserved_142,
        Ef_Reserved_143,
        Ef_Reserved_144,
        Ef_Reserved_145,
        Ef_Reserved_146,
        Ef_Reserved_147,
        Ef_Reserved_148,
        Ef_Reserved_149,
        Ef_Reserved_150,
        Ef_Reserved_151,
        Ef_Reserved_152,
        Ef_Reserved_153,
        Ef_Reserved_154,
        Ef_Reserved_155,
        Ef_Reserved_156,
        Ef_Reserved_157,
        Ef_Reserved_158,
        Ef_Reserved_159,
        Ef_Reserved_160,
        Ef_Reserved_161,
        Ef_Reserved_162,
        Ef_Reserved_163,
        Ef_Reserved_164,
        Ef_Reserved_165,
        Ef_Reserved_166,
        Ef_Reserved_167,
        Ef_Reserved_168,
        Ef_Reserved_169,
        Ef_Reserved_170,
        Ef_Reserved_171,
        Ef_Reserved_172,
        Ef_Reserved_173,
        Ef_Reserved_174,
        Ef_Reserved_175,
        Ef_Reserved_176,
        Ef_Reserved_177,
        Ef_Reserved_178,
        Ef_Reserved_179,
        Ef_Reserved_180,
        Ef_Reserved_181,
        Ef_Reserved_182,
        Ef_Reserved_183,
        Ef_Reserved_184,
        Ef_Reserved_185,
        Ef_Reserved_186,
        Ef_Reserved_187,
        Ef_Reserved_188,
        Ef_Reserved_189,
        Ef_Reserved_190,
        Ef_Reserved_191,
        Ef_Reserved_192,
        Ef_Reserved_193,
        Ef_Reserved_194,
        Ef_Reserved_195,
        Ef_Reserved_196,
        Ef_Reserved_197,
        Ef_Reserved_198,
        Ef_Reserved_199,
        Ef_Reserved_200,
        Ef_Reserved_201,
        Ef_Reserved_202,
        Ef_Reserved_203,
        Ef_Reserved_204,
        Ef_Reserved_205,
        Ef_Reserved_206,
        Ef_Reserved_207,
        Ef_Reserved_208,
        Ef_Reserved_209,
        Ef_Reserved_210,
        Ef_Reserved_211,
        Ef_Reserved_212,
        Ef_Reserved_213,
        Ef_Reserved_214,
        Ef_Reserved_215,
        Ef_Reserved_216,
        Ef_Reserved_217,
        Ef_Reserved_218,
        Ef_Reserved_219,
        Ef_Reserved_220,
        Ef_Reserved_221,
        Ef_Reserved_222,
        Ef_Reserved_223,
        Ef_Reserved_224,
        Ef_Reserved_225,
        Ef_Reserved_226,
        Ef_Reserved_227,
        Ef_Reserved_228,
        Ef_Reserved_229,
        Ef_Reserved_230,
        Ef_Reserved_231,
        Ef_Reserved_232,
        Ef_Reserved_233,
        Ef_Reserved_234,
        Ef_Reserved_235,
        Ef_Reserved_236,
        Ef_Reserved_237,
        Ef_Reserved_238,
        Ef_Reserved_239,
        Ef_Reserved_240,
        Ef_Reserved_241,
        Ef_Reserved_242,
        Ef_Reserved_243,
        Ef_Reserved_244,
        Ef_Reserved_245,
        Ef_Reserved_246,
        Ef_Reserved_247,
        Ef_Reserved_248,
        Ef_Reserved_249,
        Ef_Reserved_250,
        Ef_Reserved_251,
        Ef_Reserved_252,
        Ef_Reserved_253,
        Ef_Reserved_254,
        Ef_Reserved_255,
        Ef_Reserved_256,
        Ef_Reserved_257,
        Ef_Reserved_258,
        Ef_Reserved_259,
        Ef_Reserved_260,
        Ef_Reserved_261,
        Ef_Reserved_262,
        Ef_Reserved_263,
        Ef_Reserved_264,
        Ef_Reserved_265,
        Ef_Reserved_266,
        Ef_Reserved_267,
        Ef_Reserved_268,
        Ef_Reserved_269,
        Ef_Reserved_270,
        Ef_Reserved_271,
        Ef_Reserved_272,
        Ef_Reserved_273,
        Ef_Reserved_274,
        Ef_Reserved_275,
        Ef_Reserved_276,
        Ef_Reserved_277,
        Ef_Reserved_278,
        Ef_Reserved_279,
        Ef_Reserved_280,
        Ef_Reserved_281,
        Ef_Reserved_282,
        Ef_Reserved_283,
        Ef_Reserved_284,
        Ef_Reserved_285,
        Ef_Reserved_286,
        Ef_Reserved_287,
        Ef_Reserved_288,
        Ef_Reserved_289,
        Ef_Reserved_290,
        Ef_Reserved_291,
        Ef_Reserved_292,
        Ef_Reserved_293,
        Ef_Reserved_294,
        Ef_Reserved_295,
        Ef_Reserved_296,
        Ef_Reserved_297,
        Ef_Reserved_298,
        Ef_Reserved_299,
        Ef_Reserved_300,

        /// <summary>
        /// Max is 301 and Num is an alias for it, so an array of Num entries has one slot for every
        /// effect from 0 to 300; None at -1 needs a separate check before indexing.
        /// </summary>
        Max,
        Num = Max
    }
	/// <summary>
	/// エフェクト生成先別
	/// </summary>
	public enum IngameEffectUse : int
	{
		/// <summary>
		/// Max is 3, the count of creation targets, usable as an array size.
		/// </summary>
		Normal,		// 通常
		UI,			// UI
		Overlay,	// 手前に上書き
		Max
	}

	/// <summary>
    /// アニメーションシーン
    /// </summary>
    public enum IngameMotion
    {
        // ========================================
        //   コスチューム統一項目(必ず同じIndexに設定)
        // ========================================
        Run = 0,                // 移動
        /// <summary>
        /// Values are implicit, so the shared block runs from Run 0 to Defeat 12. Inserting a name
        /// anywhere before the end shifts every later motion's index.
        /// </summary>
        Damage,                 // 被ダメージ
        Blow,                   // 吹き飛び
        Death,                  // 死亡
        Rolling,                // ローリング
        LeftRolling,            // 左ローリング
        RightRolling,           // 右ローリング
        Psychic,                // 超能力

        /// <summary>
        /// The four victory poses take 8 to 11 and Defeat is 12.
        /// </summary>
        CoolVictory,            // 勝負服 かっこいい
        CuteVictory,            // 勝負服 かわいい
        ExuberantVictory,       // 勝負服 元気
        SexyVictory,            // 勝負服 色っぽい
        Defeat,                 // 敗北

        // ========================================
        //   コスチューム個別項目
        // ========================================
        SpinAttack,         // スピン攻撃
        /// <summary>
        /// The per-costume block starts right after Defeat, so SpinAttack is 13 and FrontAttack is
        /// 14. These differ from AttackMotion's 1 and 2.
        /// </summary>
        FrontAttack,        // 前進突撃
        Spirit,             // 気合
        BroomSurfing,       // ほうきサーフィン
        HockeyShoot,        // ホッケーシュート
        BroomAttack,        // ほうき攻撃
        Helicopter,         // ヘリコプター
        DropheelLight,      // ドロップキック弱
        DropheelHeavy,      // ドロップキック強
        HipAttack,          // ヒップアタック
        TwistAttack,        // ツイスト攻撃
        Tornado,            // トルネード
        DoubleBeamSaber,    // ダブルビームサーベル
        Sweeping,           // スウィーピング
        SetBarrier,         // 障壁展開
        EngetsuOne,         // 円月脚一段目
        EngetsuTwo,         // 円月脚二段目
        BrakingShot,        // 制動射
        MagneticAnchorIn,    // 引きマグネティックアンカー
        MagneticAnchorOut,    // 押しマグネティックアンカー
        ShieldGenerate,    // シールド展開
        ChargeSlashOne,        // チャージスラッシュ 溜め
        ChargeSlashTwo,        // チャージスラッシュ 発射

        /// <summary>
        /// BroomBomber is 36 here, the next number after ChargeSlashTwo 35, while AttackMotion
        /// gives it 100.
        /// </summary>
        BroomBomber,        // ほうきボンバー
        Wind,               // ウインド
        LaunchLaser,        // ランナ・ラ・ランナ
        SpinLauncher,       // スピンランチャー

        Shield,             // シールド展開

        // カレン用
        KarenBearClaw,      // ベアークロー
        /// <summary>
        /// KarenBearClaw is 41, so KarenSpinClaw is 42 and BlossomsBurst is 44.
        /// </summary>
        KarenSpinClaw,      // スピンクロー
        KarenSerpentClaw,   // サーペントクロー
        BlossomsBurst,      // ブロッサムズバースト

        // コーネリア用
        CorneliaSickleOne,  // 払円脚一段目
        CorneliaSickleTwo,  // 払円脚二段目

        // メグ用
        JeetKuneDoOne,      // ジ
        JeetKuneDoTwo,      // ク
        JeetKuneDoThree,    // ド

        // マリー用
        MarieChainSawOne,   // ↓
        MarieChainSawTwo,   // ⇒
        MarieChainSawThree, // 大回転

        // 舞用
        RightNormalAttack,      // 右手攻撃
        LeftNormalAttack,       // 左手攻撃

        /// <summary>
        /// The per-character blocks continue without gaps, so SpinningKickOne is 55 and
        /// SpinningKickThree is 57, followed by TiaBook at 58.
        /// </summary>
        SpinningKickOne,  // スピニングキック1
        SpinningKickTwo,  // スピニングキック2
        SpinningKickThree,// スピニングキック3


        // ティア用
        TiaBook,            // さいごのよんじゅうななページ

        // アイラ用
        AiraFishAttack,     // フィッシュ攻撃

        // ユニ専用
        YuniSpecial,     // リボルバー発射

        // タカツキ専用
        TakatsukiSpecial,     // 腕のブースターを起動


        // 追加予約
        ReserveOne,
        /// <summary>
        /// The six reserve slots take 62 to 67, so ReserveTwo is 63.
        /// </summary>
        ReserveTwo,
        ReserveThree,
        ReserveFour,
        ReserveFive,
        ReserveSix,
    }

    /// <summary>
    /// SE番号
    /// </summary>
    public enum IngameVoiceNo : int
    {
        /// <summary>
        /// Numbering starts at 27, so each name's suffix equals its value through Voice045 at 45.
        /// Max is 46 and Start aliases 27, so there are 46 - 27 = 19 voices and a zero-based table
        /// index is value - Start.
        /// </summary>
        Voice027 = 27,
        Voice028,
        Voice029,
        Voice030,
        Voice031,
        Voice032,
        Voice033,
        Voice034,
        Voice035,
        Voice036,
        Voice037,
        Voice038,
        Voice039,
        Voice040,
        Voice041,
        Voice042,
        Voice043,
        Voice044,
        Voice045,
        Max,
        Start = Voice027,
    }

    /// <summary>
    /// バトルカメラ揺れタイプ
    /// </summary>
    public enum CameraShakeType
    {
        /// <summary>
        /// None is explicitly 0, so a default CameraShakeType means no shake. The sizes then rise
        /// from SS 1 to L 4.
        /// </summary>
        None = 0,   //揺れなし
        SS,         // SSサイズ
        S,          // Sサイズ
        M,          // Mサイズ
        L,          // Lサイズ
    }

    /// <summary>
    /// 顔アニメ名
    /// </summary>
    public enum FacialAnim
    {
        /// <summary>
        /// Normal is 0 and is the default face.
        /// </summary>
        Normal,
        Damage,
        Defeat,
        Victory,
    }

	/// <summary>
	/// オブジェクト
	/// </summary>
	public enum StageObjectKind : int
	{
		/// <summary>
		/// Values run Boost1 0 through Barrier 8 with no gaps.
		/// </summary>
		Boost1 = 0,
		Boost2,
		Score1,
		Score2,
		Score3,
		Heal1,
		Heal2,
        Attract,        // 引寄せ
        Barrier,        // バリア
	}

    /// <summary>
    /// チュートリアル行動フラグ
    /// </summary>
    public enum TutorialActionFlag
    {
        /// <summary>
        /// ForbidAll through ForbidShooting take 0 to 8. ForceBlow is pinned to 10, which leaves 9
        /// unnamed, and ForceCloseEnemy and PsychicPowerMax follow as 11 and 12.
        /// </summary>
        ForbidAll = 0,
        ForbidMove,
        ForbidPsychic,
        ForbidDodge,
        ForbidChange,
        ForbidGain,
        ForbidAttack,
        ForbidAttackTimer_08,
        ForbidShooting,
        ForceBlow = 10,
        ForceCloseEnemy,
        PsychicPowerMax,
    }

    /// <summary>
    /// チュートリアル進行トリガー
    /// </summary>
    public enum TutorialProgressTrig
    {
        /// <summary>
        /// Tap is 0, ChangeMember is 1 and UsePsychic is 2.
        /// </summary>
        Tap,
        ChangeMember,
        UsePsychic,
    }

    /// <summary>
    /// チュートリアル開始トリガー
    /// </summary>
    public enum TutorialStartTrig
    {
        /// <summary>
        /// TimeCheck is an alias of Time, both 0, and End is 6, one past AppearEnemy.
        /// </summary>
        Time,
        TimeCheck = Time,
        DamagePlayer,
        DamageEnemy,
        FrontRearView,
        DestroyEnemy,
        AppearEnemy,
        End,
    }

    /// <summary>
    /// チュートリアルUI
    /// </summary>
    public enum TutorialUISet
    {
        /// <summary>
        /// None is 0, so a default TutorialUISet shows nothing named.
        /// </summary>
        None,
        Timer,
        MyDoll,
        MyDollHP,
        MyDollAtr,
        MyDollTap,
        EnemyDollHP,
        EnemyDollLeft,
        EnemyDollAtr,
        EnemyAndNextDollAtr,
        NextDollTap,
        Swipe1,
        Swipe2,
        ImageMod1,
        ImageMod2,
        ImageAtr,
        CoolTime,
        AutoPlay,
    }

    #endregion


    public const int ScreenResolution = 1280;

	/// <summary>
	/// MaxTeam is 2, the same as Team.Length, since Team lists Player 0 and CPU 1 before Length.
	/// </summary>
	public const int MaxTeam = 2;
	/// <summary>
	/// Each team has three member slots, indexed 0 to 2.
	/// </summary>
	public const int MaxTeamMember = 3;

	/// <summary>チーム番号</summary>
	public enum Team { Player = 0, CPU = 1, Length }
	/// <summary>チュートリアルで指すメンバー番号</summary>
	public enum MemberNoTbl { Player = 0, CPU = 1 }

    /// <summary>
    /// 横のルート範囲
    /// </summary>
    public const int RouteLineX = 3;

	/// <summary>
	/// 縦のルート範囲
	/// </summary>
	public const int RouteLineY = 2;
	public const float RouteWidth = 2.0f;
	public const float RouteHeight = 2.0f;
	/// <summary>
	/// The move area spans X from -1.63 to 1.38, a width of 3.01, and Y from -0.31 to 1.2, a height
	/// of 1.51; it is not centered on zero on either axis.
	/// </summary>
	public const float MoveAreaMinX = -1.63f;
	public const float MoveAreaMaxX = 1.38f;
	public const float MoveAreaMinY = -0.31f;
	public const float MoveAreaMaxY = 1.2f;


	/// <summary>
	/// Wrestle and shooting each allow up to three mods.
	/// </summary>
	public const int MaxWrestleModNum = 3;
	public const int MaxShootingModNum = 3;
	public const float MaxPlayerMoveSpeed = 5.1f;	//プレイヤー移動最大速度

	/// <summary>
	/// With a value of 1, the average covers a single frame, so it equals that frame's input.
	/// </summary>
	public const int PlayerInputAvarageFrame	= 1;		// 入力平均値を取るフレーム

    /// <summary>
    /// ShortTapTime is in seconds. TapThresholdInch is in inches, so a pointer distance in pixels
    /// has to be turned into inches before comparing; at 320 dots per inch, 0.1 inch is 32 pixels.
    /// </summary>
    public const float ShortTapTime = 0.2f;  // Tapの時間
    public const float TapThresholdInch = 0.1f;  // TapとDrag(Flick)の境界(移動した距離)

    /// <summary>
    /// Sixteen parts per half turn gives 32 sectors on a full circle, each 360 / 32 = 11.25 degrees
    /// wide.
    /// </summary>
    public const float FlickDirDivideNum = 16.0f;  // フリック方向決定の分割数(全方位だとFlickDirDivideNum * 2)

    #region 特殊構造体
    // 強化超能力時に使用するクラス
    public class PlayerModSetting
    {
        /// <summary>
        /// The public setter lets BaseParam be replaced after construction. Each typed view below
        /// re-casts on every read, so it follows the current value.
        /// </summary>
        public SO_ActionParamBase BaseParam { set; get; }

        /// <summary>
        /// Each accessor uses the as operator, so it returns null when BaseParam is null or is not
        /// an instance of that type; callers must check for null.
        /// </summary>
        public SO_ActionParamWrestle WrestleParam { get { return BaseParam as SO_ActionParamWrestle; } }
        public SO_ActionParamShooting ShootingParam { get { return BaseParam as SO_ActionParamShooting; } }
        public SO_ActionParamDamage DamageParam { get { return BaseParam as SO_ActionParamDamage; } }
        public SO_DefenseParam DefenseParam { get { return BaseParam as SO_DefenseParam; } }
        /// <summary>
        /// Public mutable level, first set by the constructor from its lv argument.
        /// </summary>
        public int currentLv;

        public PlayerModSetting(SO_ActionParamBase param, int lv)
        {
            // Stores the value returned by param.DeepCopy(), not the param reference itself.
            this.BaseParam = param.DeepCopy();
            this.currentLv = lv;
        }
    }
    #endregion

    /// <summary>
    /// Diagonals use 0.7071067, about 1/√2, so each vector has a length of about 1. The field order
    /// below matches Direction.
    /// </summary>
    public static readonly Vector3 Vec3Up = new Vector3(0.0f, 1.0f, 0.0f);
    public static readonly Vector3 Vec3Down = new Vector3(0.0f, -1.0f, 0.0f);
    public static readonly Vector3 Vec3Left = new Vector3(-1.0f, 0.0f, 0.0f);
    public static readonly Vector3 Vec3Right = new Vector3(1.0f, 0.0f, 0.0f);
    public static readonly Vector3 Vec3UpLeft = new Vector3(-0.7071067f, 0.7071067f, 0.0f);
    public static readonly Vector3 Vec3UpRight = new Vector3(0.7071067f, 0.7071067f, 0.0f);
    public static readonly Vector3 Vec3DownLeft = new Vector3(-0.7071067f, -0.7071067f, 0.0f);
    public static readonly Vector3 Vec3DownRight = new Vector3(0.7071067f, -0.7071067f, 0.0f);

    /// <summary>
    /// These are declared as Vector3 but built from Vector2, so the implicit conversion sets z to 0
    /// and each one equals the matching Vec3 field.
    /// </summary>
    public static readonly Vector3 Vec2Up = new Vector2(0.0f, 1.0f);
    public static readonly Vector3 Vec2Down = new Vector2(0.0f, -1.0f);
    public static readonly Vector3 Vec2Left = new Vector2(-1.0f, 0.0f);
    public static readonly Vector3 Vec2Right = new Vector2(1.0f, 0.0f);
    public static readonly Vector3 Vec2UpLeft = new Vector2(-0.7071067f, 0.7071067f);
    public static readonly Vector3 Vec2UpRight = new Vector2(0.7071067f, 0.7071067f);
    public static readonly Vector3 Vec2DownLeft = new Vector2(-0.7071067f, -0.7071067f);
    public static readonly Vector3 Vec2DownRight = new Vector2(0.7071067f, -0.7071067f);

    /// <summary>
    /// Index with (int)Direction; the length is 8, equal to Direction.Max. The readonly modifier
    /// fixes only the array reference, so assigning an element changes it for every reader.
    /// </summary>
    public static readonly Vector3[] Vec3Dir = new Vector3[]
    {
       Vec3Up, Vec3Down, Vec3Left, Vec3Right, Vec3UpLeft, Vec3UpRight, Vec3DownLeft, Vec3DownRight 
    };

    /// <summary>
    /// Filled from the Vec3 fields through the implicit Vector3-to-Vector2 conversion, which drops
    /// z; the order and length match Vec3Dir.
    /// </summary>
    public static readonly Vector2[] Vec2Dir = new Vector2[]
    {
       Vec3Up, Vec3Down, Vec3Left, Vec3Right, Vec3UpLeft, Vec3UpRight, Vec3DownLeft, Vec3DownRight 
    };

	//エレメントの互角・有利・不利を判定する
	public static AttributeCompatibility CheckAttributeCompatibility( Defs.Attribute atrA, Defs.Attribute atrB )
	{
		//烈火＞風	風＞水脈	水脈＞烈火
		switch ( atrA ) 
		{
		// The result is from atrA's side. (Heat, Blow) gives Advantage and (Blow, Heat) gives
		// Disadvantage, so swapping the arguments flips the answer for these three attributes.
		case Defs.Attribute.Heat:
			if ( atrB == Defs.Attribute.Blow ) {
				return AttributeCompatibility.Advantage;	//有利
			} else if ( atrB == Defs.Attribute.Pulse ) {
				return AttributeCompatibility.Disadvantage;	//不利
			}
			// Reached when atrB is also Heat or is any attribute other than Blow or Pulse; control
			// falls to the final return and gives Even.
			break;

		case Defs.Attribute.Pulse:
			if ( atrB == Defs.Attribute.Heat ) {
				return AttributeCompatibility.Advantage;	//有利
			} else if ( atrB == Defs.Attribute.Blow ) {
				return AttributeCompatibility.Disadvantage;	//不利
			}
			break;

		case Defs.Attribute.Blow:
			if ( atrB == Defs.Attribute.Pulse ) {
				return AttributeCompatibility.Advantage;	//有利
			} else if ( atrB == Defs.Attribute.Heat ) {
				return AttributeCompatibility.Disadvantage;	//不利
			}
			break;
		}
		// Also covers any atrA outside the three cases, so a pair with a neutral or unknown
		// attribute is Even in both orders.
		return AttributeCompatibility.Even;	//上記以外だったら通常
	}
}
