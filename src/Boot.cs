/*
 * Runs the boot screen. With no stored Guid it ends the loading overlay and shows the terms
 * dialog. Otherwise it runs Load at once. Load waits for asset bundle setup and reads in-game
 * parameters. Except on first login, it then logs in. Next it fetches master data, dolls, parts,
 * teams and sounds while advancing the percentage gauge. For returning players, Update moves to
 * RootMenu once Load ends. On first login the move comes from the callback passed by
 * OnCompleteRegister, because _isFirstLogin is set once in Start and is never cleared.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class Boot : MonoBehaviour
{
    [SerializeField]
    NameRegisterDialog _nameRegisterDialog;

	[SerializeField]
	private float _loadingGaugeMinWidth = 0f;

    private Image _expGauge;
    private Text _gaugeText;
	private bool _isLoading = false;
	private bool _isSceneChange = false;
    private bool _isFirstLogin = false;
    private GameObject _gaugeObj;

    private GameObject _termForUseDialog;

    private float _gaugeMaxWidth;

    private int _loadingProgress;
    /// <summary>
    /// The setter clamps the bar width between _loadingGaugeMinWidth and the width read in Awake.
    /// With a full width of 400, a value of 50 gives 200. Values over 100 still give 400, but the
    /// label prints the raw number. Zero hides the bar. The getter returns the stored value, so
    /// gauge += n accumulates.
    /// </summary>
    private int gauge
    {
        set
        {

            _gaugeText.text = value + "%";
            // ゲージ更新.
            Vector2 delta = _expGauge.rectTransform.sizeDelta;
            if ( value > 0.0f ) {
                delta.x = Mathf.Max( Mathf.Min( value / 100.0f, 1.0f ) * _gaugeMaxWidth, _loadingGaugeMinWidth );
                _expGauge.rectTransform.sizeDelta = delta;

                _expGauge.gameObject.SetActive( true );
            } else {
                _expGauge.gameObject.SetActive( false );
            }

            _loadingProgress = value;

        }
        get
        {
            return _loadingProgress;
        }
    }


	void Awake()
	{
		_expGauge = transform.FindChild ("RootUI/Gauge/ExpGaugeBg/ExpGauge").gameObject.GetComponent<Image> ();
        _gaugeText = transform.FindChild("RootUI/Gauge/ExpGaugeBg/GaugeText").gameObject.GetComponent<Text>();
		_gaugeObj = transform.FindChild ("RootUI/Gauge").gameObject;
        _termForUseDialog = transform.FindChild("RootUI/TermForUseDialog").gameObject;
        _gaugeObj.SetActive(false);
		// The bar's layout width is taken as the 100% width. It is read before any later gauge
		// write resizes the bar.
		_gaugeMaxWidth = _expGauge.rectTransform.sizeDelta.x;
        this.gauge = 0;
	}

    IEnumerator Start()
    {
        // This is set before the first Update, so Update cannot schedule a scene change before
        // loading starts. On first login it stays true until Load completes.
        _isLoading = true;

        // PlayerPrefsがnullなら初ログイン.
        if (APIManager.Instance.Guid == null)
        {
            SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading();
            _isFirstLogin = true;

            // On first login only the terms dialog opens here, and Load is started later by
            // OnCompleteRegister.
            _termForUseDialog.GetComponent<GeneralDialog>().Open();
        }

        if (_isFirstLogin) {
            yield break;
        }

        yield return StartCoroutine(Load(null, false));
    }

    void Update()
    {
        // This runs once, because _isSceneChange blocks rescheduling. Invoke then calls
        // changeSceneHome by name after one second.
        if (_isLoading == false && _isSceneChange == false && _isFirstLogin == false )
        {
            _isSceneChange = true;
            Invoke("changeSceneHome", 1.0f);
        }
    }

    void changeSceneHome()
    {
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image);
    }

    void changeSceneTutorial()
    {
        SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangeScene("RootMenu", SceneChangeManager.LoadingType.Image, false);
    }

	IEnumerator Load(System.Action callback=null, bool isFirstLogin = true)
	{

		_isLoading = true;
		_gaugeObj.SetActive (true);

        // The first-login run waits until the name register dialog reports closed.
        if (isFirstLogin)
        {
            while (_nameRegisterDialog.IsOpen)
            {
                yield return null;
            }
        }
        // アセットパス取得
        if(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.isInitialize)
        {
            SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.Initialize();
        }

        SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.SetErrorEnable();

        while (!SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.isInitialize)
        {
            yield return null;
        }

        // LoadParameterInternal reads from an asset bundle, so it runs only after the manager
        // reports initialized.
        yield return ModelManager.SetCoroutine(LoadParameterInternal());

		SingletonMonoBehaviour<SceneChangeManager>.Instance.EndNowLoading( SceneChangeManager.LoadingType.None );

        gauge = 5;

        // The first-login run skips this login.
        if (!_isFirstLogin)
        {
            // ログイン.
            Action<UserDataModel.LoginResponse> loginCallback = new Action<UserDataModel.LoginResponse>((UserDataModel.LoginResponse res) =>
            {
                if (ModelManager.UserDataModel.user_param != null)
                {
                    UIManager.Instance.commonHeader.SetUserStatus();
                }
            });

			yield return ModelManager.SetCoroutine(APIManager.Instance.Login("ユーザ", loginCallback));
            PurchaseManager.startQueryInventory();
        }
        gauge = 10;

		TutorialManager.loadAdvTutorialFlg ();
        gauge = 15;

		// マスター
		yield return ModelManager.SetCoroutine(
			ModelManager.MasterDataModel.Load((int _f) => { gauge += _f; }, 30)
		);

		// ドール所持リストの取得
		yield return ModelManager.SetCoroutine(APIManager.Instance.GetDollList((UserDataModel.GetDollListResponse res) =>
		{

		}));
		// Master data raises the gauge through callback increments, with 30 passed as an argument.
		// Whatever it reaches, the gauge is then fixed at 50.
		gauge = 50;

		// パーツ所持リストの取得
		yield return ModelManager.SetCoroutine(APIManager.Instance.GetPartsList((UserDataModel.GetPartsListResponse res) =>
		{

		}));
		gauge = 55;

		// チーム一覧（編成情報）
		yield return ModelManager.SetCoroutine(APIManager.Instance.GetTeamList((UserDataModel.GetTeamListResponse res) =>
		{

		}));
		gauge = 60;

		// サウンド.
		yield return SoundManager.Instance.BootLoad( (int _i) => gauge += _i, 36);

		// This converts the user data only after the doll, part and team lists have been fetched.
		GlobalGameData.ConvertUserDataModel();;

		// Sound loading adds its own increments from 60, and the value is then fixed at 100.
		gauge = 100;
		// Waiting one frame lets 100% draw before clearing _isLoading allows Update or the
		// callback to leave the scene.
		yield return null;
		_isLoading = false;

		// The callback is null for returning players. The first-login run passes
		// changeSceneTutorial.
		if (callback != null) {
			callback ();
		}

    }

    public void OnTermForUseButton( )
    {
        _termForUseDialog.GetComponent<GeneralDialog>().Close();
        _nameRegisterDialog.Open();
    }

    public void OnTermForUseOpen( )
    {
        UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.TermForUse, string.Empty, string.Empty, string.Empty, Defs.BgType.Black);
    }

	public void OnCompleteRegister( UserDataModel.LoginResponse response )
	{
		if (ModelManager.UserDataModel.user_param != null) {
			UIManager.Instance.commonHeader.SetUserStatus ();
		}
		_nameRegisterDialog.Close ();
        Debug.Log("name is open:" + _nameRegisterDialog.IsOpen);
        // isFirstLogin defaults to true here, so Load waits on IsOpen. Its callback performs the
        // scene change, since Update stays blocked by _isFirstLogin.
        StartCoroutine( Load(()=> { changeSceneTutorial(); } ) );
	}

    IEnumerator LoadParameterInternal()
    {
        // ChainImpact
        yield return StartCoroutine(SingletonMonoBehaviour<LoadAssetBundleManager>.Instance.LoadScriptableObject("addition", "IngameAdditionList", new Action<ScriptableObject>(sobj =>
        {
            // CommonManager receives a clone of the loaded asset, not the asset itself.
            SO_ConnectParamList ChainIntervalParam = Instantiate<SO_ConnectParamList>(sobj as SO_ConnectParamList);
            CommonManager.SetConnectParamList(ChainIntervalParam);
        }), true));
    }
}
