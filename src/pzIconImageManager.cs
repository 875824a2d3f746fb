/*
 * Loads icon sprites from one asset bundle and caches them in static tables keyed by name. Callers
 * queue names with addReadList, set the bundle name, and start ImageLoad. They then read sprites
 * through getIconImage, which returns null for a name that is not cached or not yet loaded. A
 * single component instance is kept, and it runs the loading coroutines.
 */
using System.Collections.Generic;
using System;
using MiniJSON;
using UnityEngine.UI;
using UnityEngine;


public class pzIconImageManager : MonoBehaviour 
{
	/// <summary>
	/// The keys are bare names without the bundle prefix, so lookups in getIconImage use the same
	/// names given to addReadList.
	/// </summary>
	private static Dictionary<string, pzIconData> cacheDataTables = new Dictionary<string, pzIconData>();				// 読み込んだファイルのキャッシュ用
	private static List<string> imgReadTables = new List<string>();

	private static string AssetBundleName = null;           // アセットバンドル名

	private class pzIconData{
		public Sprite iconImg;
		public string Name;
		public bool isCreate;

		public pzIconData( string _name ){
			iconImg = null;
			Name = _name;
			isCreate = false;
		}
	}

	private static pzIconImageManager _instance = null;
	public static pzIconImageManager Instance
	{
		get { return _instance; }
	}

	// 初期化処理
	private void Awake() {
		// 重複させない
		if( _instance != null){
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		_instance = this;
	}

	//オブジェクト終了時に静的変数のインスタンスを削除する。
	void OnDestroy()
	{
		if( _instance != this){
			return;
		}
		_instance = null;
	}

	// アセットバンドル名の設定（ダウンロード時のファイル名）
	public static void setAssetBundleName( string asname ){
		AssetBundleName = asname;
	}

	public static void addReadList( string _nameID ){
		imgReadTables.Add (_nameID);
	}

	public static void clearReadList(){
		imgReadTables.Clear ();
	}

	// バックグラウンドでアセットバンドル一括ダウンロード＆読み込みスタート＆Imageに登録
	public UnityEngine.Coroutine ImageLoad()
	{
		return SetCoroutine( LoadAssetBundles() );
	}

	/// <summary>
	/// While count is below the cache size, the name is assumed loaded and the loop only waits a
	/// frame. For example, with 3 cached entries and 5 queued names, the first 3 names are skipped
	/// one frame at a time and the last 2 are loaded. A name still missing from the cache gets an
	/// empty entry at once and is then loaded. The loaded sprite replaces that entry and advances
	/// count.
	/// </summary>
	private System.Collections.IEnumerator LoadAssetBundles(){
		int count = 0;
		foreach( string name in imgReadTables )
		{
			string trgAssetName = AssetBundleName + name;

			Debug.Log( "img.trgAssetName:" + trgAssetName);

			//データが済んでいるかはcount未満かで判断をする
			if ( count < cacheDataTables.Count ) {
				count++;
				yield return null;
			} else {
				//キャッシュなし
				if (!cacheDataTables.ContainsKey (name)) {
					//もしもnameからtrgAssetNameに切り替えると、名前被りが原因で描画バグが発生する
					cacheDataTables [name] = new pzIconData (name);

					//取得予約
					yield return ModelManager.SetCoroutine (LoadAssetBundleManager.Instance.LoadSprite (
						AssetBundleName, name,
						(res) => {
							cacheDataTables [name] = new pzIconData (name);
							cacheDataTables [name].iconImg = res;
							count++;
						}));
				}
			}
		}
	}

	//画像データを取得する
	public static Sprite getIconImage( string name )
	{
		if (cacheDataTables.ContainsKey (name)) {
			pzIconData value = cacheDataTables [name];

			return value.iconImg;
		}

		return null;
	}

	/// <summary>
	/// Which MonoBehaviour to run the routine on is always _instance.
	/// Useful for managers that instantiate from a static context.
	/// </summary>
	public static Coroutine SetCoroutine(System.Collections.IEnumerator _routine)
	{
		// _instance must already exist, since a null instance would throw here.
		return _instance.StartCoroutine(_routine);
	}




}
