/*
 * Configures a shared dialog with yes/no, ok and close buttons. Awake finds each button and its
 * Text child under fixed paths in _dialog. The Set overloads write the title, body and button
 * labels and wire the click actions. The positive action goes to both the yes and ok buttons and
 * the negative action to both the no and close buttons; a close action replaces the negative one
 * on the close button. The Show and Hide methods switch between the yes/no group and the ok group
 * by toggling their parent objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;  

/// <summary>
/// ダイアログは一般的に使われるダイアログ。
/// </summary>
public class GeneralDialog : DialogBase
{
    /// <summary>
    /// YesNoダイアログ時のYesボタン
    /// </summary>
    private Button _yesButton;
    /// <summary>
    /// YesNoダイアログ時のNoボタン
    /// </summary>
    private Button _noButton;
    /// <summary>
    /// OKのダイアログ時のOkボタン
    /// </summary>
    private Button _okButton;

    /// <summary>
    /// YesNoダイアログ時のYesボタンのテキスト
    /// </summary>
    private Text _yesText;
    /// <summary>
    /// YesNoダイアログ時のNoボタンのテキスト
    /// </summary>
    private Text _noText;
    /// <summary>
    /// OKのダイアログ時のOkボタンのテキスト
    /// </summary>
    private Text _okText;

    /// <summary>
    /// PositiveButtonに登録されたボタンアクションを保持
    /// </summary>
    private UnityAction _positiveAction;
    /// <summary>
    /// NegativeButtonに登録されたボタンアクションを保持
    /// </summary>
    private UnityAction _negativeAction;
    /// <summary>
    /// CloseButtonに登録されたボタンアクションを保持
    /// </summary>
    private UnityAction _closeAction;

    private void Awake()
    {
        CommonAwakeRoutine();

        // Each lookup is optional: a missing path leaves that button and its text null.
        Transform bufYes = _dialog.transform.FindChild("ButtonBox/YesNo/ButtonYes");
        if (bufYes != null)
        {
            this._yesButton = bufYes.gameObject.GetComponent<Button>();
            this._yesText = this._yesButton.gameObject.transform.FindChild("Text").GetComponent<Text>();
        }

        Transform bufNo = _dialog.transform.FindChild("ButtonBox/YesNo/ButtonNo");
        if (bufNo != null)
        {
            this._noButton = bufNo.gameObject.GetComponent<Button>();
            this._noText = this._noButton.gameObject.transform.FindChild("Text").GetComponent<Text>();
        }

        Transform bufOk = _dialog.transform.FindChild("ButtonBox/Ok/ButtonOk");
        if (bufOk != null)
        {
            this._okButton = bufOk.gameObject.GetComponent<Button>();
            this._okText = this._okButton.gameObject.transform.FindChild("Text").GetComponent<Text>();
        }

    }

    /// <summary>
    /// ダイアログに表示される内容を一任できる、唯一のダイアログのセット関数。
    /// </summary>
    /// <param name="title"></param> ダイアログのtitle文
    /// <param name="text"></param> ダイアログのText文
    /// <param name="positiveBtnText"></param> positiveButtonText(Yesボタン、Okボタン)
    /// <param name="negativeButtonText"></param> negativeButtonText(Noボタン、Noボタン)
    /// <param name="positiveAction"></param> positiveButtonのアクション(Yesボタン、Okボタン)
    /// <param name="negativeAction"></param> negativeButtonのアクション(Noボタン、Noボタン)
    /// <param name="closeAction"></param> closeに関数をする場合の、自動閉まるなどの関数を置き換え可能
    public void Set(string title = "", string text = "",
        string positiveBtnText = "", string negativeButtonText = "",
        UnityAction positiveAction = null, UnityAction negativeAction = null, UnityAction closeAction = null)
    {
        // Empty strings are the defaults and leave that part unchanged, so a later Set can update
        // only some fields.
        if (0 < text.Length)
        {
            this.SetText(text);
        }

        if (0 < title.Length)
        {
            this.SetTitle(title);
        }

        if (0 < positiveBtnText.Length)
        {
            // The positive label is written to both the yes and ok buttons, whichever group is
            // shown.
            this._yesText.text = positiveBtnText;
            this._okText.text = positiveBtnText;
        }

        if (0 < negativeButtonText.Length)
        {
            this._noText.text = negativeButtonText;
        }

        if (positiveAction != null)
        {
            // The previous positive action is removed before the new one is added, so repeated Set
            // calls keep one managed listener per button instead of stacking them. Listeners added
            // through AddYesAction or AddOkAction are not touched.
            if (this._positiveAction != null)
            {
                this._yesButton.onClick.RemoveListener(_positiveAction);
                this._okButton.onClick.RemoveListener(_positiveAction);
            }
            this._yesButton.onClick.AddListener(positiveAction);
            this._okButton.onClick.AddListener(positiveAction);

            this._positiveAction = positiveAction;
        }
        
        if (negativeAction != null)
        {
            if (this._negativeAction != null)
            {
                this._noButton.onClick.RemoveListener(_negativeAction);
                this._closeButton.GetComponent<Button>().onClick.RemoveListener(_negativeAction);
            }
            this._noButton.onClick.AddListener(negativeAction);
            // Binding the negative action to the close button makes closing behave like pressing
            // no, unless a close action is given.
            this._closeButton.GetComponent<Button>().onClick.AddListener(negativeAction);

            this._negativeAction = negativeAction;
        }

        if (closeAction != null)
        {
            // A close action takes over the close button from the negative action. The negative
            // action stays on the no button, and _negativeAction still holds it.
            if (this._negativeAction != null)
            {
                this._closeButton.GetComponent<Button>().onClick.RemoveListener(_negativeAction);
            }
            if(this._closeAction != null)
            {
                this._closeButton.GetComponent<Button>().onClick.RemoveListener(_closeAction);
            }
            this._closeButton.GetComponent<Button>().onClick.AddListener(closeAction);

            this._closeAction = closeAction;
        }
    }

    /// <summary>
    /// 上記の関数と見た目の見通しをよくしたセット関数。
    /// </summary>
    public void Set(string title, string text, TextAnchor alignment, 
        string positiveBtnText = "", string negativeButtonText = "",
        UnityAction positiveAction = null, UnityAction negativeAction = null)
    {
        Set(title, text, positiveBtnText, negativeButtonText, positiveAction, negativeAction);
        // This overload passes no close action, so a close action from an earlier call stays on
        // the close button.
        this._text.alignment = alignment;
    }

	/// <summary>
	/// 単純にタイトルをセット
	/// </summary>
    public void Set(string title, string text, UnityAction positiveAction = null, UnityAction negativeAction = null)
    {
        // Empty labels keep the current button texts, and the close action is left as it is.
        Set(title, text, string.Empty, string.Empty, positiveAction, negativeAction, null);
    }

    /// <summary>
    /// yesボタンの追加アクションを行う場合のメソッド
    /// </summary>
    public void AddYesAction(UnityAction action)
    {
        // These Add methods stack extra listeners on top of the one Set manages, and Set never
        // removes them.
        _yesButton.GetComponent<Button>().onClick.AddListener(action);
    }

    /// <summary>
    /// noボタンの追加アクションを行う場合のメソッド
    /// </summary>
	public void AddNoAction(UnityAction action)
    {
        _noButton.GetComponent<Button>().onClick.AddListener(action);
    }

    /// <summary>
    /// okボタンの追加アクションを行う場合のメソッド
    /// </summary>
	public void AddOkAction(UnityAction action)
    {
        _okButton.GetComponent<Button>().onClick.AddListener(action);
    }

    /// <summary>
    /// closeボタンの追加アクションを行う場合のメソッド
    /// </summary>
    public void AddCloseAction(UnityAction action)
    {
        _closeButton.GetComponent<Button>().onClick.AddListener(action);
    }

    /// <summary>
    /// yesボタンを触らないでほしい場合にnoの透明化、yesにSetActiveで消す。
    /// 出していないときは常に押しやすいところに表示されているので使わない。
    /// </summary>
    public void HideYesNoButton()
    {
        // Deactivates the shared parent ButtonBox/YesNo, which hides the no button too.
        _yesButton.gameObject.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// OKボタンを出したくない場合に使用
    /// </summary>
    public void HideOkButton()
    {
        // Deactivates the parent ButtonBox/Ok group.
        _okButton.gameObject.transform.parent.gameObject.SetActive(false);

    }

    public void HideCloseButton()
    {
        // The close button itself is toggled, not a parent group.
        _closeButton.gameObject.SetActive(false);
    }

    public void HideAllButton()
    {
        // The close button is left as it is.
        HideYesNoButton();
        HideOkButton();
    }
    
    /// <summary>
    /// Yesボタンを出したい
    /// </summary>
    public void ShowYesNoButton()
    {
        _yesButton.gameObject.transform.parent.gameObject.SetActive(true);
        // Showing one group always hides the other, so these methods never show yes/no and ok
        // together.
        HideOkButton();
    }

    /// <summary>
    /// OKボタンを出したい。Closeと合わせて使用して、ボタンを2つだしたくない場合に使用
    /// </summary>
    public void ShowOkButton()
    {
        _okButton.gameObject.transform.parent.gameObject.SetActive(true);
        HideYesNoButton();
    }

    /// <summary>
    /// CloseButtonを出したい
    /// </summary>
    public void ShowCloseButton()
    {
        _closeButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// 文章の行間
    /// </summary>
    public void setMainTextSpacing(float num = 0.5f)
    {
        // Changes only the body text's line spacing; the default is 0.5.
        if (_text != null)
        {
            _text.lineSpacing = num;
        }
    }

    
}
