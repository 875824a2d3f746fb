using UnityEngine;

/// <summary>
/// シングルトンモノビヘイビア Scriptsの元となるクラス
/// T : スクリプト名
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
	/// <summary>
	/// シングルトンオブジェクト
	/// </summary>	
	protected static T instance;

	/// <summary>
	/// Awake時に呼ばれる処理
	/// </summary>
	protected abstract void initOnAwake();

	/// <summary>
	/// シーン間でインスタンスを保持するかどうか
	/// </summary>
	public bool m_DontDestroyFlag = true;

	/// <summary>
	/// インスタンス取得用プロパティ
	/// </summary>	
	public static T Instance {
		get { 
			if( instance == null ) {
				// A lazy lookup finds an instance even when Instance is read before that object's
				// Awake has run. It returns null, and logs, if none exists.
				instance = (T)FindObjectOfType (typeof (T));
				if (instance == null) {
					Debug.LogError (typeof (T) + " is not found. You must attach it to somewhere");
				}
			}
			return instance;	
		}
	}

	/// <summary>
	/// Awake時に実行される処理
	/// </summary>
	protected void Awake () {
		// A duplicate returns here, having destroyed its GameObject, so initOnAwake runs only on
		// the kept instance.
		if( !CheckInstance() ) {
			return;	
		}
		if( m_DontDestroyFlag ) {
			// This passes the component, and Unity keeps the whole root GameObject alive across
			// scene loads.
			DontDestroyOnLoad (this);
		}
		initOnAwake ();
	}
	
	/// <summary>
	/// 他に同クラスのインスタンスがあったら破棄処理
	/// </summary>
	protected bool CheckInstance()
	{
		if( instance == null ) {
			instance = (T)this;
			return true;
		}
		// This is true when the static was set earlier by the lazy Instance lookup that found this
		// same object.
		if( Instance == this ) return true;
		Destroy (gameObject);
		return false;
	}

	/// <summary>
	/// 破棄時の処理
	/// </summary>
	protected void OnDestoy() {
		instance = null;
	}
}
