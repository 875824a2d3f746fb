/*
 * Ties the in-game parameter assets together under one root: calculation constants, ability,
 * psychic and action lists, the default dodge, damage, blow and death actions, and the AI setting.
 * It computes nothing; each property returns the Inspector-assigned reference, or null when that
 * slot was left empty.
 */
using UnityEngine;

/// <summary>
/// インゲームで使用するパラメータの定義
/// </summary>
public class SO_IngameParam : ScriptableObject {
	public SO_IngameCalculateParam	CalculateParam{ get{ return _calculateParam; } }
	[SerializeField]
	private SO_IngameCalculateParam	_calculateParam;

	public SO_AbilityParamList	AbilityParam{ get{ return _abilityParam; } }
	[SerializeField]
	private SO_AbilityParamList	_abilityParam;

	public SO_PsychicParamList	PsychicParam{ get{ return _psychicParam; } }
	[SerializeField]
	private SO_PsychicParamList	_psychicParam;
	
	public SO_ActionParamList	ActionParam{ get{ return _actionParam; } }
	[SerializeField]
	private SO_ActionParamList	_actionParam;
	
	/// <summary>
	/// DefaultDodgeMod is an SO_DefenseParam, unlike the dodge action defaults that follow.
	/// </summary>
	public SO_DefenseParam	DefaultDodgeMod{ get{ return _defaultDodgeMod; } }
	[SerializeField]
	private SO_DefenseParam	_defaultDodgeMod;

	public SO_ActionParamDodge	DefaultDodgeAction{ get{ return _defaultDogeAction; } }
	[SerializeField]
	private SO_ActionParamDodge	_defaultDogeAction;

	public SO_ActionParamManualDodge	DefaultManualDodgeAction{ get{ return _defaultManualDodgeAction; } }
	[SerializeField]
	private SO_ActionParamManualDodge	_defaultManualDodgeAction;
	
	public SO_ActionParamDamage	DefaultDamageAction{ get{ return _defaultDamageAction; } }
	[SerializeField]
	private SO_ActionParamDamage	_defaultDamageAction;
	
	/// <summary>
	/// DefaultDamageAction, DefaultBlowAction and DefaultDeathAction share the SO_ActionParamDamage
	/// type, so the slot each asset is assigned to is the only thing that tells them apart.
	/// </summary>
	public SO_ActionParamDamage	DefaultBlowAction{ get{ return _defaultBlowAction; } }
	[SerializeField]
	private SO_ActionParamDamage	_defaultBlowAction;
	
	public SO_ActionParamDamage	DefaultDeathAction{ get{ return _defaultDeathAction; } }
	[SerializeField]
	private SO_ActionParamDamage	_defaultDeathAction;

	public SO_AISetting	AISetting{ get{ return _aiSetting; } }
	[SerializeField]
	private SO_AISetting	_aiSetting;
}
