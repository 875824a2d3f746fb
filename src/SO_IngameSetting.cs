/*
 * Describes a battle setup as nested serializable data. The asset holds one GameRuleSetting, which
 * holds an enemy TeamSetting, which holds an array of PlayerSetting, each with arrays of
 * ModSetting ID and level pairs. Every class pairs get-only properties with Set methods, so the
 * same objects can be filled in the Inspector or built and filled by runtime code. No method here
 * validates or cross-checks values, and each setter stores exactly what it is given.
 */
using UnityEngine;
using System;

public class SO_IngameSetting : ScriptableObject {
	[Serializable]
	public class ModSetting {
		/// <summary>
		/// Public fields are serialized without [SerializeField]; the constructor lets code build
		/// an entry in one step.
		/// </summary>
		public int _modID;
		public int _lv;

		public ModSetting( int id, int lv )
		{
			_modID = id;
			_lv = lv;
		}
	}

	[Serializable]
	public class PlayerSetting {
		/// <summary>
		/// Private and without [SerializeField], so Unity never serializes it: after loading it is
		/// 0, and only SetDollMasterID gives it a value.
		/// </summary>
		private int _dollMasterID;
		[SerializeField] private int _charID;
		[SerializeField] private int _texID;
		[SerializeField] private string _dollName;
		/// <summary>
		/// These initializers only seed entries newly added in the Inspector or built with new;
		/// saved asset values replace them.
		/// </summary>
		[SerializeField] private int _rarity = 1;
		[SerializeField] private int _maxHP = 100;
		[SerializeField] private int _broomID;
		[SerializeField] private float _wrestlePower = 100.0f;
		[SerializeField] private float _shootingPower = 100.0f;
		[SerializeField] private float _defensePower = 100.0f;
		[SerializeField] private float _speed = 100.0f;
		[SerializeField] private float _abilityPower = 100.0f;
		[SerializeField] private float _durability = 100.0f;
		[SerializeField] private Defs.Attribute _attribute;
		[SerializeField] private Defs.Personality _personality;
		[SerializeField] private int _psychic = 100;
		[SerializeField] private int _attackAILv;
		[SerializeField] private int _moveAIType;
		[SerializeField] private int _psychicAIFrequency;
		[SerializeField] private int _changeAIType;
		[SerializeField] private int _changeAIFrequency;
		/// <summary>
		/// _Avoiding has a getter but no Set method, so only the Inspector value reaches it.
		/// </summary>
		[SerializeField] private float _Avoiding;
		
		/// <summary>
		/// A PlayerSetting built with new in code leaves these arrays null until the matching Set
		/// method assigns them.
		/// </summary>
		[SerializeField] private int[] _ability;
		[SerializeField] private ModSetting[] _cpu;
		[SerializeField] private ModSetting[] _wrestleAttackMod;
		[SerializeField] private ModSetting[] _shootingAttackMod;
		[SerializeField] private ModSetting[] _defenseMod;

		public int DollMasterID{ get { return _dollMasterID; } }
		public void SetDollMasterID( int value ){ _dollMasterID = value; }

		public int CharID{ get { return _charID; } }
		public void SetCharaID( int value ){ _charID = value; }

		public int TexID{ get { return _texID; } }
		public void SetTexID( int value ){ _texID = value; }

		public string DollName{ get { return _dollName; } }
		public void SetDollName( string value ){ _dollName = value; }

		public int Rarity{ get { return _rarity; } }
		public void SetRarity( int value ){ _rarity = value; }

		public int BroomID{ get { return _broomID; } }
		public void SetBroomID( int value ){ _broomID = value; }

		public Defs.Attribute Attribute{ get { return _attribute; } }
		public void SetAttribute( Defs.Attribute atr ){ _attribute = atr; }

		public Defs.Personality Personality{ get { return _personality; } }
		public void SetPersonality( Defs.Personality per ){ _personality = per; }

		public int AttackAILv{ get { return _attackAILv; } }
		public void SetAttackAILv( int lv ){ _attackAILv = lv; }

		public int MoveAIType{ get { return _moveAIType; } }
		public void SetMoveAIType( int type ){ _moveAIType = type; }

		public int PsychicAIFrequency{ get { return _psychicAIFrequency; } }
		public void SetPsychicAIFrequency( int freq ){ _psychicAIFrequency = freq; }

		public int ChangeAIType{ get { return _changeAIType; } }
		public void SetChangeAIType( int type ){ _changeAIType = type; }

		public int ChangeAIFrequency{ get { return _changeAIFrequency; } }
		public void SetChangeAIFrequency( int freq ){ _changeAIFrequency = freq; }
		
		public int MaxHP{ get { return _maxHP; } }
		public void SetMaxHP( int value ){ _maxHP = value;}
		
		public float WrestlePower { get { return _wrestlePower; } }
		public void SetWrestlePower( float value ) { _wrestlePower = value; }
		
		public float ShootingPower { get { return _shootingPower; } }
		public void SetShootingPower( float value ) { _shootingPower = value; }
		
		public float DefensePower { get { return _defensePower; } }
		public void SetDefensePower( float value ) { _defensePower = value; }
		
		public float Speed { get { return _speed; } }
		
		public float Avoiding { get { return _Avoiding; } }
		/// <summary>
		/// SetSpeed writes _speed even though it sits under the Avoiding getter.
		/// </summary>
		public void SetSpeed( float value ) { _speed = value; }
		
