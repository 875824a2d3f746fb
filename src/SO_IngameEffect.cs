/*
 * Keeps per-effect settings in an Inspector-filled array and turns them into a lookup by effect
 * number. Prepare builds the dictionary and must run before Get, since the dictionary is null
 * until then. Each EffectSetting carries pooling and auto-destroy values plus one prefab per
 * attribute, and GetEffect picks among those prefabs.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// エフェクトのデータベース
/// </summary>
public class SO_IngameEffect : ScriptableObject {

	/// <summary>
	/// エフェクトの設定クラス
	/// </summary>
	[System.Serializable]
	public class EffectSetting {
		public IngameDefs.IngameEffectNo	EffectNo{ get{ return _efNo; } }
		[SerializeField]
		private IngameDefs.IngameEffectNo	_efNo;

		public int							PoolNum{ get{ return _poolNum; } }
		[SerializeField]
		private int							_poolNum;

		public IngameDefs.IngameEffectUse	UseType{ get{ return _useType; } }
		[SerializeField]
		private IngameDefs.IngameEffectUse	_useType;

		public bool IsAutoDestroy{ get{ return _isAutoDestroy; } }
		[SerializeField]
		private bool						_isAutoDestroy;

		public float AutoDestroyTime{ get{ return _autoDestroyTime; } }
		[SerializeField]
		private float						_autoDestroyTime;

		public bool EnableAttribute{ get{ return _enableAttribute; } }
		[SerializeField]
		private bool						_enableAttribute;
		
		/// <summary>
		/// エフェクト参照取得
		/// </summary>
		/// <param name="atr">アトリビュート</param>
		/// <returns>エフェクト（アトリビュートによる）</returns>
		public GameObject GetEffect( Defs.Attribute atr ){
			// Any attribute outside these four cases returns null, as does a case whose prefab
			// slot was left empty.
			switch( atr ){
			case Defs.Attribute.None:	return NormalEffect;
			case Defs.Attribute.Heat:	return HeatEffect;
			case Defs.Attribute.Pulse:	return PulseEffect;
			case Defs.Attribute.Blow:	return BlowEffect;
			}

			return null;
		}

		public GameObject NormalEffect{ get{ return _normalEffect; } }
		[SerializeField]
		private GameObject					_normalEffect;

		public GameObject HeatEffect{ get{ return _heatEffect; } }
		[SerializeField]
		private GameObject					_heatEffect;

		public GameObject PulseEffect{ get{ return _pulseEffect; } }
		[SerializeField]
		private GameObject					_pulseEffect;

		public GameObject BlowEffect{ get{ return _blowEffect; } }
		[SerializeField]
		private GameObject					_blowEffect;
	}
	
	[SerializeField] private EffectSetting[]	_settings;
	
	private Dictionary<IngameDefs.IngameEffectNo, EffectSetting>	dicEffect;

	/// <summary>
	/// 情報の準備
	/// </summary>
	public void Prepare(){
		// Because each call creates a new dictionary, a repeat Prepare rebuilds from _settings
		// instead of adding duplicates.
		dicEffect = new Dictionary<IngameDefs.IngameEffectNo, EffectSetting>();

		for( int i=0; i<_settings.Length; ++i ){
			// Dictionary.Add throws ArgumentException on a repeated key, so every EffectNo may
			// appear only once in _settings.
			dicEffect.Add( _settings[i].EffectNo, _settings[i] );
		}
	}

	/// <summary>
	/// 情報取得
	/// </summary>
	/// <param name="_efNo">エフェクト番号</param>
	public EffectSetting Get( IngameDefs.IngameEffectNo _efNo ){
		EffectSetting st;
		// An effect number that Prepare did not add yields null rather than an exception.
		if( dicEffect.TryGetValue( _efNo, out st ) ){
			return st;
		}
		return null;
	}
}
