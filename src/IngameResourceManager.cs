/*
 * Loads in-game assets from asset bundles, keeps them for lookup and releases them again. Each
 * public static member forwards to the singleton Instance, and a Load call that finds nothing
 * cached starts a coroutine on LoadAssetBundleManager or SoundManager whose callback stores the
 * result, so callers poll IsLoading or a per-kind IsLoading property before reading through the
 * matching Get member or static property. Pending work is tracked by counters for characters,
 * brooms, stage data, voices and sound, and by single flags for layouts, param, effect and
 * tutorial. Unload releases every kind except stage asset bundles, which UnloadStageAssetBundle
 * handles and which must come before UnloadStageParts. The param, effect and tutorial copies sit
 * in static fields that OnDestroy clears.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// ゲーム内で使われるリソースを管理する
/// </summary>
public class IngameResourceManager : IngameSingletonBase<IngameResourceManager>
{
    static readonly string CharaDataFolder = "ingame/chara/";
    /// <summary>
    /// Key reserved in charaResources to mark that the common character resource was requested; it
    /// never receives a value, because the loaded common object goes into CharaCommonResource
    /// instead. It lies outside GetCharacterID's results while cid stays below 100000.
    /// </summary>
    const int CharaCommonID = 10000000;
    const string CharaCommonResourceName = "character_common";

    static readonly string BroomDataFolder = "ingame/broom/";

    static readonly string StageDataFolder = "ingame/stage/";
    const string StageLayoutResourceName = "stagelayout";

    static readonly string ParamDataFolder = "ingame/param/";
    const string ParamResourceName = "ingame_param";

    static readonly string VoiceDataFolder = "ingame/voice/";

    static readonly string EffectDataFolder = "ingame/effect/";
    const string EffectResourceName = "effect_resource";

    static readonly string TutorialDataFolder = "ingame/tutorial/";
    const string TutorialResourceName = "tutorial_data";

    [SerializeField]
    Font _defaultFont;

    #region 動的ロード

    #region キャラクター

    /// <summary>
    /// Null until the first LoadCharacter. A key is added with a null value as soon as its load
    /// starts and is filled by the load callback, so a present key means requested, not necessarily
    /// ready.
    /// </summary>
    Dictionary<int, PlayerDataHolder> charaResources = null;
    /// <summary>
    /// Same request-then-fill scheme as charaResources, but the values are prefabs stored as the
    /// loader returns them, without Instantiate.
    /// </summary>
    Dictionary<int, GameObject> broomResources = null;

    #endregion

    #region ステージ

    /// <summary>
    /// Set only when the common data load completes; UnloadStageAssetBundleInternal uses it to name
    /// the common bundle to unload.
    /// </summary>
    string stageCommonBundleName = null;
    /// <summary>
    /// Keyed by prefab name; each value keeps its bundle name so the bundle can be unloaded later
    /// even if the prefab never arrived.
    /// </summary>
    Dictionary<string, StagePartsResource> stageResources = null;

    #endregion

    #endregion

    #region 静的ロード

    #region ステージ

    Dictionary<string, TextAsset> stageLayoutResources = new Dictionary<string, TextAsset>();
    /// <summary>
    /// One flag for all layouts, so only one layout load can be in flight at a time.
    /// </summary>
    bool loadingStageLayout = false;

    #endregion

    #region パラメータ

    /// <summary>
    /// Static, so IngameParam can return it without touching Instance; OnDestroy drops the
    /// reference.
    /// </summary>
    static SO_IngameParam ingameParam = null;
    bool loadingParam = false;

    #endregion

    #region ボイス

    /// <summary>
    /// Keyed by character ID; the inner dictionary is added empty when loading starts and filled
    /// clip by clip by LoadVoiceRoutine.
    /// </summary>
    Dictionary<int, Dictionary<IngameDefs.IngameVoiceNo, AudioClip>> audioClipDic = new Dictionary<int, Dictionary<IngameDefs.IngameVoiceNo, AudioClip>>();
    /// <summary>
    /// ボイスの読み込まれた数
    /// </summary>
    int loadingVoiceCount = 0;

    #endregion

    #region サウンド

    /// <summary>
    /// サウンドの読み込まれた数
    /// </summary>
    int loadingSoundCount = 0;
    /// <summary>
    /// Remembers the BGM that LoadBGMRoutine loaded so UnloadSoundInternal can release it.
    /// </summary>
    BgmNo loadingBgm = BgmNo.None;
    /// <summary>
    /// 74 entries, shared out among four coroutines by LoadSoundInternal and unloaded one by one in
    /// UnloadSoundInternal.
    /// </summary>
    List<SeNo> IngameSEList = new List<SeNo>()
    {
        SeNo.se101, SeNo.se113, SeNo.se115, SeNo.se116, SeNo.se117, SeNo.se118,
        SeNo.se120, SeNo.se121, SeNo.se122, SeNo.se123, SeNo.se124, SeNo.se125, SeNo.se126, SeNo.se127,
        SeNo.se240, SeNo.se241, SeNo.se242, SeNo.se243, SeNo.se244, SeNo.se245, SeNo.se246, SeNo.se247, SeNo.se248, SeNo.se249,
        SeNo.se250, SeNo.se251, SeNo.se252, SeNo.se253, SeNo.se254, SeNo.se255, SeNo.se256, SeNo.se257, SeNo.se258, SeNo.se259,
        SeNo.se260, SeNo.se261, SeNo.se262, SeNo.se263, SeNo.se264, SeNo.se265, SeNo.se266, SeNo.se267, SeNo.se268, SeNo.se269,
        SeNo.se270, SeNo.se271, SeNo.se272, SeNo.se273, SeNo.se274, SeNo.se275, SeNo.se276, SeNo.se277, SeNo.se278, SeNo.se279,
        SeNo.se280, SeNo.se281, SeNo.se282, SeNo.se283, SeNo.se284, SeNo.se285, SeNo.se286, SeNo.se287, SeNo.se288, SeNo.se289,
        SeNo.se290, SeNo.se291, SeNo.se292, SeNo.se293, SeNo.se294, SeNo.se295, SeNo.se296, SeNo.se297, SeNo.se298, SeNo.se299
    };

    #endregion

    #region エフェクト

    /// <summary>
    /// Static like ingameParam and read through EffectResource; tutorialResouce below follows the
    /// same pattern.
    /// </summary>
    static SO_IngameEffectResource effectResouce = null;
    bool loadingEffect = false;

    #endregion

    #region チュートリアル

    static SO_TutorialData tutorialResouce = null;
    bool loadingTutorial = false;

    #endregion

    #endregion

    /// <summary>
    /// The static fields would otherwise outlive this instance; nulling them lets the next
    /// instance's Load calls pass their null checks and load again. Only the references are dropped
    /// here; Destroy is not called on the objects.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        ingameParam = null;
        effectResouce = null;
        tutorialResouce = null;
    }

    #region 共通リソース

    public static Font DefaultFont
    {
        get
        {
            // Reads a serialized field, so the font is whatever is assigned on the singleton's
            // component in the Inspector.
            return Instance._defaultFont;
        }
    }

    #endregion

    #region アンロード関連

    /// <summary>
    /// ステージ固有以外のアンロード
    /// </summary>
    public static void Unload()
    {
        // Stage asset bundles are not released here; UnloadStageAssetBundle has to run before
        // this, because UnloadStageParts empties stageResources and nulls StageCommonData, which
        // that method relies on.
        UnloadCharacter();
        UnloadBroom();
        UnloadStageParts();
        UnloadParam();
        UnloadSound();
        UnloadVoice();
        UnloadStageLayouts();
        UnloadEffect();
        UnloadTutorial();
    }

    #endregion

    #region 読み込み中判定

    /// <summary>
    /// ローディング中か
    /// </summary>
    public static bool IsLoading
    {
        get
        {
            // Becomes false only after every started load has cleared its counter or flag, which
            // happens in the load callbacks or at the end of the voice and sound coroutines.
            return IsLoadingCharacter || IsLoadingBroom || IsLoadingStage || IsLoadingParam || IsLoadingVoice || IsLoadingSound || IsLoadingStageLayout || IsLoadingEffect || IsLoadingTutorial;
        }
    }

    #endregion

    #region キャラクター

    /// <summary>
    /// キャラの共通リソース
    /// </summary>
    public PlayerCommonDataHolder CharaCommonResource
    {
        get;
        private set;
    }

    /// <summary>
    /// キャラの読み込まれた数
    /// </summary>
    int LoadingCharaCount
    {
        get;
        set;
    }

    /// <summary>
    /// キャラリソースのIDの取得
    /// </summary>
    /// <param name="cid">キャラID</param>
    /// <param name="tex">テクスチャ番号</param>
    /// <returns>リソースのID</returns>
    int GetCharacterID(int cid, int tex)
    {
        // Packs both numbers into one key: cid 12 with tex 3 gives 1203. Keys stay distinct only
        // while tex is in 0–99; cid 12 with tex 100 would give 1300, the same as cid 13 with tex
        // 0.
        return cid * 100 + tex;
    }

    /// <summary>
    /// キャラリソースの読み込み
    /// </summary>
    /// <param name="cid">キャラID</param>
    /// <param name="tex">テクスチャ番号</param>
    void LoadCharacterInternal(int cid, int tex)
    {
        // 読み込む必要がなければ
        int id = GetCharacterID(cid, tex);
        // A present key means loaded or loading, so a repeated request starts no second load and
        // does not touch the counter.
        if (charaResources != null && charaResources.ContainsKey(id))
        {
            return;
        }

        // なければ初期化
        if (charaResources == null)
        {
            charaResources = new Dictionary<int, PlayerDataHolder>();
        }

        // 共通リソースを読み込む
        if (!charaResources.ContainsKey(CharaCommonID))
        {
            // The common resource is requested together with the first character; its null
            // placeholder under CharaCommonID blocks later requests even after the load is done.
            // Each counter is raised before its coroutine starts and lowered in the callback, so
            // IsLoadingCharacter stays true in between.
            LoadingCharaCount++;
            charaResources.Add(CharaCommonID, null);
            // コルーチン開始
            StartCoroutine
            (
                SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject
                (
                    CharaDataFolder + CharaCommonResourceName,
                    CharaCommonResourceName,
                    (ScriptableObject sobj) =>
                    {
                        // Instantiate makes a copy of the loaded ScriptableObject;
                        // UnloadCharacterInternal destroys that copy.
                        CharaCommonResource = Instantiate(sobj as PlayerCommonDataHolder);
                        LoadingCharaCount--;
                    },
                    true
                )
            );
        }

        // コルーチン開始
        LoadingCharaCount++;
        // Placeholder added before the load starts; GetCharacter returns null for this key until
        // the callback replaces it.
        charaResources.Add(id, null);
        // Example: cid 12 and tex 3 give "ch0012_03", which serves as both the bundle suffix and
        // the asset name.
        string fileName = "ch" + string.Format("{0:D4}_", cid) + string.Format("{0:D2}", tex);
        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject
            (
                CharaDataFolder + fileName,
                fileName,
                (ScriptableObject sobj) =>
                {
                    charaResources[id] = Instantiate(sobj as PlayerDataHolder);
                    LoadingCharaCount--;
                },
                true
            )
        );
    }

    /// <summary>
    /// キャラリソースの取得
    /// </summary>
    /// <param name="cid">キャラID</param>
    /// <param name="tex">テクスチャ番号</param>
    /// <returns>キャラリソース</returns>
    PlayerDataHolder GetCharacterInternal(int cid, int tex)
    {
        // Null is returned here before any request, and by TryGetValue for an unrequested key or
        // for a load still in progress.
        if (charaResources == null)
        {
            return null;
        }

        int id = GetCharacterID(cid, tex);

        PlayerDataHolder res = null;
        charaResources.TryGetValue(id, out res);
        return res;
    }

    /// <summary>
    /// キャラ リソースのアンロード
    /// </summary>
    void UnloadCharacterInternal()
    {
        // This also runs Destroy on the null entry under CharaCommonID, and on any entry whose
        // load hasn't finished yet. Nothing is there if no character was ever loaded, because
        // charaResources stays null until the first LoadCharacter.
        if (charaResources != null)
        {
            foreach (var chara in charaResources)
            {
                Destroy(chara.Value);
            }
            // Clearing also removes the CharaCommonID placeholder, so the next LoadCharacter
            // requests the common resource again.
            charaResources.Clear();
        }

        if(CharaCommonResource != null)
        {
            Destroy(CharaCommonResource);
        }
        CharaCommonResource = null;
    }

    /// <summary>
    /// キャラのロード中かどうか
    /// </summary>
    /// <value><c>true</c> if this instance is loading character; otherwise, <c>false</c>.</value>
    public static bool IsLoadingCharacter
    {
        get
        {
            return Instance.LoadingCharaCount > 0;
        }
    }

    /// <summary>
    /// キャラリソースの読み込み
    /// </summary>
    /// <param name="cid">キャラID</param>
    /// <param name="tex">テクスチャ番号</param>
    public static void LoadCharacter(int cid, int tex)
    {
        Instance.LoadCharacterInternal(cid, tex);
    }

    /// <summary>
    /// キャラリソースの取得
    /// </summary>
    /// <param name="cid">キャラID</param>
    /// <param name="tex">テクスチャ</param>
    /// <returns>キャラリソース</returns>
    public static PlayerDataHolder GetCharacter(int cid, int tex)
    {
        return Instance.GetCharacterInternal(cid, tex);
    }

    /// <summary>
    /// キャラ リソースのアンロード
    /// </summary>
    public static void UnloadCharacter()
    {
        Instance.UnloadCharacterInternal();
    }

    #endregion

    #region ホウキ

    /// <summary>
    /// ホウキの読み込まれた数
    /// </summary>
    int LoadingBroomCount
    {
        get;
        set;
    }

    /// <summary>
    /// Works like LoadCharacterInternal without a common resource: the key is added with null, the
    /// counter raised, and the callback stores the prefab and lowers the counter.
    /// </summary>
    void LoadBroomInternal(int id)
    {
        // 読み込む必要がなければ
        if (broomResources != null && broomResources.ContainsKey(id))
        {
            return;
        }

        // なければ初期化
        if (broomResources == null)
        {
            broomResources = new Dictionary<int, GameObject>();
        }

        // コルーチン開始
        LoadingBroomCount++;
        broomResources.Add(id, null);
        // ファイル名
        string fileName = "broom" + string.Format("{0:D2}", id);
        // File name example: id 5 gives "broom05"; D2 only sets a minimum width, so id 123 gives
        // "broom123".
        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadPrefab
            (
                BroomDataFolder + fileName,
                fileName,
                (GameObject gobj) =>
                {
                    // Stored as returned, not copied, which is why UnloadBroomInternal only
                    // forgets it rather than destroying it.
                    broomResources[id] = gobj;
                    LoadingBroomCount--;
                },
                true
            )
        );
    }

    /// <summary>
    /// Null when nothing was ever requested, the id was not requested, or its load has not
    /// finished.
    /// </summary>
    GameObject GetBroomInternal(int id)
    {
        if (broomResources == null)
        {
            return null;
        }

        GameObject res = null;
        broomResources.TryGetValue(id, out res);
        return res;
    }

    /// <summary>
    /// Does nothing if no broom was ever loaded, because broomResources stays null until the first
    /// LoadBroom.
    /// </summary>
    void UnloadBroomInternal()
    {
        if (broomResources != null)
        {
            broomResources.Clear();
        }
    }

    /// <summary>
    /// ホウキのロード中かどうか
    /// </summary>
    /// <value><c>true</c> if this instance is loading broom; otherwise, <c>false</c>.</value>
    public static bool IsLoadingBroom
    {
        get
        {
            return Instance.LoadingBroomCount > 0;
        }
    }

    /// <summary>
    /// ホウキリソースの読み込み
    /// </summary>
    /// <param name="id">ホウキID</param>
    public static void LoadBroom(int id)
    {
        Instance.LoadBroomInternal(id);
    }

    /// <summary>
    /// ホウキリソースの取得
    /// </summary>
    /// <param name="id">ホウキID</param>
    /// <returns>ホウキリソース</returns>
    public static GameObject GetBroom(int id)
    {
        return Instance.GetBroomInternal(id);
    }

    /// <summary>
    /// ホウキ リソースのアンロード
    /// </summary>
    public static void UnloadBroom()
    {
        Instance.UnloadBroomInternal();
    }

    #endregion

    #region ステージ

    /// <summary>
    /// ステージ共通データ
    /// </summary>
    public StageDataHolder StageCommonData
    {
        get;
        private set;
    }

    /// <summary>
    /// 読み込まれたステージの数
    /// </summary>
    int LoadingStageCount
    {
        get;
        set;
    }

    /// <summary>
    /// ステージ共通データの読み込み
    /// </summary>
    /// <param name="bundleName">バンドル名</param>
    /// <param name="sobjName">ScriptableObject名</param>
    void LoadStageCommonDataInternal(string bundleName, string sobjName)
    {
        // No check for an earlier request: every call starts another load, and the last one to
        // finish sets StageCommonData and stageCommonBundleName.
        LoadingStageCount++;

        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject
            (
                StageDataFolder + bundleName,
                sobjName,
                (ScriptableObject sobj) =>
                {
                    StageCommonData = Instantiate(sobj as StageDataHolder);
                    stageCommonBundleName = bundleName;
                    LoadingStageCount--;
                },
                false
            )
        );
    }

    /// <summary>
    /// ステージリソースの読み込み
    /// </summary>
    /// <param name="bundleName">バンドル名</param>
    /// <param name="prefabName">プレハブ名</param>
    void LoadStagePartsInternal(string bundleName, string prefabName)
    {
        // 読み込む必要がなければ
        if (stageResources != null && stageResources.ContainsKey(prefabName))
        {
            return;
        }

        // The counter is raised only after the duplicate check passes, so a repeated prefab name
        // leaves it unchanged.
        LoadingStageCount++;

        // なければ初期化
        if (stageResources == null)
        {
            stageResources = new Dictionary<string, StagePartsResource>();
        }
        // The entry records the bundle name at once, so a part whose load has not finished still
        // has its bundle unloaded by UnloadStageAssetBundleInternal.
        stageResources.Add(prefabName, new StagePartsResource(bundleName, prefabName));

        // 読み込む
        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadPrefab
            (
                StageDataFolder + bundleName,
                prefabName,
                (GameObject gobj) =>
                {
                    stageResources[prefabName].prefab = gobj;
                    LoadingStageCount--;
                },
                false
            )
        );
    }

    /// <summary>
    /// ステージリソースの取得
    /// </summary>
    /// <param name="prefabName">プレハブ名</param>
    /// <returns>ステージリソース</returns>
    GameObject GetStagePartsInternal(string prefabName)
    {
        if (stageResources == null)
        {
            return null;
        }

        StagePartsResource resource = null;
        stageResources.TryGetValue(prefabName, out resource);
        // Null for an unknown prefab name or for a part whose prefab has not arrived yet.
        return resource != null ? resource.prefab : null;
    }

    /// <summary>
    /// AssetBundleのアンロード
    /// </summary>
    void UnloadStageAssetBundleInternal()
    {
        // Returns early when no stage part was ever requested, and in that case the common data
        // bundle is not unloaded either.
        if (stageResources == null)
        {
            return;
        }

        // StageCommonData serves as the sign that the common bundle was loaded, so this has to run
        // before UnloadStageParts nulls it.
        if (StageCommonData != null)
        {
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnloadAssetBundle(StageDataFolder + stageCommonBundleName);
        }

        // One UnloadAssetBundle call per part, so parts that share a bundle name produce repeated
        // calls for that bundle.
        foreach (var obj in stageResources)
        {
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnloadAssetBundle(StageDataFolder + obj.Value.bundleName);
        }
    }

    /// <summary>
    /// ステージリソースのアンロード
    /// </summary>
    void UnloadStagePartsInternal()
    {
        // Only clears the entries. The prefabs come from the bundles and are not copied, so
        // nothing is destroyed. Nothing is there if no stage part was ever loaded.
        if (stageResources != null)
        {
            stageResources.Clear();
        }
        if(StageCommonData != null)
        {
            // StageCommonData is a copy made by Instantiate, so it is destroyed here.
            Destroy(StageCommonData);
        }
        StageCommonData = null;
    }

    /// <summary>
    /// ステージのロード中かどうか
    /// </summary>
    /// <value><c>true</c> if this instance is loading stage; otherwise, <c>false</c>.</value>
    public static bool IsLoadingStage
    {
        get
        {
            return Instance.LoadingStageCount > 0;
        }
    }

    /// <summary>
    /// ステージ共通データの読み込み
    /// </summary>
    /// <param name="bundleName">バンドル名</param>
    /// <param name="sobjName">ScriptableObject名</param>
    public static void LoadStageCommonData(string bundleName, string sobjName)
    {
        Instance.LoadStageCommonDataInternal(bundleName, sobjName);
    }

    /// <summary>
    /// ステージリソースの読み込み
    /// </summary>
    /// <param name="bundleName">バンドル名</param>
    /// <param name="prefabName">プレハブ名</param>
    public static void LoadStageParts(string bundleName, string prefabName)
    {
        Instance.LoadStagePartsInternal(bundleName, prefabName);
    }

    /// <summary>
    /// ステージリソースの取得
    /// </summary>
    /// <param name="prefabName">プレハブ名</param>
    /// <returns>ステージリソース</returns>
    public static GameObject GetStageParts(string prefabName)
    {
        return Instance.GetStagePartsInternal(prefabName);
    }

    /// <summary>
    /// ステージリソースのAssetBundleのアンロード
    /// </summary>
    public static void UnloadStageAssetBundle()
    {
        Instance.UnloadStageAssetBundleInternal();
    }

    /// <summary>
    /// ステージリソースのアンロード
    /// </summary>
    public static void UnloadStageParts()
    {
        Instance.UnloadStagePartsInternal();
    }

    #endregion

    #region ステージレイアウト

    void LoadStageLayoutAsset(string stageLayoutName)
    {
        // Returns silently while any layout is loading, so a second name requested in that window
        // is dropped; layouts have to be requested one at a time, waiting for IsLoadingStageLayout
        // to be false in between.
        if (stageLayoutResources.ContainsKey(stageLayoutName) || loadingStageLayout)
        {
            return;
        }

        loadingStageLayout = true;

        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTextAsset
            (
                StageDataFolder + StageLayoutResourceName,
                stageLayoutName,
                (TextAsset textAsset) =>
                {
                    // On a failed load nothing is stored and the flag is still cleared, so a later
                    // call for the same name tries again.
                    if(textAsset == null)
                    {
                        Debug.LogError("取得に失敗：" + stageLayoutName);
                    }
                    else
                    {
                        // Stores a copy made by Instantiate, which UnloadStageLayoutsInternal
                        // destroys.
                        stageLayoutResources.Add(stageLayoutName, Instantiate(textAsset));
                    }
                    loadingStageLayout = false;
                },
                true
            )
        );
    }

    /// <summary>
    /// ステージレイアウト リソースのアンロード
    /// </summary>
    void UnloadStageLayoutsInternal()
    {
        // Destroying values while iterating keys is allowed because the dictionary is not modified
        // until Clear.
        foreach (var key in stageLayoutResources.Keys)
        {
            Destroy(stageLayoutResources[key]);
        }
        stageLayoutResources.Clear();
    }

    /// <summary>
    /// ステージレイアウトのロード中かどうか
    /// </summary>
    /// <value><c>true</c> if this instance is loading stage layout; otherwise, <c>false</c>.</value>
    public static bool IsLoadingStageLayout
    {
        get
        {
            return Instance.loadingStageLayout;
        }
    }

    /// <summary>
    /// ステージレイアウトの読み込み
    /// </summary>
    /// <param name="stageLayoutName">ステージレイアウトのアセット名</param>
    public static void LoadStageLayout(string stageLayoutName)
    {
        Instance.LoadStageLayoutAsset(stageLayoutName);
    }

    /// <summary>
    /// ステージレイアウト リソースのアンロード
    /// </summary>
    public static void UnloadStageLayouts()
    {
        Instance.UnloadStageLayoutsInternal();
    }

    public static TextAsset GetStageLayout(string stageLayoutName)
    {
        // Logs an error and returns null for a layout that was never requested, failed to load, or
        // is still loading.
        if(Instance.stageLayoutResources.ContainsKey(stageLayoutName))
        {
            return Instance.stageLayoutResources[stageLayoutName];
        }

        Debug.LogError("ロードされていないアセットを取得しようとした：" + stageLayoutName);
        return null;
    }

    #endregion

    #region パラメータ

    void LoadParameterInternal()
    {
        // The null check skips a loaded resource; the flag skips a request made while the first
        // load is still pending.
        if (ingameParam != null || loadingParam)
        {
            return;
        }

        loadingParam = true;

        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject
            (
                ParamDataFolder + ParamResourceName,
                ParamResourceName,
                (ScriptableObject sobj) =>
                {
                    // Instantiate copy, destroyed in UnloadParamInternal.
                    ingameParam = Instantiate(sobj as SO_IngameParam);
                    loadingParam = false;
                },
                true
            )
        );
    }

    void UnloadParamInternal()
    {
        if(ingameParam != null)
        {
            Destroy(ingameParam);
        }
        // Nulled in every case so the next LoadParameter passes its guard and loads again.
        ingameParam = null;
    }

    /// <summary>
    /// パラメータのロード中かどうか
    /// </summary>
    public static bool IsLoadingParam
    {
        get
        {
            return Instance.loadingParam;
        }
    }

    public static void LoadParameter()
    {
        Instance.LoadParameterInternal();
    }

    public static SO_IngameParam IngameParam
    {
        get
        {
            // Reads the static field directly; null before the load finishes and after
            // UnloadParam.
            return ingameParam;
        }
    }

    public static void UnloadParam()
    {
        Instance.UnloadParamInternal();
    }

    #endregion

    #region ボイス

    void LoadVoiceInternal(int cid)
    {
        // The empty inner dictionary is added first, so repeat calls for the same cid are skipped
        // and GetVoice returns null until clips arrive.
        if (!audioClipDic.ContainsKey(cid))
        {
            audioClipDic.Add(cid, new Dictionary<IngameDefs.IngameVoiceNo, AudioClip>());
            loadingVoiceCount++;
            // StartCoroutine runs LoadVoiceRoutine up to its first yield before returning, so
            // audioClipDic[cid] is read while the entry just added still exists.
            StartCoroutine(LoadVoiceRoutine(cid));
        }
    }

    IEnumerator LoadVoiceRoutine(int cid)
    {
        var dic = audioClipDic[cid];
        string fileName = "ch" + string.Format("{0:D4}", cid);
        string bundleName = VoiceDataFolder + fileName;
        // Loads 19 clips one after another, waiting for each; for cid 12 the bundle is
        // "ingame/voice/ch0012" and the first asset is "ch0012_027".
        for (int i = 27; i < 46; ++i)
        {
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadAudioClip(
                bundleName,
                fileName + string.Format("_{0:D3}", i),
                (AudioClip clip) =>
                {
                    // The loop number is cast straight to the key, so the clip with suffix "_027"
                    // is stored under (IngameVoiceNo)27.
                    dic.Add((IngameDefs.IngameVoiceNo)i, clip);
                },
                false
               ));
        }
        // After all loads finish, UnLoadAudioClip is called on the bundle once per clip requested,
        // 19 times in all.
        for (int i = 27; i < 46; ++i)
        {
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadAudioClip(bundleName);
        }
        // Lowered only at the end, so IsLoadingVoice covers all 19 clips of this character.
        --loadingVoiceCount;
    }

    void UnloadVoiceInternal()
    {
        // Only the references are dropped; a LoadVoiceRoutine still running keeps filling its own
        // inner dictionary, which is no longer reachable through GetVoice.
        audioClipDic.Clear();
    }

    AudioClip GetVoiceInternal(int cid, IngameDefs.IngameVoiceNo voice)
    {
        Dictionary<IngameDefs.IngameVoiceNo, AudioClip> dic;
        AudioClip clip;
        // Null for a character that was not requested or a clip that has not loaded yet.
        if (audioClipDic.TryGetValue(cid, out dic))
        {
            if (dic.TryGetValue(voice, out clip))
            {
                return clip;
            }
        }
        return null;
    }

    /// <summary>
    /// ボイスのロード中かどうか
    /// </summary>
    public static bool IsLoadingVoice
    {
        get
        {
            return Instance.loadingVoiceCount > 0;
        }
    }

    /// <summary>
    /// ボイスデータのロード
    /// </summary>
    /// <param name="cid">キャラID</param>
    public static void LoadVoice(int cid)
    {
        Instance.LoadVoiceInternal(cid);
    }

    public static void UnloadVoice()
    {
        Instance.UnloadVoiceInternal();
    }

    public static AudioClip GetVoice(int cid,IngameDefs.IngameVoiceNo voice)
    {
        return Instance.GetVoiceInternal(cid, voice);
    }
    #endregion

    #region サウンド

    void LoadSoundInternal(BgmNo bgm)
    {
        // Five coroutines run side by side: one for the BGM and four for sound effects. There is
        // no guard against repeat calls.
        StartCoroutine(LoadBGMRoutine(bgm));
        // With interval 4, the routine starting at s loads list positions s, s+4, s+8 and so on;
        // for the 74 entries, routines 0 and 1 load 19 each and routines 2 and 3 load 18 each.
        StartCoroutine(LoadSERoutine(0, 4));
        StartCoroutine(LoadSERoutine(1, 4));
        StartCoroutine(LoadSERoutine(2, 4));
        StartCoroutine(LoadSERoutine(3, 4));
    }

    IEnumerator LoadBGMRoutine(BgmNo bgm)
    {
        loadingSoundCount++;
        // A BgmNo.None request, or a BGM that SoundManager already holds from boot, is skipped
        // without waiting, leaving loadingBgm unchanged and the counter back where it was.
        if (bgm != BgmNo.None && !SoundManager.Instance.ContainsBootLoadBgm(bgm))
        {
            loadingBgm = bgm;
            yield return StartCoroutine(SoundManager.Instance.LoadBGM(bgm));
        }
        loadingSoundCount--;
    }

    IEnumerator LoadSERoutine(int start, int interval)
    {
        // Each SE routine raises the count before its first wait, so IsLoadingSound is already
        // true when LoadSound returns and stays true until all four have worked through their
        // positions.
        loadingSoundCount++;
        int unloadCnt = 0;
        var e = IngameSEList.GetEnumerator();
        // Advances the enumerator start times so that the first MoveNext in the while loop lands
        // on position start.
        for (int i = 0; i < start; ++i)
        {
            e.MoveNext();
        }
        while (e.MoveNext())
        {
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadAudioClip(
                "se",
                e.Current.ToString(),
                (loaded) =>
                {
                    // The callback reads e.Current, the entry being loaded, and hands the clip to
                    // SoundManager under that SE number.
                    SoundManager.Instance.SetSE(e.Current, loaded);
                    ++unloadCnt;
                },
                false
               ));
            // Skips interval-1 entries so the while's MoveNext lands on this routine's next
            // position; past the end of the list, MoveNext keeps returning false and the loop
            // ends.
            for (int i = 0; i < interval - 1; ++i)
            {
                e.MoveNext();
            }
        }
        // Each of the four routines calls this once for the shared "se" bundle when its own loads
        // are done.
        SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.UnLoadAudioClip("se");
        loadingSoundCount--;
    }

    void UnloadSoundInternal()
    {
        // Repeats the load-time check so a BGM loaded at boot stays in SoundManager.
        if (loadingBgm != BgmNo.None && !SoundManager.Instance.ContainsBootLoadBgm(loadingBgm))
        {
            SoundManager.Instance.UnloadBGM(loadingBgm);
        }
        // Every listed SE is unloaded, whether or not its load finished.
        foreach (var no in IngameSEList)
        {
            SoundManager.Instance.UnloadSE(no);
        }
    }

    /// <summary>
    /// サウンドのロード中かどうか
    /// </summary>
    public static bool IsLoadingSound
    {
        get
        {
            return Instance.loadingSoundCount > 0;
        }
    }

    public static void LoadSound(BgmNo bgm)
    {
        Instance.LoadSoundInternal(bgm);
    }

    public static void UnloadSound()
    {
        Instance.UnloadSoundInternal();
    }
    #endregion

    #region エフェクト

    void LoadEffectInternal()
    {
        if (effectResouce != null || loadingEffect)
        {
            return;
        }

        loadingEffect = true;

        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject
            (
                EffectDataFolder + EffectResourceName,
                EffectResourceName,
                (ScriptableObject sobj) =>
                {
                    effectResouce = Instantiate(sobj as SO_IngameEffectResource);
                    loadingEffect = false;
                },
                true
            )
        );
    }

    void UnloadEffectInternal()
    {
        // Unity's bool conversion is false for both null and destroyed objects, so Destroy is
        // skipped in either case; UnloadTutorialInternal does the same.
        if(effectResouce)
        {
            Destroy(effectResouce);
        }
        effectResouce = null;
    }

    /// <summary>
    /// エフェクトのロード中かどうか
    /// </summary>
    public static bool IsLoadingEffect
    {
        get
        {
            return Instance.loadingEffect;
        }
    }

    public static void LoadEffect()
    {
        Instance.LoadEffectInternal();
    }

    public static SO_IngameEffectResource EffectResource
    {
        get
        {
            return effectResouce;
        }
    }

    public static void UnloadEffect()
    {
        Instance.UnloadEffectInternal();
    }

    #endregion

    #region チュートリアル

    void LoadTutorialInternal()
    {
        // Same guard as LoadParameterInternal: a loaded resource or a pending load makes the call
        // return.
        if (tutorialResouce != null || loadingTutorial)
        {
            return;
        }

        loadingTutorial = true;

        StartCoroutine
        (
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject
            (
                TutorialDataFolder + TutorialResourceName,
                TutorialResourceName,
                (ScriptableObject sobj) =>
                {
                    tutorialResouce = Instantiate(sobj as SO_TutorialData);
                    loadingTutorial = false;
                },
                true
            )
        );
    }

    void UnloadTutorialInternal()
    {
        if (tutorialResouce)
        {
            Destroy(tutorialResouce);
        }
        tutorialResouce = null;
    }

    /// <summary>
    /// チュートリアルのロード中かどうか
    /// </summary>
    public static bool IsLoadingTutorial
    {
        get
        {
            return Instance.loadingTutorial;
        }
    }

    public static void LoadTutorial()
    {
        Instance.LoadTutorialInternal();
    }

    public static SO_TutorialData TutorialResource
    {
        get
        {
            return tutorialResouce;
        }
    }

    public static void UnloadTutorial()
    {
        Instance.UnloadTutorialInternal();
    }

    #endregion

    /// <summary>
    /// One per requested stage part; prefab stays null until the load callback fills it, and
    /// bundleName is what UnloadStageAssetBundleInternal unloads.
    /// </summary>
    class StagePartsResource
    {
        public string bundleName;
        public string prefabName;
        public GameObject prefab;

        public StagePartsResource(string bundle, string prefab)
        {
            this.bundleName = bundle;
            this.prefabName = prefab;
            this.prefab = null;
        }
    };
}
