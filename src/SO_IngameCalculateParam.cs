/*
 * Holds tuning constants for in-game calculations as a ScriptableObject asset: plain float
 * coefficients plus nested serializable groups, each bundling the coefficients of one formula.
 * Every value is exposed through a get-only property, so callers can't replace the fields. The
 * nested objects and lists are handed out by reference, though, and their public members stay
 * writable. GeneralCalculateParam carries three coefficients, and its three subclasses add one or
 * two named values on top, while ElementSituation, declared alongside, holds one value for each of
 * the advantage, even and disadvantage cases.
 */
using UnityEngine;
using System.Collections.Generic;

public class SO_IngameCalculateParam : ScriptableObject {
	public float BaseFlySpeed { get { return _baseFlySpeed; } }
	public float AdjustFlySpeed { get { return _adjustFlySpeed; } }
	public float FrontAndRearViewTime { get { return _frontAndRearViewTime; } }
	public float FrontAndRearViewDistance { get { return _frontAndRearViewDistance; } }
	public float DurabilityHealSpeed { get { return _durabilityHealSpeed; } }
	public float DurabilityHealSpeedRest { get { return _durabilityHealSpeedRest; } }

	public float AdvantageDamageRate { get { return _advantageDamageRate; } }
	public float DisadvantageDamageRate { get { return _disadvantageDamageRate; } }
	public float AdvantageEvasionCorrectionRate { get { return _AdvantageEvasionCorrectionRate; } }
	public float DisadvantageEvasionCorrectionRate { get { return _DisadvantageEvasionCorrectionRate; } }
	public float AdvantageCounterCorrectionRate { get { return _AdvantageCounterCorrectionRate; } }
	public float DisadvantageCounterCorrectionRate { get { return _DisadvantageCounterCorrectionRate; } }
	public float AdvantageBarrierCorrectionRate { get { return _AdvantageBarrierCorrectionRate; } }
	public float DisadvantageBarrierCorrectionRate { get { return _DisadvantageBarrierCorrectionRate; } }
	public float AttackCancelCoolTimeRate { get { return _attackCancelCoolTimeRate; } }
	public float ComboTime { get { return _comboTime; } }
	public float RisePsychicAtDamage { get { return _risePsychicAtDamage; } }
	
	public DamageCalculateParam DamageParam { get { return _damageParam; } }
	public ComboDamageCalculateParam ComboParam { get { return _comboParam; } }
	/// <summary>
	/// MoveSpeedParam, BarrierParam, CounterParam and AbilityParam are all the base
	/// GeneralCalculateParam type, so their formulas can only draw on param1, param2 and param3.
	/// </summary>
	public GeneralCalculateParam MoveSpeedParam { get { return _moveSpeedParam; } }
	public DodgeCalculateParam DodgeParam { get { return _dodgeParam; } }
	public GeneralCalculateParam BarrierParam { get { return _barrierParam; } }												
	public GeneralCalculateParam CounterParam { get { return _counterParam; } }
	public GeneralCalculateParam AbilityParam { get { return _abilityParam; } }

	public ElementSituation ShieldElementSituaition { get { return _ShieldElementSituaition; } }
	/// <summary>
	/// Returns the serialized list itself, not a copy, so an Add or element write by any caller
	/// changes what every other reader of this asset instance sees.
	/// </summary>
	public List<float> AuraElementPairDamage { get { return _AuraElementPairDollDamage; } }
	public List<float> AuraCountPairShieldDamage { get { return _AuraCountPairShieldDamage; } }

	/// <summary>
	/// The initializers here and in the nested classes only seed new or reset assets in the
	/// Inspector; once the asset is saved, Unity's deserialized values replace them.
	/// </summary>
	[SerializeField] private float _baseFlySpeed = 40.0f;		//箒の移動速度（被る係数）
	[SerializeField] private float _adjustFlySpeed = 100.0f;		//箒の移動速度の仮数値
	[SerializeField] private float _frontAndRearViewTime = 5.0f;		//前後ビューの仮定時間
	[SerializeField] private float _frontAndRearViewDistance = 8.0f;		//前後ビューの安全地帯
	[SerializeField] private float _durabilityHealSpeed = 1.0f;		//耐久値の回復速度
	[SerializeField] private float _durabilityHealSpeedRest = 2.0f;		//耐久値の回復速度（休憩中）

