/*
 * Collects tutorial data in one asset: the participating teams of four battles, each kept in its
 * own SO_TeamSetting asset, event data for the first three battles, and instruction sprites. The
 * BattleNTeam properties read Settings from the referenced asset instead of returning the asset
 * itself, so each getter depends on its slot being assigned.
 */
using UnityEngine;

/// <summary>
/// チュートリアルDB
/// </summary>
public class SO_TutorialData : ScriptableObject {
	/// <summary>
	/// バトル１参戦部隊
	/// </summary>
	public SO_IngameSetting.TeamSetting	Battle1Team{ get{ return _battle1Team.Settings; } }
	[SerializeField]
	private SO_TeamSetting				_battle1Team;

	/// <summary>
	/// バトル１戦闘時イベント
	/// </summary>
	public SO_TutorialEventData Battle1Event{ get{ return _battle1Event; } }
	[SerializeField] private SO_TutorialEventData _battle1Event;
	
	/// <summary>
	/// バトル２参戦部隊
	/// </summary>
	public SO_IngameSetting.TeamSetting	Battle2Team{ get{ return _battle2Team.Settings; } }
	[SerializeField]
	private SO_TeamSetting				_battle2Team;

	/// <summary>
	/// バトル２戦闘時イベント
	/// </summary>
	public SO_TutorialEventData Battle2Event{ get{ return _battle2Event; } }
	[SerializeField] private SO_TutorialEventData _battle2Event;
	
	/// <summary>
	/// バトル３参戦部隊
	/// </summary>
	public SO_IngameSetting.TeamSetting Battle3Team{ get{ return _battle3Team.Settings; } }
	[SerializeField]
	private SO_TeamSetting _battle3Team;

	/// <summary>
	/// バトル３戦闘時イベント
	/// </summary>
	public SO_TutorialEventData Battle3Event{ get{ return _battle3Event; } }
	[SerializeField] private SO_TutorialEventData _battle3Event;
	
	/// <summary>
	/// バトル４参戦部隊
	/// </summary>
	public SO_IngameSetting.TeamSetting	Battle4Team{ get{ return _battle4Team.Settings; } }
	/// <summary>
	/// Battle 4 has a team slot but no event slot here.
	/// </summary>
	[SerializeField]
	private SO_TeamSetting				_battle4Team;

	/// <summary>
	/// その他参照スプライト
	/// </summary>
	public Sprite[] InstructionSprite{ get{ return _instructionSprite; } }
	/// <summary>
	/// The sprite array is returned as stored, with no index checks on the caller's behalf.
	/// </summary>
	[SerializeField]
	private Sprite[] _instructionSprite;
}
