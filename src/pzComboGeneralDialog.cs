/*
 * A general dialog variant with a title and a list of combo icon entries. Each entry's image and
 * child "Text" label can be set by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class pzComboGeneralDialog : GeneralDialog
{
	[Header("タイトルのテキスト")]
	public Text _Title;
	[Header("コンボアイコンのGameObject")]
	public List<GameObject> _comboObjectList = new List<GameObject>();

	//コンボ名と画像の切り替えを行う
	public void setComboDialogImage( int id, Sprite iconImg )
	{
		// An id at or past the end of the list is ignored.
		if( _comboObjectList.Count > id )
		{
			_comboObjectList[id].GetComponent < Image >().sprite = iconImg;
		}
	}

	public void setComboDialogText( int id, string comboText )
	{
		if( _comboObjectList.Count > id )
		{
			_comboObjectList[id].transform.Find("Text").GetComponent<Text>().text = comboText;
		}
	}

	/// <summary>
	/// ダイアログのタイトルを変更する
	/// </summary>
	/// <param name="title">Title.</param>
	public void SetTitle( string title = "" )
	{
		_Title.text = title;
	}

}
