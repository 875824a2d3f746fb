/*
 * Fills a GeneralDialog with a preview of an event-point exchange. SetChangeReward stores the
 * exchange data and fills up to four reward icons from its item list. Unused slots get the empty
 * sprite from the linked EventReward. It then writes a line showing current points and the points
 * left after the exchange. Small setters change the title and toggle the points-line background
 * and a notice object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ChangeGeneralDialog : GeneralDialog {

	[SerializeField]
	private CharaPartsIcon[] _rewardIcons;

	[SerializeField]
	private Text		_ChangePtText;

	[SerializeField]
	private Text		_ChangeTitleText;

	[SerializeField]
	private GameObject	_ChangePtTextBG;

	[SerializeField]
	private GameObject	_ChangeNoticeText;

	[Header("リワード画面")]
	public EventReward	_EventReward;

	private UserDataModel.EventPointChangeData _changeData;

	/// <summary>
	/// Number of reward slots filled; _rewardIcons must hold at least this many elements or the
	/// loop indexes past its end.
	/// </summary>
	private int reward_max = 4;


	/// <summary>
	/// Coroutine that waits the given seconds of scaled time, then runs the action.
	/// </summary>
	private IEnumerator DelayMethod(float waitTime, Action action)
	{
		yield return new WaitForSeconds(waitTime);
		action();
	}

	public void SetChangeTitle( string title )
	{
		_ChangeTitleText.text = title;
	}

	public void ShowPtText( bool show )
	{
		_ChangePtTextBG.SetActive( show );
	}

	public void ShowNoticeText( bool show )
	{
		_ChangeNoticeText.SetActive( show );
	}

	public void SetChangeReward( UserDataModel.EventPointChangeData data )
	{
		_changeData = data;

		//報酬セット
		for( int count = 0; count < reward_max; ++count )
		{
			// Slots past the item list get an empty frame, so two items fill slots 0 and 1 and
			// blank slots 2 and 3.
			if( count < _changeData.item_list.Length )
			{
				_rewardIcons[count].Set( _changeData.item_list[count].item_type, _changeData.item_list[count].item_id, delegate () { ; }, false );

				_rewardIcons[count].SetHelpButton(
					_changeData.item_list[count].item_type,
					_changeData.item_list[count].item_id
				);
				_rewardIcons[count].setNum( _changeData.item_list[count].num );
				_rewardIcons[count].transform.FindChild( "Frame" ).GetComponent<RectTransform>().sizeDelta = new Vector2( 128, 128 );
			}
			else
			{
				_rewardIcons[count].transform.FindChild( "Frame" ).GetComponent<Image>().sprite = _EventReward.GetEmptySprite( );
				_rewardIcons[count].transform.FindChild( "Frame" ).GetComponent<RectTransform>().sizeDelta = new Vector2( 140, 140 );
				_rewardIcons[count].hideNum( );
				_rewardIcons[count].ImageSetActive( false );
			}
			_rewardIcons[count].setActive( true );
		}

		// Both figures are right-aligned to nine characters with PadLeft so their columns line up.
		int curpt = _EventReward.GetEventpointRewardResponse().use_ep;
		// Remaining points are use_ep minus the exchange cost, e.g. 1200 - 300 = 900; the result
		// goes negative if the cost is larger.
		int afterpt = curpt - _changeData.change_ep;

		//獲得pt情報
		_ChangePtText.text =
			curpt.ToString( ).PadLeft( 9, ' ' ) + "pt　 "
			+ "→　 "
			+ afterpt.ToString( ).PadLeft( 9, ' ' ) + "pt";
	}
}
