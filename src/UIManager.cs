/*
 * Keeps the shared UI (header, footer, options, web view, help window, dialogs and doll detail) on
 * one UIManager, registered in Awake and reached through Instance. Before a scene loads,
 * CheckNextSceneName matches the scene name against three lists and shows or hides the header,
 * footer and options over headerShowTime seconds. OpenDialog reuses the single GeneralDialog and
 * wraps the caller's callback, so each button closes it and then reports a button code. The static
 * helpers go through Instance, so they need a UIManager in the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// ダイアログで押されたボタンを受け取る（1:OK 2:はい 3:いいえ）
/// </summary>
public delegate void DialogCallBack(int pressButton);

/// <summary>
/// 共通UI（"Common/UI"）の管理クラス。
/// ヘッダー・フッター・オプション・WebView・ヘルプ・共通ダイアログを持ち、シーンごとにヘッダー類の表示を切り替える。
/// </summary>
public class UIManager : MonoBehaviour
{
	// OpenDialog の種類
	private const int DIALOG_TYPE_OK = 0;
	/// <summary>
	/// Only this value is tested in OpenDialog; any other type value gets the OK-only layout.
	/// </summary>
	private const int DIALOG_TYPE_YES_NO = 1;

	// DialogCallBack に渡すボタン
	private const int BUTTON_OK = 1;
	private const int BUTTON_YES = 2;
	private const int BUTTON_NO = 3;

	/// <summary>
	/// ヘッダーを出さないシーン
	/// </summary>
	private static readonly List<string> NoHeaderScenes = new List<string>
	{
		"init",
		"Boot",
		"TitleMenu",
		"adv",
		"inGame",
		"GachaAnim",
		"GachaAnimResult",
		"DollCompositionAnim",
		"CommunicationTest",
		"empty",
	};

	/// <summary>
	/// フッターを出すシーン（CommonFooter.CheckScene がボタンを持つシーン）
	/// </summary>
	private static readonly List<string> FooterScenes = new List<string>
	{
		"RootMenu",
		"ShopTop",
		"town_map",
	};

	/// <summary>
	/// オプションを出すシーン
	/// </summary>
	private static readonly List<string> OptionScenes = new List<string>
	{
		"RootMenu",
	};

	private static UIManager _instance;

	/// <summary>
	/// 登録前（Awake前）はシーンから探す。なければ null
	/// </summary>
	public static UIManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// The object found here is cached, so if another UIManager's Awake runs later, it
				// finds _instance already set and only logs.
				_instance = FindObjectOfType<UIManager>();
			}
			return _instance;
		}
	}

	public CommonHeader commonHeader;
	public CommonFooter commonFooter;
	public CommonWebView commonWebView;
	public OptionManager optionManager;
	public HelpWindow HelpWindow;
	public PurchaseDialog dialogPurchase;
	public PayStoneDialog dialogPayStone;
	public PossesionOverDialog dialogPossesionOver;

	/// <summary>
	/// OpenDialog で使うダイアログ
	/// </summary>
	public GeneralDialog dialogGeneral;

	/// <summary>
	/// ドール詳細のプレハブ（開くたびに作り、閉じると DollDetail が自分で消える）
	/// </summary>
	[SerializeField]
	private DollDetail _dollDetailPrefab;

	/// <summary>
	/// 通信中画面
	/// </summary>
	[SerializeField]
	private GameObject _connectingScreen;

	/// <summary>
	/// 画面の余白を隠す帯（インゲームでは外す）
	/// </summary>
	[SerializeField]
	private GameObject _hideSpace;

	/// <summary>
	/// ヘッダー・フッター・オプションの出し入れにかける秒数
	/// </summary>
	public float headerShowTime = 0.3f;

	public bool isNeedHeaderScene { get; private set; }
	public bool isNeedFooterScene { get; private set; }
	public bool isNeedOptionScene { get; private set; }

	private DollDetail _dollDetail;

	void Awake()
	{
		// A duplicate is neither registered nor destroyed. Its OnDestroy leaves _instance alone
		// because _instance is not this.
		if (_instance != null && _instance != this)
		{
			Debug.LogWarning("UIManager is Already Exist!");
			return;
		}
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// UIManager 上でコルーチンを動かす（シーンが変わっても止まらない）
	/// </summary>
	public static Coroutine SetCoroutine(IEnumerator routine)
	{
		// When no UIManager exists, Instance is null and this call throws a
		// NullReferenceException.
		return Instance.StartCoroutine(routine);
	}

	/// <summary>
	/// 共通ダイアログを開く
	/// </summary>
	/// <param name="type">0:OKのみ 1:はい・いいえ</param>
	/// <param name="msg">本文</param>
	/// <param name="callBack">押されたボタン（1:OK 2:はい 3:いいえ）を受け取る。押すとダイアログは閉じる</param>
	/// <param name="isBlackBack">背景を黒にする（false なら透明）</param>
	public static void OpenDialog(int type, string msg, DialogCallBack callBack, bool isBlackBack)
	{
		GeneralDialog dialog = Instance.dialogGeneral;

		UnityAction positiveAction = () => {
			// The dialog closes before the callback runs. A callback that opens a new dialog
			// through OpenDialog therefore isn't closed again by this action.
			dialog.Close();
			if (callBack != null)
			{
				// Type 1 reports 2 (yes), and any other type reports 1 (OK). For example, type 0
				// calls callBack(1).
				callBack(type == DIALOG_TYPE_YES_NO ? BUTTON_YES : BUTTON_OK);
			}
		};
		UnityAction negativeAction = () => {
			dialog.Close();
			if (callBack != null)
			{
				callBack(BUTTON_NO);
			}
		};

		if (type == DIALOG_TYPE_YES_NO)
		{
			dialog.Set(string.Empty, msg, positiveAction, negativeAction);
			dialog.ShowYesNoButton();
		}
		else
		{
			// 閉じるボタンに前のダイアログの「いいえ」が残らないよう、閉じるだけの処理に差し替える
			dialog.Set(string.Empty, msg, positiveAction, () => dialog.Close());
			dialog.ShowOkButton();
		}
		dialog.Open(isBlackBack ? Defs.BgType.Black : Defs.BgType.Clear);
	}

	/// <summary>
	/// 通信中画面の表示切り替え
	/// </summary>
	public void setVisibleConnectingScreen(bool visible)
	{
		if (_connectingScreen != null)
		{
			_connectingScreen.SetActive(visible);
		}
	}

	/// <summary>
	/// 次のシーンに合わせて、ヘッダー・フッター・オプションを出し入れする（シーンを読み込む前に呼ばれる）
	/// </summary>
	public void CheckNextSceneName(string sceneName)
	{
		// The names must match exactly. Because the header list names the scenes to exclude, any
		// unlisted scene gets a header. For example, "ShopTop" gets a header and footer but no
		// options, and "inGame" gets none of the three.
		isNeedHeaderScene = !NoHeaderScenes.Contains(sceneName);
		isNeedFooterScene = FooterScenes.Contains(sceneName);
		isNeedOptionScene = OptionScenes.Contains(sceneName);

		if (commonHeader != null)
		{
			if (isNeedHeaderScene)
			{
				commonHeader.Show(headerShowTime);
			}
			else
			{
				commonHeader.Hide(headerShowTime);
			}
			// 戻るボタンはホーム以外のヘッダーに出す（戻り先は各シーンが SetBackScene で決める）
			commonHeader.SetActiveBackButton(isNeedHeaderScene && sceneName != "RootMenu");
		}
		if (commonFooter != null)
		{
			// CheckScene receives every scene name, including scenes that hide the footer, and it
			// runs before Show or Hide.
			commonFooter.CheckScene(sceneName);
			if (isNeedFooterScene)
			{
				commonFooter.Show(headerShowTime);
			}
			else
			{
				commonFooter.Hide(headerShowTime);
			}
		}
		if (optionManager != null)
		{
			if (isNeedOptionScene)
			{
				optionManager.Show(headerShowTime);
			}
			else
			{
				optionManager.Hide(headerShowTime);
			}
		}
	}

	/// <summary>
	/// 画面の余白を隠す帯の表示切り替え
	/// </summary>
	public void SetHideSpace(bool isHide)
	{
		if (_hideSpace != null)
		{
			_hideSpace.SetActive(isHide);
		}
	}

	/// <summary>
	/// ドールかパーツの簡易説明を、タップした位置に開く
	/// </summary>
	/// <param name="position">タップした画面上の位置</param>
	/// <param name="type">0:なし 1:ドール 2:パーツ</param>
	/// <param name="id">マスターID</param>
	public void ShowHelp(Vector3 position, int type, int id)
	{
		HelpWindow.ShowHelp(type, id, () => {
			RectTransform window = HelpWindow.HelpWindowDialog;
			// 画面の中央側へ開くよう、タップ位置のある側を基点にする
			window.pivot = new Vector2(position.x > Screen.width / 2f ? 1f : 0f, position.y > Screen.height / 2f ? 1f : 0f);
			window.position = position;
		});
	}

	/// <summary>
	/// ドール詳細を開く
	/// </summary>
	public void OpenDollWindow(UserDataModel.DollParam dollParam, Action finish, Action openFinish, Action<UserDataModel.DollParam> closeFinish)
	{
		if (_dollDetail == null)
		{
			// One instance is created as a child of UIManager and reused. Once it destroys itself
			// on close, Unity's null comparison makes _dollDetail equal null, and the next call
			// instantiates a fresh one.
			_dollDetail = Instantiate(_dollDetailPrefab, transform, false);
		}
		_dollDetail.OpenDollWindow(dollParam, finish, openFinish, closeFinish);
	}

	/// <summary>
	/// 開いているドール詳細（なければ null）
	/// </summary>
	public DollDetail getDollDetail()
	{
		return _dollDetail;
	}
}