	/// <summary>
	/// By default the evasion and barrier pairs sit symmetrically around 1.0 (1.65 and 0.35 add up
	/// to 2.0), while the damage pair (1.3 and 0.5) and the counter pair (1.35 and 0.5) do not.
	/// </summary>
	[SerializeField] private float _advantageDamageRate = 1.3f;				//相性補正を掛けるための係数（実際のダメージにかかる）
	[SerializeField] private float _disadvantageDamageRate = 0.5f;				//相性補正を掛けるための係数（実際のダメージにかかる）
	[SerializeField] private float _AdvantageEvasionCorrectionRate = 1.65f;	//抵抗係数に有利補正を掛ける計算時に使用する係数
	[SerializeField] private float _DisadvantageEvasionCorrectionRate = 0.35f;//抵抗係数に不利補正を掛ける計算時に使用する係数
	[SerializeField] private float _AdvantageCounterCorrectionRate = 1.35f;	//カウンター発動成功率に有利補正を掛ける時に使用する係数
	[SerializeField] private float _DisadvantageCounterCorrectionRate = 0.5f;	//カウンター発動成功率に不利補正を掛ける時に使用する係数
	[SerializeField] private float _AdvantageBarrierCorrectionRate = 1.65f;	//バリア減耐久値に有利補正を掛ける計算時に使用する係数
	[SerializeField] private float _DisadvantageBarrierCorrectionRate = 0.35f;//バリア減耐久値に不利補正を掛ける計算時に使用する係数
	
	[SerializeField] private float _attackCancelCoolTimeRate = 0.5f;		//攻撃等中断時の次行動までのクールタイム
	[SerializeField] private float _comboTime = 4.0f;					//コンボを継続できる時間
	[SerializeField] private float _risePsychicAtDamage = 0.016f;		//被ダメによる超念増加

	/// <summary>
	/// No code here creates these groups; because their types are [Serializable], Unity builds them
	/// when it loads the asset.
	/// </summary>
	[SerializeField] private DamageCalculateParam _damageParam;		//ダメージ計算式に関わるパラメータ
	[SerializeField] private ComboDamageCalculateParam _comboParam; //コンボ補正率計算式に関わるパラメータ
	[SerializeField] private GeneralCalculateParam _moveSpeedParam;//移動速度係数計算式に関わるパラメータ
	[SerializeField] private DodgeCalculateParam _dodgeParam;		//抵抗係数計算式に関わるパラメータ
	[SerializeField] private GeneralCalculateParam _barrierParam;	//バリアHP減少計算式に関わるパラメータ
	[SerializeField] private GeneralCalculateParam _counterParam;	//カウンター発動率計算式に関わるパラメータ
	[SerializeField] private GeneralCalculateParam _abilityParam;	//抵抗係数割合計算式に関わるパラメータ
	[SerializeField] private ElementSituation _ShieldElementSituaition; //シールドの有利不利
	/// <summary>
	/// Nothing here fixes the lengths of these two lists, so any reader indexing them relies on the
	/// count entered in the asset.
	/// </summary>
	[SerializeField] private List<float> _AuraElementPairDollDamage; //オーラ属性に対して属性ダメージ
	[SerializeField] private List<float> _AuraCountPairShieldDamage; //オーラ同士

	//ダメージ計算式に関わるパラメータ
	[System.Serializable]
	public class GeneralCalculateParam {
		[SerializeField]
		public float param1; //係数1
		[SerializeField]
		public float param2 = 7.0f; //係数2
		[SerializeField]
		public float param3 = 0.00009f; //係数3
	}
	/// <summary>
	/// Each subclass is serialized with the three inherited coefficients as well as its own values,
	/// so one Inspector group edits both.
	/// </summary>
	[System.Serializable]
	public class DamageCalculateParam : GeneralCalculateParam {
		[SerializeField]
		public float fixValue1 = 4.0f; //固定値1
	}
	[System.Serializable]
	public class ComboDamageCalculateParam : GeneralCalculateParam {
		[SerializeField]
		public float power = 2.3f; //指数
		[SerializeField]
		public float max = 800.0f; //最大HP
		
	}
	[System.Serializable]
	public class DodgeCalculateParam : GeneralCalculateParam {
		[SerializeField]
		public float enemyRate = 0.5f; //一度に下降できる敵基準割合
	}
}
[System.Serializable]
public class ElementSituation
{
	[SerializeField]
	public float Advantageous; //有利
	[SerializeField]
	public float Equal;	//イーブン
	/// <summary>
	/// Unfavorable has no [SerializeField], but as a public field of a [Serializable] class Unity
	/// still serializes it, just like the other two.
	/// </summary>
	public float Unfavorable; //不利
}
