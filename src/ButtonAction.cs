/*
 * Forwards a UI click to the action last set through ClickAction; with none set, the click does
 * nothing.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAction : MonoBehaviour
{
	private Action _buttonAction;

	public void OnClick()
	{
		if (_buttonAction != null)
		{
			_buttonAction();
		}
	}

	public Action ClickAction
	{
		set { _buttonAction = value; }
	}
}
