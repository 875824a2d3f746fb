/*
 * Plays a scripted scene: LoadADV picks a scenario from cached story, event and tutorial data,
 * loads it into DramaSystem, preloads the characters and assets its tags name, then starts at
 * order 0. Each step moves _sceneCount through DramaSystem.ScriptOrders, applies that order's
 * name, background, effects, characters and faces, and splits its message into one entry per
 * character shown on a repeating timer. Inline {name=value} tags are stored by display position;
 * pre tags run as the line starts, the rest on the tick that reaches them, and parsing also
 * records end states that skipping applies at once. EndRoutine picks the next scene.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// Lists indexed by direction use 0 for left, 1 for center and 2 for right, the order
/// AwakeCommonRoutine adds them in. The six-slot skip and showed lists use slots 0 to 2 for the
/// first item or character at each direction and slots 3 to 5 for the second one.
/// </summary>
public class Adventure : MonoBehaviour {
    // 文字列のfontサイズのDefault
    private const int DEF_FONT_SIZE = 30;

    private const string ANIM_CHARA_LAYER_NAME = "Base Layer.";
    private const string ANIM_FACE_LAYER_NAME = "Face.";

    public enum AnimationTypeHash {
        Cool = 0,
        Exuberant,
        Cute,
        Sexy
    }

    // ADV Animator
    protected Animator[] _animator_list = new Animator[3];

    // Adv Face Animation
    protected AnimBase[] _faceAnimation_list = new AnimBase[3];

    /// <summary>
    /// Per direction, the animation family found by SetAnimationType in the order's last left_anim,
    /// center_anim or right_anim tag. SkipAnim uses it to jump to that family's Wait state;
    /// initParam resets every slot to empty for each new order.
    /// </summary>
    protected string[] _animation_type_list = new string[3];

    // ADV Face Animation List
    protected string[] _face_type_list = new string[3];

    /// <summary>
    /// Set by SetChara for a direction whose model column is "delete" while the holder still has
    /// children. SkipChara then destroys those children at once instead of waiting for the fade
    /// tween to reach zero.
    /// </summary>
    protected bool[] _chara_delete_list = new bool[3];

    /// <summary>
    /// Inactive template objects keyed by model name with the "_direct" suffix stripped. LoadChara
    /// fills it during loading and SetChara instantiates copies, so a name has to be loaded here
    /// before an order uses it or the lookup throws.
    /// </summary>
    protected Dictionary<string, GameObject> _charaObjects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Holder objects for the three directions taken from the CharaHolder hierarchy; the live
    /// character instances are their children, which SetChara and the delete paths create and
    /// destroy.
    /// </summary>
    protected List<GameObject> _charaDirects = new List<GameObject>();
    /// <summary>
    /// RawImage objects that display each direction; moves, shakes, fades and camera effects act on
    /// these images and their parents rather than on the 3D models themselves.
    /// </summary>
    protected List<GameObject> _charaTextures = new List<GameObject>();

    /// <summary>
    /// RawImages currently fading in or out. One InvokeRepeating timer per list advances every
    /// entry together and clears the list when all of them have reached their end alpha.
    /// </summary>
    protected List<RawImage> _fadeInCharaList = new List<RawImage>();
    protected List<RawImage> _fadeOutCharaList = new List<RawImage>();

    protected List<GameObject> _charaDirectCameras = new List<GameObject>();
    /// <summary>
    /// Starting local positions of the three texture holders, captured in AwakeCommonRoutine only
    /// when the adv scene is loaded; the camera-out branches of DoEffect move the holders back
    /// using these values.
    /// </summary>
    public List<Vector3> _charaRenderTexturesPostion;
    public List<RenderTexture> _charaDirectCameraRenderTextures = new List<RenderTexture>();
    protected List<Vector3> _orgCharaPosDirects = new List<Vector3>();
    protected List<GameObject> _charaTextureGameObjects = new List<GameObject>();
    protected List<RawImage> _charaRawImages = new List<RawImage>();

    /// <summary>
    /// One entry per message character after tags are removed, each possibly wrapped in font tags.
    /// ShowMessage appends them in order, one per tick, and the skip path joins them all at once.
    /// </summary>
    protected List<string> _showMessageList = new List<string>();
    protected List<Camera> _charaCameras = new List<Camera>();

    /// <summary>
    /// Six slots each, rebuilt per order. The skip lists hold the last show tag parsed for a slot
    /// and the showed lists the last one actually run, both as name^value; SkipShowItem and
    /// SkipShowChara replay a slot only when the two strings differ.
    /// </summary>
    protected List<string> skip_show_items = new List<string>();
    protected List<string> showed_items = new List<string>();
    protected List<string> skip_show_charas = new List<string>();
    protected List<string> showed_charas = new List<string>();

    /// <summary>
    /// Per direction, set when a leftout or rightout move starts, so StopCharaMoveTween places that
    /// texture off screen instead of back at x 0.
    /// </summary>
    protected List<bool> chara_out_flag = new List<bool>();

    /// <summary>
    /// Order matters: SetAnimationType returns the first of these names found inside a tag value.
    /// </summary>
    protected string[] animation_type = new string[] {"Cool", "Exuberant", "Cute", "Sexy"};

    /// <summary>
    /// Main tags by display position. The outer key is the character index at which the tag fires,
    /// the inner key is registration order, and the value is the tag split on '=' into name and
    /// value. For example {se=A^1} after two visible characters is stored as ProcessList[2][0] =
    /// ["se", "A^1"].
    /// </summary>
    protected Dictionary<int, Dictionary<int, string[]>> ProcessList = new Dictionary<int, Dictionary<int, string[]>>();
    /// <summary>
    /// Same shape as ProcessList, holding tags whose names start with pre or equal title.
    /// StartShowMessageRepeat runs only the entry at position 0; entries elsewhere are read only
    /// when asset keys are collected.
    /// </summary>
    protected Dictionary<int, Dictionary<int, string[]>> PreProcessList = new Dictionary<int, Dictionary<int, string[]>>();

    /// <summary>
    /// Per-direction target angle: DefaultRotate plus every rotate tag parsed for the order, so
    /// SkipRotate knows where a character should end up.
    /// </summary>
    protected List<float> _charaRotates = new List<float>();
    /// <summary>
    /// Per-direction angle applied so far by DoRotate; SkipRotate snaps a character when this
    /// differs from the parsed target.
    /// </summary>
    protected List<float> _charaRotateds = new List<float>();
    /// <summary>
    /// Select tags parsed for the order, keyed 0, 1, 2 in parse order; SkipSelect dispatches them
    /// when none has run yet.
    /// </summary>
    protected Dictionary<int, string[]> SelectList = new Dictionary<int, string[]>();

    /// <summary>
    /// Multiplier applied to the show timer for a whole line when a text_speed_start tag sits at
    /// position 0; the default of 1 leaves the timings unchanged.
    /// </summary>
    protected float default_start_text_speed = 1.0f;
    protected float start_text_speed = 1.0f;
    /// <summary>
    /// Matches one {name=value} process tag; CheckMessage and LoadADVAsset strip the braces and
    /// split the inside on '=' into name and value.
    /// </summary>
    protected Regex ProcessTag = new Regex("{(\\w)*=(-?#?\\w*＝*(\\w*＞*＜*)*＝*\\w*？*\\s*:*。*：*、*\\w*、*？*\\w*\\^?)(\\w*。*\\.?\\w*\\.?\\w*)}");
    /// <summary>
    /// SizeTag and ColorTag are stripped by RemoveFontTag before tag positions are counted;
    /// ColorTag also lets NameText detect a colored name.
    /// </summary>
    protected Regex SizeTag = new Regex("<size=\"(\\d)*\">");
    protected Regex ColorTag = new Regex("<color=\"#(\\w)*\">");
    protected string SizeTagClose = "</size>";
    protected string ColorTagClose = "</color>";
    /// <summary>
    /// Replaced by the stored user name in messages and speaker names before tags are parsed.
    /// </summary>
    protected string PlayerNameTag = "{player}";
    /// <summary>
    /// Removed from every displayed character by ReplaceSplitStr, so a ';' in a message still takes
    /// one timer tick but shows nothing.
    /// </summary>
    protected string ProcessSplitTag = ";";
    /// <summary>
    /// Suffix on a model name; it is stripped to find the loaded template, and a name carrying it
    /// skips the fade-in in SetChara.
    /// </summary>
    protected string DollDirectStr = "_direct";
    /// <summary>
    /// Show timer in seconds: delay before the first character and interval between characters. The
    /// default pair is restored for every order; delay_time and repeat_time are the working copies
    /// that speed tags and s_topen scale.
    /// </summary>
    protected float default_delay_time = 0.4f;
    protected float default_repeat_time = 0.06f;
    protected float delay_time = 0.4f;
    protected float repeat_time = 0.06f;
    /// <summary>
    /// Seconds AutoNextScene waits after a line finishes before advancing in auto mode.
    /// </summary>
    protected float wait_time = 2.0f;
    /// <summary>
    /// Cleared for the length of a wait tag; together with waiting it gates ShowMessage ticks and
    /// clicks through IsPlaying.
    /// </summary>
    protected bool is_playing = true;

    /// <summary>
    /// Used by GetScenarioName in place of the computed name when isDebug is set and this is not
    /// empty.
    /// </summary>
    [SerializeField]
	public string DebugScenarioName = string.Empty;
	[SerializeField]
	protected
	bool isDebug;
	/// <summary>
	/// Set on the prefab; AwakeCommonRoutine clears it when no AdvBackGround object exists, and the
	/// background image, shake, sepia and color overlay methods return early while it is false.
	/// </summary>
	[SerializeField]
	protected
    bool useBackGroundChange;
	/// <summary>
	/// Cleared when no AdvForeGroundEffect object exists; the scene fade methods do nothing while
	/// it is false.
	/// </summary>
	[SerializeField]
	protected
    bool useForeGroundEffect;

    // Save backLog
    [SerializeField]
	protected
    bool useBackLog;

    /// <summary>
    /// Index into DramaSystem.ScriptOrders of the current order, not its i_id; per-order reads
    /// throughout the class go through it.
    /// </summary>
    protected int _sceneCount;
    /// <summary>
    /// Set by a jump=end tag and cleared by initParam for each new order.
    /// </summary>
    protected bool _sceneEnd;
    protected bool all_camera_enable;
    protected Color _targetColor;
	/// <summary>
	/// When set, the next click calls FinishScenario instead of advancing. StartScenarioRoutine
	/// clears it and UpSceneCount or a jump=end tag sets it.
	/// </summary>
	protected bool _isLastScene;

	/// <summary>
	/// While set, clicks are ignored. SetExclusive sets it for an order's f_exclusive_sec, and
	/// ChangeScene sets it without scheduling an end.
	/// </summary>
	protected bool _isTouchExclusive;
	/// <summary>
	/// Guards ChangeScene so only the first request on this instance starts a transition.
	/// </summary>
	private bool _isSceneChanging;
	/// <summary>
	/// Index of the next _showMessageList entry to append, and the ProcessList key looked up on
	/// each tick.
	/// </summary>
	protected int  _showMessageStrIndex;
    /// <summary>
    /// Copy of the index taken when a chain of effects starts, so the callbacks keep reading the
    /// same tag entries after the index has moved on.
    /// </summary>
    protected int _showMessageStrIndexProcess;
	/// <summary>
	/// Set when the whole line is on screen; clicks then advance and auto mode starts its timer.
	/// </summary>
	protected bool _showMessageEnd;

	protected  
	GameObject _charaHolder;

	protected GameObject _CharaTextureCameraSepiaTone;

    protected RawImage _nextCursor;


    protected  
	Text _nameLabelObj;
	protected  
	Text _messageLabelObj;

    public GameObject _CommonManager;

    public Image _BackGroundFade;

    protected
	Image _compBackGroundImage;
	protected
	Image _compBackGroundColorImage;

    protected RawImage _compFadeSceneImage;

    /// <summary>
    /// Asset tables keyed by tag value. SetAssetCache stores null placeholders and the loader
    /// coroutines fill them; DoItem, DoChara, ChangeBG, DoSE and DoVoice index them directly, so a
    /// value not registered here throws at play time.
    /// </summary>
    [HideInInspector]
    public Dictionary<string, Sprite> _ItemImages = new Dictionary<string, Sprite>();
    [HideInInspector]
    public Dictionary<string, Sprite> _CharaImages = new Dictionary<string, Sprite>();
    [HideInInspector]
    public Dictionary<string, Sprite> _BGImages = new Dictionary<string, Sprite>();
    /// <summary>
    /// Keyed by order i_id: true when that order's message holds a title, preplace,
    /// precenter_camera or preall_camera tag, so characters stay hidden until SetTitleLogic shows
    /// them. Built by LoadADVAsset.
    /// </summary>
    [HideInInspector]
    public Dictionary<int,bool> _TitleFlag = new Dictionary<int, bool>();
    [HideInInspector]
    public Dictionary<string, AudioClip> _Voices = new Dictionary<string, AudioClip>();
    [HideInInspector]
    public Dictionary<string, AudioClip> _SEs = new Dictionary<string, AudioClip>();
    [HideInInspector]
    public List<BgmNo> _BGMs = new List<BgmNo>();

    /// <summary>
    /// Last bg or pre_bg value parsed for the order; SkipEffect applies it when the line is
    /// skipped.
    /// </summary>
    protected string skip_bg;

    /// <summary>
    /// Last bgm value parsed for the order; SkipBGM replays it when skipping.
    /// </summary>
    protected string skip_bgm;

    /// <summary>
    /// Name of the last blackfadein or whitefadein parsed; SkipFadeScene reruns it with a zero
    /// duration.
    /// </summary>
    protected string skip_fade;

    protected GameObject _buttonAllWindow;

    /// <summary>
    /// BackLog文字列
    /// </summary>
    protected string BackLogstr;

    [HideInInspector]
    public BackLogMenu _compBackLogMenu;

    protected Action[] ActionTask;

	protected float DefaultRotate;
	/// <summary>
	/// Last camera tag parsed and last camera-out effect tag, each kept whole as [name, value];
	/// SkipCamera acts only when both are set.
	/// </summary>
	protected string[] LastCamera;
	protected string[] LastCameraOut;
	/// <summary>
	/// Set once a select tag has run for the order, so SkipSelect does not show the choices a
	/// second time.
	/// </summary>
	protected bool SelectShowDone;
	protected int CameraCount;
    protected bool is_tutorial;
    /// <summary>
    /// Target order i_id taken from a jump tag, read by DoJump when DoJumpScenarioEnd is set.
    /// </summary>
    protected int JumpIID;
	protected bool DoJumpScenarioEnd;
	/// <summary>
	/// Font state from a font tag: while set, CheckMessage wraps each later character in
	/// ProcessFontOpen and ProcessFontClose.
	/// </summary>
	protected bool DoProcessFont;
	protected string ProcessFontOpen;
	protected string ProcessFontClose;

	protected GameObject _Common;

	protected string[] show_params;

    public AdvOption _AdvOption;

    public AdvTitle _AdvTitle;

	protected bool speed_change_default;

	protected bool is_speed_change;

    /// <summary>
    /// Auto mode flag toggled by ClickAutoButton; AutoCheck polls it every frame in the adv scene.
    /// </summary>
    public bool is_auto;

    public Button _AutoButton;

	/// <summary>
	/// Set while an AutoNextScene coroutine is pending so AutoCheck starts only one per finished
	/// line.
	/// </summary>
	protected bool push_auto_button;

    public AdvEffect _AdvEffect;

	protected bool is_skip;

    public AdvItem _AdvItem;

    public AdvChara _AdvChara;

    protected Image _textNameBG;

    protected Image _textMessageBG;

    /// <summary>
    /// Set while a select tag's choices are active; UpSceneCount then skips the i_id &gt; 1000 end
    /// check.
    /// </summary>
    protected bool is_select_scenario;

    /// <summary>
    /// Set while an effect, title, place card or background change runs; IsPlaying is false
    /// meanwhile, so ticks and clicks pause without cancelling the timer.
    /// </summary>
    protected bool waiting;

    /// <summary>
    /// Set when a bg_animation flash ends; the next initParam then hides the background color
    /// image.
    /// </summary>
    protected bool DoneBgAnimation;

    protected GameObject _AdvMessage;

    protected AdvMessage MyAdvMessage;

    protected AdvSelect MyAdvSelect;

	protected GameObject _AdvCharaTextures;

    protected UserDataModel.StoryData _StoryData;

    protected UserDataModel.EventLocaleData _EventLocaleData;

    protected UserDataModel.EventData _EventData;

    /// <summary>
    /// Static so it can be set before this scene loads. LoadADV uses it when there is no story and
    /// event data, and ChangeScene clears it after saving tutorial progress.
    /// </summary>
    private static TutorialAdvData tutorialData = null;
    /**
    * TutorialMaster Dataをセットする
    */
    public static void setTutorialData(TutorialAdvData _tData)
    {
        tutorialData = _tData;
    }

    public int GetSceneCount() {
		return _sceneCount;
	}

	protected string MessageText {
		get { 
			return _messageLabelObj.text;
		}
		set {
			_messageLabelObj.text = value;
        }
	}
	
	protected string NameText {
		get { 
			return _nameLabelObj.text;
		}
		set {
            // An empty value is written unchanged. Otherwise a value that contains a color tag is
            // wrapped once more in its first color tag and a closing </color>, and {player} is
            // replaced by the user's name after wrapping.
            if (value.Length > 0)
            {
                MatchCollection colorMatch = ColorTag.Matches(value);
                if (colorMatch.Count > 0)
                {
                    _nameLabelObj.text = colorMatch[0].Value + "" + value + "</color>";
                }
                else
                {
                    _nameLabelObj.text = "" + value + "";
                }
                _nameLabelObj.text = ReplacePlayerName(_nameLabelObj.text);
            }
            else
            {
                _nameLabelObj.text = value;
            }
        }
    }

    /// <summary>
    /// Caches the first Animator and AnimBase found under a newly created model so animation and
    /// face calls reach it by direction index; either can stay null if the model has none, which
    /// the readers check.
    /// </summary>
    protected void SetAnimator(int direct,GameObject target)
    {
        _animator_list[direct] = target.transform.GetComponentInChildren<Animator>();//Animatorコンポーネントを取得しておく
        _faceAnimation_list[direct] = target.transform.GetComponentInChildren<AnimBase>();//表情を更新するためAnimBaseを取得しておく
    }
    protected Animator GetAnimator(int direct) {
        return _animator_list[direct];
    }

    protected Animator GetAnimator(Defs.AdvCharaDir direct) {
        return _animator_list[System.Convert.ToInt32(direct)];
    }

    /// <summary>
    /// Click handler for the message window. While the line is still typing a click skips to its
    /// end; once it is shown a click advances to the next order, or finishes the scenario on the
    /// last one. Nothing happens during a wait, an effect or an exclusive period.
    /// </summary>
    public void OnClickedAllWindowButton() {

        if (IsPlaying())
        {

            if (_isTouchExclusive)
                return;
            if (_showMessageEnd == false)
            {
                // Outside RootMenu the option menu is closed first if it is open; in RootMenu the
                // click only skips the typing.
                if (SceneChangeManager.LoadedSceneName != "RootMenu")
                {
                    if (OptionMenuEnable())
                    {
                        if (_AdvOption.GetShowAdvMenu())
                        {
                            _AdvOption.ClickAdvMenu();
                        }
                    }
                    ShowMessageSkip();
                }
                else
                {
                    ShowMessageSkip();
                }
            }
            else
            {
                if (_isLastScene)
                {
                    FinishScenario();
                }
                else
                {
                    if (!IsInvoking("ShowMessage"))
                    {
                        if (OptionMenuEnable())
                        {
                            if (_AdvOption.GetShowAdvMenu())
                            {
                                _AdvOption.ClickAdvMenu();
                            }
                        }
                        // ProgressScene moves to and sets up the next order, then
                        // StartShowMessageRepeat parses its message and starts typing. The order
                        // matters because CheckMessage reads the new _sceneCount and the name
                        // ChangeCharaName has just set.
                        ProgressScene();
                        StartShowMessageRepeat();
                    }
                }
            }
        }
    }

	/// <summary>
	/// Ends the scenario at once through FinishScenario and EndRoutine.
	/// </summary>
	public void OnClickedSkipButton() {

		FinishScenario ();
	}

	/// <summary>
	/// Ensures one object named Common exists, instantiating _CommonManager when none is found,
	/// before scene references are collected.
	/// </summary>
	private void Awake()
	{
		// commonに存在しない場合、作成する。
		_Common = GameObject.Find ("Common");
		if (_Common == null) {
            _Common = (GameObject)Instantiate(_CommonManager);
			_Common.name = "Common";
		}

		AwakeCommonRoutine ();
	}

	// Use this for initialization
	public virtual void Start() {

        // Loading runs as a coroutine because the scenario, characters and assets arrive from
        // asset bundles over several frames.
        StartCoroutine(LoadADV());

    }

    /// <summary>
    /// Auto mode is polled only in the adv scene.
    /// </summary>
    private void Update()
    {
        if (SceneChangeManager.LoadedSceneName == "adv")
        {
            AutoCheck();
        }
    }

    /// <summary>
    /// Stops every iTween running on this object and its children.
    /// </summary>
    private void OnDestroy()
    {
        iTween.Stop(this.gameObject, true);
    }

    /// <summary>
    /// Chooses the scenario source in priority order: cached story and event data, then tutorial
    /// data, then a name from GetScenarioName. Characters and assets load before the loading screen
    /// closes and playback starts; the camera fields of view are then scaled for canvases whose
    /// height differs from 720.
    /// </summary>
    public IEnumerator LoadADV() {

		if (ModelManager.UserDataModel.user_param.ingame_tutorial_progress > 0) {
            _StoryData = (UserDataModel.StoryData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("StoryData", false);
		}
		else {
            _StoryData = (UserDataModel.StoryData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("StoryData", true);
		}
        _EventLocaleData = (UserDataModel.EventLocaleData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventLocaleData", false);
		_EventData = (UserDataModel.EventData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventData", false);
	
		// MAIN_STORY is the default title type; event_type 2 switches it to SIDE_STORY and 3, 4 or
		// 5 to FREE_QUEST.
		_AdvTitle.SetTitleType (Defs.GameType.MAIN_STORY);
		if (_StoryData != null && _EventData != null) {
            if (_EventLocaleData != null)
            {
                if (_EventLocaleData.event_type == 2)
                {
                    _AdvTitle.SetTitleType(Defs.GameType.SIDE_STORY);
                }
                else if (_EventLocaleData.event_type == 3 || _EventLocaleData.event_type == 4 || _EventLocaleData.event_type == 5)
                {
                    _AdvTitle.SetTitleType(Defs.GameType.FREE_QUEST);
                }
            }
            // event_type 7 loads an in-game tutorial scenario from adv_scenario0 chosen by
            // progress: 1 gives tuto_ingame00, 2 gives 01, 4 gives 02, and 6 gives 04 when
            // ingame_tutorial_flag is 1 or 03 otherwise. Any other value falls back to 00.
            if (_EventLocaleData != null && _EventLocaleData.event_type == 7)
            {

                int status = ModelManager.UserDataModel.user_param.ingame_tutorial_progress;

                string scenario = "tuto_ingame00";

                // チュートリアルの進行度に応じたシナリオを選ぶ
                switch (status)
                {
                    case 1:
                        scenario = "tuto_ingame00";
                        break;
                    case 2:
                        scenario = "tuto_ingame01";
                        break;
                    case 4:
                        scenario = "tuto_ingame02";
                        break;
                    case 6:
                        if (ModelManager.UserDataModel.user_param.ingame_tutorial_flag == 1)
                        {
                            scenario = "tuto_ingame04";
                        }
                        else
                        {
                            scenario = "tuto_ingame03";
                        }
                        break;
                    default:
                        scenario = "tuto_ingame00";
                        break;
                }

                // Any .xml extension is stripped before the bundle lookup.
                yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTextAsset("adv_scenario0", scenario.Replace(".xml", ""), (res) => {
                    LoadScenario(res);
                }, true));
            }
            else
            {
                yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTextAsset("adv_scenario1", _StoryData.scene_name.Replace(".xml", ""), (res) => {
                    LoadScenario(res);
                }, true));
            }

        } else if (tutorialData != null) {
            string tutorial_name = tutorialData.loadScenario;

			is_tutorial = true;
			// Tutorial scenes start the background camera at a field of view of 60 before the
			// ratio below is applied.
			GameObject.Find("BgCamera").GetComponent<Camera>().fieldOfView = 60f;
			yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTextAsset("adv_scenario0", tutorial_name.Replace(".xml", ""), (res) => {
				LoadScenario(res);
			}, true));
		}     
        else {
            LoadScenario();
        }

        yield return StartCoroutine(CreateCharaCoroutine());
        yield return StartCoroutine(LoadADVAsset());

        // Scales both cameras by 1 + |height − 720| / height of the CanvasUI rect. A 720 tall
        // canvas gives 1; a 960 tall canvas gives 1 + 240/960 = 1.25, widening the view by a
        // quarter.
        float camera_ratio = 1f + System.Math.Abs(GameObject.Find("CanvasUI").GetComponent<RectTransform>().sizeDelta.y - 720f) / GameObject.Find("CanvasUI").GetComponent<RectTransform>().sizeDelta.y;
        GameObject.Find("BgCamera").GetComponent<Camera>().fieldOfView *= camera_ratio;
        GameObject.Find("CharaTextureCamera").GetComponent<Camera>().fieldOfView *= camera_ratio;

        // The loading screen closes only after the character and asset coroutines above have
        // finished.
        SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading(SceneChangeManager.LoadingType.Default, default(Color), 0f);
        StartScenarioRoutine();
    }

    /// <summary>
    /// Shows or hides the message window and the choice panel together.
    /// </summary>
    public void HideMessageWindow(bool active) {
        if (active) {
            _AdvMessage.SetActive(true);
            MyAdvSelect.gameObject.SetActive(true);
        }
        else {
            _AdvMessage.SetActive(false);
            MyAdvSelect.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// OptionMenuを利用できる画面か判別（true：OK、false：NG）
    /// </summary>
    /// <returns>true：Option画面が利用できるシーン</returns>
    public bool OptionMenuEnable() {
        // ADVシーン且つCommunicationTestはオプションが利用できる
        if ((SceneChangeManager.LoadedSceneName == "adv") || (Application.loadedLevelName == "CommunicationTest"))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clears the cursor, message and name before EndRoutine stops sound and changes scene.
    /// </summary>
    public void FinishScenario() {

        StopNextCursor ();

        MessageText = string.Empty;
        NameText = string.Empty;

        EndRoutine ();
	}

    public void ChangeScene(string scene_name) {

        // 二重にシーン遷移しないようにする
        if (_isSceneChanging)
            return;
        // Input is blocked for good and any pending StopExclusive is cancelled, so a scheduled
        // unblock cannot reopen input during the transition.
        _isSceneChanging = true;
        _isTouchExclusive = true;
        CancelInvoke("StopExclusive");

        // チュートリアルの場合は保存したのち切り替える
        if (tutorialData != null)
        {
            // Tutorial runs save progress first. The data is cloned before the static field is
            // cleared because the transition reads its next scene, loading type and wait flag;
            // scene_name is not used on this path.
            ModelManager.Instance.StartCoroutine(
               TutorialManager.savePassAdvTutorial(tutorialData.m_checkFlg, () =>{
                    //チュートリアルデータのcloneをインスタンス化しとく
                    TutorialAdvData _tData = new TutorialAdvData();
                    _tData.clone(tutorialData);

                    //保存のリクエスト投げ終わったらチュートリアルデータ破棄
                    tutorialData = null;

                    //シーン切り替え開始
                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(
                    _tData.nextSceneName, _tData.loadingType,
                    _tData.isLoadingWait, true);
                })
               );

        }
        else
        {
            // Normal exits use the image loading screen.
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene(scene_name, SceneChangeManager.LoadingType.Image,false,true);
        }
        
    }

    /// <summary>
    /// Toggles auto mode; _AutoButton is active only while auto mode is on.
    /// </summary>
    public void ClickAutoButton()
    {
        is_auto = !is_auto;
        _AutoButton.gameObject.SetActive(is_auto);
    }

    /// <summary>
    /// 演出待ちフラグを設定する
    /// </summary>
    public void SetWaiting(bool value)
    {
        this.waiting = value;
    }

    /// <summary>
    /// 選択肢シナリオ中フラグを設定する
    /// </summary>
    public void SetSelectScenario(bool value)
    {
        this.is_select_scenario = value;
    }

    private bool IsADV()
    {
        return ((SceneChangeManager.LoadedSceneName == "adv") || (Application.loadedLevelName == "CommunicationTest"));
    }

    /// <summary>
    /// Starts one AutoNextScene per finished line; push_auto_button stays set until that coroutine
    /// has acted.
    /// </summary>
    private void AutoCheck()
    {
        if (this.is_auto)
        {
            if (this._showMessageEnd)
            {
                if (!this.push_auto_button)
                {
                    this.push_auto_button = true;
                    StartCoroutine(this.AutoNextScene(this.wait_time));
                }
            }
        }
    }

    /// <summary>
    /// False during a wait tag or while an effect, title, item or character display has set
    /// waiting; ShowMessage and clicks do nothing then.
    /// </summary>
    private bool IsPlaying()
    {
        if (this.is_playing == true && waiting == false)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// シーン上のオブジェクトを取得し、初期化する
    /// </summary>
    protected void AwakeCommonRoutine() {

		// Scene objects are found by fixed hierarchy paths; each list is filled left, center,
		// right so indices 0, 1, 2 match across lists. A path that finds nothing throws here when
		// .gameObject is read.
		_charaHolder = GameObject.Find("CharaHolder");
		_charaDirects.Add(_charaHolder.transform.FindChild("Left/CharaLeft").gameObject);
		_charaDirects.Add(_charaHolder.transform.FindChild("Center/CharaCenter").gameObject);
		_charaDirects.Add(_charaHolder.transform.FindChild("Right/CharaRight").gameObject);

        _charaCameras.Add(_charaHolder.transform.FindChild("Left/CameraCharaLeft").gameObject.GetComponent<Camera>());
        _charaCameras.Add(_charaHolder.transform.FindChild("Center/CameraCharaCenter").gameObject.GetComponent<Camera>());
        _charaCameras.Add(_charaHolder.transform.FindChild("Right/CameraCharaRight").gameObject.GetComponent<Camera>());

        _AdvCharaTextures = transform.Find("AdvCharaTextures").gameObject;

        _charaTextures.Add(_AdvCharaTextures.transform.FindChild("Textures/Left/ImageLeft").gameObject);
        _charaTextures.Add(_AdvCharaTextures.transform.FindChild("Textures/Center/ImageCenter").gameObject);
        _charaTextures.Add(_AdvCharaTextures.transform.FindChild("Textures/Right/ImageRight").gameObject);

        _charaTextureGameObjects.Add(_AdvCharaTextures.transform.FindChild("Textures/Left").gameObject);

        _charaTextureGameObjects.Add(_AdvCharaTextures.transform.FindChild("Textures/Center").gameObject);

        _charaTextureGameObjects.Add(_AdvCharaTextures.transform.FindChild("Textures/Right").gameObject);

        _charaRawImages.Add(_AdvCharaTextures.transform.FindChild("Textures/Left/ImageLeft").gameObject.GetComponent<RawImage>());

        _charaRawImages.Add(_AdvCharaTextures.transform.FindChild("Textures/Center/ImageCenter").gameObject.GetComponent<RawImage>());

        _charaRawImages.Add(_AdvCharaTextures.transform.FindChild("Textures/Right/ImageRight").gameObject.GetComponent<RawImage>());

        // The sepia camera is only looked up in the adv scene, so the sepia effects rely on that
        // scene.
        if (SceneChangeManager.LoadedSceneName == "adv")
        { 
            _CharaTextureCameraSepiaTone = _AdvCharaTextures.transform.Find("CharaTextureCamera").gameObject;
		}

		_AdvMessage = GameObject.Find("AdvMessage");

		MyAdvMessage = _AdvMessage.GetComponent<AdvMessage>();

        _nextCursor = _AdvMessage.transform.FindChild("FieldText/NextCursor/CursorImage").gameObject.GetComponent<RawImage>();

        _nameLabelObj = _AdvMessage.transform.FindChild("FieldText/FieldName/TextName").gameObject.GetComponent<Text>();

		_messageLabelObj = _AdvMessage.transform.FindChild("FieldText/TextMessage").gameObject.GetComponent<Text>();

		_buttonAllWindow = _AdvMessage.transform.FindChild("ButtonAllwindow").gameObject;

		_orgCharaPosDirects.Add(GameObject.Find("CharaLeft").transform.localPosition);
		_orgCharaPosDirects.Add(GameObject.Find("CharaCenter").transform.localPosition);
		_orgCharaPosDirects.Add(GameObject.Find("CharaRight").transform.localPosition);

        _textNameBG = GameObject.Find("TextNameBG").GetComponent<Image>();

        _textMessageBG = GameObject.Find("TextMessageBG").GetComponent<Image>();

        // Texture holder start positions are recorded only in the adv scene; the camera-out
        // effects restore them later.
        if(SceneChangeManager.LoadedSceneName == "adv")
        { 
            _AdvCharaTextures.SetActive(true);

            MyAdvSelect = GameObject.Find("AdvSelect").GetComponent<AdvSelect>();

			_charaRenderTexturesPostion.Add(_charaTextureGameObjects[0].transform.localPosition);
			_charaRenderTexturesPostion.Add(_charaTextureGameObjects[1].transform.localPosition);
			_charaRenderTexturesPostion.Add(_charaTextureGameObjects[2].transform.localPosition);
		}
        else
        {
            if (Application.loadedLevelName == "CommunicationTest")
            {
                MyAdvSelect = GameObject.Find("AdvSelect").GetComponent<AdvSelect>();
            }

            _AdvCharaTextures.SetActive(true);
        }

        // initParam builds the per-order lists and arrays that later code indexes, so it runs
        // before any message is parsed.
        this.initParam();

		// The back log is used only when the flag is set and a BackLogMenu exists; otherwise the
		// flag is cleared and CheckMessage skips saving.
		if (useBackLog) {

			_compBackLogMenu = FindObjectOfType<BackLogMenu>();

			if (_compBackLogMenu == null) {

				useBackLog = false;
			}
		}

		// useBackGroundChangeは、プレハブ上で設定
		if (useBackGroundChange) {

			GameObject bg = GameObject.Find("AdvBackGround");
			if (bg == null) {
				useBackGroundChange = false;
			}
			else {
				_compBackGroundImage = bg.transform.FindChild("BackGroundImage").gameObject.GetComponent<Image>();

				_compBackGroundColorImage = _compBackGroundImage.gameObject.transform.FindChild("BackGroundColor").gameObject.GetComponent<Image>();

				// The color overlay starts hidden; SetBgColor shows it when an order asks for a
				// color.
				_compBackGroundColorImage.gameObject.SetActive(false);
			}
		}

		// useForeGroundEffectは、プレハブ上で設定
		if (useForeGroundEffect) {

			GameObject bg = GameObject.Find("AdvForeGroundEffect");
			if (bg == null) {

				useForeGroundEffect = false;
			}
			else {

				_compFadeSceneImage = bg.transform.FindChild("ImageFade").gameObject.GetComponent<RawImage>();
			}
		}
	}

    /// <summary>
    /// シナリオ名を取得
    /// </summary>
    protected string GetScenarioName() {
        string scenarioname = string.Empty;

        string num = "1";

        string type = "AdvScenario";

		// The type follows the scene being loaded: RootMenu gives CommuScenario1, and adv or
		// anything else gives AdvScenario1.
		switch (SingletonMonoBehaviour<SceneChangeManager>.Instance.m_next_scene_name) {

            case "RootMenu":
                type = "CommuScenario";
                num = "1";
				break;

            case "adv":
                type = "AdvScenario";
                num = "1";
                break;
            default:
				break;
        }

		// DEBUG：デバッグフラグがtrueの場合、入力シナリオを使用する
		if (isDebug && DebugScenarioName.Length > 0)
		{
            scenarioname = DebugScenarioName;
        } else {
            scenarioname = type + num;
        }

        return scenarioname;
    }

    /// <summary>
    /// シナリオをロードする
    /// </summary>
    protected void LoadScenario(TextAsset scenario) {

        // Clears the name and message before DramaSystem replaces the script, so no text from a
        // previous scenario stays visible; the two overloads below do the same.
        NameText = string.Empty;
        MessageText = string.Empty;
        DramaSystem.LoadScript(scenario);

    }

	protected void LoadScenario(string scenarioName) {

        NameText = string.Empty;
        MessageText = string.Empty;
        DramaSystem.LoadScript(scenarioName);

	}


	protected void LoadScenario() {

        NameText = string.Empty;
        MessageText = string.Empty;
		// Uses the name computed by GetScenarioName, including the debug override.
		DramaSystem.LoadScript(GetScenarioName());
	}

    /// <summary>
    /// シナリオを開始する演出を行う
    /// </summary>
    public virtual void StartScenarioRoutine() {

        //シナリオが再開された場合に備えて、フラグを初期化しておく。
        _isLastScene = false;
        // Besides restarts, _isLastScene is cleared because scanning every order's tags during
        // asset loading can set it through a jump=end tag.
        is_playing = true;
        this.SetWaiting(false);

        _sceneCount = 0;
        NameText = string.Empty;

        // Applies order 0's columns before its message starts, matching what ProgressScene does
        // for later orders.
        ExeCommonScenario();

        // シナリオスタート
        StartShowMessageRepeat();

		// Order 0's exclusive time is set here because UpSceneCount only sets it for later orders.
		if (DramaSystem.ScriptOrders[_sceneCount].f_exclusive_sec > 0) {
			SetExclusive(DramaSystem.ScriptOrders[_sceneCount].f_exclusive_sec);
		}
    }

    /// <summary>
    /// シナリオを終了する演出を行う
    /// </summary>
    public virtual void EndRoutine() {
        // Stops all sound and unloads the BGM this scenario loaded itself; BGM loaded at boot was
        // never added to _BGMs.
        if (SoundManager.Instance) { 
            SoundManager.SEStopAll();
            SoundManager.VoiceStopMain();
            SoundManager.VoiceStopSub();
            SoundManager.StopBGM();
            //入れたBGMを解放する
			foreach(BgmNo bgmname in _BGMs){
				SoundManager.Instance.UnloadBGM(bgmname);
			}
        }

        // ADVによる初回チュートリアル終了を送る
        if (!TutorialManager.checkEndTutorial(TutorialFlg.SECOND) && TutorialManager.SecondTutorial) {
            // Marks the SECOND tutorial as ended locally and sends the flag to the server.
            TutorialManager.addEndTutorial(TutorialFlg.SECOND);
            ModelManager.SetCoroutine(APIManager.Instance.SetTutorialFlag(1, (res) => { }));
        }

        // Routing: without story data the next scene is StageResult. Archived stories go to
        // EventReward when ep_id is non-zero and to town_map otherwise. Otherwise a non-zero ep_id
        // goes to EventReward, tutorial events advance or finish the in-game tutorial, sub_type 2
        // events return to town_map once their stage is cleared and not new, and the rest go to
        // StageResult.
        if (_StoryData != null)
        {
            if (_StoryData.archive_flag)
            {
                if (_EventLocaleData != null)
                {
                    if (_EventLocaleData.ep_id != 0)
                    {
                        ChangeScene("EventReward");
                    }
                    else
                    {
                        ChangeScene("town_map");
					}
                }
                else
                {
                    ChangeScene("town_map");
				}
            }
            else
            {
                if (_EventLocaleData != null)
                {
                    if (_EventLocaleData.ep_id != 0)
                    {
                        ChangeScene("EventReward");
                        return;
                    }
                    else if (_EventLocaleData.event_new_flag)
                    {
                        // This call does not return; later ChangeScene calls below are then
                        // ignored by its _isSceneChanging guard.
                        ChangeScene("town_map");
                    }
                }
              
                if (_EventLocaleData != null)
                {
                    #region チュートリアル対応

                    if (_EventLocaleData.event_type == 7 && ModelManager.UserDataModel.user_param.ingame_tutorial_progress > 0)
                    {

                        // Progress 6 is the last tutorial step: progress resets to 0,
                        // ingame_tutorial_flag becomes 1, the INGAME tutorial is marked done, and
                        // town_map loads after the user data is saved.
                        if (ModelManager.UserDataModel.user_param.ingame_tutorial_progress == 6)
                        {

                            ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 0;
                            ModelManager.UserDataModel.user_param.ingame_tutorial_flag = 1;
                            TutorialManager.addEndTutorial(TutorialFlg.INGAME);

                            UIManager.Instance.setVisibleConnectingScreen(true);
                            ModelManager.SetCoroutine(APIManager.Instance.setUserData(ModelManager.UserDataModel.user_param, (res) =>
                            {
                                UIManager.Instance.setVisibleConnectingScreen(false);
                                ChangeScene("town_map");
                            }));
                        }
                        else
                        {
                            if (_EventLocaleData.event_type == 7)
                            {
                                // Earlier steps store the next tutorial stage id in both cached
                                // event objects and move progress on (2 to 3, 4 to 5) before
                                // saving and going straight to inGame.
                                switch (ModelManager.UserDataModel.user_param.ingame_tutorial_progress)
                                {
                                    case 1:
                                        _EventLocaleData.event_data[0].stage_id = 71000001;
                                        _EventData.stage_id = 71000001;
                                        break;
                                    case 2:
                                        ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 3;
                                        _EventLocaleData.event_data[0].stage_id = 71000002;
                                        _EventData.stage_id = 71000002;
                                        break;
                                    case 4:
                                        ModelManager.UserDataModel.user_param.ingame_tutorial_progress = 5;
                                        _EventLocaleData.event_data[0].stage_id = 71000003;
                                        _EventData.stage_id = 71000003;
                                        break;
                                    default:
                                        _EventLocaleData.event_data[0].stage_id = 71000001;
                                        _EventData.stage_id = 71000001;
                                        break;
                                }
                                // The caches are written back so the next scene reads the updated
                                // stage id.
                                SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventLocaleData", _EventLocaleData);
                                SingletonMonoBehaviour<CacheManager>.Instance.SetGroupCache("EventData", _EventData);

                                UIManager.Instance.setVisibleConnectingScreen(true);
                                ModelManager.SetCoroutine(APIManager.Instance.setUserData(ModelManager.UserDataModel.user_param, (res) =>
                                {
                                    UIManager.Instance.setVisibleConnectingScreen(false);
                                    // Goes to inGame directly through SceneChangeManager rather
                                    // than ChangeScene.
                                    SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("inGame", SceneChangeManager.LoadingType.Image, true, false);
                                }));
                            }
                            else
                            {
                                ChangeScene("StageResult");
                            }
                        }
                    }
                    else
                    {

                        // For sub_type 2 events the player returns to town_map only if the stage
                        // already has progress that is cleared and not new.
                        if (_EventData != null && _EventLocaleData.sub_type == 2)
                        {

                            if (ModelManager.UserDataModel.stageprogress_list.ContainsKey(_EventData.stage_id) &&
                                !ModelManager.UserDataModel.stageprogress_list[_EventData.stage_id].new_flag
                                && ModelManager.UserDataModel.stageprogress_list[_EventData.stage_id].clear_flag)
                            {

                                ChangeScene("town_map");
                            }
                            else
                            {
                                ChangeScene("StageResult");
                            }
                        }
                        else
                        {
                            ChangeScene("StageResult");
                        }
                    }

                    #endregion

                }
                else
                {
                    ChangeScene("StageResult");
				}
            }
        }
        else
        {
            ChangeScene("StageResult");
		}
    }

    /// <summary>
    /// シーンを進める
    /// </summary>
    public void NextScene() {

        // Only moves the index; none of the setup in ProgressScene runs.
        UpSceneCount ();
    }

	/// <summary>
	/// シーンを進めた際に行う演出を行う。
	/// </summary>
	protected void ProgressScene()
	{
        // Order matters: the index moves first, then effects from the old order are stopped,
        // running fades and tweens are finished, and the new order is applied. UpSceneCount has
        // already reset the tag-derived skip state through initParam, so the skip pass here mainly
        // completes timer and tween driven fades.
        UpSceneCount ();

		// 画面効果を止める
		StopScreenEffect (false);

        // スキップ処理を行う
        ExeCommonSkip();

        // 演出を行う
        ExeCommonScenario();

    }

    /// <summary>
    /// 入力された演出を行う※プロセスは行わない(StartShowMessageRepeatで実施)。
    /// </summary>
    protected void ExeCommonScenario() {

		// Applies the current order's columns only; tags inside the message are run by
		// StartShowMessageRepeat and ShowMessage.
		ChangeFadeScene();

        // 名前を変更
		ChangeCharaName();

        // 背景を変える
        ChangeBack();

        // 画面効果を変える
        ChangeScreenEffect();

        // キャラの表示を切り替える
        if (SceneChangeManager.LoadedSceneName == "adv")
        {
            // In the adv scene an order flagged in _TitleFlag fades each direction's characters
            // out instead of changing them, unless the model is delete_direct, which deletes at
            // once; SetTitleLogic shows them after the title card.
            if (!_TitleFlag[DramaSystem.ScriptOrders[_sceneCount].i_id])
            {
                ChangeChara();
            }
            else {
                if (DramaSystem.ScriptOrders[_sceneCount].s_left_model == "delete_direct")
                {
                    SetCharaView(Defs.AdvCharaDir.LEFT, DramaSystem.ScriptOrders[_sceneCount].s_left_model);
                }
                else
                {
                    SetCharaView(Defs.AdvCharaDir.LEFT, "hide");
                }

                if (DramaSystem.ScriptOrders[_sceneCount].s_center_model == "delete_direct")
                {
                    SetCharaView(Defs.AdvCharaDir.CENTER, DramaSystem.ScriptOrders[_sceneCount].s_center_model);
                }
                else
                {
                    SetCharaView(Defs.AdvCharaDir.CENTER, "hide");
                }

                if (DramaSystem.ScriptOrders[_sceneCount].s_right_model == "delete_direct")
                {
                    SetCharaView(Defs.AdvCharaDir.RIGHT, DramaSystem.ScriptOrders[_sceneCount].s_right_model);
                }
                else
                {
                    SetCharaView(Defs.AdvCharaDir.RIGHT, "hide");
                }

            }

        }
        else {
            ChangeChara();
        }

        // キャラのアニメーション変更
        ChangeAnim();

        // キャラのフェイスアニメーション変更
        ChangeFace();

        // ウィンドウを変更
        ChangeWindow();
    }

    /// <summary>
    /// スキップ時に行う演出を行う。
    /// </summary>
    protected void ExeCommonSkip() {

		// Each step brings one kind of running effect to its end state, using what AddProcessTag
		// recorded for the current order.
		SkipFadeChara();

		StopCharaMoveTween();

		SkipFadeBackGroundColor();

		SkipFadeScene();

		SkipRotate();

		SkipSelect();

		SkipCamera();

		SkipEffect();

        SkipBGM();

        SkipShowItem();
        SkipShowChara();

        SkipAnim();

        SkipChara();
        
        SkipFace();

    }

    /// <summary>
    /// シーン番号を進める
    /// </summary>
    protected void UpSceneCount() {

		// Does nothing once the last order is reached.
		if (!_isLastScene) {

			// Both branches advance by one order.
			if (!is_select_scenario) {
				_sceneCount++;
			}
			// 選択肢時
			else {

				_sceneCount++;

			}

			// 飛び先処理
			DoJump ();

			// initParam clears every tag-derived state for the new order, and the text speed
			// values are restored after it. A jump tag from the order being left has already moved
			// _sceneCount through DoJump just before this.
			initParam ();
			is_speed_change = speed_change_default;
			delay_time = default_delay_time;
			repeat_time = default_repeat_time;

			// The order is last when it is the final index, or, outside a select scenario, when
			// the next order's i_id exceeds 1000. With 10 orders, reaching index 9 marks it last.
			if (DramaSystem.ScriptOrders.Length - 1 <= _sceneCount)
			{
				_isLastScene = true;
			}

			if (!is_select_scenario) {
				if (((_sceneCount + 1) <= (DramaSystem.ScriptOrders.Length - 1)) && DramaSystem.ScriptOrders[_sceneCount + 1].i_id > 1000) {
					_isLastScene = true;
				}
			}
			else if (!_sceneEnd) {
				// 選択肢を選んだ演出終わった
				_isLastScene = false;
			}

			// 入力を受け付けない時間を設定する
			if (DramaSystem.ScriptOrders[_sceneCount].f_exclusive_sec > 0) {
				// Blocks input for this order's f_exclusive_sec seconds.
				SetExclusive(DramaSystem.ScriptOrders[_sceneCount].f_exclusive_sec);
			}
		}
    }

    /// <summary> 飛び先演出
    /// 飛び先シナリオへのインデックスを探し、飛び先のインデックスに移動する。
    /// </summary>
    public void GotoSceneCount(int id = 1, Action finish = null) {

        // 飛び先のインデックスを取得
        _sceneCount = DramaSystem.GetScriptOrdersIndexAsIID (id);

		// Steps back one because the OnClickedAllWindowButton call below advances through
		// ProgressScene, which adds one again. Jumping to i_id 20 stored at index 7 sets 6 here
		// and 7 after the click.
		_sceneCount--;

		// waiting is cleared so the click below is not ignored, and ShowMessageSkip sets
		// _showMessageEnd so the click takes the advance path; the click still does nothing on the
		// last order or while input is blocked.
		this.SetWaiting(false);

		SetWindow(true);

		// スキップ処理を行う
		ShowMessageSkip();

		// 演出を行う
		OnClickedAllWindowButton ();

        if (finish != null) {
			finish();
        }
	}



    /// <summary>
    /// メッセージの表示を始める
    /// </summary>
    protected void StartShowMessageRepeat()
	{
		// Resets the line state, then CheckMessage rebuilds _showMessageList and the tag tables
		// for the current order before anything reads them.
		_showMessageList.Clear ();

        // 初期化
        MessageText = string.Empty;

        // メッセージを小分け用の文字列をリセット
        _showMessageStrIndex = 0;
		
		// メッセージの処理を行う
		CheckMessage();
		
		// Any earlier timer is cancelled so two never tick together.
		CancelInvoke("ShowMessage");

        // Scene再生終了
        _showMessageEnd = false;
        // 入力エリア再設定
        SetUI();

        // Only tags at position 0 run here because _showMessageStrIndex was just reset. Known
        // sequences are chained so each step starts in the previous step's finish callback; any
        // other set runs through DoProcessTag all at once.
        if (PreProcessList.ContainsKey(_showMessageStrIndex))
        {
            _showMessageStrIndexProcess = _showMessageStrIndex;
            // Five entries: effect, left item, right item, background, effect. Indexing
            // PreProcessList[0] here reads the same entry, since the index is 0.
            if(PreProcessList[_showMessageStrIndex].Count == 5) {
                if(PreProcessList[_showMessageStrIndex][0][0] == "preeffect" && 
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowitem_left" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preshowitem_right" &&
                    PreProcessList[_showMessageStrIndex][3][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][4][0] == "preeffect") {
                    // The finish arguments passed here reach the callbacks as str and str2 but are
                    // not used; each callback reads its next value from the table.
                    DoEffect (PreProcessList [0] [0] [1], (str) => {

                        string PreParam = PreProcessList[0][2][1];

                        DoItem(PreProcessList[0][1][0] + '^' + PreProcessList[0][1][1], (str2) => {

                            DoItem(PreProcessList[0][2][0] + '^' + PreProcessList[0][2][1], (str3) => {

                                DoChangeBack(PreProcessList[0][3][1], (str4) => {

                                    DoEffect(PreProcessList[0][4][1]);
                                });
                            });
                        }, PreParam);
                    }, PreProcessList [0] [1] [1]);
                } else {
                    for (int PreProcessIndex = 0; PreProcessIndex < PreProcessList[_showMessageStrIndex].Count; PreProcessIndex++)
                    {
                        DoProcessTag(PreProcessList[_showMessageStrIndex][PreProcessIndex]);
                    }
                }
            } else if(PreProcessList[_showMessageStrIndex].Count == 4) {
                // title, preplace, pre_bg, preeffect: the title and place cards show in turn,
                // characters appear through SetTitleLogic, then the background and closing effect
                // follow.
                if (PreProcessList[_showMessageStrIndex][0][0] == "title" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preplace" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][3][0] == "preeffect") {
                    ShowTitle(PreProcessList[_showMessageStrIndexProcess][0][1], () =>
                    {
                        ShowPlace(PreProcessList[_showMessageStrIndexProcess][1][1], (str2) =>
                        {
                            SetTitleLogic();
                            DoChangeBack(PreProcessList[_showMessageStrIndexProcess][2][1], (str3) =>
                            {
                                DoEffect(PreProcessList[_showMessageStrIndexProcess][3][1]);
                            });
                        });
                    });
                } else if (PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][3][0] == "precenter_camera" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][3][0] == "preall_camera") {
                    // Effect, background, effect, then the camera tag rebuilt as name^value for
                    // DoChangeCamera.
                    DoEffect(PreProcessList[_showMessageStrIndexProcess][0][1], (str1) =>
                    {
                        DoChangeBack(PreProcessList[_showMessageStrIndexProcess][1][1], (str2) =>
                        {
                            DoEffect(PreProcessList[_showMessageStrIndexProcess][2][1], (str3) =>
                            {
                                DoChangeCamera(PreProcessList[_showMessageStrIndexProcess][3][0] + '^' + PreProcessList[_showMessageStrIndexProcess][3][1], (str4) =>
                                {
                                });
                            });
                        });
                    });
                } else if (PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][3][0] == "preeffect") {
                    // Effect, two background changes, then a closing effect.
                    DoEffect(PreProcessList[_showMessageStrIndexProcess][0][1], (str1) =>
                    {
                        DoChangeBack(PreProcessList[_showMessageStrIndexProcess][1][1], (str2) =>
                        {
                            DoChangeBack(PreProcessList[_showMessageStrIndexProcess][2][1], (str3) =>
                            {
                                DoEffect(PreProcessList[_showMessageStrIndexProcess][3][1]);
                            });
                        });
                    });
                }
                else if (PreProcessList[_showMessageStrIndex][0][0] == "preshowitem_left" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][3][0] == "preeffect")
                {
                    // Item first, then effect, background and a closing effect.
                    DoItem(PreProcessList[_showMessageStrIndexProcess][0][0] + '^' + PreProcessList[_showMessageStrIndexProcess][0][1], (str1) =>
                    {
                        DoEffect(PreProcessList[_showMessageStrIndexProcess][1][1], (str2) =>
                        {
                            DoChangeBack(PreProcessList[_showMessageStrIndexProcess][2][1], (str3) =>
                            {
                                DoEffect(PreProcessList[_showMessageStrIndexProcess][3][1]);
                            });
                        });
                    });
                }
                else if (PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showitem_left" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][3][0] == "preeffect")
                {
                    // PreProcessList[0] is the current entry, since the index is 0 here.
                    DoEffect(PreProcessList[0][0][1], (str1) =>
                    {
                        DoItem(PreProcessList[0][1][0] + '^' + PreProcessList[0][1][1], (str2) =>
                        {
                            DoChangeBack(PreProcessList[0][2][1], (str3) =>
                            {
                                DoEffect(PreProcessList[0][3][1]);
                            });
                        });
                    });
                } else {
                    for (int PreProcessIndex = 0; PreProcessIndex < PreProcessList[_showMessageStrIndex].Count; PreProcessIndex++)
                    {
                        DoProcessTag(PreProcessList[_showMessageStrIndex][PreProcessIndex]);
                    }
                }
            } else if (PreProcessList[_showMessageStrIndex].Count == 3) {
                // Three entries: effect, background, effect.
                if (PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "pre_bg" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect")
                {
                    DoEffect(PreProcessList[_showMessageStrIndexProcess][0][1], (str1) =>
                    {
                        DoChangeBack(PreProcessList[_showMessageStrIndexProcess][1][1], (str2) =>
                        {
                            DoEffect(PreProcessList[_showMessageStrIndexProcess][2][1]);
                        });
                    });
                }
                else if (PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowitem_left" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowitem_center" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowitem_right" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowitem_left_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowitem_center_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowitem_right_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showitem_left" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showitem_center" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showitem_right" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showitem_left_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showitem_center_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showitem_right_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect")
                {
                    // Effect, item, closing effect. The closing effect's value travels as PreParam
                    // through DoItem's finish argument and arrives as str2. For
                    // [["preeffect","blackfadeout^1"],["preshowitem_left","X"],["preeffect","blackfadein^1"]]
                    // the calls are DoEffect("blackfadeout^1"), DoItem("preshowitem_left^X"),
                    // DoEffect("blackfadein^1").
                    DoEffect(PreProcessList[_showMessageStrIndexProcess][0][1], (str) =>
                    {
                        string PreParam = PreProcessList[_showMessageStrIndexProcess][2][1];

                        DoItem(PreProcessList[_showMessageStrIndexProcess][1][0] + '^' + PreProcessList[_showMessageStrIndexProcess][1][1], (str2) =>
                        {
                            DoEffect(str2);
                        }, PreParam);
                    }, PreProcessList[_showMessageStrIndexProcess][1][1]);
                }
                else if (PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowchara_left" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowchara_center" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowchara_right" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowchara_left_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowchara_center_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preshowchara_right_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showchara_left" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showchara_center" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showchara_right" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showchara_left_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showchara_center_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect" ||
                    PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "presecond_showchara_right_direct" &&
                    PreProcessList[_showMessageStrIndex][2][0] == "preeffect")
                {
                    // Same chain for characters, shown through DoChara.
                    DoEffect(PreProcessList[_showMessageStrIndexProcess][0][1], (str) =>
                    {
                        string PreParam = PreProcessList[_showMessageStrIndexProcess][2][1];

                        DoChara(PreProcessList[_showMessageStrIndexProcess][1][0] + '^' + PreProcessList[_showMessageStrIndexProcess][1][1], (str2) =>
                        {
                            DoEffect(str2);
                        }, PreParam);
                    }, PreProcessList[_showMessageStrIndexProcess][1][1]);
                } else {
                    for (int PreProcessIndex = 0; PreProcessIndex < PreProcessList[_showMessageStrIndex].Count; PreProcessIndex++)
                    {
                        DoProcessTag (PreProcessList [_showMessageStrIndex] [PreProcessIndex]);
                    }
                }
            } else if (PreProcessList[_showMessageStrIndex].Count == 2) {
                // Title then place: SetTitleLogic shows the characters after both cards.
                if (PreProcessList[_showMessageStrIndex][0][0] == "title" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preplace")
                {
                    ShowTitle(PreProcessList[_showMessageStrIndex][0][1], () =>
                    {
                        ShowPlace(PreProcessList[_showMessageStrIndex][1][1], (str) =>
                        {
                            SetTitleLogic();
                        });
                    });
                }
                else if (PreProcessList[_showMessageStrIndex][0][0] == "preeffect" &&
                    PreProcessList[_showMessageStrIndex][1][0] == "preplace")
                {
                    // Effect then place card, then the characters through SetTitleLogic.
                    DoEffect(PreProcessList[_showMessageStrIndex][0][1], (str) =>
                    {
                        ShowPlace(PreProcessList[_showMessageStrIndex][1][1], (str2) =>
                        {
                            SetTitleLogic();
                        });
                    });
                } else {
                    for (int PreProcessIndex = 0; PreProcessIndex < PreProcessList[_showMessageStrIndex].Count; PreProcessIndex++)
                    {
                        DoProcessTag(PreProcessList[_showMessageStrIndex][PreProcessIndex]);
                    }
                }
            } else {
                for (int PreProcessIndex = 0; PreProcessIndex < PreProcessList[_showMessageStrIndex].Count; PreProcessIndex++)
                {
                    DoProcessTag(PreProcessList[_showMessageStrIndex][PreProcessIndex]);
                }
            }
        }

        // With s_topen "all" or an empty message the whole text is written at once. The timer
        // still runs so tags fire at their positions and the end of the line is detected, but
        // ShowMessage appends nothing in all mode. The speed check here can only apply to an empty
        // message.
        if (DramaSystem.ScriptOrders[_sceneCount].s_topen == "all" || DramaSystem.ScriptOrders[_sceneCount].s_message.Length <= 0)
        {
            StopNextCursor();
            if (DramaSystem.ScriptOrders[_sceneCount].s_topen == "speed")
            {
                // s_topen "speed" halves both timings: 0.4 and 0.06 become 0.2 and 0.03 seconds.
                delay_time = delay_time / 2;
                repeat_time = repeat_time / 2;
            }
            MessageText = string.Empty;
            // List化されたセリフをマージして表示
            for (int i = 0; i < _showMessageList.Count; i++)
            {
                MessageText += _showMessageList[i];
            }
            CancelInvoke("ShowMessage");
            InvokeRepeating("ShowMessage", delay_time, repeat_time);
        }
        else {
            StopNextCursor();
            if (DramaSystem.ScriptOrders[_sceneCount].s_topen == "speed")
            {
                delay_time = delay_time / 2;
                repeat_time = repeat_time / 2;
            }

            // A text_speed_start tag at position 0 scales the whole line: a factor of 2 gives a
            // 0.8 second delay and a 0.12 second interval.
            if (start_text_speed != default_start_text_speed)
            {
                CancelInvoke("ShowMessage");
                InvokeRepeating("ShowMessage", delay_time * start_text_speed, repeat_time * start_text_speed);
            }
            else
            {
                CancelInvoke("ShowMessage");
                InvokeRepeating("ShowMessage", delay_time, repeat_time);
            }
        }
    }

    /// <summary> セリフを小分けして表示
    ///  InvokeRepeatingで１文字づつ間隔を開けて呼び出している。
    /// </summary>
    protected void ShowMessage() {
        // Each tick first runs the tags registered at the current index, then appends one
        // character. Ticks do nothing while IsPlaying is false, so waits and effects pause the
        // typing without cancelling the timer.
        if (IsPlaying ()) {
            // 表示位置に演出が登録されている場合は処理する
			if (ProcessList.ContainsKey(_showMessageStrIndex)) {
                _showMessageStrIndexProcess = _showMessageStrIndex;
				// With more than two tags at a position, known sequences are chained; otherwise
				// the tags run through DoProcessTag in registration order.
				if (ProcessList [_showMessageStrIndex].Count > 2) {
					if (ProcessList [_showMessageStrIndex] [0] [0] == "effect" && 
                        ProcessList [_showMessageStrIndex] [1] [0] == "bg" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "place") {
                        // effect, bg, place: the background value rides as the first finish
                        // argument and the place value as the second. After the place card the
                        // scene advances and the next line starts, so this sequence ends the
                        // current order.
                        DoEffect (ProcessList [_showMessageStrIndexProcess] [0] [1], (str) => {

                            string PreParam = ProcessList[_showMessageStrIndexProcess][2][1];

                            DoChangeBack(str, (str2) => {

                                ShowPlace(str2, (str3) => {

                                    // 再度チェック処理
                                    ProgressScene();

                                    // 呼び出しなおし
                                    StartShowMessageRepeat();
                                });
                            }, PreParam);
                        }, ProcessList [_showMessageStrIndexProcess] [1] [1]);
					} else if (ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
					           ProcessList [_showMessageStrIndex] [1] [0] == "bg" &&
					           ProcessList [_showMessageStrIndex] [2] [0] == "effect") {
						// effect, bg, effect: the same hand-off, ending with the second effect;
						// the next order then starts.
						DoEffect (ProcessList [_showMessageStrIndexProcess] [0] [1], (str) => {

                            string PreParam = ProcessList[_showMessageStrIndexProcess][2][1];

                            DoChangeBack(str, (str2) => {

                                DoEffect(str2, (str3) => {
						        		// 再度チェック処理
						        		ProgressScene();

						        		// 呼び出しなおし
						        		StartShowMessageRepeat();
						        	});
						        },PreParam);
						}, ProcessList [_showMessageStrIndexProcess] [1] [1]);
                    } else if (ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "showitem_left" && 
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "showitem_center" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "showitem_right" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "showitem_left_direct" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "showitem_center_direct" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "showitem_right_direct" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "second_showitem_left" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "second_showitem_center" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "second_showitem_right" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "second_showitem_left_direct" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "second_showitem_center_direct" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
                        ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "second_showitem_right_direct" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect") {
                        // Effect, item, effect: the item value is passed to the first callback,
                        // and the closing effect's value comes back through DoItem's finish
                        // argument.
                        DoEffect (ProcessList [_showMessageStrIndexProcess] [0] [1], (str) => {

                            string PreParam = ProcessList[_showMessageStrIndexProcess][2][1];

                            DoItem(ProcessList [_showMessageStrIndexProcess] [1] [0] + '^' + ProcessList [_showMessageStrIndexProcess] [1] [1], (str2) => {
                                DoEffect(str2);
						    }, PreParam);
						    }, ProcessList [_showMessageStrIndexProcess] [1] [1]);
					} else if (ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "showchara_left" && 
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "showchara_center" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "showchara_right" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "showchara_left_direct" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "showchara_center_direct" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "showchara_right_direct" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "second_showchara_left" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "second_showchara_center" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "second_showchara_right" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "second_showchara_left_direct" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "second_showchara_center_direct" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect" ||
						ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
						ProcessList [_showMessageStrIndex] [1] [0] == "second_showchara_right_direct" &&
						ProcessList [_showMessageStrIndex] [2] [0] == "effect") {
						DoEffect (ProcessList [_showMessageStrIndexProcess] [0] [1], (str) => {

                            string PreParam = ProcessList[_showMessageStrIndexProcess][2][1];

                            DoChara(ProcessList [_showMessageStrIndexProcess] [1] [0] + '^' + ProcessList [_showMessageStrIndexProcess] [1] [1], (str2) => {
                                DoEffect(str2);
						    }, PreParam);
						}, ProcessList [_showMessageStrIndexProcess] [1] [1]);
                    } else if (ProcessList [_showMessageStrIndex] [0] [0] == "effect" &&
                        ProcessList [_showMessageStrIndex] [1] [0] == "right_camera" &&
                        ProcessList [_showMessageStrIndex] [2] [0] == "effect") {
                        // effect, right_camera, effect: the camera tag is rebuilt as name^value
                        // and arrives as str, so right_camera with value 30 becomes
                        // DoChangeCamera("right_camera^30"); the closing effect's value is its
                        // finish argument.
                        DoEffect (ProcessList [_showMessageStrIndexProcess] [0] [1], (str) => {

                            string PreParam = ProcessList[_showMessageStrIndexProcess][2][1];

                            DoChangeCamera(str, (str2) => {
                                DoEffect (str2, null);
						    }, PreParam);
						}, ProcessList [_showMessageStrIndex] [1] [0] + '^' + ProcessList [_showMessageStrIndexProcess] [1] [1]);
					} else {
						for (int ProcessIndex = 0; ProcessIndex < ProcessList [_showMessageStrIndex].Count; ProcessIndex++) {
                            DoProcessTag(ProcessList[_showMessageStrIndex][ProcessIndex], ProcessIndex);
                        }
					}
				} else {
					for (int ProcessIndex = 0; ProcessIndex < ProcessList [_showMessageStrIndex].Count; ProcessIndex++) {

                        DoProcessTag (ProcessList [_showMessageStrIndex] [ProcessIndex], ProcessIndex);
					}
				}
			}

			// まだ文字を順に表示しないといけないかチェック
			if (_showMessageStrIndex >= _showMessageList.Count) {
                // 終了判定フラグ
                _showMessageEnd = true;
					
				// 口パク停止
				StopLipShape ();

				// 次送りキーを点滅
				ShowNextCursor ();

				// メッセージの表示繰り返しを終了
				CancelInvoke ("ShowMessage");
			} else {
                // In all mode the text is already written, so only the index moves.
                if (DramaSystem.ScriptOrders[_sceneCount].s_topen != "all")
                {
                    MessageText += _showMessageList[_showMessageStrIndex];
                }
				_showMessageStrIndex++;
			}
		}
	}

    /// <summary>
    /// メッセージの表示をスキップする。
    /// </summary>
    protected void ShowMessageSkip() {

        // 終了判定フラグ
        _showMessageEnd = true;

        // メッセージの表示繰り返しを終了
        CancelInvoke("ShowMessage");
        
        // 口パク停止
        StopLipShape();

		// 次送りキーを点滅
		ShowNextCursor ();

        // With isSkip set only endless shakes stop; shakes with a set duration run on.
        // ExeCommonSkip then applies the current order's recorded end states before the full text
        // is written.
        StopScreenEffect(true);

        // スキップ処理を行う
        ExeCommonSkip();

        // 文字を順次表示するための用意したメッセージをすべて表示する
        MessageText = string.Empty;
        // Joins every prepared entry, font wrapping included, so the result matches a fully typed
        // line.
        for (var i = 0; i < _showMessageList.Count; i++) {
            MessageText += _showMessageList[i];
        }
    }

    /// <summary>
    /// メッセージを１文字ずつに分ける。
    /// </summary>
    protected void CheckMessage()
    {
        // Walks the message once, removing each tag where it starts and registering it through
        // AddProcessTag, and adds every remaining character to _showMessageList. Because tags are
        // removed as the loop goes, i is also the index of the entry being added.
        string message = DramaSystem.ScriptOrders[_sceneCount].s_message;

        // <color=\"#000000\">、<size=\"10\">タグは入れれる。
        string tagColor = "color";
        string tagSize = "size";

        string tagColorEnd = "</" + tagColor + ">";
        string tagSizeEnd = "</" + tagSize + ">";

        string allMessage = string.Empty;
        // Bounds the tag loop over the whole message; when no tag matches anywhere, the loop
        // counts until the counter passes 100 and the brace stays as text.
        int infinityCheck = 0;
		message = ReplacePlayerName (message);
        for (int i = 0; i < message.Length; i++) {
            
            var text = message[i].ToString();

            // Handles several tags in a row: after one is removed, the character now at i is
            // checked again.
            while (text == "{")
            {
                MatchCollection matchCol = ProcessTag.Matches(message);
                if (matchCol.Count > 0)
                {
                    // The tag text becomes ["name", "value"] by dropping the braces and splitting
                    // on '='; the prefix before i sets its position.
                    AddProcessTag(i, message.Substring(0, i), matchCol[0].Value.Substring(1, matchCol[0].Value.Length - 2).Split('='));

                    message = message.Substring(0, i) + message.Substring(i + matchCol[0].Value.Length);

                    if (i < message.Length)
                    {
                        text = message[i].ToString();
                    }
                    else {
                        text = string.Empty;
                    }
                }

                infinityCheck++;
                if (infinityCheck > 100)
                {
                    break;
                }
            }

            string showCharacter = text.ToString();

            // フォント処理をする場合は
            if (DoProcessFont)
            {
                // Font state set by an earlier font tag wraps each character on its own, so every
                // entry is complete rich text when appended alone. After {font=#FF0000^40}, "あ"
                // becomes <size="40"><color="#FF0000">あ</color></size>.
                showCharacter = ProcessFontOpen + showCharacter + ProcessFontClose;
            }

            // 分割Tagは消さないといけない
            showCharacter = ReplaceSplitStr(showCharacter);

            _showMessageList.Add(showCharacter);
            allMessage += showCharacter;
        }

        // BackLogに保存
        if (useBackLog)
        {
            // The back log receives the name set by ChangeCharaName, which ExeCommonScenario runs
            // before this.
            _compBackLogMenu.saveLog(NameText, allMessage);
			BackLogstr = allMessage;
        }


		// s_tsize must be an integer string when present; an empty value uses 30. s_talign left,
		// center or right picks the anchor, an empty value gives UpperLeft, and any other value
		// keeps the previous alignment.
		if (DramaSystem.ScriptOrders [_sceneCount].s_tsize.Length > 0) {
			_messageLabelObj.fontSize = int.Parse(DramaSystem.ScriptOrders[_sceneCount].s_tsize);
		}
		else {
			_messageLabelObj.fontSize = DEF_FONT_SIZE;
		}
		if (DramaSystem.ScriptOrders [_sceneCount].s_talign.Length <= 0) {
			_messageLabelObj.alignment = TextAnchor.UpperLeft;
		}
		else {
			switch(DramaSystem.ScriptOrders [_sceneCount].s_talign) {
			case "left":
				_messageLabelObj.alignment = TextAnchor.UpperLeft;
				break;
			case "center":
				_messageLabelObj.alignment = TextAnchor.MiddleCenter;
				break;
			case "right":
				_messageLabelObj.alignment = TextAnchor.UpperRight;
				break;
			}
		}
    }

    /// <summary>
    /// While camera mode is on, showing or hiding the window also reactivates the character texture
    /// root.
    /// </summary>
    public void SetWindow(bool show = true) {
        if (all_camera_enable) {
            _AdvCharaTextures.SetActive(true);
        }
        _AdvMessage.SetActive(show);
    }

    /// <summary>
    /// Records camera mode and shows or hides the character texture root.
    /// </summary>
    public void ChangeAdvCamera(bool show = true) {
        all_camera_enable = show;
        _AdvCharaTextures.SetActive(show);
    }

    /// <summary>
    /// 名前窓とテキスト窓の表示を設定する
    /// </summary>
    void SetUI() {
        // Only in the adv or CommunicationTest scenes: the name box shows only when a name is set,
        // and the message box always shows.
        if (IsADV())
        {
            // 名前窓
            if (NameText.Length > 0)
            {
                _textNameBG.enabled = true;
            }
            else
            {
                _textNameBG.enabled = false;
            }

            // テキスト窓
            _textMessageBG.enabled = true;
        }
    }

    protected void SetActiveButtonAllWindow(bool active) {
        _buttonAllWindow.SetActive(active);
    }

    /// <summary>
    /// 名前を変更する処理
    /// </summary>
    protected void ChangeCharaName() {
		NameText = DramaSystem.ScriptOrders[_sceneCount].s_chara_name;
    }


	public IEnumerator AutoNextScene(float wait)
	{
        // 指定秒数待機する
        yield return new WaitForSeconds(wait);

		// A title card on screen is dismissed instead of advancing; the flag is cleared afterwards
		// so the next finished line can start a new wait.
		if (_AdvTitle.GetTitleShowing ()) {
			_AdvTitle.ClickTitle ();
		} else {
			OnClickedAllWindowButton ();
		}

		this.push_auto_button = false;
	}

	/// <summary>
	/// 入力を受け付けない時間を設定する。
	/// </summary>
	protected void SetExclusive(float time) {
		// Each call schedules its own StopExclusive; the earliest one to fire reopens input.
		_isTouchExclusive = true;
		Invoke ("StopExclusive", time);
	}


	/// <summary>
	/// 入力を受け付けない時間が終了した。
	/// </summary>
	protected void StopExclusive() {
		_isTouchExclusive = false;
	}
		
	/// <summary>
	/// 置換タグの、プレイヤー名を置き換える
	/// </summary>
	public string ReplacePlayerName(string str)
	{
        // Replaces every {player} with the stored user name; used on messages, speaker names and
        // before tags are stripped.
        return str.Replace (PlayerNameTag, ModelManager.UserDataModel.user_param.name);
	}

	/// <summary>
	/// 区切り文字を取り除く
	/// </summary>
	public string ReplaceSplitStr(string str)
	{
		return str.Replace (ProcessSplitTag, "");
	}

	/// <summary>
	/// 置換タグの、Directを取り除く
	/// </summary>
	public string ReplaceDollDirectStr(string str)
	{
		// Removes every "_direct", so "m01_direct" gives "m01".
		return str.Replace (DollDirectStr, "");
	}

	/// <summary>
	/// プレイヤー名を取り出す
	/// </summary>
	public string GetPlayerName()
	{
        return ModelManager.UserDataModel.user_param.name;
	}

	/// <summary>
	/// ウィンドウの演出処理を行う
	/// </summary>
	protected void ChangeWindow()
	{
		// Passes the order's window style and speaker to AdvMessage.
		MyAdvMessage.SetWindow (DramaSystem.ScriptOrders [_sceneCount].s_window, DramaSystem.ScriptOrders [_sceneCount].s_talk);
	}

	public void PauseAllTween() {
		// Pauses or resumes every iTween on this object and its children.
		iTween.Pause (this.gameObject, true);
	}

	public void ResumeAllTween() {
		iTween.Resume (this.gameObject, true);
	}

	/// <summary>
	///  次のカーソルを上下に揺らす
	/// </summary>
	protected void ShowNextCursor() {
		if (!_nextCursor.gameObject.activeSelf) {
			_nextCursor.gameObject.SetActive (true);
		}

		// 初期化
		_nextCursor.transform.localPosition = new Vector3 (0, 0);

		// Bobs the cursor 8 units up and back every 0.6 seconds from a reset position.
		iTween.MoveTo(_nextCursor.gameObject, iTween.Hash("y", _nextCursor.gameObject.transform.localPosition.y + 8, "islocal", true, "loopType", iTween.LoopType.pingPong, "time", .6f));

	}

	/// <summary>
	///  次のカーソルを隠す
	/// </summary>
	protected void StopNextCursor() {

		// Stops the bob and parks the cursor hidden at its origin, so the next ShowNextCursor
		// starts from the same place.
		iTween.Stop (_nextCursor.gameObject);
		
		// 初期化
		_nextCursor.gameObject.transform.localPosition = new Vector3 (0, 0);
		
		_nextCursor.gameObject.SetActive (false);
	}

	/// <summary>
	/// フォントタグを取り除く
	/// </summary>
	public string RemoveFontTag(string str) {
		// Sizeタグを取り除く
		str = SizeTag.Replace(str, "");
		// Colorタグを取り除く
		str = ColorTag.Replace(str, "");

		// 閉じタグを置き換える
		str = str.Replace (SizeTagClose, "");
		// Opening tags go by regex and closing tags by plain replace, so <size="40">ab</size>
		// becomes ab.
		str = str.Replace (ColorTagClose, "");

		return str;
	}

	/// <summary>
	/// プロセスタグを取り除く
	/// </summary>
	public string RemoveProcessTag(string str) {
		// Replaces {player} first so the result matches what CheckMessage would display, minus
		// tags.
		return ProcessTag.Replace(ReplacePlayerName(str), "");
	}
		
	/// <summary>
	/// 演出用のプロセスを設定する※シナリオ内の{}で定義された文字(プロセス)を、表示位置ごとに登録する。
	/// 例：あ{left_rotate=45^5}い{se=T1_SE_ADV01}う
	/// </summary>
	public void AddProcessTag(int count, string str, string[] tag) {

		// Positions are counted in visible characters: font tags are removed from the prefix
		// before its length is taken. For "あ{se=X^1}い" the prefix "あ" gives position 1, so the
		// sound plays on the tick that shows "い".
		str = RemoveFontTag (str);
		count = str.Length;

		// 直前の文字で処理する演出
		if (tag [0] == "text_speed_start" ||
           tag [0] == "wait" ||
           tag [0] == "left_rotate" ||
		   tag [0] == "center_rotate" ||
		   tag [0] == "right_rotate" ||
		   tag [0] == "window_animation") {
			// These tags move one position earlier, firing on the tick that shows the preceding
			// character; a tag at position 0 stays at 0.
			if (count > 0) {
				count--;
			}
		}

		// font tags only set state that CheckMessage applies to later characters, and "end" clears
		// it. The value is color^size, and "0" leaves a part out: "#FF0000^0" gives a color tag
		// with no size tag.
		if (tag [0] == "font") {
			string[] rs = tag [1].Split ('^');
			if (tag [1] == "end") {
				DoProcessFont = false;
				ProcessFontOpen = string.Empty;
				ProcessFontClose = string.Empty;
			} else {
				if (rs[0] != "0")
				{
					ProcessFontOpen = "<color=\"" + rs[0] + "\">";
					ProcessFontClose = "</color>";
				}
				if (rs[1] != "0")
				{
					ProcessFontOpen = "<size=\"" + rs[1] + "\">" + ProcessFontOpen;
					ProcessFontClose += "</size>";
				}
				DoProcessFont = true;
			}
		}
		
		if (tag [0] == "title" || 
		    tag [0] == "preplace" ||
            tag [0] == "preeffect" ||
		    tag [0] == "pre_bg" ||
		    tag [0] == "preleft_camera" ||
		    tag [0] == "precenter_camera" ||
		    tag [0] == "preright_camera" ||
		    tag [0] == "preall_camera" ||
		    tag [0] == "preshowitem_left" ||
		    tag [0] == "preshowitem_center" ||
		    tag [0] == "preshowitem_right" ||
		    tag [0] == "presecond_showitem_left" ||
		    tag [0] == "presecond_showitem_center" ||
		    tag [0] == "presecond_showitem_right" ||
		    tag [0] == "presecond_showitem_left_direct" ||
		    tag [0] == "presecond_showitem_center_direct" ||
		    tag [0] == "presecond_showitem_right_direct" ||
		    tag [0] == "preshowitem_left_direct" ||
		    tag [0] == "preshowitem_center_direct" ||
		    tag [0] == "preshowitem_right_direct" ||
		    tag [0] == "preshowchara_left" ||
		    tag [0] == "preshowchara_center" ||
		    tag [0] == "preshowchara_right" ||
		    tag [0] == "presecond_showchara_left" ||
		    tag [0] == "presecond_showchara_center" ||
		    tag [0] == "presecond_showchara_right" ||
		    tag [0] == "preshowchara_left_direct" ||
		    tag [0] == "preshowchara_center_direct" ||
		    tag [0] == "preshowchara_right_direct" ||
		    tag [0] == "presecond_showchara_left_direct" ||
		    tag [0] == "presecond_showchara_center_direct" ||
		    tag [0] == "presecond_showchara_right_direct") {
			// Pre and title tags go to PreProcessList only; every other tag records its skip state
			// below and then goes to ProcessList.
			if (!PreProcessList.ContainsKey (count)) {
				Dictionary<int, string[]> TempDictionary = new Dictionary<int, string[]>();
				TempDictionary.Add (0, tag);
				PreProcessList.Add (count, TempDictionary);
			} else {
				PreProcessList[count].Add (PreProcessList[count].Count, tag);
			}
		} else {
			// スキップ時に使う情報を保持しておく
			if (tag [0] == "left_rotate" ||
			   tag [0] == "center_rotate" ||
			   tag [0] == "right_rotate") {
				string[] rs = tag [1].Split ('^');
				if (tag [0] == "left_rotate") {
					// Adds the angle to the target so SkipRotate can jump to the sum: 45 then -15
					// leaves the target 30 degrees past the default.
					_charaRotates [0] += float.Parse (rs [0], CultureInfo.InvariantCulture);
				}
				else if (tag [0] == "center_rotate") {
					_charaRotates [1] += float.Parse (rs [0], CultureInfo.InvariantCulture);
				}
				else if (tag [0] == "right_rotate") {
					_charaRotates [2] += float.Parse (rs [0], CultureInfo.InvariantCulture);
				}
			}

			if (tag [0] == "select_a" ||
			   tag [0] == "select_b" ||
			   tag [0] == "select_c") {
				// Select tags are kept in parse order for SkipSelect.
				SelectList.Add (SelectList.Count, tag);
			}

			// Jumps are resolved while parsing, not when the tick reaches them: "end" marks the
			// current order last so the next click finishes, and a value like "x^20" makes DoJump
			// go to i_id 20 on the next advance.
			if (tag [0] == "jump") {
                // シーン終了を行う
                if (tag [1] == "end") {
                    _sceneEnd = true;
                    _isLastScene = true;
				}
                else {
                    // シナリオジャンプの場合
					DoJumpScenarioEnd = true;
					string[] rs = tag [1].Split ('^');
					JumpIID = int.Parse (rs [1]);
				}                
			}

			if (tag [0] == "effect") {
				string[] rs = tag [1].Split ('^');
				if (rs [0] == "leftcameraout" ||
				   rs [0] == "centercameraout" ||
				   rs [0] == "rightcameraout") {
					// Keeps the whole effect tag so SkipCamera can rerun its value.
					LastCameraOut = tag;
				}
			}
			else if (tag [0] == "left_camera" ||
						tag [0] == "center_camera" ||
						tag [0] == "right_camera" ||
						tag [0] == "all_camera" ||
			         	tag [0] == "preleft_camera" ||
			        	tag [0] == "precenter_camera" ||
			        	tag [0] == "preright_camera" ||
			        	tag [0] == "preall_camera") {
				// Keeps the last camera tag for SkipCamera.
				LastCamera = tag;
			}

			if (tag [0] == "preeffect" ||
			   tag [0] == "effect") {
				string[] rs = tag [1].Split ('^');
				if (rs [0] == "blackfadein" ||
					rs [0] == "whitefadein") {
					skip_fade = rs [0];
				}
			}

            if (tag [0] == "bg" ||
			   tag [0] == "pre_bg") {
				skip_bg = tag [1];
			}

            if (tag [0] == "bgm") {
                skip_bgm = tag [1];
            }


			if (tag [0] == "preshowitem_left" || tag [0] == "preshowitem_left_direct") {
				skip_show_items [0] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "preshowitem_center" || tag [0] == "preshowitem_center_direct") {
				skip_show_items [1] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "preshowitem_right" || tag [0] == "preshowitem_right_direct") {
				skip_show_items [2] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "presecond_showitem_left" || tag [0] == "presecond_showitem_left_direct") {
				skip_show_items [3] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "presecond_showitem_center" || tag [0] == "presecond_showitem_center_direct") {
				skip_show_items [4] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "presecond_showitem_right" || tag [0] == "presecond_showitem_right_direct") {
				skip_show_items [5] = tag [0] + '^' + tag [1];
			}

			if (tag [0] == "preshowchara_left" || tag [0] == "preshowchara_left_direct") {
				skip_show_charas [0] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "preshowchara_center" || tag [0] == "preshowchara_center_direct") {
				skip_show_charas [1] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "preshowchara_right" || tag [0] == "preshowchara_right_direct") {
				skip_show_charas [2] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "presecond_showchara_left" || tag [0] == "presecond_showchara_left_direct") {
				skip_show_charas [3] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "presecond_showchara_center" || tag [0] == "presecond_showchara_center_direct") {
				skip_show_charas [4] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "presecond_showchara_right" || tag [0] == "presecond_showchara_right_direct") {
				skip_show_charas [5] = tag [0] + '^' + tag [1];
			}

			// Each show tag records name^value in its slot so SkipShowItem and SkipShowChara can
			// later tell whether it has run.
			if (tag [0] == "showitem_left" || tag [0] == "showitem_left_direct") {
				skip_show_items [0] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "showitem_center" || tag [0] == "showitem_center_direct") {
				skip_show_items [1] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "showitem_right" || tag [0] == "showitem_right_direct") {
				skip_show_items [2] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "second_showitem_left" || tag [0] == "second_showitem_left_direct") {
				skip_show_items [3] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "second_showitem_center" || tag [0] == "second_showitem_center_direct") {
				skip_show_items [4] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "second_showitem_right" || tag [0] == "second_showitem_right_direct") {
				skip_show_items [5] = tag [0] + '^' + tag [1];
			}

			if (tag [0] == "showchara_left" || tag [0] == "showchara_left_direct") {
				skip_show_charas [0] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "showchara_center" || tag [0] == "showchara_center_direct") {
				skip_show_charas [1] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "showchara_right" || tag [0] == "showchara_right_direct") {
				skip_show_charas [2] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "second_showchara_left" || tag [0] == "second_showchara_left_direct") {
				skip_show_charas [3] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "second_showchara_center" || tag [0] == "second_showchara_center_direct") {
				skip_show_charas [4] = tag [0] + '^' + tag [1];
			}
			if (tag [0] == "second_showchara_right" || tag [0] == "second_showchara_right_direct") {
				skip_show_charas [5] = tag [0] + '^' + tag [1];
			}

			// Per-direction anim and face tags are remembered for SkipAnim and SkipFace.
			if (tag [0] == "left_anim") {
				_animation_type_list [0] = SetAnimationType (tag [1]);
			}
			if (tag [0] == "center_anim") {
				_animation_type_list [1] = SetAnimationType (tag [1]);
			}
			if (tag [0] == "right_anim") {
				_animation_type_list [2] = SetAnimationType (tag [1]);
			}
			if (tag [0] == "left_face") {
				_face_type_list [0] = tag [1];
			}
			if (tag [0] == "center_face") {
				_face_type_list [1] = tag [1];
			}
			if (tag [0] == "right_face") {
				_face_type_list [2] = tag [1];
			}

			// A text_speed_start at position 0 sets the multiplier for the whole line;
			// StartShowMessageRepeat applies it.
			if(tag[0] == "text_speed_start" && count == 0) {
				start_text_speed = float.Parse (tag[1], CultureInfo.InvariantCulture);
			}

			// Tags at the same position keep their order through the inner key, which counts up
			// from 0.
			if (!ProcessList.ContainsKey (count)) {
				Dictionary<int, string[]> TempDictionary = new Dictionary<int, string[]>();
				TempDictionary.Add (0, tag);
				ProcessList.Add (count, TempDictionary);
			} else {
				ProcessList[count].Add (ProcessList[count].Count, tag);
			}
		}
	}

	/// <summary>
	/// 指定した文字が含まれているアニメーションの種類を探す
	/// </summary>
	public string SetAnimationType(string animation) {
		// Returns the first family name contained in the value, so "CuteJump" gives "Cute"; a
		// value with none is returned unchanged.
		for (int i = 0; i < animation_type.Length; i++) {
			if (animation.IndexOf (animation_type [i]) != -1) {
				return animation_type [i];
			}
		}
		return animation;
	}

	/// <summary>
	/// 演出用のタグを処理する
	/// </summary>
	public void DoProcessTag(string[] tag, int index = -1) {
		// Runs one tag immediately by name; sequences that must wait for each other are chained by
		// the callers instead.
		switch (tag [0]) {
			case "se":
				DoSE (tag[1]);
				break;
			case "voice":
				DoVoice (tag[1]);
				break;
		    case "bgm":
		        DoBGM(tag[1]);
		        break;

            // jump tags act during parsing in AddProcessTag, so nothing happens when the tick
            // reaches them.
            case "jump":
                break;
            case "select_a":
			case "select_b":
			case "select_c":
                // Marks the scenario as a choice before showing it; SelectShowDone keeps
                // SkipSelect from showing the choices again.
                SetSelectScenario(true);
				MyAdvSelect.DoSelect (tag[0], tag[1]);
				SelectShowDone = true;
				break;
			case "window_animation":
				DoWindowAnimation (tag[1]);
				break;
			case "bg_animation":
				DoBGAnimation (tag[1]);
				break;
			case "bg_animation_loop":

				DoBGAnimationLoop(tag[1]);
				break;
			case "bg":
			case "pre_bg":
				DoChangeBack (tag [1]);
				break;
			case "title":
				ShowTitle (tag [1]);
				break;
			case "preplace":
			case "place":
				ShowPlace (tag [1]);
				break;
			case "preeffect":
			case "effect":
				string[] rs = tag [1].Split ('^');
				if (rs [0] == "leftcameraout" ||
				   rs [0] == "centercameraout" ||
				   rs [0] == "rightcameraout") {
					CameraCount++;
				}
				DoEffect (tag [1]);
				break;
			case "left_rotate":
				DoRotate (Defs.AdvCharaDir.LEFT, tag[1]);
				break;
			case "center_rotate":
				DoRotate (Defs.AdvCharaDir.CENTER, tag[1]);
				break;
			case "right_rotate":
				DoRotate (Defs.AdvCharaDir.RIGHT, tag[1]);
				break;
			case "wait":
				// Waits pause ticks and clicks for the given seconds through is_playing; the timer
				// itself keeps running.
				StartCoroutine (DoWait (float.Parse (tag [1], CultureInfo.InvariantCulture)));
				break;
			case "left_anim":
				PlayAnim (Defs.AdvCharaDir.LEFT, tag [1]);
				break;
			case "center_anim":
				PlayAnim (Defs.AdvCharaDir.CENTER, tag [1]);
				break;
			case "right_anim":
				PlayAnim (Defs.AdvCharaDir.RIGHT, tag [1]);
				break;
			case "left_face":
				PlayFace (Defs.AdvCharaDir.LEFT, tag [1]);
				break;
			case "center_face":
				PlayFace (Defs.AdvCharaDir.CENTER, tag [1]);
				break;
			case "right_face":
				PlayFace (Defs.AdvCharaDir.RIGHT, tag [1]);
				break;
			// A position-0 speed tag was already applied to the whole line by
			// StartShowMessageRepeat, so it is not applied twice. Otherwise the current timings
			// are scaled from this character on: 0.5 turns 0.06 into 0.03 seconds, and the timer
			// is restarted with the scaled delay before the next tick.
			case "text_speed_start":
				// 先頭で速度を指定済みの場合は変更しない
				if (start_text_speed != default_start_text_speed && _showMessageStrIndex == 0) {
				}
				else {
					delay_time *= float.Parse (tag [1], CultureInfo.InvariantCulture);
					repeat_time *= float.Parse (tag [1], CultureInfo.InvariantCulture);

					is_speed_change = true;

					// 呼び出しなおし
					CancelInvoke("ShowMessage");
					InvokeRepeating("ShowMessage", delay_time, repeat_time);
				}
				break;
			case "text_speed_end":
				// Restores the default timings and restarts the timer at that rate.
				delay_time = default_delay_time;
				repeat_time = default_repeat_time;
				is_speed_change = speed_change_default;

				// 呼び出しなおし
				CancelInvoke("ShowMessage");
				InvokeRepeating("ShowMessage", delay_time, repeat_time);
				break;
			case "left_camera":
			case "center_camera":
			case "right_camera":
			case "all_camera":
			case "preleft_camera":
			case "precenter_camera":
			case "preright_camera":
			case "preall_camera":
				CameraCount++;

                DoChangeCamera (tag[0] + '^' + tag[1]);
				break;
			case "preshowitem_left":
			case "preshowitem_center":
			case "preshowitem_right":
			case "preshowitem_left_direct":
			case "preshowitem_center_direct":
			case "preshowitem_right_direct":
				case "presecond_showitem_left":
				case "presecond_showitem_center":
				case "presecond_showitem_right":
				case "presecond_showitem_left_direct":
				case "presecond_showitem_center_direct":
				case "presecond_showitem_right_direct":
					case "showitem_left":
					case "showitem_center":
					case "showitem_right":
					case "showitem_left_direct":
					case "showitem_center_direct":
					case "showitem_right_direct":
						case "second_showitem_left":
						case "second_showitem_center":
						case "second_showitem_right":
						case "second_showitem_left_direct":
						case "second_showitem_center_direct":
						case "second_showitem_right_direct":
				// Records that this slot's tag has run, in the same name^value form as the skip
				// lists, so SkipShowItem does not replay it.
				if (tag[0] == "preshowitem_left" || tag[0] == "preshowitem_left_direct") {
					showed_items[0] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "preshowitem_center" || tag[0] == "preshowitem_center_direct") {
					showed_items[1] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "preshowitem_right" || tag[0] == "preshowitem_right_direct") {
					showed_items[2] = tag[0] + '^' + tag [1];
				}
				if (tag[0] == "presecond_showitem_left" || tag[0] == "presecond_showitem_left_direct") {
					showed_items[3] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "presecond_showitem_center" || tag[0] == "presecond_showitem_center_direct") {
					showed_items[4] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "presecond_showitem_right" || tag[0] == "presecond_showitem_right_direct") {
					showed_items[5] = tag[0] + '^' + tag[1];
				}
                if (tag[0] == "showitem_left" || tag[0] == "showitem_left_direct") {
					showed_items[0] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "showitem_center" || tag[0] == "showitem_center_direct") {
					showed_items[1] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "showitem_right" || tag[0] == "showitem_right_direct") {
					showed_items[2] = tag[0] + '^' + tag [1];
				}
				if (tag[0] == "second_showitem_left" || tag[0] == "second_showitem_left_direct") {
					showed_items[3] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "second_showitem_center" || tag[0] == "second_showitem_center_direct") {
					showed_items[4] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "second_showitem_right" || tag[0] == "second_showitem_right_direct") {
					showed_items[5] = tag[0] + '^' + tag[1];
				}
				DoItem (tag [0] + '^' + tag [1]);
			break;
			case "preshowchara_left":
			case "preshowchara_center":
			case "preshowchara_right":
			case "preshowchara_left_direct":
			case "preshowchara_center_direct":
			case "preshowchara_right_direct":
            case "presecond_showchara_left":
            case "presecond_showchara_center":
            case "presecond_showchara_right":
            case "presecond_showchara_left_direct":
            case "presecond_showchara_center_direct":
            case "presecond_showchara_right_direct":
                    case "showchara_left":
                    case "showchara_center":
                    case "showchara_right":
                    case "showchara_left_direct":
                    case "showchara_center_direct":
                    case "showchara_right_direct":
                    case "second_showchara_left":
                    case "second_showchara_center":
                    case "second_showchara_right":
                    case "second_showchara_left_direct":
                    case "second_showchara_center_direct":
                    case "second_showchara_right_direct":
				// Same record for characters, checked by SkipShowChara.
				if (tag[0] == "preshowchara_left" || tag[0] == "preshowchara_left_direct") {
					showed_charas[0] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "preshowchara_center" || tag[0] == "preshowchara_center_direct") {
					showed_charas[1] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "preshowchara_right" || tag[0] == "preshowchara_right_direct") {
					showed_charas [2] = tag[0] + '^' + tag[1];
				}
                if (tag[0] == "presecond_showchara_left" || tag[0] == "presecond_showchara_left_direct") {
					showed_charas[3] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "presecond_showchara_center" || tag[0] == "presecond_showchara_center_direct") {
					showed_charas[4] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "presecond_showchara_right" || tag[0] == "presecond_showchara_right_direct") {
					showed_charas [5] = tag[0] + '^' + tag[1];
				}
                if (tag[0] == "showchara_left" || tag[0] == "showchara_left_direct") {
					showed_charas[0] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "showchara_center" || tag[0] == "showchara_center_direct") {
					showed_charas[1] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "showchara_right" || tag[0] == "showchara_right_direct") {
					showed_charas [2] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "second_showchara_left" || tag[0] == "second_showchara_left_direct") {
					showed_charas[3] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "second_showchara_center" || tag[0] == "second_showchara_center_direct") {
					showed_charas[4] = tag[0] + '^' + tag[1];
				}
				if (tag[0] == "second_showchara_right" || tag[0] == "second_showchara_right_direct") {
					showed_charas [5] = tag[0] + '^' + tag[1];
				}	
                DoChara (tag[0] + '^' + tag [1]);

                break;
            default:
				break;
		}
	}

    /// <summary>
    /// 指定時間演出を止める。
    /// </summary>
    public IEnumerator DoWait(float wait, Action finish = null) {
		// Playback resumes before finish runs.
		is_playing = false;
        yield return new WaitForSeconds(wait);
		is_playing = true;

        if (finish != null) {
			finish();
        }
    }

	/// <summary>
	/// 指定時間待ってから処理する。
	/// ※演出を止めずに待つために用意した。
	/// </summary>
	IEnumerator DoWaitNotStop(float wait, Action finish = null) {

		yield return new WaitForSeconds(wait);

		if (finish != null) {
			finish();
		}
	}

	/// <summary>
	/// 新規シーンの際、初期化
	/// </summary>
	protected void initParam()
	{
        // Stops sound effects; voices are also stopped unless RootMenu is loaded or is the next
        // scene.
        if(SoundManager.Instance) { 
            SoundManager.SEStopAll();
            // ADVに戻って、声をリプレイしないように
            if (Application.loadedLevelName != "RootMenu" && SingletonMonoBehaviour<SceneChangeManager>.Instance.m_next_scene_name != "RootMenu") {
                SoundManager.VoiceStopMain ();
                SoundManager.VoiceStopSub ();
            }   
        }

		_sceneEnd = false;

		// Everything below is per-order state rebuilt from tags; the lists must keep three and six
		// entries because later code indexes them directly.
		ProcessList = new Dictionary<int, Dictionary<int, string[]>> ();
		PreProcessList = new Dictionary<int, Dictionary<int, string[]>> ();

		_charaRotates = new List<float> ();
		_charaRotates.Add (DefaultRotate);
		_charaRotates.Add (DefaultRotate);
		_charaRotates.Add (DefaultRotate);

		_charaRotateds = new List<float> ();
		_charaRotateds.Add (DefaultRotate);
		_charaRotateds.Add (DefaultRotate);
		_charaRotateds.Add (DefaultRotate);

		DoProcessFont = false;
		ProcessFontOpen = "";
		ProcessFontClose = "";

		SelectList = new Dictionary<int, string[]> ();
		SelectShowDone = false;
		CameraCount = 0;
		LastCamera = null;
		LastCameraOut = null;
		JumpIID = 0;
		DoJumpScenarioEnd = false;

		skip_fade = "";
		skip_bg = "";
        skip_bgm = "";

		skip_show_items = new List<string> ();
		skip_show_items.Add ("");
		skip_show_items.Add ("");
		skip_show_items.Add ("");
		skip_show_items.Add ("");
		skip_show_items.Add ("");
		skip_show_items.Add ("");

		showed_items = new List<string> ();
		showed_items.Add ("");
		showed_items.Add ("");
		showed_items.Add ("");
		showed_items.Add ("");
		showed_items.Add ("");
		showed_items.Add ("");

		skip_show_charas = new List<string> ();
		skip_show_charas.Add ("");
		skip_show_charas.Add ("");
		skip_show_charas.Add ("");
		skip_show_charas.Add ("");
		skip_show_charas.Add ("");
		skip_show_charas.Add ("");

		showed_charas = new List<string> ();
		showed_charas.Add ("");
		showed_charas.Add ("");
		showed_charas.Add ("");
		showed_charas.Add ("");
		showed_charas.Add ("");
		showed_charas.Add ("");

		chara_out_flag = new List<bool> ();
		chara_out_flag.Add (false);
		chara_out_flag.Add (false);
		chara_out_flag.Add (false);

		_animation_type_list [0] = "";
		_animation_type_list [1] = "";
		_animation_type_list [2] = "";

		_face_type_list [0] = "";
		_face_type_list [1] = "";
		_face_type_list [2] = "";

		_chara_delete_list [0] = false;
		_chara_delete_list [1] = false;
		_chara_delete_list [2] = false;

		start_text_speed = default_start_text_speed;

		// After a bg_animation flash the color overlay is hidden for the new order.
		if (DoneBgAnimation) {
			_compBackGroundColorImage.gameObject.SetActive (false);
		}

		DoneBgAnimation = false;
	}

	/// <summary>
	/// スキップ処理の対応
	/// </summary>
	protected void SkipRotate() {

		// Snaps at zero duration to the parsed target. Left, center and right are checked in turn,
		// and the first direction whose applied angle differs from its target is handled.
		if (_charaRotates [0] != _charaRotateds [0]) {
			iTween.RotateTo(_charaDirects[0].transform.GetChild(0).gameObject, iTween.Hash("y", _charaRotates[0], "time", 0, "islocal", true, "oncomplete", "RotateFinish", "oncompletetarget", this.gameObject));
		} else if (_charaRotates [1] != _charaRotateds [1]) {
			iTween.RotateTo(_charaDirects[1].transform.GetChild(0).gameObject, iTween.Hash("y", _charaRotates[1], "time", 0, "islocal", true, "oncomplete", "RotateFinish", "oncompletetarget", this.gameObject));
		} else if (_charaRotates [2] != _charaRotateds [2]) {
			iTween.RotateTo(_charaDirects[2].transform.GetChild(0).gameObject, iTween.Hash("y", _charaRotates[2], "time", 0, "islocal", true, "oncomplete", "RotateFinish", "oncompletetarget", this.gameObject));
		}
	}

	protected void SkipCamera() {
		// Only when the order parsed both a camera tag and a camera-out effect: textures are made
		// transparent, the last camera is applied again, and its finish callback reruns the out
		// effect. LastCameraOut holds the whole tag, so [1] is the effect value such as
		// "leftcameraout^1".
		if (LastCamera != null && LastCameraOut != null) {
			_charaTextures [0].GetComponent<RawImage> ().color = new Color (1, 1, 1, 0);
			_charaTextures [1].GetComponent<RawImage> ().color = new Color (1, 1, 1, 0);
			_charaTextures [2].GetComponent<RawImage> ().color = new Color (1, 1, 1, 0);

			string PreParam = LastCameraOut[1];

			DoChangeCamera(LastCamera [0] + '^' + LastCamera [1], (str2) => {
				DoEffect(str2, null);
			}, PreParam);
		}
	}

	/// <summary>
	/// スキップ処理の対応
	/// </summary>
	protected void SkipEffect() {
		// Applies the last parsed background directly; the effect chain it belonged to is not
		// rerun.
		if (skip_bg.Length > 0) {
			DoChangeBack(skip_bg);
		}
	}

    /// <summary>
    /// スキップした場合にBGMを設定する
    /// </summary>
    protected void SkipBGM()
    {
        if (skip_bgm.Length > 0)
        {
            DoBGM(skip_bgm);
        }
    }

    /// <summary>
    /// スキップ処理の対応
    /// </summary>
    protected void SkipChara() {
		// Destroys, without fading, the characters SetChara marked for deletion, and hides their
		// holder.
		for (int i = 0; i < _chara_delete_list.Length; i++) {
			if (_chara_delete_list [i]) {
				// 削除予定のキャラを消していく
				foreach (Transform child in _charaDirects[i].transform) {
					DeleteChara (child.gameObject);
				}
				_charaDirects [i].SetActive (false);
			}
        }
	}

    /// <summary>
    /// スキップ処理の対応
    /// </summary>
    protected void SkipFace() {
		// Reapplies the last face tag for each direction that has a model.
		if (_animator_list[0] != null && _face_type_list [0].Length > 0) {
			PlayFace (Defs.AdvCharaDir.LEFT, _face_type_list [0]);
		}
		if (_animator_list[1] != null && _face_type_list [1].Length > 0) {
			PlayFace (Defs.AdvCharaDir.CENTER, _face_type_list [1]);
		}
		if (_animator_list[2] != null && _face_type_list [2].Length > 0) {
			PlayFace (Defs.AdvCharaDir.RIGHT, _face_type_list [2]);
		}
    }

    /// <summary>
    /// スキップ処理の対応
	/// 指定されたアニメーションの待機状態に切り替える
    /// </summary>
    protected void SkipAnim() {
		// Moves each direction with a recorded family straight to its Wait state, so Cute gives
		// CuteWait, unless that state is already playing.
		if (_animator_list[0] != null && _animation_type_list [0] != "") {
			// 現在のステートが待機状態でない場合は切り替える
			if (!_animator_list[0].GetCurrentAnimatorStateInfo(0).IsName("Base." + _animation_type_list [0] + "Wait")) {
				_animator_list[0].CrossFade(_animation_type_list [0] + "Wait", 0);
			}
		}

		if (_animator_list[1] != null && _animation_type_list [1] != "") {
			if (!_animator_list[1].GetCurrentAnimatorStateInfo(0).IsName("Base." + _animation_type_list [1] + "Wait")) {
				_animator_list[1].CrossFade(_animation_type_list [1] + "Wait", 0);
			}
		}

		if (_animator_list[2] != null && _animation_type_list [2] != "") {
			if (!_animator_list[2].GetCurrentAnimatorStateInfo(0).IsName("Base." + _animation_type_list [2] + "Wait")) {
				_animator_list[2].CrossFade(_animation_type_list [2] + "Wait", 0);
			}
		}
    }

	/// <summary>
	/// スキップ時は即時表示のタグに置き換える
	/// </summary>
	protected string SkipShowItemDirect(string param) {
		// Appends _direct to the name unless it already contains it: "showitem_left^X" becomes
		// "showitem_left_direct^X".
		string[] rs = param.Split ('^');
		if (rs [0].IndexOf ("_direct") == -1) {
			rs [0] = rs [0] + "_direct";
		}
		return rs [0] + '^' + rs [1];
	}
	/// <summary>
	/// スキップ処理の対応
	/// </summary>
	protected void SkipShowItem() {
		// A slot is replayed only when a show tag was parsed for it and a different one, or none,
		// has run.
		if (skip_show_items [0].Length > 0 && skip_show_items [0] != showed_items [0]) {
			DoItem (SkipShowItemDirect (skip_show_items [0]));
		}
		if (skip_show_items [1].Length > 0 && skip_show_items [1] != showed_items [1]) {
			DoItem (SkipShowItemDirect (skip_show_items [1]));
		}
		if (skip_show_items [2].Length > 0 && skip_show_items [2] != showed_items [2]) {
			DoItem (SkipShowItemDirect (skip_show_items [2]));
		}
		if (skip_show_items [3].Length > 0 && skip_show_items [3] != showed_items [3]) {
			DoItem (SkipShowItemDirect (skip_show_items [3]));
		}
		if (skip_show_items [4].Length > 0 && skip_show_items [4] != showed_items [4]) {
			DoItem (SkipShowItemDirect (skip_show_items [4]));
		}
		if (skip_show_items [5].Length > 0 && skip_show_items [5] != showed_items [5]) {
			DoItem (SkipShowItemDirect (skip_show_items [5]));
		}
	}

	/// <summary>
	/// スキップ時は即時表示のタグに置き換える
	/// </summary>
	protected string SkipShowCharaDirect(string param) {
		// Same conversion for character show tags.
		string[] rs = param.Split ('^');
		if (rs [0].IndexOf ("_direct") == -1) {
			rs [0] = rs [0] + "_direct";
		}
		return rs [0] + '^' + rs [1];
	}
	/// <summary>
	/// スキップ処理の対応
	/// </summary>
	protected void SkipShowChara() {
		// Same replay rule for character slots, shown through DoChara.
		if (skip_show_charas [0].Length > 0 && skip_show_charas [0] != showed_charas [0]) {
			DoChara (SkipShowCharaDirect (skip_show_charas [0]));
		}
		if (skip_show_charas [1].Length > 0 && skip_show_charas [1] != showed_charas [1]) {
			DoChara (SkipShowCharaDirect (skip_show_charas [1]));
		}
		if (skip_show_charas [2].Length > 0 && skip_show_charas [2] != showed_charas [2]) {
			DoChara (SkipShowCharaDirect (skip_show_charas [2]));
		}
		if (skip_show_charas [3].Length > 0 && skip_show_charas [3] != showed_charas [3]) {
			DoChara (SkipShowCharaDirect (skip_show_charas [3]));
		}
		if (skip_show_charas [4].Length > 0 && skip_show_charas [4] != showed_charas [4]) {
			DoChara (SkipShowCharaDirect (skip_show_charas [4]));
		}
		if (skip_show_charas [5].Length > 0 && skip_show_charas [5] != showed_charas [5]) {
			DoChara (SkipShowCharaDirect (skip_show_charas [5]));
		}
	}

	/// <summary>
	/// スキップ処理の対応
	/// </summary>
	protected void SkipSelect() {
		// When the choices have not been shown yet, every parsed select tag is dispatched so they
		// appear.
		if (!SelectShowDone) {
			for (int i = 0; i < SelectList.Count; i++) {
				DoProcessTag (SelectList [i]);
			}
		}
	}

	/// <summary>
	/// 飛び先へ移動する。
	/// </summary>
	protected void DoJump() {

		// Runs when the order being left parsed a jump tag with a target. initParam clears the
		// jump flag first, so the advance inside GotoSceneCount does not jump again; after the
		// jump the last back log entry is removed.
		if (DoJumpScenarioEnd) {
			
			// Copies the id before initParam resets JumpIID to 0.
			int jump_iid2 = int.Parse(JumpIID.ToString());

			initParam ();

			SetSelectScenario(false);

			GotoSceneCount (jump_iid2,() => { _compBackLogMenu.removeLastLog(); });
		}
	}

	/// <summary>
	/// 演出 アイテムを表示する
	/// </summary>
	public void DoItem(string param, Action<string> finish = null, string finish_arg = "")
	{
		// Value is name^key; only show-item names are handled, and anything else does nothing and
		// never calls finish. AdvItem calls back when its display ends, which clears waiting,
		// shows the window and passes finish_arg on.
		string[] rs = param.Split ('^');

        if (rs[0] == "preshowitem_left" ||
            rs[0] == "preshowitem_center" ||
            rs[0] == "preshowitem_right" ||
            rs[0] == "preshowitem_left_direct" ||
            rs[0] == "preshowitem_center_direct" ||
            rs[0] == "preshowitem_right_direct" ||
            rs[0] == "presecond_showitem_left" ||
            rs[0] == "presecond_showitem_center" ||
            rs[0] == "presecond_showitem_right" ||
            rs[0] == "presecond_showitem_left_direct" ||
            rs[0] == "presecond_showitem_center_direct" ||
            rs[0] == "presecond_showitem_right_direct" ||
            rs[0] == "showitem_left" ||
				rs[0] == "showitem_center" ||
				rs[0] == "showitem_right" ||
				rs[0] == "showitem_left_direct" ||
				rs[0] == "showitem_center_direct" ||
				rs[0] == "showitem_right_direct" ||
                rs[0] == "second_showitem_left" ||
                rs[0] == "second_showitem_center" ||
                rs[0] == "second_showitem_right" ||
                rs[0] == "second_showitem_left_direct" ||
                rs[0] == "second_showitem_center_direct" ||
				rs[0] == "second_showitem_right_direct" ) {
			_AdvItem.ShowItem(rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
        }
	}

	/// <summary>
	/// 演出 Charaを表示する
	/// </summary>
	public void DoChara(string param, Action<string> finish = null, string finish_arg = "")
	{
		// Same contract as DoItem for characters shown through AdvChara.
		string[] rs = param.Split ('^');

		if (rs[0] == "preshowchara_left" ||
            rs[0] == "preshowchara_center" ||
            rs[0] == "preshowchara_right" ||
            rs[0] == "preshowchara_left_direct" ||
            rs[0] == "preshowchara_center_direct" ||
            rs[0] == "preshowchara_right_direct" ||
            rs[0] == "presecond_showchara_left" ||
            rs[0] == "presecond_showchara_center" ||
            rs[0] == "presecond_showchara_right" ||
            rs[0] == "presecond_showchara_left_direct" ||
            rs[0] == "presecond_showchara_center_direct" ||
            rs[0] == "presecond_showchara_right_direct" ||
            rs[0] == "showchara_left" ||
			rs[0] == "showchara_center" ||
			rs[0] == "showchara_right" ||
			rs[0] == "showchara_left_direct" ||
			rs[0] == "showchara_center_direct" ||
			rs[0] == "showchara_right_direct" ||
			rs[0] == "second_showchara_left" ||
			rs[0] == "second_showchara_center" ||
			rs[0] == "second_showchara_right" ||
			rs[0] == "second_showchara_left_direct" ||
			rs[0] == "second_showchara_center_direct" ||
			rs[0] == "second_showchara_right_direct" ) {
			_AdvChara.ShowChara(rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
        }
	}

	/// <summary>
	/// カメラの演出を行う
	/// </summary>
	public void DoChangeCamera(string param, Action<string> finish = null, string finish_arg = "")
    {
		// Value is name^fov: "left_camera^30" sets the left camera to 30 and shows only the left
		// texture, while all_camera sets all three. The fov part must parse as a float even for
		// names that match no branch; finish is called at once.
		string[] rs = param.Split ('^');

		float z = float.Parse(rs[1], CultureInfo.InvariantCulture);

		if (rs[0] == "left_camera" || rs[0] == "preleft_camera")
		{
			ChangeAdvCamera(true);
			_charaCameras[0].fieldOfView = z;
			_charaTextures[0].gameObject.SetActive(true);
			_charaTextures[1].gameObject.SetActive(false);
			_charaTextures[2].gameObject.SetActive(false);
		}
		else if (rs[0] == "center_camera" || rs[0] == "precenter_camera")
		{
			ChangeAdvCamera(true);
			_charaCameras[1].fieldOfView = z;
			_charaTextures[0].gameObject.SetActive(false);
			_charaTextures[1].gameObject.SetActive(true);
			_charaTextures[2].gameObject.SetActive(false);

            // The pre variants of the center and all cameras also show the characters through
            // SetTitleLogic, since they mark a title order.
            if (rs[0] == "precenter_camera")
            {
                SetTitleLogic();
            }
		}
		else if (rs[0] == "right_camera" || rs[0] == "preright_camera")
		{
			ChangeAdvCamera(true);
			_charaCameras[2].fieldOfView = z;
			_charaTextures[0].gameObject.SetActive(false);
			_charaTextures[1].gameObject.SetActive(false);
			_charaTextures[2].gameObject.SetActive(true);
		}
		else if (rs[0] == "all_camera" || rs[0] == "preall_camera")
		{
			ChangeAdvCamera(true);
			_charaCameras[0].fieldOfView = z;
			_charaCameras[1].fieldOfView = z;
			_charaCameras[2].fieldOfView = z;
			_charaTextures[0].gameObject.SetActive(true);
			_charaTextures[1].gameObject.SetActive(true);
			_charaTextures[2].gameObject.SetActive(true);

            if (rs[0] == "preall_camera")
            {
                SetTitleLogic();
            }
        }
        if (finish != null) {
            finish(finish_arg);
        }
    }

    /// <summary>
    /// Writes the left camera's field of view directly; the center and right handlers below do the
    /// same for their cameras.
    /// </summary>
    public void LeftCameraUpdateHandler(float newValue)
    {
        _charaCameras[0].fieldOfView = newValue;
    }

    public void CenterCameraUpdateHandler(float newValue)
    {
        _charaCameras[1].fieldOfView = newValue;
    }

    public void RightCameraUpdateHandler(float newValue)
    {
        _charaCameras[2].fieldOfView = newValue;
    }

    public void CameraFinish()
    {

    }

    public virtual void DoRotate(Defs.AdvCharaDir direct,string rotate_param) {
		// Value is angle^seconds and is relative: the model's first child turns to the angle
		// applied so far plus this one. From 0, "45^5" turns to 45 over 5 seconds and a later
		// "-15^2" to 30.
		string[] rs = rotate_param.Split ('^');
        iTween.RotateTo(_charaDirects[(int)direct].transform.GetChild(0).gameObject, iTween.Hash("y", _charaRotateds[(int)direct] + float.Parse(rs [0], CultureInfo.InvariantCulture), "time", float.Parse(rs [1], CultureInfo.InvariantCulture), "islocal", true));
		_charaRotateds [(int)direct] += float.Parse (rs [0], CultureInfo.InvariantCulture);
	}

    /// <summary>
    /// タグの演出を行う
    /// </summary>
    public virtual void DoEffect(string effect_param, Action<string> finish = null, string finish_arg = "") {

		// Hides the window and pauses typing while the effect runs. Each handled branch undoes
		// this in AdvEffect's completion callback and then calls finish with finish_arg, which is
		// how callers chain steps. Value is name^seconds.
		SetWaiting(true);

		SetWindow(false);

		string[] rs = effect_param.Split ('^');

		if (rs [0] == "whitefadeoutfadein") {
			// The fade color is set on _BackGroundFade before AdvEffect fades it.
			_BackGroundFade.color = Color.white;
			_AdvEffect.FadeOutFadeInBackGroundColor (_BackGroundFade, rs [1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "blackfadeoutfadein") {
			_BackGroundFade.color = Color.black;
			_AdvEffect.FadeOutFadeInBackGroundColor (_BackGroundFade, rs [1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "blackfadein") {
			_BackGroundFade.color = Color.black;
			_AdvEffect.FadeInBackGroundColor (_BackGroundFade, rs [1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "blackfadeout") {
			_BackGroundFade.color = Color.black;
			_AdvEffect.FadeOutBackGroundColor (_BackGroundFade, rs [1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		} 

		else if (rs [0] == "whitefadein") {
			_BackGroundFade.color = Color.white;
			_AdvEffect.FadeInBackGroundColor (_BackGroundFade, rs [1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		} else if (rs [0] == "whitefadeout") {
			_BackGroundFade.color = Color.white;
			_AdvEffect.FadeOutBackGroundColor (_BackGroundFade, rs [1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}

		else if (rs [0] == "leftcamerain") {
			_AdvEffect.CameraIn (rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "leftcameraout") {
			// The left texture holder is moved to x 0, keeping its stored y and z, before the
			// zoom-out.
			_charaTextureGameObjects [0].transform.localPosition = new Vector3(0f, _charaRenderTexturesPostion [0].y, _charaRenderTexturesPostion [0].z);
			_AdvEffect.CameraOut (rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}

		else if (rs [0] == "centercamerain" || rs [0] == "allcamerain") {
			_AdvEffect.CameraIn (rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "centercameraout" || rs [0] == "allcameraout") {
			// All three holders go back to their stored positions, and after the zoom-out
			// ChangeChara reapplies the current order's characters.
			_charaTextureGameObjects [0].transform.localPosition = _charaRenderTexturesPostion [0];
			_charaTextureGameObjects [1].transform.localPosition = _charaRenderTexturesPostion [1];
			_charaTextureGameObjects [2].transform.localPosition = _charaRenderTexturesPostion [2];

			_AdvEffect.CameraOut (rs[0], rs[1], () => {

				this.SetWaiting(false);

				SetWindow(true);

				ChangeChara ();

                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}

		else if (rs [0] == "rightcamerain") {
			_AdvEffect.CameraIn (rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "rightcameraout") {
			_charaTextureGameObjects [2].transform.localPosition = new Vector3(0f, _charaRenderTexturesPostion [2].y, _charaRenderTexturesPostion [2].z);

			_AdvEffect.CameraOut (rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "lr_wipein" ||
		         rs [0] == "rl_wipein" ||
		         rs [0] == "tb_wipein" ||
		         rs [0] == "bt_wipein" ||
				 rs [0] == "jaggy_lr_wipein" ||
				 rs [0] == "jaggy_rl_wipein" ||
				 rs [0] == "jaggy_tb_wipein" ||
				 rs [0] == "jaggy_bt_wipein") {
			_AdvEffect.WipeIn (rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "lr_wipeout" ||
		         rs [0] == "rl_wipeout" ||
		         rs [0] == "tb_wipeout" ||
		         rs [0] == "bt_wipeout" ||
			     rs [0] == "jaggy_lr_wipeout" ||
			     rs [0] == "jaggy_rl_wipeout" ||
			     rs [0] == "jaggy_tb_wipeout" ||
			     rs [0] == "jaggy_bt_wipeout") {
			_AdvEffect.WipeOut (rs[0], rs[1], () => {
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            }, "");
		}
		else if (rs [0] == "defaultbg")
		{
			// defaultbg finishes at once.
			this.SetWaiting(false);
			SetWindow(true);
			if (finish != null) {
				finish(finish_arg);
			}
		}
        else
        {
            // Unknown names restore the window but do not call finish, so a chain stops here.
            SetWaiting(false);
            SetWindow(true);
        }
    }

    /// <summary> 背景を変更する演出を行う
    /// </summary>
    public void DoChangeBack(string bg_param, Action<string> finish = null, string finish_arg = "")
    {

		// Value is a background name, or sepia or defaultbg to turn the sepia camera on or off.
		// ChangeBackImage calls finish right away because the sprite swap happens on the same
		// frame.
		SetWaiting(true);

		SetWindow(false);

		if (bg_param == "sepia")
		{
			// 時間が指定されて無いので即反映
			SepiaScreen(0, () =>
			{
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            });
        } else if (bg_param == "defaultbg") {
			SepiaScreenCancel(0, () =>
			{
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            });
		} else {
			ChangeBackImage(bg_param, () =>
			{
				this.SetWaiting(false);
				SetWindow(true);
                if (finish != null) {
                    finish(finish_arg);
                }
            });
        }
    }

	/// <summary>
	/// Value is shake^seconds for a 4 unit shake of the background image, or #RRGGBBAA^seconds to
	/// tint the fade image for that long before clearing it.
	/// </summary>
	public void DoBGAnimation(string param, Action<string> finish = null, string finish_arg = "") {
		string[] rs = param.Split ('^');
		if (rs [0] == "shake") {
			// X軸、Y軸方向に4の振れ幅
			iTween.ShakePosition(_compBackGroundImage.gameObject,iTween.Hash("x", 4f, "y", 4f, "loopType", "none", "time", float.Parse(rs[1], CultureInfo.InvariantCulture)));
		}
		else {
			_BackGroundFade.color = HexToColor (rs [0]);
			StartCoroutine (DoWaitNotStop (float.Parse (rs [1], CultureInfo.InvariantCulture), () => {
				_BackGroundFade.color = HexToColor ("#00000000");
				DoneBgAnimation = true;
			}));
		}
	}

	public void DoBGAnimationLoop(string param, Action<string> finish = null, string finish_arg = "") {
		string[] rs = param.Split ('^');

		// 指定色を表示する
		_BackGroundFade.color = HexToColor (rs [0]);


		StartCoroutine (DoWaitNotStop (float.Parse (rs [1], CultureInfo.InvariantCulture), () => {
			_BackGroundFade.color = HexToColor ("#00000000");
			DoneBgAnimation = true;
		}));

	}

	protected Color HexToColor(string hex)
	{
		// Expects #RRGGBBAA, two hex digits per channel with alpha last: "#FF000080" gives red at
		// alpha 128/255. A shorter string throws.
		byte r = byte.Parse(hex.Substring(1,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(3,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(5,2), System.Globalization.NumberStyles.HexNumber);
		byte a = byte.Parse(hex.Substring(7,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r, g, b, a);
	}
		
	/// <summary>
	/// SEを鳴らす
	/// </summary>
	public void DoSE(string param)
	{
		// Value is name^channel; the name must have been preloaded through AddSECacheKey or the
		// lookup throws.
		string[] rs = param.Split ('^');
		int Channel = int.Parse (rs [1]);
        SoundManager.PlaySE(_SEs[rs[0]], 1f, 0f, 1f, false, false, Channel);
	}

	/// <summary>
	/// ボイスを鳴らす
	/// </summary>
	public void DoVoice(string param)
	{
		// Only the part before '^' is used, matching the key AddVoiceCacheKey stored; it plays on
		// voice slot 0 at full volume.
		string[] rs = param.Split ('^');
        SoundManager.PlayVoice(0, _Voices[rs[0]], 1f);

    }

    /// <summary>
    /// BGMを鳴らす
    /// </summary>
    public void DoBGM(string param)
    {
        // 引数を分割
        string[] rs = param.Split('^');
        
        // Value is Stop^n to fade out with n, or name^volume. bgm001 and bgm002 map directly;
        // other names are resolved by file name.
        if (rs[0] == "Stop")
        {
            SoundManager.FadeOutStopBGM(float.Parse(rs[1], CultureInfo.InvariantCulture));
        }
        else if (rs[0] == "bgm001")
        {
            float _Volume = float.Parse(rs[1], CultureInfo.InvariantCulture);
            SoundManager.PlayBGM(BgmNo.bgm001, 0, _Volume, 0, 1, 0, 1, 0, false);
        }
        else if (rs[0] == "bgm002")
        {
            float _Volume = float.Parse(rs[1], CultureInfo.InvariantCulture);
            SoundManager.PlayBGM(BgmNo.bgm002, 0, _Volume, 0, 1, 0, 1, 0, false);
        }
        else
        {
            BgmNo target = SoundManager.GetBGMNoAsFilename(rs[0]);
            float _Volume = float.Parse(rs[1], CultureInfo.InvariantCulture);
            SoundManager.PlayBGM(target, 0, _Volume, 0, 1, 0, 1, 0, false);
        }
    }

    /// <summary>
    /// ウィンドウの演出を行う
    /// </summary>		
    public void DoWindowAnimation(string param)
	{
		// Value is name^seconds, passed to AdvMessage.
		string[] rs = param.Split ('^');
		MyAdvMessage.WindowAnimation (rs[0], float.Parse(rs[1], CultureInfo.InvariantCulture));
	}

	/// <summary>
	/// タイトルを表示する
	/// </summary>
	public void ShowTitle(string titles = "", Action finish = null)
	{
        // Without a finish callback the characters are shown through SetTitleLogic when the card
        // closes. The value holds two '^'-separated parts passed to AdvTitle; a value without '^'
        // throws.
        if(finish == null)
        {
            finish = () =>
            {
                SetTitleLogic();
            };
        }
		this.SetWaiting(true);

		SetWindow(false);

		string[] rs = titles.Split ('^');

		_AdvTitle.ShowTitle(rs[0], rs[1], "", () =>
		{
			this.SetWaiting(false);

			SetWindow(true);

            if (finish != null) {
                finish();
            }
        });
	}

	/// <summary>
	/// 演出　場所を表示
	/// </summary>
	public void ShowPlace(string place = "", Action<string> finish = null, string finish_arg = "")
	{
        // The default callback applies only when neither a callback nor a finish argument is
        // given.
        if(finish == null && finish_arg == "")
        {
            finish = (arg) =>
            {
                SetTitleLogic();
            };
        }
		this.SetWaiting(true);

		SetWindow(false);

		_AdvTitle.ShowTitle("", "", place, () =>
		{
			this.SetWaiting(false);

			SetWindow(true);

            if (finish != null) {
                finish(finish_arg);
            }
        });
	}

    /// <summary>
    /// 指定背景に画像を変更
    /// </summary>
    protected void ChangeBack()
    {
        // Applies the order's s_bg column when background changes are enabled.
        if(!useBackGroundChange) {
            return;
        }

		string bg_name = DramaSystem.ScriptOrders[_sceneCount].s_bg;
        if(bg_name.Length <= 0) {
            return;
        }

	    ChangeBackImage(bg_name);

    }

	/// <summary>
	/// 背景を変更する
	/// </summary>
    protected void ChangeBackImage(string loadname, Action finish = null, string finish_arg = "")
    {
		// ChangeBG assigns the sprite before its first yield, so the image is already swapped when
		// finish runs. The name must be a key preloaded in _BGImages.
		StartCoroutine("ChangeBG", loadname);

        if (finish != null) {
            finish();
        }
    }

    /// <summary>
    /// 背景を変更する
    /// </summary>
    IEnumerator ChangeBG(string bg)
    {
		_compBackGroundImage.sprite = _BGImages [bg];

		yield return null;
    }

    /// <summary>
    /// 画面の演出を行う
    /// </summary>
    protected void ChangeScreenEffect()
    {
        // Applies the order's s_effect column: shake, sepia, or a color overlay; defaultbg also
        // turns sepia off and fades the overlay out.
        if(DramaSystem.ScriptOrders[_sceneCount].s_effect.Length <= 0) {
            return;
        }

        switch(DramaSystem.ScriptOrders[_sceneCount].s_effect) {
            case "shake":
                ShakeScreen();
				break;
			case "sepia":
				SepiaScreen ();
				break;
            case "redbg":
            case "bluebg":
            case "greenbg":
            case "blackbg":
            case "whitebg":
            case "defaultbg":
                // 元に戻す場合はセピアも解除する
                if (DramaSystem.ScriptOrders[_sceneCount].s_effect == "defaultbg") {
					_CharaTextureCameraSepiaTone.GetComponent<SepiaTone>().enabled = false;
                }
                SetBgColor();
                break;
            default:

                break;
        }
    }

    /// <summary>
    /// 画面の演出を停止する
    /// </summary>
    protected void StopScreenEffect(bool isSkip) {

        // Orders with no effect leave running shakes alone; an index past the end skips that check
        // and goes on to stop shakes.
        if(_sceneCount < DramaSystem.ScriptOrders.Length && DramaSystem.ScriptOrders[_sceneCount].s_effect != null && DramaSystem.ScriptOrders[_sceneCount].s_effect.Length <= 0) {
            return;
        }

        StopShakeScreen(isSkip);
    }

    /// <summary>
    /// 振動の効果
    /// </summary>
    protected void ShakeScreen()
    {
		if (!useBackGroundChange) {
			return;
		}

		string loopType = "none";
        if(DramaSystem.ScriptOrders[_sceneCount].s_effect_sec.Length > 0) {
        }
        else {

            // 終わらないアニメーションを作成したとき使用する
            loopType = "loop";
        }

		// X軸、Y軸方向に4の振れ幅
		if (DramaSystem.ScriptOrders [_sceneCount].s_effect_sec.Length > 0) {
			// Shakes the background 4 units on both axes for s_effect_sec seconds; with no
			// duration set, no shake starts.
			iTween.ShakePosition (_compBackGroundImage.gameObject, iTween.Hash ("x", 4f, "y", 4f, "loopType", loopType, "time", float.Parse (DramaSystem.ScriptOrders [_sceneCount].s_effect_sec, CultureInfo.InvariantCulture)));
		}
    }

	/// <summary>
	/// セピア効果をかける
	/// </summary>
	protected void SepiaScreen(float time = 0, Action finish = null, string finish_arg = "")
	{
		if (!useBackGroundChange) {
			return;
		}

		// SepiaToneコンポーネントを有効にする
		_CharaTextureCameraSepiaTone.GetComponent<SepiaTone>().enabled = true;

        if (finish != null) {
            finish();
        }
    }

	/// <summary>
	/// セピア効果を解除する
	/// </summary>
	protected void SepiaScreenCancel(float time = 0, Action finish = null, string finish_arg = "")
	{
		_CharaTextureCameraSepiaTone.GetComponent<SepiaTone>().enabled = false;

		if (finish != null) {
			finish();
		}
	}

    /// <summary>
    /// 背景色を変更する
    /// </summary>
    protected void SetBgColor()
    {
        if(!useBackGroundChange) {
            return;
        }

        // Shows the overlay with the named color; defaultbg keeps its current color so it can fade
        // out.
        _compBackGroundColorImage.gameObject.SetActive(true);

        switch (DramaSystem.ScriptOrders[_sceneCount].s_effect) {
            case "blackbg":
                _compBackGroundColorImage.color = Color.black;
                break;
            case "bluebg":
                _compBackGroundColorImage.color = Color.blue;
                break;
            case "greenbg":
                _compBackGroundColorImage.color = Color.green;
                break;
            case "redbg":
                _compBackGroundColorImage.color = Color.red;
                break;
            case "whitebg":
                _compBackGroundColorImage.color = Color.white;
                break;
            case "defaultbg":
                break;
            default:
                _compBackGroundColorImage.gameObject.SetActive(false);
                break;
        }

        ChangeBgColor();
    }

    /// <summary>
    /// 背景色を変更する
    /// </summary>
    protected void ChangeBgColor()
    {
        // 0.05秒毎に
        float time = 0.05f;
        // Sets the starting alpha and starts a 0.05 second repeating fade: colors start at 0 and
        // fade in, defaultbg starts at 0.5 and fades out. A fade already running is not started
        // twice.
        Color newColor = _compBackGroundColorImage.color;

        var FuncName = string.Empty;

        switch(DramaSystem.ScriptOrders[_sceneCount].s_effect) {

            // 色をつけるとき
            case "blackbg":
            case "bluebg":
            case "greenbg":
            case "redbg":
            case "whitebg":
                newColor.a = 0.0f;
                _compBackGroundColorImage.color = newColor;
                FuncName = "FadeInBackGroundColor";
                break;
            // 戻すとき
            case "defaultbg":
                newColor.a = 0.5f;
                _compBackGroundColorImage.color = newColor;
                FuncName = "FadeOutBackGroundColor";
                break;
            default:

                break;
        }

        if (!IsInvoking(FuncName)) {
            InvokeRepeating(FuncName, 0, time);
        }
    }

	/// <summary>
	/// アルファ値を変えて背景色の演出をする(見えるようになる)
	/// </summary>
	protected void FadeInBackGroundColor()
	{
        // フェードアウトを止める
        if (IsInvoking("FadeOutBackGroundColor"))
        {
            CancelInvoke("FadeOutBackGroundColor");
        }
        // 指定秒数後にフェードアウトする
        if (DramaSystem.ScriptOrders[_sceneCount].s_effect_sec.Length > 0) {
			float time = 0.05f;
			
		    InvokeRepeating("FadeOutBackGroundColor", float.Parse(DramaSystem.ScriptOrders[_sceneCount].s_effect_sec, CultureInfo.InvariantCulture), time);
		}

		Color newColor = _compBackGroundColorImage.color;
		// Adds 0.05 per tick and stops at 0.5, about ten ticks or half a second.
		newColor.a += 0.05f;
		_compBackGroundColorImage.color = newColor;
		if (newColor.a >= 0.5) {

			// フェードインを終了する
			CancelInvoke("FadeInBackGroundColor");
		}
	}
	
	/// <summary>
	/// アルファ値を変えて背景色の演出をする（見えなくなる）
	/// </summary>
	protected void FadeOutBackGroundColor()
	{

        // スキップ時に処理を挟む場合がある
        if (_compBackGroundColorImage == null) {
            return;
        }

        // フェードインを止める
        if (IsInvoking("FadeInBackGroundColor"))
        {
            CancelInvoke("FadeInBackGroundColor");
        }

        Color newColor = _compBackGroundColorImage.color;
		// Removes 0.05 per tick; at 0 the overlay is hidden.
		newColor.a -= 0.05f;
		_compBackGroundColorImage.color = newColor;
		if (newColor.a <= 0.0f) {
			CancelInvoke("FadeOutBackGroundColor");
			_compBackGroundColorImage.gameObject.SetActive(false);
		}
	}

    protected void SkipFadeBackGroundColor()
    {
        if(_compBackGroundColorImage == null)
        {
            return;
        }

        var newColor = _compBackGroundColorImage.color;

        // Jumps a running fade to its end alpha: 0.5 for fade-in, 0 for fade-out.
        if (IsInvoking("FadeInBackGroundColor"))
        {
            CancelInvoke("FadeInBackGroundColor");
            newColor.a = 0.5f;
        }
        else if(IsInvoking("FadeOutBackGroundColor"))
        {
            CancelInvoke("FadeOutBackGroundColor");
            newColor.a = 0.0f;
        }

        _compBackGroundColorImage.color = newColor;
    }

    /// <summary>
    /// 振動の効果を止める
    /// </summary>
    protected void StopShakeScreen(bool isSkip)
    {
        if(!useBackGroundChange) {
            return;
        }

        // When skipping, shakes with a duration are left to finish; otherwise the shake stops and
        // the background returns to (0, 0).
        if(isSkip) {
            // スキップの場合は無限ループのみ止める。
            if(DramaSystem.ScriptOrders[_sceneCount].s_effect_sec.Length > 0) {
                return;
            }
        }

		iTween.Stop(_compBackGroundImage.gameObject);

		// 初期化
		_compBackGroundImage.gameObject.transform.localPosition = new Vector3 (0, 0);
    }

    /// <summary>
    /// 前景を変更する演出を行う
    /// </summary>
    protected void ChangeFadeScene()
    {
        if(!useForeGroundEffect) {
            return;
        }

        if(DramaSystem.ScriptOrders[_sceneCount].s_fade.Length <= 0)
        {
            return;
        }

        Color newColor = _compFadeSceneImage.color;
        float time = 0.05f;

        string FuncName = string.Empty;

        // in starts opaque and clears, out starts clear and turns opaque, at 0.05 alpha per 0.05
        // seconds, about one second either way.
        if(DramaSystem.ScriptOrders[_sceneCount].s_fade == "in") {
            newColor.a = 1.0f;
            _compFadeSceneImage.color = newColor;
            FuncName = "FadeInScene";
        }
        else if(DramaSystem.ScriptOrders[_sceneCount].s_fade == "out") {
            newColor.a = 0.0f;
            _compFadeSceneImage.color = newColor;
            FuncName = "FadeOutScene";
        }

        if(!IsInvoking(FuncName)) {
            InvokeRepeating(FuncName, 0, time);
        }
    }
	
	/// <summary>
	/// シーンをフェードインさせる	
	/// </summary>
	protected void FadeInScene()
	{
        if(!useForeGroundEffect) {
            return;
        }

        Color newColor = _compFadeSceneImage.color;
		newColor.a -= 0.05f;
		_compFadeSceneImage.color = newColor;
		if (newColor.a <= 0.0f) {
			CancelInvoke("FadeInScene");
		}
	}

    /// <summary>
    /// シーンをフェードアウトさせる
    /// </summary>
    protected void FadeOutScene()
	{
        if(!useForeGroundEffect) {
            return;
        }

        Color newColor = _compFadeSceneImage.color;
		newColor.a += 0.05f;
		_compFadeSceneImage.color = newColor;
		if (newColor.a >= 1.0f) {
			CancelInvoke("FadeOutScene");
		}
	}

	/// <summary>
	/// スキップ時にシーンのフェードを完了させる
	/// </summary>
	protected void SkipFadeScene()
	{
		// A parsed blackfadein or whitefadein is rerun with a zero duration; then a running scene
		// fade jumps to its end alpha.
		if (skip_fade.Length > 0) {
			DoEffect(skip_fade + '^' + "0");
		}

		if (!useForeGroundEffect) {
			return;
		}

		// スキップ時に処理を挟む場合がある
		if (_compFadeSceneImage == null) {
			return;
		}

		Color newColor = _compFadeSceneImage.color;

		if (IsInvoking("FadeInScene"))
		{
			CancelInvoke("FadeInScene");
			newColor.a = 0.0f;
		}
		else if(IsInvoking("FadeOutScene"))
		{
			CancelInvoke("FadeOutScene");
			newColor.a = 1.0f;
		}

		_compFadeSceneImage.color = newColor;
	}

    /// <summary>
    /// タイトル表示後にキャラを表示する
    /// </summary>
    public void SetTitleLogic() {
		// For title orders, fades all three directions back in over 0.5 seconds before ChangeChara
		// applies the order's characters; other orders only run ChangeChara. Reached from title,
		// place and pre camera callbacks.
		if (_TitleFlag [DramaSystem.ScriptOrders [_sceneCount].i_id]) {

			SetCharaView(Defs.AdvCharaDir.LEFT, "show");
			SetCharaView(Defs.AdvCharaDir.CENTER, "show");
			SetCharaView(Defs.AdvCharaDir.RIGHT, "show");

			ChangeChara();
		}
        else
        {
			ChangeChara();
		}
    }
	/// <summary>
	/// シナリオで使用するアセットを読み込む
	/// </summary>
	public IEnumerator LoadADVAsset()
	{
		// 初期設定
		string org_str = string.Empty;
		string check_char = string.Empty;
		int ProcessCount = 0;
		string tag = string.Empty;

		// Rebuilt from scratch; every i_id must be unique because Dictionary.Add throws on a
		// duplicate.
		_TitleFlag = new Dictionary<int, bool>();

		foreach(DramaScript.Order item in DramaSystem.ScriptOrders) {
			org_str = item.s_message;
			_TitleFlag.Add(item.i_id, false);

			// The order's s_bg column is registered as a bg tag, so its image is preloaded like
			// one named in a message.
			if (item.s_bg.Length > 0) {
				string bg_key = "bg=" + item.s_bg;
				AddBGImageCacheKey (bg_key.Split ('='));
			}

			org_str = ReplacePlayerName(org_str);
			ProcessCount = 0;
			// Scans tags the way CheckMessage does, but over every order and without font
			// handling. The tables fill with all orders' tags, which only the key collection below
			// needs.
			for (int i = 0; i < org_str.Length; i++)
			{
				check_char = org_str[i].ToString();

				while (check_char == "{")
				{
					MatchCollection matchCol = ProcessTag.Matches(org_str);
					if (matchCol.Count > 0)
					{
						AddProcessTag(i, org_str.Substring(0, i), matchCol[0].Value.Substring(1, matchCol[0].Value.Length - 2).Split('='));
						tag = matchCol[0].Value.Substring(1, matchCol[0].Value.Length - 2).Split('=')[0];

                        // タイトル等の演出があるシーンは、演出後にキャラを表示する
                        if (tag == "title" || 
                            tag == "preplace" ||
                            tag == "precenter_camera" ||
                            tag == "preall_camera") {
                            _TitleFlag[item.i_id] = true;
                        }

						// タグを省く
						org_str = org_str.Substring(0, i) + org_str.Substring (i + matchCol[0].Value.Length);

						if (i < org_str.Length)
						{
							check_char = org_str[i].ToString();
						}
						else {
							check_char = String.Empty;
						}
					}

					ProcessCount++;
					if (ProcessCount > 100)
					{
						break;
					}
				}
			}
		}
		// SetAssetCache reads both tables and then clears them through initParam.
		yield return StartCoroutine (SetAssetCache (PreProcessList, ProcessList));
	}

	/// <summary>
	/// 演出で使うアセットのキーを登録し、読み込む
	/// </summary>
	public IEnumerator SetAssetCache(Dictionary<int, Dictionary<int, string[]>> AssetProcessList, Dictionary<int, Dictionary<int, string[]>> AssetProcessList2)
	{
		// Collects asset keys from both tables: item and character images except "delete",
		// backgrounds, voices, sound effects and BGM.
		foreach (KeyValuePair<int, Dictionary<int, string[]>> pair in AssetProcessList) {
			foreach (KeyValuePair<int, string[]> pairchild in pair.Value) {
				switch(pairchild.Value[0]) {
					case "preshowitem_left_direct":
					case "preshowitem_center_direct":
					case "preshowitem_right_direct":
					case "presecond_showitem_left_direct":
					case "presecond_showitem_center_direct":
					case "presecond_showitem_right_direct":
					case "preshowitem_left":
					case "preshowitem_center":
					case "preshowitem_right":
					case "presecond_showitem_left":
					case "presecond_showitem_center":
					case "presecond_showitem_right":
						if (pairchild.Value[1] != "delete") {
							AddItemImageCacheKey (pairchild.Value);
						}
						break;
					case "showitem_left_direct":
					case "showitem_center_direct":
					case "showitem_right_direct":
					case "second_showitem_left_direct":
					case "second_showitem_center_direct":
					case "second_showitem_right_direct":
					case "showitem_left":
					case "showitem_center":
					case "showitem_right":
					case "second_showitem_left":
					case "second_showitem_center":
					case "second_showitem_right":
						if (pairchild.Value[1] != "delete") {
							AddItemImageCacheKey (pairchild.Value);
						}
						break;
					case "preshowchara_left_direct":
					case "preshowchara_center_direct":
					case "preshowchara_right_direct":
					case "presecond_showchara_left_direct":
					case "presecond_showchara_center_direct":
					case "presecond_showchara_right_direct":
					case "preshowchara_left":
					case "preshowchara_center":
					case "preshowchara_right":
					case "presecond_showchara_left":
					case "presecond_showchara_center":
					case "presecond_showchara_right":
						if (pairchild.Value[1] != "delete") {
							AddCharaImageCacheKey (pairchild.Value);
						}
						break;
					case "showchara_left_direct":
					case "showchara_center_direct":
					case "showchara_right_direct":
					case "second_showchara_left_direct":
					case "second_showchara_center_direct":
					case "second_showchara_right_direct":
					case "showchara_left":
					case "showchara_center":
					case "showchara_right":
					case "second_showchara_left":
					case "second_showchara_center":
					case "second_showchara_right":
						if (pairchild.Value[1] != "delete") {
							AddCharaImageCacheKey (pairchild.Value);
						}
						break;
					case "bg":
					case "pre_bg":
						AddBGImageCacheKey(pairchild.Value);
						break;
					case "voice":
						AddVoiceCacheKey (pairchild.Value);
						break;
					case "se":
						AddSECacheKey(pairchild.Value);
						break;
                    case "bgm":
                        AddBGMCacheKey(pairchild.Value);
                        break;
                }
			}
		}
		foreach (KeyValuePair<int, Dictionary<int, string[]>> pair in AssetProcessList2) {
			foreach (KeyValuePair<int, string[]> pairchild in pair.Value) {
				switch(pairchild.Value[0]) {
					case "preshowitem_left_direct":
					case "preshowitem_center_direct":
					case "preshowitem_right_direct":
					case "presecond_showitem_left_direct":
					case "presecond_showitem_center_direct":
					case "presecond_showitem_right_direct":
					case "preshowitem_left":
					case "preshowitem_center":
					case "preshowitem_right":
					case "presecond_showitem_left":
					case "presecond_showitem_center":
					case "presecond_showitem_right":
					case "showitem_left_direct":
					case "showitem_center_direct":
					case "showitem_right_direct":
					case "second_showitem_left_direct":
					case "second_showitem_center_direct":
					case "second_showitem_right_direct":
					case "showitem_left":
					case "showitem_center":
					case "showitem_right":
					case "second_showitem_left":
					case "second_showitem_center":
					case "second_showitem_right":
						if (pairchild.Value[1] != "delete") {
							AddItemImageCacheKey (pairchild.Value);
						}
						break;
					case "preshowchara_left_direct":
					case "preshowchara_center_direct":
					case "preshowchara_right_direct":
					case "presecond_showchara_left_direct":
					case "presecond_showchara_center_direct":
					case "presecond_showchara_right_direct":
					case "preshowchara_left":
					case "preshowchara_center":
					case "preshowchara_right":
					case "presecond_showchara_left":
					case "presecond_showchara_center":
					case "presecond_showchara_right":
					case "showchara_left_direct":
					case "showchara_center_direct":
					case "showchara_right_direct":
					case "second_showchara_left_direct":
					case "second_showchara_center_direct":
					case "second_showchara_right_direct":
					case "showchara_left":
					case "showchara_center":
					case "showchara_right":
					case "second_showchara_left":
					case "second_showchara_center":
					case "second_showchara_right":
						if (pairchild.Value[1] != "delete") {
							AddCharaImageCacheKey (pairchild.Value);
						}
						break;
					case "bg":
					case "pre_bg":
						AddBGImageCacheKey(pairchild.Value);
						break;
					case "voice":
						AddVoiceCacheKey (pairchild.Value);
						break;
					case "se":
						AddSECacheKey(pairchild.Value);
						break;
                    case "bgm":
                        AddBGMCacheKey(pairchild.Value);
                        break;
				}
			}
		}
        
        // 初期化
        initParam();
		// Clears every state the scan left behind, then starts the six loaders together and waits
		// for each, so they load in parallel.
		Coroutine itemImageCoroutine = StartCoroutine(AddItemImageCache());
		Coroutine bgImageCoroutine = StartCoroutine(AddBGImageCache());
		Coroutine voiceCoroutine = StartCoroutine(AddVoiceCache());
		Coroutine seCoroutine = StartCoroutine(AddSECache());
		Coroutine charaImageCoroutine = StartCoroutine(AddCharaImageCache());
        Coroutine bgmCoroutine = StartCoroutine(AddBGMCache());
        yield return itemImageCoroutine;
        yield return bgImageCoroutine;
        yield return voiceCoroutine;
        yield return seCoroutine;
        yield return charaImageCoroutine;
        yield return bgmCoroutine;
	}

	/// <summary>
	/// アイテム画像を取得するキー用Dictionaryを作成する
	/// </summary>
	public void AddItemImageCacheKey(string[] Process){
		// Stores a null placeholder for a new key; AddItemImageCache fills it. Repeated keys are
		// ignored.
		if (!_ItemImages.ContainsKey (Process [1])) {
			_ItemImages [Process [1]] = null;
		}
	}

	/// <summary>
	/// ItemImageを読み込む
	/// </summary>
	IEnumerator AddItemImageCache() {
		// 読み込み中にDictionaryを書き換えるため、キーをコピーして回す
		foreach(var targetImage in _ItemImages.Keys.ToList()) {
            // Loads one image at a time, each waiting for the previous one.
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadItemImage(targetImage, (res) =>
            {
                _ItemImages[targetImage] = res;
            }));
		}
	}

	/// <summary>
	/// キャラ画像を取得するキー用Dictionaryを作成する
	/// </summary>
	public void AddCharaImageCacheKey(string[] Process){
		if (!_CharaImages.ContainsKey (Process [1])) {
			_CharaImages [Process [1]] = null;
		}
	}

	/// <summary>
	/// キャラ画像を読み込む
	/// </summary>
	IEnumerator AddCharaImageCache() {
		// 読み込み中にDictionaryを書き換えるため、キーをコピーして回す
		foreach(var targetImage in _CharaImages.Keys.ToList()) {
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadCharaImage(targetImage, (res) =>
            {
                _CharaImages[targetImage] = res;
            }));
		}
    }

	/// <summary>
	/// 背景画像を取得するキー用Dictionaryを作成する
	/// </summary>
	public void AddBGImageCacheKey(string[] Process){
		// sepia and defaultbg are handled by DoChangeBack without an image, so no key is stored
		// for them.
		if (Process [1] != "sepia" && 
		    Process [1] != "defaultbg" && 
		    !_BGImages.ContainsKey (Process [1])) {
				
			_BGImages [Process [1]] = null;
		}
	}

	/// <summary>
	/// 背景画像を読み込む
	/// </summary>
	private IEnumerator AddBGImageCache() {
		// 読み込み中にDictionaryを書き換えるため、キーをコピーして回す
		foreach(var targetImage in _BGImages.Keys.ToList()) {
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadBgImage(targetImage, (res) =>
            {
                _BGImages[targetImage] = res;
            }));
        }
	}

	/// <summary>
	/// ボイスを取得するキー用Dictionaryを作成する
	/// </summary>
	public void AddVoiceCacheKey(string[] Process){
		// Keys on the name before '^', the part DoVoice looks up.
		var key = Process [1].Split('^');

		if (!_Voices.ContainsKey (key [0])) {
			_Voices [key[0]] = null;
		}
	}

	/// <summary>
	/// voiceを読み込む
	/// </summary>
	private IEnumerator AddVoiceCache() {
		// 読み込み中にDictionaryを書き換えるため、キーをコピーして回す
		foreach(var targetVoice in _Voices.Keys.ToList()) {
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadVoice(targetVoice, (res) =>
            {
                _Voices[targetVoice] = res;
            }));
        }
	}

	/// <summary>
	/// Seを取得するキー用Dictionaryを作成する
	/// </summary>
	public void AddSECacheKey(string[] Process){
		var key = Process [1].Split('^');

		if (!_SEs.ContainsKey (key [0])) {
			_SEs [key[0]] = null;
		}
	}

	/// <summary>
	/// Seを読み込む
	/// </summary>
	private IEnumerator AddSECache() {
		// 読み込み中にDictionaryを書き換えるため、キーをコピーして回す
		foreach(var targetSE in _SEs.Keys.ToList()) {
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadSE(targetSE, (res) =>
            {
                _SEs[targetSE] = res;
            }));
        }
	}

    /// <summary>
    /// 読み込むBGMを登録する
    /// </summary>
    public void AddBGMCacheKey(string[] Process)
    {
        // Skips stop in any case, names with no BgmNo, BGM that SoundManager already loads at
        // boot, and repeats; the resulting list is what EndRoutine unloads.
        var name = Process[1].Split('^');
        if(name[0].ToLower() == "stop") //停止の場合は追加しない
        {
            return;
        }        
        BgmNo bgmno = SoundManager.GetBGMNoAsFilename(name[0]);
        // 対応するBGMが見つからなかった場合は何もしない
        if (bgmno == BgmNo.None)
        {
            return;
        }
        if(SoundManager.Instance.ContainsBootLoadBgm(bgmno)) //Bootloadに含まれている場合は追加しない
        {
            return;
        }
        if (!_BGMs.Contains(bgmno))
        {
            _BGMs.Add(bgmno);
        }
    }
    IEnumerator AddBGMCache()
    {
        foreach (var bgm in _BGMs)
        { 
            yield return StartCoroutine(SoundManager.Instance.LoadBGM(bgm));
        }
        yield break;
    }

    /// <summary>
    /// シナリオで使うキャラを事前に読み込む
    /// </summary>
    public virtual void CreateChara() {
        // Starts a load for every model named in any order, all at once; CreateCharaCoroutine does
        // the same one load at a time.
        foreach(DramaScript.Order item in DramaSystem.ScriptOrders) {

            string loadName = string.Empty;

            foreach (Defs.AdvCharaDir direct in Enum.GetValues(typeof(Defs.AdvCharaDir))) {
                switch (direct) {
                    case Defs.AdvCharaDir.LEFT:
                        loadName = item.s_left_model;
                        break;
                    case Defs.AdvCharaDir.CENTER:
                        loadName = item.s_center_model;
                        break;
                    case Defs.AdvCharaDir.RIGHT:
                        loadName = item.s_right_model;
                        break;
                    default:
                        loadName = string.Empty;
                        break;
                }
                loadName = ReplaceDollDirectStr(loadName);
                // Empty, delete and delete_direct are not models; names are checked with _direct
                // already stripped.
                if (loadName.Length > 0 && !_charaObjects.ContainsKey(loadName) && loadName != "delete" && loadName != "delete_direct") {

					StartCoroutine ("LoadChara", loadName);
                }
            }
        }
    }

	/// <summary>
	/// シナリオで使うキャラを順に読み込む
	/// </summary>
	private IEnumerator CreateCharaCoroutine()
	{
		foreach (DramaScript.Order item in DramaSystem.ScriptOrders)
		{
			string loadName = string.Empty;

			foreach (Defs.AdvCharaDir direct in Enum.GetValues(typeof(Defs.AdvCharaDir)))
			{
				switch (direct)
				{
					case Defs.AdvCharaDir.LEFT:
						loadName = item.s_left_model;
						break;
					case Defs.AdvCharaDir.CENTER:
						loadName = item.s_center_model;
						break;
					case Defs.AdvCharaDir.RIGHT:
						loadName = item.s_right_model;
						break;
					default:
						loadName = string.Empty;
						break;
				}
				loadName = ReplaceDollDirectStr(loadName);

				if (loadName.Length > 0 && !_charaObjects.ContainsKey(loadName) && loadName != "delete" && loadName != "delete_direct")
				{
					// Waiting for each load lets the ContainsKey check above see earlier loads, so
					// a model named by several orders loads once.
					yield return StartCoroutine("LoadChara", loadName);
				}
			}
		}
		yield return null;
	}

	/// <summary>
    /// キャラクター読み込み
    /// </summary>
	IEnumerator LoadChara(string loadName)
	{
        yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadCharaAdv(loadName, (res) =>
        {
            // The loaded object becomes an inactive template under the character holder, named by
            // its model name.
            _charaObjects[loadName] = res;
            _charaObjects[loadName].transform.SetParent(_charaHolder.transform);
            _charaObjects[loadName].name = loadName;
            _charaObjects[loadName].SetActive(false);
        }, true));
    }

    /// <summary>
    /// キャラクター表示の切り替え処理
    /// </summary>
    protected void ChangeChara() {
		// For each direction the model is set first, then its effect column runs.
		foreach (Defs.AdvCharaDir direct in Enum.GetValues(typeof(Defs.AdvCharaDir))) {

            string CharaName = string.Empty;
            string EffectName = string.Empty;

            switch (direct) {
			    case Defs.AdvCharaDir.LEFT:
                    CharaName = DramaSystem.ScriptOrders[_sceneCount].s_left_model;
                    EffectName = DramaSystem.ScriptOrders[_sceneCount].s_left_effect;
				break;
			    case Defs.AdvCharaDir.CENTER:
                    CharaName = DramaSystem.ScriptOrders[_sceneCount].s_center_model;
                    EffectName = DramaSystem.ScriptOrders[_sceneCount].s_center_effect;
				break;
			    case Defs.AdvCharaDir.RIGHT:
                    CharaName = DramaSystem.ScriptOrders[_sceneCount].s_right_model;
                    EffectName = DramaSystem.ScriptOrders[_sceneCount].s_right_effect;
				break;
			    default:
                    CharaName = string.Empty;
                    EffectName = string.Empty;
				break;
            }
			
            // キャラクター表示切り替え
			SetChara(direct, CharaName, DramaSystem.ScriptOrders[_sceneCount].s_talk);

            // キャラクター動作演出
			CharaEffectRoutine(direct, EffectName);
        }
	}

	public void FadeUpdateHandler(float newValue)
	{
		Color rgb = Color.white ;

		// Called by the delete tween in SetChara: every direction whose model is "delete" takes
		// the new alpha, and at 0 its holder is hidden and its children destroyed.
		if (DramaSystem.ScriptOrders[_sceneCount].s_left_model == "delete") {
			rgb = _charaRawImages[0].color;
			rgb.a = newValue;
			_charaRawImages[0].color = rgb;

			if (newValue == 0) {
				_charaDirects [0].SetActive (false);
				foreach (Transform child in _charaDirects[0].transform) {
					DeleteChara (child.gameObject);
				}
			}
		}
		if (DramaSystem.ScriptOrders[_sceneCount].s_center_model == "delete") {
			rgb = _charaRawImages[1].color;
			rgb.a = newValue;
			_charaRawImages[1].color = rgb;

			if (newValue == 0) {
				_charaDirects [1].SetActive (false);
				foreach (Transform child in _charaDirects[1].transform) {
					DeleteChara (child.gameObject);
				}
			}
		}
		if (DramaSystem.ScriptOrders[_sceneCount].s_right_model == "delete") {
			rgb = _charaRawImages[2].color;
			rgb.a = newValue;
			_charaRawImages[2].color = rgb;

			if (newValue == 0) {
				_charaDirects [2].SetActive (false);
				foreach (Transform child in _charaDirects[2].transform) {
					DeleteChara (child.gameObject);
				}
			}
		}
	}

	public void FadeLeftUpdateHandler(float newValue)
	{
		Color rgb = _charaRawImages[0].color;
		rgb.a = newValue;
		_charaRawImages[0].color = rgb;
	}

	public void FadeCenterUpdateHandler(float newValue)
	{
		Color rgb = _charaRawImages[1].color;
		rgb.a = newValue;
		_charaRawImages[1].color = rgb;
	}

	public void FadeRightUpdateHandler(float newValue)
	{
		Color rgb = _charaRawImages[2].color;
		rgb.a = newValue;
		_charaRawImages[2].color = rgb;
	}

	/// <summary>
	/// 指定した方向のキャラの表示・非表示を切り替える
	/// </summary>
	protected void SetCharaView(Defs.AdvCharaDir direct, string file_name, string talk="") {
		// show and hide act only when the direction has a child, fading its texture over 0.5
		// seconds: show from 0 to 1, hide from the current alpha to 0. delete_direct hides the
		// holder and destroys its children at once.
		if (file_name == "show") {
			foreach (Transform child in _charaDirects [(int)direct].transform) {
				_charaDirects [(int)direct].SetActive (true);
				if ((int)direct == 0) {
					iTween.ValueTo(_charaTextures[(int)direct].gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 0.5f, "onupdate", "FadeLeftUpdateHandler", "onupdatetarget", this.gameObject));
				}
				if (direct == Defs.AdvCharaDir.CENTER) {
					iTween.ValueTo(_charaTextures[(int)direct].gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 0.5f, "onupdate", "FadeCenterUpdateHandler", "onupdatetarget", this.gameObject));
				}
				if (direct == Defs.AdvCharaDir.RIGHT) {
					iTween.ValueTo(_charaTextures[(int)direct].gameObject, iTween.Hash("from", 0, "to", 1.0f, "time", 0.5f, "onupdate", "FadeRightUpdateHandler", "onupdatetarget", this.gameObject));
				}
			}
		} else if (file_name == "hide") {
			foreach (Transform child in _charaDirects [(int)direct].transform) {
				if ((int)direct == 0) {
					iTween.ValueTo(_charaTextures[(int)direct].gameObject, iTween.Hash("from", _charaRawImages[(int)direct].color.a, "to", 0f, "time", 0.5f, "onupdate", "FadeLeftUpdateHandler", "onupdatetarget", this.gameObject));
				}
				if (direct == Defs.AdvCharaDir.CENTER) {
					iTween.ValueTo(_charaTextures[(int)direct].gameObject, iTween.Hash("from", _charaRawImages[(int)direct].color.a, "to", 0f, "time", 0.5f, "onupdate", "FadeCenterUpdateHandler", "onupdatetarget", this.gameObject));
				}
				if (direct == Defs.AdvCharaDir.RIGHT) {
					iTween.ValueTo(_charaTextures[(int)direct].gameObject, iTween.Hash("from", _charaRawImages[(int)direct].color.a, "to", 0f, "time", 0.5f, "onupdate", "FadeRightUpdateHandler", "onupdatetarget", this.gameObject));
				}
			}
		}
		// delete_direct直接削除
		else if (file_name == "delete_direct") {
			_charaDirects [(int)direct].SetActive (false);
			foreach (Transform child in _charaDirects [(int)direct].transform) {
				DeleteChara (child.gameObject);
			}
        }
	}

	/// <summary>
	/// 指定した方向のキャラを設定する
	/// </summary>
	protected void SetChara(Defs.AdvCharaDir direct, string file_name, string talk="") {
		// delete fades the texture from 1 to 0 over 0.5 seconds and records the direction so a
		// skip can finish the deletion.
		if (file_name == "delete") {
			foreach (Transform child in _charaDirects [(int)direct].transform) {
				// 削除予定として記録しておく
				_chara_delete_list [(int)direct] = true;
			}
			iTween.ValueTo(_charaTextures[(int)direct].gameObject, iTween.Hash("from", 1.0f, "to", 0f, "time", 0.5f, "onupdate", "FadeUpdateHandler", "onupdatetarget", this.gameObject));
		} else if (file_name == "delete_direct") {
			// 非アクティブにして削除する
			_charaDirects [(int)direct].SetActive (false);
			foreach (Transform child in _charaDirects [(int)direct].transform) {
				DeleteChara (child.gameObject);
			}
		} else if (file_name.Length > 0) {
			// A child already active under the same name, _direct suffix included, is kept; every
			// other child is destroyed and the template is copied in at the holder's origin.
			bool is_created = false;

			// それまでのキャラは削除しておく
			foreach (Transform child in _charaDirects [(int)direct].transform) {

                // 同一キャラが表示中ならそのまま使う
                if (child.gameObject.activeSelf == true && child.gameObject.name == file_name) {
                    is_created = true;
                } else {
                    DeleteChara (child.gameObject);
                }
			}

			_charaDirects [(int)direct].SetActive (true);

            if (!is_created) {
				// モデルを表示
				GameObject CachePrefab = Instantiate(_charaObjects[ReplaceDollDirectStr(file_name)]);
                CachePrefab.transform.SetParent(_charaDirects[(int)direct].transform);
                CachePrefab.transform.localPosition = new Vector3(0, 0, 0);
                CachePrefab.transform.localScale = new Vector3(1, 1, 1);
                CachePrefab.SetActive(true);
                CachePrefab.name = file_name;

                // The new copy's Animator and AnimBase become this direction's targets for
                // animation and face calls.
                SetAnimator((int)direct, CachePrefab);
            }

            // The s_*_pos column is subtracted from the holder's current x, so it is relative:
            // from x 0, "100" moves it to -100.
            if ((int)direct == 0 && DramaSystem.ScriptOrders[_sceneCount].s_left_pos.Length > 0) {
				_charaDirects [(int)direct].transform.localPosition = new Vector3 (_charaDirects [(int)direct].transform.localPosition.x - float.Parse(DramaSystem.ScriptOrders[_sceneCount].s_left_pos, CultureInfo.InvariantCulture), _charaDirects [(int)direct].transform.localPosition.y, _charaDirects [(int)direct].transform.localPosition.z);
            } else if (direct == Defs.AdvCharaDir.CENTER && DramaSystem.ScriptOrders[_sceneCount].s_center_pos.Length > 0) {
				_charaDirects [(int)direct].transform.localPosition = new Vector3 (_charaDirects [(int)direct].transform.localPosition.x - float.Parse(DramaSystem.ScriptOrders[_sceneCount].s_center_pos, CultureInfo.InvariantCulture), _charaDirects [(int)direct].transform.localPosition.y, _charaDirects [(int)direct].transform.localPosition.z);
            } else if (direct == Defs.AdvCharaDir.RIGHT && DramaSystem.ScriptOrders[_sceneCount].s_right_pos.Length > 0) {
				_charaDirects [(int)direct].transform.localPosition = new Vector3 (_charaDirects [(int)direct].transform.localPosition.x - float.Parse(DramaSystem.ScriptOrders[_sceneCount].s_right_pos, CultureInfo.InvariantCulture), _charaDirects [(int)direct].transform.localPosition.y, _charaDirects [(int)direct].transform.localPosition.z);
            }
		}
        if (SceneChangeManager.LoadedSceneName == "adv")
        {
			// 話していないキャラは暗くする
			if ((int)direct == 0 && talk != "left" || direct == Defs.AdvCharaDir.CENTER && talk != "center" || direct == Defs.AdvCharaDir.RIGHT && talk != "right") {
				// Grey 0.5 keeps the current alpha so a running fade is not disturbed; && binds
				// before ||, so each direction is compared with its own name only.
				_charaRawImages [(int)direct].color = new Color(0.5f, 0.5f, 0.5f, _charaRawImages [(int)direct].color.a);
			} else {
				_charaRawImages [(int)direct].color = new Color(1.0f, 1.0f, 1.0f, _charaRawImages [(int)direct].color.a);
			}

            // A model name without _direct fades in; a _direct name appears at once.
            if (file_name.Length > 0 && file_name != "delete" && file_name != "delete_direct") {
                if ((int)direct == 0) {
					if (DramaSystem.ScriptOrders [_sceneCount].s_left_model == ReplaceDollDirectStr(DramaSystem.ScriptOrders [_sceneCount].s_left_model)){
						CharaEffectRoutine(direct, "fadein");
					}
                }
                else if (direct == Defs.AdvCharaDir.CENTER) {
					if (DramaSystem.ScriptOrders [_sceneCount].s_center_model == ReplaceDollDirectStr(DramaSystem.ScriptOrders [_sceneCount].s_center_model)) {
						CharaEffectRoutine(direct, "fadein");
					}
                }
                else if (direct == Defs.AdvCharaDir.RIGHT) {
					if (DramaSystem.ScriptOrders [_sceneCount].s_right_model == ReplaceDollDirectStr(DramaSystem.ScriptOrders [_sceneCount].s_right_model)) {
						CharaEffectRoutine(direct, "fadein");
					}
                }
            }
        }
	}
	
	/// <summary>
	/// ゲームオブジェクトを削除する
	/// </summary>
	protected void DeleteChara(GameObject target) {
        Destroy(target.gameObject);
    }

    /// <summary>
    /// キャラクターの演出を行う
    /// </summary>
    protected void CharaEffectRoutine(Defs.AdvCharaDir direct,string effect)
    {
        if (effect.Length <= 0) 
        { 
            return;
        }       
        // Effect names: leftin, leftout, rightin and rightout move, fadein and fadeout fade, shake
        // shakes; any other name does nothing.
        switch (effect)
        {
            case "leftin":
            case "leftout":
            case "rightin":
            case "rightout":
				MoveChara(direct, effect);
                break;
            case "fadein":
            case "fadeout":
              FadeChara(direct, effect);
                break;
            case "shake":
                ShakeChara(direct, effect);
                break;
            default:
                break;
        }
    }

    /// <summary> 
	/// キャラクターを左右に移動
    /// </summary>
    protected void MoveChara(Defs.AdvCharaDir direct,string effect) {
		float MoveInLength = 0;
		float MoveOutLength = 0;
		float MovePoint = 0;

		switch (direct) {
		case Defs.AdvCharaDir.LEFT:
				MoveInLength = -1600.0f;
				MoveOutLength = 1600.0f;
				break;
			case Defs.AdvCharaDir.CENTER:
				MoveInLength = -1600.0f;
				MoveOutLength = 1600.0f;
				break;
			case Defs.AdvCharaDir.RIGHT:
				MoveInLength = -1600.0f;
				MoveOutLength = 1600.0f;
				break;
		}

		// in effects place the texture 1600 units off to one side and move it to x 0; out effects
		// move it 1600 units to one side and set chara_out_flag. leftin and leftout use -1600,
		// rightin and rightout 1600, for every direction.
		switch (effect) {
			case "leftin":
				MovePoint = 0;
			_charaTextures [(int)direct].transform.localPosition = new Vector3 (MoveInLength, _charaTextures [(int)direct].transform.localPosition.y);
			break;
			case "rightin":
				MovePoint = 0;
			_charaTextures [(int)direct].transform.localPosition = new Vector3 (MoveOutLength, _charaTextures [(int)direct].transform.localPosition.y);
			break;
			case "leftout":
				MovePoint = MoveInLength;
			chara_out_flag [(int)direct] = true;
				break;
			case "rightout":
				MovePoint = MoveOutLength;
			chara_out_flag [(int)direct] = true;
				break;
		}

		iTween.MoveTo(_charaTextures[(int)direct], iTween.Hash("x", MovePoint, "islocal", true));
	}

	/// <summary>
	/// キャラクターをフェードさせる
	/// </summary>
	protected void FadeChara(Defs.AdvCharaDir direct,string effect) {
		switch (effect) {
		case "fadein":
			StartFadeInChara(direct);
			break;
		case "fadeout":
			StartFadeOutChara(direct);
			break;
		}
	}

	/// <summary>
	/// キャラクターのフェードインを開始する
	/// </summary>
	protected void StartFadeInChara(Defs.AdvCharaDir direct) {

		RawImage rawImage = _charaTextures [(int)direct].GetComponent<RawImage> ();

		// Starts the texture at alpha 0 and joins the shared fade-in list; the timer starts after
		// 0.1 seconds unless it is already running.
		Color newColor = rawImage.color;
		newColor.a = 0;
		rawImage.color = newColor;

		_fadeInCharaList.Add (_charaTextures [(int)direct].GetComponent<RawImage> ());
		
		float time = 0.1f;
		if (!IsInvoking("FadeInChara")) {
			InvokeRepeating ("FadeInChara", 0.1f, time);
		}
	}
	
	/// <summary>
	/// キャラクターをフェードインさせる	
	/// </summary>
	protected void FadeInChara()
	{
		bool fadeFinish = true;

		foreach (RawImage target in _fadeInCharaList)
		{

			Color newColor = target.color;
			// Adds 0.2 per 0.1 second tick to every listed texture, about five ticks to full; the
			// list is cleared once all reach 1.
			newColor.a += 0.2f;
			target.color = newColor;

			if (newColor.a < 1) {
				fadeFinish = false;
			}
		}

		if (fadeFinish)
		{
			CancelInvoke ("FadeInChara");
			_fadeInCharaList.Clear();
		}
	}

	/// <summary>
	/// キャラクターを一気にフェードイン、フェードアウトさせる
	/// </summary>
	protected void SkipFadeChara() {

		// Cancels running fades and sets every listed texture to its end alpha.
		if (IsInvoking("FadeInChara"))
		{
			CancelInvoke ("FadeInChara");
		
			foreach (RawImage target in _fadeInCharaList)
			{
				Color newColor = target.color;
				newColor.a = 1;
				target.color = newColor;
			}

			_fadeInCharaList.Clear();
		}

		if (IsInvoking("FadeOutChara"))
		{
			CancelInvoke ("FadeOutChara");
			
			foreach (RawImage target in _fadeOutCharaList)
			{
				Color newColor = target.color;
				newColor.a = 0;
				target.color = newColor;
			}
			
			_fadeOutCharaList.Clear();
		}
	}

	protected void RemoveFadeChara(GameObject removeTarget) {
		RawImage removeImage = removeTarget.GetComponent<RawImage> ();

		if (IsInvoking("FadeInChara"))
		{
			if (_fadeInCharaList.Contains(removeImage)) {
				Color newColor = removeImage.color;
				newColor.a = 1;
				removeImage.color = newColor;
			}
					
			bool fadeFinish = true;
			foreach (RawImage target in _fadeInCharaList)
			{
				if (target.color.a < 1) {
					fadeFinish = false;
				}
			}

			if (fadeFinish) {
				CancelInvoke ("FadeInChara");
				_fadeInCharaList.Clear();
			}
		}

		if (IsInvoking("FadeOutChara"))
		{
			if (_fadeOutCharaList.Contains(removeImage)) {
				Color newColor = removeImage.color;
				newColor.a = 0;
				removeImage.color = newColor;
			}

			bool fadeFinish = true;
			foreach (RawImage target in _fadeOutCharaList) {
				if (target.color.a > 0) {
					fadeFinish = false;
				}
			}

			if (fadeFinish) {
				CancelInvoke ("FadeOutChara");
				_fadeOutCharaList.Clear();
			}
		}
	}

	/// <summary>
	/// キャラクターのフェードアウトを開始する
	/// </summary>
	protected void StartFadeOutChara(Defs.AdvCharaDir direct) {

		RawImage rawImage = _charaTextures [(int)direct].GetComponent<RawImage> ();
		
		Color newColor = rawImage.color;
		// Starts at alpha 1 and joins the fade-out list; that timer starts without a delay.
		newColor.a = 1;
		rawImage.color = newColor;
		
		_fadeOutCharaList.Add (rawImage);
		
		float time = 0.1f;
		if (!IsInvoking("FadeOutChara")) {
			InvokeRepeating ("FadeOutChara", 0f, time);
		}
	}

	/// <summary>
	/// キャラクターをフェードアウトさせる
	/// </summary>
	protected void FadeOutChara() {
		bool fadeFinish = true;
		
		foreach (RawImage target in _fadeOutCharaList) {
			
			Color newColor = target.color;
			// Removes 0.2 per tick until every listed texture is at or below 0.
			newColor.a -= 0.2f;
			target.color = newColor;
			
			if (newColor.a > 0) {
				fadeFinish = false;
			}
		}
		
		if (fadeFinish) {
			CancelInvoke ("FadeOutChara");
			_fadeOutCharaList.Clear();
		}
	}

    /// <summary>
    /// キャラクター振動させる
    /// </summary>
    protected void ShakeChara(Defs.AdvCharaDir direct,string effect) {
        // X軸、Y軸方向の振れ幅
		float shakeRange = 8f;
        // Shakes the direction's texture 8 units for s_effect_sec seconds, looping when the value
        // is 0 or less; the column must parse as a float.
        float time = float.Parse(DramaSystem.ScriptOrders[_sceneCount].s_effect_sec, CultureInfo.InvariantCulture);

		var loopType = "none";
        if(time <= 0f) {
            loopType = "loop";
        }

        iTween.ShakePosition (_charaTextures [(int)direct], iTween.Hash ("x", shakeRange, "y", shakeRange, "loopType", loopType, "time",time));
    }

	/// <summary>
	/// キャラクターの移動を止める
	/// </summary>
	protected void StopCharaMoveTween() {

		// Ends any move: textures flagged as moved out go to x 1600, the others to x 0.
		iTween.Stop(_charaTextures[0]);
		if (chara_out_flag [0]) {
			_charaTextures [0].transform.localPosition = new Vector3 (1600.0f, 0);
		} else {
			_charaTextures [0].transform.localPosition = new Vector3 (0, 0);
		}
		
		iTween.Stop(_charaTextures[1]);
		if (chara_out_flag [1]) {
			_charaTextures [1].transform.localPosition = new Vector3 (1600.0f, 0);
		} else {
			_charaTextures [1].transform.localPosition = new Vector3 (0, 0);
		}
		
		iTween.Stop(_charaTextures[2]);
		if (chara_out_flag [2]) {
			_charaTextures [2].transform.localPosition = new Vector3 (1600.0f, 0);
		} else {
			_charaTextures [2].transform.localPosition = new Vector3 (0, 0);
		}
	}

	/// <summary>
	/// キャラのアニメーションの変更を行う
	/// </summary>
	protected void ChangeAnim()
    {
		PlayAnim ();
    }

	/// <summary>
	/// シーンで指定されたキャラのアニメーションを再生する
	/// </summary>
	public virtual void PlayAnim()
	{
        // Animatorがセットされている かつ Animation文字が登録されていた場合は実行
        if (_animator_list[0] != null && DramaSystem.ScriptOrders[_sceneCount].s_left_anim.Length > 0) {
			// Each non-empty column names an Animator state, entered with no blend time.
			_animator_list[0].CrossFade(DramaSystem.ScriptOrders[_sceneCount].s_left_anim, 0);
        }
        if (_animator_list[1] != null && DramaSystem.ScriptOrders[_sceneCount].s_center_anim.Length > 0) {
			_animator_list[1].CrossFade(DramaSystem.ScriptOrders[_sceneCount].s_center_anim, 0);
        }
        if (_animator_list[2] != null && DramaSystem.ScriptOrders[_sceneCount].s_right_anim.Length > 0) {
			_animator_list[2].CrossFade(DramaSystem.ScriptOrders[_sceneCount].s_right_anim, 0);
        }
    }

	/// <summary>
	/// 指定した方向のキャラのアニメーションを再生する
	/// </summary>
	public virtual void PlayAnim(Defs.AdvCharaDir direct, string anim_state_name)
	{
        if (_animator_list[(int)direct] != null && anim_state_name.Length > 0) {
			_animator_list[(int)direct].CrossFade(anim_state_name, 0);
        }
    }

    /// <summary>
    /// 口パクを停止する
	/// </summary>
    protected void StopLipShape() {
		// 口パク停止
		string FaceMethodName = string.Empty;

		// Stops talking on the first direction, in order left, center, right, whose face column is
		// set, cancelling that face method by name; then each direction whose last face tag
		// contains Talk is told to stop as well.
		Defs.AdvCharaDir direct = Defs.AdvCharaDir.LEFT;
		if (DramaSystem.ScriptOrders[_sceneCount].s_left_face.Length > 0) {
			direct = Defs.AdvCharaDir.LEFT;
			FaceMethodName = DramaSystem.ScriptOrders[_sceneCount].s_left_face;
		}
		else if (DramaSystem.ScriptOrders[_sceneCount].s_center_face.Length > 0) {
			direct = Defs.AdvCharaDir.CENTER;
			FaceMethodName = DramaSystem.ScriptOrders[_sceneCount].s_center_face;
		}
		else if (DramaSystem.ScriptOrders[_sceneCount].s_right_face.Length > 0) {
			direct = Defs.AdvCharaDir.RIGHT;
			FaceMethodName = DramaSystem.ScriptOrders[_sceneCount].s_right_face;
		}

        if (FaceMethodName.Length > 0) {
            var id = Convert.ToInt32(direct);

            if (_faceAnimation_list[id] != null) {
                _faceAnimation_list[id].CancelInvoke(FaceMethodName);
                _faceAnimation_list[id].StopTalk(true);
            }
        }

        if (_animator_list[0] != null && _face_type_list [0].Length > 0 && _face_type_list [0].IndexOf ("Talk") != -1) {
			_faceAnimation_list[0].StopTalk(false);
        }
        if (_animator_list[1] != null && _face_type_list [1].Length > 0 && _face_type_list [1].IndexOf ("Talk") != -1) {
			_faceAnimation_list[1].StopTalk(false);
        }
        if (_animator_list[2] != null && _face_type_list [2].Length > 0 && _face_type_list [2].IndexOf ("Talk") != -1) {
			_faceAnimation_list[2].StopTalk(false);
        }
    } 

    /// <summary>
    /// キャラごとの顔変更を行う
    /// </summary>
    protected void ChangeFace()
    {
		// キャラ「left」
		PlayFace (Defs.AdvCharaDir.LEFT, DramaSystem.ScriptOrders [_sceneCount].s_left_face);
		// キャラ「center」
		PlayFace (Defs.AdvCharaDir.CENTER, DramaSystem.ScriptOrders [_sceneCount].s_center_face);
		// キャラ「right」
		PlayFace (Defs.AdvCharaDir.RIGHT, DramaSystem.ScriptOrders [_sceneCount].s_right_face);
    }

    /// <summary>
    /// 全員の顔を元に戻す
    /// </summary>
    protected void ResetAllCharaFace() {
		PlayFace (Defs.AdvCharaDir.LEFT, "ResetFace");
		PlayFace (Defs.AdvCharaDir.CENTER, "ResetFace");
		PlayFace (Defs.AdvCharaDir.RIGHT, "ResetFace");
    }

    /// <summary>
    /// 顔の描写の更新を行う
    /// </summary>
    protected void PlayFace(Defs.AdvCharaDir direct, string face_method_name) {
		// キャラがいない場合、名前が空の場合は処理しない
		if (_faceAnimation_list [Convert.ToInt32(direct)] == null || face_method_name.Length <= 0) {
			return;
		}

		// Face columns and tags name a method on the direction's AnimBase, called through Invoke
		// with no delay; no model or an empty name does nothing.
		_faceAnimation_list[Convert.ToInt32(direct)].Invoke(face_method_name, 0);
    }


}
