/*
 * Loads assets and scenes from asset bundles through AssetBundleManager, as a singleton that
 * survives scene loads. Start runs InitializeRoutine, which waits for MainSystem.Loaded, then
 * loads the manifest until it succeeds, running ErrorHandling after each failure, and only then
 * sets _isInitialize. The public Load methods are coroutines that funnel into LoadObjectAsync or
 * LoadSceneAsync. Those wait for _isInitialize, retry failed loads after ErrorHandling, and hand
 * the result to a callback. ErrorHandling waits until SetErrorEnable clears _errorWait, and shares
 * _downLoadError so that failures happening together show only one retry dialog.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AssetBundles;

public class LoadAssetBundleManager : SingletonMonoBehaviour<LoadAssetBundleManager> {

	public const  string AssetBundlesOutputPath = "/AssetBundles/";
	private const  string   SceneBundleName = "scene_bundle";

	/// <summary>
	/// Stays false until the manifest has loaded; every load waits on it, and isInitialize exposes
	/// it.
	/// </summary>
	private bool        _isInitialize;
	/// <summary>
	/// True while one ErrorHandling run owns the retry dialog; other failing loads wait until it
	/// turns false again.
	/// </summary>
	private bool        _downLoadError;
	/// <summary>
	/// While true, ErrorHandling holds every failure without showing anything; only SetErrorEnable
	/// releases it.
	/// </summary>
	private bool        _errorWait = false;
	
	protected override void initOnAwake ()
	{
	}
	
	void Start()
	{
		Initialize();
	}
	
	public void Initialize()
	{
		StartCoroutine(InitializeRoutine());
	}
	
	protected IEnumerator InitializeRoutine()
	{
		// Resets state and drops any earlier manifest, so calling the public Initialize again
		// reloads from the start and blocks loads until it finishes.
		_isInitialize = false;
		_errorWait = true;
		AssetBundleManager.AssetBundleManifestObject = null;
		
		// Keeps the manager, its coroutines and their callbacks alive across scene changes.
		DontDestroyOnLoad( gameObject );
		
		while(!MainSystem.Loaded)
		{
			yield return null;
		}
		
		AssetBundleManager.SetDevelopmentAssetBundleServer();
		
		bool loading = true;
		bool retry = false;
		
		while(loading)
		{
			// After the first failure, retry is passed as true. A null request means there is
			// nothing to wait for, so IsInitialized is checked at once.
			AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize(retry);
			
			if (request != null)
				yield return StartCoroutine(request);
			
			if (!AssetBundleManager.IsInitialized)
			{
				// Waits for the error flow, which may involve the user pressing retry, before the
				// next attempt; the loop only ends once initialization succeeds.
				yield return SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.StartCoroutine( ErrorHandling() );
				retry = true;
			}
			else
			{
				loading=false;
			}

		}
		
		_isInitialize = true;
	}

	private IEnumerator ErrorHandling()
	{
		while(_errorWait)
		{
			yield return null;
		}
		
		// If a dialog other than the retry dialog is up, wait until it closes or becomes a retry
		// dialog, reset the error and return without opening a second dialog; the caller's loop
		// then tries again.
		if ( SystemDialog.Instance.IsOpen || SystemDialog.Instance.IsExecuting )
		{
			if ( SystemDialog.Instance.CurrentType != Defs.SystemDialogType.Retry)
			{
				while (SystemDialog.Instance.IsOpen || SystemDialog.Instance.IsExecuting)
				{
					if(SystemDialog.Instance.CurrentType == Defs.SystemDialogType.Retry)
						break;	
					yield return null;
				}
				
				AssetBundleManager.ErrorReset();
				yield break;
			}
		}

		// The first failing caller claims _downLoadError and owns the retry dialog.
		if ( !_downLoadError )
		{
			_downLoadError = true;
			
			bool open = true;
			// The callback clears open when the user presses retry.
			SystemDialog.Instance.OpenRetry( ()=>{ open = false;} );
			// Leaves the loop once retry is pressed, or once no dialog is open or executing; waits
			// while the retry dialog is still open or another dialog is busy.
			while( true )
			{
				if ( SystemDialog.Instance.CurrentType == Defs.SystemDialogType.Retry )
				{
					if ( open )
					{
						yield return null;
					}
					else
					{
						break;
					}
				}
				else if( SystemDialog.Instance.IsOpen || SystemDialog.Instance.IsExecuting )
				{
					yield return null;	
				}
				else
				{
					break;
				}
			}
			
			
			// The error is reset and _downLoadError released only after the dialog has fully
			// closed, so waiting callers resume after it.
			SystemDialog.Instance.OnRetryFinish();
			
			while( SystemDialog.Instance.IsOpen )
			{
				yield return null;
			}
			
			AssetBundleManager.ErrorReset();
			_downLoadError = false;
		}
		else
		{
			// Other callers that failed meanwhile wait for the owner to finish, then return so
			// that their own loops retry.
			while (_downLoadError)
			{
				yield return null;
			}
		}
		
		yield break;
	}
	
	public void SetErrorEnable()
	{
		_errorWait = false;
	}
	
	/// <summary>
	/// Retries until the asset is found, so the callback runs exactly once and only with a non-null
	/// asset. With instantiate_flag, the callback receives a new instance instead of the asset
	/// itself.
	/// </summary>
	private IEnumerator LoadObjectAsync<T>( string assetBundleName, string assetName, bool instantiate_flag, Action<T> callback , bool auto_unload = true) where T : UnityEngine.Object
	{
		while(!_isInitialize)
		{
			yield return null;
		}
		
		bool loading = true;
		bool retry = false;
		
		while(loading)
		{
			AssetBundleLoadAssetOperation request = AssetBundleManager.LoadAssetAsync (assetBundleName, assetName, typeof(T), retry);
			
			// A null request goes through ErrorHandling and loops again; retry keeps its current
			// value.
			if (request == null)
			{
				yield return SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.StartCoroutine( ErrorHandling() );
			}
			else
			{
				yield return StartCoroutine(request);
				
				T prefab	= request.GetAsset<T>();
				
				if(prefab != null)
				{
					if(instantiate_flag)
					{
						callback( Instantiate(prefab) as T );
					}
					else
					{
						callback( prefab );
					}
					
					// The bundle is unloaded right after the callback returns. When auto_unload is
					// false, the caller must release it with the matching UnLoad method.
					if(auto_unload)	{AssetBundleManager.UnloadAssetBundle( assetBundleName );}
				}
				else
				{
					// A missing asset is logged and then handled like a failed request, but the
					// next attempt passes retry as true.
					Debug.LogError("LoadObjectAsync:"+assetName+"is Not Found!!");
					yield return SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.StartCoroutine(ErrorHandling());
					retry = true;
					continue;
				}
				
				loading = false;
			}
		}
	}
	
	/// <summary>
	/// Overload that never instantiates and passes the loaded asset itself to the callback.
	/// </summary>
	private IEnumerator LoadObjectAsync<T>( string assetBundleName, string assetName, Action<T> callback, bool auto_unload = true) where T : UnityEngine.Object
	{
		return LoadObjectAsync<T>(assetBundleName,assetName,false,callback,auto_unload);
	}
	
	/// <summary>
	/// For a non-additive load, the current scene is unloaded first. Any already loaded scene
	/// bundle is then unloaded together with its objects and released from the manager, so the new
	/// level loads from a fresh copy of the bundle.
	/// </summary>
	private IEnumerator LoadSceneAsync( string sceneName, bool isAdditive, Action callback )
	{
		while(!_isInitialize)
		{
			yield return null;
		}

		if(!isAdditive)
		{
			yield return SceneChangeManager.UnloadCurrentScene();
		}
		
		string error;
		LoadedAssetBundle bundleContainer = AssetBundleManager.GetLoadedAssetBundle(SceneBundleName, out error);
		if(bundleContainer != null){
			Debug.Log("<color=yellow>Unload True</color>");
			bundleContainer.m_AssetBundle.Unload(true);
			AssetBundleManager.UnloadAssetBundle(SceneBundleName);
		}

		AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(SceneBundleName, sceneName, isAdditive);
		StartCoroutine(request);

		// The operation runs as its own coroutine; this loop polls it until it is done.
		while ( ! request.IsDone() ) {
			yield return null;
		}

		if (request == null)
		{
			yield return SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.StartCoroutine( ErrorHandling() );
			yield break;
		}
		// The callback is optional; LoadScene passes null by default.
		if(callback != null)
		{
			callback();
		}
	}

	public IEnumerator LoadPrefab( string assetBundleName, string prefabName, Action<GameObject> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<GameObject> (assetBundleName, prefabName, false, callback, auto_unload));
	}
	
	public IEnumerator LoadScriptableObject( string assetBundleName, string objectName, Action<ScriptableObject> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<ScriptableObject> (assetBundleName, objectName, callback, auto_unload));
	}
	
	/// <summary>
	/// Example: "ch0012_a" gives chName "ch0012", the first six characters, and txName "tx0012_a",
	/// because Replace changes every "ch". The loads come from bundles "chara_texture/tx0012_a" and
	/// "adv/ch0012_adv". Names shorter than six characters make Substring throw.
	/// </summary>
	public IEnumerator LoadCharaAdv( string prefabName, Action<GameObject> callback, bool auto_unload = true)
	{
		string chName		= prefabName.Substring(0,6);
		string txName		= prefabName.Replace("ch","tx");
		
		Texture tex			= null;
		// Both loads start at once and run side by side. The texture load always uses the default
		// auto-unload, while the adv prefab is instantiated and follows auto_unload.
		Coroutine crtex		= StartCoroutine( LoadObjectAsync<Texture>( "chara_texture/"+txName, txName, (Texture retTexture)=>{tex = retTexture;} ) );
		
		GameObject obj		= null;
		Coroutine crobj		= StartCoroutine( LoadObjectAsync<GameObject>( "adv/"+chName+"_adv", chName+"_adv", true, ( GameObject retObj ) =>{ obj = retObj; }, auto_unload ));
		
		// Waiting on both coroutines ensures that obj and tex are set before the texture is
		// attached to the CharaAdvSetting component.
		yield return crtex;
		yield return crobj;

		var st = obj.GetComponent<CharaAdvSetting>();
		st.texture = tex;

		callback( obj );
		
		yield break;
	}
	
	public void UnLoadCharaAdv( string prefabName )
	{
		AssetBundleManager.UnloadAssetBundle( prefabName + "_adv" );
	}
	
	// chara_icon1 -------------------------------------------------------------------------------
	public IEnumerator LoadCharaIcon( string prefabName, Action<Sprite> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> ("chara_icon1", prefabName, callback, auto_unload));
	}
	
	public void UnLoadCharaIcon( string prefabName )
	{
		AssetBundleManager.UnloadAssetBundle( "chara_icon1" );
	}

	// parts_icon1 -------------------------------------------------------------------------------
	public IEnumerator LoadPartsIcon( MasterDataModel.MstParts mst, Defs.PartsType partsType, Defs.PartsSizeType size, Action<Sprite> callback, bool auto_unload = true)
	{
		string partsAssetName = LoadPartsAssetName(mst, partsType, size);
		yield return StartCoroutine(LoadPartsIcon (partsAssetName, callback, auto_unload));
	}
	
	public IEnumerator LoadPartsIcon( string partsName, Action<Sprite> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> ("parts_icon1", partsName, callback, auto_unload));
	}
	
	public IEnumerator LoadPartsIcon( string assetBundleName, string assetName, Action<Sprite> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> (assetBundleName, assetName, callback, auto_unload));
	}
	
	/// <summary>
	/// A nonzero connector_id uses mst.icon, falling back to the generated name when icon is
	/// "icon_test" or "0". Example: partsType 3 and size 1 generate "pa03_01"; D2 pads to at least
	/// two digits, so 123 stays "123". isThumb only rewrites names containing "icon_pa2".
	/// </summary>
	public string LoadPartsAssetName( MasterDataModel.MstParts mst, Defs.PartsType partsType, Defs.PartsSizeType size, bool isThumb = false )
	{
		string partsAssetName = String.Empty;
		
		if(mst.connector_id != 0)
		{
			//アップデートデータにしか持たないカラムなので、無い場合の対策用
			partsAssetName = mst.icon;
			
			//指定無し時の対策(無ければ0が入るので)
			if(partsAssetName == "icon_test" || partsAssetName == "0")
			{
				partsAssetName = "pa"+String.Format("{0:D2}",(int)partsType)+"_"+String.Format("{0:D2}",(int)size);
			}
			
			if(isThumb)
			{
				//ガチャ用のアイコンがあるとき
				partsAssetName = partsAssetName.Replace("icon_pa2","gacha_pa2");
			}
		}
		else
		{
			partsAssetName = "pa"+String.Format("{0:D2}",(int)partsType)+"_"+String.Format("{0:D2}",(int)size);
		}
		
		return partsAssetName;
	}
	
	/// <summary>
	/// Calls UnloadAssetBundle unload_cnt times on the shared bundle name; zero or a negative count
	/// does nothing.
	/// </summary>
	public void UnLoadPartsIcon( int unload_cnt = 1 )
	{
		for( int cnt = 0; cnt < unload_cnt; cnt++ )
		{
			AssetBundleManager.UnloadAssetBundle( "parts_icon1" );
		}
	}
	
	// Sprite
	public IEnumerator LoadSprite( string assetBundleName, string assetName, Action<Sprite> callback, bool isAuto = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> (assetBundleName, assetName, callback, isAuto));
	}
	
	public void UnLoadSprite( string name )
	{
		AssetBundleManager.UnloadAssetBundle( name );
	}
	
	// adv (ADVの演出で使う画像。背景はコミュ画面と同じadv_bg1)
	public IEnumerator LoadItemImage( string assetName, Action<Sprite> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> ("adv_item1", assetName, callback, auto_unload));
	}
	
	public IEnumerator LoadCharaImage( string assetName, Action<Sprite> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> ("adv_chara1", assetName, callback, auto_unload));
	}
	
	public IEnumerator LoadBgImage( string assetName, Action<Sprite> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> ("adv_bg1", assetName, callback, auto_unload));
	}
	
	public IEnumerator LoadTexture( string assetBundleName, string assetName, Action<Texture> callback, bool isAuto = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Texture> (assetBundleName, assetName, callback, isAuto));
	}
	
	public void UnLoadTexture( string name )
	{
		AssetBundleManager.UnloadAssetBundle( name );
	}
	
	// bgm (audio AudioClip)
	public IEnumerator LoadBGM( string name, Action<AudioClip> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<AudioClip> ("bgm/"+name, name, callback, auto_unload));
	}
	
	public void UnLoadBGM( string name )
	{
		AssetBundleManager.UnloadAssetBundle( name );
	}
	
	// loadingbg (渡すテクスチャ名ではなく、スプライト名を渡す必要がある)
	public IEnumerator LoadLoadingBG( string fileName, Action<Sprite> callback, bool auto_unload = true)
	{
		// The bundle path and the asset name are both built from fileName.
		yield return StartCoroutine(LoadObjectAsync<Sprite> ("loadingbg/"+fileName, fileName, callback, auto_unload));
	}
	
	public void UnLoadLoadingBG( string fileName )
	{
		AssetBundleManager.UnloadAssetBundle( "loadingbg/"+fileName );
	}
		
	public IEnumerator LoadGachaBanner( string assetName, Action<Sprite> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<Sprite> ( "gacha_banner", assetName, callback, auto_unload));
	}
	
	public void UnLoadGachaBanner( int unload_cnt = 1 )
	{
		for( int cnt = 0; cnt < unload_cnt; cnt++ )
		{
			AssetBundleManager.UnloadAssetBundle( "gacha_banner" );
		}
	}
	
	// se
	public IEnumerator LoadSE( string name, Action<AudioClip> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<AudioClip> ("se", name, callback, auto_unload));
	}
	
	public void UnLoadSE( int unload_cnt = 1 )
	{
		for( int cnt = 0; cnt < unload_cnt; cnt++ )
		{
			AssetBundleManager.UnloadAssetBundle( "se" );
		}
	}
	
	// voice
	public IEnumerator LoadVoice( string name, Action<AudioClip> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<AudioClip> ("voice", name, callback, auto_unload));
	}
	
	public void UnLoadVoice( int unload_cnt = 1 )
	{
		for( int cnt = 0; cnt < unload_cnt; cnt++ )
		{
			AssetBundleManager.UnloadAssetBundle( "voice" );
		}
	}
	
	//サウンドエンジンが直で読めるものを指定するとき(フォルダ名/ファイル名)」で指定
	public IEnumerator LoadAudioClip( string assetBundleName, string assetName, Action<AudioClip> callback, bool isAuto = true)
	{
		yield return StartCoroutine(LoadObjectAsync<AudioClip> (assetBundleName, assetName, callback, isAuto));
	}
	
	public void UnLoadAudioClip( string assetBundleName )
	{
		AssetBundleManager.UnloadAssetBundle( assetBundleName );
	}
	
	//TextAsset
	public IEnumerator LoadTextAsset( string assetBundleName, string assetName, Action<TextAsset> callback, bool auto_unload = true)
	{
		yield return StartCoroutine(LoadObjectAsync<TextAsset> (assetBundleName, assetName, callback, auto_unload));
	}
	
	public void UnLoadTextAsset( string assetBundleName )
	{
		AssetBundleManager.UnloadAssetBundle( assetBundleName );
	}
	
	/// <summary>
	/// Returns the Coroutine so that callers can yield on the whole scene load.
	/// </summary>
	public Coroutine LoadScene( string sceneName, bool isAdditive, Action callback = null)
	{
	  return StartCoroutine(LoadSceneAsync(sceneName, isAdditive, callback));
	}
	
	public void UnloadScene( string assetBundleName )
	{
		AssetBundleManager.UnloadAssetBundle( assetBundleName );
	}
	
	public void UnloadAssetBundle( string assetBundleName )
	{
		AssetBundleManager.UnloadAssetBundle( assetBundleName );
	}
	
	//キャッシュ(新たなアップロード時、再度読み込みさせるために)クリア用
	public IEnumerator CachClear()
	{
		// Caching is only usable once ready. CleanCache deletes cached bundles so that later loads
		// download them again.
		while (!Caching.ready)
		{
			yield return null;
		}
		
		Caching.CleanCache();   // デフォルトの捨て方
		Debug.Log("LoadAssetBundleManager CachClear Finish");
		yield break;
	}
	
	public bool isInitialize
	{
		get
		{
			return _isInitialize;
		}
	}
}
