/*
 * Defines ScriptableObject parameter assets for in-game actions, plus a list asset that indexes
 * them by ID. SO_ActionParamBase holds the shared ID, name, description, anchor-shot and
 * derivation fields. Its virtual properties return zero, None or false, and each subclass
 * overrides only the ones it carries values for. Each DeepCopy override builds a new instance,
 * calls DeepCopyRef for the base fields, then copies its own fields. Most arrays and lists in a
 * copy still point at the source's collections. SO_ActionParamList.Prepare has to run before any
 * lookup or overwrite call, because it builds the ID-keyed dictionaries from the serialized
 * arrays.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Callers can read any action through this base type: the virtual properties give a neutral value
/// when a subclass has nothing to report, so no type check is needed just to read Attack or
/// CoolTime.
/// </summary>
public abstract class SO_ActionParamBase : ScriptableObject {
	//__________ table属性
	/// <summary>DB識別ID</summary>
	[SerializeField] protected int _id = 0;
	/// <summary>アクション名</summary>
	[SerializeField] protected string _actionName;
	/// <summary>説明</summary>
	[SerializeField,Multiline] protected string _description;
	//ここまで
	
	/// <summary>複製を生成する</summary>
	public abstract SO_ActionParamBase DeepCopy();
	
	/// <summary>
	/// Protected, so only subclasses create instances; each DeepCopy override reaches it through
	/// its own new expression.
	/// </summary>
	protected SO_ActionParamBase() {
	}
	
	/// <summary>共通項目を複製先へ写す</summary>
	protected void DeepCopyRef(SO_ActionParamBase _dest) {
		// Copies the six fields declared in this class. Three of them are private and cannot be
		// assigned from a subclass, so every DeepCopy override must call this. A field added to
		// the base class must also be added here, or copies will carry its default value.
		_dest._id				=_id;
		_dest._actionName		=_actionName;
		_dest._description		=_description;
		_dest._AnchorPullShot	=_AnchorPullShot;
		_dest._DerivationType	=_DerivationType;
		_dest._DeriveAttackID	=_DeriveAttackID;
	}
	
	/// <summary>行動の種類</summary>
	public virtual IngameDefs.ActionKind ActionKind { get{ return IngameDefs.ActionKind.None; } }
	/// <summary>ダメージの種類</summary>
	public virtual IngameDefs.DamageKind DamageKind { get{ return IngameDefs.DamageKind.None; } }
	/// <summary>防御の種類</summary>
	public virtual IngameDefs.DefenseKind DefenseKind { get{ return IngameDefs.DefenseKind.None; } }

	/// <summary>DB識別ID</summary>
	public int ID{ get{ return _id; } }
	/// <summary>アクション名</summary>
	public string ActionName{ get{ return _actionName; } }
	/// <summary>説明</summary>
	public string Description{ get{ return _description; } }
	/// <summary>アイコン</summary>
	public virtual int IconNo{ get{ return 0; } }
	/// <summary>行動時間</summary>
	public virtual float Duration{ get{ return 0.0f; } }
	/// <summary>実行クールタイム</summary>
	public virtual float CoolTime{ get{ return 0.0f; } }
	/// <summary>優先度（大きいほど優先度が高い）</summary>
	public virtual int Priority{ get{ return 0; } }
	/// <summary>攻撃力</summary>
	public virtual float Attack{ get{ return 0.0f; } }
	/// <summary>相手の防御値を無効化して受ける体力</summary>
	public virtual float Patience{ get{ return 0.0f; } }
	/// <summary>迎撃用フラグ（回避はなし。防御のみ可）</summary>
	public virtual bool ForCounter{ get{ return false; } }
	/// <summary>バリア用フラグ</summary>
	public virtual bool ForBarrier{ get{ return false; } }
	/// <summary>シールド用フラグ</summary>
	public virtual bool ForShield{ get{ return false; } }

	/// <summary>
	/// Set only by serialization and DeepCopyRef; this class has no setter for it.
	/// </summary>
	[SerializeField]private bool		_AnchorPullShot;
	/// <summary>アンカーを使った前方のオブジェクトを引き寄せるショット</summary>
	public bool AnchorPullShot{ get{ return _AnchorPullShot; } }

	/// <summary>派生の種類</summary>
	public enum DerivationTypes
	{
		/// <summary>派生無し</summary>
		None,
		/// <summary>被弾時</summary>
		Hit,
		/// <summary>ゼロ耐久時</summary>
		ZeroDurability,
	}

	/// <summary>
	/// Paired with _DeriveAttackID below; with the None value the ID is not needed. Both fields are
	/// private and reach copies only through DeepCopyRef.
	/// </summary>
	[SerializeField] private DerivationTypes	_DerivationType;
	/// <summary>派生の種類</summary>
	public DerivationTypes  DerivationType	{ get { return _DerivationType; } }

	/// <summary>
	/// Read back only through DeriveAttackID; nothing in this class checks that the ID exists in
	/// any list.
	/// </summary>
	[SerializeField] private int				_DeriveAttackID;
	/// <summary>派生先アタックPID</summary>
	public int  DeriveAttackID	{ get { return _DeriveAttackID; } }
	
	/// <summary>
	/// インジェクション用SetData
	/// </summary>
	public void SetData(string _name) {
		// Replaces only the name and keeps the description. SO_ActionParamList's overwrite methods
		// use this overload.
		_actionName = _name;
	}
	/// <summary>
	/// Replaces both text fields. A null argument is stored as given.
	/// </summary>
	public void SetData(string _name, string _desc) {
		_actionName = _name;
		_description = _desc;
	}
	/// <summary>
	/// Virtual so that a subclass can also use the defense kind; this base body stores only the
	/// name and description.
	/// </summary>
	public virtual void SetData(string _name, string _desc, IngameDefs.DefenseKind _defense) {
		_actionName = _name;
		_description = _desc;
	}

	//====================================================================================
	/// <summary>エフェクト再生設定</summary>
	[Serializable]
	public class EffectSetting {
		/// <summary>
		/// Plain serializable data: a delay before playback, which effect to play, and a position
		/// and rotation as Vector3 values. Nothing in this class reads or validates them.
		/// </summary>
		public float				_delay;
		public IngameDefs.IngameEffectNo	_effectNo;
		public Vector3				_pos;
		public Vector3				_rot;
	}
	/// <summary>
	/// SE再生設定
	/// </summary>
	[Serializable]
	public class SESetting {
		/// <summary>
		/// Delay and sound number for one sound playback. Several of these can be listed in an
		/// SESetting array.
		/// </summary>
		public float  _delay;
		public SeNo   _seNo;
	}
	//====================================================================================
	/// <summary>敵ステータス異常セット</summary>
	[Serializable]
	public class EnemyStatusSet {
		/// <summary>
		/// Target chooses whether the ailment applies to the actor itself or to the enemy,
		/// according to the Target enum below. The other fields are passed on unchecked.
		/// </summary>
		public SO_ActionParamBase.Target	Target;
		public IngameDefs.StatusAilments StatusType;
		public int			TriggerProbability;
		public float		EffectTime;
		public float		EffectValue;
	}

	/// <summary>
	/// Used by EnemyStatusSet.Target. The two values mark an effect on oneself or on the enemy.
	/// </summary>
	public enum	Target
	{
		Player,//自分自身への効果
		Enemy, //敵への効果
	}
}

/// <summary>ダメージ行動設定パラメータ</summary>
public class SO_ActionParamDamage : SO_ActionParamBase {
	/// <summary>
	/// Read-only after load. Only the asset or DeepCopy sets these fields.
	/// </summary>
	[SerializeField] private float _duration;
	[SerializeField] private float _deathEffectDelay;
	[SerializeField] private float _deathCameraShakeDelay;
	/// <summary>
	/// The -1 initializer applies only to a freshly created instance; a loaded asset or a DeepCopy
	/// overwrites it with the stored value.
	/// </summary>
	[SerializeField] private float		_flickDisableTime=-1.0f	;
	[SerializeField] private IngameDefs.DamageKind _kind;
	
	/// <summary>
	/// Has no collections of its own, so the copy is independent except for what DeepCopyRef
	/// copies.
	/// </summary>
	public override SO_ActionParamBase DeepCopy() {
		SO_ActionParamDamage dest=new SO_ActionParamDamage();
		DeepCopyRef(dest);
		dest._duration 		=_duration;
		dest._deathEffectDelay =_deathEffectDelay;
		dest._deathCameraShakeDelay =_deathCameraShakeDelay;
		dest._flickDisableTime=_flickDisableTime;
		dest._kind			=_kind;
		return dest;
	}
	
	/// <summary>
	/// The action kind is fixed by the class, while the damage kind comes from the asset field.
	/// </summary>
	public override IngameDefs.ActionKind ActionKind{ get{ return IngameDefs.ActionKind.Damage; } }
	public override IngameDefs.DamageKind DamageKind{ get{ return _kind; } }
	public override float Duration{ get{ return _duration; } }
	public float DeathEffectDelay{ get{ return _deathEffectDelay; } }
	public float DeathCameraShakeDelay{ get{ return _deathCameraShakeDelay; } }
	public float  FlickDisableTime{get{return _flickDisableTime;}}
}

/// <summary>ドッジ行動設定パラメータ</summary>
public class SO_ActionParamDodge : SO_ActionParamBase {
	/// <summary>
	/// Duration and CoolTime override the base defaults; the invincibility time is exposed only on
	/// this type.
	/// </summary>
	[SerializeField] private float _duration;
	[SerializeField] private float _coolTime;
	[SerializeField] private float _invincibleTime;

	/// <summary>
	/// Copies base fields first, then the three floats; the result shares no state with the source.
	/// </summary>
	public override SO_ActionParamBase DeepCopy() {
		SO_ActionParamDodge dest=new SO_ActionParamDodge();
		DeepCopyRef(dest);
		dest._duration 		=_duration;
		dest._coolTime 		=_coolTime;
		dest._invincibleTime=_invincibleTime;
		return dest;
	}
	
	/// <summary>
	/// Fixed to Dodge, so code that switches on ActionKind can safely cast to this class.
	/// </summary>
	public override IngameDefs.ActionKind ActionKind{ get{ return IngameDefs.ActionKind.Dodge; } }
	public override float Duration{ get{ return _duration; } }
	public override float CoolTime{ get{ return _coolTime; } }
	public float InvincibleTime{ get{ return _invincibleTime; } }
}

/// <summary>行動設定パラメータ一覧</summary>
public class SO_ActionParamList : ScriptableObject {
	/// <summary>
	/// The three arrays are the serialized source. The dictionaries below are rebuilt from them and
	/// are not serialized.
	/// </summary>
	[SerializeField] private SO_ActionParamWrestle[] _wrestleArray;
	[SerializeField] private SO_ActionParamShooting[] _shootingArray;
	[SerializeField] private SO_DefenseParam[] _defenseArray;
	
	//ロード時に生成する。
	private Dictionary<int,SO_ActionParamWrestle> wrestleDic;
	/// <summary>
	/// Null until Prepare runs, so lookups before Prepare throw instead of returning null.
	/// </summary>
	private Dictionary<int,SO_ActionParamShooting> shootingDic;
	private Dictionary<int,SO_DefenseParam> defenseDic;
	
	/// <summary>
	/// Creates new dictionaries on each call, so calling it again rebuilds the index from the
	/// current arrays and drops any earlier state.
	/// </summary>
	public void Prepare() {
		wrestleDic=new Dictionary<int,SO_ActionParamWrestle>();
		PrepareDict(wrestleDic,_wrestleArray);
		shootingDic=new Dictionary<int,SO_ActionParamShooting>();
		PrepareDict(shootingDic,_shootingArray);
		defenseDic=new Dictionary<int,SO_DefenseParam>();
		PrepareDict(defenseDic,_defenseArray);
	}
	
	/// <summary>
	/// Takes the non-generic IDictionary so one helper fills all three typed dictionaries. Array
	/// covariance lets the subclass arrays pass as SO_ActionParamBase[]. Null entries are skipped,
	/// a repeated ID makes Add throw, and a null array throws on Length. For example, entries with
	/// ID 3, then null, then ID 7 give keys 3 and 7.
	/// </summary>
	private void PrepareDict(System.Collections.IDictionary _dict,SO_ActionParamBase[] _array) {
		for(int i=0;i<_array.Length;i++) {
			if( _array[i]==null ) {
				continue;
			}
			// Keyed by the asset's ID; the array index plays no part in the lookup.
			_dict.Add(_array[i].ID,_array[i]);
		}
	}
	
	/// <summary>
	/// Returns the stored asset itself, not a copy, so changes made through the result affect every
	/// later lookup. An unknown ID gives null.
	/// </summary>
	public SO_ActionParamWrestle GetWrestle(int id) {
		SO_ActionParamWrestle result=null;
		if( wrestleDic.TryGetValue(id,out result) ) {
			return result;
		}
		return null;
	}
	
	/// <summary>
	/// Same lookup rule as GetWrestle, over the shooting dictionary.
	/// </summary>
	public SO_ActionParamShooting GetShooting(int id) {
		SO_ActionParamShooting result=null;
		if( shootingDic.TryGetValue(id,out result) ) {
			return result;
		}
		return null;
	}
	
	/// <summary>
	/// Same lookup rule as GetWrestle, over the defense dictionary.
	/// </summary>
	public SO_DefenseParam GetDefense(int id) {
		SO_DefenseParam result=null;
		if( defenseDic.TryGetValue(id,out result) ) {
			return result;
		}
		return null;
	}
	
	/// <summary>
	/// Changes the name on the stored asset in place, so later GetWrestle calls see the new name.
	/// An unknown ID is ignored without any signal.
	/// </summary>
	public void OverwriteWrestle(int id,string acName,string desc) {
		SO_ActionParamWrestle data;
		if( wrestleDic.TryGetValue(id,out data) ) {
			data.SetData(acName);
		}
	}
	
	/// <summary>
	/// Same in-place rename as OverwriteWrestle, applied to a shooting entry.
	/// </summary>
	public void OverwriteShooting(int id,string acName,string desc) {
		SO_ActionParamShooting data;
		if( shootingDic.TryGetValue(id,out data) ) {
			data.SetData(acName);
		}
	}
	
	/// <summary>
	/// Same in-place rename, applied to a defense entry found by ID.
	/// </summary>
	public void OverwriteDefense(int id,string acName,string desc) {
		SO_DefenseParam data;
		if( defenseDic.TryGetValue(id,out data) ) {
			data.SetData(acName);
		}
	}
}

/// <summary>マニュアル回避行動設定パラメータ</summary>
public class SO_ActionParamManualDodge : SO_ActionParamBase {
	/// <summary>
	/// Besides the duration and cool time, this type holds an invincibility window, a movement
	/// curve with distance and time, and lists of effect and sound settings.
	/// </summary>
	[SerializeField] private float _duration;
	[SerializeField] private float _coolTime;
	/// <summary>
	/// The start and end times default to -1 on a new instance; assets and copies overwrite them.
	/// </summary>
	[SerializeField] private float _invincibleStartTime=-1.0f;
	[SerializeField] private float _invincibleEndTime=-1.0f;
	[SerializeField] private AnimationCurve _moveCurve;
	[SerializeField] private float _moveDistance;
	[SerializeField] private float _moveTime;
	[SerializeField] private EffectSetting[] _effectSettings;
	[SerializeField] private SESetting[] _SESettings;
	
	/// <summary>
	/// Value fields are copied. The curve and both arrays are assigned by reference, so editing a
	/// key or an element through the copy also changes the source asset.
	/// </summary>
	public override SO_ActionParamBase DeepCopy() {
		SO_ActionParamManualDodge dest=new SO_ActionParamManualDodge();
		DeepCopyRef(dest);
		dest._duration 		=_duration;
		dest._coolTime 		=_coolTime;
		dest._invincibleStartTime=_invincibleStartTime;
		dest._invincibleEndTime	=_invincibleEndTime;
		dest._moveCurve		=_moveCurve;
		dest._moveDistance	=_moveDistance;
		dest._moveTime		=_moveTime;
		dest._effectSettings	=_effectSettings;
		dest._SESettings		=_SESettings;
		
		return dest;
	}
	
	/// <summary>
	/// Fixed to ManualDodge, so code that branches on ActionKind can cast to this type.
	/// </summary>
	public override IngameDefs.ActionKind ActionKind{ get{ return IngameDefs.ActionKind.ManualDodge; } }
	public override float Duration{ get{ return _duration; } }
	public override float CoolTime{ get{ return _coolTime; } }
	public float InvincibleStartTime{ get{ return _invincibleStartTime; } }
	public float InvincibleEndTime{ get{ return _invincibleEndTime; } }
	public AnimationCurve MoveCurve{ get{ return _moveCurve; } }
	/// <summary>
	/// Samples the curve at t through AnimationCurve.Evaluate. For example, a straight curve from
	/// (0,0) to (1,1) gives 0.25 at t = 0.25. It throws if the curve is null.
	/// </summary>
	public float MoveCurveValue(float t){ return MoveCurve.Evaluate(t); }
	public float MoveDistance{ get{ return _moveDistance; } }
	public float MoveTime{ get{ return _moveTime; } }
	public EffectSetting[] EffectSettings{ get{ return _effectSettings; } }
	public SESetting[] SESettings{ get{ return _SESettings; } }
	
}

/// <summary>射撃行動設定パラメータ</summary>
public class SO_ActionParamShooting : SO_ActionParamBase {
	/// <summary>
	/// Initializers (icon 1, priority 10, one motion loop, knockback decrease 10, no sounds) apply
	/// only to newly created instances; serialized assets supply their own values.
	/// </summary>
	[SerializeField] private int _iconNo=1;
	[SerializeField] private float _duration;
	/// <summary>
	/// Public, unlike most fields here, so other code can change the cool time and attack directly;
	/// CoolTime then returns the changed value.
	/// </summary>
	[SerializeField]public float _coolTime;
	[SerializeField] private int _priority=10;
	[SerializeField] private IngameDefs.AttackMotion _motion;
	[SerializeField] private int _motionLoopNum=1;
	[SerializeField] private bool _forBarrier;
	[SerializeField] private float _useDistanceNear;
	[SerializeField] private float _useDistanceFar;
	[SerializeField] private float _invincibleStartTime=-1.0f;
	[SerializeField] private float _invincibleEndTime=-1.0f;
	/// <summary>
	/// Public field read back by the Attack override; a write here changes the result of Attack.
	/// </summary>
	[SerializeField] public float _attack;
	[SerializeField] private float _attackAdd;
	[SerializeField] private int _enemyLv;
	[SerializeField] private float _attackDurability;
	[SerializeField] private float _patience;
	[SerializeField] private float _patienceAttack;
	[SerializeField] private int _bulletLaunchNum;
	[SerializeField] private float _bulletGenerateDelay;
	[SerializeField] private float _bulletGenerateInterval;
	[SerializeField] private float _bulletLaunchDelay;
	[SerializeField] private float _bulletLaunchInterval;
	[SerializeField] private bool _useDetailSettings;
	[SerializeField] private BulletSetting[] _bulletDetailSettings;
	[SerializeField] private float _colliderRadius;
	[SerializeField] private float _bulletLifeTime;
	[SerializeField] private float _bulletSpeed;
	[SerializeField] private float _knockBack;
	[SerializeField] private float _knockBackDec=10.0f;
	[SerializeField] private IngameDefs.IngameEffectNo _bulletEffect;
	[SerializeField] private IngameDefs.IngameEffectNo _hitEffect;
	[SerializeField] private EffectSetting[] _effectSettings;
	[SerializeField] private bool _isHoming;
	[SerializeField] private float _homingSpeed;
	[SerializeField] private float _homingCancelDist;
	[SerializeField] private float _homingCancelAngle;
	[SerializeField] private bool _isExplosion;
	[SerializeField] private float _explosionAttack;
	[SerializeField] private float _explosionAttackAdd;
	[SerializeField] private float _explosionAttackDurability;
	[SerializeField] private float _explosionLifeTime;
	[SerializeField] private IngameDefs.IngameEffectNo _explosionEffect;
	[SerializeField] private float _explosionColliderRadius;
	[SerializeField] private IngameDefs.IngameEffectNo _deathEffect;
	[SerializeField] private SeNo		_launchSE = SeNo.None;
	[SerializeField] private SeNo		_hitSE = SeNo.None;
	[SerializeField] private SESetting[] _SESettings;
	[SerializeField] private IngameDefs.CameraShakeType _hitCameraShake;
	/// <summary>
	/// Public serialized list; StatusSet returns this same list, so additions through either one
	/// are shared.
	/// </summary>
	[SerializeField]	public	List<EnemyStatusSet> _StatusSet;
//2013.11.8 Fanel
	[SerializeField]private	bool		_Fannel;
	[SerializeField]private bool		_FannelDoll;
	[SerializeField]private	int			_charID;
	[SerializeField]private	int			_texID;
	[SerializeField]private IngameDefs.IngameEffectNo _fannelBulletEffect;
	[SerializeField] private float _fannelBulletLifeTime;
	[SerializeField] private float _fannelBulletSpeed;
	
	/// <summary>
	/// A public field, so Unity serializes it like the [SerializeField] fields, and any code can
	/// assign it.
	/// </summary>
	public  int _broomID;
	
	/// <summary>
	/// Each field is copied one by one. The detail, effect and sound arrays and the status list are
	/// shared by reference with the source, so only value fields are independent in the copy.
	/// </summary>
	public override SO_ActionParamBase DeepCopy() {
		SO_ActionParamShooting dest=new SO_ActionParamShooting();
		DeepCopyRef(dest);
		dest._iconNo 				 = _iconNo;
		dest._duration				 = _duration;
		dest._coolTime				 = _coolTime;
		dest._priority				 = _priority;
		dest._motion				 = _motion;
		dest._motionLoopNum 		 = _motionLoopNum;
		dest._forBarrier   			 = _forBarrier;
		dest._useDistanceNear        = _useDistanceNear;
		dest._useDistanceFar         = _useDistanceFar;
		dest._invincibleStartTime    = _invincibleStartTime;
		dest._invincibleEndTime      = _invincibleEndTime;
		dest._attack                 = _attack ;
		dest._attackAdd   			 = _attackAdd;
		dest._enemyLv				 = _enemyLv;
		dest._attackDurability       = _attackDurability;
		dest._patience               = _patience;
		dest._patienceAttack  		 = _patienceAttack;
		dest._bulletLaunchNum		 = _bulletLaunchNum;
		dest._bulletGenerateDelay    = _bulletGenerateDelay;
		dest._bulletGenerateInterval = _bulletGenerateInterval;
		dest._bulletLaunchDelay      = _bulletLaunchDelay;
		dest._bulletLaunchInterval    = _bulletLaunchInterval;
		dest._useDetailSettings       = _useDetailSettings;
		dest._bulletDetailSettings    = _bulletDetailSettings;
		dest._colliderRadius          = _colliderRadius;
		dest._bulletLifeTime          = _bulletLifeTime;
		dest._bulletSpeed             = _bulletSpeed;
		dest._knockBack               = _knockBack;
		dest._knockBackDec            = _knockBackDec;
		dest._bulletEffect            = _bulletEffect;
		dest._hitEffect               = _hitEffect;
		dest._effectSettings          = _effectSettings;
		dest._isHoming                = _isHoming;
		dest._homingSpeed             = _homingSpeed;
		dest._homingCancelDist        = _homingCancelDist;
		dest._homingCancelAngle		  =_homingCancelAngle;
		dest._isExplosion             = _isExplosion;
		dest._explosionAttack         = _explosionAttack;
		dest._explosionAttackAdd      = _explosionAttackAdd;
		dest._explosionAttackDurability = _explosionAttackDurability;
		dest._explosionLifeTime         = _explosionLifeTime;
		dest._explosionEffect         = _explosionEffect;
		dest._explosionColliderRadius = _explosionColliderRadius;
		dest._deathEffect             = _deathEffect;
		dest._launchSE                 = _launchSE;
		dest._hitSE                    = _hitSE;
		dest._SESettings               = _SESettings;
		dest._hitCameraShake          = _hitCameraShake;
		dest._StatusSet = _StatusSet;
		
		dest._Fannel					=_Fannel;
		// Reads through the property getters, which return the same fields, so the result equals
		// copying the fields directly.
		dest._FannelDoll				=FannelDoll;
		dest._charID					=CharID;
		dest._texID						=TexID;
		dest._fannelBulletEffect		=_fannelBulletEffect;
		dest._fannelBulletLifeTime		=_fannelBulletLifeTime;
		dest._fannelBulletSpeed			=_fannelBulletSpeed;
		dest._broomID					=_broomID;
		
		return dest;
	}
	
	/// <summary>
	/// Fixed to Shooting; together with Priority and CoolTime this is what base-typed callers can
	/// read without casting.
	/// </summary>
	public override IngameDefs.ActionKind ActionKind{ get{ return IngameDefs.ActionKind.Shooting; } }
	public override int IconNo{ get{ return _iconNo; } }
	public override float Duration{ get{ return _duration; } }
	public override float CoolTime{ get{ return _coolTime; } }
	public override int Priority{ get{ return _priority; } }
	public IngameDefs.AttackMotion Motion{ get{ return _motion; } }
	public int MotionLoopNum{ get{ return _motionLoopNum; } }
	public override bool ForBarrier   { get{ return _forBarrier;   } }
	public float UseDistanceNear         { get{ return _useDistanceNear;         } }
	/// <summary>
	/// The square of the near range lets a caller compare it with a squared distance and skip the
	/// square root. For example, a near range of 3 gives 9, and a squared distance of 8 (about
	/// 2.83) lies inside.
	/// </summary>
	public float UseDistanceNearSq       { get{ return _useDistanceNear*_useDistanceNear;         } }
	public float UseDistanceFar          { get{ return _useDistanceFar;          } }
	/// <summary>
	/// Same squaring for the far range; for example, 10 gives 100.
	/// </summary>
	public float UseDistanceFarSq        { get{ return _useDistanceFar*_useDistanceFar;          } }
	/// <summary>無敵開始時刻</summary>
	public float InvincibleStartTime     { get{ return _invincibleStartTime;     } }
	/// <summary>無敵終了時刻</summary>
	public float InvincibleEndTime       { get{ return _invincibleEndTime;       } }
	/// <summary>攻撃力</summary>
	public override float Attack                 { get{ return _attack;                  } }
	/// <summary>攻撃力の追加値</summary>
	public float AttackAdd               { get{ return _attackAdd;               } }
	/// <summary>敵レベル補正値</summary>
	public int EnemyLv{ get{ return _enemyLv; } }
	/// <summary>攻撃時耐久減少値</summary>
	public float AttackDurability        { get{ return _attackDurability;        } }
	/// <summary>相手の防御値を無効化して受ける体力</summary>
	public override float Patience              { get{ return _patience;                } }
	/// <summary>防御相手によって増減する相手の防御値を無効化して受ける体力</summary>
	public float PatienceAttack          { get{ return _patienceAttack;          } }
	/// <summary>発射弾数（一括）</summary>
	public int BulletLaunchNum           { get{ return _bulletLaunchNum;         } }
	/// <summary>弾発生の遅延時間</summary>
	public float BulletGenerateDelay     { get{ return _bulletGenerateDelay;     } }
	/// <summary>弾発生間隔</summary>
	public float BulletGenerateInterval  { get{ return _bulletGenerateInterval;  } }
	/// <summary>弾発射の遅延時間</summary>
	public float BulletLaunchDelay       { get{ return _bulletLaunchDelay;       } }
	/// <summary>弾発射間隔</summary>
	public float BulletLaunchInterval    { get{ return _bulletLaunchInterval;    } }
	/// <summary>弾細かい設定使用フラグ</summary>
	public bool UseDetailSettings        { get{ return _useDetailSettings;       } }
	/// <summary>弾細かい設定</summary>
	public BulletSetting[] DetailSettings{ get{ return _bulletDetailSettings;    } }
	/// <summary>当たり判定</summary>
	public float ColliderRadius          { get{ return _colliderRadius;          } }
	/// <summary>弾の生存時間</summary>
	public float BulletLifeTime          { get{ return _bulletLifeTime;          } }
	/// <summary>弾スピード</summary>
	public float BulletSpeed             { get{ return _bulletSpeed;             } }
	/// <summary>弾のダメージノックバック値</summary>
	public float KnockBack               { get{ return _knockBack;               } }
	/// <summary>弾のダメージノックバック減少量</summary>
	public float KnockBackDec            { get{ return _knockBackDec;            } }
	/// <summary>弾エフェクト</summary>
	public IngameDefs.IngameEffectNo BulletEffect         { get{ return _bulletEffect;            } }
	/// <summary>ヒットエフェクト</summary>
	public IngameDefs.IngameEffectNo HitEffect            { get{ return _hitEffect;               } }
	/// <summary>エフェクト設定情報</summary>
	public EffectSetting[] EffectSettings { get{ return _effectSettings; } }
	/// <summary>ホーミングするかどうか</summary>
	public bool IsHoming                 { get{ return _isHoming;                } }
	/// <summary>ホーミング速度</summary>
	public float HomingSpeed             { get{ return _homingSpeed;             } }
	/// <summary>ホーミングキャンセル距離</summary>
	public float HomingCancelDist        { get{ return _homingCancelDist;        } }
	/// <summary>ホーミングキャンセル角度</summary>
	public float HomingCancelAngle { get{ return _homingCancelAngle; } }
	/// <summary>爆発するかどうか</summary>
	public bool IsExplosion              { get{ return _isExplosion;             } }
	/// <summary>爆発攻撃値</summary>
	public float ExplosionAttack         { get{ return _explosionAttack;         } }
	/// <summary>爆発攻撃値追加値</summary>
	public float ExplosionAttackAdd      { get{ return _explosionAttackAdd;      } }
	/// <summary>爆発時耐久減少値</summary>
	public float ExplosionAttackDurability{get{return _explosionAttackDurability;}}
	/// <summary>爆発エフェクト</summary>
	public IngameDefs.IngameEffectNo ExplosionEffect      { get{ return _explosionEffect;         } }
	/// <summary>爆発判定のあたり判定の大きさ</summary>
	public float ExplosionColliderRadius { get{ return _explosionColliderRadius; } }
	/// <summary>爆発までの生存時間</summary>
	public float ExplosionLifeTime { get{ return _explosionLifeTime; } }
	
	/// <summary>撃破時エフェクト</summary>
	public IngameDefs.IngameEffectNo DeathEffect         { get{ return _deathEffect;             } }
	/// <summary>SE再生設定</summary>
	public SeNo LaunchSE                  { get{ return _launchSE;                 } }
	/// <summary>
	/// Read-only views of the sound, camera-shake and status fields. SESettings can hold several
	/// playback entries, while HitSE is a single sound.
	/// </summary>
	public SeNo HitSE                     { get{ return _hitSE;                    } }
	public SESetting[] SESettings         { get{ return _SESettings;              } }//複数対応
	public IngameDefs.CameraShakeType HitCameraShake { get{ return _hitCameraShake;} }
	/// <summary>
	/// Returns the live list, not a copy; a null list from the asset is passed through as null.
	/// </summary>
	public List<EnemyStatusSet> StatusSet { get{ return _StatusSet; } }
	
	//fanel1108
	public bool		Fannel{get{return _Fannel;}}
	//fanel1210
	public bool		FannelDoll{get{return _FannelDoll;}}
	/// <summary>
	/// SetCharaID and SetTexID are the only setters on this class, apart from the public fields and
	/// the inherited SetData.
	/// </summary>
	public int CharID{get{return _charID;}}
	public void SetCharaID(int value){_charID=value;}
	/// <summary>
	/// Any change made through SetTexID affects every holder of this instance, including the list
	/// returned by GetShooting.
	/// </summary>
	public int	TexID{get{return _texID;}}
	public void SetTexID(int value){_texID=value;}
	//ファネルのために追加した
	//エフェクトのIngameDefs.IngameEffectNo
	public IngameDefs.IngameEffectNo FannelBulletEffect{get{return _fannelBulletEffect;}}
	//生存時間
	public float FannelBulletLifeTime{get{return _fannelBulletLifeTime;}}
	//弾の速さ
	public float FannelBulletSpeed{get{return _fannelBulletSpeed;}}
	//箒のID
	public int  BroomID {get{return _broomID;}}

	
	/// <summary>弾の細かい単位の設定</summary>
	[Serializable]
	public class BulletSetting {
		/// <summary>
		/// One entry per bullet, used together with the detail-settings flag and array on the
		/// owning class. All values come from serialization; the properties only read them.
		/// </summary>
		[SerializeField] private float _generateDelay;
		[SerializeField] private float _launchDelay;
		[SerializeField] private bool _rotateGeneratePos;
		[SerializeField] private Vector3 _generatePos;
		[SerializeField] private bool _isAim;
		[SerializeField] private Vector3 _launchAngle;
		
		/// <summary>
		/// Getters only. A DeepCopy of the owning class shares these objects, but since there are
		/// no setters the shared data cannot be changed through them.
		/// </summary>
		public float GenerateDelay{ get{ return _generateDelay; } }
		public float LaunchDelay{ get{ return _launchDelay; } }
		public bool RotateGeneratePos{ get{ return _rotateGeneratePos; } }
		public Vector3 GeneratePos{ get{ return _generatePos; } }
		public bool IsAim{ get{ return _isAim; } }
		public Vector3 LaunchAngle{ get{ return _launchAngle; } }
	}
}

/// <summary>格闘行動設定パラメータ</summary>
public class SO_ActionParamWrestle : SO_ActionParamBase {
	/// <summary>
	/// Mirrors the shooting fields for icon, timing, priority, motion and range, and adds a boost
	/// window and a list of hit parameters.
	/// </summary>
	[SerializeField] private int _iconNo=1;
	[SerializeField] private float _duration;
	[SerializeField]public float _coolTime;
	[SerializeField] private int _priority=10;
	[SerializeField] private IngameDefs.AttackMotion _motion;
	[SerializeField] private int _motionLoopNum=1;
	[SerializeField] private bool _forCounter;
	[SerializeField] private float _useDistanceNear;
	[SerializeField] private float _useDistanceFar;
	[SerializeField] private float _invincibleStartTime=-1.0f;
	[SerializeField] private float _invincibleEndTime=-1.0f;
	[SerializeField] private float _Patience;
	/// <summary>
	/// The boost start and end default to -1 and the rate to 1.0 on a new instance; assets and
	/// copies overwrite them.
	/// </summary>
	[SerializeField] private float _boostStartTime=-1.0f;
	[SerializeField] private float _boostEndTime=-1.0f;
	[SerializeField] private float _boostRate=1.0f;
	
	/// <summary>
	/// Public serialized list of per-hit settings; the Attack and EnemyLv properties below are
	/// computed from it.
	/// </summary>
	[SerializeField]public List<ActionParamWrestleHitParameter> _HitParameters;
	
	/// <summary>
	/// Unlike the other copies, this one rebuilds the hit-parameter list, so adding, removing or
	/// editing entries in the copy leaves the source alone. It throws if _HitParameters is null.
	/// </summary>
	public override SO_ActionParamBase DeepCopy() {
		SO_ActionParamWrestle dest=new SO_ActionParamWrestle();
		DeepCopyRef(dest);
		dest._iconNo 				 = _iconNo;
		dest._duration				 = _duration;
		dest._coolTime				 = _coolTime;
		dest._priority				 = _priority;
		dest._motion				 = _motion;
		dest._motionLoopNum 		 = _motionLoopNum;
		dest._forCounter   			 = _forCounter;
		dest._useDistanceNear        = _useDistanceNear;
		dest._useDistanceFar         = _useDistanceFar;
		dest._invincibleStartTime    = _invincibleStartTime;
		dest._invincibleEndTime      = _invincibleEndTime;
		dest._Patience               = _Patience;
		//格闘のテーブル追加では、クローンを追加する
		dest._HitParameters = new List<ActionParamWrestleHitParameter> ();
		// Each entry is newly created, but its EffectSettings, SESettings and _StatusSet are still
		// the source entry's objects, so those stay shared.
		for (int i=0;i < _HitParameters.Count;i++){
			// ヒットパラメータは新たに生成して値を写す
			ActionParamWrestleHitParameter param=new ActionParamWrestleHitParameter();
			param.Attack=_HitParameters[i].Attack;
            param.AttackAdd=_HitParameters[i].AttackAdd;
            param.EnemyLv=_HitParameters[i].EnemyLv;
            param.AttackDurability=_HitParameters[i].AttackDurability;
            param.PatienceAttack=_HitParameters[i].PatienceAttack	;
          	param.ColliderShape=_HitParameters[i].ColliderShape;
            param.ColliderPos=_HitParameters[i].ColliderPos	;
			param.ColliderRadius=_HitParameters[i].ColliderRadius;
			param.ColliderCapsuleLength=_HitParameters[i].ColliderCapsuleLength;
			param.ColliderBoxSize=_HitParameters[i].ColliderBoxSize	;
			param.ColliderRotation=_HitParameters[i].ColliderRotation;
			param.ColliderDelay=_HitParameters[i].ColliderDelay	;
			param.ColliderLifeTime=_HitParameters[i].ColliderLifeTime;
			param.MultipleHit=_HitParameters[i].MultipleHit	;
			param.HitInterval=_HitParameters[i].HitInterval	;
       		param.KnockBack=_HitParameters[i].KnockBack;
       		param.KnockBackDec=_HitParameters[i].KnockBackDec;
            param.HitEffect=_HitParameters[i].HitEffect	;
			param.EffectSettings=_HitParameters[i].EffectSettings;
			param.TrailStartTime=_HitParameters[i].TrailStartTime;
			param.TrailEndTime=_HitParameters[i].TrailEndTime;
			param.HitSE=_HitParameters[i].HitSE;
			param.SESettings=_HitParameters[i].SESettings;
			param.HitCameraShake=_HitParameters[i].HitCameraShake;
			param._StatusSet=_HitParameters[i]._StatusSet;
			
			dest._HitParameters.Add(param);
		}
		// The boost window and rate are plain floats, so the copy holds its own values.
		dest._boostStartTime          = _boostStartTime;
		dest._boostEndTime            = _boostEndTime;
		dest._boostRate               = _boostRate;
				dest._boostRate               = _boostRate;
		
		return dest;
	}
	
	/// <summary>
	/// Fixed to Wrestle. Its Attack, unlike the shooting class, is computed from the hit list
	/// rather than read from a field.
	/// </summary>
	public override IngameDefs.ActionKind ActionKind{ get{ return IngameDefs.ActionKind.Wrestle; } }
	public override int IconNo{ get{ return _iconNo; } }
	public override float Duration{ get{ return _duration; } }
	public override float CoolTime{ get{ return _coolTime; } }
	public override int Priority{ get{ return _priority; } }
	public IngameDefs.AttackMotion Motion{ get{ return _motion; } }
	public int MotionLoopNum{ get{ return _motionLoopNum; } }
	public override bool ForCounter   { get{ return _forCounter;   } }
	public float UseDistanceNear         { get{ return _useDistanceNear;         } }
	/// <summary>
	/// The square of the near range, as in the shooting class; for example, 2 gives 4.
	/// </summary>
	public float UseDistanceNearSq       { get{ return _useDistanceNear*_useDistanceNear;         } }
	public float UseDistanceFar          { get{ return _useDistanceFar;          } }
	public float UseDistanceFarSq        { get{ return _useDistanceFar*_useDistanceFar;          } }
	/// <summary>無敵開始時刻</summary>
	public float InvincibleStartTime     { get{ return _invincibleStartTime;     } }
	/// <summary>無敵終了時刻</summary>
	public float InvincibleEndTime       { get{ return _invincibleEndTime;       } }
	/// <summary>相手の防御値を無効化して受ける体力</summary>
	public override float Patience              { get{ return _Patience;                } }
	/// <summary>
	/// Returns the live list, so changes made through it alter Attack and EnemyLv on this same
	/// instance.
	/// </summary>
	public List<ActionParamWrestleHitParameter> HitParameters                 { get {return _HitParameters ;} }
  	
	/// <summary>攻撃力（全ヒットの攻撃力の合計）</summary>
	public override float Attack {
	  	// Adds up the attack of every hit entry, so three hits of 10, 15 and 5 give 30. An empty
	  	// list gives 0, and a null list throws.
	  	get  {
	        float ret = 0.0f ;
            foreach (ActionParamWrestleHitParameter work in HitParameters){
                    ret+=work.Attack;
            }
		return ret; } 
	}
	
	//格闘では、最初のヒットの敵レベル補正値だけ見る
	public int EnemyLv{
	  	// Reads only the first hit entry, so entries with levels 2 and 5 give 2. An empty list
	  	// gives 0.
	  	get  {
	        int ret = 0 ;
            if (HitParameters.Count>0){
            ret+=HitParameters[0].EnemyLv;
            }
		return ret; } 
	}
	/// <summary>
	/// Boost window times and rate, read directly from the fields; the defaults are -1, -1 and 1.0
	/// when the values come from the initializers.
	/// </summary>
	public float BoostStartTime          { get{ return _boostStartTime;          } }
	public float BoostEndTime            { get{ return _boostEndTime;            } }
	public float BoostRate               { get{ return _boostRate;               } }
}
