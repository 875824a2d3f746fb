/*
 * Button handlers that cycle the parts list filters for part type and part shape, update the
 * button's label or icon, and refresh the list through the root menu's PuzzleMenu. They also show
 * and hide a separate filter dialog object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GlobalDefine;

public class pzButtonFilterControl : UIBase{

	//**********************************************************
	//ソート用ボタンのスクリプトだが実際にはパーツのソートを行う
	//パーツの絞込み機能もここで行う
	//**********************************************************

	//ルートキャンバスを指定する
	[SerializeField,TooltipAttribute("ルートメニュー")]
	public GameObject rootMenu;

	//FilterDialog上のPartsTypeの所属場所
	[SerializeField,TooltipAttribute("PartsTypeScrollViewのContentを参照")]
	public GameObject partsListObject;

	[SerializeField,TooltipAttribute("このボタンを押すと開くフィルタのダイアログ")]
	public GameObject m_FilterDialog;

	/// <summary>
	/// Index into filterIconTypeStr, cycling 0 to 6.
	/// </summary>
	public int m_FilterTypeID = 0;		//絞込む種類
	[SerializeField,TooltipAttribute("ソートボタンのアイコンを現在のフィルタ項目によって切り替えるためのリスト")]
	public List< Sprite > m_SortIconList = new List< Sprite >();

	/// <summary>
	/// -1 means every shape. Values 0 to 3 index the shape icons in
	/// PartsDataLists.m_PartsImageMiniList.
	/// </summary>
	public int m_FilterShapeID = -1;	//絞込む形状タイプ

	string[] filterIconTypeStr = new string[]{ "全ての\n種類", "電池", "CPU", "メモリ", "格闘\nMOD", "射撃\nMOD", "防御\nMOD" };

	string[] filterIconShapeStr = new string[]{ "全ての\n形状", "形状1", "形状2(縦)", "形状3(横)", "形状4" };
	int[] filterIconShapeInt = new int[]{ -1, 1, 2, 3, 4 };

	protected override void Start () {
	}

	//フィルタ条件を変更し、表示内容を即座に書き換える
	public void OnclickButton_ExecPickup_Type()
	{
		//フィルタ
		m_FilterTypeID++;
		// Wraps after the last label, so 6 goes back to 0.
		if( m_FilterTypeID >= filterIconTypeStr.Length ) { m_FilterTypeID = 0; }

		//現在の設定に合わせて表示を変更する
		transform.Find("Text").GetComponent<Text>().text = filterIconTypeStr[ m_FilterTypeID ];

		//表示のリセット
		rootMenu.GetComponent<PuzzleMenu> ().pickupType( 0, false );


	}

	public void OnclickButton_ExecPickup_Shape()
	{
		//フィルタ
		m_FilterShapeID++;
		// The id runs through -1, 0, 1, 2, 3 and back to -1. When it reaches 4, 4 + 1 equals the 5
		// labels, so it wraps.
		if( m_FilterShapeID + 1 >= filterIconShapeStr.Length ) { m_FilterShapeID = -1; }

		//現在の設定に合わせて表示を変更する
		if( m_FilterShapeID == -1 )
		{
			//テキスト
			transform.Find("Text").gameObject.SetActive( true );
			transform.Find("iconImage").gameObject.SetActive( false );
			// The +1 offset maps the id -1 to the "all shapes" label at index 0.
			transform.Find("Text").GetComponent<Text>().text = filterIconShapeStr[ m_FilterShapeID+1 ];

		}
		else
		{
			//アイコン
			transform.Find("Text").gameObject.SetActive( false );
			transform.Find("iconImage").gameObject.SetActive( true );
			transform.Find("iconImage").GetComponent<Image>().sprite = rootMenu.GetComponent<PartsDataLists >().m_PartsImageMiniList[  m_FilterShapeID ];
		}

		//表示のリセット
		rootMenu.GetComponent<PuzzleMenu>().pickupShape( -1, false );

	}


	//ダイアログ表示用
	public void OnclickButton_OpenFilterDialog()
	{
		m_FilterDialog.SetActive( true );
	}

	//ダイアログ制御用
	public void OnclickButton_CloseFilterDialog()
	{
		m_FilterDialog.SetActive( false );
	}
	public void OnclickButton_CloseFilterDialog_Pickup( int partsType )
	{
	}

}
