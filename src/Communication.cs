/*
 * Runs the home screen's character conversation scene on top of the Adventure base class. Awake
 * caches the shared UI objects and the event data, then starts loading the background. Start
 * checks the login bonus, requests badge data and loads the assistant character. The background
 * sprite and the character each report to OnLoadComplete, and the loading screen ends on the
 * second report. Touching the character plays a randomly chosen scenario and hides the headers;
 * EndRoutine restores them. The static _checkLoginBonus flag outlives the scene, so the bonus
 * request is skipped on later visits within the same calendar day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class Communication : Adventure
{
    /// <summary>
    /// The number of OnLoadComplete calls needed before the loading screen is closed: one from
    /// _setBgImage and one from the character load in CreateChara.
    /// </summary>
    private const int LoadCompleteNeedNum = 2;
    
	[SerializeField]
	private LoginBonusDialog _loginBonusDialog;

    [HideInInspector]
    public UserDataModel.EventLocaleData _CurrentEventLocaleData;

    [HideInInspector]
    public UserDataModel.EventData _CurrentEventData;

    private CommonHeader _CommonHeader;
	public CommonHeader commonHeader{ get{ return _CommonHeader; } }
    private CommonFooter _CommonFooter;
    public CommonFooter commonFooter { get { return _CommonFooter; } }
    private OptionManager _OptionManager;
	private GameObject _EventBanner;
	private bool _isOpen;

	private GameObject _dialogBackGround;

    private Animator _mainChara;
    public Animator MainChara { get { return _mainChara; } set { _mainChara = value; } }

    private bool _isCharaTouchExclusive;
    public bool IsCharaTouchExclusive { get { return _isCharaTouchExclusive; } }
	public bool IsOpen { get { return _isOpen; } }

    private Button _buttonCommuAllwindow;
    public Sprite CommuTextBG;

    /// <summary>
    /// When the app resumes from the background, it always returns to RootMenu. Pausing does
    /// nothing.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == true) 
        {
        }
        else
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu");
        }
    }

    private bool _isNeedLoginNews = false;
	/// <summary>
	/// Static, so it keeps its value when this scene is destroyed and loaded again. After the first
	/// CheckLoginBonus it is true, so later visits only call the bonus API when the calendar day
	/// has changed.
	/// </summary>
	private static bool _checkLoginBonus = false;
	private bool isGetSecondParts = false;

	[SerializeField]
	private GameObject _eventTransition;
	/// <summary>
	/// Holds the starting local position of _eventTransition. ShowHeaders uses it to put the object
	/// back after sliding it aside.
	/// </summary>
	private Vector3 _eventTransitionPos;

	private int loadCompleteCnt;

	/// <summary>
	/// Awake
	/// </summary>
	void Awake ()
    {
		if (UIManager.Instance != null) {
			UIManager.Instance.commonHeader.SetSceneTitle ("ホーム");
		}
        // Reuses an existing "Common" object if one is found; otherwise it creates one from the
        // prefab and names it so that later Find calls locate it.
        _Common = GameObject.Find("Common");
        if (!_Common)
        {
            _Common = Instantiate(_CommonManager);
            _Common.name = "Common";
        }
        AwakeCommonRoutine();

        // The all-window button stays hidden until a character touch starts a scenario
        // (OnTouchChara), and EndRoutine hides it again.
        _buttonCommuAllwindow = GameObject.Find("AdvMessage").transform.FindChild("ButtonAllwindow").GetComponent<Button>();
        _buttonCommuAllwindow.gameObject.SetActive(false);
        
        _CommonHeader = GameObject.Find("CommonHeader").GetComponent<CommonHeader>();
        _CommonFooter = GameObject.Find("CommonFooter").GetComponent<CommonFooter>();
        _OptionManager = GameObject.Find("CommonOption").GetComponent<OptionManager>();
		_EventBanner = GameObject.Find ("EventBanner");
		_dialogBackGround = transform.FindChild ("Canvas/DialogBackGround").gameObject;
		_dialogBackGround.SetActive (false);

        _isCharaTouchExclusive = false;
        
        GameObject.Find("TextMessage").GetComponent<Text>().color = Color.white;
        GameObject.Find("TextName").GetComponent<Text>().color = Color.white;

        // The casts assume the cache groups hold these exact types.
        _CurrentEventLocaleData = (UserDataModel.EventLocaleData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventLocaleData");
        _CurrentEventData = (UserDataModel.EventData)SingletonMonoBehaviour<CacheManager>.Instance.GetGroupCache("EventData");

        StartCoroutine(_setBgImage());

		isGetSecondParts = false;

		if (_eventTransition != null) {
			_eventTransitionPos = _eventTransition.transform.localPosition;
		}
	}

    /// <summary>
    /// Start
    /// </summary>
    public override void Start()
    {
		// ログインボーナス処理
		StartCoroutine (CheckLoginBonus ());
		SetBudge ();

		//アシスタントの取得
		CreateChara();
    }

    /// <summary>
    /// 背景のセット
    /// </summary>
    /// <returns></returns>
    protected IEnumerator _setBgImage()
    {
        Image bgImage = GameObject.Find("AdvBackGround/BackGroundImage").GetComponent<Image>();
        if (bgImage)
        {
            // Calls OnLoadComplete only after the sprite is assigned, and only when the background
            // image object was found.
            yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadSprite("adv_bg1", "BG_09", loaded_prefab =>
            {
                bgImage.sprite = loaded_prefab;
                OnLoadComplete();
            }));
        }
    }

	/// <summary>
	/// CreateChara
	/// </summary>
	public override void CreateChara()
    {
		// Looks up the assistant's doll ID, loads its prefab under _charaHolder hidden and named
		// after the prefab, then hands it to ChangeMainChara. Completion is counted one second
		// later through Invoke. OnLoadComplete is only reached here when the prefab was not
		// already in _charaObjects.
		List<string> loadList = new List<string> ();

		StartCoroutine(ModelManager.UserDataModel.GetMstAssistantDollId((int mstDollId) =>
		{
			MasterDataModel.MstDoll dollData = ModelManager.MasterDataModel.GetDoll(mstDollId);
			string loadName = dollData.doll_prefab;
			loadList.Add(loadName);

			if (!_charaObjects.ContainsKey(loadName))
			{
				StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadCharaAdv(loadName, res =>
				{
	                _charaObjects[loadName] = res;
	                _charaObjects[loadName].transform.SetParent(_charaHolder.transform);
                    _charaObjects[loadName].SetActive(false);
					_charaObjects[loadName].name = loadName;

                    ChangeMainChara(loadName);
                    Invoke("OnLoadComplete", 1f);
				}));
			}
		}));

		// These lines run right away, not inside the callbacks, so the left and right character
		// cameras and texture slots 0 and 2 are turned off before the load finishes. Only the
		// center slot is left for use.
		_charaHolder.transform.FindChild ("Left/CameraCharaLeft").gameObject.SetActive (false);
		_charaHolder.transform.FindChild ("Right/CameraCharaRight").gameObject.SetActive (false);

		_charaTextures[0].SetActive(false);
        _charaTextures[2].SetActive(false);
    }

	/// <summary>
	/// OnLoadComplete
	/// </summary>
    private void OnLoadComplete()
    {
        // Counts completion reports. Nothing happens until the count reaches LoadCompleteNeedNum.
        loadCompleteCnt++;

        if (loadCompleteCnt >= LoadCompleteNeedNum)
        {
            // ベースの画面に合わせてFovを変える
            float resizeParam = 1f + Math.Abs(GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y - 720f) / GameObject.Find("Canvas").GetComponent<RectTransform>().sizeDelta.y;
            GameObject.Find("BgCamera").GetComponent<Camera>().fieldOfView *= resizeParam;
            GameObject.Find("CharaTextureCamera").GetComponent<Camera>().fieldOfView *= resizeParam;

            SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();
        }
    }

    /// <summary>
    /// StartScenarioRoutine
    /// </summary>
    public override void StartScenarioRoutine()
    {
        _isLastScene = false;

        is_playing = true;
        SetWaiting(false);

        _sceneCount = 0;
		// A random scenario is chosen only in RootMenu or the CommunicationTest scene; any other
		// scene plays scene 0. Random.Range with int bounds excludes the maximum, so randNum runs
		// from 1 to the count of script-order entries. It is then converted to a category ID and
		// then to a scene index.
		if(SceneChangeManager.LoadedSceneName == "RootMenu" || Application.loadedLevelName == "CommunicationTest")
        {
            initParam();
			int randNum = UnityEngine.Random.Range (1, DramaSystem.GetScriptOrdersIndexList ().Count + 1);
			_sceneCount = DramaSystem.GetScriptOrdersIndexAsIID(DramaSystem.GetScriptOrdersIndexAsICategoryID(randNum));
        }

        NameText = string.Empty;
        ExeCommonScenario();

        StartShowMessageRepeat();
        
        // A positive f_exclusive_sec locks input for that scene for the given number of seconds.
        if (DramaSystem.ScriptOrders[_sceneCount].f_exclusive_sec > 0f)
        {
            SetExclusive(DramaSystem.ScriptOrders[_sceneCount].f_exclusive_sec);
        }

        _textMessageBG.enabled = true;

        ShowHeaders(false);
    }

    /// <summary>
    /// EndRoutine
    /// </summary>
    public override void EndRoutine()
    {
        // Clears the text and flags and shows the headers again. Clearing _isCharaTouchExclusive
        // here is what lets the next character touch start a new scenario.
        ResetAllCharaFace();

        _isCharaTouchExclusive = false;

        _isLastScene = false;
        _sceneCount = 0;
		MessageText = string.Empty;
		NameText = String.Empty;
        
        StopNextCursor();
        _buttonCommuAllwindow.gameObject.SetActive(false);

        _textMessageBG.enabled = false;

        ShowHeaders(true);
    }

    /// <summary>
    /// コミュ画面 開く
    /// </summary>
    public void OnCommuOpen()
    {
        // _isTouchExclusive is set and cleared within the same synchronous call. It only turns
        // away calls made while another open or close is in progress.
        if (_isTouchExclusive)
            return;

        _isTouchExclusive = true;
        _isOpen = true;
        
        ShowHeaders(false); 

        _isTouchExclusive = false;
    }

    /// <summary>
    /// コミュ画面 閉じる
    /// </summary>
    public void OnCommuClose()
    {
        if (_isTouchExclusive)
            return;

        _isTouchExclusive = true;
        _isOpen = false;
        
        EndRoutine(); 

        _isTouchExclusive = false;
    }

    /// <summary>
    /// ヘッダー表示
    /// </summary>
    private void ShowHeaders(bool flag)
    {
        if (flag)
        {
            _CommonHeader.Show(UIManager.Instance.headerShowTime);
            _CommonFooter.Show(UIManager.Instance.headerShowTime);
			// Hiding slides _eventTransition 500 units left of its saved position, and showing
			// puts it back there. The option menu is left alone in the CommunicationTest scene.
			if (_eventTransition != null) {
				_eventTransition.transform.localPosition = new Vector2 (_eventTransitionPos.x, _eventTransitionPos.y);
			}
			if (Application.loadedLevelName != "CommunicationTest") {
				_OptionManager.Show (UIManager.Instance.headerShowTime);
			}
			if (_EventBanner != null) {
				_EventBanner.SetActive (true);
			}
        }
        else
        {
            _CommonHeader.Hide(UIManager.Instance.headerShowTime);
            _CommonFooter.Hide(UIManager.Instance.headerShowTime);
			if (_eventTransition != null) {
				_eventTransition.transform.localPosition = new Vector2 (_eventTransitionPos.x - 500, _eventTransitionPos.y);
			}
			if (Application.loadedLevelName != "CommunicationTest") {
				_OptionManager.Hide (UIManager.Instance.headerShowTime);
			}
			if (_EventBanner != null) {
				_EventBanner.SetActive (false);
			}
        }
    }

    /// <summary>
    /// キャラクリック
    /// </summary>
    public void OnTouchChara()
    {
		// ダブルクリック防止
		if (EventSystemUtil.CheckTapAvailable () == false) {
			return;
		}

		// In RootMenu, a touch starts a scenario straight away. In other scenes the first touch
		// only opens the panel, and a touch after that starts the scenario. In both cases no new
		// scenario starts until EndRoutine clears _isCharaTouchExclusive.
		if (IsOpen == false) {
			if (SceneChangeManager.LoadedSceneName == "RootMenu") {
				if (IsCharaTouchExclusive == false) {
					StartScenarioRoutine ();
					_isCharaTouchExclusive = true;
					if (_buttonCommuAllwindow.gameObject.activeSelf == false)
						_buttonCommuAllwindow.gameObject.SetActive (true);
				}
			} else {
				OnCommuOpen ();
			}
		} else {
			if (IsCharaTouchExclusive == false) {
				StartScenarioRoutine ();
				_isCharaTouchExclusive = true;
				if (_buttonCommuAllwindow.gameObject.activeSelf == false)
					_buttonCommuAllwindow.gameObject.SetActive (true);
			}
		}
    }

	
    /// <summary>
    /// メインのキャラを変更する
    /// </summary>
    /// <param name="prefabName"></param>
    public void ChangeMainChara(string prefabName)
    {
        // Loads the prefab's scenario text asset, "CommuScenario_" followed by the prefab name.
        // Then it places the character in the CENTER slot, stores its animator as MainChara, and
        // continues with LoadADVAsset.
        StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadTextAsset("commu", "CommuScenario_" + prefabName, res =>
        {
            LoadScenario(res);

            SetChara(Defs.AdvCharaDir.CENTER, prefabName);
            MainChara = GetAnimator(Defs.AdvCharaDir.CENTER);

            StartCoroutine(LoadADVAsset());
        }));
    }


	/// <summary>
	/// UIバッジ表示
	/// </summary>
	void SetBudge ()
	{
		ModelManager.SetCoroutine (CallApi ());
	}
	/// <summary>
	/// The requests run one after another because each one is yielded. The doll list result is
	/// ignored. The news and user-data callbacks refresh the message and present badges, and the
	/// user-data callback also shows the footer tutorial popup.
	/// </summary>
	IEnumerator CallApi ()
	{
		int SecondCount = 0;
		isGetSecondParts = false;
		yield return ModelManager.SetCoroutine (APIManager.Instance.GetDollList ((UserDataModel.GetDollListResponse x) => {
			return;
		}));
		yield return ModelManager.SetCoroutine (APIManager.Instance.GetPartsList ((UserDataModel.GetPartsListResponse res) => {
			// Only after the INGAME tutorial is done does it count owned parts whose master data
			// has a nonzero connector_id. The third such part sets SecondTutorial. For example,
			// with connector counts 1, 2 and 3, the third part sets the flag, and isGetSecondParts
			// stops any further counting.
			foreach (UserDataModel.PartsParam pm in res.parts) {
				if (isGetSecondParts == false && TutorialManager.checkEndTutorial (TutorialFlg.INGAME)) {
					MasterDataModel.MstParts mstPm = ModelManager.MasterDataModel.GetParts (pm.parts_id);
					if (mstPm.connector_id != 0) {
						SecondCount++;
						if (SecondCount > 2) {
							isGetSecondParts = true;
							TutorialManager.SecondTutorial = true;
						}
					}
				}
			}
			return;
		}));

		// ニュース情報の取得
		yield return ModelManager.SetCoroutine (APIManager.Instance.GetNewsList ((UserDataModel.GetNewsListResponse res) => {
			_OptionManager.LoadMessageBadge();
			return;
		}));
		// プレゼント情報の取得
		yield return ModelManager.SetCoroutine (APIManager.Instance.GetUserData(false, (UserDataModel.UserDataResponse res) => {
			_CommonFooter.ShowTutorialPopup ();
			_OptionManager.LoadPresentBudge();
			return;
		}));
	}
	
	/// <summary>
	/// ログインボーナス
	/// </summary>
	private IEnumerator CheckLoginBonus() {
		DateTime today = DateTime.Now;

		// Runs before the request so that _isNeedLoginNews is already set when the bonus callback
		// decides whether to add the news action.
		CheckFirstLoginNews();
		
		// The request is made on the first check in the process, when no login time is stored, or
		// when today's date is later than the stored login date. Otherwise it only opens the news
		// web view if news is due.
		if (_checkLoginBonus == false || ModelManager.UserDataModel.user_param.last_login_time == null || (today.Date - ModelManager.UserDataModel.user_param.last_login_time.Value.Date).Days > 0) {
			yield return ModelManager.SetCoroutine(APIManager.Instance.GetLoginBonus((UserDataModel.GetLoginBonusResponse res) => {
				// Unity's overloaded null test detects that this component was destroyed while the
				// request was still running.
				if(this == null){
					return;
				}
				if (_loginBonusDialog) {
					if (_isNeedLoginNews) {
						// If news is due, the web view opens only after the player confirms the
						// bonus dialog, so the two do not overlap.
						_loginBonusDialog.AddOkAction (() => {
							UIManager.Instance.commonWebView.WebViewOpen (Defs.WebViewType.HomeNews);
						});
					}
					_loginBonusDialog.Open (res.bonus_item_list, res.obtain_bonus_id);
				}
				// Updates the local login count and time so that a later home visit on the same
				// day takes the else branch.
				ModelManager.UserDataModel.user_param.login_count ++;
				ModelManager.UserDataModel.user_param.last_login_time = today;
			}));
		} else {
			if (_isNeedLoginNews) {
				UIManager.Instance.commonWebView.WebViewOpen (Defs.WebViewType.HomeNews);
			}
		}
		_checkLoginBonus = true;
	}
	
	/// <summary>
	/// 起動後最初のログインニュースのチェック
	/// </summary>
	private void CheckFirstLoginNews() {
		_isNeedLoginNews = false;
		// The config value is an hour of the day at which news becomes due again. Values of 24 and
		// above, or 0 and below, fall back to 0, which is midnight.
		MasterDataModel.MstGameConfigs mstData = ModelManager.MasterDataModel.GetGameConfig (Defs.GameConfigsId.TIME_AUTO_INFO_RESET);
		if (mstData == null) {
			return;
		}
		int hour = (int)mstData.config_value;
		if (hour >= 24 || hour <= 0) {
			hour = 0;
		}
		LoginNewsData loginNewsData = new LoginNewsData ();
		APIManager.Instance.LoadData<LoginNewsData> (Defs.DeviceSaveKey.d_loginnews.ToString (), ref loginNewsData);
		// Parsing a time alone gives today's date at that hour. For example, with hour 4 and news
		// last shown yesterday at 10:00, that time is earlier than today 04:00, so news is shown.
		// The saved value is today 04:00, not the current time, so a later check the same day
		// finds them equal and skips.
		DateTime checkTime = DateTime.Parse (hour + ":00:00");
		if (loginNewsData.last_show_time < checkTime) {
			loginNewsData.last_show_time = checkTime;
			LoginNewsData callData = new LoginNewsData {
				last_show_time = loginNewsData.last_show_time,
			};
			APIManager.Instance.SaveData<LoginNewsData> (Defs.DeviceSaveKey.d_loginnews.ToString (), ref callData);
			_isNeedLoginNews = true;
		}
	}
	
	private class LoginNewsData {
		public DateTime last_show_time;
	}
}