		public float AbilityPower { get { return _abilityPower; } }
		public void SetAbilityPower( float value ) { _abilityPower = value; }
		
		public float Durability { get { return _durability; } }
		public void SetDurability( float value ) { _durability = value; }
	
		public int Psychic { get { return _psychic; } }
		public void SetPsychic( int psychic ) { _psychic = psychic; }

		/// <summary>
		/// Each array setter keeps the caller's array reference, so later changes to that array
		/// show through these getters.
		/// </summary>
		public int[] Ability { get { return _ability; } }
		public void SetAbility( int[] ability ){ _ability = ability; }

		public ModSetting[] Cpu { get { return _cpu; } }
		public void SetCpu( SO_IngameSetting.ModSetting[] cpu ){ _cpu = cpu; }

		public ModSetting[] WrestleAttack { get { return _wrestleAttackMod; } }
		public void SetWrestleAttack( SO_IngameSetting.ModSetting[] wrestleAttackMod ){ _wrestleAttackMod = wrestleAttackMod; }

		public ModSetting[] ShootingAttack { get { return _shootingAttackMod; } }
		public void SetShootingAttack( SO_IngameSetting.ModSetting[] shootingAttackMod ){ _shootingAttackMod = shootingAttackMod; }

		public ModSetting[] Defense { get { return _defenseMod; } }
		public void SetDefenseMod( SO_IngameSetting.ModSetting[] defenseMod ){ _defenseMod = defenseMod; }
	}
	
	[Serializable]
	public class TeamSetting
	{
		[SerializeField] private string _userName;
		/// <summary>
		/// _memberNum is stored apart from _members, and nothing here keeps it equal to
		/// _members.Length.
		/// </summary>
		[SerializeField] private int _memberNum;
		[SerializeField] private PlayerSetting[] _members;

		public string UserName { get { return _userName; } }
		public void SetUserName(string value) { _userName = value; }
		
		public int MemberNum { get { return _memberNum; } }
		public void SetMemberNum(int value) { _memberNum = value; }
		
		public PlayerSetting[] Members { get { return _members; } }
		public void SetMembers(PlayerSetting[] value) { _members = value; }
		
	}
	
	/// <summary>
	/// A GameRuleSetting carries two rule slots: Rule0 defaults to Destroy, while Rule1, having no
	/// initializer, defaults to None (0).
	/// </summary>
	public enum GameRule
	{
		None = 0,
		Goal = 1,	//指定の場所にたどり着いた方が勝利
		Destroy = 2, //全滅した方が敗北
	}
	
	[Serializable]
	public class GameRuleSetting
	{
		[SerializeField] private TextAsset _courseData;							//コースのJSONファイル
		[SerializeField] private IngameDefs.CourseType _courseType;				//コースタイプ
		[SerializeField] private string _bgmName;								//戦う際のBGM
		[SerializeField] private GameRule _rule0 = GameRule.Destroy;			//ゲームの勝利ルール
		[SerializeField] private GameRule _rule1;								//ゲームの勝利ルール
		/// <summary>
		/// Defaults to -1; SetLimitTime accepts any value without a range check.
		/// </summary>
		[SerializeField] private float _limitTime = -1;							//時間切れ仕様かどうか
		/// <summary>
		/// Set separately from the enemy TeamSetting's MemberNum and its Members array; nothing
		/// here ties the three counts together.
		/// </summary>
		[SerializeField] private int _runnerNum = 3;							//その部隊の人数
		/// <summary>
		/// IsEnemyExist and EnemyTeam are independent, so a team can still be assigned while this
		/// flag is false.
		/// </summary>
		[SerializeField] private bool _isExistEnemy = true;						//敵が存在しているか
		[SerializeField] private TeamSetting _enemyTeam;						//その部隊のメンバー
		

		public TextAsset CourseData { get { return _courseData; } }
		public void SetCourseData( TextAsset value ) { _courseData = value; }

		public IngameDefs.CourseType CourseType { get { return _courseType; } }
		public void SetCourseType( IngameDefs.CourseType value ) { _courseType = value; }

		public string BgmName { get { return _bgmName; } }
		public void SetBgmName( string value ) { _bgmName = value; }
		
		public GameRule Rule0 { get { return _rule0; } }
		public void SetRule0(GameRule value) { _rule0 = value; }
		
		public GameRule Rule1 { get { return _rule1; } }
		public void SetRule1(GameRule value) { _rule1 = value; }
		
		public float LimitTime{ get { return _limitTime; } }
		public void SetLimitTime( float value ) { _limitTime = value; }
		
		public int RunnerNum { get { return _runnerNum; } }
		public void SetRunnerNum(int value) { _runnerNum = value; }

		public bool IsEnemyExist{ get { return _isExistEnemy; } }
		public void SetEnemyExist(bool value) { _isExistEnemy = value; }
		
		public TeamSetting EnemyTeam { get { return _enemyTeam; } }
		public void SetEnemyTeam(TeamSetting value) { _enemyTeam = value; }
	}

	/// <summary>
	/// データ適用（チュートリアル向け）
	/// </summary>
	public GameRuleSetting Settings{ get{ return settings; } }
	/// <summary>
	/// Returned by reference, so code that calls the Set methods on it changes this asset
	/// instance's data for every later reader.
	/// </summary>
	[SerializeField] private GameRuleSetting settings;
}
