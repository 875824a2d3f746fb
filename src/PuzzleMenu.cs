/*
 * Runs the part assembly screen: it loads the selected doll's board and parts list, lets the
 * player drag parts onto a 7x7 board, checks each drop, and writes the result back to the doll.
 * Start disables Update and chains InitialData into puzzleMenuInit, which rebuilds the placed
 * parts once through updateLoadCheck and then re-enables Update. The part being moved sits under
 * folder_temp and placed parts under folder_comp, while MotherBoardInfo2 holds the per-cell board
 * values that checkFixArea and the auto-layout read. checkFixArea fills wkList with the 5x5 board
 * window under a part, which setFixArea and checkIsBonusList then read, so they must follow it for
 * the same part. saveCompleteParts rebuilds the doll's PartsOnBoard from folder_comp, and the
 * leave buttons offer to save before changing scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class PuzzleMenu : UIBase 
{
    /// <summary>
    /// Joined with ParamResourceName to give the asset path "ingame/param/ingame_param" loaded in
    /// Awake.
    /// </summary>
    private static readonly string ParamDataFolder = "ingame/param/";
    private const string ParamResourceName = "ingame_param";

	public PartsConnectEffect _PartsConnectEffect;
	[SerializeField, Tooltip("作業中のパーツをここに格納(基本１パーツしか存在しない)")]
	public GameObject folder_temp;
	[SerializeField, Tooltip("作業済み(基盤に配置済み)のパーツをここに格納(マザボ上に配置出来る分だけおける)")]
	public GameObject folder_comp;
	[SerializeField, Tooltip("エリアボーナスをパーツの上に表示する用")]
	public GameObject folder_areaBonus;
	[SerializeField, Tooltip("パーツエフェクトとかの作業用")]
	public GameObject folder_effwork;
	[SerializeField]
	public GameObject folder_backstage;

	[SerializeField]
	private GameObject panel_maskImage;

	[SerializeField]
	public GameObject SetIconEffectObject;
	[SerializeField]
	public GameObject TextPartsInfo;
	[SerializeField]
	public GameObject MotherBoard_Panel0;
	[SerializeField]
	protected RectTransform MotherBoard;
	[SerializeField]
	public pzItemListScrollController ItemListScrollController;

    [SerializeField, Tooltip("並び替えボタン")]
    private RectTransform _Button_Sort_Test;
    [SerializeField, Tooltip("おまけせボタン")]
	private RectTransform _Button_Auto_Test;
	[SerializeField, Tooltip("パーツリストスクロールバー")]
	private ScrollRect _ScrollMask;
	[SerializeField, Tooltip("パーツ単体")]
	private RectTransform _pzN2_Solo;
	[SerializeField, Tooltip("パーツソート")]
	public PuzzleSortControl _PuzzleSortControl;
	[SerializeField, Tooltip("スクロールクラス")]
	private InfiniteScroll _InfiniteScroll;
	[SerializeField, Tooltip("パーツ組み立て中心")]
	private RectTransform _Panel0;
	[SerializeField, Tooltip("パーツリストスクロールムーブクラス")]
	private pzPlateScrollMove _pzPlateScrollMove;

	[SerializeField, Tooltip("エフェクトを文字列で描画して演出")]
	private SkillEffecter _SkillEffecter;

	[SerializeField, Tooltip("コンボ数をボタン上に表示して管理")]
	private pzButtonComboList _pzButtonComboList;

	[SerializeField, Tooltip("パーツアイコンリスト")]
	private RectTransform _InfinitScroll_MultiIcons;
	[SerializeField, Tooltip("パーツリスト")]
	private RectTransform _InfinitItemPartsList;
	[SerializeField, Tooltip("パーツスクロール")]
	private RectTransform _ScrollContent;
	[SerializeField, Tooltip("マスク用のボタン")]
	private RectTransform _Button_Mask;
	[SerializeField, Tooltip("パーツリストのスクロールバーの表示")]
	private RectTransform _ScrollbarVertical;
	[SerializeField, Tooltip("パーツリスト表示")]
	private ScrollRect _ScrollRect;
	[SerializeField, Tooltip("サーバからもらったボード情報の取り扱い 相互リンク")]
	private pzBoardInfo _pzBoardInfo;

	[SerializeField, Tooltip("他の画面とリソースを共有するパーツリストなどを持つクラス")]
	private PartsDataLists _PartsDataLists;
	[SerializeField, Tooltip("パズルで発生した、文字列表示クラス")]
	private PuzzleDollMessageControl _PuzzleDollMessageControl;

	[SerializeField, Tooltip("ドールのパラメータ　右の")]
	private DollParam _DollParam;
	[SerializeField, Tooltip("組立て画面のパラメータ増減を見るため最初の値をここで管理と計算など")]
	private PuzzleParamControl _PuzzleParamControl;
	[SerializeField, Tooltip("ﾊﾟｰﾂ組み立てのチェック用")]
	private PartsAssembly _PartsAssembly;

	[SerializeField]
	private Image _KaiIcon;

	private GameObject lastOne;
	private GameObject nowSelect;
	/// <summary>
	/// Cell pitch of the board, read from MotherBoardInfo2 in puzzleMenuInit. checkFixArea divides
	/// positions by it, so it must be set before any drop is checked.
	/// </summary>
	private float partsSize = 0;

	private bool isInitialized = false;

	/// <summary>
	/// Idle ticks left before the doll calls out. Update resets it to def_countdown_time on any
	/// mouse press.
	/// </summary>
	private int countdown_time;

	private readonly int def_countdown_time = 30;

	/// <summary>
	/// Start registers these clip IDs with the voice cache under a key made from the first six
	/// characters of the doll's prefab name.
	/// </summary>
	private readonly string[] voiceList = new[]{
				"008",
				"009",
				"010",
				"011",
				"012",
				"013",
				"014",
				"015",
				"016",
				"017",
				"018",
				"019",
				"020",
				"021",
			};

	/// <summary>
	/// Delay between the leave voice and the save or scene change.
	/// </summary>
	readonly float BackMenuWaitSeconds = 0.3f;

	/// <summary>
	/// Order in which setupAutoLayout tries part types. It stays empty for an undefined auto type.
	/// </summary>
	List<int> listAuto_typeID = new List<int>();
	/// <summary>
	/// Indexed by shape_id 0..4. True means a part of that shape is already placed for the type
	/// being auto-filled, which removes that shape from the candidates; shapes 2 and 3 are always
	/// set together.
	/// </summary>
	bool[] bSetSML = new bool[5];
	/// <summary>
	/// The 25 board cells under a part's 5x5 grid, in the same row-major order as
	/// PartsStatusInfo.layout. checkFixArea and AutoChk_Get_wkList fill it; setFixArea,
	/// AutoChk_MB2Parts and checkIsBonusList read it.
	/// </summary>
	List<mbParam> wkList = new List<mbParam>();

	/// <summary>
	/// Duration of the scale and alpha tweens in setEndDraggedPartsEffect.
	/// </summary>
	readonly float m_effectTime = 0.25f;

	/// <summary>
	/// When true, checkFixArea and setFixArea log coordinates and grids.
	/// </summary>
	[HideInInspector]
	public bool isDB = false;

	/// <summary>
	/// Snapshot of the doll's board entries taken by backupOnBoardInfo after loading.
	/// </summary>
	List<partsOnBoardInfo> bkBoardInfo = new List<partsOnBoardInfo>();

    private List<GameObject> gmComboList = new List<GameObject>();

    /// <summary>
    /// These four lists run in parallel with one entry per bonus area of the doll: the area itself,
    /// whether its bonus is on, the part id that earned it, and its marker object.
    /// </summary>
    private List<bonusAreaOnBoardInfo> areaBonusList = new List<bonusAreaOnBoardInfo>();
    private List<bool> isBonusList = new List<bool>();
    private List<int> BonusPartsID = new List<int>();
    private List<GameObject> isBonusObjects = new List<GameObject>();

	/// <summary>
	/// Local x rotation of the board panel, recorded at init.
	/// </summary>
	private float MBxRot = 0;

    private int[] cmDual_reach_shape = new int[8];
    private int[] cmTriple_reach_shape = new int[8];

	/// <summary>
	/// OK_AREA and CORRECT are aliases of setOK, so all three compare equal.
	/// </summary>
	public enum AreaState
	{
		setOK,
		setNG,
		setDust,
		OK_AREA = setOK,
		CORRECT = setOK
	};

	/// <summary>
	/// Initialize until puzzleMenuInit finishes, Puzzle while editing, and Save once a
	/// save-and-leave path starts.
	/// </summary>
	public enum PuzzleState
	{
		Initialize,
		Puzzle,
		Save
	};

	bool isLoad = false;
	/// <summary>
	/// The delete buttons set isMBTextUpdate and store the child count of folder_comp in
	/// numChildComplete. Update refreshes the board text once that count differs.
	/// </summary>
	bool isMBTextUpdate = false;
    int numChildComplete = 0;

	bool isKariOki;
	bool m_isPinch = false;
	PuzzleState _PuzzleState = PuzzleState.Initialize;
	MotherBoardInfo2 minfo;
	/// <summary>
	/// Next serial number given to a board entry. It keeps counting across saves while the screen
	/// is open.
	/// </summary>
	int partsSerialNo = 1;
	int xScrListNum;
	int yScrListNum;
	float scrollBarDispListNum;

    /// <summary>
    /// Null until the asset load started in Awake completes; while it is null, checkSetPartsOnBoard
    /// skips the bit part limit.
    /// </summary>
    SO_IngameParam ingameParam = null;
	bool isFannelPartsError = false;
	int m_sortID;
    #region Unity MonoBehaviour Functions

    protected override void Awake ()
	{
        // Header setup runs only when the UI manager exists.
        if (UIManager.Instance != null)
        {
            UIManager.Instance.commonHeader.SetBackScene("DollList");
            UIManager.Instance.commonHeader.SetSceneTitle("組み立て");
            UIManager.Instance.commonHeader.SetActiveBackButton(false);
            UIManager.Instance.commonHeader.SetActiveHomeButton(false);
        }
		_Button_Sort_Test.gameObject.SetActive (true);
		bool bactive = false;
		if (GlobalUtility.isOmakase()) {
			bactive = true;
		}
		_Button_Auto_Test.gameObject.SetActive (bactive);

		// In drag challenge mode the list does not scroll vertically, and the solo part icon takes
		// long taps and events instead; otherwise the reverse.
		if(GlobalUtility.isDragChallenge()){
			_ScrollMask.vertical = false;
			if(_pzN2_Solo){
				_pzN2_Solo.GetComponent<pzLongTapAxisControl>().enabled = true;
				_pzN2_Solo.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = true;

			}
		}else{
			_ScrollMask.vertical = true;
			if(_pzN2_Solo){
				_pzN2_Solo.GetComponent<pzLongTapAxisControl>().enabled = false;
				_pzN2_Solo.GetComponent<UnityEngine.EventSystems.EventTrigger>().enabled = false;

			}
		}
        // Loads the in-game parameters asynchronously. The callback works on an instantiated copy
        // of the loaded object and prepares its action parameters.
        StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject(ParamDataFolder + ParamResourceName, ParamResourceName, (sobj) =>
        {
            ingameParam = Instantiate(sobj as SO_IngameParam);

            if (ingameParam.ActionParam != null)
            {
                ingameParam.ActionParam.Prepare();
            }
        }, true));
	}

	protected override void Start ()
	{
		GlobalGameData.ConvertDollData ();

		// Substring(0, 6) needs a prefab name of at least six characters; a shorter name makes it
		// throw.
		string dollPrefabName = GlobalGameData.getNowSelectDoll ().s_prefabName;
		string tmpikey2 = dollPrefabName.Substring (0, 6);
		DollVoiceCtrl.Instance.AddVoiceCacheKey (tmpikey2, voiceList);

		// Update stays off until puzzleMenuInit re-enables it, so the per-frame checks do not run
		// on a half-loaded screen.
		enabled = false;
		ModelManager.SetCoroutine(InitialData());
	}

	/// <summary>
	/// Loads what the screen needs in order: face icons, the server board, the parts list, the
	/// shared list data and the voices. It then greets the player and runs puzzleMenuInit.
	/// </summary>
	private IEnumerator InitialData()
	{
		yield return StartCoroutine(readDollFaceList( () => { dollFaceAttach(); } ));
		yield return StartCoroutine (_pzBoardInfo.getBoardInfo ());
		bool bfinish = false;
        yield return ModelManager.SetCoroutine(APIManager.Instance.GetPartsList((res) => { bfinish = true; }));
		if (!bfinish) {
			yield return null;
		}
		yield return StartCoroutine (_PartsDataLists.InitPartsDataLists ());

		yield return StartCoroutine(DollVoiceCtrl.Instance.AddVoiceCache());
		if (DollVoiceCtrl.Instance.isInitialized()) {
			yield return null;
		}

		_PuzzleDollMessageControl.setAlertComboMessage("おねがいします、マスター", 2.0f);
		DollVoiceCtrl.Instance.DoVoice("008");

		puzzleMenuInit();
	}

	protected override void Update ()
	{
		// Refreshes the board text only after a delete has changed the number of placed parts.
		if (isMBTextUpdate) {
			int nchk = folder_comp.transform.childCount;
			if (numChildComplete != nchk) {
				checkMoterBoardTextInfo ();
				numChildComplete = folder_comp.transform.childCount;
				isMBTextUpdate = false;
			}
		}

		// Any press restarts the idle countdown.
		if (Input.GetMouseButtonDown (0)) {
			countdown_time = def_countdown_time;
		}
	

		// The scroll flags clear when the button is released, so a drag that began as a scroll
		// stops counting as one.
		if (Input.GetButton ("Fire1") == false) {
			if (IsYScroll) {
				this.IsYScroll = false;
			}
		}
		if (Input.GetButtonUp ("Fire1")) {
			if (IsYScroll) {
				this.IsYScroll = false;
			}
			if (IsXScroll) {
				this.IsXScroll = false;
			}
		}
	}

	private IEnumerator readDollFaceList( Action callback ) {

		int nDollID = GlobalGameData.getNowSelectDoll ().i_dollTypeID;
		Debug.Log ("nDollID:" + nDollID + " prefabName:" + GlobalGameData.getNowSelectDoll ().s_prefabName);

		// Queues the doll's prefab name for face loading and waits for it; the callback then
		// attaches the face.
		faceIconManager.addReadList( GlobalGameData.getNowSelectDoll().s_prefabName);
		yield return faceIconManager.Instance.FaceLoad();

		callback();

		yield break;
	}

	private void dollFaceAttach() {
		Sprite spr = faceIconManager.getFaceIcon(GlobalGameData.getNowSelectDoll().s_prefabName);
		_PuzzleDollMessageControl.attachDollImage (spr);

		if (_KaiIcon != null) {
			MasterDataModel.MstDoll doll = ModelManager.MasterDataModel.GetDoll(GlobalGameData.getNowSelectDoll().i_dollTypeID);
			if (doll != null) {
				// The expansion icon shows only when the master doll row has expansion_flag 1; a
				// missing row leaves it as it was.
				if (doll.expansion_flag == 1) {
					_KaiIcon.gameObject.SetActive (true);

				} else {
					_KaiIcon.gameObject.SetActive (false);
				}
			}
		}
	}

	private void puzzleMenuInit()
	{
        GlobalGameData.ConverPartsParam();
        _PuzzleSortControl.initSortList();
        // Resets the doll's combo list to 25 false entries.
        GlobalGameData.getNowSelectDoll().ComboList.Clear();
		for (int i = 0; i < 25; i++) {
			GlobalGameData.getNowSelectDoll().ComboList.Add (false);
		}
	
		partsSerialNo = 1;
		xScrListNum = 2; //sceneに依存しないように　組み立て画面では表示するパーツ列数は２　可変にしたければ変数に変更
		yScrListNum = _InfiniteScroll.m_instantateItemCount; //組み立て画面、アイコン表示数（3ｘ7ｘひとつのアイコンにはパーツ２つの場合＝42）

		MBxRot = _Panel0.localEulerAngles.x;
		isKariOki = false;
		isLoad = false;
        isInitialized = true;
		Initialized = true;

		GlobalGameData.i_PuzzleSelectPage = -1;
		GlobalGameData.setPzNowSelectDoll (GlobalGameData.getNowSelectDoll().i_id);

        // サーバからボード情報の取り扱い
		if (_pzBoardInfo.GetBoard () != null) {
			// When the server returned a board, its parts replace the doll's saved entries with
			// serial numbers 1, 2, 3 and so on, and partsSerialNo continues from there. The
			// MBLayout copy runs over the doll's own length, so the server layout must be at least
			// that long.
			SO_DollBoardParams dollboardParams = GlobalGameData.getNowSelectDoll ();
			dollboardParams.PartsOnBoard.Clear ();
			for (int i = 0; i < _pzBoardInfo.GetBoard().partsList.Length; i++) {
				_pzBoardInfo.GetBoard().partsList[i].i_SerialNo = partsSerialNo++;
				dollboardParams.PartsOnBoard.Add (_pzBoardInfo.GetBoard().partsList[i]);
			}
			for (int i = 0; i < dollboardParams.MBLayout.Count; i++) {
				dollboardParams.MBLayout [i] = _pzBoardInfo.GetBoard().MBLayout [i];
			}
		}

		// The bonus lists must exist before updateLoadCheck, whose status update calls
		// checkBonusArea.
		initBonusArea ();

		// MB盤
		MotherBoardInfo2 tempMinfo = MotherBoard.gameObject.GetComponent<MotherBoardInfo2> ();
		tempMinfo.setInitialMotherBoard ();
		// partsSize must be set before updateLoadCheck places parts, because setCreatePartsCtrl
		// runs checkFixArea.
		partsSize = tempMinfo.getPartsSize ();

		SceneChangeManager.Instance.EndNowLoading(SceneChangeManager.LoadingType.Default, default(Color), 0.5f);

		updateLoadCheck ();
		_PuzzleState = PuzzleState.Puzzle;



		_pzPlateScrollMove.setMoveAction (null);


		countdown_time = def_countdown_time;
		// The first tick comes after 3 s, then one per second. With a count of 30 the first idle
		// call lands about 32 s after start (the 30th tick), then every 30 s while nobody clicks.
		InvokeRepeating ("voiceCountDown", 3.0f, 1.0f);
		enabled = true; //update再開
	}

	void voiceCountDown() {
		// Decrements before comparing, so a count of 1 fires on the next tick.
		if (--countdown_time <= 0) {
			_PuzzleDollMessageControl.setAlertComboMessage ("マスター？", 1.0f); 
			DollVoiceCtrl.Instance.DoVoice ("011");
			countdown_time = def_countdown_time;
		}
	}

	public bool isInitial() {
		return 	isInitialized;
	}

	private void updateLoadCheck() {
		// Runs once per screen. Placed parts are rebuilt first and the doll's starting parameters
		// are captured from them. isLoad is then set, so later checks may show alerts and update
		// parameters. The doll's entries are rebuilt from the real objects, and the snapshot used
		// for change detection is taken last.
		if (isLoad == false) {
			// ロードされたパーツ群をSORT用ノードからロードしてボード上に配置する
			loadCompleteParts ();

			_PuzzleParamControl.setInitialDollParam (folder_comp);

			dispScrollViewStatus ();

			reset_PartsColorStatus ();

			// パーツの状態をチェック
			update_puzzleStatus ();

			isLoad = true;

			saveCompleteParts (false);

			checkMoterBoardTextInfo ();

			updateIconListStatus ();

			backupOnBoardInfo ();

			SetFixedTabChange ();
		}
	}

	public Coroutine DoActionAfterSeconds(float _time, Action _action)
	{
		return StartCoroutine(DoActionAfterSecondsCR(_time, _action));
	}
	/// <summary>
	/// Runs the action after the wait, skipping it when null. Like any coroutine on this object, it
	/// stops if the object is destroyed first.
	/// </summary>
	private IEnumerator DoActionAfterSecondsCR(float _time, Action _action)
	{
		yield return new WaitForSeconds(_time);
		if (_action != null)
		{
			_action();
		}
	}

	public PartsAssembly GetPartsAssembly()
	{
		return _PartsAssembly;
	}

	public void pushHomeButton()
	{
		// When the board may have changed, a dialog offers save, discard or cancel. Save and
		// discard both mask the screen, play a voice and wait BackMenuWaitSeconds before acting.
		if (isChangeOnBoardInfo()) {
			GeneralDialog infoDialog = _PartsDataLists.m_Dialog.GetComponent<GeneralDialog> ();
            UnityEngine.Events.UnityAction yesCheckAction = delegate {

                // Random.Range with int bounds excludes the maximum, so rand is 0 or 1 and each
                // leave voice plays about half the time.
                int rand = UnityEngine.Random.Range(0, 2);
                string voiceid = rand == 0 ? "014" : "015";
                panel_maskImage.SetActive(true);
                DollVoiceCtrl.Instance.DoVoice(voiceid);
                DoActionAfterSeconds(BackMenuWaitSeconds, HomeAction_yesCheckStart);
				infoDialog.Close ();
			};


            UnityEngine.Events.UnityAction noCheckAction = delegate {
                panel_maskImage.SetActive(true);
                DollVoiceCtrl.Instance.DoVoice("012");
                DoActionAfterSeconds(BackMenuWaitSeconds, HomeAction_noCheckStart);
                GlobalGameData.reInitUserDataModelParts();
                infoDialog.Close();
            };

            UnityEngine.Events.UnityAction cancelAction = delegate {
				infoDialog.Close ();
			};

			infoDialog.ShowYesNoButton();
			infoDialog.Set ("パーツ組み立て", "組み立てを保存します。\n現在の状態を保存します。よろしいですか？", "はい", "いいえ", yesCheckAction, noCheckAction, cancelAction);
			infoDialog.Open(false);
		} else {
			// With no dialog, it plays the leave voice and returns to the doll list after the
			// delay.
			DollVoiceCtrl.Instance.DoVoice ("012");
			DoActionAfterSeconds(BackMenuWaitSeconds, (pushBackButton_NoAction));
		}

	}

    void HomeAction_yesCheckStart()
    {
        // doVoiceCheck runs the leave action first, then refreshes the doll and parts lists from
        // the server.
        StartCoroutine(doVoiceCheck(pushHomeButton_YesAction));
    }

    void HomeAction_noCheckStart()
    {
        StartCoroutine(doVoiceCheck(pushHomeButton_NoAction));
    }

    public void pushHomeButton_YesAction()
    {
        // Writes the board to the doll and the server, stores the local game data, then changes
        // scene.
        saveCompleteParts(true);

        GameDataManager.Save(GlobalGameData.gData);
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false, false);
    }

    public void pushHomeButton_NoAction()
    {
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false, false);
    }



    /// <summary>
    /// When bNoAction is false, choosing "no" only closes the dialog and the player stays on the
    /// screen.
    /// </summary>
    public void pushBackButton(bool bNoAction)
	{
		if (isChangeOnBoardInfo()) {
			GeneralDialog infoDialog = _PartsDataLists.m_Dialog.GetComponent<GeneralDialog> ();
            UnityEngine.Events.UnityAction yesCheckAction = delegate {

                panel_maskImage.SetActive(true);
                int rand = UnityEngine.Random.Range(0, 2);

                string voiceid = rand == 0 ? "014" : "015";
                DollVoiceCtrl.Instance.DoVoice(voiceid);
                DoActionAfterSeconds(BackMenuWaitSeconds, BackAction_yesCheckStart);
                infoDialog.Close();
			};

            UnityEngine.Events.UnityAction noCheckAction = delegate {

                if (bNoAction)
                {
                    panel_maskImage.SetActive(true);
                    DollVoiceCtrl.Instance.DoVoice("012");
                    GlobalGameData.reInitUserDataModelParts();
                    DoActionAfterSeconds(BackMenuWaitSeconds, BackAction_noCheckStart);
                }
                infoDialog.Close();
			};

            UnityEngine.Events.UnityAction cancelAction = delegate {
				infoDialog.Close ();
			};

			infoDialog.ShowYesNoButton();
			infoDialog.Set ("パーツ組み立て", "組み立てを保存します。\n現在の状態を保存します。よろしいですか？", "はい", "いいえ", yesCheckAction, noCheckAction, cancelAction);
			infoDialog.Open(false);
		} else {
			DollVoiceCtrl.Instance.DoVoice("012");
			DoActionAfterSeconds(BackMenuWaitSeconds, (pushBackButton_NoAction));
		}



	}

    void BackAction_yesCheckStart()
    {
        StartCoroutine(doVoiceCheck(pushBackButton_YesAction));
    }

    void BackAction_noCheckStart()
    {
        StartCoroutine(doVoiceCheck(pushBackButton_NoAction));
    }

    /// <summary>
    /// Same flow as pushBackButton, with the town map as the save target.
    /// </summary>
    public void pushTownButton(bool bNoAction)
	{
		if (isChangeOnBoardInfo()) {
			GeneralDialog infoDialog = _PartsDataLists.m_Dialog.GetComponent<GeneralDialog> ();
            UnityEngine.Events.UnityAction yesCheckAction = delegate {

                panel_maskImage.SetActive(true);
                int rand = UnityEngine.Random.Range(0, 2);

                string voiceid = rand == 0 ? "014" : "015";
                DollVoiceCtrl.Instance.DoVoice(voiceid);
                DoActionAfterSeconds(BackMenuWaitSeconds, TownAction_yesCheckStart);
                infoDialog.Close();
			};

            UnityEngine.Events.UnityAction noCheckAction = delegate {

                if (bNoAction)
                {
                    panel_maskImage.SetActive(true);
                    DollVoiceCtrl.Instance.DoVoice("012");
                    GlobalGameData.reInitUserDataModelParts();
                    DoActionAfterSeconds(BackMenuWaitSeconds, TownAction_noCheckStart);
                }
                infoDialog.Close();
			};

            UnityEngine.Events.UnityAction cancelAction = delegate {
				infoDialog.Close ();
			};

			infoDialog.ShowYesNoButton();
			infoDialog.Set ("パーツ組み立て", "組み立てを保存します。\n現在の状態を保存します。よろしいですか？", "はい", "いいえ", yesCheckAction, noCheckAction, cancelAction);
			infoDialog.Open(false);
		} else {
			DollVoiceCtrl.Instance.DoVoice("012");
			DoActionAfterSeconds(BackMenuWaitSeconds, (pushBackButton_NoAction));
		}



	}

    void TownAction_yesCheckStart()
    {
        StartCoroutine(doVoiceCheck(pushTownButton_YesAction));
    }

    public void pushTownButton_YesAction()
	{
		saveCompleteParts (true);
		GameDataManager.Save (GlobalGameData.gData);
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image, false, false);
	}

    void TownAction_noCheckStart()
    {
        StartCoroutine(doVoiceCheck(pushTownButton_NoAction));
    }

    public void pushTownButton_NoAction()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("town_map", SceneChangeManager.LoadingType.Image, false, false);
	}


    /// <summary>
    /// The callback runs at once, before the two list refreshes are started and awaited.
    /// </summary>
    public IEnumerator doVoiceCheck(Action callback)
    {
        if (callback != null)
        {
            callback();
        }
        yield return ModelManager.SetCoroutine(APIManager.Instance.GetDollList((x) => { return; }));
        yield return ModelManager.SetCoroutine(APIManager.Instance.GetPartsList((res) => { return; }));
        yield break;
    }

    public void pushBackButton_YesAction()
	{
		// The state switches to Save before the board is written.
		_PuzzleState = PuzzleState.Save;

		saveCompleteParts (true);
		GameDataManager.Save (GlobalGameData.gData);
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image, false, false);
	}

	public void pushBackButton_NoAction()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image, false, false);
	}

	/// <summary>
	/// Saves at once, including the server save through saveCompleteParts' default, then confirms
	/// with an OK dialog.
	/// </summary>
	public void pushFinishButton()
	{
		// 保存
		saveCompleteParts ();
		GameDataManager.Save (GlobalGameData.gData);

		GeneralDialog infoDialog = _PartsDataLists.m_Dialog.GetComponent<GeneralDialog> ();

        UnityEngine.Events.UnityAction okCheckAction = delegate {
            infoDialog.Close();
        };

        UnityEngine.Events.UnityAction cancelAction = delegate {
			infoDialog.Close ();
		};

		infoDialog.ShowOkButton();
		infoDialog.Set ("パーツ組み立て", "セーブしました", TextAnchor.MiddleCenter, string.Empty, string.Empty, okCheckAction, cancelAction);
		infoDialog.Open(false);

	}

	public void pushAllOutButton()
	{
		GeneralDialog infoDialog = _PartsDataLists.m_Dialog.GetComponent<GeneralDialog> ();

        UnityEngine.Events.UnityAction yesAction = delegate {
			DollVoiceCtrl.Instance.DoVoice("012");
			infoDialog.Close ();
			// Removes every part only after the player confirms.
			setAllOutButton ();
		};

        UnityEngine.Events.UnityAction noAction = delegate {
			infoDialog.Close ();
		};

		infoDialog.ShowYesNoButton ();
		infoDialog.Set ("パーツ組み立て", "ボード上の全てのパーツを取り外します。\nよろしいですか？", TextAnchor.MiddleCenter, string.Empty, string.Empty, yesAction, noAction);
		infoDialog.Open(false);
	}

	public void pushExitButton()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false, false);

	}
	public void pushBackPageButton()
	{
		// Clears the board without a dialog and resets the doll list selection before returning to
		// the doll list.
		_PuzzleState = PuzzleState.Save;
		setAllOutButton();

	
		GlobalGameData.i_dollListID = 0;
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("DollList", SceneChangeManager.LoadingType.Image, false, false);
	}

	public void pushTestAutoSetup()
	{
		// Any part still being dragged is discarded first, so the auto layout works on placed
		// parts only.
		int childCount = folder_temp.transform.childCount;
		if (childCount > 0) {
			Transform child = folder_temp.transform.GetChild (0);
			int nNodeIndex = child.GetComponent<PartsStatusInfo> ().nNodeIndex;
			minfo.removeLayoutInfo (child.gameObject);
			_PuzzleSortControl.setNodeCreateState (child.GetComponent<PartsStatusInfo> ().so_PartsParam.id, nNodeIndex, false);

			DestroyImmediate (child.gameObject);
			setNowSelect (null);
		}
		if (GlobalUtility.isOmakase()) {
			setupAutoLayout ();
		}
	}

	private void setupAutoLayout()
	{
        int i;
        List<int> xyIDList = new List<int> (); //お任せ配置　パーツで重なり出来なかったためエリアボーナスを重なりで埋めてしまう;

		// With area bonus auto on, each bonus area is filled first with a part of its own type.
		// The part is tried at the converted indices of the 2x2 block at the bonus cell (+1 right,
		// +7 one row down, +8 diagonal on the 7-wide board).
		if (GlobalUtility.isAreaBonusOmakase()) {
			xyIDList.Clear ();

			// エリアボーナスに先に重なりで埋めていく

			i = 0;
			foreach (bonusAreaOnBoardInfo bonus in areaBonusList) {
				xyIDList.Add (GlobalUtility.ConvBoardIndex49to25 (bonus.layoutID));
				xyIDList.Add (GlobalUtility.ConvBoardIndex49to25 (bonus.layoutID + 1));
				xyIDList.Add (GlobalUtility.ConvBoardIndex49to25 (bonus.layoutID + 7));
				xyIDList.Add (GlobalUtility.ConvBoardIndex49to25 (bonus.layoutID + 7 + 1));
				string tmpstr = string.Empty;
				foreach (int id in xyIDList) {					
					tmpstr = tmpstr + id.ToString () + ",";
				}
				Debug.Log ("xyIDList:" + tmpstr);
				setupPartsAutoLayout (GlobalUtility.ConvBonusTypeIDtoIconIndexID (bonus.typeID), xyIDList, i);
				++i;
			}
        }

        xyIDList.Clear();

        int max_idx = 49; //対象は配置場所有無と関わらず７＊７の49個に一時的に設定する

		// Every board cell 0..48 becomes a candidate window origin, tried in order.
		for (i = 0; i < max_idx; i++) {
            xyIDList.Add(i);
        }
        listAuto_typeID.Clear();
        // Type order per play style; each type then gets up to three placements.
        switch (GlobalGameData.AutoType)
        {
            case GlobalGameData.NodeListAutoType.Melee:
                listAuto_typeID.Add(4); //プラットフォーム
                listAuto_typeID.Add(5); //武器
                listAuto_typeID.Add(6); //追加1(格闘用)
                listAuto_typeID.Add(1); //ジェネレータ
                listAuto_typeID.Add(2); //ヘッド
                listAuto_typeID.Add(3); //ボーナス
                break;
            case GlobalGameData.NodeListAutoType.Shot:
                listAuto_typeID.Add(5); //武器
                listAuto_typeID.Add(4); //プラットフォーム
                listAuto_typeID.Add(2); //ヘッド
                listAuto_typeID.Add(6); //追加1(射撃用)
                listAuto_typeID.Add(1); //ジェネレータ
                listAuto_typeID.Add(3); //ボーナス
                break;
            case GlobalGameData.NodeListAutoType.Defence:
                listAuto_typeID.Add(6); //追加1(防御用)
                listAuto_typeID.Add(2); //ヘッド
                listAuto_typeID.Add(4); //プラットフォーム
                listAuto_typeID.Add(5); //武器
                listAuto_typeID.Add(1); //ジェネレータ
                listAuto_typeID.Add(3); //ボーナス
                break;
            default:
                //未定義はランダム状態で配置
                break;
        }

		// In the area bonus debug mode, only the bonus placement above runs.
		if(!GlobalUtility.isAreaBonusOmkDebug()){
		foreach (int id in listAuto_typeID) {
			// Shape flags are rebuilt from the parts already placed for this type, so each call
			// below skips shapes that are already present.
			resetbSetSML ( id );
                for (int cnt=0; cnt < 3; cnt++)//３パーツでマザボをうめる基本配置
            {
				setupPartsAutoLayout (id, xyIDList, -1);
            }
        }
		}
		// Bonus state, selection, save and displays refresh once, after all placements.
		checkBonusArea ();
        ClearNowSelect();
        saveCompleteParts (false);
        dispScrollViewStatus ();
        update_puzzleStatus ();
        update_ButtonLinkNum ();
	}

    /// <summary>
    /// Orders by the sum of speed, melee, shot, defence and HP, highest first: with sums 100 for a
    /// and 120 for b it returns 1, so the 120 part comes first.
    /// </summary>
    private int CompareByPartsParamDown(SO_PartsBaseParam a, SO_PartsBaseParam b)
    {
        float aposi = (float)(((float)a.speed) + ((float)a.melee) + ((float)a.shot) + ((float)a.defence) + ((float)a.i_Hp));
        float bposi = (float)(((float)b.speed) + ((float)b.melee) + ((float)b.shot) + ((float)b.defence) + ((float)b.i_Hp));
        if (aposi < bposi)
            return 1;

        else if (aposi > bposi)
            return -1;

        return 0;
    }

	/// <summary>
	/// Copies a 5x5 window of the 9x9 padded box into wkList, starting at row ny. ax cancels out
	/// (nx = 4 + (nx - 2) - 2), so the first column is nx itself. Cells outside the box become one
	/// shared entry with param 0, which no part cell can use.
	/// </summary>
	private void AutoChk_Get_wkList( int ny, int nx, mbParam[,] mbBox)
	{
		  const int  bsize = 5;
		  const int  cp = 2;	
		  const int msize = 9;
		  const int boxPos = msize / 2;
		int i, j;
		int ax = nx - cp;
		mbParam job = new mbParam (0, 0);
        wkList.Clear();

		for (i = 0; i < bsize; i++) {
				nx = boxPos + ax - cp;
				for (j = 0; j < bsize; j++) {
					if (nx < 0 ||
						ny < 0 ||
						nx >= msize ||
						ny >= msize){
						wkList.Add (job);
					}
					else{
						wkList.Add (mbBox[ny, nx]);
					}
					nx++;
				}
				ny++;
		}

	}

	private void AutoChk_Debug_wkList()
	{
		string s = string.Empty;
		for (int n = 0; n < 5; ++n) s += wkList [n].param;
		s += "\n";
		for (int n = 5; n < 10; ++n) s += wkList [n].param;
		s += "\n";
		for (int n = 10; n < 15; ++n) s += wkList [n].param;
		s += "\n";
		for (int n = 15; n < 20; ++n) s += wkList [n].param;
		s += "\n";
		for (int n = 20; n < 25; ++n) s += wkList [n].param;
		Debug.Log (s);
	}

    /// <summary>
    /// A candidate fits when each nonzero cell of its grid sits on a board cell of value 1. The
    /// placement limits then run without alert messages.
    /// </summary>
    private bool AutoChk_MB2Parts(PartsStatusInfo pt)
    {
		bool bDebug = false;
		if (GlobalUtility.isAreaBonusOmkDebug ()) {
			bDebug = true;
		}
		int i;
		for (i = 0; i < pt.getLayoutSize (); i++) {
			if (pt.getLayout (i) != 0 && wkList [i].param != 1){
				if (bDebug) {
					Debug.Log ("被ってるのがあるのでNG pt:" + pt.getLayout (i) + " wkList[" + i + "].param:" + wkList [i].param);

				}
				return false;
			}
		}
        if(bDebug)
        {
			Debug.Log("---マザボ側3---");
			string s = string.Empty;
                for (int n = 0; n < 5; ++n) s += wkList[n].param;
                s += "\n";
                for (int n = 5; n < 10; ++n) s += wkList[n].param;
                s += "\n";
                for (int n = 10; n < 15; ++n) s += wkList[n].param;
                s += "\n";
                for (int n = 15; n < 20; ++n) s += wkList[n].param;
                s += "\n";
                for (int n = 20; n < 25; ++n) s += wkList[n].param;
                Debug.Log(s);

			Debug.Log("---パーツ側3---");
			s = string.Empty;
                for (int n = 0; n < 5; ++n) s += pt.getLayout(n).ToString();
                s += "\n";
                for (int n = 5; n < 10; ++n) s += pt.getLayout(n).ToString();
                s += "\n";
                for (int n = 10; n < 15; ++n) s += pt.getLayout(n).ToString();
                s += "\n";
                for (int n = 15; n < 20; ++n) s += pt.getLayout(n).ToString();
                s += "\n";
                for (int n = 20; n < 25; ++n) s += pt.getLayout(n).ToString();
                Debug.Log(s);
        }

        //その他の制限
        return checkSetPartsOnBoard(pt, false);
    }

	/// <summary>
	/// Shapes 2 and 3 are flagged together, so placing either one blocks both for the current type.
	/// A shapeID above 4 throws, since the array has five entries.
	/// </summary>
	private void setbSetSML ( int shapeID )
	{
		if ( shapeID == 2 || shapeID == 3 )
		{
			bSetSML [3] = true;
			bSetSML [2] = true;
		}
		else
		{
			bSetSML [shapeID] = true;
		}
	}

	private void clrbSetSML()
	{
		for ( int i = 0 ; i < bSetSML.Length; i++ )
		{
			bSetSML[i] = false;
		}
	}

	private void resetbSetSML( int typeID )
	{
		clrbSetSML ();
		for (int i = 0; i < folder_comp.transform.childCount; i++) {
			Transform child = folder_comp.transform.GetChild (i);
			if (child != null) {
				SO_PartsBaseParam so_params = child.gameObject.GetComponent<PartsStatusInfo> ().getSOPartsParam ();
				// Only parts of the type being filled set flags.
				if (so_params.i_type == typeID)
				{
					setbSetSML( so_params.shape_id );
				}
			}
		}
	}

    /// <summary>
    /// Places at most one part of type ptID. Candidates are unused parts of that type whose list
    /// node is not created and whose shape is not flagged yet, strongest first. For each candidate
    /// it scans xyList for the first window where the part fits and, when AreaBonusIdx is 0 or
    /// more, also switches that bonus on. The first candidate with a fit is created and placed and
    /// true is returned; otherwise false.
    /// </summary>
    private bool setupPartsAutoLayout(int ptID, List<int> xyList, int AreaBonusIdx)
    {

        int pos = -1;
        int i, j;
        bool bRtn = false;

        List<SO_PartsBaseParam> searchPartsList = new List<SO_PartsBaseParam>();
        SO_PartsBaseParam partsParam;

		int dollID = getNowDoll ().i_id;
        for (i = 0; i < GlobalGameData.GetBasePartsNum(); ++i)
        {

            partsParam = GlobalGameData.GetBasePartsParam(i);
            partsSortListInfo nodeCtrl = getNode (partsParam.id, i);

            // i_usedID 0 means no doll uses the part.
            if (ptID == partsParam.i_type && partsParam.i_usedID == 0)
            {
                if (nodeCtrl != null)
                {
                    if (!nodeCtrl.isCreated && !bSetSML[partsParam.shape_id])
                        searchPartsList.Add(partsParam);
                }
                else
                {
                    if (!bSetSML[partsParam.shape_id])
                        searchPartsList.Add(partsParam);
                }
            }
        }

		if (searchPartsList.Count <= 0) {
			bRtn = false;
			return bRtn;
		}

		//探したパーツリストから選択していく
		searchPartsList.Sort(CompareByPartsParamDown);

		#region マザボボックスの作成
		// The 9x9 box pads the 7x7 board with a ring of zeros. Board cell (x, y) sits at box[y +
		// 1, x + 1], and base_idx numbers the board cells 0..48 row by row.
		const int mb_size = 9;
        mbParam[,] mbBox = new mbParam[mb_size,mb_size];
        for(j = 0; j < mb_size; j++)
        {
            for(i = 0; i < mb_size; i++)
            {
                mbBox[j, i] = new mbParam(0, 0); //まずは0でうめる。
            }
        }
        //マザボを探してbox配列のデータをつくっていく
        int base_count = 0;
        int mby = 0;
        string box_text = string.Empty;
        for (j = 1; j < (mb_size -1); j++)//上下壁分抜いた真ん中部分だけ
        {
            int mbx = 0;
            for (i = 1; i < (mb_size - 1); i++)//左右抜き
            {
                mbBox[j, i].param = minfo.getLayoutInfo2(mbx, mby); //マザボの配列からチェックしてbox配列に格納
				mbBox [j, i].base_idx = base_count;//どの配線にパーツをおくことになるかの基準
                box_text += mbBox[j, i].param.ToString();
                base_count++;
                mbx++;
            }
            box_text += "\n";
            mby++;
        }
        #endregion 

        int nx = 0;
        int ny = 0;
        SO_PartsBaseParam newparam;
		for ( j = 0; j < searchPartsList.Count; j++) {
            // One scratch object is reloaded with the candidate's parameters at each position
            // tried.
            PartsStatusInfo work = new PartsStatusInfo();
            nx = 0;
            ny = 0;
            bool bFound = false;

            foreach( int wkl in xyList )
            {             
                // The index becomes an x and y pair, and the window then starts at that cell of
                // the padded box.
                GlobalUtility.convID2xyID(wkl, ref nx, ref ny);

                AutoChk_Get_wkList (ny, nx, mbBox);

                work.Init_Force_SO_Param (searchPartsList [j]);

                if (AutoChk_MB2Parts (work)) {
					bool bSet = true;
					if (AreaBonusIdx >= 0) {
						if (!checkIsBonusList (AreaBonusIdx, work)) {
							bSet = false;
						} else {//確定
							Debug.Log("エリアボーナスあったで！！");
						}
					}
					if (bSet) {
						setbSetSML (work.so_PartsParam.shape_id);
                        bFound = true;
					}
				}
                if (bFound)
                {
                    break;
                }
			}
            if (!bFound)
            {
                continue;
            }
            // The window starts at box[ny, nx], so its centre is box[ny + 2, nx + 2], which is
            // board cell (nx + 1, ny + 1). Example: nx 2 and ny 1 give pos = 2 * 7 + 3 = 17.
            ny++;
            nx++;
            pos = ny * 7 + nx;
            bRtn = true;
            // Breaking here keeps j on the chosen candidate for the code below.
            break;
        }

        if (pos == -1)
        {
            return bRtn;
        }

        // Creates the part through its list node when one exists, otherwise straight from its
        // parameters, and puts it at pos with setNewPartsInfo.
        newparam = GlobalGameData.SearchNowListParts(searchPartsList[j].id);
        int nodeidx = searchNodeIndex(searchPartsList[j].id);
        if (newparam != null)
        {
            GameObject obj;
            if (nodeidx >= 0)
            {
                obj = createGameObjectNewParts(nodeidx, false);
            }
            else
            {
                obj = createGameObjectNewParts(newparam, false);
            }

            if (obj != null)
            {
                partsOnBoardInfo movingParts = new partsOnBoardInfo();
                movingParts.i_SetID = pos;
                movingParts.i_PartsID = searchPartsList[j].id;
                setNewPartsInfo(movingParts, obj);
            }
            else
            {
                Debug.Log("newParts is null!?");
            }
        }


        wkList.Clear ();
        searchPartsList.Clear ();
        return bRtn;
    }

    /// <summary>
    /// Only logs each placed part's name, board index and rotation; the entry it fills is never
    /// stored.
    /// </summary>
    private void dispCompletePartsInfo()
    {

        partsOnBoardInfo movingParts = new partsOnBoardInfo();
        movingParts.i_PartsID = 0;

        {
            int childCount = folder_comp.transform.childCount;
            for (int i = 0; i < childCount; ++i)
            {

                Transform child = folder_comp.transform.GetChild(i);
                PartsStatusInfo ptStatus = child.gameObject.GetComponent<PartsStatusInfo>();
                movingParts.i_PartsID = ptStatus.so_PartsParam.id;
                movingParts.i_SetID = ptStatus.setMBID;
                movingParts.f_combo = 1.0f;
                movingParts.b_Status = false;
                Debug.Log("mInfo[" + i + "]:" + ptStatus.name + " setMBID:" + ptStatus.setMBID + " nRot:" + ptStatus.nRot);
            }
        }
    }

	public void dispScrollViewStatus()
	{
		int i;

		SO_DollBoardParams dollBoardParam = GlobalGameData.getNowSelectDoll ();

		for (i = 0; i < getNumParts (); i++) {
			SO_PartsBaseParam pParam = getParts (i);
			partsSortListInfo pNode = getNode (pParam.id, i);
			{
				// Icon colours: white when free, black when another doll uses the part, gray when
				// it is already on this board; gray wins over black.
				pNode.nColor = Color.white;
                if (isOtherDollUsedParts(dollBoardParam.i_id, pParam))
                {
                    pNode.nColor = Color.black;
                }
                if (pNode.isCreated) {
					pNode.nColor = Color.gray;
				}
			}
		}
		Rebuild_LayoutInfo ();
	}

    private bool isOtherDollUsedParts(int mydollID, SO_PartsBaseParam so_parts)
    {
        if ((so_parts.i_usedID > 0) && (so_parts.i_usedID != mydollID))
        {
            return true;
        }

        return false;
    }
		
	/// <summary>
	/// Writes every placed part's grid back into the board values. setMBID / 7 gives the row and
	/// setMBID % 7 the column, and the 5x5 grid is centred there, skipping cells off the 7x7 board.
	/// Example: setMBID 17 is row 2, column 3, so the grid covers rows 0..4 and columns 1..5.
	/// </summary>
	void Rebuild_LayoutInfo()
	{
		for (int i = 0; i < folder_comp.transform.childCount; i++) {
			Transform moveTransform = folder_comp.transform.GetChild (i);
			GameObject movingParts = moveTransform.gameObject;

			int x, y, z;
			PartsStatusInfo ptState = movingParts.GetComponent<PartsStatusInfo> ();
			int i_Layoutx = (ptState.setMBID / 7);
			int i_Layouty = (ptState.setMBID % 7);

			int nLayPlace = 3;
			nLayPlace = getSettingPartsIndex (ptState.so_PartsParam.i_type);

			int WT = i_Layouty - 2;
			int HT = i_Layoutx - 2;
			int m2 = 0;
			int sn = 0;
			for (y = HT; y < HT + 5; y++) {
				m2 = 0;
				if (y >= 0 && y < 7) {
					for (x = WT; x < WT + 5; x++) {
						if (x >= 0 && x < 7) {
							// sn and m2 still advance over skipped cells, so each board cell reads
							// the matching grid cell.
							if (ptState.getLayout (sn * 5 + m2) != 0) {
								z = y * 7 + x;
								minfo.setLayoutInfo (z, nLayPlace, ptState.so_PartsParam.id, movingParts);
							}
						}
						m2++;
					}
				}
				sn++;
			}

		}
	}

	/// <summary>
	/// Removes the dragged part if there is one. Otherwise it removes the selected part, or the
	/// previously selected one, and marks its list node not created so the icon can be used again.
	/// </summary>
	public void setDeleteButton()
	{
		isMBTextUpdate = true;
		numChildComplete = folder_comp.transform.childCount;

		MotherBoardInfo2 minfo = this.getMotherBoard().GetComponent<MotherBoardInfo2> ();

		int childCount = folder_temp.transform.childCount;
		if (childCount > 0) {
			Transform child = folder_temp.transform.GetChild (0);
			int nNodeIndex = child.GetComponent<PartsStatusInfo> ().nNodeIndex;
			minfo.removeLayoutInfo (child.gameObject);
			_PuzzleSortControl.setNodeCreateState (child.GetComponent<PartsStatusInfo> ().so_PartsParam.id, nNodeIndex, false);

			// DestroyImmediate removes the object at once, so the child counts and rebuilds below
			// already see it gone.
			DestroyImmediate (child.gameObject);
			setNowSelect (null);
		}else {
			GameObject setObj = getNowSelect();
			if (setObj == null) {
				setObj = getLastOne ();
			}
			if (setObj != null) {
				int nIndex = setObj.GetComponent<PartsStatusInfo> ().nNodeIndex;
				if (getNode (setObj.GetComponent<PartsStatusInfo> ().so_PartsParam.id, nIndex).isCreated) {
					_PuzzleSortControl.setNodeCreateState (setObj.GetComponent<PartsStatusInfo> ().so_PartsParam.id, nIndex, false);
				}
				minfo.removeLayoutInfo (setObj);
				DestroyImmediate (setObj);
				setNowSelect (null);
			}
		}
		// update_PartsPrefab_ShowParam rebuilds the doll's board entries without a server save
		// before the status refresh.
		update_PartsPrefab_ShowParam ();
		update_puzzleStatus ();
		SetFixedTabChange ();

		setKariOki (false);
	}

	public void setAllOutButton()
	{
		MotherBoardInfo2 minfo = this.getMotherBoard().GetComponent<MotherBoardInfo2> ();
		isMBTextUpdate = true;
		numChildComplete = folder_comp.transform.childCount;

		int i;
		{//Temp削除
			int childCount = folder_temp.transform.childCount;
			if (childCount > 0) {
				// Children are collected first and destroyed afterwards, because destroying while
				// walking GetChild indices would shift them.
				List<GameObject> removeObj = new List<GameObject> ();
				for (i = 0; i < childCount; i++) {
					Transform child = folder_temp.transform.GetChild (i);
					removeObj.Add (child.gameObject);
					int nNodeIndex = child.gameObject.GetComponent<PartsStatusInfo> ().nNodeIndex;
					_PuzzleSortControl.setNodeCreateState (child.gameObject.GetComponent<PartsStatusInfo> ().so_PartsParam.id, nNodeIndex, false);

					GameObject nodeCtrlObj = child.gameObject.GetComponent<PartsStatusInfo> ().nodeCtrl;
					if (nodeCtrlObj != null) {
						NodeController tmpNode = nodeCtrlObj.GetComponent<NodeController> ();
						if (tmpNode != null) {
							tmpNode.isCreate = false;
						}
					}
				}
				for (i = 0; i < childCount; i++) {
					DestroyImmediate (removeObj [i]);
				}
			}
		}
		{
			int childCount = folder_comp.transform.childCount;
			if (childCount > 0) {
				List<GameObject> removeObj = new List<GameObject> ();
				for (i = 0; i < childCount; i++) {
					Transform child = folder_comp.transform.GetChild (i);
					removeObj.Add (child.gameObject);

					int nNodeIndex = child.gameObject.GetComponent<PartsStatusInfo> ().nNodeIndex;
					_PuzzleSortControl.setNodeCreateState (child.gameObject.GetComponent<PartsStatusInfo> ().so_PartsParam.id, nNodeIndex, false);
				}
				for (i = 0; i < childCount; i++) {
					DestroyImmediate (removeObj [i]);
				}
			}
		}
		// Clears all board values once every part is gone.
		minfo.reSetLayoutInfo ();
		update_PartsPrefab_ShowParam ();
		update_puzzleStatus ();
		SetFixedTabChange ();

		setKariOki (false);
	}

	/// <summary>
	/// Mouse position relative to the screen centre, with z set to 0. Example: on a 1920x1080
	/// screen, a mouse at (1060, 540) gives (100, 0).
	/// </summary>
	public Vector3 setMousePosToTemp(Transform tr)
	{
		Vector3 position = Vector3.zero;
		float canchorX = (float)Screen.width * 0.5f;
		float canchorY = (float)Screen.height * 0.5f;
		position = tr.localPosition;
		position.z = 0.0f;
		position.x = Input.mousePosition.x - canchorX;
		position.y = Input.mousePosition.y - canchorY;
		return position;
	}
	/// <summary>
	/// True when the position lies more than one full screen width or height from the origin in any
	/// direction.
	/// </summary>
	public bool IsOutCheckTempArea(Transform tr)
	{
		bool bRtn = false;
		Vector3 position = Vector3.zero;
		float cancorX = (float)Screen.width  * 1.0f;
		float cancorY = (float)Screen.height * 1.0f;
		position = tr.localPosition;
		if (position.y > cancorY) {
			bRtn = true;
		}
		if (position.y < -cancorY) {
			bRtn = true;
		}
		if (position.x < -cancorX) {
			bRtn = true;
		}
		if (position.x > cancorX) {
			bRtn = true;
		}
		return bRtn;
	}

	/// <summary>
	/// Classifies a drop. Beyond 1.5 times half the board it is dust, and beyond half the board it
	/// is NG. Otherwise the placement limits, the cell fit and the assembly check must all pass for
	/// setOK. The early returns leave wkList empty; a setOK result leaves it holding the 25 cells
	/// for setFixArea.
	/// </summary>
	public AreaState checkFixArea(Transform tr, bool fixmove = true)
	{
        wkList.Clear();

        minfo = this.MotherBoard.gameObject.GetComponent<MotherBoardInfo2>();

        int econBoxXMax = minfo.getMBXsize();
        int econBoxYMax = minfo.getMBYsize();

        if (econBoxXMax < econBoxYMax)
            econBoxXMax = econBoxYMax;

        float ecBoxMbPadding = econBoxXMax * 0.5f;
        
		const float pdgRate = 1.5f;

		// Example: partsSize 64 and a 7-cell board give 3.5 half cells, so beyond 336 units the
		// part is dust and beyond 224 it is NG.
		float setMBRange = partsSize * ecBoxMbPadding * pdgRate;
		float compareRange = partsSize * ecBoxMbPadding;


		if (tr.localPosition.y > setMBRange) {
			return AreaState.setDust;
		} 
		if (tr.localPosition.y < -setMBRange) {
			return AreaState.setDust;
		} 
		if (tr.localPosition.x < -setMBRange) {
			return AreaState.setDust;
		} 
		if (tr.localPosition.x > setMBRange) {
			return AreaState.setDust;
		} 

		if (tr.localPosition.y > compareRange) {
			return AreaState.setNG;
		} 
		if (tr.localPosition.y < -compareRange) {
			return AreaState.setNG;
		} 
		if (tr.localPosition.x < -compareRange) {
			return AreaState.setNG;
		} 
		if (tr.localPosition.x > compareRange) {
			return AreaState.setNG;
		}

		PartsStatusInfo pt = tr.gameObject.GetComponent<PartsStatusInfo>();

        if (!checkSetPartsOnBoard(pt))
            return AreaState.setNG;

        //パーツのレイアウトと、指定位置からのMBを見てMBを確認する
        //マザボボックスをつくる
        float ycenter = 10.5f;
        float ln;
        // Adding 10.5 before the int cast rounds to the nearest cell and keeps the value positive,
        // since the cast truncates toward zero. With partsSize 64: x 64 gives 11.5, then 11, then
        // index 1; x -32 gives 10, index 0; x -33 gives 9.98, then 9, index -1.
        ln = (float)((tr.localPosition.x / partsSize) + ycenter);
        int index_x = (int)ln;
        index_x = index_x - 10;

        ycenter = 10.5f;
        ln = (float)((tr.localPosition.y / partsSize) + ycenter);
        int index_y = (int)ln;
        index_y = index_y - 10;
        // Board rows grow downward while local y grows upward, so the row index is negated.
        index_y = index_y * (-1);
        if (this.isDB)
        {
            Debug.Log("xID:" + index_x + " yID:" + index_y);
        }
        int idx1;
        idx1 = (12 + (index_y * 5) + index_x); //中心から計算（テトリスでいうブロックの中心を計算式で求める) 因みに12は５＊５の３×３部分の真ん中

        if (this.isDB)
        {
            Debug.Log("idx:" + idx1);
        }

        minfo = this.MotherBoard.gameObject.GetComponent<MotherBoardInfo2>();
        int checkm = 9; //57%に圧縮で５／９*１２０した配置を１２０に拡大した状態（ごみ箱を中心にしたとき内蔵障害物を避ける配置）
        mbParam[,] mbBox = new mbParam[checkm, checkm];
        int i, j, cnt;
        for (j = 0; j < checkm; j++)
        {
            for (i = 0; i < checkm; i++)
            {
                mbBox[j, i] = new mbParam(0, 0); //まずは0でうめる。
            }
        }

        //左上スタートで配列を作成
        cnt = 0;
        // Fills the inner 7x7 of the box from the board, with base_idx counting 0..48 row by row;
        // the outer ring stays 0.
        int y = 0;
        for (j = 1; j < (checkm-1); j++)
        {
            int x = 0;
            for (i = 1; i < (checkm - 1); i++)
            {
                mbBox[j, i].param = minfo.getLayoutInfo2(x, y);
                mbBox[j, i].base_idx = cnt;
                cnt++;
                x++;
            }
            y++;
        }

        if (this.isDB)
        {
            for (j = 1; j < (checkm - 1); j++)
            {
                Debug.Log("mbBox[" + mbBox[j, 1].param.ToString() + mbBox[j, 2].param.ToString() + mbBox[j, 3].param.ToString() + mbBox[j, 4].param.ToString() + mbBox[j, 5].param.ToString() + mbBox[j, 6].param.ToString() + mbBox[j, 7].param.ToString() + "]");
            }
        }

        int cmp_rate = checkm * (checkm / 2) + (checkm / 2);

        int next = cmp_rate + index_y * checkm + index_x;
        if (this.isDB)
        {
            Debug.Log("centerID:" + cmp_rate);
        }
        int boxPos = checkm / 2;
        int nx, ny;
        mbParam job = new mbParam (0, 0);
        ny = boxPos + index_y - 2;
        nx = boxPos + index_x - 2;
        if (this.isDB)
        {
            Debug.Log("boxC:" + boxPos + " nx:" + nx + " ny:" + ny + "  xID:" + index_x + " yID:" + index_y);
        }

		// The window's top-left is box[4 + index_y - 2, 4 + index_x - 2], so index (0, 0) takes
		// the centre 5x5 and centres the part on board cell (3, 3).
		ny = boxPos + index_y-2;
		for (i = 0; i < 5; i++) {
			nx = boxPos + index_x -2;
			for (j = 0; j < 5; j++) {
				if (nx < 0 ||
					ny < 0 ||
					nx >= checkm ||
					ny >= checkm ){
					wkList.Add (job);
				}else{
					wkList.Add (mbBox[ny, nx]);
				}
				nx++;
			}
			ny++;
		}

        if (this.isDB)
        {
            Debug.Log("---マザボ側---");
            string s = string.Empty;
            for (int n = 0; n < 5; ++n) s += wkList[n].param;
            s += "\n";
            for (int n = 5; n < 10; ++n) s += wkList[n].param;
            s += "\n";
            for (int n = 10; n < 15; ++n) s += wkList[n].param;
            s += "\n";
            for (int n = 15; n < 20; ++n) s += wkList[n].param;
            s += "\n";
            for (int n = 20; n < 25; ++n) s += wkList[n].param;
            s += "\n";
            Debug.Log(s);

            Debug.Log("---パーツ側---");
            s = string.Empty;
            for (int n = 0; n < 5; ++n) s += pt.getLayout(n).ToString();
            s += "\n";
            for (int n = 5; n < 10; ++n) s += pt.getLayout(n).ToString();
            s += "\n";
            for (int n = 10; n < 15; ++n) s += pt.getLayout(n).ToString();
            s += "\n";
            for (int n = 15; n < 20; ++n) s += pt.getLayout(n).ToString();
            s += "\n";
            for (int n = 20; n < 25; ++n) s += pt.getLayout(n).ToString();
            s += "\n";
            Debug.Log(s);
        }

		// Any occupied grid cell over a board cell other than 1 rejects the drop.
		for (i = 0; i < pt.getLayoutSize (); i++) {
			if (pt.getLayout (i) != 0 && wkList[i].param!=1) {
                if (this.isDB)
                {
                    Debug.Log("pt:" + pt.getLayout(i) + " wkList[" + i + "].param:" + wkList[i].param);

                }

                // The alert shows only after loading, when it is not already on screen and no
                // voice is playing.
                if (isLoad)
                {
                    if (_PartsDataLists.AlertDlg.transform.Find("AlertMsg").GetComponent<Text>().text != "パーツを配置出来ません")
                    {
                        if (!DollVoiceCtrl.Instance.IsVoice())
                        {
                            updateAlertDlgMsg("パーツを配置出来ません");
                        }
                    }
                }
                return AreaState.setNG;
			}
		}

        // PartsAssembly has the final say after the cell fit.
        if (!_PartsAssembly.CheckParts(pt))
            return AreaState.setNG;
		
		return AreaState.setOK;
	}

    /// <summary>
    /// Checks the placement limits against the parts in folder_comp. An empty board always passes.
    /// When folder_temp holds a part other than pt, the limits are skipped and the result is true.
    /// </summary>
    private bool checkSetPartsOnBoard(PartsStatusInfo pt, bool isUpdateMessage = true)
    {
        int i;
        int childCount = folder_comp.transform.childCount;
        if (childCount == 0)
        {
            return true;
        }

        int moveChildCount = folder_temp.transform.childCount;
        if (moveChildCount > 0)
        {
            Transform child2 = folder_temp.transform.GetChild(0);
            PartsStatusInfo ptInfo2 = child2.gameObject.GetComponent<PartsStatusInfo>();
            if (pt != ptInfo2)
            {
                return true;
            }
        }


        bool isSetPattern = false;

        // A type 5 part whose shooting parameters set Fannel counts as a bit part; this needs the
        // in-game parameters loaded in Awake.
        if (pt.typeID == 5)
        {
            if (this.ingameParam != null)
            {
                if (this.ingameParam.ActionParam != null)
                {
                    UserDataModel.PartsParam partsParam = ModelManager.UserDataModel.GetPartsByUserPartsId(pt.so_PartsParam.id);
                    if (partsParam != null)
                    {
                        SO_ActionParamShooting shootingParam = this.ingameParam.ActionParam.GetShooting(partsParam.mod_id);
                        if (shootingParam != null)
                        {
                            if (shootingParam.Fannel == true)
                            {
                                isSetPattern = true;
                            }
                        }
                    }
                }
            }
        }

        List<int> group_no_list = new List<int>();
        int DiffusedNum = 0; int totalTypeNum = 0; int totalShapeNum = 0; int totalShapeNumMS = 0;
        for (i = 0; i < folder_comp.transform.childCount; i++)
        {
            Transform chk = folder_comp.transform.GetChild(i);
            PartsStatusInfo ptInfo = chk.gameObject.GetComponent<PartsStatusInfo>();

            if (pt.so_PartsParam.i_type == ptInfo.so_PartsParam.i_type)
            {
                totalTypeNum++;
            }
            if (pt.so_PartsParam.shape_id == ptInfo.so_PartsParam.shape_id)
            {
                totalShapeNum++;
            }
            if (ptInfo.typeID == 5)
            {
                if (isSetPattern == true)
                {
                    if (this.ingameParam != null)
                    {
                        if (this.ingameParam.ActionParam != null)
                        {
                            UserDataModel.PartsParam partsParam = ModelManager.UserDataModel.GetPartsByUserPartsId(ptInfo.so_PartsParam.id);
                            if (partsParam != null)
                            {
                                SO_ActionParamShooting shootingParam = this.ingameParam.ActionParam.GetShooting(partsParam.mod_id);
                                if (shootingParam != null)
                                {
                                    if (shootingParam.Fannel == true)
                                    {
                                        DiffusedNum++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            if ((ptInfo.so_PartsParam.shape_id == 2) || (ptInfo.so_PartsParam.shape_id == 3))
            {
                totalShapeNumMS++;
            }
            int j;
            if (ptInfo.limit_group != 0)
            {
                // List.Find returns the matching value or 0, so 0 means the group is not listed
                // yet. Group 0 is never recorded.
                j = group_no_list.Find(f => f == ptInfo.limit_group);
                if (j == 0)
                {
                    group_no_list.Add(ptInfo.limit_group);
                }
            }
        }

        // pt fails, with no message, when a placed part already holds its limit group. A pt in
        // group 0 finds 0 and passes this check.
        int find = group_no_list.Find(f => f == pt.limit_group);
        if (find != 0)
        {
            return false;
        }

        // Only one bit part is allowed on the board.
        if (isSetPattern == true)
        {
            if ((DiffusedNum >= 1))
            {
                if (isUpdateMessage)
                    updateAlertDlgMsg("ビットパーツは1つまでしか\n配置出来ません");
                return false;
            }
        }
        // At most three parts of one type are allowed, except type 3. Example: with three type 4
        // parts placed a fourth is refused; with two it passes.
        if ((totalTypeNum >= 3) && ((pt.so_PartsParam.i_type != 3)))
        {
            if (isUpdateMessage)
                updateAlertDlgMsg("同じ種類のパーツは３つまでしか\n配置出来ません");
            return false;
        }

        if ((pt.so_PartsParam.shape_id == 1) && (totalShapeNum >= 99))
        {
            if (isUpdateMessage)
                updateAlertDlgMsg("Ｓサイズのパーツは７つまでしか\n配置出来ません");
            return false;
        }
        if (pt.so_PartsParam.shape_id == 2)
        {
            if (totalShapeNum >= 99)
            {
                if (isUpdateMessage)
                    updateAlertDlgMsg("Ｍサイズのパーツは５つまでしか\n配置出来ません");
                return false;
            }
            if (totalShapeNumMS >= 99)
            {
                if (isUpdateMessage)
                    updateAlertDlgMsg("Ｍサイズのパーツは５つまでしか\n配置出来ません");
                return false;
            }
        }
        if (pt.so_PartsParam.shape_id == 3)
        {
            if (totalShapeNum >= 99)
            {
                if (isUpdateMessage)
                    updateAlertDlgMsg("Ｍサイズのパーツは５つまでしか\n配置出来ません");
                return false;
            }
            if (totalShapeNumMS >= 99)
            {
                if (isUpdateMessage)
                    updateAlertDlgMsg("Ｍサイズのパーツは５つまでしか\n配置出来ません");
                return false;
            }
        }
        if ((pt.so_PartsParam.shape_id == 4) && (totalShapeNum >= 99))
        {
            if (isUpdateMessage)
                updateAlertDlgMsg("Ｌサイズのパーツは４つまでしか\n配置出来ません");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes pt's occupied cells into the board at the base_idx values from the last checkFixArea,
    /// then moves pt under folder_comp. That checkFixArea must have returned setOK for this same
    /// part; otherwise wkList is empty or describes another position.
    /// </summary>
    public void setFixArea(Transform tr)
	{
		minfo = this.MotherBoard.gameObject.GetComponent<MotherBoardInfo2>();

        PartsStatusInfo pt = tr.gameObject.GetComponent<PartsStatusInfo>();

        int i;

		int nLayPlace = 3;
		// The stored cell value encodes the part's type through getSettingPartsIndex.
		nLayPlace = getSettingPartsIndex (pt.so_PartsParam.i_type);

		int max = 25;
		for ( i = 0; i < max; i++ ) {
			if (pt.getLayout (i) != 0) {
				if (isDB) {
					Debug.Log ("set:wkList[" + i + "].base_idx:" + wkList [i].base_idx);
				}
				minfo.setLayoutInfo (wkList [i].base_idx, nLayPlace, pt.so_PartsParam.id, tr.gameObject);
			}
		}
		tr.SetParent (folder_comp.transform);
		minfo.setEcBoxInfo ();
		if (isDB) {
			Debug.Log ("パーツセット後");

			i = 0;
			{
				Debug.Log ("MB["+(0+i*5)+"]:" + minfo.getLayoutInfo ((0+i*5)) + " MB[" + (1+i*5) +"]:" + minfo.getLayoutInfo (1+i*5) + " MB[" + (2+i*5) +"]:" + minfo.getLayoutInfo (2+i*5) + " MB[" + (3+i*5) + "]:" + minfo.getLayoutInfo (3+i*5) + " MB[" + (4+i*5) + "]:" + minfo.getLayoutInfo (4+i*5));
			}
			i = 1;
			{
				Debug.Log ("MB["+(0+i*5)+"]:" + minfo.getLayoutInfo ((0+i*5)) + " MB[" + (1+i*5) +"]:" + minfo.getLayoutInfo (1+i*5) + " MB[" + (2+i*5) +"]:" + minfo.getLayoutInfo (2+i*5) + " MB[" + (3+i*5) + "]:" + minfo.getLayoutInfo (3+i*5) + " MB[" + (4+i*5) + "]:" + minfo.getLayoutInfo (4+i*5));
			}
			i = 2;
			{
				Debug.Log ("MB["+(0+i*5)+"]:" + minfo.getLayoutInfo ((0+i*5)) + " MB[" + (1+i*5) +"]:" + minfo.getLayoutInfo (1+i*5) + " MB[" + (2+i*5) +"]:" + minfo.getLayoutInfo (2+i*5) + " MB[" + (3+i*5) + "]:" + minfo.getLayoutInfo (3+i*5) + " MB[" + (4+i*5) + "]:" + minfo.getLayoutInfo (4+i*5));
			}
			i = 3;
			{
				Debug.Log ("MB["+(0+i*5)+"]:" + minfo.getLayoutInfo ((0+i*5)) + " MB[" + (1+i*5) +"]:" + minfo.getLayoutInfo (1+i*5) + " MB[" + (2+i*5) +"]:" + minfo.getLayoutInfo (2+i*5) + " MB[" + (3+i*5) + "]:" + minfo.getLayoutInfo (3+i*5) + " MB[" + (4+i*5) + "]:" + minfo.getLayoutInfo (4+i*5));
			}
			i = 4;
			{
				Debug.Log ("MB["+(0+i*5)+"]:" + minfo.getLayoutInfo ((0+i*5)) + " MB[" + (1+i*5) +"]:" + minfo.getLayoutInfo (1+i*5) + " MB[" + (2+i*5) +"]:" + minfo.getLayoutInfo (2+i*5) + " MB[" + (3+i*5) + "]:" + minfo.getLayoutInfo (3+i*5) + " MB[" + (4+i*5) + "]:" + minfo.getLayoutInfo (4+i*5));
			}
		}
	}

	/// <summary>
	/// Snaps the transform to the board's nearest layout position and returns that position.
	/// </summary>
	public Vector3 setFixedPosition(Transform tr)
	{
        MotherBoardInfo2 tempMinfo = this.MotherBoard.gameObject.GetComponent<MotherBoardInfo2> ();
		int ret = tempMinfo.getNearPosition (tr.localPosition);
        tr.localPosition = tempMinfo.getLayoutPos (ret);

		return tr.localPosition;

	}

	public GameObject getMotherBoard()
	{
		return this.MotherBoard.gameObject;
	}

	public void updateAlertDlgMsg(string errorMsg)
	{
        _PuzzleDollMessageControl.setAlertErrorMessage(errorMsg, 2.0f);
    }

	/// <summary>
	/// Passing null deselects the current part. Selecting a different part is refused while a part
	/// in folder_temp other than obj is in error. Otherwise the previous selection is kept in
	/// lastOne for setDeleteButton, the new one is highlighted and the parts tab opens. Reselecting
	/// the same part only refreshes the text.
	/// </summary>
	public void setNowSelect(GameObject obj)
	{
		if ( obj == null ) {
			if ( nowSelect != null ) {
				PartsStatusInfo ptState = nowSelect.GetComponent<PartsStatusInfo>();
				ptState.setStatusNowSelect(false);
				ptState.changePartsStatusDisp ();
			}
			nowSelect = obj;
			setNowPartsTextInfo(nowSelect);
		} else {
            if (nowSelect != obj)
            {
                if (getTempfolder_isError(obj)) return;
                lastOne = nowSelect;
                if (lastOne != null)
                {
                    PartsStatusInfo ptState = lastOne.GetComponent<PartsStatusInfo>();
                    ptState.setStatusNowSelect(false);
                    ptState.changePartsStatusDisp();
                }
                nowSelect = obj;
                PartsStatusInfo ptState2 = nowSelect.GetComponent<PartsStatusInfo>();
                ptState2.setStatusNowSelect(true);
                ptState2.changePartsStatusDisp();
                setNowPartsTextInfo(nowSelect);
                _DollParam.ClickTabParts();
            }
            else
            {
                setNowPartsTextInfo(obj);
            }
		}
	}

	public GameObject getNowSelect()
	{
		return nowSelect;
	}

    void update_ButtonLinkNum()
    {

        int set_link_num = 0;
		set_link_num = _PartsAssembly.iLinkCountMax;

        _pzButtonComboList.dispNumImage(set_link_num);
    }

    /// <summary>
    /// Fills the parallel lists with one entry per bonus area, each starting off. They stay empty
    /// when bonus areas are not in use.
    /// </summary>
    void initBonusArea()
    {
        areaBonusList.Clear();
        BonusPartsID.Clear();
        isBonusList.Clear();
        isBonusObjects.Clear();

        if ( GlobalUtility.useBonusArea())
        {
            SO_DollBoardParams ndoll = GlobalGameData.getNowSelectDoll();
            for (int i = 0; i < ndoll.MBBonusList.Count; i++)
            {
                areaBonusList.Add(ndoll.MBBonusList[i]);
                BonusPartsID.Add(0);
                isBonusList.Add(false);
                isBonusObjects.Add(null);
            }
        }
    }

	/// <summary>
	/// Unlike checkBonusArea, this only tests whether the bonus would switch on. It changes no
	/// state. The candidate, fitted into wkList but not yet on the board, counts on its cells.
	/// </summary>
	bool checkIsBonusList(int idx, PartsStatusInfo work)
	{
		// partsid starts as the board value at the bonus cell. A candidate cell whose base_idx
		// equals the bonus layoutID replaces it with the candidate's type value from
		// getSettingPartsIndex.
		int partsid = minfo.getLayoutInfo (areaBonusList [idx].layoutID);
		for (int i = 0; i < work.getLayoutSize (); i++) {
			if (work.getLayout (i) != 0 && wkList [i].base_idx == areaBonusList [idx].layoutID) {
				partsid = getSettingPartsIndex (work.so_PartsParam.i_type);
			}
		}

		// A bonus that is already on returns false.
		if (!isBonusList [idx]) {
			//ボーナスがONになる。
			if (GlobalUtility.isAreaBonus (partsid, areaBonusList [idx].typeID)) {
				Debug.Log ("checkIsBonusList true");
				return true;
			}
		}
		Debug.Log ("checkIsBonusList false");
		return false;
	}

	/// <summary>
	/// For each bonus area, tests the value on its cell against the bonus type. Switching on
	/// records the part, sets its addLv, updates its parameters and shows a message. Switching off
	/// resets addLv, restores the parameters with -1 and reapplies link bonuses. While off, the
	/// marker shows only its name label when the cell is empty (value 1) and the plain plus icon
	/// when another part is there.
	/// </summary>
	void checkBonusArea()
    {
		for (int i = 0; i < isBonusList.Count; ++i) {
			int partsid = minfo.getLayoutInfo (areaBonusList [i].layoutID);
			if (!isBonusList [i]) {
				//ボーナスがONになる。
				if (GlobalUtility.isAreaBonus (partsid, areaBonusList [i].typeID)) {
					// On activation, the cell is expected to hold a part object.
					GameObject obj = minfo.getLayoutInfo_partsObj (areaBonusList [i].layoutID);

					PartsStatusInfo ptState = obj.GetComponent<PartsStatusInfo> ();
					setBonusAreaObject (i, areaBonusList [i].layoutID, GlobalUtility.ConvBonusPlusIDtoIconIndexID (areaBonusList [i].typeID));
					isBonusList [i] = true;
					BonusPartsID [i] = ptState.so_PartsParam.id;
					ptState.addLv = GlobalUtility.ConvBonusPlusIDtoIconIndexID (areaBonusList [i].typeID);

					SO_PartsBaseParam tmp = ptState.so_PartsParam;
					GlobalUtility.updateAreaBonusParts (ref tmp, areaBonusList [i].typeID);
					GlobalGameData.set_soPartsDataUpdate (tmp);
					_PuzzleDollMessageControl.setAlertComboMessage ("ボーナスエリア発動です！", 1.0f);
				} else { //ボーナスがONになっていないときの表示

					if (partsid == 1) {//パーツなし
						setBonusAreaObject (i, areaBonusList [i].layoutID, -1);//非表示

					} else {
						setBonusAreaObject (i, areaBonusList [i].layoutID, 0); //配置無し

					}
				}
			} else {
				if (!GlobalUtility.isAreaBonus (partsid, areaBonusList [i].typeID)) {
					isBonusList [i] = false;

					GameObject obj = minfo.getLayoutInfo_partsObj (areaBonusList [i].layoutID);
					if (obj != null) {
						PartsStatusInfo ptState = obj.GetComponent<PartsStatusInfo> ();
						ptState.addLv = 0; //エリアボーナスによるの追加レベル 元に戻す
					}


					int nodeID = searchNodeIndex (BonusPartsID [i]);
					if (nodeID != -1) {
						SO_PartsBaseParam tmp = getParts (searchNodeIndex (BonusPartsID [i]));
						GlobalUtility.updateAreaBonusParts (ref tmp, -1);
						GlobalGameData.set_soPartsDataUpdate (tmp);
						this.checkLinkBonus();
					}

					BonusPartsID [i] = 0;

					if (partsid == 1) {//パーツなし
						setBonusAreaObject (i, areaBonusList [i].layoutID, -1);//非表示

					} else {
						setBonusAreaObject (i, areaBonusList [i].layoutID, 0); //配置無し

					}
				}
			}
		}
    }

    public void createBonusAreaObject(int listID, GameObject obj)
    {
        isBonusObjects[listID] = obj;
    }
	void setBonusAreaObject(int listID, int layoutID, int numIndexID)
	{
		// -1 shows only the name label. 0 and 1 both use the first plus icon, and a higher n uses
		// icon n - 1; for example, 3 picks AreaBonusPlusList[2].
		if (numIndexID == -1) {
			isBonusObjects [listID].SetActive (true);
			isBonusObjects [listID].transform.Find ("BonusName").gameObject.SetActive (true);
			isBonusObjects [listID].transform.Find ("onBonusState").gameObject.SetActive (false);
		} else if (numIndexID == 0) {
			isBonusObjects [listID].SetActive (true);
			isBonusObjects [listID].transform.Find ("BonusName").gameObject.SetActive (false);
			isBonusObjects [listID].transform.Find ("onBonusState").gameObject.SetActive (true);
			isBonusObjects [listID].transform.Find ("onBonusState").GetComponent<Image>().sprite = _PartsDataLists.AreaBonusPlusList[0];
		} else {
			isBonusObjects [listID].SetActive (true);
			isBonusObjects [listID].transform.Find ("BonusName").gameObject.SetActive (false);
			isBonusObjects [listID].transform.Find ("onBonusState").gameObject.SetActive (true);
			isBonusObjects [listID].transform.Find ("onBonusState").GetComponent<Image>().sprite = _PartsDataLists.AreaBonusPlusList[numIndexID-1];
		}
	}

	public GameObject getLastOne()
	{
		return lastOne;
	}
	private void setNowPartsTextInfo(GameObject obj)
	{
		if (obj != null) {
			PartsStatusInfo ptState = obj.GetComponent<PartsStatusInfo> ();
			SO_PartsBaseParam so_params = ptState.getSOPartsParam ();
			MenuTextInfo txtPtInfo = TextPartsInfo.GetComponent<MenuTextInfo> ();
			txtPtInfo.updatePartsInfo (so_params);
		} else {
			MenuTextInfo txtPtInfo = TextPartsInfo.GetComponent<MenuTextInfo> ();
			txtPtInfo.updatePartsInfo (null);
		}
		// Refreshes the board text; once loading has finished it also recalculates the parameters.
		checkMoterBoardTextInfo ();
	}

	private void checkMoterBoardTextInfo()
	{
		MenuTextInfo txtPtInfo = TextPartsInfo.GetComponent<MenuTextInfo> ();
		txtPtInfo.updateDollInfo (this.gameObject, folder_comp);

		if (isLoad) {
			setPartsPrefab_ShowParam ();
			setDollPrefab_ShowParam ();
		}
	}

	/// <summary>
	/// Rebuilds the doll's PartsOnBoard from folder_comp. Parts on the old board get i_usedID
	/// cleared and go through clearUserDataModelParts. Any base part still marked with this doll's
	/// id is then freed. Finally each placed part is recorded and marked as used by this doll. With
	/// execSave true, the doll's totals and board also go to the server.
	/// </summary>
	public void saveCompleteParts(bool execSave = true)
	{
		int i;
		for (i = 0; i < GlobalGameData.getNowSelectDoll ().PartsOnBoard.Count; i++) {
			partsOnBoardInfo onboardInfo = GlobalGameData.getNowSelectDoll ().PartsOnBoard [i];
			if (onboardInfo.i_PartsID > 0) {
				partsOnBoardInfo chkInfo = GlobalGameData.getNowSelectDoll ().PartsOnBoard [i];
				SO_PartsBaseParam tmpparam = GlobalGameData.SearchNowListParts (chkInfo.i_PartsID);
				if (tmpparam != null) {
					tmpparam.i_usedID = 0;
					GlobalGameData.clearUserDataModelParts(tmpparam);
				}
			}
		}

		GlobalGameData.getNowSelectDoll ().PartsOnBoard.Clear ();

		SO_DollBoardParams dollboardParam = GlobalGameData.getNowSelectDoll ();
		for (i = 0; i < GlobalGameData.GetBasePartsNum(); i++) {
            SO_PartsBaseParam chkparam = GlobalGameData.GetBasePartsParam(i);
            if (chkparam.i_usedID == dollboardParam.i_id) {
				chkparam.i_usedID = 0;//一旦空いてるという状態にしておく。
			}
		}


		partsOnBoardInfo movingParts = new partsOnBoardInfo();
		movingParts.i_PartsID = 0;
		{
			int childCount = folder_comp.transform.childCount;
			for (i = 0; i < childCount; ++i) {
				Transform child = folder_comp.transform.GetChild (i);
				PartsStatusInfo ptStatus = child.gameObject.GetComponent<PartsStatusInfo> ();
				movingParts.i_PartsID = ptStatus.so_PartsParam.id;
				movingParts.i_SetID = ptStatus.setMBID;
				movingParts.i_SerialNo = partsSerialNo++;
				movingParts.f_combo = ptStatus.combo;
				movingParts.b_Status = false;
				dollboardParam.PartsOnBoard.Add (movingParts);

				ptStatus.so_PartsParam.i_usedID = dollboardParam.i_id; //使っているドール
				GlobalGameData.setUserDataModelParts(ptStatus.so_PartsParam);
			}
		}
        if (execSave)
        {
            SetUserDataModelDoll();
            _pzBoardInfo.saveBoardInfo();
        }
		// Connector checks and the parameter display run after the entries are rebuilt.
		_PartsAssembly.CheckConnector (folder_comp);

		setDollPrefab_ShowParam ();
		update_ButtonLinkNum ();
		SetFixedTabChange ();
	}

	private void loadCompleteParts()
	{
		int i;

		int max = GlobalGameData.getNowSelectDoll().PartsOnBoard.Count;

		partsOnBoardInfo movingParts = new partsOnBoardInfo();
		for (i = 0; i < max; i++) {
			movingParts = GlobalGameData.getNowSelectDoll ().PartsOnBoard [i];
			// Entries whose part is no longer in the current list are skipped.
			SO_PartsBaseParam baseParam = GlobalGameData.SearchNowListParts (movingParts.i_PartsID);
            if (baseParam != null)
            {
                int id = _PuzzleSortControl.searchPartsIndex(movingParts.i_PartsID);
                // loadGameObjectNewParts returns null when the node is already created, which
                // leaves that entry unplaced.
                GameObject newParts = loadGameObjectNewParts (id);
				if (newParts != null) {
					setNewPartsInfo (movingParts, newParts);
				} else {
					Debug.Log ("newParts is null!?");
				}
			}
		}

		loadDefaultSort ();
		setNowSelect (null);
	}

	private void loadDefaultSort()
	{
		// Ceiling division: 7 parts at 2 per row give 3, then 4 rows.
		int colum = getNumParts() / xScrListNum;
		if (getNumParts() > colum * xScrListNum) {
			colum++;
		}

		_InfinitScroll_MultiIcons.gameObject.SetActive (true);
		_InfiniteScroll.InitItems (colum, updateIconListStatus);
		// Ratio of visible height to list height, used for the scroll bar.
		scrollBarDispListNum = _InfinitScroll_MultiIcons.sizeDelta.y / _InfinitItemPartsList.sizeDelta.y;


		StartCoroutine (loadDefaultSortCR());
	}

	private IEnumerator loadDefaultSortCR()
	{
		// Waits half a second before applying the saved filter and sort.
		yield return new WaitForSeconds (0.5f);
		_PuzzleSortControl.SortDialog.LoadFilterAndSort ();
		_PuzzleSortControl.SortDialog.ExecuteSortAndFilter ();
        initSortItems(0);
    }

	/// <summary>
	/// Builds a placed part for list index nID unless its node is already created. The part is
	/// checked where it was created. When it is not in error, it is parented to folder_comp, and
	/// the caller sets its real position through setNewPartsInfo.
	/// </summary>
	private GameObject loadGameObjectNewParts( int nID )
	{
		SO_PartsBaseParam so_parts = getParts (nID);
		partsSortListInfo ctrl = this.getNode (so_parts.id, nID);
		if (!ctrl.isCreated) {
			Transform tr = folder_temp.transform;
			GameObject newParts = this.PartsCreateResource (so_parts, tr);

			DragParts script = newParts.GetComponent<DragParts> ();
			EventParts evtParts = newParts.GetComponent<EventParts> ();
            Button btn = newParts.GetComponent<Button>();


			//スクリプトを有効化（つまりこのドールは使われている状態になっている）。
			script.enabled = true;
			evtParts.enabled = true;
            btn.enabled = true;




			PartsStatusInfo setInfo = newParts.GetComponent<PartsStatusInfo> ();
			if (setInfo != null) {
				setInfo.setCreatePartsCtrl (nID, this.gameObject);
                this.setconnectPartsImage(newParts);
            } else {
				Debug.Log ("PartsStatusInfo is null!?");
			}

			setNowSelect (newParts);

			// Marks the node created so the same part cannot be built twice.
			_PuzzleSortControl.setNodeCreateState (setInfo.so_PartsParam.id, nID, true);

			if (setInfo.nowStatus != PartsStatusInfo.ptState.error) {
				MotherBoardInfo2 tempMinfo = getMotherBoard ().GetComponent<MotherBoardInfo2> ();
				int pos = tempMinfo.getNearPosition (this.gameObject.transform.localPosition);
				setInfo.setPartsIdx (pos);
				newParts.transform.SetParent (folder_comp.transform);
				tempMinfo.setEcBoxInfo ();

				setNowPartsTextInfo (newParts);
				setInfo.changePartsStatusDisp ();
			}
			return newParts;
		}
		Debug.Log ("既にこのパーツは使った模様");
		return null;
	}


	/// <summary>
	/// Builds a part for list index nID under folder_temp, discarding the first part already there
	/// after freeing its node and board cells. With isEffect set and no error, the part is placed
	/// at once: it takes the board index nearest this menu's local position, and type 1 gets
	/// settingEc. The drop effect then plays and the board entries are rebuilt without a server
	/// save. Returns null when the node is already created.
	/// </summary>
	public GameObject createGameObjectNewParts( int nID, bool isEffect = false)
    {
		SO_PartsBaseParam so_parts = getParts (nID);
		partsSortListInfo ctrl = this.getNode (so_parts.id, nID);
		if (!ctrl.isCreated) {
			Transform tr = folder_temp.transform;
			int childCount = tr.childCount;
			if (childCount > 0) {//一つ作ったら次を作ろうとしたときは一つ目は消す
				Transform child = tr.GetChild (0);
				int nNodeIndex = child.GetComponent<PartsStatusInfo> ().nNodeIndex;
				_PuzzleSortControl.setNodeCreateState (child.GetComponent<PartsStatusInfo> ().so_PartsParam.id, nNodeIndex, false);
				minfo.removeLayoutInfo (child.gameObject);
				setNowSelect (null);

				DestroyImmediate (child.gameObject);
			}

			GameObject newParts = this.PartsCreateResource (so_parts, tr);
            DragParts script = newParts.GetComponent<DragParts> ();
			EventParts evtParts = newParts.GetComponent<EventParts> ();
            Button btn = newParts.GetComponent<Button>();

			//スクリプトを有効化（つまりこのドールは使われている状態になっている）。
			script.enabled = true;
			evtParts.enabled = true;
            btn.enabled = true;
			setNowSelect (newParts);
            PartsStatusInfo setInfo = newParts.GetComponent<PartsStatusInfo> ();
			if (setInfo != null) {
				setInfo.setCreatePartsCtrl (nID, this.gameObject);
                this.setconnectPartsImage(newParts);
				_PuzzleSortControl.setNodeCreateState (setInfo.so_PartsParam.id, nID, true);
			} else {
				Debug.Log ("PartsStatusInfo is null!?");
                return null;
			}
			if (isEffect && setInfo.nowStatus != PartsStatusInfo.ptState.error ) {
				MotherBoardInfo2 tempMinfo = getMotherBoard ().GetComponent<MotherBoardInfo2> ();
				int pos = tempMinfo.getNearPosition (this.gameObject.transform.localPosition);
				setInfo.setPartsIdx (pos);
				newParts.transform.SetParent (folder_comp.transform);
				tempMinfo.setEcBoxInfo ();
				if (setInfo.so_PartsParam.i_type == 1) {
					setInfo.setPartsStatus (PartsStatusInfo.ptState.settingEc);
				}

				setNowPartsTextInfo (newParts);
				setInfo.changePartsStatusDisp ();
				setEffectpartsData_Process (newParts.transform, setInfo);

                // 組み立て画面起動直後冗長で攻撃力上がるバグ
                update_puzzleStatus ();
				saveCompleteParts (false);
			}

			return newParts;
		}
		Debug.Log ("既にこのパーツは使った模様");
		return null;
	}

    /// <summary>
    /// Same as the index version, for parameters with no list node; the node index is stored as -1.
    /// </summary>
    public GameObject createGameObjectNewParts(SO_PartsBaseParam so_partsparam, bool isEffect)
    {

        if (so_partsparam == null )
        {
            Debug.Log("so_partsparam is null!?");
            return null;
        }

        Transform tr = folder_temp.transform;
        int childCount = tr.childCount;
        if (childCount > 0)
        {//一つ作ったら次を作ろうとしたときは一つ目は消す
            Transform child = tr.GetChild(0);
            int nNodeIndex = child.GetComponent<PartsStatusInfo>().nNodeIndex;
            _PuzzleSortControl.setNodeCreateState(child.GetComponent<PartsStatusInfo>().so_PartsParam.id, nNodeIndex, false);
            minfo.removeLayoutInfo(child.gameObject);
            setNowSelect(null);

            DestroyImmediate(child.gameObject);
        }

        GameObject newParts = this.PartsCreateResource(so_partsparam, tr);
        DragParts script = newParts.GetComponent<DragParts>();
        EventParts evtParts = newParts.GetComponent<EventParts>();
        Button btn = newParts.GetComponent<Button>();

        //スクリプトを有効化（つまりこのドールは使われている状態になっている）。
        script.enabled = true;
        evtParts.enabled = true;
        btn.enabled = true;
        setNowSelect(newParts);
        PartsStatusInfo setInfo = newParts.GetComponent<PartsStatusInfo>();
        if (setInfo != null)
        {
            setInfo.setCreatePartsCtrl(-1, this.gameObject);
            this.setconnectPartsImage(newParts);
			_PuzzleSortControl.setNodeCreateState(setInfo.so_PartsParam.id, -1, true);
        }
        else
        {
            Debug.Log("PartsStatusInfo is null!?");
            return null;
        }
        if (isEffect && setInfo.nowStatus != PartsStatusInfo.ptState.error)
        {
            MotherBoardInfo2 tempMinfo = getMotherBoard().GetComponent<MotherBoardInfo2>();
            int pos = tempMinfo.getNearPosition(this.gameObject.transform.localPosition);
            setInfo.setPartsIdx(pos);
            newParts.transform.SetParent(folder_comp.transform);
            tempMinfo.setEcBoxInfo();
            if (setInfo.so_PartsParam.i_type == 1)
            {
                setInfo.setPartsStatus(PartsStatusInfo.ptState.settingEc);
            }

            setNowPartsTextInfo(newParts);
            setInfo.changePartsStatusDisp();
            setEffectpartsData_Process(newParts.transform, setInfo);

            // 組み立て画面起動直後冗長で攻撃力上がるバグ
            update_puzzleStatus();
            saveCompleteParts(false);
        }

        return newParts;
    }

    /// <summary>
    /// Places a part at board index i_SetID, with column = i_SetID % 7 and row = i_SetID / 7, at 64
    /// units per cell around the centre and y pointing up. Example: 17 is row 2, column 3, so the
    /// part goes to (0, 64); 24 goes to (0, 0).
    /// </summary>
    private void setNewPartsInfo(partsOnBoardInfo ptInfo, GameObject newParts)
	{
		Vector3 v3 = Vector3.zero;

		int Wlen = ptInfo.i_SetID / 7;
		int Hlen = ptInfo.i_SetID % 7;

		v3.x = (Hlen - 3) * 64;
		v3.y = (Wlen - 3) * 64 * (-1);

		newParts.transform.localPosition = v3;
		v3 = Vector3.zero;
		newParts.transform.localEulerAngles = v3;
		newParts.transform.SetParent (folder_comp.transform);

		PartsStatusInfo setPart = newParts.GetComponent<PartsStatusInfo> ();

		minfo = this.MotherBoard.gameObject.GetComponent<MotherBoardInfo2> ();

        int i, j;
		int r = 0;
		if (r < 0) {
			r *= -1;
		}

		setPart.nRot = 0.0f;
		for (i = 0; i < r; i++) {
			setPart.setRotate ();
		}

		// The same centred 5x5 write as in Rebuild_LayoutInfo records the part's cells on the
		// board.
		int nLayPlace = 3;
		nLayPlace = getSettingPartsIndex (setPart.so_PartsParam.i_type);

		int WT = Hlen - 2;
		int HT = Wlen - 2;
		int m = 0;
		int sn = 0;
		for (i = HT; i < HT + 5; i++) {
			m = 0;
			if (i >= 0 && i < 7) {
				for (j = WT; j < WT + 5; j++) {
					if (j >= 0 && j < 7) {
						if (setPart.getLayout (sn * 5 + m) != 0) {
							int z = i * 7 + j;
							minfo.setLayoutInfo (z, nLayPlace, setPart.so_PartsParam.id, newParts);
						}
					}
					m++;
				}
			}
			sn++;
		}
		// Marks the part placed and stores its index; the status visuals are not refreshed here.
		setPart.setPartsStatus(PartsStatusInfo.ptState.setting);
		setPart.setPartsIdx (ptInfo.i_SetID);
		minfo.setEcBoxInfo ();
	}

	/// <summary>
	/// Returns temp object is error 
	/// </summary>
	/// <returns><c>true</c>, if temp object isError <c>false</c> otherwise.</returns>
	/// <param name="myObj">temp object</param>
	public bool getTempfolder_isError(GameObject myObj)
	{//もしも、tempObjectに子がいるなら、子のステータスをエラーにする
		PuzzleMenu pzMenu 	= this.gameObject.GetComponent<PuzzleMenu> ();
		if (pzMenu.folder_temp.transform.childCount > 0) {
			int childCount = pzMenu.folder_temp.transform.childCount;
			for (int i = 0; i < childCount; ++i) {
				Transform chk = pzMenu.folder_temp.transform.GetChild(0);
				if (chk.gameObject != myObj) {
					PartsStatusInfo ptInfo = chk.gameObject.GetComponent<PartsStatusInfo> ();
					if (ptInfo.getPartsStatus () == PartsStatusInfo.ptState.error) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Marks every placed part as setting, refreshes its visuals, then updates the board's power
	/// info.
	/// </summary>
	private void reset_PartsColorStatus()
	{
		int i;

		{
			Transform tr = folder_comp.transform;
			int childCount = tr.childCount;
			for ( i = 0; i < childCount; ++i ) {
				Transform chk = tr.GetChild (i);
				PartsStatusInfo status = chk.gameObject.GetComponent<PartsStatusInfo> ();

				if (status != null) {
					PartsStatusInfo.ptState pts = PartsStatusInfo.ptState.setting;
					status.setPartsStatus (pts);
					status.changePartsStatusDisp ();
				}
			}
		}

		minfo = this.MotherBoard.gameObject.GetComponent<MotherBoardInfo2> ();
		minfo.setEcBoxInfo ();
	}

    public void setEffectpartsData_Process(Transform actObj, PartsStatusInfo _info)
    {
        //画像の動きが最初のタイミングから適応されていなかったので
        //エフェクト画面終了次第コンボチェックが入るように関数分割
        
        setEndDraggedPartsEffect(actObj);

        // The drop effect starts first, then the part's bullets spawn.
        PartsBulletManager.SpawnPartsBullets(_info);
    }

	/// <summary>
	/// The clone copies the icon's position, size, sprite and scale. It then scales down from 2x to
	/// that scale while its alpha rises from 0 to 1 over m_effectTime.
	/// </summary>
	private void setEndDraggedPartsEffect(Transform setParts)
	{
		//IconPrefabが共用で表示ができないのでプレハブを作成してから行う
		Transform setIcon_Image 	= setParts.Find ("parts/Image00");
		GameObject endGameObject 	= (GameObject)GameObject.Instantiate (SetIconEffectObject);
		GameObject iconFinish    	= endGameObject.transform.Find ("setIconEffect").gameObject;

		endGameObject.transform.SetParent (folder_effwork.transform);
		endGameObject.transform.localEulerAngles = setParts.localEulerAngles;
        endGameObject.transform.localScale 	= Vector3.one;
		endGameObject.transform.localPosition= setParts.localPosition;

		//マザーボードのパーツに見立てる
		iconFinish.transform.localPosition 	= setIcon_Image.localPosition;
		iconFinish.GetComponent<RectTransform> ().sizeDelta = setIcon_Image.GetComponent<RectTransform> ().sizeDelta;
		iconFinish.GetComponent<Image> ().sprite 			= setIcon_Image.GetComponent<Image> ().sprite;

		iconFinish.transform.localScale 	= setIcon_Image.localScale;

		iconFinish.GetComponent<uTools.uTweenScale> ().Reset ();
		iconFinish.GetComponent<uTools.uTweenScale> ().enabled = true;
		iconFinish.GetComponent<uTools.uTweenScale> ().duration = m_effectTime;
		iconFinish.GetComponent<uTools.uTweenScale> ().from = new Vector3 (2f, 2f, 2f);
		iconFinish.GetComponent<uTools.uTweenScale> ().to = setIcon_Image.localScale;
		iconFinish.GetComponent<uTools.uTweenScale> ().Play (uTools.PlayDirection.Forward);

		iconFinish.GetComponent<uTools.uTweenAlpha> ().Reset ();
		iconFinish.GetComponent<uTools.uTweenAlpha> ().enabled = true;
		iconFinish.GetComponent<uTools.uTweenAlpha> ().duration = m_effectTime;
		iconFinish.GetComponent<uTools.uTweenAlpha> ().from = 0f;
		iconFinish.GetComponent<uTools.uTweenAlpha> ().to = 1.0f;
		iconFinish.GetComponent<uTools.uTweenAlpha> ().Play (uTools.PlayDirection.Forward);

	}

    public bool getIsPinch()
    {
        return m_isPinch;
    }

    public void setIsPinch(bool bset)
    {
        m_isPinch = bset;
    }

	/// <summary>
	/// Maps a part type to the value stored in board cells: 1 to 4, 2 to 2, 3 to 6, 4 to 7, 5 to 8,
	/// 6 to 9, and anything else to 3. None of these is 1, the empty-cell value.
	/// </summary>
	private int getSettingPartsIndex(int parts_type)
	{
        int ret;
		if ( parts_type == 2 )
		{
			ret = 2;
		}
		else if ( parts_type == 1 )
		{
			ret = 4;
		}
        else if (parts_type == 6)
        {
            ret = 9;
        }
        else if (parts_type == 5)
        {
            ret = 8;
        }
        else if (parts_type == 4)
        {
            ret = 7;
        }
        else if (parts_type == 3)
        {
            ret = 6;
        }
        else
        {
			ret = 3;
		}
        return ret;
	}

	/// <summary>
	/// While set, dragged parts tilt -20 degrees on x when the board moves; clearing the flag
	/// resets their angles.
	/// </summary>
	public void setKariOki(bool bset)
	{
		isKariOki = bset;
		if (isKariOki) {
			if (this.folder_temp.transform.childCount > 0) {
				Vector3 r = Vector3.zero;
				if (GlobalUtility.isMovingMotherBoard()) {
					r.x = -20f;
				}
				for (int i = 0; i < this.folder_temp.transform.childCount; i++) {

					this.folder_temp.transform.GetChild (i).localEulerAngles = r;
				}
			}
		} else {
			if (this.folder_temp.transform.childCount > 0) {
				Vector3 r = Vector3.zero;
				for (int i = 0; i < this.folder_temp.transform.childCount; i++) {
					this.folder_temp.transform.GetChild (i).localEulerAngles = r;
				}
			}
		}
	}

	public bool getKariOki()
	{
		return isKariOki;
	}

	/// <summary>
	/// Instantiates the prefab named by the part's connect ID and resets its transform. It attaches
	/// the parameters after a combo bonus update with factor 1 and level 0. Drag, events and the
	/// button start disabled, and the callers enable them.
	/// </summary>
	private GameObject PartsCreateResource( SO_PartsBaseParam item, Transform trParent)
	{
        GameObject loadParts = Resources.Load (GlobalGameData.GetPartsResourceName(item.i_ConnectID)) as GameObject;
		GameObject partsBox = UnityEngine.Object.Instantiate (loadParts, Vector3.zero, Quaternion.identity) as GameObject;
		partsBox.name = item.s_PartsName;
		partsBox.transform.SetParent (trParent);
		partsBox.transform.localPosition = new Vector3 (0.0f, 0.0f, 0.0f);
        partsBox.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
		partsBox.transform.localEulerAngles = new Vector3 (0.0f, 0.0f, 0.0f);
		// Init_SO_Param later overwrites typeID from the parameters.
		partsBox.gameObject.GetComponent<PartsStatusInfo> ().typeID = 2;
		partsBox.gameObject.GetComponent<PartsStatusInfo> ().enabled = true;
		GlobalUtility.updateComboBonusParts (ref item, 1.0f, 0);
		partsBox.gameObject.GetComponent<PartsStatusInfo> ().so_PartsParam = item;

		setPartsImage (partsBox);
		partsBox.gameObject.GetComponent<DragParts> ().enabled = false;
		partsBox.gameObject.GetComponent<EventParts> ().enabled = false;
        partsBox.gameObject.GetComponent<Button>().enabled = false;

		return partsBox;
	}

	/// <summary>
	/// Creates the connector game object.
	/// </summary>
	/// <param name="v">V.</param>
	/// <param name="rot">Rot.</param>
	/// <param name="ParentGameObject">Parent game object.</param>
   
	private void CreateConnectorGameObject(Vector3 v, float rot, Transform ParentGameObject,ConnectorInfo Info)
    {
        // Each marker is named "x_y" after its connector cell.
        GameObject obj = (GameObject)Instantiate(_PartsDataLists.partImageConnectorGameObject);
        obj.name = Info.x.ToString() + "_" + Info.y.ToString();
        obj.transform.SetParent(ParentGameObject);
        obj.transform.localPosition = v;
        obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, rot));
    }

    /// <summary>
    /// Adds one marker per connector under "partsRare", rotated on z to face its side and offset by
    /// 12, 52 or 64 units depending on the shape and cell. Example: for shape 1, cell (0, -1) gets
    /// rotation 0 at y -12, and (-1, 0) gets 90 at x 12. Cells not listed keep position 0 and
    /// rotation 0.
    /// </summary>
    private void setconnectPartsImage(GameObject obj)
    {
        SO_PartsBaseParam so_PartsParam = obj.gameObject.GetComponent<PartsStatusInfo>().so_PartsParam;
        PartsStatusInfo partsStaNfo = obj.gameObject.GetComponent<PartsStatusInfo>();

        Transform okisaki = obj.transform.Find("partsRare");
        // Returns before creating any markers when no connector data was loaded.
        if(partsStaNfo.connectList == null)
        {
            return;
        }
        int MaxIndex = partsStaNfo.connectList.list.Count - 1;

        partsStaNfo.ConnectGameObj = okisaki.gameObject;
        if (so_PartsParam.shape_id == 2)
        {
            foreach (ConnectorInfo Info in partsStaNfo.connectList.list)
            {
                Vector3 pos = new Vector3(0.0f, 0.0f,0.0f);
                float Rot = 0;

                if(Info.x == 0 && Info.y == -2)
                {
                    Rot = 0;
                }

                else if ((Info.x == -1 && Info.y == 0) || (Info.x == -1 && Info.y == -1))
                {
                    Rot = 90;
                }

                else if (Info.x == 0 && Info.y == 1)
                {
                    Rot = 180;
                }

                else if ((Info.x == 1 && Info.y == 0) || (Info.x == 1 && Info.y == -1))
                {
                    Rot = 270;
                }

                if (Info.x == -1 && Info.y == -1)  {
                    pos.x = 12;
                    pos.y = 64;
                }

                else if(Info.x == 1 && Info.y == -1)
                {
                    pos.x = -12;
                    pos.y = 64;
                }

                else if (Info.x == 0 && Info.y == -2)
                {
                    pos.y = 52;
                }

                else if(Info.x == -1 && Info.y == 0)
                {
                    pos.x = 12;
                }

                else if(Info.x == 0 && Info.y == 1)
                {
                    pos.y = 12;
                }

                else if (Info.x == 1 && Info.y == 0)
                {
                    pos.x = -12;
                }
                CreateConnectorGameObject(pos, Rot, okisaki,Info);
            }

            
        }

        else if (so_PartsParam.shape_id == 3)
        {
            foreach (ConnectorInfo Info in partsStaNfo.connectList.list)
            {
                Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);

                float Rot = 0;

                if ((Info.x == 0 && Info.y == -1) || (Info.x == 1 && Info.y == -1))
                {
                    Rot = 0;
                }

                else if (Info.x == -1 && Info.y == 0)
                {
                    Rot = 90;
                }

                else if ((Info.x == 0 && Info.y == 1) || (Info.x == 1 && Info.y == 1))
                {
                    Rot = 180;
                }
                else if (Info.x == 2 && Info.y == 0)
                {
                    Rot = 270;
                }

                if (Info.x == 2 && Info.y == 0)
                {
                    pos.x = 52;
                }

                else if (Info.x == 1 && Info.y == -1)
                {
                    pos.x = 64;
                    pos.y = -12;
                }

                else if (Info.x == 2 && Info.y == 1)
                {
                    pos.x = 52;
                    pos.y = 12;
                }

                else if (Info.x == 0 && Info.y == -1)
                {
                    pos.y = -12;
                }

                else if (Info.x == -1 && Info.y == 0)
                {
                    pos.x = 12;
                }

                else if (Info.x == 0 && Info.y == 1)
                {
                    pos.y = 12;
                }

                else if (Info.x == 1 && Info.y == 1)
                {
                    pos.y = 12;
                    pos.x = 64;
                }
                CreateConnectorGameObject(pos, Rot, okisaki, Info);
            }
        }

        else if (so_PartsParam.shape_id == 4)
        {
            foreach (ConnectorInfo Info in partsStaNfo.connectList.list)
            {
                Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);

                float Rot = 0;

                if ((Info.x == 1 && Info.y == -2) || (Info.x == 0 && Info.y == -2))
                {
                    Rot = 0;
                }

                else if ((Info.x == -1 && Info.y == -1) || (Info.x == -1 && Info.y == 0))
                {
                    Rot = 90;
                }

                else if ((Info.x == 0 && Info.y == 1) || (Info.x == 1 && Info.y == 1))
                {
                    Rot = 180;
                }
                else if ((Info.x == 2 && Info.y == -1) || (Info.x == 2 && Info.y == 0))
                {
                    Rot = 270;
                }
                if (Info.x == 1 && Info.y == -2)
                {
                    pos.y = 52;
                }

                else if (Info.x == 0 && Info.y == -2)
                {
                    pos.x = -64;
                    pos.y = 52;
                }

                else if (Info.x == -1 && Info.y == -1)
                {
                    pos.x = -52;
                    pos.y = 64;
                }

                else if (Info.x == -1 && Info.y == 0)
                {
                    pos.x = -52;
                }

                else if (Info.x == 2 && Info.y == -1)
                {
                    pos.y = 64;
                    pos.x = -12;
                }

                else if (Info.x == 0 && Info.y == 1)
                {
                    pos.x = -64;
                    pos.y = 12;
                }

                else if (Info.x == 1 && Info.y == 1)
                {
                    pos.y = 12;
                }

                else if (Info.x == 2 && Info.y == 0)
                {
                    pos.x = -12;
                }
               
                CreateConnectorGameObject(pos, Rot, okisaki, Info);
            }
        }

        else if (so_PartsParam.shape_id == 1)
        {
            foreach (ConnectorInfo Info in partsStaNfo.connectList.list)
            {
                Vector3 pos = new Vector3(0.0f, 0.0f, 0.0f);

                float Rot = 0;
                   
                if(Info.x == 0 && Info.y == -1)
                {
                    Rot = 0;
                    pos.y = -12;
                }
                else if(Info.x == -1 && Info.y == 0)
                {
                    Rot = 90;
                    pos.x = 12;
                }
                else if(Info.x == 0 && Info.y == 1)
                {
                    Rot = 180;
                    pos.y = 12;

                }
                else if(Info.x == 1 && Info.y == 0)
                {
                    Rot = 270;
                    pos.x = -12;

                }
                CreateConnectorGameObject(pos, Rot, okisaki, Info);

            }
        }
    }

    /// <summary>
    /// Does nothing unless the special icon mode is on.
    /// </summary>
    public void setPartsImage(GameObject obj)
	{
		SO_PartsBaseParam so_params = obj.gameObject.GetComponent<PartsStatusInfo>().so_PartsParam;


        Transform tr00 = obj.transform.Find("parts");
		Transform tr01 = obj.transform.Find("parts/Image00");
		Transform img_setable = obj.transform.Find("floating/Image_a00");
		Transform img_electric = obj.transform.Find("electric/Image_a00");
        Transform img_selecting = obj.transform.Find("selecting/Image_a00");
        Transform img_partsRare = obj.transform.Find("partsRare/ImageRare");
        Transform img_partsEvent = obj.transform.Find("parts/ImageEvent");

		if (tr00 == null)
		{
			Debug.Log("tr00 is null");
		}
		if (tr01 == null)
		{
			Debug.Log("tr01 is null");
		}

        //パーツのレイアウトID
        if (GlobalUtility.isIconPartsSpecial())
        {
            float bay = 1.15f;
            float selectBayAdd = 2.64f;
            float selectBayAddM = 2.9f;

            bool bConnectRare = false;

            int listID = GlobalUtility._getPartsDetailType(so_params.shape_id, so_params.i_type);
            List<int> iconList = GlobalUtility._getParts2DetailType(so_params.shape_id, so_params.i_type, so_params.i_Rare);
            // A nonzero connect ID switches to the rarity icon from master data and shows the rare
            // frame.
            if (so_params.i_ConnectID != 0)
            {
                bConnectRare = true;
            }
            if (listID >= _PartsDataLists.m_PartsImageTypeList.Count)
            {
                Debug.Log("layoutID Error!!:" + listID + " List.Count:" + _PartsDataLists.m_PartsImageTypeList.Count + " shape:" + so_params.shape_id + " type:" + so_params.i_type);
            }
            if (bConnectRare == true)
            {
                tr01.GetComponent<Image>().sprite = pzIconImageManager.getIconImage(GetPuzzleSpriteName(ModelManager.MasterDataModel.GetParts(so_params.i_masterID).icon, so_params));

            }
            else
            {
                tr01.GetComponent<Image>().sprite = _PartsDataLists.m_PartsImageTypeList[listID];
            }
            tr01.localPosition = GlobalUtility.v_PartsLayoutOffset[listID];
            Vector2 _partsSize = GlobalUtility._getPartsRectSize(so_params.shape_id, so_params.i_type);
            
            tr01.localScale = new Vector3(bay, bay, 1.0f);
            tr01.GetComponent<Image>().preserveAspect = true;
            tr01.GetComponent<RectTransform>().sizeDelta = _partsSize;

            img_setable.localPosition = GlobalUtility.v_PartsLayoutOffset[listID];
            img_setable.localScale = new Vector3(bay , bay, 1.0f);

            img_setable.GetComponent<RectTransform>().sizeDelta = _partsSize;

            if (bConnectRare == true)
            {
                int rarelistID = iconList[1];
                img_partsRare.GetComponent<Image>().sprite = _PartsDataLists.m_PartsImageTypeList[rarelistID];
                img_partsRare.localScale = new Vector3(bay, bay, 1.0f);
                img_partsRare.transform.localPosition = tr01.transform.localPosition;
                img_partsRare.GetComponent<Image>().preserveAspect = true;
                img_partsRare.GetComponent<RectTransform>().sizeDelta = _partsSize;
            }
            else
            {
                img_partsRare.gameObject.SetActive(false);
            }

            // Shape 1 enlarges the selection frame by 2.9 and other shapes by 2.64, both at scale
            // 0.45.
            if (so_params.shape_id == 1)
            {
                img_selecting.GetComponent<RectTransform>().localPosition = tr01.GetComponent<RectTransform>().localPosition;
                img_selecting.GetComponent<RectTransform>().sizeDelta = tr01.GetComponent<RectTransform>().sizeDelta * selectBayAddM;
                img_selecting.GetComponent<RectTransform>().localScale = Vector3.one * 0.45f;
            }
            else
            {
                img_selecting.GetComponent<RectTransform>().localPosition = tr01.GetComponent<RectTransform>().localPosition;
                img_selecting.GetComponent<RectTransform>().sizeDelta = tr01.GetComponent<RectTransform>().sizeDelta * selectBayAdd;
                img_selecting.GetComponent<RectTransform>().localScale = Vector3.one * 0.45f;
            }

            // Null, empty and the text "null" all mean no event icon.
            if (so_params.eventIconName != string.Empty && so_params.eventIconName != null && so_params.eventIconName != "null")
            {
                img_partsEvent.GetComponent<Image>().sprite = _PartsDataLists.getEventIcon(so_params.eventIconName);
                img_partsEvent.gameObject.SetActive(true);
            }
            else
            {
                img_partsEvent.gameObject.SetActive(false);
            }

            if (so_params.shape_id == 2)
            {
                img_electric.localPosition = tr01.localPosition;
                img_electric.localScale = new Vector3(bay, bay * 2, 1.0f);
                //Eventアイコンのみ縦に下がっていたのでLinkコネクトアイコンに合わせて補正を掛けるように修正。
                img_partsEvent.localPosition = new Vector3(img_partsEvent.localPosition.x, img_partsEvent.localPosition.y + 64,img_partsEvent.localPosition.z);

            }
            else if (so_params.shape_id == 3)
            {
                img_electric.localPosition = tr01.localPosition;
                img_electric.localScale = new Vector3(bay * 2, bay, 1.0f);
            }
            else if (so_params.shape_id == 4)
            {
                img_electric.localPosition = tr01.localPosition;
                img_electric.localScale = new Vector3(bay * 2, bay * 2, 1.0f);
                //Eventアイコンのみ横に下がっていたのでLinkコネクトアイコンに合わせて補正を掛けるように修正。
                img_partsEvent.localPosition = new Vector3(img_partsEvent.localPosition.x - 64, img_partsEvent.localPosition.y + 64, img_partsEvent.localPosition.z);
            }
        }
	}

    /// <summary>
    /// Strips "icon_" and "_rare" followed by the rarity; for example, "icon_abc_rare3" with i_Rare
    /// 3 gives "abc".
    /// </summary>
    private string GetPuzzleSpriteName(string name, SO_PartsBaseParam param)
    {
        string tmp = name.Replace("icon_", string.Empty).Replace("_rare" + param.i_Rare, string.Empty);
        return tmp;
    }

	/// <summary>
	/// Copies references to the entries, not the entries themselves.
	/// </summary>
	private void backupOnBoardInfo()
	{
		SO_DollBoardParams boardInfo = GlobalGameData.getNowSelectDoll ();
		bkBoardInfo.Clear ();
		foreach (partsOnBoardInfo onBoard in boardInfo.PartsOnBoard) {
			bkBoardInfo.Add (onBoard);
		}
	}

	private bool isChangeOnBoardInfo()
	{//内容が変わっているならtrue
		bool bRtn = false;
		SO_DollBoardParams onBoard = GlobalGameData.getNowSelectDoll ();
		if (onBoard.PartsOnBoard.Count != bkBoardInfo.Count) {
			bRtn = true;
		} else {
			for (int i = 0; i < onBoard.PartsOnBoard.Count; i++) {
				if (onBoard.PartsOnBoard[i].i_PartsID != bkBoardInfo[i].i_PartsID) {
					bRtn = true;
					break;
				}
			}
		}
        bRtn = true;
		return bRtn;
	}

	private void update_PartsPrefab_ShowParam()
	{
        saveCompleteParts(false);
		setPartsPrefab_ShowParam ();
		setDollPrefab_ShowParam ();
	}
		
	/// <summary>
	/// Link bonuses are applied first so the totals include them. The compared part is the selected
	/// one unless parts_params is given. The total stored on the doll is the sum of the six values,
	/// truncated to int.
	/// </summary>
	public void setDollPrefab_ShowParam( SO_PartsBaseParam parts_params = null)
	{
        // エリアボーナス計算に追加された場合ここから呼ぶべき

        checkLinkBonus();
        SO_PartsBaseParam chk_params = null;

	
		//情報表示
		if (getNowSelect () != null) {
			PartsStatusInfo  chk = getNowSelect ().GetComponent<PartsStatusInfo>();
			// The selected part's parameters are looked up again by id in the current list.
			chk_params = GlobalGameData.SearchNowListParts (chk.so_PartsParam.id);
		}
		if (parts_params != null) {
			chk_params = parts_params;
		}

		SO_DollBoardParams work_doll = GlobalGameData.getNowSelectDoll ();
		MenuTextInfo txtPtInfo = TextPartsInfo.GetComponent<MenuTextInfo> ();
		txtPtInfo.updateDollInfo (this.gameObject, folder_comp);

		Dictionary<string, float> dDParam = new Dictionary<string, float>();
		int nparam;
		nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, work_doll, 4); //体力HP
		dDParam["HP"] = (float)nparam;
		nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, work_doll, 5); //コアＰＯＷとして固定
		dDParam["Ability"] = (float)nparam;
		nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, work_doll, 1); //機動力
		dDParam["Speed"] = (float)nparam;
		nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, work_doll, 2); //射撃
		dDParam["Shot"] = (float)nparam;
		nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, work_doll, 0); //近接
		dDParam["Attack"] = (float)nparam;
		nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, work_doll, 3); //防御力
		dDParam["Defence"] = (float)nparam;

		txtPtInfo.setDollAbilityInfo (this.gameObject, folder_comp, work_doll);

		nparam = (int)(dDParam["HP"] + dDParam["Attack"] + dDParam["Speed"] + dDParam["Shot"] + dDParam["Defence"] + dDParam["Ability"]);
		work_doll.total = nparam;
		_DollParam.ShowDollParam (work_doll, dDParam, false, chk_params);
	}

	private void ClearNowSelect()
	{//駒箱に居るものは外す

		// A selected part in error keeps the selection, and the tab change is skipped.
		if (getNowSelect () != null) {
			PartsStatusInfo ptState = getNowSelect ().GetComponent<PartsStatusInfo> ();
			PartsStatusInfo.ptState chkstate = ptState.getPartsStatus ();

			if (chkstate == PartsStatusInfo.ptState.error) {
				return;
			}
			setNowSelect (null);
		}
		SetFixedTabChange ();
	}

	private void SetFixedTabChange()
	{
		_DollParam.ClickTabDoll ();
	}

	//ユーザーデータモデルにドールを記録
    private void SetUserDataModelDoll()
    {
        // 表示と同じく、リンク倍率とエリアボーナスを反映してから集計する
        checkLinkBonus();
        // Uses the same six sums as the display, plus a Total entry.
        SO_DollBoardParams tmpdoll = GlobalGameData.getNowSelectDoll();

        MenuTextInfo txtPtInfo = TextPartsInfo.GetComponent<MenuTextInfo>();
        txtPtInfo.updateDollInfo(this.gameObject, folder_comp);

        int nparam;
        Dictionary<string, float> dDParam = new Dictionary<string, float>();
        nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, tmpdoll, 4); //体力HP
        dDParam["HP"] = (float)nparam;
        nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, tmpdoll, 5); //コアＰＯＷとして固定
        dDParam["Ability"] = (float)nparam;
        nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, tmpdoll, 1); //機動力
        dDParam["Speed"] = (float)nparam;
        nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, tmpdoll, 2); //射撃
        dDParam["Shot"] = (float)nparam;
        nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, tmpdoll, 0); //近接
        dDParam["Attack"] = (float)nparam;
        nparam = txtPtInfo.getNowTotalParam(this.gameObject, folder_comp, tmpdoll, 3); //防御力
        dDParam["Defence"] = (float)nparam;	//ここの計算は、新規にパーツを配置した時と同様のもの

        nparam = (int)(dDParam["HP"] + dDParam["Attack"] + dDParam["Speed"] + dDParam["Shot"] + dDParam["Defence"] + dDParam["Ability"]);
        dDParam["Total"] = (float)nparam;

        GlobalGameData.setUserDataModelDoll(dDParam);

    }

	public void setPartsPrefab_ShowParam()
	{

	}

	/// <summary>
	/// Order: board power info, then area bonuses, then the icon list.
	/// </summary>
	public void update_puzzleStatus()
	{
		minfo.setEcBoxInfo ();
		checkBonusArea ();
		updateIconListStatus ();
	}

	/// <summary>
	/// Walks the visible icon slots row by row; row objects under _ScrollContent are named by row
	/// number. A row stops at the part count or at its own child count.
	/// </summary>
	private void updateIconListStatus()
	{
		for (int y = 0; y < yScrListNum; y++) {
            for (int x = 0; x < xScrListNum; x++)
            {

                Transform scrollObj = _ScrollContent;
                string strIndex = string.Format("{0}", y);
                int sortID = y * xScrListNum + x;

                //表示数より大きい数値ならそれ以上アイコンはない
                if (sortID >= getNumParts())
                    break;

                if (x >= scrollObj.Find(strIndex).childCount)
                    break;

                if (scrollObj.Find(strIndex).GetChild(x) != null)
                {
                    Transform nPartsSolo = scrollObj.Find(strIndex).GetChild(x).Find("pzN2_Solo");
                    if (nPartsSolo != null)
                    {
                        if (nPartsSolo.GetComponent<pzN2_SoloController>().so_partsParam != null)
                            updateIconSoloState(nPartsSolo.gameObject);
                    }
                }
            }
		}
	}

    /// <summary>
    /// Updates only parts found in the sort list. The equip icon shows for any used part, and other
    /// dolls' parts are drawn black. The level text turns red at max level. The pre-combo marker
    /// shows for parts that are free, not created and flagged isPreCombo.
    /// </summary>
    public void updateIconSoloState(GameObject solo)
    {

        int partsID = solo.GetComponent<pzN2_SoloController>().so_partsParam.id;

        int nid = searchNodeIndex(partsID);

        if (nid != -1)
        {
            if (solo.GetComponent<pzN2_SoloController>().so_partsParam.i_usedID > 0)
            {
                solo.transform.Find("icon_equip").gameObject.SetActive(true);
            }
            else
            {
                solo.transform.Find("icon_equip").gameObject.SetActive(false);
            }

            if (isOtherDollUsedParts(this.getNowDoll().i_id, getParts(nid)) )
            {
                getNode(partsID, nid).nColor = Color.black;
                solo.transform.Find("partsicon_color_base").GetComponent<Image>().color = getNode(partsID, nid).nColor;
                solo.transform.Find("icon_status").GetComponent<Image>().color = Color.gray;//パーツの色
            }
            else
            {                
				solo.transform.Find ("partsicon_color_base").GetComponent<Image> ().color = getNode (partsID, nid).nColor;
				solo.transform.Find ("icon_status").GetComponent<Image> ().color = getNode (partsID, nid).nColor; //パーツの色
            }
            if (solo.GetComponent<pzN2_SoloController>().so_partsParam.i_nowLevel < solo.GetComponent<pzN2_SoloController>().so_partsParam.i_maxLevel)
            {
                solo.transform.Find("Text_Level").GetComponent<Text>().color = Color.white;
            }
            else
            {
                solo.transform.Find("Text_Level").GetComponent<Text>().color = Color.red;
            }

            if (!isOtherDollUsedParts(this.getNowDoll().i_id, getParts(nid)))
            {
                Transform pridisp = solo.transform.Find("img_pre_combo");
                if ((!getNode(partsID, nid).isCreated) && getNode(partsID, nid).isPreCombo)
                {
                    pridisp.gameObject.SetActive(true);
                    pridisp.GetComponent<Image>().color = getNode(partsID, nid).comboColor;
                }
                else
                {
                    pridisp.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Applies each placed part's linkRate and addLv to its parameters and stores the result, so
    /// totals computed afterwards include them.
    /// </summary>
    private void checkLinkBonus()
    {
        for (int i = 0, max = folder_comp.transform.childCount; i < max; i++)
        {
            Transform chk = folder_comp.transform.GetChild(i);
            PartsStatusInfo ptStatus = chk.gameObject.GetComponent<PartsStatusInfo>();
            SO_PartsBaseParam tmp = ptStatus.so_PartsParam;

            float combo = ptStatus.linkRate;
            GlobalUtility.updateComboBonusParts(ref tmp, combo, ptStatus.addLv);
            GlobalGameData.set_soPartsDataUpdate(tmp);
        }
    }

    /// <summary>
    /// Hands refreshSortItem to the scroll mover as its move action; reInitItemsCR clears it again
    /// after rebuilding.
    /// </summary>
    public void initSortItems ( int sortID = 0 )
	{
		m_sortID = sortID;

		_pzPlateScrollMove.setMoveAction (refreshSortItem);
	}

	Dictionary<string, bool> m_dict;

	public void initSortDicItems ( int sortID, Dictionary<string, bool> dict )
	{
		m_sortID = sortID;
		m_dict = dict;
		_pzPlateScrollMove.setMoveAction (refreshSortItem);
	}

	/// <summary>
	/// reset sort param
	/// </summary>
	public void refreshSortItem()
	{
		// Clears the list items, applies the shape and pickup filters, sorts, then rebuilds.
		_InfiniteScroll.DeleteItems ();
        _PuzzleSortControl._pickup_shape_type();
        _PuzzleSortControl._pickup_exec();
		_PuzzleSortControl._func_Sort ();
		StartCoroutine (reInitItemsCR());
	}

	public IEnumerator reInitItemsCR()
	{

		int colum = getNumParts () / xScrListNum;
		if (getNumParts () > colum * xScrListNum) {
			colum++;
		}
			
		_InfiniteScroll.InitItems (colum, null);
		//バーの長さ反映
		_pzPlateScrollMove.setMoveAction (null);
		yield break;
	}


	private bool _isYscroll;
	public bool IsYScroll
	{
		get { return _isYscroll; }
		set { _isYscroll = value; }
	}


	private bool _isXscroll;
	public bool IsXScroll
	{
		get { return _isXscroll; }
		set { _isXscroll = value; }
	}

    private float yScr_base_param = 1.0f;
    private float _pos_param = 0.0001f;
    private float _scrOffsetParam = 1.15f;

    /// <summary>
    /// The scroll step is 1 / (parts x 1.15), floored at 0.0001; for example, 20 parts give 1 / 23,
    /// about 0.0435.
    /// </summary>
    public float getScrollValueParam()
    {
        float num = (float)getNumParts() * (_scrOffsetParam);

        if (num < 0)
            return 1.0f;

        float ret = yScr_base_param / num;

        if (ret < _pos_param)
            ret = _pos_param;

        return ret;
    }

	public void pickupType ( int typeID , bool bset )
	{
		_PuzzleSortControl._pickup_type ( typeID, bset );
	}

    public void pickupShape(int shapeID, bool bset)
    {
        _PuzzleSortControl._pickup_shape(shapeID, bset);
    }

    public int getNumDoll()
    {
         return _PuzzleSortControl._getNumDoll();
    }

    public SO_DollBoardParams getDoll( int idx )
    {
        return _PuzzleSortControl._getDoll(idx);
    }
		
    public SO_DollBoardParams getNowDoll()
    {
        return GlobalGameData.getNowSelectDoll();
    }

    public int getNumParts()
    {
        return _PuzzleSortControl.__getNumParts();
    }

    public SO_PartsBaseParam getParts(int idx)
    {
        return _PuzzleSortControl.__getParts(idx);
    }

	public partsSortListInfo getNode( int partsID, int idx )
	{
		return _PuzzleSortControl.__searchNodeCtrl (partsID);
    }

	public int searchNodeIndex(int partsID)
	{
		return _PuzzleSortControl.__searchNodeIndex (partsID);
	}

	public List<SO_DollBoardParams> getSortDollList()
	{
		return _PuzzleSortControl.sort_DollList;
	}

	public List<SO_PartsBaseParam> getSortPartsList()
	{
		return _PuzzleSortControl.sort_PartsList;
	}
	public List<partsSortListInfo> getSortPartsInfo()
	{
		return _PuzzleSortControl.pzPartsSortInfo;
	}

	public PuzzleState getPuzzleState()
	{
		return _PuzzleState;
	}

    #endregion
}
