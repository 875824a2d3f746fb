/*
 * Runs scene transitions behind a loading screen. startChangeScene rejects overlapping requests,
 * redirects tutorial targets to "adv", records the previous and next scene names, and starts
 * loadNextScene_ie. That coroutine may pick a random loading image. It then sends messages to
 * registered objects and waits until they have all called waitBreak, shows the loading screen,
 * swaps the current scene out through an "empty" scene, and loads the target from an asset bundle
 * or from the application. The loading screen is removed automatically unless waiting was
 * requested or the target is in loadWaitList; in that case EndNowLoading must be called separately
 * to remove it.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SceneChangeManager : SingletonMonoBehaviour<SceneChangeManager>
{
    /// <summary>
    /// Scenes named here are loaded through LoadAssetBundleManager.LoadScene in loadNextScene;
    /// every other scene goes through Application.LoadLevelAsync.
    /// </summary>
    public static readonly List<string> LoadFromAssetBundleList = new List<string>
    {
        "Encyclopedia",
    };

#pragma warning disable 0649

    [SerializeField]
    public Image imageLoadingBg;
    [SerializeField]
    public GameObject nowLoadingIcon;
    [SerializeField]
    public GameObject nowLoadingIcon2;

#pragma warning restore 0649

    public enum LoadingType
    {
        None,
        Default,
        Fade,
        Image,
        White,
    }

    /// <summary>
    /// In drives alpha down through fadeInBg and hides the background; Out drives alpha up to 1
    /// through fadeOutBg.
    /// </summary>
    public enum FadeType
    {
        In, // 消えていく
        Out, // 現れる
    }

    public static class SceneType
    {
        public const string Adv = "adv";
        public const string TownMap = "town_map";
    }

    public const string TITLE_SCENE = "TitleMenu";
    public const string RESULT_SCENE = "StageResult";
    public const string EVENT_LOCALE_CACHE_KEY = "EventLocaleData";

    /// <summary>
    /// When a new change starts, this value is copied into m_prev_scene_name, so
    /// startChangePrevScene returns to the scene loaded before the current one.
    /// </summary>
    public string		m_next_scene_name = string.Empty;
    public string		m_prev_scene_name = string.Empty;
    public int			m_force_index     = -1;
    private float       m_current_loading_scene_progress;
    public  float       m_atleast_nowloading_timeseconds = 1;
    private bool        m_now_loading_auto_delete = true;

    /// <summary>
    /// When true, loadNextScene_ie leaves the loading screen up after the scene loads;
    /// EndNowLoadingCR sets it back to false.
    /// </summary>
    private bool _isLoadingWait = false;
    /// <summary>
    /// Set by setChangeWaitMethod and cleared by waitBreak once _waitMethodCnt reaches zero;
    /// loadNextScene_ie yields every frame while it is set.
    /// </summary>
    private bool _changeWaitFlag = false;
    private int _waitMethodCnt = 0;
    /// <summary>
    /// Holds one method name per GameObject. Registering the same object twice overwrites its entry
    /// but still increments _waitMethodCnt, so two waitBreak calls are then needed.
    /// </summary>
    private Dictionary<GameObject,string> _changeWaitMethods = new Dictionary<GameObject, string>();
    
    private UIManager uIManager;

    private bool _SceneChanging = false;

    float currentLoadingSceneProgress() { return m_current_loading_scene_progress; }

    protected override void initOnAwake()
    {
    }

    /// <summary>
    /// Scenes in this list force _isLoadingWait on whatever the caller passes, so the loading
    /// screen stays up until EndNowLoading is called.
    /// </summary>
    private List<string> loadWaitList = new List<string>
    {
        "Boot",
        "RootMenu",
        "DollList",
        "DollSell",
        "PartsList",
        "PartsSell",
        "DollPowerupMenu",
        "PuzzleMenu",
        "adv",
        "town_map",
        "DollTeamEdit",
        "PrepareBattle",
        "StageResult",
        "GachaResult",
        "DollComposition",
        "DollCompositionAnim",
        "EventReward",
    };

    /// <summary>
    /// Asset name of the loading image currently shown, or empty when none is shown.
    /// EndNowLoadingCR unloads it and clears it, and for the Default end type a non-empty value
    /// selects the gray fade-out.
    /// </summary>
    string DisplayingLoadingBGName = string.Empty;

    /// <summary>
    /// Runs on the singleton instance, so any coroutine can yield the returned Coroutine and wait
    /// for the unload to finish.
    /// </summary>
    public static Coroutine UnloadCurrentScene()
    {
        return SingletonMonoBehaviour<SceneChangeManager>.Instance.StartCoroutine(UnloadCurrentSceneCR());
    }

    private static IEnumerator UnloadCurrentSceneCR()
    {
        {
            // Switching to the "empty" scene first leaves the current scene's assets unreferenced,
            // so UnloadUnusedAssets and GC.Collect can then free them.
            AsyncOperation ao = Application.LoadLevelAsync("empty");
            while (!ao.isDone)
            {
                yield return null;
            }
        }
        {
            AsyncOperation ao = Resources.UnloadUnusedAssets();
            while (!ao.isDone)
            {
                yield return null;
            }
        }
        System.GC.Collect();
        yield return null;
    }

    private IEnumerator loadNextScene_ie( LoadingType loadingType ) {

        // Only "inGame" gets the in-game frame rate; every other scene gets the out-of-game rate.
        if( m_next_scene_name == "inGame" ) {
            Application.targetFrameRate = Defs.INGAME_FRAME_RATE;
        }
        else {
            Application.targetFrameRate = Defs.OUTGAME_FRAME_RATE;
        }
        
        if (loadingType == LoadingType.Image)
        {

            MasterDataModel.MstGameConfigs conf = ModelManager.MasterDataModel.GetGameConfig( Defs.GameConfigsId.MAX_NUM_LOADING_IMG);
            int MAX_BG_NUM;
            // The number of loading images comes from game config, with a fallback of 11 when that
            // entry is missing.
            if (conf != null)
            {
                MAX_BG_NUM = (int)conf.config_value;
            }
            else
            {
                MAX_BG_NUM = 11;
            }

            // The integer Range excludes its maximum, so the result runs from 1 to MAX_BG_NUM. For
            // example, with 11 the range is 1–11, and a roll of 7 gives "loading_07".
            int randNum = UnityEngine.Random.Range(1, (MAX_BG_NUM + 1));
            DisplayingLoadingBGName = "loading_" + randNum.ToString("00");

            yield return StartCoroutine(LoadAssetBundleManager.Instance.LoadLoadingBG(DisplayingLoadingBGName, (Sprite res_sprite) =>
            {
                imageLoadingBg.sprite = res_sprite;
            }, true));
        }

        // With nothing registered, exeChangeMethod calls waitBreak, which clamps the count at zero
        // and clears the flag, so the loop below exits at once.
        exeChangeMethod();

        while( _changeWaitFlag ) {
            yield return null;
        }
        // The registrations are cleared after use, so each scene change needs its own
        // setChangeWaitMethod calls.
        _changeWaitMethods.Clear();

        // With Fade, this waits until the background reaches full alpha before the loading icon
        // appears.
        if (loadingType == LoadingType.Fade)
        {
            yield return StartCoroutine(fadeBg(FadeType.Out));
        }

        startNowLoading(loadingType);

        if (loadingType == LoadingType.Image)
        {
            nowLoadingIcon.SetActive(false);
            nowLoadingIcon2.SetActive(true);
            // Fades the loading image in over 0.2 s, from transparent mid-gray to opaque gray
            // (0.5, 0.5, 0.5, 1). This replaces the black color that startNowLoading set.
            yield return StartCoroutine(NORVIRIX.Fade.FloatFade((float _f) =>
            {
                imageLoadingBg.color = NORVIRIX.Fade.Lerp(new Color(0.5f, 0.5f, 0.5f, 0f), Color.gray, _f, NORVIRIX.Easing.Linear);
            }, 0.2f));
        }

        yield return UnloadCurrentScene();
        
        yield return StartCoroutine(loadNextScene());

        // If waiting was requested, the screen stays up and teardown is left to a later
        // EndNowLoading call.
        if (!_isLoadingWait)
        {
            yield return EndNowLoading(loadingType);
        }
    }

    /// <summary>
    /// Reads and writes the singleton's field. It is set at the very start of loadNextScene, so
    /// while loading is still in progress it already names the target. It reads "init" until the
    /// first load.
    /// </summary>
    public static string LoadedSceneName
    {
        get { return SingletonMonoBehaviour<SceneChangeManager>.Instance._LoadedSceneName; }
        private set { SingletonMonoBehaviour<SceneChangeManager>.Instance._LoadedSceneName = value; }
    }

    private string _LoadedSceneName = "init";
    /// <summary>
    /// UIManager, when found at "Common/UI", is told the target before loading begins. Loading
    /// progress is tracked only on the application path; both paths end at 1.0.
    /// </summary>
    private IEnumerator loadNextScene()
    {
        LoadedSceneName = m_next_scene_name;
        GameObject uIManager = GameObject.Find("Common/UI");
        if (uIManager != null)
        {
            uIManager.GetComponent<UIManager>().CheckNextSceneName(m_next_scene_name);
        }

        if (LoadFromAssetBundleList.Contains(m_next_scene_name))
        {
            Debug.Log("<color=yellow>Load Scene(AB):" + m_next_scene_name + "</color>");
            yield return LoadAssetBundleManager.Instance.LoadScene(m_next_scene_name, false);
        }
        else
        {
            Debug.Log("<color=yellow>Load Scene(App):" + m_next_scene_name + "</color>");
            AsyncOperation ao = Application.LoadLevelAsync(m_next_scene_name);
            while (!ao.isDone)
            {
                m_current_loading_scene_progress = ao.progress;
                yield return null;
            }
        }

        m_current_loading_scene_progress = 1.0f;

        Debug.Log("<color=yellow>Load Scene Completed:" + m_next_scene_name + "</color>");

        // SceneChanging is cleared here, before any loading-screen teardown, so a new
        // startChangeScene is accepted while the screen may still be showing.
        SceneChanging = false;
    }

    /// <summary>
    /// For every LoadingType except Image, loadNextScene_ie reaches exeChangeMethod synchronously
    /// inside startChangeScene. Registration must therefore happen before that call.
    /// </summary>
    public void setChangeWaitMethod( GameObject notifyObj, string method ) {
        // 入った
        _changeWaitFlag = true;
        _changeWaitMethods[notifyObj] = method;
        Debug.Log( "setChangeWaitMethod notifyObj=" + notifyObj.name );
        Debug.Log( "setChangeWaitMethod method=" + method );
        _waitMethodCnt++;
    }

    /// <summary>
    /// SendMessage invokes the named method on the object's components. The wait loop ends only
    /// after waitBreak has been called once per registration.
    /// </summary>
    private void exeChangeMethod() {
        if( _changeWaitMethods.Count <= 0 ) {
            waitBreak();
            return;
        }
        foreach ( var changeWaitMethod in _changeWaitMethods ) {

            Debug.Log( "exeChangeMethod notifyObj=" + changeWaitMethod.Key.name );
            Debug.Log( "exeChangeMethod method=" + changeWaitMethod.Value );

            var obj = changeWaitMethod.Key;
            obj.SendMessage(changeWaitMethod.Value);
        }
    }

    /// <summary>
    /// Example: after two registrations the count is 2. The first waitBreak leaves 1 and the flag
    /// stays set; the second reaches 0 and clears the flag. Extra calls are clamped back to 0.
    /// </summary>
    public void waitBreak() {
        _waitMethodCnt--;
        if( _waitMethodCnt <= 0 ) {
            _waitMethodCnt = 0;
            _changeWaitFlag = false;
        }
    }

    void resetParams() {
        m_next_scene_name			= string.Empty;
        m_current_loading_scene_progress = 0.0f;
        m_now_loading_auto_delete    = true;
    }
    
    /// <summary>
    /// Unlike startChangeScene, this defaults to the Default loading type rather than Image.
    /// </summary>
    public void startChangePrevScene( LoadingType loadingType = LoadingType.Default, bool isLoadingWait = false ) {
        startChangeScene(m_prev_scene_name, loadingType, isLoadingWait, true);
    }

    public static bool SceneChanging
    {
        get { return SingletonMonoBehaviour<SceneChangeManager>.Instance._SceneChanging; }
        private set { SingletonMonoBehaviour<SceneChangeManager>.Instance._SceneChanging = value; }
    }
    public void startChangeScene( string scene_name, LoadingType loadingType = LoadingType.Image, bool isLoadingWait = false, bool isSoundStop = true, bool isSameChangeScene = false, bool isCanSkipDispSceneLoadView = false, bool pushStack = false)
    {

        // A request made while SceneChanging is true is dropped silently. The flag stays set from
        // this method until loadNextScene finishes.
        if (SceneChanging)
        {
            return;
        }
        EventSystemUtil.DisableEventSystemForAWhile(0.5f); // シーン切り替え時に間違ってタップしてしまうのを防ぐためイベントシステムを止める

        Debug.Log("<color=yellow>startChangeScene:" + scene_name + ", " + loadingType + "</color>");

        if (SoundManager.Instance && isSoundStop)
        {
            SoundManager.VoiceStopMain();
            SoundManager.VoiceStopSub();
        }

        _isLoadingWait = isLoadingWait;
        if (loadWaitList.Contains(scene_name))
        {
            _isLoadingWait = true;
        }

        if (UIManager.Instance.HelpWindow.HelpWindowDialog.gameObject.activeSelf)
        {
            // ヘルプが出てるときはシーンを切り替えたらヘルプを消す
            UIManager.Instance.HelpWindow.HelpWindowDialog.gameObject.SetActive(false);
        }

        // For any target other than "inGame", a pending tutorial redirects the change to "adv" and
        // passes the loading settings to Adventure through tutorialData.
        TutorialAdvData tutorialData = TutorialManager.checkAdvTutorial(scene_name);
        if (tutorialData != null)
        {
            if(scene_name != "inGame") {
                scene_name = "adv";
                // スライドイン系でないものはローディングシーケンスを行わないと遷移せずストーリーがわからない
                // そこでローディング待ちのフラグを立てる
                tutorialData.isLoadingWait = _isLoadingWait;
                tutorialData.loadingType = loadingType;

                // イベント同様、ローディングさせずにADVシーンへ
                Adventure.setTutorialData(tutorialData);
            }
        }

        SceneChanging = true;
        // The previous name must be taken before resetParams empties m_next_scene_name.
        m_prev_scene_name = m_next_scene_name;
        resetParams();
        m_next_scene_name = scene_name;

        // The coroutine runs synchronously up to its first yield, so registered messages may
        // already have been sent when this call returns.
        StartCoroutine(loadNextScene_ie(loadingType));
    }

    private void startNowLoading( LoadingType type ) {

        UIManager.Instance.setVisibleConnectingScreen( false );
        
        // RGB is forced to black. None and Default set full alpha, Image keeps the current alpha,
        // and White replaces the color with opaque white and removes the sprite.
        Color color = imageLoadingBg.color;
        color.r = 0;
        color.g = 0;
        color.b = 0;
        switch( type ) {
        case LoadingType.None:
            color.a = 1.0f;
            imageLoadingBg.gameObject.SetActive( true );
            break;

        case LoadingType.Default:
            color.a = 1.0f;
            imageLoadingBg.gameObject.SetActive( true );
            nowLoadingIcon.SetActive( true );
            break;

        case LoadingType.Fade:
            fadeBg( FadeType.Out );
            nowLoadingIcon.SetActive( true );
            break;

        case LoadingType.Image:
            imageLoadingBg.gameObject.SetActive(true);
            nowLoadingIcon.SetActive(true);
            break;

        case LoadingType.White:
            color = Color.white;
            imageLoadingBg.gameObject.SetActive( true );
            imageLoadingBg.sprite = null;
            break;
        }
        imageLoadingBg.color = color;
    }
    
    public Coroutine EndNowLoading(LoadingType _type = LoadingType.Default, Color _endColor = default(Color), float _delay = 0.0f)
    {
        // default(Color) is transparent black, so it cannot be passed explicitly; it is read as
        // "use transparent mid-gray" instead.
        if (_endColor == default(Color)) { _endColor = new Color(0.5f, 0.5f, 0.5f, 0.0f); }
        return StartCoroutine(EndNowLoadingCR(_type, _endColor, _delay));
    }

    /// <summary>
    /// After the optional delay, the type-specific teardown runs. Then every type unloads any shown
    /// loading image, applies bgColor, clears _isLoadingWait and hides the second icon.
    /// </summary>
    private IEnumerator EndNowLoadingCR(LoadingType _type, Color _endColor, float _delay)
    {
        yield return new WaitForSeconds(_delay);

        Color bgColor = imageLoadingBg.color;
        switch (_type)
        {
            case LoadingType.None:
                // Alpha is restored to 1 so the next None or Default screen appears opaque.
                bgColor.a = 1f;
                imageLoadingBg.gameObject.SetActive(false);
                nowLoadingIcon.SetActive(false);
                break;
            case LoadingType.Default:
                if (!string.IsNullOrEmpty(DisplayingLoadingBGName))
                {
                    yield return StartCoroutine(NORVIRIX.Fade.FloatFade((float _f) =>
                    {
                        imageLoadingBg.color = NORVIRIX.Fade.Lerp(Color.gray, _endColor, _f, NORVIRIX.Easing.Linear);
                    }, 0.4f));
                    bgColor = _endColor;
                }
                else
                {
                    bgColor.a = 1f;
                }

                imageLoadingBg.gameObject.SetActive(false);
                nowLoadingIcon.SetActive(false);
                break;
            case LoadingType.Fade:
                imageLoadingBg.gameObject.SetActive(true);
                // The fade-in is started here but not awaited, so the teardown below runs at once.
                StartCoroutine(fadeBg(FadeType.In));
                break;
            case LoadingType.Image:
                // Fades from opaque gray to _endColor over 0.4 s, then hides the background and
                // drops its sprite.
                yield return StartCoroutine(NORVIRIX.Fade.FloatFade((float _f) =>
                {
                    imageLoadingBg.color = NORVIRIX.Fade.Lerp(Color.gray, _endColor, _f, NORVIRIX.Easing.Linear);
                }, 0.4f));
                bgColor = _endColor;
                imageLoadingBg.gameObject.SetActive(false);
                imageLoadingBg.sprite = null;
                nowLoadingIcon.SetActive(false);
                break;
            case LoadingType.White:
                bgColor = _endColor;
                imageLoadingBg.gameObject.SetActive(false);
                break;
        }

        if (!string.IsNullOrEmpty(DisplayingLoadingBGName))
        {
            LoadAssetBundleManager.instance.UnLoadLoadingBG(DisplayingLoadingBGName);
        }
        DisplayingLoadingBGName = string.Empty;

        imageLoadingBg.color = bgColor;
        
        _isLoadingWait = false;

        nowLoadingIcon2.SetActive(false);
    }
    
    /// <summary>
    /// Sets the starting alpha (1 for In, 0 for Out) and cancels any opposite fade still repeating.
    /// It then steps alpha by 0.01 through InvokeRepeating with a 0.01 s interval, roughly 100
    /// steps from one end to the other.
    /// </summary>
    private IEnumerator fadeBg( FadeType type )
    {
        Color bgColor = imageLoadingBg.color;
        string cancelMethod = string.Empty;
        string method = string.Empty;
        if( type == FadeType.In ) {
            cancelMethod = "fadeOutBg";
            method = "fadeInBg";
            bgColor.a = 1;
        } else {
            cancelMethod = "fadeInBg";
            method = "fadeOutBg";
            bgColor.a = 0;
        }
        imageLoadingBg.color = bgColor;

        if( IsInvoking( cancelMethod ) ) {
            CancelInvoke( cancelMethod );
        }

        InvokeRepeating( method, 0f, 0.01f );
        imageLoadingBg.gameObject.SetActive( true );

        if( type == FadeType.In ) {
            while( imageLoadingBg.color.a > 0 ) {
                yield return null;
            }
        }
        else {
            // Out finishes once fadeOutBg has raised alpha to 1 and cancelled itself.
            while( imageLoadingBg.color.a < 1 ) {
                yield return null;
            }
        }
    }

    private void fadeOutBg() {
        Color bgColor = imageLoadingBg.color;
        bgColor.a += 0.01f;
        if( bgColor.a >= 1 ) {
            CancelInvoke( "fadeOutBg" );
        }
        imageLoadingBg.color = bgColor;
    }
    
    /// <summary>
    /// On reaching zero alpha this stops repeating and hides the background. It then resets alpha
    /// to 1 so the next activation starts opaque.
    /// </summary>
    private void fadeInBg() {
        nowLoadingIcon.SetActive( false );
        Color bgColor = imageLoadingBg.color;
        bgColor.a -= 0.01f;
        if( bgColor.a <= 0 ) {
            CancelInvoke( "fadeInBg" );
            imageLoadingBg.gameObject.SetActive( false );
            bgColor.a = 1;
        }
        imageLoadingBg.color = bgColor;
    }
    
    public void doneNowLoadingIntroSignal() {}

    public void doneNowLoadingOutroSignal() {
    }

    public void disableNowLoadingAutoDelete() {
    }
    
    public void startNowLoadingOutro() {
    }
}
