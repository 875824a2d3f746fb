/*
 * Name entry dialog: OK sends the typed name to a login request behind a connecting screen and
 * passes the response to _boot, and OnTextChanged strips characters the name field cannot show.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using UnityEngine.Events;

/// <summary>
/// ダイアログクラス
/// </summary>
public class NameRegisterDialog : GeneralDialog
{
	[SerializeField]
	private Boot _boot;
	[SerializeField]
	private InputField	_nameText;				//!< ネームバーテキスト


	/// <summary>
	/// OKボタンクリック
	/// </summary>
	public void OnClick_ButtonOk()
	{
		// An empty name opens a warning instead of sending anything.
		string name = _nameText.text ?? string.Empty;

		// 名前を入力された
		if( string.IsNullOrEmpty( name ) == false )
		{
			// 名前を入力して通信開始
			UIManager.Instance.setVisibleConnectingScreen( true );
			ModelManager.SetCoroutine( APIManager.Instance.Login( name, onCompleteRegister ) );
		}
		else
		{
			SystemDialog.Instance.OpenWarning("<color=#ef0000>CAUTION!</color>", "名前を入力してください。" );
		}
	}
	/// <summary>
	/// 背景クリック
	/// </summary>
	public void OnClick_BackGround() 
	{
	}

	/// <summary>
	/// 登録成功のコールバック
	/// </summary>
	/// <param name="response"></param>
	private void onCompleteRegister( UserDataModel.LoginResponse response )
	{
		// Hides the connecting screen shown in OnClick_ButtonOk before forwarding the response.
		UIManager.Instance.setVisibleConnectingScreen( false );
		_boot.OnCompleteRegister( response );
	}

	/// <summary>
	/// 禁止文字のフィルター
	/// </summary>
	public void OnTextChanged()
	{
		StringBuilder sb = new StringBuilder();
		string str = _nameText.text;

		foreach ( char c in str )
		{
			if ( c == '\n' || c == '\r' ) continue;
			// Both surrogate halves are dropped, so characters outside the Basic Multilingual
			// Plane, such as most emoji, vanish entirely.
			if ( char.IsHighSurrogate( c ) || char.IsLowSurrogate( c ) ) continue;
			// With no font set, every character is dropped.
			if ( _nameText.textComponent.font && _nameText.textComponent.font.HasCharacter( c ) ) {
				sb.Append( c );
			} else {}
		}

		_nameText.text = sb.ToString();
	}
}
