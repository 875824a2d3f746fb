/*
 * Loads drama scripts from XML and runs their orders through a singleton that stays alive across
 * scenes. Start marks the object DontDestroyOnLoad and then deactivates it; LoadScript reactivates
 * it, deserializes a DramaScript into the shared static _LoadedScript and builds the id and
 * category lookups. ExecuteScript must come after a load: it runs each order's command in sequence
 * and deactivates the object at the end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

public class DramaSystem : MonoBehaviour
{
#region define
	// スクリプトのパス
	private const string SCRIPT_PATH	= "xml/";

	// スクリプトのファイル名の拡張子
	private const string SCRIPT_TYPE	= ".xml";
#endregion

#region static member
	// シングルトンインスタンス
	private static DramaSystem _instance;

	// ゲームオブジェクト
	private static GameObject __GObj;
#endregion

#region property
	/// <summary>
	/// Awake sets this when it runs first; otherwise the first access looks for a DramaSystem in
	/// the scene, and the result may be null.
	/// </summary>
	public static DramaSystem Instance{ get{
	 if( _instance == null ){
		//シーン中から対象クラスを探す
		_instance = FindObjectOfType(typeof(DramaSystem)) as DramaSystem;
	 }
	 return _instance;
	}}
	
	/// <summary>
	/// Cached on first use; it throws if no DramaSystem instance can be found.
	/// </summary>
	private static GameObject GObj { get {
		if( __GObj == null ){
			__GObj = Instance.gameObject;
		}
		return __GObj;
	}}

	[SerializeField]private string _DebugExecScript;
	public static string DebugExecScript { get { return Instance._DebugExecScript; } }

	// 初期化完了しているかどうか
	private bool isInitialized;
	public static bool IsInitialized { get {
		if( _instance == null ) return false;
		return _instance.isInitialized;
	}}


	// IDとオーダーのインデックスのリスト
	private Dictionary<int, int> iIdIndexList;

	// カテゴリIDとオーダーのIDのリスト
	public Dictionary<int, int> iCategoryIdIndexList;

	private int _AllScriptCount;
#endregion

#region common method
	void Awake()
	{
		//ゲーム起動直後に生成する
		if( _instance == null ){
			_instance = this;
		}

		isInitialized = false;
	}

	void OnDestroy ()
	{
		_instance = null;
	}

	IEnumerator Start ()
	{
		isInitialized = false;

		// シーンをまたいでオブジェクトが消えないようにする
		DontDestroyOnLoad( GObj );
		
		// Stays inactive until LoadScript, which switches it back on.
		GObj.SetActive(false);

		isInitialized = true;
		yield break;
	}

	void Update ()
	{
		if( isInitialized == false )
		{
			return;
		}
	}
#endregion

#region static method
	/// <summary>
	/// Returns true for every name, whether or not such a script exists.
	/// </summary>
	public static bool CheckExistScript( string _script )
	{
		return true;
	}

	// スクリプトを読み込む前準備
	// テキストファイルのパス
	public static Coroutine LoadScript( string _script )
	{
		// Unity cannot start a coroutine on an inactive GameObject, so the object is activated
		// first.
		GObj.SetActive(true);

		return Instance.StartCoroutine( LoadScriptCR(_script) );
	}

	private static DramaScript _LoadedScript;

	private static IEnumerator LoadScriptCR( string _script )
	{
		_LoadedScript = null;

		System.Xml.Serialization.XmlRootAttribute xRoot = new System.Xml.Serialization.XmlRootAttribute();
		xRoot.ElementName = "Dramascript";
		xRoot.IsNullable = true;
		XmlSerializer serializer = new XmlSerializer(typeof(DramaScript),xRoot);
	
		// Loads from Resources under "xml/" with no extension; the call throws if the asset is
		// missing, because text is then null.
		TextAsset text = Resources.Load( DramaSystem.SCRIPT_PATH + _script, typeof(TextAsset) ) as TextAsset;
		TextReader reader = new StringReader( text.text );

		_LoadedScript = serializer.Deserialize( reader ) as DramaScript;

		Instance.iIdIndexList = new Dictionary<int, int>();
		Instance.iCategoryIdIndexList = new Dictionary<int, int>();

		// Example: rows (id 5, cat 1), (id 7, cat 1), (id 9, cat 2) give ids {5:0, 7:1, 9:2} and
		// categories {1:5, 2:9}; with duplicate ids the later index wins, while each category
		// keeps the i_id of its first row.
		for( int i=0; i<DramaSystem.ScriptOrders.Length; i++ )
		{
			Instance.iIdIndexList[ DramaSystem.ScriptOrders[i].i_id ] = i;
			if( !Instance.iCategoryIdIndexList.ContainsKey( DramaSystem.ScriptOrders[i].i_category_id ) )
			{
				Instance.iCategoryIdIndexList[ DramaSystem.ScriptOrders[i].i_category_id ] = DramaSystem.ScriptOrders[i].i_id;
			}
		}

		reader.Close();
		
		yield break;
	}

	// スクリプトを読み込む前準備
	// テキストファイルのパス
	public static Coroutine LoadScript( TextAsset _script )
	{
		GObj.SetActive(true);

		return Instance.StartCoroutine( LoadScriptCR(_script) );
	}

	/// <summary>
	/// Same as the string version, except the caller supplies the TextAsset directly.
	/// </summary>
	private static IEnumerator LoadScriptCR( TextAsset _script )
	{
		_LoadedScript = null;

		System.Xml.Serialization.XmlRootAttribute xRoot = new System.Xml.Serialization.XmlRootAttribute();
		xRoot.ElementName = "Dramascript";
		xRoot.IsNullable = true;
		XmlSerializer serializer = new XmlSerializer(typeof(DramaScript),xRoot);
	
		TextAsset text = _script;
		TextReader reader = new StringReader( text.text );

		_LoadedScript = serializer.Deserialize( reader ) as DramaScript;

		Instance.iIdIndexList = new Dictionary<int, int>();
		Instance.iCategoryIdIndexList = new Dictionary<int, int>();

		for( int i=0; i<DramaSystem.ScriptOrders.Length; i++ )
		{
			Instance.iIdIndexList[ DramaSystem.ScriptOrders[i].i_id ] = i;
			if( !Instance.iCategoryIdIndexList.ContainsKey( DramaSystem.ScriptOrders[i].i_category_id ) )
			{
				Instance.iCategoryIdIndexList[ DramaSystem.ScriptOrders[i].i_category_id ] = DramaSystem.ScriptOrders[i].i_id;
			}
		}

		reader.Close();
		
		yield break;
	}

	/// <summary>
	/// Throws KeyNotFoundException if the id was not in the loaded script.
	/// </summary>
	public static int GetScriptOrdersIndexAsIID( int id )
	{
		return Instance.iIdIndexList[id];
	}

	/// <summary>
	/// The value returned is an order's i_id, not an array index.
	/// </summary>
	public static int GetScriptOrdersIndexAsICategoryID( int id )
	{
		return Instance.iCategoryIdIndexList[id];
	}

	public static Dictionary<int, int> GetScriptOrdersIndexList( )
	{
		return Instance.iCategoryIdIndexList;
	}

	/// <summary>
	/// Throws if no script has been loaded yet.
	/// </summary>
	public static DramaScript.Order[] ScriptOrders
	{
		get {
			return _LoadedScript.ScriptOrders;
		}
	}

	// 全データ読み込み後、スクリプトを実行
	public static Coroutine ExecuteScript()
	{
		return Instance.StartCoroutine( ExecuteScriptCR(_LoadedScript) );
	}

	/// <summary>
	/// Orders run one after another; each waits for its command's coroutine before the next begins.
	/// </summary>
	private static IEnumerator ExecuteScriptCR( DramaScript _script )
	{
		foreach( DramaScript.Order od in _script.ScriptOrders )
		{

			System.Func<DramaScript.Order, Coroutine> command = GetCommand( od.i_id );

			// For FallBack this yields null, which waits one frame.
			yield return command(od);
		}


		GObj.SetActive(false);

		yield break;

	}

	private static System.Func<DramaScript.Order, Coroutine> GetCommand( int _orderID )
	{
		switch( _orderID )
		{
		// Only i_id 100 maps to a command; every other id falls back.
		case 100:
			return SetMessage;

		default:
			return FallBack;
		}
	}

	private static Coroutine SetMessage( DramaScript.Order _order )
	{
		return Instance.StartCoroutine( SetMessageCR(_order) );
	}

	private static IEnumerator SetMessageCR( DramaScript.Order _order )
	{
		yield break;
	}

	private static Coroutine FallBack( DramaScript.Order _order )
	{
		return null;
	}
#endregion

}
