/*
 * Drives a single system-level dialog built on DialogBase that shows one of several typed layouts:
 * retry, maintenance, login failure, app update, banned account, unknown error, warning, OK and
 * Yes/No. Each Open method calls ChangeDialog, which first resets the board through
 * InitDialogBoard, then enables that type's button group, fills fixed or caller-supplied title and
 * text, records the type, and finally calls Open. Button handlers either close the dialog, run the
 * queued retry actions, or send the game back to the "init" scene through goToTitle, which resets
 * asset bundles and destroys persistent objects first. Maintenance is shown through the common web
 * view rather than this dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// システムが使用するダイアログ
/// </summary>
public class SystemDialog : DialogBase 
{
	/// <summary>
	/// Fixed captions used by ChangeDialog; the UnknownError, Warning, Ok and YesNo layouts get no
	/// fixed text and rely on the caller.
	/// </summary>
	private const string RETRY_TITLE = "通信エラー";
	private const string MAINTENANCE_TITLE = "メンテナンス";
	private const string LOGIN_INVALID_ID_TITLE = "ログインエラー";
	private const string APP_UPDATE_TITLE = "アプリ更新";
	private const string BAN_USER_TITLE = "アカウント認証失敗";

	private const string RETRY_TEXT = "通信に失敗しました\nリトライしますか？";
	private const string MAINTENANCE_TEXT = "ただ今メンテナンス中です";
	private const string LOGIN_INVALID_ID_TEXT = "ログインに失敗しました";
	private const string BAN_USER_TEXT = "お客様へ\n\n運営ポリシーによって\nゲームの利用が制限されています。\nお問い合わせフォームからお問い合わせください。";
	private const string APP_UPDATE_TEXT = "アプリの最新バージョンが\n公開されています。\nGoogle Playより最新版のアプリを\nダウンロードしてください";

	/// <summary>
	/// はい　いいえタイプでのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeYesNo;
	
	/// <summary>
	/// OKタイプタイプでのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeOk;
	
	/// <summary>
	/// Retryタイプ時でのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeRetry;
	
	/// <summary>
	/// アプリ更新タイプ時でのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeAppUpdate;
	
	/// <summary>
	/// メンテナンス時でのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeMaintenance;
	
	/// <summary>
	/// IDが間違っているとき時でのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeLoginInvalidId;
	
	/// <summary>
	/// 不明なエラー時でのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeUnknownError;
	
	/// <summary>
	/// 警告時でのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeWarning;

	/// <summary>
	/// BAN対象アカウント時でのボタンオブジェクト
	/// </summary>
	private GameObject Button_TypeBanUser;

	/// <summary>
	/// Found under _rootDialog and toggled only by ConnectingMask, independent of which button
	/// group is shown.
	/// </summary>
	private GameObject BackGround;

	/// <summary>
	/// 閉じるボタン
	/// </summary>
	private GameObject ButtonClose;

	/// <summary>
	/// リトライ時に再度実行するアクション
	/// </summary>
	private List<Action> _retryAction = new List<Action>();
	
	/// <summary>
	/// 現在表示しているダイアログタイプ
	/// </summary>
	private Defs.SystemDialogType _currentType;

	public Defs.SystemDialogType CurrentType
	{
		// Last type chosen by ChangeDialog; OpenRetry compares against it to decide whether to
		// rebuild the board.
		get { return _currentType; }
	}

    private static SystemDialog _instance;
    /// <summary>
    /// Falls back to a scene search when Awake has not registered an instance yet; returns null if
    /// no SystemDialog exists.
    /// </summary>
    public static SystemDialog Instance
    {
        get
        {
            if (_instance == null)
            {
				_instance = FindObjectOfType<SystemDialog>();
            }

            return _instance;
        }
    }


	void Awake ()
	{
		//Instanceがある場合は警告
        if (_instance != null)
        {
            // A second SystemDialog returns before any lookups, so its button fields stay unset
            // while _instance keeps pointing at the first one.
            Debug.LogWarning("SystemDialog is Already Exist!");
            return;
        }

		//ダイアログはヘッダーの移動しない
		_headerMove = false;

		// Registered before CommonAwakeRoutine and the lookups below, which read _dialog and
		// _rootDialog.
		_instance = this;

		//アタッチされるダイアログ（親）の初期化
		CommonAwakeRoutine ();

		Button_TypeYesNo = _dialog.transform.FindChild ("ButtonBox/YesNo").gameObject;
		Button_TypeOk = _dialog.transform.FindChild ("ButtonBox/Ok").gameObject;
		Button_TypeRetry = _dialog.transform.FindChild ("ButtonBox/Retry").gameObject;
		Button_TypeAppUpdate = _dialog.transform.FindChild ("ButtonBox/AppUpdate").gameObject;
		Button_TypeMaintenance = _dialog.transform.FindChild ("ButtonBox/Maintenance").gameObject;
		Button_TypeLoginInvalidId = _dialog.transform.FindChild ("ButtonBox/LoginInvalidId").gameObject;
		Button_TypeUnknownError = _dialog.transform.FindChild ("ButtonBox/UnknownError").gameObject;
		Button_TypeWarning = _dialog.transform.FindChild ("ButtonBox/Warning").gameObject;
		Button_TypeBanUser = _dialog.transform.FindChild ("ButtonBox/BanUser").gameObject;

		BackGround = _rootDialog.transform.FindChild ("BackGround").gameObject;

		// Leaves every button group hidden and the root inactive, so the dialog starts closed.
		InitDialogBoard ();
	}

    // 削除
    private void OnDestroy()
    {
        // Clearing the static lets the Instance getter search the scene again after this object is
        // gone.
        _instance = null;
    }

	/// <summary>
	/// 基板を初期化します。
	/// </summary>
	private void InitDialogBoard()
	{
		// Also re-enables the title background that the BanUser layout switches off, and hides
		// _rootDialog.
		_text.text = string.Empty;
		_title.text = string.Empty;
		
		//閉じるボタンをオフ
		_closeButton.SetActive (false);

		//開く前は見えないようにするため、全ボタンを非表示
		Button_TypeYesNo.SetActive (false);
		Button_TypeOk.SetActive (false);
		Button_TypeRetry.SetActive (false);
		Button_TypeAppUpdate.SetActive (false);
		Button_TypeMaintenance.SetActive (false);
		Button_TypeLoginInvalidId.SetActive (false);
		Button_TypeUnknownError.SetActive (false);
		Button_TypeWarning.SetActive (false);
		Button_TypeBanUser.SetActive (false);

		_closeButton.SetActive (false);
		_titleBg.enabled = true;
		_rootDialog.SetActive(false);
	}

	/// <summary>
	/// 各ダイアログオブジェクトの状態を更新する
	/// </summary>
	private void ChangeDialog(Defs.SystemDialogType type)
	{
		//どれかが表示されているかもしれないので、オフに初期化
		InitDialogBoard ();

		// ChangeDialog calls InitDialogBoard first, so title and text are blank here; cases
		// without SetTitle/SetText keep them blank for the caller to fill.
		switch (type) {
		case Defs.SystemDialogType.YesNo:
			Button_TypeYesNo.SetActive (true);
			break;

		case Defs.SystemDialogType.Ok:
			Button_TypeOk.SetActive (true);
			break;

		case Defs.SystemDialogType.Retry:
			SetTitle(RETRY_TITLE);
			SetText(RETRY_TEXT,TextAnchor.MiddleCenter);
			Button_TypeRetry.SetActive (true);
			break;

		case Defs.SystemDialogType.AppUpdate:
			SetTitle(APP_UPDATE_TITLE);
			SetText(APP_UPDATE_TEXT,TextAnchor.MiddleCenter);
			Button_TypeAppUpdate.SetActive (true);
			break;

		case Defs.SystemDialogType.BanUser:
			SetTitle(BAN_USER_TITLE);
			SetText(BAN_USER_TEXT,TextAnchor.MiddleCenter);
			// The ban layout is resized to 925 by 559 and drops the title background, with the
			// title shown in red.
			SetWH(925f, 559f);
			_title.color = Color.red;
			_titleBg.enabled = false;
			Button_TypeBanUser.SetActive (true);
			break;

		case Defs.SystemDialogType.Maintenance:
			SetTitle(MAINTENANCE_TITLE);
			SetText(MAINTENANCE_TEXT,TextAnchor.MiddleCenter);
			Button_TypeMaintenance.SetActive (true);
			break;

		case Defs.SystemDialogType.LoginInvalidId:
			SetTitle(LOGIN_INVALID_ID_TITLE);
			SetText(LOGIN_INVALID_ID_TEXT,TextAnchor.MiddleCenter);
			Button_TypeLoginInvalidId.SetActive (true);
			break;
			
		case Defs.SystemDialogType.UnknownError:
			Button_TypeUnknownError.SetActive (true);
			break;

		case Defs.SystemDialogType.Warning:
			Button_TypeWarning.SetActive (true);
			break;
		}

		// Recorded even for a type with no case, in which case no button group is shown.
		_currentType = type;
	}

	/// <summary>
	/// リトライダイアログの「リトライ」のみ開く
	/// </summary>
	/// <param name="retryAction">Retry action.</param>
	public void OpenRetry(Action retryAction)
	{
		//リトライ時に実行するアクションをリストに追加
		_retryAction.Add (retryAction);

		//現在表示中のダイアログのタイプがリトライじゃない場合
		if (_currentType != Defs.SystemDialogType.Retry || (!IsOpen && !IsExecuting))
			ChangeDialog (Defs.SystemDialogType.Retry);

		// The board is rebuilt only if the shown type is not Retry or the dialog is neither open
		// nor executing; e.g. two requests failing while a retry dialog is up add two actions to
		// one dialog, and one press of Retry runs both.
		Open(false);

		// Re-enables the buttons that OnRetry disabled on the previous press.
		Button[] buttons = Button_TypeRetry.GetComponentsInChildren<Button> ();
		foreach (Button button in buttons) {
			button.interactable = true;
		}
	}

	/// <summary>
	/// メンテナンスダイアログを開く
	/// </summary>
	public void OpenMainteNance()
	{
		// Closing the maintenance web view sends the game back to the title flow.
		UIManager.Instance.commonWebView.AddCloseAction(() =>
			{
				goToTitle();
			});
		UIManager.Instance.commonWebView.WebViewOpen(Defs.WebViewType.Maintenance, string.Empty, string.Empty, string.Empty, Defs.BgType.Black);
		// Loading and connecting overlays are dismissed so they do not stay over the web view.
		SceneChangeManager.Instance.EndNowLoading ();
		UIManager.Instance.setVisibleConnectingScreen (false);
	}

	/// <summary>
	/// IDが間違っているとき
	/// </summary>
	public void OpenLoginInvalidId()
	{
		ChangeDialog (Defs.SystemDialogType.LoginInvalidId);
		Open(false);
	}

	/// <summary>
	/// アプリから非推奨バージョンチェックの通知を受けた時
	/// </summary>
	public void OpenAppUpdate()
	{
		ChangeDialog (Defs.SystemDialogType.AppUpdate);
		Open(false);
	}


	/// <summary>
	/// BAN対象のアカウントの時に表示する
	/// </summary>
	public void OpenBanUser()
	{
		ChangeDialog (Defs.SystemDialogType.BanUser);
		Open(false);
	}

	/// <summary>
	/// エラーを表示する
	/// </summary>
	public void OpenError(string title, string text)
	{
		// Title and text are set after ChangeDialog because its reset clears them.
		ChangeDialog (Defs.SystemDialogType.UnknownError);
		SetTitle(title) ;
		SetText (text);
		Open(false);
	}

	/// <summary>
	/// 不明なエラーを表示する
	/// </summary>
	public void OpenUnknownError(string title, string text)
	{
		ChangeDialog (Defs.SystemDialogType.UnknownError);
		SetTitle(title) ;
		SetText (text);
		Open(false);
	}

	/// <summary>
	/// 警告を表示する
	/// </summary>
	public void OpenWarning(string title, string text)
	{
		ChangeDialog (Defs.SystemDialogType.Warning);
		SetTitle(title) ;
		SetText (text);
		Open(false);
	}

	/// <summary>
	/// No callbacks are stored for Yes, No or Ok; each only closes the dialog.
	/// </summary>
	public void OnYes()
	{
		Close ();
	}

	public void OnNo()
	{
		Close ();
	}

	public void OnOk()
	{
		Close ();
	}

	public void OnRetry()
	{
		//2重に押されないように非インタラクティブに設定
		Button[] buttons = Button_TypeRetry.GetComponentsInChildren<Button> ();
		foreach (Button button in buttons) {
			// Disabled to block a double press while the retry runs; only OpenRetry turns them
			// back on.
			button.interactable = false;
		}

		//リトライ実行
		for(int i = 0; i < _retryAction.Count; i++)
			_retryAction[i]();

		// Count is re-read each pass, so an action added by OpenRetry while the list runs also
		// executes in this pass; Clear then empties everything that ran.
		_retryAction.Clear();
	}

	/// <summary>
	/// リトライ処理が終わった際に呼び出す（処理が終わったらタイトルへ戻る）
	/// </summary>
	public void OnRetryFinish()
	{
		// Does nothing if the dialog is already closed; otherwise it ends loading and the scene
		// manager's wait before closing.
		if(IsOpen) {
			//ダイアログに行く処理中に待ち時間を残して削除するのはおかしいため
			SceneChangeManager.Instance.EndNowLoading ();
			SceneChangeManager.Instance.waitBreak();
			Close();
		}
	}

	/// <summary>
	/// タイトルへ戻る処理
	/// </summary>
	public void OnTitle()
	{
		// Pending retries are dropped so none survive the return to the title.
		_retryAction.Clear ();
		goToTitle ();
	}

	/// <summary>
	/// アプリ更新の処理
	/// </summary>
	public void OnAppUpdate()
	{
		// Opens the store page, then quits the application.
		Application.OpenURL(MainSystem.APPLICATION_STORE_URL);
		Application.Quit ();
	}

	/// <summary>
	/// アプリからBAN対象のアカウントだった時
	/// </summary>
	public void OnBanUser()
	{
		OnTitle ();
	}

	/// <summary>
	/// メンテナンスの処理
	/// </summary>
	public void OnMaintenance()
	{
		Close();
	}

	/// <summary>
	/// IDが違っていた時の処理
	/// </summary>
	public void OnLoginInvalidId()
	{
		// The stored GUID is deleted before the return to the title.
		ModelManager.APIManager.DeleteGuid();
		OnTitle ();
	}

	/// <summary>
	/// エラー時に選択できる肢は一つなので、同じ処理
	/// </summary>
	public void OnUnknownError()
	{
		OnTitle();
	}

	/// <summary>
	/// 警告時に選択できる肢は一つ。
	/// </summary>
	public void OnWarning()
	{
		Close();
	}

	public void ConnectingMask(bool active)
	{
		BackGround.SetActive(active);
	}

	/// <summary>
	/// エラーでタイトルに飛ぶとき
	/// </summary>
	private void goToTitle()
	{
		//復帰を不能にするため、リトライ処理待ちを無視
		APIBase.IsCommunicationErrorWaiting = false;
		
		//バンドルを消す
		AssetBundles.AssetBundleManager.Reset ();
		// AssetBundleManager.Reset runs before its GameObject is destroyed; the "Common" object
		// goes next, and only then is the "init" scene loaded.
		Destroy (GameObject.Find ("AssetBundleManager"));
		
		//ぶら下がるDontDestroyOnLoadがないかしっかり削除を確認
		Destroy (GameObject.Find ("Common"));
		
		//メンテナンスサーバー経由で最新のメンテナンス情報を取りに行く
		Application.LoadLevel ("init");
	}
}
