/*
 * Shows a message one character at a time: SetText resets the window, Update reveals characters on
 * a timer, ShowAll jumps to the full text, and IsEnd reports when revealing has stopped.
 */
using UnityEngine;
using UnityEngine.UI;
using uTools;

public class IngameTutorialMessageWindow : MonoBehaviour
{
	[SerializeField]
	private Text _messageText;
	[SerializeField]
	private RectTransform _tapIcon;
	[SerializeField]
	private uTweenAnchoredPosition _posAnim;

	private string dispText;
	private string baseText;
	private int dispCnt;
	private bool dispTapIcon;
	private float dispTimer;
	private State currentState;

	private readonly float DefaultDelayTime  = 0.4f;
	private readonly float DefaultRepeatTime = 0.04f;
	

	private enum State
	{
		None,
		Message,
		End,
	}

	public void SetText( string text , bool icon )
	{
		baseText = text;
		currentState  = State.Message;
		// The first character appears after 0.4 s, then one every 0.04 s; a 5-character message
		// completes about 0.56 s after SetText.
		dispTimer     = DefaultDelayTime;
		dispCnt       = 0;
		_messageText.text = string.Empty;
		_tapIcon.gameObject.SetActive(false);
		dispTapIcon  = icon;
	}

	private void Update()
	{
		if (currentState == State.Message)
		{
			dispTimer -= Time.deltaTime;
			if (dispTimer <= 0)
			{
				// Adding the interval instead of resetting keeps the cadence, but at most one
				// character is added per frame.
				dispTimer += DefaultRepeatTime;
				dispCnt++;
				SetText(dispCnt);
			}
		}
	}
	
	private void SetText( int cnt )
	{
		dispText = baseText.Substring(0, cnt);
		_messageText.text = dispText;
		if (cnt >= baseText.Length)
		{
			if (dispTapIcon == true)
			{
				_tapIcon.gameObject.SetActive(true);
				_posAnim.RePlay(PlayDirection.Forward);
			}
			currentState = State.End;
		}
	}

	public void ShowAll( )
	{
		if (currentState == State.Message)
		{
			dispText = baseText;
			_messageText.text = dispText;

			if (dispTapIcon == true)
			{
				_tapIcon.gameObject.SetActive(true);
				_posAnim.RePlay(PlayDirection.Forward);
			}
			currentState = State.End;
		}
	}

	public bool IsEnd()
	{
		// Also true in None, before any text has been set.
		return (currentState != State.Message);
	}

}
