/*
 * Shows one information plate at a time, chosen by the current tab index, and mirrors the tab
 * background for tab 1.
 */
using UnityEngine;
using System.Collections.Generic;


public class pzDollInfoPlateControl : MonoBehaviour
{
	private int m_TabID = 0;

	[SerializeField,TooltipAttribute("切り替え用のボタン(タブ)をリストで管理")]
	public List< GameObject > m_TabList = new List< GameObject >();
	[SerializeField,TooltipAttribute("切り替えるドールorパーツの情報リスト")]
	public List< GameObject > m_PlateList = new List< GameObject >();
	[SerializeField,TooltipAttribute("切り替えるドールorパーツのボタン素材")]
	public List< Sprite > m_ButtonPartsList = new List< Sprite >();

	void Start ()
	{
		setup_InfoPlate ();
	}
	void Update ()
	{

	}

	/// <summary>
	/// Activates only the plate at m_TabID and deactivates the rest. If m_TabID is out of range,
	/// every plate is hidden.
	/// </summary>
	public void setup_InfoPlate()
	{
		for( int i = 0; i < m_PlateList.Count; i++ )
		{
			if( i == m_TabID )
			{
				m_PlateList[i].SetActive( true );
			}
			else
			{
				m_PlateList[i].SetActive( false );
			}
		}
	}

	public void OnclickButton_TabChange( int tabID )
	{
		m_TabID = tabID;

		//表示の範囲が外だとみっともないから取り除いた方が良いかも
		Vector3 localScale = transform.Find("Tab_Image").localScale;
		// Tab 1 flips the "Tab_Image" child horizontally with an x scale of -1. Every other tab
		// restores the normal scale of 1.
		if( tabID == 1 )
		{
			localScale.x = -1f;
		}
		else
		{
			localScale.x = 1f;
		}
		transform.Find("Tab_Image").localScale = localScale;

		setup_InfoPlate ();
	}

}
