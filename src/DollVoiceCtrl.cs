using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps one live instance; voice clips are cached in the static dictionary, keyed by the resource
/// path of each line.
/// </summary>
public class DollVoiceCtrl : MonoBehaviour
{
    // 外部から参照できるプロパティ
    [HideInInspector]
    public static Dictionary<string, AudioClip> _Voices = new Dictionary<string, AudioClip>();

    private static string dollIDstr;
    
    // 自身のインスタンスを格納
    private static DollVoiceCtrl _instance = null;

    // 外部からが参照するプロパティ
    public static DollVoiceCtrl Instance
    {
        get
        {
            return _instance;
        }
    }
	
	private static bool initialized = false;
	
    void Awake()
    {
        // 自身のインスタンスをstaticプロパティに保存する
        if(_instance != null) {
            // A second copy destroys its whole GameObject, so nothing else may be placed on that
            // object.
            Destroy(this.gameObject);
            return;
        }
        _instance = this;
    }

    void OnDestroy()
    {
        if(_instance != this) {
            return;
        }
        // シーン遷移から参照を外す
        _instance = null;
        initialized = false;
		
		// キャッシュをクリア
        _Voices.Clear();
    }

    //音声
	public void DoVoice(string param)
	{
		//すでに鳴っている場合は鳴らさない
		if(SoundManager.IsPlayingVoice(0) == false)
		{
			// Throws KeyNotFoundException if param was never registered; a registered key whose
			// clip failed to load passes null to PlayVoice.
			SoundManager.PlayVoice(0, _Voices[param], 1.0f);
		}
	}
	
	//2しゃべり対策
	public bool IsVoice()
	{
		// Callers check this before speaking so two lines never overlap on voice channel 0.
		return SoundManager.IsPlayingVoice(0);
	}
	
    //音声キャッシュのパス格納
	public void AddVoiceCacheKey(string dollID, string[] item_params)
	{
        // キーを今の管理番から強制化
		dollIDstr = dollID;
		
        // キーを登録
        for (var i = 0; i < item_params.Length; i++ ){
            // Duplicate keys are skipped, so calling this again for the same doll keeps clips
            // already loaded.
            if (!_Voices.ContainsKey(item_params[i])){
                _Voices.Add(item_params[i], null);
            }
		}
	}
	
	//音声キャッシュ
    public IEnumerator AddVoiceCache()
    {
		// リストからセリフパスを取得
		var fileNameList = NDefine.DollFavoriteMap[dollIDstr].Voice_File;
		
		// Files load from PATH_VOICES/dollID/fileName and are keyed by the file name, the form
		// item_params use, so DoVoice finds them.
		List<string>.Enumerator enumerator = fileNameList.GetEnumerator();
		var filePath = NDefine.PATH_VOICES + "/" + dollIDstr + "/";
		
		//指定したパスにファイルが存在するか確認
        while (enumerator.MoveNext()){
			var key = enumerator.Current;
			var loadfile = Resources.LoadAsync<AudioClip>(filePath + enumerator.Current);
			// Loads one file per frame step; the coroutine must run to completion before
			// initialized becomes true.
			yield return loadfile;
			
			var loaded_prefab = loadfile.asset as AudioClip;
			if(loaded_prefab){
				// 読み込みが完了したらクラスで受け取る
				_Voices[key] = loaded_prefab;
			}
			else{
				 // A missing file leaves its entry null or absent, and loading continues with the
				 // next name.
				 Debug.LogWarning("not found : " + enumerator.Current);
			}
        }
		
		// 読み込み完了
		initialized = true;
	}
	
	//初期化完了したか
	public bool isInitialized()
	{
		// Static; OnDestroy of the live instance resets it together with the cache.
		return initialized;
	}
}
