/*
 * Handles the parts sort button and its dialog. It applies a chosen sort through PuzzleSortControl
 * or PuzzleMenu and shows the current sort on the button label. Three paths lead to a sort.
 * ExecPartsSort uses an explicit index. doPartsSort steps through a short fixed cycle. The
 * dialog's OK action saves and runs the dialog's own sort and filter, then re-initializes the
 * list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class pzButtonSortControl : MonoBehaviour
{

	//**********************************************************
	//ソート用ボタンのスクリプトだが実際にはパーツのソートを行う
	//パーツの絞込み機能もここで行う
	//**********************************************************

	//ルートキャンバスを指定する
	[SerializeField]
	private PuzzleMenu _RootPuzzleMenu;
	public PuzzleMenu RootPuzzleMenu { get { return this._RootPuzzleMenu; } }

	[SerializeField]
	private PuzzleSortControl _RootPuzzleSortControl;
	public PuzzleSortControl RootPuzzleSortControl { get { return this._RootPuzzleSortControl; } }

	private int m_sortType = 0;

	private int s_type;

	//ダイアログ
	[SerializeField]
	private pzSortDialog SortDialog;

	// ボタンのテキスト部分の切り替え用
	private string[] m_sortStr = {
		"入手が新しい順",
		"入手が古い順",
		"名前昇順",
		"名前降順",
		"レア度昇順",
		"レア度降順",
		"種類昇順",
		"種類降順",
		"レベル昇順",
		"レベル降順",
		"サイズ昇順",
		"サイズ降順",
		"タイプ昇順",
		"タイプ降順",
		"デフォルト"
	};

	//ボタンを押すたびに順番に切り替えるソート条件
	private int[] s_typeTable = new int[]{	//以下テーブルに対象となるグループの条件を表記する
		22,		//入手が新しい順
		6,		//種類昇順
		10		//サイズ昇順
	};

	//条件のテキスト部分の切り替え用
	private string[] s_strTable = new string[]{	//以下対象となるグループ名を表記する
		"デフォルト",		//入手が新しい順
		"種類昇順",		//種類昇順
		"サイズ昇順"		//サイズ昇順
	};

	void Start ()
	{

	}

	//ダイアログ表示用
	public void OnclickButton_OpenSortDialog()
	{
		SortDialog.gameObject.SetActive( true );
	}

	//ダイアログ制御用
	public void OnclickButton_CloseSortDialog()
	{
		SortDialog.gameObject.SetActive( false );
	}

	//パーツソートを実施し、ボタンのテキストを差し替える
	public void ExecPartsSort( int sortType )
	{
		RootPuzzleSortControl._func_Sort( sortType );
		m_sortType = sortType;

		GameObject trgTextObject = transform.Find("Text").gameObject;
		trgTextObject.GetComponent<Text>().text = m_sortStr[ sortType ];

		//ダイアログを閉じる
		SortDialog.gameObject.SetActive( false );
	}

	public void OnclickButton_ChangeListBox()
	{
	}

	//入手順方式のソートによって並び方を評価し切り替える
	public void doPartsSort()
	{
		// s_type starts at 0, so the first press selects index 1 (id 6). The cycle continues with
		// index 2 (id 10), then wraps to index 0 (id 22).
		s_type++;
		if( s_type >= s_typeTable.Length )
		{
			s_type = 0;
		}
		RootPuzzleMenu.initSortItems( s_typeTable[ s_type ] );

		//テキストの更新
		transform.Find("Text").GetComponent<Text>().text = s_strTable[ s_type ];
	}

	//パーツのリストの非表示→指定したカテゴリのみ表示したリストに変更
	//任意のソートを実行すると、そのソートの移ったパーツを表示してくれる
	public void openSortDialog()
	{
		Debug.Log("pz:openSortDialog");
		SortDialog.LoadFilterAndSort ();

		SortDialog.ShowYesNoButton ();
		SortDialog.Set (string.Empty, string.Empty, "決定", "設定リセット", OnSortDialogPressedOK, OnSortDialogPressedReset, OnSortDialogPressedClose);

		SortDialog.Open( false );
	}

	/// <summary>
	/// The settings are saved before the sort and filter run, and the list is then re-initialized
	/// with id 0.
	/// </summary>
	void OnSortDialogPressedOK()
	{
		Debug.Log("pz:SortDialog:OK");
		SortDialog.SaveFilterAndSort ();
		SortDialog.ExecuteSortAndFilter ();
		doExecSort ();
		SortDialog.Close ();
	}

	void OnSortDialogPressedClose()
	{
		Debug.Log("pz:SortDialog:close");
		SortDialog.Close ();
	}

	/// <summary>
	/// Reset clears the dialog's controls but leaves the dialog open.
	/// </summary>
	void OnSortDialogPressedReset()
	{
		Debug.Log("pz:SortDialog:reset");

		SortDialog.ResetObjects ();
	}

	public void doExecSort()
	{
		RootPuzzleMenu.initSortItems( 0 );
				
	}

	//自動おまかせ組み込みをキャンセルする
	public void doCancelDialog(){
		RootPuzzleSortControl.ResetCondition ();
	}

	/// <summary>
	/// Every shape and type flag is true, so no part is filtered out. sortID must be 0 to 2 because
	/// it indexes s_typeTable.
	/// </summary>
	public void closeSortDialog( int sortID ) 
	{
		bool f_shape01 = true;
		bool f_shape02 = true;
		bool f_shape03 = true;
		bool f_shape04 = true;

		bool f_type01 = true;
		bool f_type02 = true;
		bool f_type03 = true;
		bool f_type04 = true;
		bool f_type05 = true;
		bool f_type06 = true;

		Dictionary<string,bool> bool_condition = new Dictionary<string, bool> ();

		bool_condition.Add ("shape01", f_shape01);
		bool_condition.Add ("shape02", f_shape02);
		bool_condition.Add ("shape03", f_shape03);
		bool_condition.Add ("shape04", f_shape04);

		bool_condition.Add ("type01", f_type01);
		bool_condition.Add ("type02", f_type02);
		bool_condition.Add ("type03", f_type03);
		bool_condition.Add ("type04", f_type04);
		bool_condition.Add ("type05", f_type05);
		bool_condition.Add ("type06", f_type06);

		s_type = sortID;
		RootPuzzleMenu.initSortDicItems( s_typeTable[ s_type ], bool_condition );
		SortDialog.Close ();
	}



}
