/*
 * Drives a social sharing options screen. Its properties read and write UI Text fields directly.
 * The share buttons build a message from the displayed user ID and pass it to SNSPost. The
 * inviter-input dialog opens over a shared backdrop, and CloseDialog hides that backdrop again.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionSNS : MonoBehaviour {

	[SerializeField] SNSPost snsPost;
	//ユーザーID
	[SerializeField] Text userId;
	/// <summary>
	/// The label is the only store of the ID, so reading returns whatever text is currently shown.
	/// </summary>
	public string UserId
	{
		set { 
			userId.text = value;
		}
		get {
			return userId.text;
		}
	}

	//招待者数
	[SerializeField] Text inviteNum;
	public string InviteNum
	{
		set { 
			inviteNum.text = value;
		}
		get {
			return inviteNum.text;
		}
	}

	//紹介者入力
	[SerializeField] GameObject DialogInviteInput;	//入力ダイアログのゲームオブジェクト
	[SerializeField] GameObject DialogError;		//入力エラーダイアログのゲームオブジェクト
	[SerializeField] GameObject DialogBackGround;	//ダイアログ背景のゲームオブジェクト
	[SerializeField] InputField inputField;//入力
	string _inputNum;
	public string InputNum
	{
		set { 
			_inputNum = value;
		}
		get {
			return _inputNum;
		}
	}
		
	//初期化
	void Awake()
	{
		// Hidden at startup so it appears only through OnClickInviteInput.
		DialogInviteInput.SetActive(false);
	}

	//初期処理
	void Start () 
	{
		UserId = "987654321";
		InviteNum = "987654321人";
	}
	
	//Twitter投稿
	public void OnClickSNSTwitter()
	{
		string text = "Twitter" + UserId + "XXX";
		snsPost.PostTwitter(text);
	}

	//Line投稿
	public void OnClickSNSLine()
	{
		string text = "Line" + UserId + "XXX";
		snsPost.PostLine(text);
	}

	//紹介者入力クリック
	public void OnClickInviteInput()
	{
		OpenDialog();
		DialogInviteInput.SetActive(true);
	}

	//決定ボタンクリック
	public void OnClickInviteInputComplete()
	{
		CloseDialog();
		// The code is stored only after the dialog closes, exactly as typed.
		InputNum = inputField.text;
		Debug.Log("==SKD Send Input String=" + InputNum);
	}

	//入力が不正な場合
	public void OnInputError()
	{
		OpenDialog();
		DialogError.SetActive(true);
	}

	//戻る
	public void OnClickBack()
	{
		SingletonMonoBehaviour<SceneChangeManager>.Instance.startChangePrevScene(SceneChangeManager.LoadingType.Default, false);
	}

	//ダイアログ制御
	void OpenDialog()
	{
		DialogBackGround.SetActive(true);
	}

	/// <summary>
	/// Hides the backdrop and the input dialog, but leaves DialogError as it is.
	/// </summary>
	public void CloseDialog()
	{
		DialogBackGround.SetActive(false);
		DialogInviteInput.SetActive(false);
	}
}
